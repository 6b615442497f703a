/*
 * Holds a field description (a stored flag, a name, a LinqToDB data type, two type parameters,
 * nullability and a default) and moves it between XML, an editable Builder and a FieldStorage
 * whose setters are protected. Parser fills a Builder from XML elements or attributes, and
 * Builder.Build runs Setup, creates the item once, copies values with Populate and then validates
 * once. Populate also records each Builder property in ΞInfo. The indexer exposes that record, and
 * Serializer consults it so that only Explicit values are written back as attributes. Designer
 * keeps a separate, freely settable copy of the same values and loads it by the same naming rules.
 */
using System;
using System.Xml;
using System.Xml.Linq;
using Ragtime.Metadata.Design;
using Microsoft.Language.Xml;
using System.Collections.Generic;
using LinqToDB;
using System.ComponentModel;
using System.Runtime.Serialization;


namespace Ragtime.Metadata
{
	[DataContract]
	public partial class FieldStorage : Item, IHasName
	{

		private bool ΞStored;
		private string ΞName;
		private DataType ΞType;
		private string ΞParam;
		private string ΞParam2;
		private bool? ΞCanBeNull;
		private string ΞDefaultValue;

		/// <summary>
		/// Keeps the Property objects handed over by Populate; the indexer looks them up by a
		/// property selector, which is how Serializer learns whether a value was set explicitly.
		/// </summary>
		protected PropertyInfo ΞInfo = new PropertyInfo();
		
		/// <summary>
		/// Called from Builder.Build, which passes the builder's Name value as the key.
		/// </summary>
		protected FieldStorage(Item owner, Ragtime.Metadata.Collection collection, string key, int index) : 
				base(owner, collection, key, index)
		{}



		[DataMember]
		public bool Stored {
			get { return ΞStored; }
			protected set { ΞStored = value; }
		}

		[DataMember]
		public string Name {
			get { return ΞName; }
			protected set { ΞName = value; }
		}

		[DataMember]
		public DataType Type {
			get { return ΞType; }
			protected set { ΞType = value; }
		}

		[DataMember]
		public string Param {
			get { return ΞParam; }
			protected set { ΞParam = value; }
		}

		[DataMember]
		public string Param2 {
			get { return ΞParam2; }
			protected set { ΞParam2 = value; }
		}

		[DataMember]
		public bool? CanBeNull {
			get { return ΞCanBeNull; }
			protected set { ΞCanBeNull = value; }
		}

		[DataMember]
		public string DefaultValue {
			get { return ΞDefaultValue; }
			protected set { ΞDefaultValue = value; }
		}

		/// <summary>
		/// Takes a lambda such as _ =&gt; _.Stored and returns the info that Populate recorded for
		/// that property.
		/// </summary>
		public IPropertyInfo this[System.Linq.Expressions.Expression<Func<FieldStorage, object>> propertySelector]
		{
			get { return ΞInfo.Get<FieldStorage>(propertySelector); }
		}
		

		#region Builder
		public partial class Builder : ItemBuilder, IItemBuilder<Builder, FieldStorage>
		{
			public Property<bool> Stored {get; private set;}= new Property<bool>("Stored");
			public Property<string> Name {get; private set;}= new Property<string>("Name");
			public Property<DataType> Type {get; private set;}= new Property<DataType>("Type");
			public Property<string> Param {get; private set;}= new Property<string>("Param");
			public Property<string> Param2 {get; private set;}= new Property<string>("Param2");
			public Property<bool?> CanBeNull {get; private set;}= new Property<bool?>("CanBeNull");
			public Property<string> DefaultValue {get; private set;}= new Property<string>("DefaultValue");


			/// <summary>
			/// FieldStorage.Clone sets this to the source item; Builder.Clone leaves it unset.
			/// </summary>
			public FieldStorage BasedOn;
			
			public Builder(ItemBuilder owner) : base(owner)
			{}

			public Builder(ItemBuilder owner, Action<Builder> init) : this(owner)
			{ init(this); }

			protected override string GetTitle()
			{ return "FieldStorage(" + Name.Value + ")"; }
			
