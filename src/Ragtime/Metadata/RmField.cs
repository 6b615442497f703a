using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Xml;
using System.Xml.Linq;
using System.Runtime.Serialization;
using System.Linq.Expressions;
using ComponentModel = System.ComponentModel;

using Microsoft.Language.Xml;

using Ragtime;

namespace Ragtime.Metadata
{
	/// <summary>
	/// Поле сущности
	/// </summary>
	[DebuggerDisplay("Name: {Name}")]
	[DataContract]
	public class RmField : Field {
		private bool ΞDependsOnDate;
		private bool ΞIsDescription;
		private bool ΞIsDocId;
		private bool ΞIsDate;

		protected RmField(
			Item owner,
			Ragtime.Metadata.Collection collection,
			string key,
			int index)
			: base(
				owner,
				collection,
				key,
				index
		) {
		}

		/// <summary>
		/// Признак зависимости от даты. true, если поле зависимо от даты.
		/// </summary>
		[DataMember]
		public bool DependsOnDate {
			get { return ΞDependsOnDate; }
			protected set { ΞDependsOnDate = value; }
		}

		/// <summary>
		/// Это поле описания?
		/// </summary>
		[DataMember]
		public bool IsDescription {
			get { return ΞIsDescription; }
			protected set { ΞIsDescription = value; }
		}

		/// <summary>
		/// Это поле - ссылка на Id документа?
		/// </summary>
		[DataMember]
		public bool IsDocId {
			get { return ΞIsDocId; }
			protected set { ΞIsDocId = value; }
		}

		/// <summary>
		/// Поле определяет скрытое значение Date?
		/// </summary>
		[DataMember]
		public bool IsDate {
			get { return ΞIsDate; }
			protected set { ΞIsDate = value; }
		}

		/// <summary>
		/// Сведения о свойстве, выбранном выражением.
		/// </summary>
		public IPropertyInfo this[
			Expression<Func<RmField, object>> propertySelector
		] {
			get { return ΞInfo.Get<RmField>(propertySelector); }
		}

		/// <summary>
		/// Создать построитель по текущему
		/// </summary>
		/// <param name="owner">Элемент-владелец для построителя коллекции</param>
		/// <returns>Построитель</returns>
		public Builder Clone(ItemBuilder owner = null) {
			// BasedOn is set before copying, so the new builder keeps a reference to the entity it
			// came from.
			Builder b = new Builder(owner);
			b.BasedOn = this;
			CopyTo(b);
			return b;
		}

		/// <summary>
		/// Создать построитель по текущему
		/// </summary>
		/// <param name="owner">Элемент-владелец для построителя коллекции</param>
		/// <param name="init">Функция инициализации полей построителя</param>
		/// <returns>Построитель</returns>
		public Builder Clone(
			ItemBuilder owner,
			Action<Builder> init
		) {
			var b = Clone(owner);
			init(b);
			return b;
		}


		/// <summary>
		/// Скопировать текущие значения в построитель
		/// </summary>
		/// <param name="value">Построитель</param>
		public void CopyTo(Builder value) {
			base.CopyTo(value);
			value.DependsOnDate.Value = DependsOnDate;
			value.IsDescription.Value = IsDescription;
			value.IsDocId.Value = IsDocId;
			value.IsDate.Value = IsDate;
		}

		/// <summary>
		/// RmField has no child items or collections of its own, so any name resolves to null.
		/// </summary>
		protected override Item GetChildItem(string name) {
			switch (name) {
			}
			return null;
		}
		protected override Collection GetChildCollection(string name) {
			switch (name) {
			}
			return null;
		}
		/// <summary>
		/// Коллекция ядра
		/// </summary>
		public class Collection : Ragtime.Metadata.Collection<RmField> {
			private Collection(
				Item owner,
				Builder builder
			)
				: base(
					owner,
					builder
				) {
			}

			/// <summary>
			/// Скопировать коллекцию в построитель
			/// </summary>
			/// <param name="value">Построитель</param>
			public void CopyTo(Builder value) {
				// Each cloned item is owned by the target builder's owner, not by this
				// collection's owner.
				var b = value.GetOwner();
				foreach (var i in this) {
					value.Add(i.Clone(b));
				}
			}

