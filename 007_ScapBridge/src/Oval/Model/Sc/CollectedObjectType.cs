/*
 * Models the collected_objects entries of a system-characteristics document. Each object points at
 * its items only through integer references that match ItemType.Id, and carries its flag and
 * messages alongside.
 */
using System.Collections.Generic;

namespace Scap.Bridge.Oval.Model.Sc
{
    /// <summary>
    /// An object of the collected_objects section: its flag, messages, variable values and item
    /// references.
    /// </summary>
    public class CollectedObjectType
    {
        public string Id { get; set; }
        public string Version { get; set; }
        public string Comment { get; set; }
        /// <summary>
        /// Set to Complete because the zero value of FlagEnumeration is Error.
        /// </summary>
        public FlagEnumeration Flag { get; set; } = FlagEnumeration.Complete;
        public List<MessageType> Messages { get; set; } = new List<MessageType>();
        public List<VariableValueType> VariableValues { get; set; } = new List<VariableValueType>();
        public List<ReferenceScType> References { get; set; } = new List<ReferenceScType>();
    }

    public class ReferenceScType
    {
        /// <summary>
        /// The Id of an item in the same system-characteristics document.
        /// </summary>
        public int ItemRef { get; set; }
    }

    public class VariableValueType
    {
        public string Id { get; set; }
        public string Value { get; set; }
        public bool Mask { get; set; }
    }
}
