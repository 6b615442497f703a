/*
 * Describes a type behind one abstract API, built from a runtime System.Type, from a code-info
 * type description with metadata links, or from a name reference resolved later. Create(Type)
 * caches instances by Type, and Create(Codei.Type, loader) caches them by name. Create(string)
 * makes a new Ref on each call, and that Ref looks the name up in the name cache on first use.
 * That name must therefore be registered through the code-info factory before the Ref is queried.
 * Classification properties such as IsInteger or IsDateLike compare PrimitiveTypeName, the first
 * name on the type's base chain that starts with "System.", against fixed name sets.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.Serialization;

using Ragtime.Dev;
using Codei = Ragtime.Dev.CodeInfo;
using Metadata = Ragtime.Metadata;

namespace Ragtime
{
	public abstract class TypeInfo
	{
		/// <summary>
		/// Instances are shared: the first TypeInfo created for a key is returned by every later
		/// Create call for that key.
		/// </summary>
		private static ConcurrentDictionary<Type, TypeInfo> _ByType = new ConcurrentDictionary<Type, TypeInfo>();
		private static ConcurrentDictionary<string, TypeInfo> _ByName = new ConcurrentDictionary<string, TypeInfo>();


		/// <summary>
		/// System.Enum is listed, so enums count as integers and as numbers.
		/// </summary>
		private static HashSet<string> _Integers = new HashSet<string>
		{
			typeof(Byte).FullName,
			typeof(SByte).FullName,
			typeof(System.Enum).FullName,
			typeof(Int16).FullName,
			typeof(Int32).FullName,
			typeof(Int64).FullName,
			typeof(UInt16).FullName,
			typeof(UInt32).FullName,
			typeof(UInt64).FullName
		};

		private static HashSet<string> _Longs = new HashSet<string>
		{
			typeof(Int64).FullName,
			typeof(UInt64).FullName
		};

		private static HashSet<string> _Floats = new HashSet<string>
		{
			typeof(Double).FullName,
			typeof(Single).FullName,
			typeof(Decimal).FullName
		};

		private static HashSet<string> _DateLikes = new HashSet<string>
		{
			typeof(DateTime).FullName,
			typeof(DateTimeOffset).FullName
		};


		public static TypeInfo Create(Type type)
		{
			return type == null ? null :
			_ByType.GetOrAdd(type, t => new BasedOnType(t));
		}
		/// <summary>
		/// GetOrAdd keys on the name only. Once a name is registered, later calls return the first
		/// instance and ignore their own loader.
		/// </summary>
		public static TypeInfo Create(Codei.Type type, MetadataLoader loader)
		{
			return type == null ? null :
			_ByName.GetOrAdd(type.Name, n => new BasedOnCodeInfo(type, loader));
		}
		/// <summary>
		/// Not cached. The returned Ref resolves through Get on first use, which throws if the name
		/// was never registered.
		/// </summary>
		public static TypeInfo Create(string name) => new Ref(name);
		/// <summary>
		/// Throws OperationError for unknown names; Has tests for a name without throwing.
		/// </summary>
		public static TypeInfo Get(string name)
		{
			if (!_ByName.TryGetValue(name, out var result))
				throw new OperationError("539361D20BDB", "TypeId not found: " + name);
			return result;
		}
		public static bool Has(string name) => _ByName.ContainsKey(name);

		public abstract string GetFullName(bool unnullified);
		public abstract string GetInternalName(bool unnullified);
		public abstract bool IsNullable { get; }
		public abstract bool IsArray { get; }
		public abstract bool IsCollection { get; }
		public abstract bool IsList { get; }
		[DataMember]
		public abstract bool IsEnum { get; }
		public abstract bool IsByteArray { get; }
		public abstract bool IsSystemObject { get; }
		public abstract string PrimitiveTypeName { get; }
		[DataMember]
		public abstract Guid MetadataId { get; }
		public abstract bool IsValueOrNullableValue { get; }
		public abstract T GetMetadataItem<T>() where T : class;
		public abstract TypeInfo[] GetArguments();

		public virtual Type Type => null;
		public virtual Type UnnullifiedType => null;
		public virtual Codei.Type CodeInfo => null;
		public virtual TypeInfo ElementType => null;
		[DataMember]
		public virtual Metadata.EnumMember[] EnumMembers => null;
		public virtual bool IsValid => true;


		public string FullName => GetFullName(false);
		/// <summary>
		/// True only when GetMetadataItem finds an item of this type that implements ITableLike.
		/// </summary>
		public bool IsTableLike => GetMetadataItem<Metadata.ITableLike>() != null;

		[DataMember]
		public bool IsInteger => _Integers.Contains(PrimitiveTypeName);
		[DataMember]
		public bool IsLong => _Longs.Contains(PrimitiveTypeName);
		[DataMember]
		public bool IsFloat => _Floats.Contains(PrimitiveTypeName);
		public bool IsNumber => IsFloat || IsInteger;
		[DataMember]
		public bool IsDateLike => _DateLikes.Contains(PrimitiveTypeName);
		public bool IsDateTime => PrimitiveTypeName == typeof(DateTime).FullName;
		public bool IsDateTimeOffset => PrimitiveTypeName == typeof(DateTimeOffset).FullName;
		public bool IsTime => PrimitiveTypeName == typeof(TimeSpan).FullName;
		[DataMember]
		public bool IsBoolean => PrimitiveTypeName == typeof(Boolean).FullName;
		public bool IsString => PrimitiveTypeName == typeof(String).FullName;
		public bool IsGuid => PrimitiveTypeName == typeof(Guid).FullName;


		/// <summary>
		/// Guid.Empty means no metadata link. For code-info nullable wrappers, the wrapped type's
		/// link also counts.
		/// </summary>
		public bool IsMetadataItem => MetadataId != Guid.Empty;
		[DataMember]
		public bool IsEnumObject => IsMetadataItem && IsEnum;
		public bool IsRefObject => GetMetadataItem<Metadata.RefObject>() != null;
		/// <summary>
		/// Recognized only by the element's full-name prefix, so the element type must print as
		/// Ragtime.Ref&lt;...&gt;.
		/// </summary>
		public bool IsRefArray => IsArray && ElementType.GetFullName(false).StartsWith("Ragtime.Ref<");
		public bool IsTableLikeCollection => IsCollection && ElementType.IsTableLike;


		protected TypeInfo() { }


		[DebuggerDisplay("{CodeInfo.Name}")]
		private class BasedOnCodeInfo : TypeInfo
		{
			/// <summary>
			/// Unnullify runs here, so a name ending in "?" must carry its underlying type as the
			/// first argument.
			/// </summary>
			public BasedOnCodeInfo(Codei.Type value, MetadataLoader loader)
			{
				CodeInfo = value;
				UnnullifiedCodeInfo = Unnullify(CodeInfo);
				LoadMetadata = loader;
			}
			readonly Codei.Type UnnullifiedCodeInfo;
			readonly MetadataLoader LoadMetadata;

			object _MetadataItem;
			bool? _IsList;
			bool? _Nullable;
			bool? _IsValueOrNullableValue;
			string _PrimitiveTypeName;

			public override Codei.Type CodeInfo { get; }

			public override string GetFullName(bool unnullified) =>
				(unnullified ? UnnullifiedCodeInfo : CodeInfo).Name;

			public override string GetInternalName(bool unnullified) =>
				(unnullified ? UnnullifiedCodeInfo : CodeInfo).InternalName;

			/// <summary>
			/// Arrays and nullables are recognized from the name suffixes "[]" and "?", not from
			/// structure.
			/// </summary>
			public override bool IsArray =>
				CodeInfo.Name.EndsWith("[]");

			public override bool IsByteArray =>
				CodeInfo.InternalName == typeof(Byte[]).FullName;

			public override bool IsEnum =>
				PrimitiveTypeName == typeof(System.Enum).FullName;

			public override bool IsSystemObject =>
				CodeInfo.InternalName == typeof(Object).FullName;

			public override TypeInfo[] GetArguments() =>
				(CodeInfo.Arguments ?? new Codei.Type[0])
				.Select(b => TypeInfo.Create(b, LoadMetadata)).ToArray();

			/// <summary>
			/// For a nullable with exactly one argument and no metadata of its own, the argument's
			/// metadata id is reported. For example, "E?" over an enum E with metadata gives E's
			/// id.
			/// </summary>
			public override Guid MetadataId
			{
				get
				{
					var result = CodeInfo.Metadata;
					if (result == null && IsNullable && CodeInfo.Arguments?.Length == 1)
						result = CodeInfo.Arguments[0].Metadata;
					return result != null ? result.ItemId : Guid.Empty;
				}
			}

			/// <summary>
			/// The object at the metadata location is loaded once through the loader, and if it is
			/// not itself the wanted item, the nested item is fetched by ItemPath. The loaded
			/// object is kept whatever T was asked for, and a request for a T it does not match
			/// yields null.
			/// </summary>
			public override T GetMetadataItem<T>()
			{
				if (CodeInfo.Metadata == null || CodeInfo.Metadata.ItemId == Guid.Empty)
					return null;
				if (_MetadataItem == null)
				{
					var mainItem = LoadMetadata(CodeInfo.Metadata.ObjectLocation);
					if (mainItem.Id == CodeInfo.Metadata.ItemId)
						_MetadataItem = mainItem;
					else
						_MetadataItem = mainItem.GetItem(CodeInfo.Metadata.ItemPath);
				}
				return _MetadataItem as T;
			}

			public override bool IsCollection => IsArray || IsList;
			public override bool IsList => Utils.Cached(ref _IsList, () => GetFullName(false)
				.StartsWith("System.Collections.Generic.List<"));

			/// <summary>
			/// A name ending in "?" is nullable. Otherwise the type is non-nullable only if
			/// System.ValueType appears in its base chain, so reference types and types with no
			/// base information count as nullable.
			/// </summary>
			public override bool IsNullable => Utils.Cached(ref _Nullable, () =>
			{
				if (CodeInfo.Name.EndsWith("?"))
					return true;
				for (var b = CodeInfo; b != null; b = b.Base)
				{
					if (b.InternalName == "System.ValueType")
						return false;
				}
				return true;
			});

			/// <summary>
			/// Checks the unnullified type, so both a value type and its "?" form count as values.
			/// </summary>
			public override bool IsValueOrNullableValue => Utils.Cached(ref _IsValueOrNullableValue,
				() =>
				{
					for (var b = UnnullifiedCodeInfo; b != null; b = b.Base)
					{
						if (b.InternalName == "System.ValueType")
							return true;
					}
					return false;
				});

			/// <summary>
			/// Walks the base chain of the unnullified type until an internal name starts with
			/// "System.". For example, a user enum based on System.Enum gives "System.Enum", and a
			/// chain with no System type gives System.Object.
			/// </summary>
			public override string PrimitiveTypeName => Utils.Cached(ref _PrimitiveTypeName, () =>
			{
				var b = UnnullifiedCodeInfo;
				while (b != null && !b.InternalName.StartsWith("System."))
				{ b = b.Base; }
				return b != null ? b.InternalName : typeof(Object).FullName;
			});

			/// <summary>
			/// Arrays use Element. Other collections, which here means List&lt;...&gt; names, use
			/// the first type argument.
			/// </summary>
			public override TypeInfo ElementType
			{
				get
				{
					if (IsArray)
						return TypeInfo.Create(CodeInfo.Element, LoadMetadata);
					else if (IsCollection)
						return TypeInfo.Create(CodeInfo.Arguments[0], LoadMetadata);
					else
						return null;
				}
			}

			private Codei.Type Unnullify(Codei.Type codeInfo)
			{
				if (!codeInfo.Name.EndsWith("?"))
					return codeInfo;
				return codeInfo.Arguments[0];
			}
		}

		[DebuggerDisplay("{Type.FullName}")]
		private class BasedOnType : TypeInfo
		{
			public BasedOnType(Type type)
			{
				Type = type;
				UnnullifiedType = Type.Unnullify();
			}

			bool? _IsCollection;
			bool? _IsLilst;
			string _PrimitiveTypeName;
			TypeInfo _ElementType;

			public override Type Type { get; }
			public override Type UnnullifiedType { get; }

			public override string GetFullName(bool unnullified) =>
				FriendlyTypeName.Get(unnullified ? UnnullifiedType : Type);
			public override string GetInternalName(bool unnullified) =>
				FriendlyTypeName.GetInternal(unnullified ? UnnullifiedType : Type);

			public override bool IsArray => Type.IsArray;
			public override bool IsByteArray => Type == typeof(Byte[]);
			public override bool IsValueOrNullableValue => UnnullifiedType.IsValueType;
			public override bool IsEnum => UnnullifiedType.IsEnum;
			public override bool IsSystemObject => FriendlyTypeName.Get(Type) == typeof(Object).FullName;

			public override Guid MetadataId => Metadata.Cataloque.GetId(Type, false);
			public override T GetMetadataItem<T>() => Metadata.Cataloque.GetItem<T>(MetadataId, false);

			public override TypeInfo[] GetArguments() =>
				Type.GetGenericArguments()
				.Select(b => TypeInfo.Create(b))
				.ToArray();


			/// <summary>
			/// True for Nullable&lt;T&gt;, where the unnullified type differs, and for any
			/// reference type.
			/// </summary>
			public override bool IsNullable => Type != UnnullifiedType || !Type.IsValueType;

			/// <summary>
			/// True when the type implements any constructed IReadOnlyCollection&lt;&gt;. Arrays
			/// and List&lt;T&gt; qualify, while a type that exposes only IEnumerable&lt;T&gt; does
			/// not.
			/// </summary>
			public override bool IsCollection => Utils.Cached(ref _IsCollection, () => Type
				.GetInterfaces()
				.Where(interfaceType => interfaceType.IsGenericType)
				.Select(interfaceType => new
				{
					interfaceType,
					baseInterface = interfaceType.GetGenericTypeDefinition()
				})
				.Where(b => b.baseInterface == typeof(IReadOnlyCollection<>))
				.Select(b => b.interfaceType)
				.Any());
			public override bool IsList => Utils.Cached(ref _IsLilst, () =>
				Type.IsGenericType && Type.GetGenericTypeDefinition() == typeof(List<>));

			/// <summary>
			/// Starts at the unnullified type itself, so int? gives System.Int32, and a user class
			/// with no System name on its chain climbs to System.Object.
			/// </summary>
			public override string PrimitiveTypeName => Utils.Cached(ref _PrimitiveTypeName, () =>
			{
				var b = UnnullifiedType;
				while (b != null && !FriendlyTypeName.Get(b).StartsWith("System."))
				{ b = b.BaseType; }
				return FriendlyTypeName.Get(b) ?? typeof(Object).FullName;
			});

			/// <summary>
			/// For non-arrays, the element is the IReadOnlyCollection&lt;&gt; argument, for example
			/// KeyValuePair&lt;K,V&gt; for Dictionary&lt;K,V&gt;.
			/// </summary>
			public override TypeInfo ElementType => Utils.Cached(ref _ElementType, () =>
			{
				if (IsArray)
					return TypeInfo.Create(Type.GetElementType());
				var collection = Type.GetInterfaces()
				.FirstOrDefault(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IReadOnlyCollection<>));
				if (collection != null)
					return TypeInfo.Create(collection.GetGenericArguments()[0]);
				return null;
			});

			/// <summary>
			/// Metadata enum members take priority. Otherwise members are built from the CLR enum,
			/// with each value's name used as both Name and Caption. Non-enums without metadata
			/// give null.
			/// </summary>
			public override Metadata.EnumMember[] EnumMembers
			{
				get
				{
					var entity = GetMetadataItem<Metadata.Enum>();
					if (entity != null)
						return entity.Members.ToArray();
					if (IsEnum)
					{
						var result = new List<Metadata.EnumMember>();
						var values = System.Enum.GetValues(Type);
						foreach (var value in values)
						{
							var builder = new Metadata.EnumMember.Builder(null);
							var valueName = System.Enum.GetName(Type, value);
							// Converted to Int32 whatever the enum's underlying type is.
							builder.Value.Value = Convert.ToInt32(value);
							builder.Name.Value = valueName;
							builder.Caption.Value = valueName;
							result.Add(builder.Build(null, null, int.MinValue));
						}
						return result.ToArray();
					}
					return null;
				}
			}
		}

		/// <summary>
		/// Stands for a type by name and forwards every query to the registered TypeInfo, which it
		/// finds through Get the first time one is needed.
		/// </summary>
		private class Ref : TypeInfo
		{
			private readonly string _Name;
			public Ref(string name)
			{ _Name = name; }

			TypeInfo _Value;

			TypeInfo Value => Utils.Cached(ref _Value, () => TypeInfo.Get(_Name));

			/// <summary>
			/// The plain full name is the stored name, so it needs no lookup.
			/// </summary>
			public override string GetFullName(bool unnullified) =>
				unnullified ? Value.GetFullName(true) : _Name;
			public override string GetInternalName(bool unnullified) =>
				Value.GetInternalName(unnullified);

			public override Type Type => Value.Type;
			public override Codei.Type CodeInfo => Value.CodeInfo;
			/// <summary>
			/// Checks registration without resolving, so an unregistered name gives false instead
			/// of an exception.
			/// </summary>
			public override bool IsValid => TypeInfo.Has(_Name);

			public override bool IsNullable => Value.IsNullable;
			public override bool IsArray => Value.IsArray;
			public override bool IsCollection => Value.IsCollection;
			public override bool IsList => Value.IsList;
			public override bool IsEnum => Value.IsEnum;
			public override bool IsByteArray => Value.IsByteArray;
			public override bool IsSystemObject => Value.IsSystemObject;

			public override string PrimitiveTypeName => Value.PrimitiveTypeName;
			public override Guid MetadataId => Value.MetadataId;
			public override bool IsValueOrNullableValue => Value.IsValueOrNullableValue;

			public override TypeInfo ElementType => Value.ElementType;
			public override Metadata.EnumMember[] EnumMembers => Value.EnumMembers;

			public override T GetMetadataItem<T>() => Value.GetMetadataItem<T>();

			public override TypeInfo[] GetArguments() => Value.GetArguments();
		}

		/// <summary>
		/// Returns the metadata object at a location. BasedOnCodeInfo calls it from GetMetadataItem
		/// and passes it on to the TypeInfos it creates for arguments and elements.
		/// </summary>
		public delegate Metadata.IMetadataObject MetadataLoader(Codei.MetadataLocation location);
	}
}
