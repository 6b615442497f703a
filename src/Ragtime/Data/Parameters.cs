/*
 * Base for parameter sets whose values live in public properties named after the entries of a
 * Parameter.Collection. The members read those properties by reflection. A value counts as set
 * when it is neither null nor equal to its type's default, and that test drives both the equality
 * filter built against a table and the required-parameter check. Clone copies by serializing and
 * then deserializing through Service.
 */
namespace Ragtime.Data {
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Linq.Expressions;
using System.Reflection;
using LinqToDB;
using LinqToDB.Mapping;
using Ragtime.Metadata;
using Ragtime.Serialization;
using Ragtime.TableViewer;


public abstract class Parameters
  {

    /// <summary>
    ///   Запрашиваемые параметры
    /// </summary>

    public readonly HashSet<Parameter> Requested = new HashSet<Parameter>();


    public abstract void Complete();


    public abstract void Validate();


    public T Clone<T>()
      where T : Parameters
    {
      var data = Service.Serialize(this);
      return Service.Deserialize<T>(data);
    }


    protected TableFilter GetFilter<T>(Parameter.Collection thisMetadata)
    {
      var result = new TableFilter();

      var dataMeta = Cataloque.GetTableLike(typeof(T));
      var thisType = GetType();
      foreach (Parameter mp in thisMetadata)
      {
        var thisProp = thisType.GetProperty(mp.Name, BindingFlags.Instance | BindingFlags.Public);
        var thisValue = thisProp.GetValue(this);
        if (thisValue != null && !thisValue.Equals(Utils.Default(thisProp.PropertyType)))
        {
          var dataField = dataMeta.Fields.TryGet(mp.Name);
          if (dataField != null)
            result.Add($"_.{dataField.Name} == @0", null, thisValue);
        }
      }

      return result;
    }


    protected bool HasValue(string name)
    {
      var prop = GetType().GetProperty(name, BindingFlags.Instance | BindingFlags.Public);
      var val = prop.GetValue(this);
      // The default here is taken for the value's runtime type, not the declared property type. A
      // nullable int property holding 0 is boxed as a plain int, so it also counts as unset.
      return val != null && !val.Equals(Utils.Default(val.GetType()));
    }


    protected void ValidateRequired(Parameter.Collection thisMetadata)
    {
      var thisType = GetType();
      foreach (Parameter mp in thisMetadata)
      {
        // Only parameters marked Required are checked, and the first missing one stops validation
        // with an ApplicationError that names its caption.
        if (mp.Required)
        {
          var thisProp = thisType.GetProperty(mp.Name, BindingFlags.Instance | BindingFlags.Public);
          var thisValue = thisProp.GetValue(this);
          if (thisValue == null || thisValue.Equals(Utils.Default(thisValue.GetType())))
            throw new ApplicationError("Параметр " + mp.Ui.Caption + ": значение не указано");
        }
      }
    }
    
    /// <summary>
    /// Получить значение параметра по его имени
    /// </summary>
    public object GetValue(string name) => GetType().GetProperty(name, BindingFlags.Instance | BindingFlags.Public).GetValue(this);

  }

}
