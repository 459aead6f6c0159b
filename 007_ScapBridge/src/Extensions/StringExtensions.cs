using System;
using System.Linq;

namespace Scap.Bridge.Extensions
{
    public static class StringExtensions
    {
        /// <summary>
        /// Whether the text equals one of the values, ignoring case.
        /// </summary>
        public static bool SameAs(this string text, params string[] values)
        {
            return values.Any(v => string.Equals(text, v, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// A boolean written as a number ("0", "1") or as "true"/"false"; null when the text is none
        /// of these (or null).
        /// </summary>
        public static bool? ParseExtended(this string text)
        {
            long number;
            bool value;
            if (long.TryParse(text, out number))
                return number != 0;
            return bool.TryParse(text?.Trim(), out value) ? value : (bool?)null;
        }
    }
}
