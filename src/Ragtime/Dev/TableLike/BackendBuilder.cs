/*
 * Generates the C# source of a partial class for a table-like metadata entity. Each class gets a
 * region with attributes, one property per field with a hidden backing member, per-field has-value
 * flags, optional static table accessors and nested classes for child entities. Run enters Class.
 * Class calls Field for each field, and Field adds reference, link and presentation members. Class
 * then recurses into the children. The public delegate fields let a caller switch off metadata and
 * table methods, add interfaces, append methods and add per-field code before Run is called.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ragtime.Metadata;

namespace Ragtime.Dev.TableLike
{
  public class BackendBuilder<T> : Ragtime.Dev.BackendBuilder<T> where T : DevObject
  {
    /// <summary>
    /// The root entity that Run emits; it is set only by the constructor.
    /// </summary>
    public readonly ITableLike Entity = null;

    /// <summary>
    /// Checked again before the class metadata attributes, the metadata members and each field's
    /// Metadata accessor; a null delegate counts as false, so metadata is left out.
    /// </summary>
    public Func<ITableLike, bool> EmitMetadata = new Func<ITableLike, bool>(e => true);
    /// <summary>
    /// Decides whether the static Table accessors are written; null counts as false.
    /// </summary>
    public Func<ITableLike, bool> EmitTableMethods = new Func<ITableLike, bool>(e => true);


    /// <summary>
    /// Extra base types, written after Extends; null or an empty array leaves only the base class,
    /// if any.
    /// </summary>
    public Func<ITableLike, string[]> Interfaces = new Func<ITableLike, string[]>(e => new string[0]);

    /// <summary>
    /// Runs for every class, including nested child classes, to append custom members; it is
    /// invoked without a null check, so it must stay assigned.
    /// </summary>
    public Action<ITableLike> Methods = new Action<ITableLike>(e => { });

    /// <summary>
    /// Runs last inside each field region, so its output follows the reference, link and
    /// presentation members; null is skipped.
    /// </summary>
    public Action<Field> ExtraFieldCode = new Action<Field>(f => { });

    /// <summary>
    /// The default counts the fields whose accessors use has-value flags (calculated or not
    /// stored), so the flag storage matches them; e.g. 3 such fields give 3 flags, and 0 gives no
    /// flag storage at all.
    /// </summary>
    public Func<ITableLike, int> ClassFlagsCount = new Func<ITableLike, int>(e => e.Fields.Count(b => b.IsCalculated || !b.IsStored));



    /// <summary>
    /// Конструктор
    /// </summary>
    public BackendBuilder(CsBuilder<T> owner, ITableLike data) : base(owner) { Entity = data; }


    /// <summary>Запуск генератора</summary>
    public override void Run()
    {
      Class(Entity);
    }

    /// <summary>Класс</summary>
    private void Class(ITableLike entity)
    {
      BlankLine();

      using (Region(string.Concat("Класс: ", entity.Name)))
      {
        XmlDoc(entity.Doc);

        using (Region("(аттрибуты)"))
        {
          GeneratedCodeAttribute();
          // Class-level metadata attributes are requested only when EmitMetadata agrees; the
          // entity is passed on as Item.
          if (EmitMetadata?.Invoke(entity) ?? false) MetadataAttributes(entity as Item);
          TableAttribute(entity);
        }


        // Builds the base list with Extends first, then the interfaces; with neither, bases stays
        // empty.
        IEnumerable<string> concat = Interfaces?.Invoke(entity) ?? new string[0];
        if(entity.Extends!=null) concat = concat.Prepend<string>(entity.Extends);
        var bases = Utils.Join(concat);
        // Only a non-empty list gets the colon, so a class with no bases is declared without one.
        if (bases != "") bases = ": " + bases;

        using (WriteBlock($"public partial class {entity.Name}{bases}"))
        {
          if (EmitMetadata?.Invoke(entity) ?? false) MetadataMembers(entity as Item);

          this.WriteEach(entity.Fields, f => Field(f, entity));
          // Called without a null check; the count sizes the GetHasValue/SetHasValue storage that
          // the field getters and setters call.
          ClassFlags(ClassFlagsCount(entity));
          if (EmitTableMethods?.Invoke(entity) ?? false) TableMethods(entity);

          Methods(entity);
          // Children go through this same method inside the open block, so they become nested
          // partial classes with their own fields, flags and table methods.
          this.WriteEach(entity.Children, b => Class(b));
        }
      }
    }

    /// <summary>Класс: Поле</summary>
    private void Field(Field field, ITableLike entity)
    {
      // The table that owns the field; it is the parameter type of the virtual expression and
      // lambda members.
      var fldTable = field.GetTable();

      BlankLine();

      using (Region($"Поле: {field.Name}"))
      {
        var fieldType = field.Type;
        // Virtual fields are typed by their value type's full name instead of field.Type.
        if (field.IsVirtual) fieldType = field.ValueType.FullName;

        XmlDoc(field.Doc);
        ColumnAttribute(field);
        if (field.IsVirtual)
        {
          // LINQ to DB translates the property in queries through the generated ΞNameExpression
          // method, not through the getter body.
          WriteLine($"[global::LinqToDB.ExpressionMethod(\"Ξ{field.Name}Expression\")]");
          WriteLine($"[global::Ragtime.Metadata.VirtualFieldAttribute(`{field.VirtualPath}`, `{field.VirtualPathSource}`)]");

        }
        DoNotUseAttribute(field);
        using (WriteBlock($"public {fieldType} {field.Name}"))
        {
          using (WriteBlock($"get"))
          {
            // Flag-tracked fields return the backing value once it is marked set. Otherwise,
            // virtual fields compute through the lambda on each read without caching. Auxiliary
            // fields load through the DoLoad hook and set the flag, so the load runs once. Other
            // fields return the backing value as it is.
            if (field.IsCalculated || !field.IsStored)
            {
              WriteLine($"if(GetHasValue({_.GetFieldFlag(field)})) return Ξ{field.Name};");
              using (WriteBlock($"else"))
              {
                if (field.IsVirtual) WriteLine($"return Ξ{field.Name}Lambda(this);");
                else
                {
                  if (field.IsAuxiliary)
                  {
                    WriteLine($"DoLoad{field.Name}(ref Ξ{field.Name});");
                    WriteLine($"SetHasValue({_.GetFieldFlag(field)});");
                  }
                  WriteLine($"return Ξ{field.Name};");
                }
              }
            }
            else WriteLine($"return Ξ{field.Name};");

          }
          using (WriteBlock($"set"))
          {
            WriteLine($"Ξ{field.Name} = value;");
            // Setting the flag lets later reads skip the lambda or DoLoad; the DoAfterChange hook
            // runs after every assignment.
            if (field.IsCalculated || !field.IsStored) WriteLine($"SetHasValue({_.GetFieldFlag(field)});");
            WriteLine($"DoAfterChange{field.Name}(value);");
          }
        }
        WriteLine($"private {fieldType} Ξ{field.Name};");
        // Partial void methods with no implementing part are dropped together with their calls, so
        // these hooks cost nothing unless other code implements them.
        WriteLine($"partial void DoAfterChange{field.Name}({fieldType} value);");
        if (field.IsAuxiliary) WriteLine($"partial void DoLoad{field.Name}(ref {fieldType} value);");

        if (field.IsVirtual)
        {
          // A pure virtual field maps straight to its path, e.g. path Owner.Name gives _ =>
          // _.Owner.Name; other virtual fields use the Expression text, which also backs the
          // Lambda getter.
          if (field.IsPureVirtual) WriteLine($"private static Expression<Func<{fldTable.FullName}, {fieldType}>> Ξ{field.Name}Expression() {{ return _ => _.{field.VirtualPath}; }}");
          else WriteLine($"private static Expression<Func<{fldTable.FullName}, {fieldType}>> Ξ{field.Name}Expression() {{ return {field.Expression}; }}");
          WriteLine($"private static Func<{fldTable.FullName}, {fieldType}> Ξ{field.Name}Lambda => {field.Expression};");
        }

        if (EmitMetadata?.Invoke(entity) ?? false) WriteLine($"public static global::Ragtime.Metadata.Field {field.Name}Metadata => Metadata.Fields.Get(`{field.Name}`);");

        Field_ReferenceMembers(field);
        Field_LinkMembers(field);
        Field_PresentationMembers(field);
        ExtraFieldCode?.Invoke(field);

      }
    }

    /// <summary>Класс: Поле: Члены (ссылка)</summary>
    private void Field_ReferenceMembers(Field field)
    {
      // Only reference fields get a navigation property; others return here.
      if (!field.IsReference) return;

      BlankLine();

      var thisType = field.GetTable().FullName;
      var thatType = field.RefTo.TargetType.FullName;
      var colName = field.ColName;
      // The navigation property is named by ColName and cached in a Ξ-prefixed member, apart from
      // the key property named by field.Name.
      var fieldName = "Ξ" + colName;
      // Associations are declared only for stored keys. A static reference joins the one key to
      // the target's reference storage column, and CanBeNull is the opposite of Required. A
      // variable reference joins the key plus its ColNameTypeId column to Ref,TypeId.
      if (field.IsStored)
      {
        if (field.IsStaticReference)
        {
          var staticRefFieldName = field.RefTo.TargetObject.RefField.Storage.Name;

          WriteLine($"[global::LinqToDB.Mapping.Association(ThisKey=`{field.Name}`, OtherKey=\"{staticRefFieldName}\", CanBeNull=`{!field.RefTo.Required}`)]");
        }
        else if (field.IsVarReference)
          WriteLine($"[global::LinqToDB.Mapping.Association(ThisKey=`{field.Name + "," + field.ColName + "TypeId"}`, OtherKey=`{"Ref,TypeId"}`, CanBeNull=true)]");
      }
      if (field.IsPureVirtual) WriteLine($"[global::LinqToDB.ExpressionMethod(`{"Ξ" + colName + "Expression"}`)]");
      using (WriteBlock($"public {thatType} {colName}"))
      {
        // Static references resolve from the key alone. Variable references also pass the TypeId
        // column, and their setter passes SetCached callbacks for both the key and the type id.
        if (field.IsStaticReference)
        {
          WriteLine($"get {{ return global::Ragtime.CodeHelper.GetCached({field.Name}, ref {fieldName}); }}");
          WriteLine($"set {{ global::Ragtime.CodeHelper.SetCached(ref {fieldName}, value, _ => {field.Name} = _); }}");
        }
        else
        {
          WriteLine($"get {{ return global::Ragtime.CodeHelper.GetCached({field.Name}, {field.ColName}TypeId, ref {fieldName}); }}");
          WriteLine($"set {{ global::Ragtime.CodeHelper.SetCached(ref {fieldName}, value, _ => {field.Name} = _, _ => {field.ColName}TypeId = _); }}");
        }
      }
      WriteLine($"private {thatType} {fieldName};");
      // The body is the field's Expression text after DropLast with "Ref".
      if (field.IsPureVirtual) WriteLine($"private static Expression<Func<{thisType}, {thatType}>> Ξ{colName}Expression() {{ return {field.Expression.DropLast("Ref")}; }}");

    }

    /// <summary>Класс: Поле: Члены (активная ссылка)</summary>
    private void Field_LinkMembers(Field field)
    {
      // Nothing is emitted unless the link is active and at least one item is not ignored.
      if (!field.IsActiveLink) return;

      var linkItems = field.LinkTo.Items.Where(b => !b.Ignore).ToArray();
      if (linkItems.Length == 0) return;

      BlankLine();
      var thatType = "global::" + field.LinkTo.Type;
      var linkName = field.LinkTo.Name;
      var linkFieldName = "Ξ" + linkName;

      // The target type provides its own nested CodeHelper and Key types, which hold and build the
      // cached link.
      var cacheHelper = "global::" + field.LinkTo.TargetType.FullName + ".CodeHelper";
      var linkKeyType = "global::" + field.LinkTo.TargetType.FullName + ".Key";

      if (field.IsStored) WriteLine($"[global::LinqToDB.Mapping.Association(ExpressionPredicate=\"{linkName}_AssociationPredicate\")]");
      using (WriteBlock($"public {thatType} {linkName}"))
      {
        WriteLine($"get {{ return {cacheHelper}.GetCached(ref {linkFieldName}, {linkName}_GetKey()); }}");
        WriteLine($"set {{ {cacheHelper}.SetCached(ref {linkFieldName}, value, {linkName}_SetKey); }}");
      }

      // Each item sets one key member from a field of this class or from a constant; e.g. items
      // Code from OwnerCode and Kind from constant 2 give { Code = OwnerCode, Kind = 2 }.
      var getKeyBody = Utils.Join(linkItems.Select(item =>
          {
            if (item.ThisField != null) return item.ThatField.Name + " = " + item.ThisField.Name;
            else return string.Format("{0} = {1}", item.ThatField.Name, item.ThisConst);
          }
        ), ", ");

      WriteLine($"private {linkKeyType} {linkName}_GetKey() => new {linkKeyType} {{ {getKeyBody} }};");
      // Only field-backed items are copied back, since constants have no field to write; the
      // example gives OwnerCode = e.Code. If every item is a constant, the body is a lone ';'.
      var setKeyBody = Utils.Join(
          linkItems.Where(item => item.ThisField != null).Select(item => item.ThisField.Name + " = e." + item.ThatField.Name)
        , "; ");
      WriteLine($"private void {linkName}_SetKey({thatType} e) {{ {setKeyBody}; }}");

      if (field.IsStored)
      {

        // The same items joined with &&, e.g. (@this.OwnerCode == that.Code) && (2 == that.Kind),
        // used as the association predicate.
        var predicateBody = Utils.Join(
          linkItems.Select(item =>
          {
            if (item.ThisField != null) return "(@this." + item.ThisField.Name + " == that." + item.ThatField.Name + ")";
            else return string.Format("({0} == that.{1})", item.ThisConst, item.ThatField.Name);
          })
          , " && ");
        WriteLine($"private static Expression<Func<global::{field.GetTable().FullName}, {thatType}, bool>> {linkName}_AssociationPredicate() => (@this,that) => {predicateBody};");

      }
      WriteLine($"private {thatType} {linkFieldName};");


    }

    /// <summary>Класс: Поле: Члены (представление)</summary>
    private void Field_PresentationMembers(Field field)
    {
      if (!field.IsPresentable) return;

      // Branch order decides the form. Static and variable references come first, then reference
      // and enum arrays, which map each element to a string[]. Active links, type ids and the
      // value type's own metadata id follow.
      if (field.IsStaticReference)
        WriteLine($"public string {field.ColName}Presentation => global::Ragtime.Presentation.Service.Get(`{field.RefTo.TargetObject.Id}`, this.{field.Name});");
      else if (field.IsVarReference)
        WriteLine($"public string {field.ColName}Presentation => global::Ragtime.Presentation.Service.Get(this.{field.TypeIdFieldName}, this.{field.Name});");
      else if (field.ValueType.IsRefArray)
        WriteLine($"public string[] {field.ColName}Presentation => this.{field.Name}.Select(_ => global::Ragtime.Presentation.Service.Get(`{field.ValueType.ElementType.GetArguments()[0].MetadataId}`, _)).ToArray();");
      else if (field.ValueType.IsArray && field.ValueType.ElementType.IsEnum)
        WriteLine($"public string[] {field.ColName}Presentation => this.{field.Name}.Select(_ => global::Ragtime.Presentation.Service.Get(`{field.ValueType.ElementType.MetadataId}`, _)).ToArray();");
      else if (field.IsActiveLink)
        WriteLine($"public string {field.ColName}Presentation => global::Ragtime.Presentation.Service.Get(`{field.LinkTo.TargetObject.Id}`, {field.LinkTo.Name}_GetKey());");
      else if (field.TypeId)
        WriteLine($"public string {field.ColName}Presentation => global::Ragtime.Presentation.Service.Get(global::Ragtime.Metadata.PresentationProvider.TypeId, this.{field.Name});");
      else
        WriteLine($"public string {field.ColName}Presentation => global::Ragtime.Presentation.Service.Get(`{field.ValueType.MetadataId}`, this.{field.Name});");

    }

    /// <summary>Класс: Флаги полей</summary>
    private void ClassFlags(int count = Int32.MaxValue)
    {
      // A zero count writes no flag storage at all.
      if (count == 0) return;

      BlankLine();

      using (Region("(служебное: field flags)"))
      {
        // Up to 32 flags fit a BitVector32, indexed by the mask 1 << flag; e.g. flag 3 reads mask
        // 8. Larger counts use a BitArray sized to count and indexed by the flag itself.
        if (count <= 32) WriteLine($@"
            private bool GetHasValue(int flag) {{ return ΞHasValue[1 << flag]; }}
            private void SetHasValue(int flag, bool value = true) {{ ΞHasValue[1 << flag] = value; }}
            private global::System.Collections.Specialized.BitVector32 ΞHasValue = new global::System.Collections.Specialized.BitVector32();
          ");
        else WriteLine($@"
            private bool GetHasValue(int flag) {{ return ΞHasValue[flag]; }}
            private void SetHasValue(int flag) {{ ΞHasValue[flag] = true; }}
            private global::System.Collections.BitArray ΞHasValue = new global::System.Collections.BitArray({count});
          ");

      }

    }

    /// <summary>Класс: Методы таблицы</summary>
    private void TableMethods(ITableLike entity)
    {
      // Writes three static accessors: every row, rows of a subtype T bound to this class, and
      // every row with the LoadWith clauses built from the field list, cast back to ITable.
      WriteLine($@"
        /// <summary>Таблица: абсолютно все записи</summary>
        public static global::LinqToDB.ITable<{entity.Name}> Table() => global::Ragtime.Data.Database.GetTable<{entity.Name}>();

        /// <summary>Таблица записей дочерних типов</summary>
        public static global::LinqToDB.ITable<T> Table<T>() where T: {(entity.Name)} => global::Ragtime.Data.Database.GetTable<T>();

        /// <summary>Таблица: абсолютно все записи (с подгрузкой вычисляемых полей)</summary>
        public static global::LinqToDB.ITable<{(entity.Name)}> Table(bool withCalculatedFields) => 
          global::Ragtime.Data.Database.GetTable<{(entity.Name)}>()
          {(LoadWith(entity.Fields))}
          as global::LinqToDB.ITable<{(entity.Name)}>
          ;
      ");

    }


  }
}
