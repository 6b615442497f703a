/*
 * Collects the typed references held in an exportable entity's reference fields by serializing the
 * entity with Json.NET into a null stream. A custom contract resolver limits each
 * metadata-described type to its non-secret fields and table parts. It attaches a converter to
 * reference fields that adds each referenced id and its type id to a shared set and writes null in
 * place of the value. Run returns that set after serialization, and the serialized text itself is
 * discarded.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using System.IO;
using System.Linq;
using Ragtime.Metadata;
using Ragtime.Serialization;
using System.Linq.Expressions;

namespace Ragtime.ImportExport
{
    internal class RefExplorer
    {
        IExportable _Entity;

        HashSet<TypedRef> _Result = new HashSet<TypedRef>();

        public RefExplorer(IExportable entity)
        {
            _Entity = entity;
        }

        public IEnumerable<TypedRef> Run()
        {
            // Reuse handling and the resolver bound to _Result apply only to this serializer; the
            // resolver is created anew on each Run.
            var serializer = new JsonSerializer
            {
                NullValueHandling = NullValueHandling.Ignore,
                ObjectCreationHandling = ObjectCreationHandling.Reuse,
                ContractResolver = new ContractResolver(_Result)
            };

            using (var writer = new StreamWriter(Stream.Null))
            {
                serializer.Serialize(writer, _Entity);
            }

            // The same set instance is returned on every call, so a second Run adds to the first
            // run's results.
            return _Result;
        }




        private class ContractResolver : DefaultContractResolver
        {
            ISet<TypedRef> _Target;

            public ContractResolver(ISet<TypedRef> target)
            {
                _Target = target;
            }

            protected override IList<JsonProperty> CreateProperties(Type type, MemberSerialization memberSerialization)
            {
                var result = new List<JsonProperty>();
                var properties = base.CreateProperties(type, memberSerialization);

                var metadata = Cataloque.GetItem<Metadata.ITableLike>(type, false);

                // Types without table-like metadata keep Json.NET's default properties.
                if (metadata == null)
                    return properties;

                // ToDictionary throws if two properties share a name.
                var propertiesMap = properties.ToDictionary(a => a.PropertyName);

                foreach (var field in metadata.Fields)
                {
                    var property = CreateProperty(field, propertiesMap);
                    if (property != null)
                        result.Add(property);
                }

                foreach (var item in metadata.Children.OfType<TablePart>())
                    result.Add(CreateTablePartProperty(type, item));

                return result;
            }

            private JsonProperty CreateProperty(FieldBase field, Dictionary<string, JsonProperty> templates)
            {
                // Secret fields are left out of the contract, so references held in them are never
                // collected.
                if (field.Secret)
                    return null;

                // The indexer throws if a metadata field has no matching serialized property.
                var property = templates[field.Name];

                if (field.IsStaticReference)
                {
                    property.Converter = new CollectReferenceConverter(field.RefTo.TargetType.MetadataId, _Target);
                }
                else if (field.IsVarReference)
                {
                    // A variable reference has no fixed type, so Guid.Empty is used as the type
                    // id. The value provider is built from the field name and its column name plus
                    // TypeId, and a TypedRef it yields is added unchanged.
                    property.Converter = new CollectReferenceConverter(Guid.Empty, _Target);
                    property.ValueProvider = TypedRefValueProvider.Get(field.Name, field.ColName + "TypeId");
                }
                else if (field.ValueType.IsRefArray)
                {
                    // For reference arrays, the type id comes from the first generic argument of
                    // the element type.
                    property.Converter = new CollectReferenceConverter(field.ValueType.ElementType.GetArguments()[0].MetadataId, _Target);
                }

                return property;
            }

            private JsonProperty CreateTablePartProperty(Type entityType, TablePart metadata)
            {
                // Table parts are exposed as a List of the part's entity type, read through the
                // public instance property named NamePlural. Their rows then pass through this
                // resolver and have their own references collected.
                var result = new JsonProperty();

                result.PropertyName = metadata.NamePlural;
                result.PropertyType = typeof(List<>).MakeGenericType(metadata.EntityType);

                result.ValueProvider = new ReflectionValueProvider(entityType.GetProperty(metadata.NamePlural, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public));

                result.Readable = true;
                result.Writable = true;

                return result;
            }




            private class CollectReferenceConverter : JsonConverter
            {
                Guid _TypeId;
                ISet<TypedRef> _Target;

                public CollectReferenceConverter(Guid typeId, ISet<TypedRef> target)
                {
                    _TypeId = typeId;
                    _Target = target;
                }

                public override bool CanConvert(Type objectType) => true;

                public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer) => null;

                /// <summary>
                /// Example: an array of two RefLike values adds two TypedRefs carrying this
                /// converter's type id, and a plain Guid adds one. Every branch writes null, so no
                /// reference values reach the output.
                /// </summary>
                public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
                {
                    if (value == null)
                    {
                    }
                    else if (value.GetType().IsArray)
                    {
                        foreach (RefLike val in ((Array)value).Cast<RefLike>().ToArray())
                            _Target.Add(new TypedRef(val.Value, _TypeId));
                    }
                    else if (value is TypedRef typedRef)
                        _Target.Add(typedRef);
                    else
                        _Target.Add(new TypedRef((Guid)value, _TypeId));

                    writer.WriteNull();
                }
            }
        }
    }
}
