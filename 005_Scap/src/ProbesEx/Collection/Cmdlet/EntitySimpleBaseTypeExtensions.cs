/*
 * Turns a dictionary of object entities into an item record named entityName, with one field per
 * entry keeping its key, value and datatype, and duplicate field names allowed.
 */
using System.Collections.Generic;
using Scap.Bridge.Oval.Model;
using Scap.Bridge.Oval.Model.Sc;

namespace Scap.ProbesEx.Collection.Cmdlet
{
	static class EntitySimpleBaseTypeExtensions
	{
		public static EntityItemType ToItemRecord(this IDictionary<string, EntitySimpleBaseType> dictionary, string entityName)
		{
			EntityItemType entityItemType = new EntityItemType(entityName)
			{
				DataType = DatatypeEnumeration.Record ,
				Fields = { AllowDuplicateName = true }
			};
			foreach (var entity in dictionary)
			{
				entityItemType.Fields.Add(new ItemFieldType()
				{
					Name = entity.Key,
					Value = entity.Value.Value,
					DataType = entity.Value.DataType
				});
			}
			return entityItemType;
		}
	}
}
