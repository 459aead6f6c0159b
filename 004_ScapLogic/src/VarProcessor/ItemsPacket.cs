/*
 * Pairs a flag with a list of items; the parameterless constructor starts with an empty list,
 * while the other stores the given list reference.
 */
using Scap.Bridge.Oval.Model;
using Scap.Bridge.Oval.Model.Sc;
using System.Collections.Generic;

namespace Scap.Logic.VarProcessor
{
    public class ItemsPacket
    {
        public FlagEnumeration Flag { get; set; }

        public List<ItemType> ItemTypes { get; set; }

        public ItemsPacket()
        {
            ItemTypes = new List<ItemType>();
        }

        public ItemsPacket(FlagEnumeration objFlag, List<ItemType> objItems)
        {
            Flag = objFlag;
            ItemTypes = objItems;
        }
    }
}