			/// <summary>
			/// The field Name also serves as the item key that Build passes to the FieldStorage
			/// constructor.
			/// </summary>
			public override string GetKey()
			{ return Name.Value; }
			
			/// <summary>
			/// Cache of the built item: once it is set, Build returns it and ignores any new owner,
			/// collection or index arguments.
			/// </summary>
			FieldStorage ΞResult;

			public FieldStorage Build(Item owner, Ragtime.Metadata.Collection collection, int index)
			{
				if (ΞResult == null) {
					// Setup runs before Populate so that Stored's default of true is assigned on
					// the property before its value is copied.
					Setup();
					ΞResult = new FieldStorage(owner, collection, GetKey(), index);
					ΞResult._Position = _Position;
					Populate(ΞResult);
					// Validation comes after Populate because DoValidate reads Param and Param2
					// from the built item, not from the builder.
					Validate(ΞResult);
				}

				return ΞResult;
			}

			public void Populate(FieldStorage result)
			{
				// Each line copies a value and hands the Property itself to ΞInfo; that record is
				// where the Serializer's Explicit check gets its answer.
				result.Stored = Stored.Value;result.ΞInfo.Set(Stored);
				result.Name = Name.Value;result.ΞInfo.Set(Name);
				result.Type = Type.Value;result.ΞInfo.Set(Type);
				result.Param = Param.Value;result.ΞInfo.Set(Param);
				result.Param2 = Param2.Value;result.ΞInfo.Set(Param2);
				result.CanBeNull = CanBeNull.Value;result.ΞInfo.Set(CanBeNull);
				result.DefaultValue = DefaultValue.Value;result.ΞInfo.Set(DefaultValue);
				
			}

			bool ΞSetUp;

			public void Setup()
			{
				// The flag makes Setup apply its defaults at most once per builder.
				if (ΞSetUp) return; ΞSetUp = true;
				
				// Matches the Designer's default of true for Stored.
				this.Stored.DefaultValue = true;
			}
			
			bool ΞValidated;

			public void Validate(FieldStorage value)
			{
				// Validation also runs once per builder, so a second call does nothing, even when
				// it is given another item.
				if (ΞValidated) return; ΞValidated = true;
				
				DoValidate(value);

			}

			public Builder Clone(ItemBuilder owner = null)
			{
				// With no owner, the new builder is owned by this one, and BasedOn is not set
				// here.
				var result = new Builder(owner ?? this);
				CopyTo(result);
				return result;
			}

			public void CopyTo(Builder to) {
				this.Stored.CopyTo(to.Stored);
				this.Name.CopyTo(to.Name);
				this.Type.CopyTo(to.Type);
				this.Param.CopyTo(to.Param);
				this.Param2.CopyTo(to.Param2);
				this.CanBeNull.CopyTo(to.CanBeNull);
				this.DefaultValue.CopyTo(to.DefaultValue);
				
			}

			/// <summary>
			/// Refines each of the seven properties with the same property of by, in field order.
			/// </summary>
			public void Refine(Builder by) {
				this.Stored.Refine(by.Stored);
				this.Name.Refine(by.Name);
				this.Type.Refine(by.Type);
				this.Param.Refine(by.Param);
				this.Param2.Refine(by.Param2);
				this.CanBeNull.Refine(by.CanBeNull);
				this.DefaultValue.Refine(by.DefaultValue);
				
			}
		}
		#endregion
		
		#region Collection

		public class Collection : Collection<FieldStorage>
		{
			/// <summary>
			/// Clones each item with the owner of value and adds it, so all the copies share that
			/// owner.
			/// </summary>
			public void CopyTo(Collection.Builder value)
			{
				var owner = value.GetOwner();
				foreach (var item in this)
					value.Add(item.Clone(owner));
			}

			public new class Builder : CollectionBuilder<FieldStorage.Builder, FieldStorage>
			{
				public Builder(ItemBuilder owner, string name) : base(owner, name)
				{}

				public override void Setup()
				{
					base.Setup();
					
				}

				public override void Validate(Ragtime.Metadata.Collection<FieldStorage> value)
				{
					base.Validate(value);
					
				}

				/// <summary>
				/// Unlike the item Builder, this creates a new Collection on every call.
				/// </summary>
				public Collection Build(Item owner) { return new Collection(owner, this); }
			}

