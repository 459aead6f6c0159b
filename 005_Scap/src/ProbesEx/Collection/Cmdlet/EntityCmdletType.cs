/*
 * Wraps an OVAL entity or field element and checks it when it is built. Callers create each
 * wrapper only through its explicit casts from EntityType or FieldType. The base class needs a
 * non-blank name and, for entities, a non-blank value unless xsi:nil is set, and then exposes the
 * element's attributes read-only. The verb and GUID types go through the protected base
 * constructor, which skips those base checks, and apply their own rules instead.
 */
using System;
using System.Linq;
using Scap.Bridge.Oval.Model;

#pragma warning disable 1591

namespace Scap.ProbesEx.Collection.Cmdlet
{
  internal class EntityCmdletVerbType : EntitySimpleBaseType
  {
    /// <summary>
    /// Checked with Enumerable.Contains, which compares strings ordinally and case-sensitively, so
    /// "get" or "GET " is rejected while "Get" passes.
    /// </summary>
    public static readonly string[] LegalVerbs = {
      "Approve",   "Assert",  "Compare", "Confirm", "Find",
      "Get",       "Import",  "Measure", "Open",    "Ping",
      "Read",      "Request", "Resolve", "Search",  "Select",
      "Show",      "Test",    "Trace",   "Watch"
    };

    /// <summary>
    /// The checks run in order and the first failure throws, so an element with the wrong operation
    /// fails even if its value is also bad.
    /// </summary>
    private EntityCmdletVerbType(IEntityElement entityElement) : base(entityElement)
    {
      if (entityElement.Operation != OperationEnumeration.Equals)
      {
        throw new Exception(
          '\"' + entityElement.Name + "\" is only supported equals operation.");
      }

      // The empty and nil check comes before the verb lookup, so a missing value is reported as
      // missing rather than as an illegal verb.
      if (entityElement.XsiNil || string.IsNullOrEmpty(entityElement.Value))
      {
        throw new Exception("EntityCmdletVerbType value must be specified.");
      }

      if (!LegalVerbs.Contains(entityElement.Value))
      {
        throw new Exception('\"' + entityElement.Value + "\" verb is illegal.");
      }
    }

    public static explicit operator EntityCmdletVerbType(EntityType entityType)
    {
      return new EntityCmdletVerbType(entityType);
    }

    public static explicit operator EntityCmdletVerbType(FieldType fieldType)
    {
      return new EntityCmdletVerbType(fieldType);
    }
  }

  internal class EntityObjectGuidType : EntitySimpleBaseType
  {
    /// <summary>
    /// "B" is the braced, hyphenated form, as in {xxxxxxxx-xxxx-xxxx-xxxx-xxxxxxxxxxxx};
    /// TryParseExact rejects the bare or parenthesised forms.
    /// </summary>
    private const string StringFormat = "B";

    private EntityObjectGuidType(IEntityElement entityElement) : base(entityElement)
    {
      Guid result;
      // Only the equals operation is validated; with any other operation, or with xsi:nil set, any
      // text is accepted.
      if (entityElement.Operation == OperationEnumeration.Equals &&
          !entityElement.XsiNil &&
          !Guid.TryParseExact(entityElement.Value, StringFormat, out result))
      {
        throw new Exception('\"' + entityElement.Name + "\" is not GUID, according OVAL.");
      }
    }

    /// <summary>
    /// Uses the same "B" format, so a value produced here passes the constructor's check.
    /// </summary>
    public static string ToString(Guid guid)
    {
      return guid.ToString(StringFormat);
    }

    public static explicit operator EntityObjectGuidType(EntityType entityType)
    {
      return new EntityObjectGuidType(entityType);
    }

    public static explicit operator EntityObjectGuidType(FieldType fieldType)
    {
      return new EntityObjectGuidType(fieldType);
    }
  }

  internal class EntitySimpleBaseType
  {
    private readonly IEntityElement _entityElement;

    /// <summary>
    /// A value that is only whitespace counts as missing, just like an absent one.
    /// </summary>
    public EntitySimpleBaseType(EntityType entityType)
    {
      if (string.IsNullOrWhiteSpace(entityType.Name))
      {
        throw new Exception("Entity must have a name.");
      }

      if (!entityType.XsiNil && string.IsNullOrWhiteSpace(entityType.Value))
      {
        throw new Exception(
          '\"' + entityType.Name + "\" must be specified. " +
          "Use xsi:nil=\"true\" to mark the entity none.");
      }

      _entityElement = entityType;
    }

    /// <summary>
    /// Fields need only a name; their value is not checked here.
    /// </summary>
    public EntitySimpleBaseType(FieldType fieldType)
    {
      if (string.IsNullOrWhiteSpace(fieldType.Name))
      {
        throw new Exception("Field must have a name.");
      }

      _entityElement = fieldType;
    }

    /// <summary>
    /// Stores the element without any checks, so derived types must do their own validation.
    /// </summary>
    protected EntitySimpleBaseType(IEntityElement entityElement)
    {
      _entityElement = entityElement;
    }

    public string Value
    {
      get { return _entityElement.Value; }
    }

    public bool XsiNil
    {
      get { return _entityElement.XsiNil; }
    }

    public bool Mask
    {
      get { return _entityElement.Mask; }
    }

    public DatatypeEnumeration DataType
    {
      get { return _entityElement.DataType; }
    }

    public OperationEnumeration Operation
    {
      get { return _entityElement.Operation; }
    }

    public string VarRef
    {
      get { return _entityElement.VarRef; }
    }

    public CheckEnumeration VarCheck
    {
      get { return _entityElement.VarCheck; }
    }

    public CheckEnumeration EntityCheck
    {
      get { return _entityElement.EntityCheck; }
    }

    public ExistenceEnumeration CheckExistence
    {
      get { return _entityElement.CheckExistence; }
    }

    // Cast

    public static explicit operator EntitySimpleBaseType(EntityType entityType)
    {
      return new EntitySimpleBaseType(entityType);
    }

    public static explicit operator EntitySimpleBaseType(FieldType fieldType)
    {
      return new EntitySimpleBaseType(fieldType);
    }
  }
}
