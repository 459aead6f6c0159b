using System;
using System.ComponentModel;
using System.Linq;
using System.Reflection;

namespace Scap.Bridge.Extensions
{
    public static class EnumExtensions
    {
        /// <summary>
        /// Returns the [Description] of the member with this value (the OVAL token), else its name.
        /// Aliases carry no description, so the primary member's text is found whatever the spelling.
        /// </summary>
        public static string GetNameOrDescription(this Enum value)
        {
            var fields = value.GetType().GetFields().Where(f => f.IsStatic && Equals(f.GetValue(null), value)).ToList();
            var description = fields.Select(f => (DescriptionAttribute)Attribute.GetCustomAttribute(f, typeof(DescriptionAttribute)))
                                    .FirstOrDefault(d => d != null);
            return description != null ? description.Description : fields.Count > 0 ? fields[0].Name : value.ToString();
        }

        /// <summary>
        /// The member whose [Description] (the OVAL token) is <paramref name="text"/>, else the member of
        /// that name in any case. Throws <see cref="FormatException"/> for an unknown text.
        /// </summary>
        public static T ParseDescription<T>(string text) where T : struct
        {
            var fields = typeof(T).GetFields(BindingFlags.Public | BindingFlags.Static);
            var field = fields.FirstOrDefault(f => ((DescriptionAttribute)Attribute.GetCustomAttribute(f, typeof(DescriptionAttribute)))?.Description == text)
                        ?? fields.FirstOrDefault(f => string.Equals(f.Name, text, StringComparison.OrdinalIgnoreCase));
            if (field == null)
                throw new FormatException($"\"{text}\" is not a {typeof(T).Name} value.");
            return (T)field.GetValue(null);
        }

        public static bool EnumHasFlag(this Enum value, Enum flag)
        {
            return value.HasFlag(flag);
        }

        /// <summary>
        /// The member of the enum type whose name is the text, ignoring case.
        /// </summary>
        public static object EnumValueOf(this Type enumType, string text)
        {
            return Enum.Parse(enumType, text, true);
        }

        /// <summary>
        /// The member named by the text, trying these variants in turn: the text and the text
        /// without trailing digits ("Int32" gives "Int"), each against member names and [Description]
        /// texts, ignoring case.
        /// </summary>
        public static bool TryEnumValueWithVariants(this Type enumType, string text, out object value)
        {
            value = null;
            if (string.IsNullOrEmpty(text))
                return false;
            var fields = enumType.GetFields(BindingFlags.Public | BindingFlags.Static);
            foreach (var variant in new[] { text, text.TrimEnd('0', '1', '2', '3', '4', '5', '6', '7', '8', '9') })
            {
                var field = fields.FirstOrDefault(f => string.Equals(f.Name, variant, StringComparison.OrdinalIgnoreCase) ||
                    string.Equals(((DescriptionAttribute)Attribute.GetCustomAttribute(f, typeof(DescriptionAttribute)))?.Description, variant,
                        StringComparison.OrdinalIgnoreCase));
                if (field != null)
                {
                    value = field.GetValue(null);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// The first attribute of type T on the member with this value; null when there is none.
        /// </summary>
        public static T GetFirstCustomAttribute<T>(this Enum value) where T : Attribute
        {
            return value.GetType().GetFields().Where(f => f.IsStatic && Equals(f.GetValue(null), value))
                        .Select(f => (T)Attribute.GetCustomAttribute(f, typeof(T))).FirstOrDefault(a => a != null);
        }
    }
}
