/*
 * The collection status of an item or item entity, with aliases for other spellings; Exists is the
 * zero value and the default of items and entities.
 */
using System.ComponentModel;

namespace Scap.Bridge.Oval.Model
{
    public enum StatusEnumeration
    {
        [Description("exists")] Exists,
        [Description("error")] Error,
        [Description("does not exist")] DoesNotExist,
        [Description("not collected")] NotCollected,
        exists = Exists, error = Error, Does_Not_Exist = DoesNotExist, does_not_exist = DoesNotExist,
        doesnotexist = DoesNotExist, Notexist = DoesNotExist, Not_Collected = NotCollected, not_collected = NotCollected,
        notcollected = NotCollected, Notcollected = NotCollected
    }
}
