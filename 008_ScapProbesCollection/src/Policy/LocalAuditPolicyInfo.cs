/*
 * Takes a snapshot of the local machine's audit policy when it is constructed and serves values
 * from that snapshot. Category settings come from the LSA policy audit-events information, indexed
 * by enum position. Subcategory settings come from the Audit API: categories are enumerated, then
 * their subcategories, and then the system policy of each subcategory is queried. Both indexers go
 * through GetValuePolicy, which reads only the cached dictionaries and throws when a key is
 * absent. Policy changes made after construction are not seen by an existing instance.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.InteropServices;
using NLog;
using Scap.Bridge.Extensions;
using Scap.Probes.Win32;

namespace Scap.Probes.Collection.Policy
{
    class LocalAuditPolicyInfo : IAuditPolicyInfo
    {
        /// <summary>
        /// Filled once by GetAuditEventPolicies; a query failure after the LSA handle is opened
        /// leaves it partly filled or empty.
        /// </summary>
        private readonly Dictionary<AuditEventPolicies, AuditEventStatus> _categories;
        /// <summary>
        /// Filled once by GetAuditEventPolicySubcategories, keyed by the subcategory GUIDs returned
        /// by the system.
        /// </summary>
        private readonly Dictionary<Guid, AuditEventStatus> _subcategories;

        private static Logger Logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Both queries run here, so a failure to open the LSA policy or to enumerate subcategories
        /// throws out of the constructor.
        /// </summary>
        public LocalAuditPolicyInfo()
        {
            _categories = GetAuditEventPolicies();
            _subcategories = GetAuditEventPolicySubcategories();
        }

        /// <summary>
        /// Get local policy value.
        /// </summary>
        /// <param name="policyName">Category name for getting info.</param>
        /// <remarks>Not case sensitive.</remarks>
        /// <returns>
        /// The <see cref="AuditEventStatus">AuditEventStatus</see> corresponding
        /// to an audit event policy <paramref name="policyName" />.
        /// </returns>
        public AuditEventStatus this[string policyName]
        {
            // Passes Guid.Empty, so GetValuePolicy takes the name branch. A null or empty name
            // instead falls to the GUID branch and looks up Guid.Empty.
            get { return GetValuePolicy(policyName, Guid.Empty); }
        }

        /// <summary>
        /// Get local policy value.
        /// </summary>
        /// <param name="policyGuid">GUID for getting info.</param>
        /// <returns>
        /// The <see cref="AuditEventStatus">AuditEventStatus</see> corresponding
        /// to an audit event policy <paramref name="policyGuid" />.
        /// </returns>
        public AuditEventStatus this[Guid policyGuid]
        {
            // A null name makes GetValuePolicy use the GUID branch.
            get { return GetValuePolicy(null, policyGuid); }
        }

        /// <summary>
        /// A non-empty name selects the category lookup, and otherwise the GUID selects the
        /// subcategory lookup. If the key is not cached, control falls through to the exception at
        /// the end.
        /// </summary>
        private AuditEventStatus GetValuePolicy(string policyName, Guid policyGuid)
        {
            if (!String.IsNullOrEmpty(policyName))
            {
                // The name is turned into an AuditEventPolicies value by the EnumValueOf extension
                // before the category dictionary is checked.
                var policy = (AuditEventPolicies)typeof(AuditEventPolicies).EnumValueOf(policyName);
                if (_categories.ContainsKey(policy))
                {
                    return _categories[policy];
                }
            }
            else
            {
                if (_subcategories.ContainsKey(policyGuid))
                {
                    return _subcategories[policyGuid];
                }

            }

            throw new Exception("Unable to get value policy \"" +
                                (!String.IsNullOrEmpty(policyName) ? policyName : policyGuid.ToString()) + "\".");
        }

        #region Audit policies

        /// <summary>
        /// Opens the local LSA policy with view-audit rights and reads one audit-option word per
        /// legacy category.
        /// </summary>
        private Dictionary<AuditEventPolicies, AuditEventStatus> GetAuditEventPolicies()
        {
            Dictionary<AuditEventPolicies, AuditEventStatus> auditPolicies =
                new Dictionary<AuditEventPolicies, AuditEventStatus>();

            LSA_OBJECT_ATTRIBUTES lsaAttr = new LSA_OBJECT_ATTRIBUTES();
            IntPtr lsaPolicyHandle = IntPtr.Zero;
            IntPtr ptrPolicyStatus = IntPtr.Zero;

            // LsaNtStatusToWinError turns the NTSTATUS result into a Win32 error code, where 0
            // means success. This check sits before the try, so a failure to open throws instead
            // of being logged.
            int returnValue = NativeMethods.LsaNtStatusToWinError(NativeMethods.LsaOpenPolicy(IntPtr.Zero, ref lsaAttr,
                            (int)POLICY_RIGHTS.POLICY_VIEW_AUDIT_INFORMATION, out lsaPolicyHandle));

            if (returnValue != 0)
            {
                throw new Win32Exception(returnValue);
            }

            try
            {
                returnValue = NativeMethods.LsaNtStatusToWinError(
                    NativeMethods.LsaQueryInformationPolicy(lsaPolicyHandle,
                    POLICY_INFORMATION_CLASS.PolicyAuditEventsInformation, out ptrPolicyStatus));
                if (returnValue != 0)
                {
                    throw new Win32Exception(returnValue);
                }

                POLICY_AUDIT_EVENTS_INFO policyAuditEventsInfo = new POLICY_AUDIT_EVENTS_INFO();
                // The returned buffer holds a POLICY_AUDIT_EVENTS_INFO, and its
                // EventAuditingOptions points to an array of uint flags.
                policyAuditEventsInfo = (POLICY_AUDIT_EVENTS_INFO)Marshal.PtrToStructure(ptrPolicyStatus, policyAuditEventsInfo.GetType());

                // Element i sits at the array base plus i times sizeof(uint). For example, i = 2
                // reads at base + 8. The index i itself is cast to AuditEventPolicies, so enum
                // values are taken to follow the array order.
                for (uint i = 0; i < policyAuditEventsInfo.MaximumAuditEventCount; i++)
                {
                    uint auditFlags = 0;
                    auditFlags = (uint)Marshal.PtrToStructure(new System.IntPtr(policyAuditEventsInfo.EventAuditingOptions.ToInt64() + (Marshal.SizeOf(typeof(uint)) * i)), auditFlags.GetType());

                    //0 = No auditing 
                    //1 = Audit Success
                    //2 = Audit Failure
                    //3 = Audit Success + Failure 
                    auditPolicies.Add((AuditEventPolicies)i, (AuditEventStatus)(auditFlags & 3u));
                }
            }
            catch (Exception e)
            {
                // Query or marshaling errors are only logged, so the caller gets whatever
                // categories were added before the failure.
                Logger.Error(e, "Error obtaining audit event policy information.");
            }
            finally
            {
                // The query buffer is freed and the LSA handle is closed on both the success and
                // failure paths.
                if (ptrPolicyStatus != IntPtr.Zero)
                {
                    NativeMethods.LsaFreeMemory(ptrPolicyStatus);
                }

                NativeMethods.LsaClose(lsaPolicyHandle);
            }

            return auditPolicies;
        }
        #endregion

        #region Audit policy subcategories

        /// <summary>
        /// Gets category GUIDs, collects the subcategory GUIDs of each category and then reads the
        /// value of each subcategory. If category enumeration fails, the result is an empty
        /// dictionary. Errors from the later two steps are not caught here, and Dictionary.Add
        /// throws if a GUID appears twice.
        /// </summary>
        private Dictionary<Guid, AuditEventStatus> GetAuditEventPolicySubcategories()
        {
            Dictionary<Guid, AuditEventStatus> auditSubcategories = new Dictionary<Guid, AuditEventStatus>();

            // get category guids
            Guid[] categoryGuids = GetAuditPolicyGuids();

            // get subcategory guids for each category
            List<Guid> subcategoryGuids = new List<Guid>();
            foreach (Guid categoryGuid in categoryGuids)
                subcategoryGuids.AddRange(GetAdvancedAuditPolicyGuids(categoryGuid));

            // get advanced audit policy values for subcategories
            foreach (Guid subcategoryGuid in subcategoryGuids)
            {
                var val = GetSystemAdvancedAuditPolicyValue(subcategoryGuid);
                // Only the two low bits are kept, giving the same 0 to 3 scale as the category
                // flags.
                var res = (AuditEventStatus)(val & 3u);
                auditSubcategories.Add(subcategoryGuid, res);
            }

            return auditSubcategories;
        }

        /// <summary>
        /// Any failure is logged and turned into an empty array, so subcategory collection then
        /// yields nothing instead of throwing.
        /// </summary>
        private static Guid[] GetAuditPolicyGuids()
        {
            IntPtr pPolicyGuid = IntPtr.Zero;
            Guid[] guids;

            try
            {
                uint count;

                if (!NativeMethods.AuditEnumerateCategories(out pPolicyGuid, out count))
                {
                    throw new Win32Exception(Marshal.GetLastWin32Error());
                }

                // The managed array is built from the native buffer before the finally block frees
                // that buffer with AuditFree.
                guids = (Guid[])pPolicyGuid.PtrToStructureArray(typeof(Guid), (int)count);
            }
            catch (Exception e)
            {
                Logger.Warn(e, "Unable to enumerate audit categories for obtaining " +
                            "audit event policy subcategories information.");
                guids = new Guid[0];
            }
            finally
            {
                if (!pPolicyGuid.Equals(IntPtr.Zero))
                {
                    NativeMethods.AuditFree(pPolicyGuid);
                }
            }

            return guids;
        }

        /// <summary>
        /// Passes 0 as the retrieve-all flag, so only the subcategories of the given category are
        /// listed. Failures are thrown as Win32Exception to the caller, and the buffer is still
        /// freed.
        /// </summary>
        private static Guid[] GetAdvancedAuditPolicyGuids(Guid guid)
        {
            IntPtr pSubcategoryGuids = IntPtr.Zero;

            try
            {
                uint count;

                if (!NativeMethods.AuditEnumerateSubCategories(ref guid, 0, out pSubcategoryGuids, out count))
                {
                    throw new Win32Exception(Marshal.GetLastWin32Error());
                }

                return (Guid[])pSubcategoryGuids.PtrToStructureArray(typeof(Guid), (int)count);
            }
            finally
            {
                if (!pSubcategoryGuids.Equals(IntPtr.Zero))
                {
                    NativeMethods.AuditFree(pSubcategoryGuids);
                }
            }
        }

        /// <summary>
        /// Marshals a one-element GUID array into unmanaged memory, queries the system audit policy
        /// for it and returns the first entry's Value. A failed query throws Win32Exception.
        /// </summary>
        public static uint GetSystemAdvancedAuditPolicyValue(Guid guid)
        {
            Guid[] guids = new[] { guid };
            IntPtr pGuids = guids.StructureArrayToPtr(typeof(Guid));
            IntPtr pAuditPolicy = IntPtr.Zero;

            try
            {
                if (!NativeMethods.AuditQuerySystemPolicy(pGuids,
                    (uint)guids.Length, out pAuditPolicy))
                {
                    throw new Win32Exception(Marshal.GetLastWin32Error());
                }

                var policies = (AUDIT_POLICY_INFORMATION[])
                    pAuditPolicy.PtrToStructureArray(typeof(AUDIT_POLICY_INFORMATION), guids.Length);

                return policies[0].Value;
            }
            finally
            {
                // pGuids is released with FreeHGlobal, so StructureArrayToPtr must allocate it
                // from the HGlobal heap. The query result is released separately with AuditFree.
                Marshal.FreeHGlobal(pGuids);
                if (!pAuditPolicy.Equals(IntPtr.Zero))
                {
                    NativeMethods.AuditFree(pAuditPolicy);
                }
            }
        }
        #endregion
    }
}
