using System.Linq;
using System.Text;
using System.Xml.Linq;

namespace Scap.Bridge.Extensions
{
    public static class XmlExtensions
    {
        /// <summary>
        /// Removes, in place, the characters XML 1.0 forbids (control characters such as \0, lone
        /// surrogates, U+FFFE/U+FFFF) from every attribute value and text node. Collected values (WMI,
        /// registry, file content) may hold them, and writing the tree would then throw.
        /// </summary>
        public static void Sanitize(this XElement element)
        {
            foreach (var attribute in element.DescendantsAndSelf().SelectMany(e => e.Attributes()))
                attribute.Value = StripInvalidChars(attribute.Value);
            foreach (var text in element.DescendantNodes().OfType<XText>())
                text.Value = StripInvalidChars(text.Value);
        }

        private static string StripInvalidChars(string value)
        {
            StringBuilder sb = null;
            for (var i = 0; i < value.Length; i++)
            {
                var c = value[i];
                var pair = char.IsHighSurrogate(c) && i + 1 < value.Length && char.IsLowSurrogate(value[i + 1]);
                var valid = pair || c == '\t' || c == '\n' || c == '\r'
                            || (c >= 0x20 && c <= 0xD7FF) || (c >= 0xE000 && c <= 0xFFFD);
                if (!valid && sb == null)
                    sb = new StringBuilder(value, 0, i, value.Length);
                else if (sb != null && valid)
                    sb.Append(value, i, pair ? 2 : 1);
                if (pair)
                    i++;
            }
            return sb?.ToString() ?? value;
        }
    }
}