			Collection(Item owner, Builder builder) : base(owner, builder)
			{}

		}

		#endregion
		

		#region Generated by TemplateProcessor

		/// <summary>
		/// FieldStorage has no named child items or collections: any name, known or not, yields
		/// null.
		/// </summary>
		protected override Ragtime.Metadata.Item GetChildItem(string name)
		{
			Ragtime.Metadata.Item result;
			switch (name) {
				default: result = null; break;
			}
			
			return result;
		}

		protected override Ragtime.Metadata.Collection GetChildCollection(string name)
		{
			switch (name) {
				default: return null;
			}
		}
		#endregion
		
		#region Parser

		public class Parser : Ragtime.Metadata.Parser<Builder>
		{
			/// <summary>
			/// Without a target, a fresh Builder with a null owner is created.
			/// </summary>
			public Parser() : this(null, null)
			{}

			public Parser(Builder target, ItemBuilder owner) : 
					base(target != null ? target : new Builder(owner))
			{}

			/// <summary>
			/// Element names are matched in the namespace of the parent element value, so an
			/// element from another namespace falls through to false. "Size" is an alias that
			/// writes Param, so a later Param or Size element overwrites an earlier one.
			/// </summary>
			public override bool ParseElement(XElement value, XElement e)
			{
				var ns = value.Name.Namespace;
				if (e.Name == ns + "Stored")
				{
					_Target.Stored.Value = ParseBool(e.Value);
					return true;
				}
				else if (e.Name == ns + "Name")
				{
					_Target.Name.Value = e.Value;
					return true;
				}
				else if (e.Name == ns + "Type")
				{
					// The Type text is read through ParseEnum, which is the counterpart of the
					// enum ToString that Serializer uses.
					_Target.Type.Value = ParseEnum<LinqToDB.DataType>(e.Value);
					return true;
				}
				else if (e.Name == ns + "Param")
				{
					_Target.Param.Value = e.Value;
					return true;
				}
				else if (e.Name == ns + "Size")
				{
					_Target.Param.Value = e.Value;
					return true;
				}
				else if (e.Name == ns + "Param2")
				{
					_Target.Param2.Value = e.Value;
					return true;
				}
				else if (e.Name == ns + "CanBeNull")
				{
					_Target.CanBeNull.Value = ParseBool(e.Value);
					return true;
				}
				else if (e.Name == ns + "DefaultValue")
				{
					_Target.DefaultValue.Value = e.Value;
					return true;
				}

				return false;
			}

			/// <summary>
			/// The name is split at its first dot into a property name and a sub-property. Each
			/// recognised property throws when a sub-property is present, while unknown names,
			/// dotted or not, return false. Examples: "Size" sets Param, "Name.X" throws, "Foo.X"
			/// returns false.
			/// </summary>
			public override bool ParseAttribute(string name, string value)
			{
				string property = null;
				var i = name == null ? -1 : name.IndexOf('.');
				if (i >= 0) {
					property = name.Substring(i + 1);
					name = name.Substring(0, i);
				}
				else property = null;
				
				// With a null name the call parses value as a DataType.
				if (name == null) name = "Type";
			
				if (name == "Stored") {
					if (property != null) throw new ArgumentException("Bad name: {0}", name);
					_Target.Stored.Value = ParseBool(value);
					return true;
				}
				else if (name == "Name") {
					if (property != null) throw new ArgumentException("Bad name: {0}", name);
					_Target.Name.Value = value;
					return true;
				}
				else if (name == "Type") {
					if (property != null) throw new ArgumentException("Bad name: {0}", name);
					_Target.Type.Value = ParseEnum<LinqToDB.DataType>(value);
					return true;
				}
				else if (name == "Param") {
					if (property != null) throw new ArgumentException("Bad name: {0}", name);
					_Target.Param.Value = value;
					return true;
				}
				else if (name == "Size") {
					// Size is an alias for Param, and Serializer writes it back under the name
					// Param.
					if (property != null) throw new ArgumentException("Bad name: {0}", name);
					_Target.Param.Value = value;
					return true;
				}
				else if (name == "Param2") {
					if (property != null) throw new ArgumentException("Bad name: {0}", name);
					_Target.Param2.Value = value;
					return true;
				}
				else if (name == "CanBeNull") {
					if (property != null) throw new ArgumentException("Bad name: {0}", name);
					_Target.CanBeNull.Value = ParseBool(value);
					return true;
				}
				else if (name == "DefaultValue") {
					if (property != null) throw new ArgumentException("Bad name: {0}", name);
					_Target.DefaultValue.Value = value;
					return true;
				}

				return false;
			}
		}
		#endregion

