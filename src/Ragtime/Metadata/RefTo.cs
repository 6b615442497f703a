using System.Xml;
using System.Xml.Linq;

namespace Ragtime.Metadata
{
	/// <summary>
	/// Ссылка на объект того или иного типа
	/// </summary>
	[System.Runtime.Serialization.DataContract]
	public partial class RefTo
		: Item
		, IHasType
	{
		/// <summary>
		/// Значение типа ссылки (<see cref="Type"/> для ссылок на любой тип роли)
		/// </summary>
		private const string VAR_TYPE = "Ragtime.RefObject.IReferencable";

		/// <summary>
		/// Является ссылкой на любой тип
		/// </summary>
		[System.Runtime.Serialization.DataMember]
		public bool IsVar => Type == VAR_TYPE;

		/// <summary>
		/// Тип данных ссылки: используется для генерации сущности, описывающей ссылку.
		/// Указывается как абсолютное имя типа
		/// </summary>
		private TypeInfo _TargetType;

		/// <summary>
		/// Тип сущности, на которую ссылаемся
		/// </summary>
		private string ΞType;

		/// <summary>
		/// Ссылка обязательна ?
		/// </summary>
		private bool ΞRequired;

		/// <summary>
		/// Объект, на который указывает ссылка, является владельцем
		/// </summary>
		private bool ΞIsOwner;
		
		/// <summary>
		/// Ссылка указывает на тип данных
		/// </summary>
		public bool Assigned => Type != null;

		/// <summary>
		/// <see cref="Entity"/>, которой принадлежит <see cref="Field"/> данной ссылки
		/// </summary>
		public FieldBase Owner => GetOwner<FieldBase>();
		
		/// <summary>
		/// Тип данных ссылки: используется для генерации сущности, описывающей ссылку.
		/// Указывается как абсолютное имя типа
		/// </summary>
		[System.Runtime.Serialization.DataMember]
		public TypeInfo TargetType
		{
			get 
			{ 
				// An unassigned reference (Type is null) yields null here rather than an error, so
				// callers can probe unset references safely.
				if (!Assigned) 
					return null;

				// An assigned reference must already have its target type resolved, normally
				// through IHasType.SetType. Reading it before that throws, with the item path in
				// the message.
				OperationError.ThrowIf(_TargetType == null, "DE13004D67CB", () => GetPath() + ": TargetType не установлен");
				return _TargetType; 
			}

			private set => _TargetType = value;
		}
		
		/// <summary>
		/// Тип данных ссылки установлен
		/// </summary>
		public bool HasTargetType => _TargetType != null;

		/// <summary>
		/// Вызывается при обработке ссылки на объект
		/// </summary>
		/// <param name="value"></param>
		void IHasType.SetType(TypeInfo value)
		{
			// Only blanks are filled. A target type or type name that is already set wins over the
			// value passed in.
			if (_TargetType == null)
				TargetType = value;
			// The type name is derived from the resolved type only when none was given. An
			// explicit name such as the "*" form stays as it is.
			if (Type == null)
				Type = value.FullName;
		}

		/// <summary>
		/// <see cref="Entity"/>, на которую указывает данная ссылка
		/// </summary>
		public IReferencable TargetObject
		{
			get
			{
				// The resolved type must map to a metadata item implementing IReferencable.
				// Otherwise this throws, naming the item path and the type's full name.
				IReferencable result = TargetType.GetMetadataItem<IReferencable>();
				OperationError.ThrowIf(result == null, "D62B31A8ADA7", () => GetPath() + ": TargetObject (" + TargetType.FullName + " as IReferencable) не найден");
				return result;
			}
		}

		/// <summary>
		/// Информация о выставленности свойств объекта
		/// </summary>
		protected PropertyInfo ΞInfo = new PropertyInfo();

		/// <summary>
		/// Объект Ragtime.
		/// Рекомендуется создавать непосредственно только объекты
		/// в секции Settings файлов метаданных, в остальных случаях
		/// требуемые объекты должны создаваться в коде подгрузки файлов метаданных
		/// </summary>
		protected RefTo(Item owner, Metadata.Collection collection, string key, int index)
			: base(owner, collection, key, index)
		{}

		/// <summary>
		/// Тип сущности, на которую ссылаемся
		/// </summary>
		[System.Runtime.Serialization.DataMember]
		public string Type
		{
			get { return ΞType; }
			protected set { ΞType = value; }
		}

		/// <summary>
		/// Ссылка обязательна ?
		/// Обязательность ссылки влияет на тип `join`-а при генерации запросов к БД
		/// </summary>
		[System.Runtime.Serialization.DataMember]
		public bool Required
		{
			get { return ΞRequired; }
			protected set { ΞRequired = value; }
		}

		/// <summary>
		/// Если true, то объект, на который указывает ссылка, становится нашим владельцем. При удалении владельца подчиненные объекты удалятся автоматически
		/// </summary>
		[System.Runtime.Serialization.DataMember]
		public bool IsOwner
		{
			get { return ΞIsOwner; }
			protected set { ΞIsOwner = value; }
		}

		/// <summary>
		/// Получить информацию о выставленности свойства объекта по селектору
		/// </summary>
		/// <param name="propertySelector">Селектор свойства</param>
		public IPropertyInfo this[System.Linq.Expressions.Expression<System.Func<RefTo, object>> propertySelector]
			=> ΞInfo.Get(propertySelector);


		/// <summary>
		/// Создает копию этого объекта и возвращает ее билдер для дальнейшего изменения
		/// </summary>
		/// <param name="owner">Владелец клонированного объекта</param>
		public RefTo.Builder Clone(ItemBuilder owner = null)
		{
			var result = new RefTo.Builder(owner);
			// Records the source item, so the new builder knows which built object it started
			// from.
			result.BasedOn = this;
			CopyTo(result);
			return result;
		}


		/// <summary>
		/// Создает копию этого объекта и применяет к результату указанные действия
		/// </summary>
		/// <param name="owner">Владелец клонированного объекта</param>
		/// <param name="init">Действия, выполняемые после создания билдера</param>
		public RefTo.Builder Clone(ItemBuilder owner, System.Action<RefTo.Builder> init)
		{
			var result = Clone(owner);
			init.Invoke(result);
			return result;
		}


		/// <summary>
		/// Копирует все данные в указанный объект
		/// </summary>
		/// <param name="value">Что наполняется</param>
		public void CopyTo(RefTo.Builder value)
		{
			// Only Type, Required and IsOwner are copied. TargetType stays behind, so an item
			// built from this builder gets its target type through SetType again.
			value.Type.Value = Type;
			value.Required.Value = Required;
			value.IsOwner.Value = IsOwner;
		}


		/// <summary>
		/// RefTo has no named child items, so every lookup by name yields null.
		/// </summary>
		protected override Item GetChildItem(string name)
		{
			return null;
		}

		/// <summary>
		/// Likewise there are no child collections.
		/// </summary>
		protected override Metadata.Collection GetChildCollection(string name)
		{
			return null;
		}
	}


