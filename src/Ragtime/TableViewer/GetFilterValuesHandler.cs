/*
 * Returns the distinct values of one column, taken from rows that pass both the user filter and
 * the subset filter, for a filter's value list. How the values are shaped depends on the field's
 * metadata. A field that is not presentable yields anonymous objects holding just that column. A
 * plain reference yields dictionaries pairing each id with its presentation text. A reference
 * whose target type varies adds the type id as well. For both reference kinds, every presentation
 * is loaded before any is read.
 */
using System.Linq;
using System.Collections.Generic;
using Newtonsoft.Json;
using Ragtime;
using Ragtime.Runtime;
using Ragtime.Metadata;
using Ragtime.Dynamic;
using Ragtime.Data;

namespace Ragtime.TableViewer
{
    public class GetFilterValuesHandler<T>
    {

        public object[] Run(GetFilterValuesArgs<T> args, IQueryable<T> data)
        {
            ITableLike tableMetadata = Cataloque.GetTableLike(typeof(T), true);
            Field field = tableMetadata.Fields.Get(args.Field);

            // Both filters are applied before projecting, so the list only offers values that the
            // current rows actually contain.
            var q = data.Where(args.UserFilter).Where(args.SubsetFilter);


            if (!field.IsPresentable)
            {
                // Wrapping the value in an object named after the field lets each result carry its
                // own column name, like the dictionaries in the other branches do.
                var selector = new DynamicSelector<T, object>("new { "+field.Name+"=_." + field.Name+" }");
                return q.Select(selector.Expression()).Distinct().ToArray();
            }
            else if (!field.IsVarReference)
            {
                var selector = new DynamicSelector<T, object>("_." + field.Name);
                var refs = q.Select(selector.Expression()).Distinct().ToArray();
                // With no distinct references there is nothing to load, so an empty array is
                // returned and the presentation service is never called.
                if (refs.Length == 0) return new object[0];

                // Every reference is passed to Load before the Get loop below starts, so each Get
                // happens only after all loads are done.
                for (int i = 0; i < refs.Length; i++)
                    Ragtime.Presentation.Service.Load(field, refs[i]);

                var result = new Dictionary<string, object>[refs.Length];
                for (int i = 0; i < result.Length; i++)
                {
                    var id = refs[i];
                    result[i] = new Dictionary<string, dynamic>()
                    {
                        { field.Name, id},
                        { field.PresentationFieldName, Ragtime.Presentation.Service.Get(field, id, _ => "") }
                    };
                }
                return result;
            }
            else
            {
                // The reference value and its type id column are combined into one TypedRef per
                // row, so Distinct works on the pair rather than on the id alone.
                var selector = new DynamicSelector<T, object>("new Ragtime.TypedRef(_." + field.Name + ", _." + field.TypeIdFieldName + ")");
                var refs = q.Select(selector.Expression()).Distinct().Cast<TypedRef>().ToArray();
                if (refs.Length == 0) return new object[0];

                for (int i = 0; i < refs.Length; i++)
                    Ragtime.Presentation.Service.Load(field, refs[i]);

                var result = new Dictionary<string, object>[refs.Length];

                for (int i = 0; i < result.Length; i++)
                {
                    var id = refs[i];
                    result[i] = new Dictionary<string, dynamic>()
                    {
                        { field.Name, id.Ref},
                        { field.TypeIdFieldName, id.TypeId},
                        { field.PresentationFieldName, Ragtime.Presentation.Service.Get(field, id, _ => "") }
                    };
                }
                return result;

            }
        }

    }
}
