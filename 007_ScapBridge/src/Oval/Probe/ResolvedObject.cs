using System.Collections.Generic;
using System.Linq;
using Scap.Bridge.Oval.Model;

namespace Scap.Bridge.Oval.Probe
{
    /// <summary>
    /// An OVAL object as a probe receives it: variable references already replaced by values.
    /// </summary>
    public class ResolvedObject
    {
        public string Id { get; set; }

        /// <summary>
        /// Local name of the object, e.g. "file_object".
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Definitions namespace of the object.
        /// </summary>
        public string Namespace { get; set; }

        /// <summary>
        /// Null when the object has no behaviors element.
        /// </summary>
        public BehaviorsType Behaviors { get; set; }

        public EntityCollection Entities { get; } = new EntityCollection();

        /// <summary>
        /// Names of the entities that stand for every value: the probe collects all items for them and
        /// the collector filters the items afterwards.
        /// </summary>
        public List<string> EntityWithAllValuesList { get; set; } = new List<string>();

        /// <summary>
        /// Names of the item entities the states need; null: all of them.
        /// </summary>
        public IEnumerable<string> RequiredEntityList { get; set; }

        /// <summary>
        /// Values of the variables, by variable id (variable_object reads them).
        /// </summary>
        public Dictionary<string, List<string>> VariableValues { get; set; } = new Dictionary<string, List<string>>();
    }

    /// <summary>
    /// The entities of a resolved object.
    /// </summary>
    public class EntityCollection : List<EntityType>
    {
        /// <summary>
        /// The first entity of that name, or null.
        /// </summary>
        public EntityType Element(string name)
        {
            return this.FirstOrDefault(e => e.Name == name);
        }
    }
}
