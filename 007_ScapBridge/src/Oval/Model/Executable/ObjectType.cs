using System.Collections.Generic;
using System.ComponentModel;

namespace Scap.Bridge.Oval.Model.Executable
{
    /// <summary>
    /// An OVAL object. Name is the element's local name (e.g. file_object) and Namespace its
    /// definitions namespace. A set object has Set and no entities.
    /// </summary>
    public class ObjectType
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Namespace { get; set; }
        public string Version { get; set; }
        public string Comment { get; set; }
        public List<EntityType> Entities { get; } = new List<EntityType>();
        /// <summary>Null when the object has no behaviors element.</summary>
        public BehaviorsType Behaviors { get; set; }
        /// <summary>Null unless this is a set object.</summary>
        public SetType Set { get; set; }
        public List<FilterType> Filters { get; } = new List<FilterType>();
    }

    /// <summary>
    /// The set of a set object: either nested sets or object references, with the filters applied
    /// to the items of each object reference.
    /// </summary>
    public class SetType
    {
        public SetOperatorEnumeration SetOperator { get; set; } = SetOperatorEnumeration.UNION;
        public List<string> ObjectRefs { get; } = new List<string>();
        public List<SetType> Sets { get; } = new List<SetType>();
        public List<FilterType> Filters { get; } = new List<FilterType>();
    }

    /// <summary>
    /// A filter: the items matching the state are kept (include) or dropped (exclude).
    /// </summary>
    public class FilterType
    {
        public FilterActionEnumeration Action { get; set; } = FilterActionEnumeration.Exclude;
        public string StateRef { get; set; }
    }

    public enum FilterActionEnumeration
    {
        [Description("exclude")] Exclude,
        [Description("include")] Include
    }
}