		#region Serializer

		public class Serializer : ISerializer<FieldStorage>
		{

			public void Serialize(string name, FieldStorage value, XmlWriter w)
			{
				// Writes one element with the name the caller supplies and puts every written
				// value into attributes.
				w.WriteStartElement(name);

				SerializeAttributes(value, w);
				SerializeElements(value, w);

				w.WriteEndElement();
			}
			
			protected void SerializeAttributes(FieldStorage value, XmlWriter w)
			{
				// Each property is written only when its recorded info reports Explicit; the
				// others are left out of the XML. Booleans go through XmlConvert, which writes
				// "true" or "false".
				if (value[_ => _.Stored].Explicit)
					w.WriteAttributeString("Stored", XmlConvert.ToString(value.Stored));
				if (value[_ => _.Name].Explicit)
					w.WriteAttributeString("Name", value.Name);
				// Type is written as the enum member name.
				if (value[_ => _.Type].Explicit)
					w.WriteAttributeString("Type", value.Type.ToString());
				if (value[_ => _.Param].Explicit)
					w.WriteAttributeString("Param", value.Param);
				if (value[_ => _.Param2].Explicit)
					w.WriteAttributeString("Param2", value.Param2);
				// An explicit CanBeNull is written only when it holds a value, since null has no
				// attribute form.
				if (value[_ => _.CanBeNull].Explicit && value.CanBeNull.HasValue)
					w.WriteAttributeString("CanBeNull", XmlConvert.ToString(value.CanBeNull.Value));
				if (value[_ => _.DefaultValue].Explicit)
					w.WriteAttributeString("DefaultValue", value.DefaultValue);
				
			}

			/// <summary>
			/// Writes nothing, since all values are written as attributes.
			/// </summary>
			protected void SerializeElements(FieldStorage value, XmlWriter w)
			{
				
			}
		}
		#endregion

		#region Designer

		/// <summary>
		/// A separate, settable copy of the field settings for design-time editing, exposed through
		/// Browsable and Description attributes. It is loaded from XML by the same rules as Parser,
		/// including the Size alias and the rejection of dotted names.
		/// </summary>
		public class Designer : Ragtime.Metadata.Design.DesignerBase
		{

			/// <summary>
			/// The icon identifier is fixed; the image bytes are decoded from the embedded Base64
			/// text only when the delegate built in GetIcon is invoked.
			/// </summary>
			static Guid ΞIconId = Guid.Parse("0b6ee267-52d7-401b-b713-96a6dd6c4e18");

