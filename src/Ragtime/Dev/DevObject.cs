/*
 * Creates and drives the per-object developer handlers for metadata objects. Create picks a
 * subclass by reflection from the stub's metadata type name and resolves its metadata from the
 * compiled entity type, the stub itself or a MetadataLoader. The Generate* entry points turn a
 * CodeInfo JSON into Root, apply it to types and fields, and then call the abstract generators
 * that subclasses implement. The shared helpers number fields per owner and give totals, grouping
 * and pivoting defaults. DiffBuilder writes C# source for a nested Diff class that compares two
 * entity instances, their records and their child tables.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json.Linq;
using Ragtime.Metadata.Dev;
using Ragtime.Unit;
using Ragtime.Dev.CodeInfo;
using Ragtime.Metadata;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.Text;
using AliasTuple = System.ValueTuple<string, Microsoft.CodeAnalysis.INamedTypeSymbol>;

namespace Ragtime.Dev
{
  [DebuggerDisplay("{Metadata.FullName}")]
  public abstract class DevObject: IDevObject
  {
    /// <summary>
    /// Получить объект разработчика по клиентскому объекту
    /// </summary>
    public static DevObject Create(IProject project, IMetadataObjectBase stub)
    {
      // For a metadata type name "X" this looks up "Ragtime.Dev.X.DevObject"; GetType with
      // throwOnError true throws when no such type exists, so every metadata type needs a matching
      // subclass.
      var typeName = "Ragtime.Dev." + stub.MetadataTypeName + ".DevObject";
      var type = System.Type.GetType(typeName, true);
      var result = System.Activator.CreateInstance(type) as DevObject;
      result.Project = project;
      result.MetadataLoader = new MetadataLoader(project);
      if(project.Assembly != null)
        result.EntityType = project.Assembly.GetType(stub.EntityTypeName, false);
      // Resolution order: the stub itself if it already is an IMetadataObject, replaced by
      // catalogue metadata of the compiled entity type when that type is found, and the loader
      // only when both give null.
      result.Metadata = stub as IMetadataObject;
      if(result.EntityType != null)
        result.Metadata = Cataloque.Initialize(result.EntityType) as IMetadataObject;
      if(result.Metadata == null)
        result.Metadata = result.MetadataLoader.Load(stub);
      else
        result.Metadata.FileName = stub.FileName;
      return result;
    }
    protected DevObject() { }

    public IProject Project { get; private set; }
    public IMetadataObject Metadata { get; private set; }
    public MetadataLoader MetadataLoader { get; private set; }
    public System.Type EntityType { get; private set; }
    public Root CodeInfo { get; private set; }

    DataContainer IDevObject.GetCodeInfo()
    {
      // A new builder runs on each call, so nothing from an earlier call is reused.
      return new CodeInfoBuilder(this).Run();
    }

    public string GenerateBackend(JObject _codeInfo)
    {
      CodeInfo = _codeInfo.ToObject<Root>();
      // SetCodeInfo must run before generation so that types and field data come from the passed
      // CodeInfo and not from the metadata.
      SetCodeInfo();
      return GenerateBackend();
    }

    public string GenerateWeb(JObject _codeInfo)
    {
      CodeInfo = _codeInfo.ToObject<Root>();
      SetCodeInfo();
      return GenerateWeb();
    }

    public Manifest GenerateManifest(JObject _codeInfo)
    {
      CodeInfo = _codeInfo.ToObject<Root>();
      // SetCodeInfo is skipped here because the manifest reads only Metadata.
      return GenerateManifest();
    }

    /// <summary>
    /// Восстановление CodeInfo - для формирования бэкенда клиенту нужны ссылки и дата из CodeInfo,
    /// а не из метаданных.
    /// </summary>
    protected virtual void SetCodeInfo()
    {
      //Добавление в TypeInfo типов, которых ещё нет
      if(CodeInfo.Types != null)
      {
        foreach(var name in CodeInfo.Types.Keys)
        {
          // Only names missing from TypeInfo are registered, and existing entries are left
          // unchanged; the loader resolves referenced metadata.
          if(!TypeInfo.Has(name))
            TypeInfo.Create(CodeInfo.Types[name], MetadataLoader.Load);
        }
      }
      if(CodeInfo.Fields != null)
      {
        //Работаем не с объектами, а с id
        var fields = new Dictionary<Guid, CodeInfo.Field>();
        foreach(var _field in CodeInfo.Fields)
          fields[_field.Id] = _field;
        foreach(var field in Metadata.GetFields(false, true, true))
        {
          // Fields with no matching CodeInfo entry keep their current state.
          if(fields.TryGetValue(field.Id, out var codeInfo))
            ((Metadata.Dev.IFieldDev)field).SetCodeInfo(codeInfo);
        }
      }
      ;
    }
    public virtual Manifest GenerateManifest()
    {
      return new Manifest {
        MetadataObjects = new[] {
        new Ragtime.Unit.MetadataObject() {
          Id = Metadata.Id,
          FullName = Metadata.FullName,
          EntityTypeName = Metadata.EntityTypeName,
          MetadataTypeName = Metadata.MetadataTypeName,
          Date = Metadata.FileName == null ? 0 : Ragtime.Utils.GetFileDate(Metadata.FileName),
        }}
      };
    }
    public abstract string PrepareCodeAnalisys();
    protected abstract string GenerateBackend();
    protected abstract string GenerateWeb();
    /// <summary>
    /// Генерация кода ТС для клиента.
    /// </summary>
    public abstract string GenerateCli();
    /// <summary>
    /// By default there is no database tool output and both parts are null.
    /// </summary>
    public virtual (string db, IEnumerable<string> json) GenerateDbTool(string tranId) => (default, default);
    public void DoCodeAnalisys()
    {
      var builder = new CodeInfoBuilder(this);
      // The builder's result is discarded, so the run is used only for its side effects.
      builder.Run();
    }

    /// <summary>
    /// Последовательность таблиц сущности.
    /// </summary>
    public virtual IEnumerable<(string Name, Guid Id, object Meta)> GetTables()
    {
      yield break;
    }
    public virtual IEnumerable<(IMethodSymbol, string)> GetMethods()
    {
      yield break;
    }
    public virtual IEnumerable<AliasTuple> GetAliases() { yield break; }

    /// <summary>
    /// Numbers fields within an owner group in first-request order, starting at 0: each new field
    /// gets the group's largest number plus one. For fields A then B under one owner, A gets 0 and
    /// B gets 1, and asking for A again still gives 0. Passing ownerId numbers the field within
    /// another owner's group.
    /// </summary>
    public int GetFieldFlag(FieldBase field, Guid? ownerId = default)
    {
      // Groups are created on demand, keyed by the explicit owner or, if none is given, the
      // field's own OwnerId.
      if(!_FieldMasks.TryGetValue(ownerId ?? field.OwnerId, out var masks))
        _FieldMasks[ownerId ?? field.OwnerId] = masks = new Dictionary<Guid, int>();
      if(!masks.TryGetValue(field.Id, out var result))
      {
        result = -1;
        foreach(var mask in masks.Values)
          result = Math.Max(result, mask);
        result++;
        masks[field.Id] = result;
      }
      return result;
    }
    private Dictionary<Guid, Dictionary<Guid, int>> _FieldMasks = new Dictionary<Guid, Dictionary<Guid, int>>();
    public bool GetTotals(FieldBase _field)
    {
      // Only Ragtime.Metadata.Field carries these settings; any other FieldBase gives false.
      if(_field is Ragtime.Metadata.Field field)
      {
        // An explicit bool Totals wins; otherwise only float-valued fields are totaled.
        if(field.Totals is bool)
          return (bool)field.Totals;
        return field.ValueType.IsFloat;
      }
      return false;
    }
    public bool GetGrouping(FieldBase _field)
    {
      if(_field is Ragtime.Metadata.Field field)
      {
        // Arrays, and date-like fields with Max granularity, are never grouped, even when Grouping
        // is set explicitly.
        if(field.ValueType.IsArray)
          return false;
        if(field.ValueType.IsDateLike && field.Rules.Granularity == DateGranularity.Max)
          return false;
        if(Utils.IsNotNullOrEmpty(field.Grouping))
          return (bool)field.Grouping;
        // With no explicit setting, fields are grouped exactly when they are not totaled.
        return !GetTotals(field);
      }
      return false;
    }
    public bool GetPivoting(FieldBase _field)
    {
      if(_field is Ragtime.Metadata.Field field)
      {
        // An explicit Pivoting wins; otherwise pivoting follows the grouping rule.
        if(Utils.IsNotNullOrEmpty(field.Pivoting))
          return (bool)field.Pivoting;
        return GetGrouping(field);
      }
      return false;
    }
    /// <summary>
    /// Non-Field inputs get an empty list, never null.
    /// </summary>
    public IReadOnlyList<AggFunction> GetAggFunctions(FieldBase field) => (field as Ragtime.Metadata.Field)?.GetAggFunctions() ?? new AggFunction[0];
  }

  public abstract class DevObject<M>: DevObject where M: class, IMetadataObject
  {
    /// <summary>
    /// Gives typed access to the base metadata; the result is null when the metadata is not an M.
    /// </summary>
    public new M Metadata => base.Metadata as M;
    protected DevObject() { }
  }
  class DiffBuilder<T>: BackendBuilder<T> where T: DevObject
  {
    public readonly ITableLike Entity = null;

    public DiffBuilder(CsBuilder<T> owner, ITableLike data): base(owner)
    {
      Entity = data;
    }
    /// <summary>
    /// Maps each table to the method-name suffix used in its generated Compare methods, so that
    /// every table gets a distinct suffix.
    /// </summary>
    private Dictionary<ITableLike, string> _Names = new Dictionary<ITableLike, string>();

    public override void Run()
    {
      BlankLine();
      using(Region("Технология 'Сравнение сущностей'"))
      {
        using(WriteBlock($"partial class {_.Metadata.Name}", " {", "}"))
        {
          using(WriteBlock($"public class Diff", " {", "}"))
          {
            WriteLine($@"
            private Ragtime.EntityDiff.Builder _Result = new Ragtime.EntityDiff.Builder();
            public Ragtime.EntityDiff Get({_.Metadata.Name} a, {_.Metadata.Name} b) {{
              Compare{GetName(Entity)}(a, b);
              return _Result.Build();
            }}
          ");
            // Each table, the root included, gets two Compare overloads with the same suffix, one
            // for a single record and one for a list. The generated code tells them apart by
            // parameter type.
            foreach(var table in GetTables(Entity))
            {
              CompareRecord(table);
              CompareTable(table);
            }
          }
        }
      }
      ;
    }
    private string GetName(ITableLike table)
    {
      // A missing key gives null here, which starts name generation.
      var result = _Names.TryGetValue(table);
      if(result is null)
      {
        result = table.Name;
        var postfix = 1;
        // Suffixes build up: if "Row" is taken, "Row1" is tried, then "Row12", and so on, until
        // the name is unused.
        while(_Names.Values.Any(b => b == result))
          result = result + postfix++;
        _Names[table] = result;
      }
      return result;
    }
    private IEnumerable<ITableLike> GetTables(ITableLike metadata)
    {
      // Pre-order depth-first walk: the parent comes before all of its descendants.
      yield return metadata;
      foreach(var child in metadata.Children)
        foreach(var result in GetTables(child))
          yield return result;
    }
    private void CompareRecord(ITableLike table)
    {
      using(WriteBlock($"private bool Compare{GetName(table)}({table.FullName} a, {table.FullName} b)", " {", "}"))
      {
        WriteLine($"var result = false;");
        // A null record (no stored old one) differs as a whole from a non-null one.
        WriteLine($"if(a == null || b == null) return _Result.Set({table.FullName}.Metadata, a != b);");
        // Only stored fields are compared. Value and string fields use !=, arrays and byte arrays
        // count as equal when both are null or their elements match, and other fields use
        // object.Equals.
        foreach(var field in table.Fields.Where(b => b.IsStored))
        {
          var a = "a." + field.Name;
          var b = "b." + field.Name;
          if(field.ValueType.IsValueOrNullableValue || field.ValueType.IsString)
            WriteLine($"result |= _Result.Set({table.FullName}.Metadata.Fields.GetGetter(`{field.Name}`), {a} != {b});");
          else if(field.ValueType.IsArray | field.ValueType.IsByteArray)
            WriteLine($"result |= _Result.Set({table.FullName}.Metadata.Fields.GetGetter(`{field.Name}`), !({a} == {b} || ({a} != null && {b} != null && {a}.SequenceEqual({b}))));");
          else
            WriteLine($"result |= _Result.Set({table.FullName}.Metadata.Fields.GetGetter(`{field.Name}`), !object.Equals({a}, {b}));");
        }
        // Only stored child tables are compared; each call goes to that child's list overload, and
        // any difference marks the record as changed.
        foreach(var child in table.Children.Where(b => b.Storage.Stored))
          WriteLine($"result |= Compare{GetName(child)}(a.{child.NamePlural}, b.{child.NamePlural});");
        WriteLine($"return result;");
      }
      ;
    }
    private void CompareTable(ITableLike table)
    {
      // The list comparison is false for the same reference and true when exactly one side is null
      // or the counts differ. Otherwise it compares items pairwise and stops at the first
      // differing pair, so later pairs are not visited. The outcome is recorded against the
      // table's metadata.
      WriteLine($@"
        private bool Compare{GetName(table)}(IReadOnlyList<{table.Name}> a, IReadOnlyList<{table.Name}> b) {{
          bool result = false;
          if(a == b) result = false;
          else if(a == null || b == null) result = true;
          else if(a.Count != b.Count) result = true;
          else {{
            for(var i = 0; i < a.Count; i++) {{
              if(Compare{GetName(table)}(a[i], b[i])) {{
                result = true;
                break;
              }}
            }}
          }}
          return _Result.Set({table.FullName}.Metadata, result);
        }}
      ");
    }
  }
}