			/// <summary>
			/// Построитель 
			/// </summary>
			public class Builder : CollectionBuilder<RmField.Builder, RmField> {

				/// <summary>
				/// Items in this collection must have unique keys.
				/// </summary>
				public override bool IsUnique  {
					get { return true; }
				}
				public Builder(ItemBuilder owner, string name) : base(owner, name) {
				}

				/// <summary>
				/// Произвести предварительные действия
				/// </summary>
				public override void Setup() {
					base.Setup();
				}

				/// <summary>
				/// Произвести проверку
				/// </summary>
				/// <param name="value">Результат сборки</param>
				public override void Validate(Ragtime.Metadata.Collection<RmField> value) {
					base.Validate(value);
				}

				/// <summary>
				/// Построить коллекцию
				/// </summary>
				/// <param name="owner">Элемент - владелец коллекции</param>
				/// <returns>коллекция</returns>
				public Collection Build(
					Item owner
				) {
					return new Collection(
						owner,
						this
					);
				}
			}
		}

		/// <summary>
		/// Построитель сущности ядра
		/// </summary>
		public new class Builder : Field.Builder, IItemBuilder<RmField.Builder, RmField> {
			private RmField ΞResult;
			private bool ΞSetUp;
			private bool ΞValidated;
			/// <summary>
			/// Определить возможную ссылку на документ по имени
			/// Документ определяется как имея тип int и имя с поледним Docid
			/// </summary>
			private void DetectDocId() {
				// A field counts as a document link when its type is "int" and its name ends with
				// "docid". This only ever sets IsDocId, so a value already set to true by the
				// source is kept even when the name does not match.
				if (Type.Value == "int" && Ragtime.Utils.endswith(Name.Value, "docid"))
					IsDocId.Value = true;
				// Runs for detected links and for fields marked IsDocId explicitly, so both get
				// the same LinkTo setup.
				if (IsDocId.Value)
				{
					string DocType;
					// With the suffix, the last two characters are cut, e.g. "OrderDocid" (10
					// chars) becomes "OrderDoc" (8 chars). Without it, "_Doc" is appended, e.g.
					// "Order" becomes "Order_Doc".
					if (Ragtime.Utils.endswith(Name.Value, "docid"))
					{
						DocType = Name.Value.Substring(0, Name.Value.Length-2);
					}
					else
						DocType = Name.Value + "_Doc";
					LinkTo.Name.Value = DocType;
					LinkTo.Type.Value = "Ragtime.Rm.Pd.Doc";
					// The key pairs this field's own name with the target's "Id", so the link
					// joins on the document id.
					LinkTo.Items.Add(new Ragtime.Metadata.KeyItem.Builder(LinkTo, (item) =>
					{
						item.This.Value = Name.Value;
						item.That.Value = "Id";
					}));
				}
			}


			/// <summary>
			/// Признак зависимости от даты. true, если поле зависимо от даты.
			/// </summary>
			public Property<bool> DependsOnDate { get; private set; } = new Property<bool>("DependsOnDate");
			/// <summary>
			/// Это поле описания?
			/// </summary>
			public Property<bool> IsDescription { get; private set; } = new Property<bool>("IsDescription");
			/// <summary>
			/// Это поле - ссылка на Id документа?
			/// </summary>
			public Property<bool> IsDocId { get; private set; } = new Property<bool>("IsDocId");
			/// <summary>
			/// Поле определяет скрытое значение Date?
			/// </summary>
			public Property<bool> IsDate { get; private set; } = new Property<bool>("IsDate");

			public Builder(
				ItemBuilder owner
			)
				: base(
					owner
				){
			}

			public Builder(
				ItemBuilder owner,
				Action<Builder> init
			)
				: this(
					owner
				){			
				init(this);
			}

			/// <summary>
			/// Элемент на основе которого построен текущий
			/// </summary>
			public new RmField BasedOn {
				get { return base.BasedOn as RmField; }
				set { base.BasedOn = value; }
			}

			protected override string GetTitle() { return "RmField"; }

			/// <summary> Произвести построение
			/// <param name = "owner" > Объект, владелец текущего элемента </ param >
			/// < return > Построенный объект </ return >
			/// </summary>
			public RmField Build(
				Item owner,
				Ragtime.Metadata.Collection collection,
				int index
			) {
				// The result is built once and cached. Later calls return the same instance and
				// ignore the owner, collection and index passed in.
				if (ΞResult == null) {
					// Setup must come first: it runs DetectDocId, which sets IsDocId and LinkTo
					// before Populate copies them into the entity.
					Setup();
					ΞResult = new RmField(
						owner,
						collection,
						GetKey(),
						index
					);
					// The position is copied before Populate and Validate, so anything reported
					// for this item can refer to its place in the source.
					ΞResult._Position = _Position;
					Populate(ΞResult);
					// Validation runs on the finished entity, after all values, including the
					// detected ones, have been written.
					Validate(ΞResult);
				}
				return ΞResult;
			}

			/// <summary>
			/// Произвести запись в сущность
			/// </summary>
			/// <param name="result">Сущность для записи</param>
			public void Populate(RmField result) {
				base.Populate(result);
				result.DependsOnDate = DependsOnDate.Value;
				// Recording each property's info is what later lets the serializer tell explicitly
				// set values (the Explicit flag) from defaults.
				result.ΞInfo.Set(DependsOnDate);
				result.IsDescription = IsDescription.Value;
				result.ΞInfo.Set(IsDescription);
				result.IsDocId = IsDocId.Value;
				result.ΞInfo.Set(IsDocId);
				result.IsDate = IsDate.Value;
				result.ΞInfo.Set(IsDate);
			}

			/// <summary>
			/// Произвести предварительные действия
			/// </summary>
			public void Setup() {
				// The flag makes Setup idempotent, so DetectDocId never adds a second key item to
				// LinkTo.
				if (ΞSetUp)
					return;
				ΞSetUp = true;
				base.Setup();
				DoSetup();
			}

			public void Validate(RmField value) {
				// The flag makes validation run once per builder, even when Build or Validate is
				// called again.
				if (ΞValidated)
					return;
				ΞValidated = true;
				base.Validate(value);
				DoValidate(value);
			}

			/// <summary>
			/// Создать клон
			/// </summary>
			/// <param name="owner">Элемент-владелец для построителя</param>
			/// <returns>Клон текущего элемента</returns>
			public Builder Clone(ItemBuilder owner = null) {
				// Without an owner, the source builder becomes the owner of the clone.
				var b = new Builder(owner ?? this);
				CopyTo(b);
				return b;
			}

			/// <summary>
			/// Скопировать текущие значения в построитель
			/// </summary>
			/// <param name="to">Построитель</param>
			public new void CopyTo(Builder to) {
				base.CopyTo(to);
				DependsOnDate.CopyTo(to.DependsOnDate);
				IsDescription.CopyTo(to.IsDescription);
				IsDocId.CopyTo(to.IsDocId);
				IsDate.CopyTo(to.IsDate);
			}

			/// <summary>
			/// Улучшить элемент коллекции
			/// </summary>
			public new void Refine(Builder by) {
				base.Refine(by);
				DependsOnDate.Refine(by.DependsOnDate);
				IsDescription.Refine(by.IsDescription);
				IsDocId.Refine(by.IsDocId);
				IsDate.Refine(by.IsDate);
			}
			private void DoSetup() {
				DetectDocId();
			}
			private void DoValidate(RmField value) {
				// Checks the built value, so a field detected or marked as a link must still
				// resolve to type "int".
				if (value.IsDocId)
					ErrorIf(value.Type != "int", "Поле, помеченное как IsDocId, должно иметь тип int");
			}
		}

