/*
 * Holds an object's behavior settings, each property starting at its schema default, with enums
 * whose Description attributes give the schema spellings.
 */
using System.ComponentModel;

namespace Scap.Bridge.Oval.Model
{
    /// <summary>
    /// The behaviors of an object (file, registry, textfilecontent54, sid, ...). Defaults are those of
    /// the OVAL schema; MaxDepth -1 is unlimited.
    /// </summary>
    public class BehaviorsType
    {
        public int MaxDepth { get; set; } = -1;
        public RecurseDirectionEnumeration RecurseDirection { get; set; } = RecurseDirectionEnumeration.None;
        public RecurseFileSystemEnumeration RecurseFileSystem { get; set; } = RecurseFileSystemEnumeration.All;
        public WindowsViewEnumeration WindowsView { get; set; } = WindowsViewEnumeration.x64;
        public bool IncludeGroup { get; set; } = true;
        public bool ResolveGroup { get; set; }
        public bool IncludeDefault { get; set; }
        /// <summary>Registry values are read without expanding environment strings.</summary>
        public bool NotExpand { get; set; }
        public bool IgnoreCase { get; set; }
        /// <summary>
        /// Multiline starts true, while Singleline and IgnoreCase start false.
        /// </summary>
        public bool Multiline { get; set; } = true;
        public bool Singleline { get; set; }
    }

    public enum RecurseDirectionEnumeration
    {
        [Description("none")] None,
        [Description("up")] Up,
        [Description("down")] Down,
        /// <summary>
        /// The lowercase members are aliases with the same values as None, Up and Down, so either
        /// spelling names the same direction.
        /// </summary>
        none = None, up = Up, down = Down
    }

    public enum RecurseFileSystemEnumeration
    {
        [Description("all")] All,
        [Description("local")] Local,
        [Description("defined")] Defined
    }

    public enum WindowsViewEnumeration
    {
        [Description("32_bit")] x32,
        [Description("64_bit")] x64,
        /// <summary>
        /// Three more aliases, each equal to x32 or x64, so these names map onto the two views.
        /// </summary>
        Microsoft_32_bit = x32, Microsoft_64_bit = x64, Item64_bit = x64
    }
}