	/// <summary>
	/// Часть кода для <see cref="RefTo"/>: дизайнер Ragtime
	/// </summary>
	public partial class RefTo
	{
		/// <summary>
		/// Дизайнер объекта в метаданных Ragtime
		/// </summary>
		public class Designer
			: Design.DesignerBase
		{
			/// <summary>
			/// Порождает заголовок
			/// </summary>
			protected override string GetCaption()
			{
				// An empty or null type gives the bare caption "RefTo".
				if (!string.IsNullOrEmpty(Type)) return "RefTo: " + Type;
				return "RefTo";
			}

			/// <summary>
			/// Пустой дизайнер
			/// </summary>
			public Designer()
				: this(null)
			{
				// Empty
			}


			/// <summary>
			/// Дизайнер с заголовком
			/// </summary>
			/// <param name="caption"></param>
			public Designer(string caption)
			{
				_Caption = caption;
			}

			/// <summary>
			/// Идентификатор иконки
			/// </summary>
			private static System.Guid ΞIconId = System.Guid.Parse("3666be61-4ce1-4dbe-ab1d-6f6310d4b5fe");

			/// <summary>
			/// Порождает иконку для дерева метаданных
			/// </summary>
			protected override Design.Icon GetIcon() => new Design.Icon(ΞIconId, () => System.Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAABAAAAAQCAYAAAAf8/9hAAAACXBIWXMAAA7DAAAOwwHHb6hkAAAAP0lEQVR4Xu2SOwoAMAhDPVvuf56s7RYK/QwNThoICMojqFFAJMfL14EVAOBoAfaGD5B/AartBNk78K/g/0ErJuuSSohEMegfAAAAAElFTkSuQmCC"));
			
			/// <summary>
			/// Тип сущности, на которую ссылаемся
			/// </summary>
			[System.ComponentModel.Browsable(true)]
			[System.ComponentModel.Description("Тип сущности, на которую ссылаемся")]
			public string Type { get; set; }

			/// <summary>
			/// Ссылка обязательна ?
			/// Обязательность ссылки влияет на тип `join`-а при генерации запросов к БД
			/// </summary>
			[System.ComponentModel.Browsable(true)]
			[System.ComponentModel.Description("Ссылка обязательна ? Обязательность ссылки влияет на тип `join`-а при генерации запросов к БД")]
			public bool Required { get; set; }

			/// <summary>
			/// Если true, то объект, на который указывает ссылка, становится нашим владельцем. При удалении владельца подчиненные объекты удалятся автоматически
			/// </summary>
			[System.ComponentModel.Browsable(true)]
			[System.ComponentModel.Description("Если true, то объект, на который указывает ссылка, становится нашим владельцем. При удалении владельца подчиненные объекты удалятся автоматически")]
			public bool IsOwner { get; set; }

			/// <summary>
			/// Загрузка элемента
			/// </summary>
			public override bool LoadElement(Microsoft.Language.Xml.IXmlElement value, Microsoft.Language.Xml.IXmlElement e)
			{
				// Names are compared exactly and case-sensitively. Returning false leaves the
				// element to the caller.
				if (e.Name=="Type")
				{
					Type=e.Value;
					return true;
				}
				else
				if (e.Name=="Required")
				{
					Required=Parser<Builder>.ParseBool(e.Value);
					return true;
				}
				else
				if (e.Name=="IsOwner")
				{
					IsOwner=Parser<Builder>.ParseBool(e.Value);
					return true;
				}
				else
				{
					return false;
				}
			}


			/// <summary>
			/// Загрузка атрибута
			/// </summary>
			public override bool LoadAttribute(string name, string value)
			{
				// The name is split at the first dot: "Required.x" becomes name "Required" and
				// suffix "x". None of the properties here accepts a suffix.
				string suffix = null;
				int separator = name?.IndexOf('.') ?? -1;

				if (separator >= 0)
				{
					suffix = name.Substring(separator + 1);
					name = name.Substring(0, separator);
				}
				else
					suffix = null;

				// A nameless attribute is taken as Type, so the bare value is read as the
				// referenced type.
				if (name == null)
					name = "Type";

				if (name == "Type")
				{
					// A dotted form of a known name, such as "Type.x", is rejected with an
					// exception rather than ignored.
					if (suffix != null) throw new System.ArgumentException("Bad name: {0}", name);
					Type = value;
					return true;
				}
				else
				if (name == "Required")
				{
					if (suffix != null) throw new System.ArgumentException("Bad name: {0}", name);
					Required = Parser<Builder>.ParseBool(value);
					return true;
				}
				else
				if (name == "IsOwner")
				{
					if (suffix != null) throw new System.ArgumentException("Bad name: {0}", name);
					IsOwner = Parser<Builder>.ParseBool(value);
					return true;
				}
				else
				{
					// Unknown names return false so that other handlers may take them.
					return false;
				}
			}
		}
	}