		/// <summary> Средство разбора </summary>
		public class Parser : Ragtime.Metadata.Parser<RmField.Builder> {

			private Field.Parser _Base;

			public Parser() : this(null, null) {
			}

			public Parser(
				RmField.Builder target,
				ItemBuilder owner
			) : base(
				target ?? new Builder(owner)
			) {
				// The base parser writes into the same target builder, so inherited and own values
				// end up in one builder.
				_Base = new Field.Parser(_Target, owner);
			}

			/// <summary>
			/// Реализует обработку дочернего элемента объекта
			/// </summary>
			/// <param name="value">[in] Текущий элемент</param>
			/// <param name="e">[in] Дочерний элемент для обработки</param>
			/// <returns> true, если элемент распознан</returns>
			public override bool ParseElement(
				XElement value,
				XElement e
			) {
				// Base elements are tried first, so any name the base parser recognizes is handled
				// there and never reaches the checks below.
				if (_Base.ParseElement(value, e))
					return true;
				// Child elements match only in the parent element's namespace. A flag element in
				// another namespace is not recognized.
				var xmlns = value.Name.Namespace;
				if (e.Name == xmlns + "DependsOnDate") {
					_Target.DependsOnDate.Value = ParseBool(e.Value);
					return true;
				}
				if (e.Name == xmlns + "IsDescription") {
					_Target.IsDescription.Value = ParseBool(e.Value);
					return true;
				}
				if (e.Name == xmlns + "IsDocId") {
					_Target.IsDocId.Value = ParseBool(e.Value);
					return true;
				}
				if (e.Name == xmlns + "IsDate") {
					_Target.IsDate.Value = ParseBool(e.Value);
					return true;
				}
				return false;
			}

