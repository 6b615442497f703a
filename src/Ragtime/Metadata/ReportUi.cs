using System.Xml;
using System.Xml.Linq;

namespace Ragtime.Metadata
{
	/// <summary>
	/// Метаданные для отчета
	/// </summary>
	[System.Runtime.Serialization.DataContract]
	public partial class ReportUi
		: MetadataUi
	{
		/// <summary>
		/// Показывать на нескольких страницах?
		/// </summary>
		private bool ΞMultipage;

		/// <summary>
		/// Объект Ragtime.
		/// Рекомендуется создавать непосредственно только объекты
		/// в секции Settings файлов метаданных, в остальных случаях
		/// требуемые объекты должны создаваться в коде подгрузки файлов метаданных
		/// </summary>
		protected ReportUi(Item owner, Metadata.Collection collection, string key, int index)
			: base(owner, collection, key, index)
		{}
		
		
		/// <summary>
		/// Показывать на нескольких страницах?
		/// </summary>
		[System.Runtime.Serialization.DataMember]
		public bool Multipage
		{
			get { return ΞMultipage; }
			protected set { ΞMultipage = value; }
		}
	
		/// <summary>
		/// Получить информацию о выставленности свойства объекта по селектору
		/// </summary>
		/// <param name="propertySelector">Селектор свойства</param>
		public IPropertyInfo this[System.Linq.Expressions.Expression<System.Func<ReportUi, object>> propertySelector]
			=> ΞInfo.Get(propertySelector);


		/// <summary>
		/// Создает копию этого объекта и возвращает ее билдер для дальнейшего изменения
		/// </summary>
		/// <param name="owner">Владелец клонированного объекта</param>
		public ReportUi.Builder Clone(ItemBuilder owner = null)
		{
			// The owner may be null. Then the builder is created without an owner.
			var result = new ReportUi.Builder(owner);
			result.BasedOn = this;
			CopyTo(result);
			return result;
		}

		
		/// <summary>
		/// Создает копию этого объекта и применяет к результату указанные действия
		/// </summary>
		/// <param name="owner">Владелец клонированного объекта</param>
		/// <param name="init">Действия, выполняемые после создания билдера</param>
		public ReportUi.Builder Clone(ItemBuilder owner, System.Action<ReportUi.Builder> init)
		{
			var result = Clone(owner);
			init.Invoke(result);
			return result;
		}


		/// <summary>
		/// Копирует все данные в указанный объект
		/// </summary>
		/// <param name="value">Что наполняется</param>
		public void CopyTo(ReportUi.Builder value)
		{
			// The MetadataUi properties are copied first, then Multipage.
			base.CopyTo(value);
			value.Multipage.Value = Multipage;

		}


		protected override Item GetChildItem(string name)
		{
			return null;
		}

		protected override Metadata.Collection GetChildCollection(string name)
		{
			return null;
		}
	}