	/// <summary>
	/// Часть кода для <see cref="RefTo"/>: конструирование через билдер
	/// </summary>
	public partial class RefTo
	{
		/// <summary>
		/// Собирает объекты RefTo
		/// </summary>
		public class Builder 
			: ItemBuilder 
			, IItemBuilder<Builder, RefTo>
		{
			/// <summary>
			/// На чем основан
			/// </summary>
			public RefTo BasedOn;

			/// <summary>
			/// Создает объект RefTo на основе имеющихся данных
			/// </summary>
			/// <param name="owner">Владелец</param>
			public Builder(ItemBuilder owner)
				: base(owner)
			{
				// Empty
			}


			/// <summary>
			/// Создает объект RefTo на основе имеющихся данных
			/// </summary>
			/// <param name="owner">Владелец</param>
			/// <param name="init">Применяется после создания</param>
			public Builder(ItemBuilder owner, System.Action<Builder> init)
				: this(owner)
			{
				// Runs after the property initializers, so init can set Type, Required and IsOwner
				// right away.
				init(this);
			}

			/// <summary>
			/// Название объекта
			/// </summary>
			/// <returns></returns>
			protected override string GetTitle() => "RefTo";
			
			/// <summary>
			/// Тип данных ссылки: используется для генерации сущности, описывающей ссылку.
			/// Указывается как абсолютное имя типа
			/// </summary>
			public Property<string> Type { get; private set; } = new Property<string>("Type");

			/// <summary>
			/// Ссылка указывает на тип данных
			/// </summary>
			public bool Assigned => Type.Value != null;

			/// <summary>
			/// Является ссылкой на любой тип
			/// </summary>
			public bool IsVar => Type.Value == VAR_TYPE;

			/// <summary>
			/// Ссылка обязательна ?
			/// Обязательность ссылки влияет на тип `join`-а при генерации запросов к БД
			/// </summary>
			public Property<bool> Required { get; private set; } = new Property<bool>("Required");

			/// <summary>
			/// Если true, то объект, на который указывает ссылка, становится нашим владельцем. При удалении владельца подчиненные объекты удалятся автоматически
			/// </summary>
			public Property<bool> IsOwner { get; private set; } = new Property<bool>("IsOwner");


			/// <summary>
			/// Собирает объект
			/// </summary>
			/// <param name="owner">Владелец</param>
			/// <param name="collection">Коллекция-контейнер</param>
			/// <param name="index">Позиция в коллекции</param>
			public RefTo Build(Item owner, Metadata.Collection collection, int index)
			{
				// Build works only once. Later calls return the first result and ignore new owner,
				// collection and index arguments.
				if (ΞResult == null)
				{
					// Setup has to come before Populate, because it installs the translation of
					// Type that Populate reads through Type.Value.
					Setup();
					ΞResult = new RefTo(owner, collection, GetKey(), index);
					// The position is copied before Populate and Validate, so both already see it
					// on the result.
					ΞResult._Position = _Position;
					Populate(ΞResult);
					Validate(ΞResult);
				}
				return ΞResult;
			}


			/// <summary>
			/// Создает результирующий объект и передает ему все свойства из текущего билдера
			/// </summary>
			public void Populate(RefTo result)
			{
				// Each value is paired with ΞInfo.Set. The serializer writes only properties
				// marked as explicit in that info.
				result.Type=Type.Value;
				result.ΞInfo.Set(Type);

				result.Required=Required.Value;
				result.ΞInfo.Set(Required);

				result.IsOwner=IsOwner.Value;
				result.ΞInfo.Set(IsOwner);

			}


			/// <summary>
			/// Устанавливает текущий объект и всех его дочерних объектов, готовит данные для сборки
			/// </summary>
			public void Setup()
			{
				// Runs the setup steps once. Build and any outside caller may both reach it.
				if (ΞSetUp) return;
				ΞSetUp = true;

				DoSetup();
			}

			/// <summary>
			/// Собранный объект
			/// </summary>
			private RefTo ΞResult;
			
			/// <summary>
			/// Вызывалась ли Setup()
			/// </summary>
			private bool ΞSetUp;
			
			/// <summary>
			/// Вызывалась ли Validate()
			/// </summary>
			private bool ΞValidated;

			/// <summary>
			/// Проверка конструкции
			/// </summary>
			/// <remarks>После вызова публичного метода билдер не может быть модифицирован, после этого собирается результирующий объект</remarks>
			public void Validate(RefTo value)
			{
				// The flag makes validation run once per builder. Nothing else is checked at this
				// level.
				if (ΞValidated) return;
				ΞValidated = true;

			}

			/// <summary>
			/// Создает копию билдера
			/// </summary>
			/// <param name="owner">Новый владелец</param>
			public Builder Clone(ItemBuilder owner = null)
			{
				// With no owner given, the copy is owned by this builder.
				var result = new Builder(owner ?? this);
				CopyTo(result);
				return result;
			}
			
			/// <summary>
			/// Копирует все данные в указанный объект
			/// </summary>
			/// <param name="to">Что инициализируется</param>
			public void CopyTo(Builder to)
			{
				// Copies whole property state through Property.CopyTo rather than bare values,
				// unlike RefTo.CopyTo.
				Type.CopyTo(to.Type);
				Required.CopyTo(to.Required);
				IsOwner.CopyTo(to.IsOwner);
			}

			/// <summary>
			/// Уточняет данные по шаблону
			/// </summary>
			/// <param name="by">Шаблон</param>
			public void Refine(Builder by)
			{
				// Each property is refined separately from the matching one on the template. The
				// merge rule lives in Property.Refine.
				Type.Refine(by.Type);
				Required.Refine(by.Required);
				IsOwner.Refine(by.IsOwner);
			}
#region Код, вызванный при Setup()

			/// <summary>
			/// Вызывается при подготовке свойств объекта
			/// </summary>
			private void DoSetup()

			{
				// A type of "*" turns into the any-type name, so IsVar holds for a reference
				// written that way.
				Type.Translate = (p, value) => value == "*" ? RefTo.VAR_TYPE : value;
			}
#endregion
		}
	}