			/// <summary>
			/// Leaves the caption null.
			/// </summary>
			public Designer():this(null)
			{}
			#region IIconSource
			protected override Ragtime.Metadata.Design.Icon GetIcon() {
				return new Ragtime.Metadata.Design.Icon(
						ΞIconId,
						() => Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAABAAAAAQCAYAAAAf8/9hAAAACXBIWXMAAA7EAAAOxAGVKw4bAAAA9ElEQVR4XqWSrW4CQRzEhw00DaIIcBUYFEGQEDyi8kL4sBUkeMAheAhonwELVJxE4AnBwQMQHIJWLAnc7vYumxwn/ndc2F+yarKT2dlJgIBzrhCTJEKwLAuPsG0bDIYkEcF8tkAYrXbzbsA57wDoAygH4wlHQAgZnYBzPt6fncH3jmN5vKKa06HWJwcf7y/oFdMopAGlFG3wd1ODz9UvhqVXfFUyCPJzuMLTNo2sXyrZgWsCCl/TfdAdvKX0FEbbi3eCT3hiB8RFk28kIhsYhHXAYIY20EVSaE1KGdnBZFrL+EMK4g2pm1dgjLmR66BI0FOOzz99/l5KXrrRUwAAAABJRU5ErkJggg=="));
			}
			#endregion IIconSource

			/// <summary>
			/// Starts at true, the same default that Builder.Setup gives Stored.
			/// </summary>
			[Browsable(true), Description("Поле хранится в БД?"), DefaultValue("true")]
			public bool Stored {get; set;}= true;

			[Browsable(true), Description("Имя поля в БД")]
			public string Name {get; set;}

			[Browsable(true), Description("Тип поля в БД")]
			public DataType Type {get; set;}

			[Browsable(true), Description("Параметр (например, длина)")]
			public string Param {get; set;}

			[Browsable(true), Description("Еще один параметр типа (например, точность)")]
			public string Param2 {get; set;}

			[Browsable(true), Description("Nullable ?")]
			public bool? CanBeNull {get; set;}

			[Browsable(true), Description("Значение по умолчанию")]
			public string DefaultValue {get; set;}
			
			public Designer(string caption)
			{
				_Caption = caption;
			}

			#region Load

			/// <summary>
			/// Compares the element's Name string directly, with no namespace handling, unlike
			/// Parser.ParseElement; Size again writes Param.
			/// </summary>
			public override bool LoadElement(IXmlElement value, IXmlElement e)
			{
				if (e.Name == "Stored") {
					Stored = Parser.ParseBool(e.Value);
					return true;
				}
				else if (e.Name == "Name") {
					Name = e.Value;
					return true;
				}
				else if (e.Name == "Type") {
					Type = Parser.ParseEnum<LinqToDB.DataType>(e.Value);
					return true;
				}
				else if (e.Name == "Param") {
					Param = e.Value;
					return true;
				}
				else if (e.Name == "Size") {
					Param = e.Value;
					return true;
				}
				else if (e.Name == "Param2") {
					Param2 = e.Value;
					return true;
				}
				else if (e.Name == "CanBeNull") {
					CanBeNull = Parser.ParseBool(e.Value);
					return true;
				}
				else if (e.Name == "DefaultValue") {
					DefaultValue = e.Value;
					return true;
				}

				return false;
			}


			/// <summary>
			/// Uses the same name splitting and the same rules as Parser.ParseAttribute, but the
			/// values go into this designer's properties instead of a Builder.
			/// </summary>
			public override bool LoadAttribute(string name, string value)
			{
				string property = null;
				var i = name == null ? -1 : name.IndexOf('.');
				if (i >= 0) {
					property = name.Substring(i + 1);
					name = name.Substring(0, i);
				}
				else property = null;
				
				if (name == null) name = "Type";
			
				if (name == "Stored") {
					if (property != null) throw new ArgumentException("Bad name: {0}", name);
					Stored = Parser.ParseBool(value);
					return true;
				}
				else if (name == "Name") {
					if (property != null) throw new ArgumentException("Bad name: {0}", name);
					Name = value;
					return true;
				}
				else if (name == "Type") {
					if (property != null) throw new ArgumentException("Bad name: {0}", name);
					Type = Parser.ParseEnum<LinqToDB.DataType>(value);
					return true;
				}
				else if (name == "Param") {
					if (property != null) throw new ArgumentException("Bad name: {0}", name);
					Param = value;
					return true;
				}
				else if (name == "Size") {
					if (property != null) throw new ArgumentException("Bad name: {0}", name);
					Param = value;
					return true;
				}
				else if (name == "Param2") {
					if (property != null) throw new ArgumentException("Bad name: {0}", name);
					Param2 = value;
					return true;
				}
				else if (name == "CanBeNull") {
					if (property != null) throw new ArgumentException("Bad name: {0}", name);
					CanBeNull = Parser.ParseBool(value);
					return true;
				}
				else if (name == "DefaultValue") {
					if (property != null) throw new ArgumentException("Bad name: {0}", name);
					DefaultValue = value;
					return true;
				}

				return false;
			}
			#endregion Load
		}
		#endregion
	}


}