	public partial class ReportUi
	{
		/// <summary>
		/// Билдер
		/// </summary>
		public class Builder
			: MetadataUi.Builder
			  //+ Наследование или реализация
			, IItemBuilder<Builder, ReportUi>
		{
			/// <summary>
			/// Создает <see cref="Builder"/> для объекта
			/// </summary>
			/// <param name="owner"><see cref="ItemBuilder">Владелец</see> объекта</param>
			public Builder(ItemBuilder owner)
				: base(owner)
			{
				// Empty
			}

			/// <summary>
			/// Создает <see cref="Builder"/> для объекта указанного <see cref="ItemBuilder">владельца</see> и инициализирует через <paramref name="init"/>
			/// </summary>
			/// <param name="owner"><see cref="ItemBuilder">Владелец</see> объекта</param>
			/// <param name="init">Выполняется для инициализации полей построителя</param>
			public Builder(ItemBuilder owner, System.Action<ReportUi.Builder> init)
				: this(owner)
			{
				// Runs after the base constructor and the Multipage initializer, so init may set
				// inherited properties and Multipage.
				init(this);
			}


			/// <summary>
			/// На чем основан
			/// </summary>
			public new ReportUi BasedOn { get => base.BasedOn as ReportUi; set => base.BasedOn = value; }



			/// <summary>
			/// Показывать на нескольких страницах?
			/// </summary>
			public Property<bool> Multipage { get; private set; } = new Property<bool>("Multipage");


			/// <summary>
			/// Название объекта
			/// </summary>
			/// <returns></returns>
			protected override string GetTitle() => "ReportUi";
			
			
			/// <summary>
			/// Собирает объект
			/// </summary>
			/// <param name="owner">Владелец</param>
			/// <param name="collection">Коллекция-контейнер</param>
			/// <param name="index">Позиция в коллекции</param>
			public ReportUi Build(Item owner, Metadata.Collection collection, int index)
			{
				// Build works only once. Later calls return the first result whatever arguments
				// they pass.
				if (ΞResult == null)
				{
					Setup();
					ΞResult = new ReportUi(owner, collection, GetKey(), index);
					ΞResult._Position = _Position;
					Populate(ΞResult);
					Validate(ΞResult);
				}
				return ΞResult;
			}


			/// <summary>
			/// Создает результирующий объект и передает ему все свойства из текущего билдера
			/// </summary>
			public void Populate(ReportUi result)
			{
				// The inherited properties are filled in before Multipage and its explicit flag.
				base.Populate(result);
				result.Multipage=Multipage.Value;
				result.ΞInfo.Set(Multipage);

			}


			/// <summary>
			/// Declared new rather than override, so a call through a MetadataUi.Builder reference
			/// runs the base Setup and skips this guard.
			/// </summary>
			public new void Setup()
			{
				if (ΞSetUp) return;
				ΞSetUp = true;

				// The flag is set before the base call, so a re-entrant call returns at once.
				base.Setup();
			}


			/// <summary>
			/// Собранный объект
			/// </summary>
			private ReportUi ΞResult;
			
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
			public void Validate(ReportUi value)
			{
				if (ΞValidated) return;
				ΞValidated = true;
				// The base check runs only on the first call, behind the same once-only flag.
				base.Validate(value);
			}

			/// <summary>
			/// Создает копию билдера
			/// </summary>
			/// <param name="owner">Новый владелец</param>
			public new ReportUi.Builder Clone(ItemBuilder owner = null)
			{
				// With no owner given, the copy is owned by this builder.
				var result = new ReportUi.Builder(owner ?? this);
				CopyTo(result);
				return result;
			}
			
			/// <summary>
			/// Копирует все данные в указанный объект
			/// </summary>
			/// <param name="to">Что инициализируется</param>
			public new void CopyTo(ReportUi.Builder to)
			{
				// The base state is copied first. Multipage is added after it.
				base.CopyTo(to);
				Multipage.CopyTo(to.Multipage);
			}

			/// <summary>
			/// Уточняет данные по шаблону
			/// </summary>
			/// <param name="by">Шаблон</param>
			public new void Refine(ReportUi.Builder by)
			{
				// The base properties are refined before Multipage.
				base.Refine(by);
				Multipage.Refine(by.Multipage);
			}
		}
	}


	public partial class ReportUi
	{
		/// <summary>
		/// Объект типа <see cref="ReportUi"/>
		///  или наследник.
		/// </summary>
		public class Collection
			: Collection<ReportUi>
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
				var builderOwner = value.GetOwner();
				foreach (var item in this)
					value.Add(item.Clone(builderOwner));
			}