	/// <summary>
	/// Часть кода для <see cref="RefTo"/>: коллекция
	/// </summary>
	public partial class RefTo
	{
		/// <summary>
		/// <see cref="Item"/>-Коллекция содержащая ссылки<see cref="RefTo"/>.
		/// </summary>
		public class Collection
			: Collection<RefTo>
		{
			/// <summary>
			/// Создает коллекцию на основе указанного билдера
			/// </summary>
			/// <param name="owner">Объект-владелец</param>
			/// <param name="builder">Билдер коллекции готовой к созданию</param>
			private Collection(Item owner, Builder builder)
				: base(owner, builder)
			{
				// Empty
			}


			/// <summary>
			/// Копирует все данные в другую коллекцию
			/// </summary>
			/// <param name="value"></param>
			public void CopyTo(Collection.Builder value)
			{
				// Every clone is owned by the owner of the target collection's builder, not by
				// this collection's owner.
				var builderOwner = value.GetOwner();
				foreach (var item in this)
					value.Add(item.Clone(builderOwner));
			}


			/// <summary>
			/// Обобщенный билдер коллекции для сборки<see cref="Collection"/>
			/// </summary>
			public class Builder
				: CollectionBuilder<RefTo.Builder, RefTo>
			{
				/// <summary>
				/// Создает <see cref="Builder"/> для коллекции
				/// </summary>
				public Builder(ItemBuilder owner, string name)
					: base(owner, name)
				{}

				/// <summary>
				/// Собирает и валидирует метаданные
				/// </summary>
				public override void Setup()
				{
					base.Setup();
				}


				/// <summary>
				/// Проверяет корректность производного класса текущей коллекции
				/// </summary>
				/// <param name="value">Итоговая коллекция</param>
				public override void Validate(Metadata.Collection<RefTo> value)
				{
					base.Validate(value);
				}

				
				/// <summary>
				/// Собирает конечную коллекцию для Ragtime
				/// Тут же задается владелец собранной коллекции
				/// </summary>
				/// <param name="owner">Владелец</param>
				public Metadata.RefTo.Collection Build(Item owner)
				{
					return new Metadata.RefTo.Collection(owner, this);
				}
			}
		}
	}


