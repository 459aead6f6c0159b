using System;
using System.Collections.Generic;
using System.Security.Cryptography;

namespace Check.R.Crawlers.Fix.Hashing
{
    /// <summary>
    /// The hash algorithms a fixation may name, from .NET's own implementations. Names are matched
    /// ignoring case; GetRegisteredHashers gives them in registration order.
    /// </summary>
    public static class HasherFactory
    {
        private static readonly List<KeyValuePair<string, Func<HashAlgorithm>>> Hashers =
            new List<KeyValuePair<string, Func<HashAlgorithm>>>
            {
                new KeyValuePair<string, Func<HashAlgorithm>>("MD5", MD5.Create),
                new KeyValuePair<string, Func<HashAlgorithm>>("SHA1", SHA1.Create),
                new KeyValuePair<string, Func<HashAlgorithm>>("SHA256", SHA256.Create),
                new KeyValuePair<string, Func<HashAlgorithm>>("SHA512", SHA512.Create)
            };

        public static IEnumerable<string> GetRegisteredHashers()
        {
            foreach (var hasher in Hashers)
                yield return hasher.Key;
        }

        /// <summary>
        /// A new instance of the named algorithm, or null when no hasher has that name.
        /// </summary>
        public static HashAlgorithm Create(string name)
        {
            foreach (var hasher in Hashers)
            {
                if (string.Equals(hasher.Key, name, StringComparison.OrdinalIgnoreCase))
                    return hasher.Value();
            }

            return null;
        }
    }
}