			/// <summary>
			/// Обобщенный билдер коллекции для сборки<see cref="Collection"/>
			/// </summary>
			public class Builder
				: CollectionBuilder<ReportUi.Builder, ReportUi>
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
				public override void Validate(Metadata.Collection<ReportUi> value)
				{
					base.Validate(value);
				}

				
				/// <summary>
				/// Собирает конечную коллекцию для Ragtime
				/// Тут же задается владелец собранной коллекции
				/// </summary>
				/// <param name="owner">Владелец</param>
				public Metadata.ReportUi.Collection Build(Item owner)
				{
					return new Metadata.ReportUi.Collection(owner, this);
				}
			}
		}
	}


	/// <summary>
	/// Загрузчик из XML: <see cref="ReportUi"/>
	/// </summary>
	public partial class ReportUi
	{
		/// <summary>
		/// Loads ReportUi XML by handing every name to a MetadataUi parser first and handling only
		/// Multipage itself.
		/// </summary>
		public class Parser
			: Parser<ReportUi.Builder>
		{
			/// <summary>
			/// Создает загрузчик для поля без создания объекта <see cref="ReportUi.Builder"/>
			/// </summary>
			public Parser()
				: this(null, null)
			{
				// Empty
			}

			
			/// <summary>
			/// Создает загрузчик для поля с указанным объектом <see cref="ReportUi.Builder"/>
			/// </summary>
			/// <param name="target">Объект метаданных, который будет публиковать все загруженное</param>
			/// <param name="owner">Владелец объекта ReportUi.Parser</param>
			public Parser(ReportUi.Builder target, ItemBuilder owner)
				: base(target ?? new ReportUi.Builder(owner))
			{
				// The base parser writes into the same target builder, so inherited attributes and
				// elements land on this ReportUi builder.
				_Base = new MetadataUi.Parser(_Target, owner);
			}

			MetadataUi.Parser _Base;

			/// <summary>
			/// Вызывается при загрузке из XML при встрече каждого элемента
			/// </summary>
			/// <param name="value">Текущий загружаемый элемент</param>
			/// <param name="e">Текущий элемент для загрузки</param>
			public override bool ParseElement(XElement value, XElement e)
			{

				// The base parser goes first. Any name it accepts never reaches the Multipage
				// check.
				var isHandled = _Base.ParseElement(value, e);
				if (isHandled) return true;

				// Default name space
				var ns = value.Name.Namespace;



				if (e.Name == ns + "Multipage")
				{
					_Target.Multipage.Value = Parser<ReportUi.Builder>.ParseBool(e.Value);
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

				// The base parser gets the raw name, dot included, before this method splits it.
				var isHandled = _Base.ParseAttribute(name, value);
				if (isHandled) return true;

				string suffix = null;
				int separator = name?.IndexOf('.') ?? -1;

				if (separator >= 0)
				{
					suffix = name.Substring(separator + 1);
					name = name.Substring(0, separator);
				}
				else
					suffix = null;

				// Unlike RefTo, a nameless attribute has no default here. The base parser saw it
				// first and declined it.
				if (name == null)
					throw new System.ArgumentException("name");

				if (name == "Multipage")
				{
					// "Multipage.x" throws rather than setting Multipage.
					if (suffix != null) throw new System.ArgumentException("Bad name: {0}", name);
					_Target.Multipage.Value = Parser<ReportUi.Builder>.ParseBool(value);
					return true;
				}
				else
				{
					return false;
				}
			}
		}
	}


	/// <summary>
	/// Сериализация в XML <see cref="ReportUi"/>
	/// </summary>
	/// <remarks>Создан сериализатор только для сущностей, объявленных в Ragtime.Metadata</remarks>
	public partial class ReportUi
	{
		/// <summary>
		/// Reuses the MetadataUi writer for inherited properties. Its methods are declared new, so
		/// they run only when called with a ReportUi.
		/// </summary>
		public class Serializer
			: MetadataUi.Serializer
			, ISerializer<ReportUi>
		{
			/// <summary>
			/// Производит сериализацию в XML
			/// </summary>
			/// <param name="name">Имя элемента</param>
			/// <param name="value">Объект для сериализации</param>
			/// <param name="w">Куда записать сериализованную информацию</param>
			public new void Serialize(string name, ReportUi value, XmlWriter w)
			{
				// Attributes, both inherited and own, are written before any element, as XmlWriter
				// requires.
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
			protected new void SerializeAttributes(ReportUi value, XmlWriter w)
			{
				// Inherited attributes come first, and Multipage is written only when it was set
				// explicitly.
				base.SerializeAttributes(value, w);
				if (value[_ => _.Multipage].Explicit)
					w.WriteAttributeString("Multipage", XmlConvert.ToString(value.Multipage));
			}


			/// <summary>
			/// Сериализация элементов объекта
			/// </summary>
			/// <param name="value">Объект для сериализации</param>
			/// <param name="w">Куда записать сериализованную информацию</param>
			protected new void SerializeElements(ReportUi value, XmlWriter w)
			{
				// ReportUi adds no elements of its own, so only inherited elements are written.
				base.SerializeElements(value, w);
			}
		}
	}


	/// <summary>
	/// Часть кода для <see cref="ReportUi"/>: дизайнер Ragtime
	/// </summary>
	public partial class ReportUi
	{
		/// <summary>
		/// Дизайнер объекта в метаданных Ragtime
		/// </summary>
		public class Designer
			: MetadataUi.Designer
		{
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
				// Stores the caption as given. A null caption is allowed through the parameterless
				// constructor.
				_Caption = caption;
			}

			/// <summary>
			/// Показывать на нескольких страницах?
			/// </summary>
			[System.ComponentModel.Browsable(true)]
			[System.ComponentModel.Description("Показывать на нескольких страницах?")]
			public bool Multipage { get; set; }

			/// <summary>
			/// Загрузка элемента
			/// </summary>
			public override bool LoadElement(Microsoft.Language.Xml.IXmlElement value, Microsoft.Language.Xml.IXmlElement e)
			{
				// The base designer handles inherited elements first. Only names it declines are
				// checked here.
				if (base.LoadElement(value, e))
					return true;
	
				if (e.Name=="Multipage")
				{
					Multipage=Parser<ReportUi.Builder>.ParseBool(e.Value);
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
				// Inherited attributes are tried first, with the raw name before splitting.
				if (base.LoadAttribute(name, value))
					return true;
	
				string suffix = null;
				int separator = name?.IndexOf('.') ?? -1;

				if (separator >= 0)
				{
					suffix = name.Substring(separator + 1);
					name = name.Substring(0, separator);
				}
				else
					suffix = null;

				// A nameless attribute that the base designer declined is an error here.
				if (name == null)
					throw new System.ArgumentException("name");

				if (name == "Multipage")
				{
					// A suffix on Multipage throws rather than being dropped.
					if (suffix != null) throw new System.ArgumentException("Bad name: {0}", name);
					Multipage = Parser<ReportUi.Builder>.ParseBool(value);
					return true;
				}
				else
				{
					return false;
				}
			}
		}
	}
}
