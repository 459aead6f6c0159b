/*
 * Variant of the file effective-rights prober keyed on trustee_sid: target SIDs are chosen by
 * comparing the SID strings themselves, and each SID is reported unchanged as the trustee value.
 */
using System.Collections.Generic;
using System.Linq;
using Scap.Bridge.Oval.Comparers;
using Scap.Bridge.Oval.Model;

namespace Scap.Probes.Collection.EffectiveRights
{
    internal class FileEffectiveRights53Prober : FileEffectiveRightsProberBase
    {
        public override string Name
        {
            get { return "fileeffectiverights53_object"; }
        }

        protected override string TrusteeEntityName
        {
            get { return "trustee_sid"; }
        }

        protected override string GetTrusteeValue(string sid)
        {
            return sid;
        }

        protected override List<string> GetTargetSids(string path)
        {
            // Operations other than Equals are applied to every SID FerInfo lists for the path, so
            // the result may be empty.
            if (TrusteeEntity.Operation != OperationEnumeration.Equals)
            {
                return FerInfo.GetAllSidsFromObject(path).Where(
                    sid => ComparerProvider.Instance[DatatypeEnumeration.String].Compare(TrusteeEntity.Operation,
                        sid, TrusteeEntity.Value)).ToList();
            }

            // An unknown SID under Equals gives an empty list rather than an error.
            if (!FerInfo.IsSidExists(TrusteeEntity.Value))
            {
                return new List<string> { };
            }

            return new List<string> { TrusteeEntity.Value };
        }
    }
}
