/*
 * Builds compiled delegates that read a field's value from a record of type R, and caches them per
 * Field. The cache is static, so all callers using the same R share it. GetValueGetter compiles an
 * expression tree once per Field. GetPresentationGetter wraps that delegate to turn the value into
 * presentation text.
 */
namespace Ragtime.Data {
using System;
using System.Collections.Concurrent;
using System.Linq.Expressions;
using System.Reflection;
using LinqToDB;
using LinqToDB.Mapping;
using Ragtime.Metadata;


public static class Record<R>
  where R : class
  {

    private static ConcurrentDictionary<Field, Func<R, object>> _Getters = new ConcurrentDictionary<Field, Func<R, object>>();


    public static Func<R, object> GetValueGetter(Field field)
    {
      // GetOrAdd may run this factory more than once when threads race, but only one delegate is
      // kept for each field.
      return _Getters.GetOrAdd(field, f =>
      {
        // For a plain field the delegate reads the property of the same name and boxes it to
        // object.
        if (!field.IsVarReference)
        {
          var recExpr = Expression.Parameter(typeof(R), "r");

          var prop = typeof(R).GetProperty(field.Name, BindingFlags.Instance | BindingFlags.Public);
          var propExpr = Expression.MakeMemberAccess(recExpr, prop);
          var convExpr = Expression.Convert(propExpr, typeof(object));

          var funcExpr = Expression.Lambda<Func<R, object>>(convExpr, recExpr);
          return funcExpr.Compile();
        }
        else
        {
          // For a variable reference the value is a TypedRef built from two properties: the
          // field's own id and the one named by TypeIdFieldName. The looked-up constructor takes
          // (Guid, Guid), so both properties must be Guid-typed.
          var recExpr = Expression.Parameter(typeof(R), "r");

          var idProp = typeof(R).GetProperty(field.Name, BindingFlags.Instance | BindingFlags.Public);
          var typeIdProp = typeof(R).GetProperty(field.TypeIdFieldName, BindingFlags.Instance | BindingFlags.Public);
          var typedRefCtor = typeof(TypedRef).GetConstructor(
            BindingFlags.Instance | BindingFlags.Public,
            null,
            new Type[] { typeof(Guid), typeof(Guid) },
            null);
          var typedRefExpr = Expression.New(typedRefCtor, Expression.MakeMemberAccess(recExpr, idProp), Expression.MakeMemberAccess(recExpr, typeIdProp));

          var convTrefExpr = Expression.Convert(typedRefExpr, typeof(object));

          var funcExpr = Expression.Lambda<Func<R, object>>(convTrefExpr, recExpr);
          return funcExpr.Compile();
        }
      });
    }


    public static Func<R, object> GetPresentationGetter(Field field)
    {
      // Non-presentable fields give an empty string for every record, and no getter is compiled.
      if (!field.IsPresentable)
        return r => "";
      else
      {
        // The getter is fetched once, outside the lambda, so each call only runs the cached
        // delegate and the presentation lookup.
        var getValue = GetValueGetter(field);
        return r => Presentation.Service.Get(field, getValue(r));
      }
    }

  }

}
