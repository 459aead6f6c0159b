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
    }
}
