/*
 * Base for generators that write backend C# source. It supplies the shared using list and writes
 * LinqToDB table and column mapping attributes, metadata attributes and static Metadata/Guard
 * members. It also builds expressions that reach a metadata item from its root object, and hands
 * out child templates that emit apply, validate and pre-store code. OuterNamespace, when set,
 * replaces the global:: prefix on every generated type reference.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ragtime.Data;
using Ragtime.Dev.Templating;
using Ragtime.Metadata;
using Ragtime.Security;

namespace Ragtime.Dev
{
  public abstract class BackendBuilder<DevObject> : CsBuilder<DevObject>
		where DevObject : Dev.DevObject
	{
    // ----------------------------------------------------------------------
    public readonly string OuterNamespace;

    // ----------------------------------------------------------------------
    public BackendBuilder(DevObject devObject, string outerNamespace = null)
      : base(devObject)
    {
      // Both constructors share the same usings, so every generated file gets the same imports.
      Construct();
      OuterNamespace = outerNamespace;
    }

    // ----------------------------------------------------------------------
    public BackendBuilder(CsBuilder<DevObject> owner)
      : base(owner)
    {
      Construct();
      OuterNamespace = null;
    }

    // ----------------------------------------------------------------------
    private void Construct()
    {
      Using.Add("global::System");
      Using.Add("global::System.Linq");
      Using.Add("global::System.Linq.Expressions");
      Using.Add("global::System.Collections.Generic");
      Using.Add("global::LinqToDB");
      Using.Add("global::Ragtime");
      Using.Add("global::Ragtime.Data");
      Using.Add("global::Ragtime.TableViewer");
    }

    // ----------------------------------------------------------------------
    public void EndIf()
    {
      WriteLine($"#endif");
    }

    // ----------------------------------------------------------------------
    public void MetadataAttributes(Item item, bool actual = true)
    {
      // A top-level item embeds its metadata as compressed XML. A nested item instead points to
      // the containing metadata type plus its path inside it.
      if (item.IsTopLevel)
        WriteLine($"[global::Ragtime.Metadata.Metadata(`{Factory.Compress(@_.Metadata.AsXmlBytes)}`, `{actual}`)]");
      else
        WriteLine($"[global::Ragtime.Metadata.Metadata(typeof({GetFullName(@_.Metadata)}), `{item.GetPath()}`)]");

      // Only items that carry an id get one; for the rest, the id argument is written from null.
      string id = item is IHasId hasId ? hasId.Id.ToString() : null;

      var metadataObject = item.GetMetadataObject();
      if (metadataObject is object)
        WriteLine($"[global::Ragtime.Metadata.MetadataLocation(`{@_.Project.UnitName}`, `{metadataObject.FullName}`, `{metadataObject.EntityTypeName}`, `{metadataObject.FileName}`)]");

      // The MetadataItem attribute is always written, and falls back to a null type when the item
      // has no metadata object.
      var metadataObjectType = metadataObject != null ? $"typeof({GetFullName(metadataObject)})" : "null";

      WriteLine($"[global::Ragtime.Metadata.MetadataItem({metadataObjectType}, `{id}`, `{item.GetPath()}`)]");
    }

    // ----------------------------------------------------------------------
    public void MetadataAttribute(Collection collection)
    {
      WriteLine($"[global::Ragtime.Metadata.Metadata(typeof({GetFullName(@_.Metadata)}), `{collection.GetPath()}`, true)]");
    }

    // ----------------------------------------------------------------------
    public void TableAttribute
    (
      ITableLike entity)
    {
      WriteLine($"[global::LinqToDB.Mapping.Table(`{entity.Storage.Name}`, IsColumnAttributeRequired = true)]");
    }

    // ----------------------------------------------------------------------
    public void ColumnAttribute
    (
      Field field)
    {
      // Fields without IsStored get no mapping attributes at all.
      if (field.IsStored)
      {
        var entity = field.GetOwner<ITableLike>();
        // Nullability defaults come from the owning entity's storage, so the same field can map
        // differently in different tables.
        var declaration = new ColumnDeclarationBuilder(field, entity.Storage.DefaultCanBeNull).Build();

        Write($"[global::LinqToDB.Mapping.Column(`{field.Storage.Name}`, CanBeNull=`{declaration.Null}`, DataType=global::LinqToDB.DataType.{declaration.DataType}");

        // IndexOf gives the zero-based position in the key, and -1 when the field isn't part of
        // it. For example, the second key field gets PrimaryKeyOrder 1.
        var pkOrder = entity.Key.IndexOf(field);
        if (pkOrder >= 0) Write($", IsPrimaryKey=true, PrimaryKeyOrder=`{pkOrder}`");

        // A RowId column is left out of LinqToDB inserts and updates.
        if (field.RowId)
          Write($@", SkipOnInsert=true, SkipOnUpdate=true");

        WriteLine(@")]");

        Write("[global::Ragtime.Data.ColumnDeclaration(");

        var parts = new List<string>();

        // Only the declaration parts that are set are listed, and Null appears only when it is
        // true.
        if (declaration.FieldName != null) parts.Add("FieldName=\"" + declaration.FieldName + "\"");
        if (declaration.Name != null) parts.Add("Name=\"" + declaration.Name + "\"");
        parts.Add($@"DataType=global::LinqToDB.DataType.{declaration.DataType}");
        if (declaration.Length.HasValue) parts.Add($@"Length={declaration.Length.Value}");
        if (declaration.Precision.HasValue) parts.Add($@"Precision={declaration.Precision.Value}");
        if (declaration.Scale.HasValue) parts.Add($@"Scale={declaration.Scale.Value}");
        if (declaration.ExplicitDefault != null) parts.Add("ExplicitDefault=\"" + declaration.ExplicitDefault + "\"");
        if (declaration.Null) parts.Add("Null=" + declaration.Null.ToLower());

        Write($"{parts.Join(",")}");
        WriteLine(")]");
      }
    }

    // ----------------------------------------------------------------------
    public void DoNotUseAttribute
    (
      Field field)
    {
      // Fields with no reason get no attribute.
      if (field.DoNotUseReason == null)
        return;

      WriteLine($@"[global::Ragtime.Runtime.DoNotUse(""{field.DoNotUseReason}"")]");
    }

    // ----------------------------------------------------------------------
    public void MetadataMembers
    (
      Item item)
    {
      var isTopLevel = item.IsTopLevel;
      // The property type is the item's own runtime metadata class, qualified by OuterNamespace or
      // global::.
      var typeName = ( OuterNamespace == null ? "global::" : OuterNamespace + ".") + item.GetType().FullName;
      // Items with a base get new, so their Metadata and GetMetadata hide the inherited members.
      var newModifier = item.HasBase ? "new" : "";

      BlankLine(2);

      WriteLine("/// <summary>Метаданные</summary>");
      // A top-level item is fetched from the catalogue by its metadata type. A nested item is
      // reached through the path built by GetMetadataPath.
      if (isTopLevel)
        WriteLine($"public static {newModifier} {typeName} Metadata => global::Ragtime.Metadata.Cataloque.GetItem<{typeName}>(typeof({GetFullName(item.GetMetadataObject())}));");
      else
        WriteLine($"public static {newModifier} {typeName} Metadata => {GetMetadataPath(item)};");

      WriteLine($"public {newModifier} {typeName} GetMetadata() => Metadata;");
    }

    // ----------------------------------------------------------------------
    public Scope PrivateNamespace
    (
      string comment = null )
    {
      // The caller must dispose the scope so that the end text is written. A null comment uses the
      // default region label.
      return WriteScope
      (
        begin: () => WriteLine($@"
          #region ({comment ?? "служебное"}) 
          namespace Ragtime.Private {{
            using global::System;
            using global::System.Linq;
            using global::System.Collections.Generic;
            using global::LinqToDB;
            using global::Ragtime;
            using global::Ragtime.Data;
            using global::Ragtime.TableViewer;
        "),
        end: () => WriteLine($@"
          #endregion
          }}
        ")
      );
    }

    // ----------------------------------------------------------------------
    public string GetMetadataPath
    (
      Item item)
    {
      // Walks from the item up through its owners, collecting one segment per level, then reverses
      // the list so the root comes first. For example, an item with key a in collection Cols,
      // whose owner is root N.Obj, yields N.Obj.Metadata.Cols.Get("a").
      var segments = new List<string>();

      while (item != null)
      {
        var collection = item.GetCollection();
        // Items held in a collection are looked up by key through that collection.
        if (collection != null)
        {
          segments.Add(collection.Name + ".Get(\"" + item.GetKey() + "\")");
          item = item.GetOwner();
        }
        else if (item.GetOwner() == null)
        {
          segments.Add((item as IMetadataObject).FullName + ".Metadata");
          item = null;
        }
        else
        {
          segments.Add(item.GetKey());
          item = item.GetOwner();
        }
      }

      segments.Reverse();

      return segments.Join(".");
    }

    // ----------------------------------------------------------------------
    public string GetMetadataPath
    (
      Collection collection)
    {
      // A collection's path is its owner's path plus the collection name, or just the name when it
      // has no owner.
      var owner = collection.Owner;

      if (owner != null)
        return GetMetadataPath(owner) + "." + collection.Name;

      return collection.Name;
    }

    // ----------------------------------------------------------------------
    public void GuardMember
    (
      Ragtime.Metadata.Security security )
    {
      BlankLine(1);
      XmlDoc("summary", "Защитник системы безопасности");

      // Each access to the generated Guard property creates a new guard instance. Without an
      // assigned guard, UnsecuredGuard is used.
      if (security.Assigned)
        WriteLine($"public static {security.Guard} Guard => new {security.Guard}();");
      else
        WriteLine($"public static global::Ragtime.Security.UnsecuredGuard Guard => new global::Ragtime.Security.UnsecuredGuard();");
    }

    // ----------------------------------------------------------------------
    public Template ApplyRules
    (
      string target,
      IEnumerable<Field> fields,
      Ragtime.Metadata.Security security = null ) => new ApplyRulesBuilder(this) { Target = target, Fields = fields, Security = security };

    // ----------------------------------------------------------------------
    public Template Validate
    (
      string target,
      IEnumerable<Field> fields,
      string ruleSet = null,
      string location = null,
      bool size = true ) => new ValidateBuilder(this) { Target = target, Fields = fields, RuleSet = ruleSet, Location = location, ValidateSize = size };

    // ----------------------------------------------------------------------
    public Template PreStore ( string target, IEnumerable<Field> fields,  string location) => new PreStoreBuilder(this) { Target = target, Fields = fields, Location = location };

    // ----------------------------------------------------------------------
    public string LoadWith ( IEnumerable<Field> fields ) => "";

    // ----------------------------------------------------------------------
    public string DefaultPresentationExpression
    (
      IEnumerable<Field> fields)
    {
      // With no matching field, the record's Ref text serves as the presentation.
      var result = @"Ref.ToString()";

      // Only fields whose Type text is exactly "string" and whose name is name or title, ignoring
      // case, are considered. The last match wins, so fields Title then Name give Name ?? "".
      foreach (var field in fields.Where(b => b.Type == "string"))
      {
        switch (field.Name.ToLower())
        {
          case "name": break;
          case "title": break;
          default: continue;
        }

        result = field.Name + " ?? \"\"";

      }

      return result;
    }

    // ----------------------------------------------------------------------
    public string GetFullName
    (
      IMetadataObjectBase metadataObject ) => OuterNamespace == null ? "global::" + metadataObject.FullName : OuterNamespace + "." + metadataObject.FullName;

  }
}