			/// <summary>
			/// Реализует обработку атрибута текущего объекта
			/// </summary>
			/// <param name="name">[in] Имя атрибута</param>
			/// <param name="value">[in] Значение атрибута</param>
			/// <returns> true, если элемент распознан</returns>
			public override bool ParseAttribute(
				string name,
				string value
			) {
				if (_Base.ParseAttribute(name, value))
					return true;
				// A dotted name such as "A.B" is split into "A" and the sub-name "B". A name
				// without a dot leaves the sub-name null.
				string subname = null;
				{
					var i = name?.IndexOf('.') ?? -1;
				if (i >= 0) {
				subname = name.Substring(i+1);
				name = name.Substring(0, i);
				}
				else
				subname = null;}
				// Reached only after the base parser has declined the name.
				if (name == null) throw new ArgumentException("name");
				if (name == "DependsOnDate") {
					// These flags are plain values, so any dotted form of their names is rejected
					// rather than ignored.
					if (subname != null) throw new ArgumentException("Bad name: {0}", name);
					_Target.DependsOnDate.Value = ParseBool(value);
					return true;
				}
				if (name == "IsDescription") {
					if (subname != null) throw new ArgumentException("Bad name: {0}", name);
					_Target.IsDescription.Value = ParseBool(value);
					return true;
				}
				if (name == "IsDocId") {
					if (subname != null) throw new ArgumentException("Bad name: {0}", name);
					_Target.IsDocId.Value = ParseBool(value);
					return true;
				}
				if (name == "IsDate") {
					if (subname != null) throw new ArgumentException("Bad name: {0}", name);
					_Target.IsDate.Value = ParseBool(value);
					return true;
				}
				return false;
			}
		}

		/// <summary> Сериализатор </summary>
		public class Serializer : Field.Serializer, ISerializer<RmField> {
			/// <summary>
			/// Реализует сериализацию объекта
			/// </summary>
			public void Serialize(
				string name,
				RmField value,
				XmlWriter w
			) {
				w.WriteStartElement(name);
				SerializeAttributes(value, w);
				SerializeElements(value, w);
				w.WriteEndElement();
			}

			/// <summary>
			/// Реализует сериализацию атрибутов объекта
			/// </summary>
			protected void SerializeAttributes(
				RmField value,
				XmlWriter w
			) {
				base.SerializeAttributes(value, w);
				// Only values that were set explicitly are written, so defaults are left out and
				// reading the output restores the same Explicit state.
				if (value[_ => _.DependsOnDate].Explicit)
						w.WriteAttributeString("DependsOnDate", XmlConvert.ToString(value.DependsOnDate));
				if (value[_ => _.IsDescription].Explicit)
						w.WriteAttributeString("IsDescription", XmlConvert.ToString(value.IsDescription));
				if (value[_ => _.IsDocId].Explicit)
						w.WriteAttributeString("IsDocId", XmlConvert.ToString(value.IsDocId));
				if (value[_ => _.IsDate].Explicit)
						w.WriteAttributeString("IsDate", XmlConvert.ToString(value.IsDate));
			}

			/// <summary>
			/// Реализует сериализацию элементов объекта
			/// </summary>
			protected void SerializeElements(
				RmField value,
				XmlWriter w
			) {
				base.SerializeElements(value, w);
			}
		}

