/*
 * Collects the local machine's password policy as a single OVAL passwordpolicy_item. CollectItems
 * does not use the target, resolved object, tunnel or cancellation token; it calls
 * GetPasswordInfo, which reads four numeric settings through NetUserModalsGet at level 0 and two
 * boolean settings from the security settings export through WindowsCommon.GetValueFromSecEdit.
 * The values pass through the private PasswordInfo holder and become entities: the numbers as
 * invariant-culture integers and the flags as OVAL boolean strings.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Threading;
using Scap.Bridge;
using Scap.Bridge.Extensions;
using Scap.Bridge.Oval.Model.Sc;
using Scap.Bridge.Oval.Probe;
using Scap.Bridge.Targets;
using Scap.Bridge.Tunnels;
using Scap.Probes.Win32;

namespace Scap.Probes.Collection.Policy
{
    [Scap.Bridge.Oval.Types.Author(Scap.Bridge.Oval.Types.Authors.Dalvibex, CodeQuality = Scap.Bridge.Oval.Types.CodeQualityMetric.FullyDocumented)]
    internal class PasswordPolicyProber : WinProber
    {
        public override string Name { get { return "passwordpolicy_object"; } }
        public override string ItemName { get { return "passwordpolicy_item"; } }

        /// <summary>
        /// Always returns a list with exactly one item, because the policy is machine-wide.
        /// </summary>
        protected override List<ItemType> CollectItems(ScapTarget target, ResolvedObject resolvedObj, TunnelType? specificTunnel, CancellationToken ct)
        {
            var items = new List<ItemType>();
            PasswordInfo passwordInfo = GetPasswordInfo();
            var item = new ItemType { Name = ItemName, Namespace = ItemNamespace };
            item.Entities.Add(new EntityItemType("max_passwd_age", passwordInfo.MaxPasswordAge.ToString(CultureInfo.InvariantCulture), Scap.Bridge.Oval.Model.DatatypeEnumeration.Int));
            item.Entities.Add(new EntityItemType("min_passwd_age", passwordInfo.MinPasswordAge.ToString(CultureInfo.InvariantCulture), Scap.Bridge.Oval.Model.DatatypeEnumeration.Int));
            item.Entities.Add(new EntityItemType("min_passwd_len", passwordInfo.MinPasswordLength.ToString(CultureInfo.InvariantCulture), Scap.Bridge.Oval.Model.DatatypeEnumeration.Int));
            item.Entities.Add(new EntityItemType("password_hist_len", passwordInfo.PasswordHistoryLength.ToString(CultureInfo.InvariantCulture), Scap.Bridge.Oval.Model.DatatypeEnumeration.Int));
            // When no boolean was obtained from the security settings, the entity gets the
            // does-not-exist status instead of a value, so a missing setting is not reported as
            // false.
            item.Entities.Add(passwordInfo.PasswordComplexity.HasValue ?
                              new EntityItemType("password_complexity", passwordInfo.PasswordComplexity.Value.ToOvalString(), Scap.Bridge.Oval.Model.DatatypeEnumeration.Boolean) :
                              new EntityItemType("password_complexity", Scap.Bridge.Oval.Model.StatusEnumeration.DoesNotExist));
            item.Entities.Add(passwordInfo.ReversibleEncryption.HasValue ?
                              new EntityItemType("reversible_encryption", passwordInfo.ReversibleEncryption.Value.ToOvalString(), Scap.Bridge.Oval.Model.DatatypeEnumeration.Boolean) :
                              new EntityItemType("reversible_encryption", Scap.Bridge.Oval.Model.StatusEnumeration.DoesNotExist));
            items.Add(item);
            return items;
        }

        private PasswordInfo GetPasswordInfo()
        {
            var info = new PasswordInfo();
            IntPtr infoPtr;
            USER_MODALS_INFO_0 userModals;
            // A null server name makes the call query the local computer, and level 0 selects the
            // USER_MODALS_INFO_0 layout that is read below.
            var result = NativeMethods.NetUserModalsGet(null, 0, out infoPtr);
            if (result == 0)
            {
                userModals = (USER_MODALS_INFO_0)Marshal.PtrToStructure(infoPtr, typeof(USER_MODALS_INFO_0));
            }
            else
            {
                // A nonzero status is raised as a Win32Exception that carries the returned error
                // code.
                throw new Win32Exception(result);
            }

            // PtrToStructure has already copied the structure out of the buffer, so the buffer can
            // be released before its fields are used.
            NativeMethods.NetApiBufferFree(infoPtr);
            // Ages are stored as the API reports them, in seconds, with no conversion.
            info.MaxPasswordAge = userModals.usrmod0_max_passwd_age;
            info.MinPasswordAge = userModals.usrmod0_min_passwd_age;
            info.MinPasswordLength = userModals.usrmod0_min_passwd_len;
            info.PasswordHistoryLength = userModals.usrmod0_password_hist_len;

            // Both flags come from the "System Access" section. The ClearTextPassword key is the
            // source of reversible_encryption.
            info.PasswordComplexity = WindowsCommon.GetValueFromSecEdit("System Access", "PasswordComplexity").ParseExtended();
            info.ReversibleEncryption = WindowsCommon.GetValueFromSecEdit("System Access", "ClearTextPassword").ParseExtended();
            return info;
        }

        /// <summary>
        /// A mutable holder that GetPasswordInfo fills and CollectItems reads. The flags are
        /// nullable so that a missing value can be represented.
        /// </summary>
        private class PasswordInfo : IPasswordInfo
        {
            public uint MaxPasswordAge { get; set; }
            public uint MinPasswordAge { get; set; }
            public uint MinPasswordLength { get; set; }
            public uint PasswordHistoryLength { get; set; }
            public bool? PasswordComplexity { get; set; }
            public bool? ReversibleEncryption { get; set; }
        }
    }
}
