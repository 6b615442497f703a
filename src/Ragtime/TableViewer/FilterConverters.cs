using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Ragtime.Data;
using Ragtime.Metadata;
using Ragtime.Runtime;
using Ragtime.Serialization;

namespace Ragtime.TableViewer
{
    /// <summary>
    /// Reads a TableFilter&lt;T&gt; parameter ("userFilter", "filter") from the grid's filter model,
    /// one property per column, the way GetTableData reads its "filterModel". Anything but an object
    /// gives an empty filter.
    /// </summary>
    [Trace]
    class TableFilterConverter : ConverterBase
    {
        public override bool CanConvert(Type objectType)
            => objectType.IsGenericType && objectType.GetGenericTypeDefinition() == typeof(TableFilter<>);

        public override bool CanRead => true;

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            var value = JToken.ReadFrom(reader);
            if (value.Type == JTokenType.Null) return null;

            var result = (TableFilter)System.Activator.CreateInstance(objectType);
            if (value.Type == JTokenType.Object)
            {
                var parser = new TableFilterParser(serializer, Cataloque.GetTableLike(objectType.GenericTypeArguments[0], true));
                parser.Result = result;
                parser.Parse(value as JObject);
            }
            return result;
        }

        public override bool CanWrite => false;

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer) => throw new InvalidOperationException();

        [Init]
        private static void Initialize()
        {
            Service.RegisterConverter(new TableFilterConverter());
        }
    }

    /// <summary>
    /// Reads a DynamicFilter&lt;T&gt; parameter ("subsetFilter", "filter") from its JSON form, such as
    /// ["Age", "&gt;", 18] or [["A", 1], "or", ["B", 2]], the way GetTableData reads its
    /// "subsetFilter". Null or a missing value gives an empty filter.
    /// </summary>
    [Trace]
    class DynamicFilterConverter : ConverterBase
    {
        public override bool CanConvert(Type objectType)
            => objectType.IsGenericType && objectType.GetGenericTypeDefinition() == typeof(DynamicFilter<>);

        public override bool CanRead => true;

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            var value = JToken.ReadFrom(reader);
            // The parameterless constructor is internal, hence nonPublic.
            var result = System.Activator.CreateInstance(objectType, true);
            var parser = new DynamicFilterParser(serializer, Cataloque.GetTableLike(objectType.GenericTypeArguments[0], false));
            parser.Run(value);
            (result as IDynamicFilter).SetPredicate(parser.Predicate);
            return result;
        }

        public override bool CanWrite => false;

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer) => throw new InvalidOperationException();

        [Init]
        private static void Initialize()
        {
            Service.RegisterConverter(new DynamicFilterConverter());
        }
    }
}
