/*
 * A Json.NET contract resolver that builds the property list of catalog-described types from their
 * metadata rather than from reflection alone. It follows SerializerSettings: direct mode, ignored
 * metadata ids, internal and secret fields, depth, presentations and read-only. Fields that point
 * at other items can get a companion "Presentation" property, whose converter depends on the
 * phase. Converters are picked from a static bag, and outside the Serialize phase a match is
 * replaced by NullConverter. Resolvers are cached by their settings flags and phase, except when
 * the Ignore list is not empty.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using Ragtime.Metadata;

namespace Ragtime.Serialization
{
	[Trace]
	class ContractResolver : DefaultContractResolver
	{
		/// <summary>
		/// Both bags are static and shared by every resolver. ConcurrentBag does not enumerate in
		/// insertion order, so when several converters accept a type, this list does not decide
		/// which one is chosen.
		/// </summary>
		internal static readonly ConcurrentBag<ConverterBase> KnownConverters;
		internal static readonly ConcurrentBag<PropertyProvider> KnownPropertyProviders = new ConcurrentBag<PropertyProvider>();

		static ContractResolver()
		{
			KnownConverters = new ConcurrentBag<ConverterBase>(new ConverterBase[]
			{
				new DateConverter(true),
				new DateConverter(false),
				new TimeSpanConverter(),
				new GuidConverter(),
				new BooleanConverter(),
				new EnumConverter(),
				new RefConverter(),
				new NumberConverter(),
			});
		}

		SerializerSettings _Settings;
		Phase _Phase;
		public ContractResolver(SerializerSettings settings, Phase phase)
		{
			_Settings = settings;
			_Phase = phase;
		}

		/// <summary>
		/// The reflected properties are returned unchanged in direct mode or when the type has no
		/// catalog entry. A type whose metadata id is ignored gets no properties at all.
		/// </summary>
		protected override IList<JsonProperty> CreateProperties(Type type, MemberSerialization memberSerialization)
		{
			var properties = base.CreateProperties(type, memberSerialization);

			if (_Settings.Direct)
				return properties;

			var metadata = Cataloque.GetItem<ITableLike>(type, false);
			if (metadata == null)
				return properties;

			if (_Settings.Ignore.Contains(metadata.Id))
				return new JsonProperty[0];

			var result = new List<JsonProperty>();
			// The reflected properties act as templates keyed by JSON name. Every catalog field
			// must have one whose name equals field.Name, or the lookup in the field pass throws.
			var templates = properties.ToDictionary(a => a.PropertyName);

			foreach (var field in metadata.GetFields(true, false, false))
				result.AddRange(CreateProperties(field, templates));

			// Table parts become list properties unless the depth is limited to the object itself.
			if(_Settings.Depth != SerializationDepth.Object)
				foreach (var part in metadata.Children.OfType<TablePart>())
					result.Add(CreateTablePartProperty(type, part));

			// A provider that returns null adds nothing.
			foreach(var provider in KnownPropertyProviders)
				result.AddRange(provider(metadata, _Settings) ?? Enumerable.Empty<JsonProperty>());
			
			// Readonly makes every property here non-writable, including those added by providers.
			if (_Settings.Readonly)
				foreach (var a in result)
					a.Writable = false;
			return result;
		}

		/// <summary>
		/// Yields nothing, one property or two for each field: the field's own property, then
		/// possibly its presentation.
		/// </summary>
		private IEnumerable<JsonProperty> CreateProperties(FieldBase field, Dictionary<string, JsonProperty> templates)
		{
			if (field.Secret) yield break;
			if (field.Internal && !_Settings.Internal) yield break;
			if (field is Field tableField && tableField.IsAuxiliary)
			{
				if(_Settings.Depth == SerializationDepth.Object) 
					yield break;
			}
			var jp = templates[field.Name];
			// The template is changed in place so that references to ignored types serialize as
			// null. Get never caches a resolver with a non-empty Ignore list, so these changes
			// stay out of shared resolvers.
			if (_Settings.Ignore.Count > 0)
			{
				if(field.ValueType.IsMetadataItem && _Settings.Ignore.Contains(field.ValueType.MetadataId))
					jp.ValueProvider = new NullValueProvider();
				else if(field.IsStaticReference && _Settings.Ignore.Contains(field.RefTo.TargetType.MetadataId))
					jp.ValueProvider = new NullValueProvider();
				else if (field.IsVarReference)
					jp.ValueProvider = VarRefValueProvider.Get(field.Name, field.ColName + "TypeId", _Settings.Ignore);
				else if (field.ValueType.IsRefArray)
				{
					var arrayRefType = field.ValueType.ElementType.GetArguments()[0];
					if (_Settings.Ignore.Contains(arrayRefType.MetadataId))
						jp.ValueProvider = new NullValueProvider();
				}
				else if (field.ValueType.IsArray)
				{
					if (_Settings.Ignore.Contains(field.ValueType.ElementType.MetadataId))
						jp.ValueProvider = new NullValueProvider();
				}
			}

			yield return jp;

			if (!_Settings.Presentations)
				yield break;

			var valueProvider = jp.ValueProvider;

			// The branches are checked in order, so a static reference wins over the later cases;
			// a reference array, for example, gets Ref._TypeId.
			Guid presentationType;
			if (field.IsStaticReference)
			{
				presentationType = field.RefTo.TargetType.MetadataId;
			}
			else if (field.IsVarReference)
			{
				presentationType = TypedRef._TypeId;
				valueProvider = TypedRefValueProvider.Get(field.Name, field.ColName + "TypeId");
			}
			else if (field.IsActiveLink)
			{
				presentationType = field.LinkTo.TargetType.MetadataId;
				valueProvider = LinkValueProvider.Get(field);
			}
			else if (field.TypeId)
			{
				presentationType = PresentationProvider.TypeId;
			}
			else if (field.ValueType.IsRefArray)
				presentationType = Ref._TypeId;
			else if (field.ValueType.IsArray)
				presentationType = field.ValueType.ElementType.MetadataId;
			else
				presentationType = field.ValueType.MetadataId;

			var isArray = field.ValueType.IsArray;
			// Guid.Empty means the field has no presentation. For a ColName of "Owner" the extra
			// property is "OwnerPresentation", typed string[] for arrays. A phase other than
			// Serialize or Explore leaves it with no converter.
			if (presentationType != Guid.Empty)
			{
				var presentation = new JsonProperty
				{
					PropertyName = field.ColName + "Presentation",
					PropertyType = isArray ? typeof(string[]) : typeof(string),
					ValueProvider = valueProvider,
					Readable = true,
				};
				switch (_Phase)
				{
					case Phase.Serialize:
						presentation.Converter = new GetPresentationConverter(presentationType);
						break;
					case Phase.Explore:
						presentation.Converter = new LoadPresentationConverter(presentationType);
						break;
				}
				yield return presentation;
			}

		}

		/// <summary>
		/// Reads the public instance property named by NamePlural and types it as List of the
		/// part's entity type. It is writable here, but the Readonly pass in CreateProperties still
		/// clears that, because the property is added to the result before that pass.
		/// </summary>
		public JsonProperty CreateTablePartProperty(Type entityType, TablePart metadata)
		{
			var jp = new JsonProperty();
			jp.PropertyName = metadata.NamePlural;
			jp.PropertyType = typeof(List<>).MakeGenericType(metadata.EntityType);
			jp.ValueProvider = new ReflectionValueProvider(entityType.GetProperty(metadata.NamePlural, BindingFlags.Instance | BindingFlags.Public));
			jp.Readable = true;
			jp.Writable = true;
			return jp;
		}

		/// <summary>
		/// Returns the first converter that accepts both the type and the settings, or
		/// NullConverter in that case outside the Serialize phase. Null entries are skipped, and
		/// null is returned when nothing matches.
		/// </summary>
		protected override JsonConverter ResolveContractConverter(Type objectType)
		{
			foreach (var converter in KnownConverters)
			{
				if (converter?.CanConvert(objectType) == true)
				{
					if (converter.CanConvert(_Settings))
					{
						if (_Phase == Phase.Serialize)
							return converter;
						else
							return NullConverter.Instance;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Mirrors the settings that shape a resolver. Ignore is not included, which is why Get
		/// skips the cache whenever it is not empty.
		/// </summary>
		private struct Key
		{
			public bool Direct;
			public bool Presentations;
			public SerializationDepth Depth;
			public bool Internal;
			public bool Readonly;
			public bool CorrectOffset;
			public bool PrettyLook;
			public TypeNameHandling TypeNameHandling;
			public NullValueHandling NullValueHandling;
			public Phase Phase;
		}
		private static ConcurrentDictionary<Key, ContractResolver> _Resolvers
			= new ConcurrentDictionary<Key, ContractResolver>();
		/// <summary>
		/// The resolver stored for a key keeps the settings object from the first call that created
		/// it, and later calls with equal flags receive that resolver.
		/// </summary>
		public static ContractResolver Get(SerializerSettings settings, Phase phase)
		{
			if (settings.Ignore.Count > 0)
				return new ContractResolver(settings, phase);

			var key = new Key
			{
				Direct = settings.Direct,
				Presentations = settings.Presentations,
				Depth = settings.Depth,
				Internal = settings.Internal,
				Readonly = settings.Readonly,
				CorrectOffset = settings.UseClientOffset,
				PrettyLook = settings.PrettyLook,
				TypeNameHandling = settings.TypeNameHandling,
				NullValueHandling = settings.NullValueHandling,
				Phase = phase,
			};
			return _Resolvers.GetOrAdd(key, _ => new ContractResolver(settings, phase));
		}
	}
}
