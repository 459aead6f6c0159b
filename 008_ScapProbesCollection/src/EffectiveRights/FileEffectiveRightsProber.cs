/*
 * Default file effective-rights prober, keyed on trustee_name: SIDs are matched through the
 * formatted account name resolved from each one, and that name is reported as the trustee value.
 */
using System.Collections.Generic;
using System.Linq;
using Scap.Bridge.Oval.Comparers;
using Scap.Bridge.Oval.Model;

namespace Scap.Probes.Collection.EffectiveRights
{
    internal class FileEffectiveRightsProber : FileEffectiveRightsProberBase
    {
        public override string Name
        {
            get { return "fileeffectiverights_object"; }
        }

        protected override string TrusteeEntityName
        {
            get { return "trustee_name"; }
        }

        protected override string GetTrusteeValue(string sid)
        {
            // Under Equals the requested name is echoed back for the SID it resolves to, so the
            // reported value keeps the caller's spelling.
            if (TrusteeEntity.Operation == OperationEnumeration.Equals && sid == FerInfo.GetSidByName(TrusteeEntity.Value))
            {
                return TrusteeEntity.Value;
            }

            return FerInfo.GetFormattedNameFromSid(sid);
        }

        protected override List<string> GetTargetSids(string path)
        {
            if (TrusteeEntity.Operation != OperationEnumeration.Equals)
            {
                // Each SID is formatted to a name before comparison, so these operations act on
                // names, not SID strings.
                return FerInfo.GetAllSidsFromObject(path).Where(
                    sid => ComparerProvider.Instance[DatatypeEnumeration.String].Compare(TrusteeEntity.Operation,
                        FerInfo.GetFormattedNameFromSid(sid), TrusteeEntity.Value)).ToList();
            }

            // Unknown names give an empty list; a known name yields exactly one SID.
            if (!FerInfo.IsNameExists(TrusteeEntity.Value))
            {
                return new List<string> { };
            }

            return new List<string> { FerInfo.GetSidByName(TrusteeEntity.Value) };
        }
    }
}