		/// <summary> Средство проектирования </summary>
		public class Designer : Field.Designer {
			public Designer()
				: this(null) {
			}
			public Designer(string caption) {
				_Caption = caption;
			}

			/// <summary>
			/// Признак зависимости от даты. true, если поле зависимо от даты.
			/// </summary>
			[ComponentModel.Browsable(true)]
			[ComponentModel.Description("Это поле зависимо от времени?")]
			public bool DependsOnDate {
				get;
				set;
			}
			/// <summary>
			/// Это поле описания?
			/// </summary>
			[ComponentModel.Browsable(true)]
			[ComponentModel.Description("Это поле описания?")]
			public bool IsDescription {
				get;
				set;
			}
			/// <summary>
			/// Это поле - ссылка на документ?
			/// </summary>
			[ComponentModel.Browsable(true)]
			[ComponentModel.Description("Это поле - ссылка на документ?")]
			public bool IsDocId {
				get;
				set;
			}
			/// <summary>
			/// Это поле определяет зависимость от даты?
			/// </summary>
			[ComponentModel.Browsable(true)]
			[ComponentModel.Description("Это поле определяет зависимость от даты?")]
			public bool IsDate {
				get;
				set;
			}

			/// <summary>
			/// Реализует обработку дочернего элемента объекта
			/// </summary>
			/// <param name="value">[in] Текущий элемент</param>
			/// <param name="e">[in] Дочерний элемент для обработки</param>
			/// <returns> true, если элемент распознан</returns>
			public override bool LoadElement(
				IXmlElement value,
				IXmlElement e
			) {
				if (base.LoadElement(value, e))
					return true;
				// Designer elements are matched by name alone, without the namespace check the
				// parser uses.
				if (e.Name == "DependsOnDate") {
					DependsOnDate = Parser<Builder>.ParseBool(e.Value);
					return true;
				}
				if (e.Name == "IsDescription") {
					IsDescription = Parser<Builder>.ParseBool(e.Value);
					return true;
				}
				if (e.Name == "IsDocId") {
					IsDocId = Parser<Builder>.ParseBool(e.Value);
					return true;
				}
				if (e.Name == "IsDate") {
					IsDate = Parser<Builder>.ParseBool(e.Value);
					return true;
				}
				return false;
			}

			/// <summary>
			/// Реализует обработку атрибута текущего объекта
			/// </summary>
			/// <param name="name">[in] Имя атрибута</param>
			/// <param name="value">[in] Значение атрибута</param>
			/// <returns> true, если элемент распознан</returns>
			public override bool LoadAttribute(
				string name,
				string value
			) {
				// The attribute rules match the parser: the base is tried first, and dotted names
				// are rejected for these flags.
				if (base.LoadAttribute(name, value))
					return true;
				string subname = null;
				{
					var i = name?.IndexOf('.') ?? -1;
				if (i >= 0) {
				subname = name.Substring(i+1);
				name = name.Substring(0, i);
				}
				else
				subname = null;}
				if (name == null) throw new ArgumentException("name");
				if (name == "DependsOnDate") {
					if (subname != null) throw new ArgumentException("Bad name: {0}", name);
					DependsOnDate = Parser<Builder>.ParseBool(value);
					return true;
				}
				if (name == "IsDescription") {
					if (subname != null) throw new ArgumentException("Bad name: {0}", name);
					IsDescription = Parser<Builder>.ParseBool(value);
					return true;
				}
				if (name == "IsDocId") {
					if (subname != null) throw new ArgumentException("Bad name: {0}", name);
					IsDocId = Parser<Builder>.ParseBool(value);
					return true;
				}
				if (name == "IsDate") {
					if (subname != null) throw new ArgumentException("Bad name: {0}", name);
					IsDate = Parser<Builder>.ParseBool(value);
					return true;
				}
				return false;
			}
		}

		/// <summary> Средство проектирования коллекции </summary>
		public class CollectionDesigner : Design.CollectionDesignerBase<RmField.Designer> {
			public CollectionDesigner() : this(null) {
			}

			public CollectionDesigner(string caption) {
				_Caption = caption;
			}

			protected override Design.Icon GetIcon() {
				// The icon is taken from a new base field collection designer, so both collections
				// look the same in the design tree.
				return ((Design.IDesignNode)new Field.CollectionDesigner()).Icon;
			}
		}
	}
}
