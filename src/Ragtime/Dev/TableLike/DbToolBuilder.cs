/*
 * Generates a standalone schema class for database upgrade tooling inside a namespace named by the
 * transaction id. Each entity becomes a partial class that holds only its stored fields, as plain
 * public fields, with nested child classes and a nested DbTool class. While fields are written,
 * the metadata items their value types point to are gathered in Dependencies, which can be read
 * after Run. DbTool can replace the default DoDbTool, and ClassSatellite adds code after each
 * class.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ragtime.Metadata;

namespace Ragtime.Dev.TableLike
{
  public class DbToolBuilder<T> : Ragtime.Dev.BackendBuilder<T> where T : DevObject
  {
    public readonly ITableLike Entity = null;

    public Action<ITableLike> ToolMethods = new Action<ITableLike>(e => { });

    /// <summary>
    /// When null, DoDbTool writes the nested tool class.
    /// </summary>
    public Action<ITableLike> DbTool;
    public Action<ITableLike> ClassSatellite = new Action<ITableLike>(e => { });

    public readonly string TranId;
    /// <summary>
    /// The set keeps one entry per internal name, however many fields refer to it.
    /// </summary>
    public readonly HashSet<string> Dependencies = new HashSet<string>();

    /// <summary>
    /// Конструктор
    /// </summary>
    public DbToolBuilder(T devObject, ITableLike data, string tranId) : base(devObject, tranId)
    {
      Entity = data;
      TranId = tranId;
    }


    /// <summary>Запуск генератора</summary>
    public override void Run()
    {
      Preamble();
      using (WriteBlock($"namespace {TranId}"))
      {
        using (MainNamespace())
        {
          using (MainClass())
          {
            Class(Entity);
          }
        }
      }
    }

    /// <summary>Класс</summary>
    public void Class(ITableLike entity)
    {
      BlankLine();

      MetadataAttributes(entity as Item, false);
      TableAttribute(entity);
      using (WriteBlock($"public partial class {entity.Name}"))
      {
        // Only stored fields are written, as bare fields with no accessors.
        this.WriteEach(entity.Fields.Where(b => b.IsStored), Field, null, 0, true);
        (DbTool ?? DoDbTool)?.Invoke(entity);
        this.WriteEach(entity.Children, b => Class(b));
      }

      // Runs after the class block closes, so its output sits beside the class; it is called
      // without a null check.
      ClassSatellite(entity);

    }

    /// <summary>Класс: Поле</summary>
    private void Field(Field field)
    {

     
      BlankLine();

      ColumnAttribute(field);
      WriteLine($"public {field.Type} {field.Name};");

      // Metadata item types, and the first type argument of reference-array elements, are recorded
      // as dependencies.
      if (field.ValueType.IsMetadataItem) Dependencies.Add(field.ValueType.GetInternalName(false));
      else if (field.ValueType.IsRefArray) Dependencies.Add(field.ValueType.ElementType.GetArguments()[0].GetInternalName(false));

    }

    private void DoDbTool(ITableLike entity)
    {
      string metadataTypeName;
      // The tool base class is picked by metadata type name; table parts use TablePart, and any
      // other entity gets no DbTool.
      if (entity is IMetadataObject) metadataTypeName = ((IMetadataObject)entity).MetadataTypeName;
      else if (entity is Ragtime.Metadata.TablePart) metadataTypeName = "TablePart";
      else return;

      BlankLine();
      using (WriteBlock($"public class DbTool: global::Ragtime.Data.DbUpgrade.{metadataTypeName}Tool<{entity.Name}>"))
      {
        ToolMethods(entity);

      }
    }

  }
}
