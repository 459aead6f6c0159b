using System;
using System.Collections.Generic;

namespace Check.R.Crawlers.SystemInfoLib.Registry
{
    /// <summary>
    /// Two products are the same when key name (any case), caption and version agree; the user
    /// is not compared, so a per-user copy of a machine-wide product is the same product.
    /// </summary>
    public class ProductComparer : IEqualityComparer<IProduct>
    {
        public bool Equals(IProduct x, IProduct y)
        {
            if (x == null || y == null)
            {
                return x == y;
            }
            return string.Equals(x.IdentifyingNumber, y.IdentifyingNumber, StringComparison.OrdinalIgnoreCase)
                && x.Caption == y.Caption && x.Version == y.Version;
        }

        public int GetHashCode(IProduct obj)
        {
            return StringComparer.OrdinalIgnoreCase.GetHashCode(obj.IdentifyingNumber ?? string.Empty);
        }
    }
}