	/// <summary>
	/// Часть кода для <see cref="RefTo"/>: Загрузчик
	/// </summary>
	public partial class RefTo
	{
		/// <summary>
		/// Загрузчик из XML: <see cref="RefTo"/>
		/// </summary>
		public class Parser 
			: Parser<RefTo.Builder>
		{
			/// <summary>
			/// Создает загрузчик для поля без создания объекта <see cref="RefTo.Builder"/>
			/// </summary>
			public Parser()
				: this(null, null)
			{
				// Empty
			}

			
			/// <summary>
			/// Создает загрузчик для поля с указанным объектом <see cref="RefTo.Builder"/>
			/// </summary>
			/// <param name="target">Объект метаданных, который будет публиковать все загруженное</param>
			/// <param name="owner">Владелец объекта RefTo.Parser</param>
			public Parser(RefTo.Builder target, ItemBuilder owner)
				: base(target ?? new RefTo.Builder(owner))
			{
				// Empty
			}

			
			/// <summary>
			/// Вызывается при загрузке из XML при встрече каждого элемента
			/// </summary>
			/// <param name="value">Текущий загружаемый элемент</param>
			/// <param name="e">Текущий элемент для загрузки</param>
			public override bool ParseElement(XElement value, XElement e)
			{
				// Default namespace
				var ns = value.Name.Namespace;

				// Child element names must be in the same namespace as the element being loaded.
				// Names without a namespace match only when the parent has none too.
				if (e.Name == ns + "Type")
				{
					_Target.Type.Value = e.Value;
					return true;
				}
				else
				if (e.Name == ns + "Required")
				{
					_Target.Required.Value = Parser<RefTo.Builder>.ParseBool(e.Value);
					return true;
				}
				else
				if (e.Name == ns + "IsOwner")
				{
					_Target.IsOwner.Value = Parser<RefTo.Builder>.ParseBool(e.Value);
					return true;
				}
				else
				{
					return false;
				}
			}
			
			
			/// <summary>
			/// Вызывается при загрузке из XML при встрече каждого атрибута
			/// </summary>
			/// <param name="name">Имя атрибута</param>
			/// <param name="value">Значение атрибута</param>
			public override bool ParseAttribute(string name, string value)
			{
				string suffix = null;
				int separator = name?.IndexOf('.') ?? -1;

				if (separator >= 0)
				{
					suffix = name.Substring(separator + 1);
					name = name.Substring(0, separator);
				}
				else
					suffix = null;

				// As in the designer, a nameless attribute is taken as Type.
				if (name == null)
					name = "Type";

				if (name == "Type")
				{
					// A suffix on a known name throws, so "Type.x" never quietly sets Type.
					if (suffix != null) throw new System.ArgumentException("Bad name: {0}", name);
					_Target.Type.Value = value;
					return true;
				}
				else
				if (name == "Required")
				{
					if (suffix != null) throw new System.ArgumentException("Bad name: {0}", name);
					_Target.Required.Value = Parser<RefTo.Builder>.ParseBool(value);
					return true;
				}
				else
				if (name == "IsOwner")
				{
					if (suffix != null) throw new System.ArgumentException("Bad name: {0}", name);
					_Target.IsOwner.Value = Parser<RefTo.Builder>.ParseBool(value);
					return true;
				}
				else
				{
					// Unknown attribute names return false so that the caller can deal with them.
					return false;
				}
			}
		}
	}


	/// <summary>
	/// Часть кода для <see cref="RefTo"/>: сериализация в XML
	/// </summary>
	/// <remarks>Создан сериализатор только для сущностей, объявленных в Ragtime.Metadata</remarks>
	public partial class RefTo
	{
		/// <summary>
		/// Сериализация в XML <see cref="RefTo"/>
		/// </summary>
		public class Serializer 
			: ISerializer<RefTo>
		{
			/// <summary>
			/// Производит сериализацию в XML
			/// </summary>
			/// <param name="name">Имя элемента</param>
			/// <param name="value">Объект для сериализации</param>
			/// <param name="w">Куда записать сериализованную информацию</param>
			public void Serialize(string name, RefTo value, XmlWriter w)
			{
				// Attributes must come before elements, because XmlWriter cannot add attributes
				// once child content is written.
				w.WriteStartElement(name);
				SerializeAttributes(value, w);
				SerializeElements(value, w);
				w.WriteEndElement();
			}


			/// <summary>
			/// Сериализация атрибутов объекта
			/// </summary>
			/// <param name="value">Объект для сериализации</param>
			/// <param name="w">Куда записать сериализованную информацию</param>
			protected void SerializeAttributes(RefTo value, XmlWriter w)
			{
				// Only explicitly set properties are written. Defaults stay out of the XML and
				// come back as unset when loaded.
				if (value[_ => _.Type].Explicit)
					w.WriteAttributeString("Type", value.Type);
				if (value[_ => _.Required].Explicit)
					w.WriteAttributeString("Required", XmlConvert.ToString(value.Required));
				if (value[_ => _.IsOwner].Explicit)
					w.WriteAttributeString("IsOwner", XmlConvert.ToString(value.IsOwner));
			}


			/// <summary>
			/// Сериализация элементов объекта
			/// </summary>
			/// <param name="value">Объект для сериализации</param>
			/// <param name="w">Куда записать сериализованную информацию</param>
			protected void SerializeElements(RefTo value, XmlWriter w)
			{
			}
		}
	}
}
