/*
 * Describes a numerator metadata item with eight settings (id, initial value, reuse, user numbers,
 * continuation, duplicates, dimensions and format) and the companions that create, copy, read,
 * write and edit it. Values come in through Parser, from XML elements or attributes, or through
 * Designer. A Builder holds them as named Property wrappers, and Builder.Build turns them into a
 * Numerator whose setters are protected. Build runs its steps in a fixed order, once per builder:
 * Setup, construct, Populate, then Validate. Populate records each Property in ΞInfo, which the
 * indexer exposes and Serializer checks so that only explicit values are written. Numerator.Clone
 * and CopyTo go the other way, back into a fresh Builder, and Collection does the same for each
 * item.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using System.Runtime.Serialization;
using System.Xml;
using System.Xml.Linq;
using Ragtime;
using Ragtime.Metadata;
using Ragtime.Metadata.Design;
using Ragtime.Serialization;

namespace Ragtime.Metadata
{
	[DataContract]
	public class Numerator : Item
	{
		/// <summary>
		/// Backing fields for the data-contract properties below; Builder.Populate writes them
		/// through the protected setters.
		/// </summary>
		private System.Guid ΞId;
		private int ΞInitialValue;
		private bool ΞAllowReuse;
		private bool ΞAllowUserNums;
		private bool ΞContinueUserNum;
		private bool ΞAllowDup;
		private string ΞDimensions;
		private string ΞFormat;

		/// <summary>
		/// True once an Id other than Guid.Empty is set, so a numerator without an id reads as
		/// unassigned.
		/// </summary>
		public bool Assigned { get { return Id != Guid.Empty; } }

		#region Построение

		/// <summary>
		/// Per-property info filled by Builder.Populate; the indexer and Serializer read it to tell
		/// explicitly set values from the rest.
		/// </summary>
		protected PropertyInfo ΞInfo = new PropertyInfo();
		

		/// <summary>
		/// Protected, so instances come from Builder.Build, which passes the builder's GetKey
		/// result as key.
		/// </summary>
		protected Numerator(Item owner, Ragtime.Metadata.Collection collection, string key, int index)
		: base (owner, collection, key, index)
		{
			
		}
		#endregion Построение

		#region Поля

		/// <summary>
		/// Id
		/// </summary>
		[DataMember]
		public Guid Id
		{
			get { return ΞId; }
			protected set { ΞId = value; }
		}

		/// <summary>
		/// Первоначальное значение
		/// </summary>
		[DataMember]
		public int InitialValue
		{
			get { return ΞInitialValue; }
			protected set { ΞInitialValue = value; }
		}

		/// <summary>
		/// Повторно использовать номера
		/// </summary>
		[DataMember]
		public bool AllowReuse
		{
			get { return ΞAllowReuse; }
			protected set { ΞAllowReuse = value; }
		}

		/// <summary>
		/// Пользовательские номера разрешены
		/// </summary>
		[DataMember]
		public bool AllowUserNums
		{
			get { return ΞAllowUserNums; }
			protected set { ΞAllowUserNums = value; }
		}

		/// <summary>
		/// Продолжать нумерацию от пользовательского номера
		/// </summary>
		[DataMember]
		public bool ContinueUserNum
		{
			get { return ΞContinueUserNum; }
			protected set { ΞContinueUserNum = value; }
		}

		/// <summary>
		/// Дубликаты разрешены
		/// </summary>
		[DataMember]
		public bool AllowDup
		{
			get { return ΞAllowDup; }
			protected set { ΞAllowDup = value; }
		}

		/// <summary>
		/// Строка, в разрезе ее значений формируются номера
		/// </summary>
		[DataMember]
		public string Dimensions
		{
			get { return ΞDimensions; }
			protected set { ΞDimensions = value; }
		}

		/// <summary>
		/// Строка форматирования строкового представления номера
		/// </summary>
		[DataMember]
		public string Format
		{
			get { return ΞFormat; }
			protected set { ΞFormat = value; }
		}
		#endregion Поля

		#region Доступ

		/// <summary>
		/// Returns the info recorded for the property the lambda selects, e.g. value[_ =&gt;
		/// _.Format]; Serializer uses it to check Explicit.
		/// </summary>
		public IPropertyInfo this[System.Linq.Expressions.Expression<Func<Numerator, object>> propertySelector] { get { return ΞInfo.Get(propertySelector); } }

		#endregion Доступ

		#region Преобразования

		/// <summary>
		/// Starts a new Builder under the given owner (null by default), records this numerator as
		/// BasedOn and copies every current value into it, so the builder can be edited and built
		/// into a new instance.
		/// </summary>
		public Builder Clone(ItemBuilder? owner = null)
		{
			var b = new Builder(owner);
			b.BasedOn = this;
			CopyTo(b);
			return b;
		}

		/// <summary>
		/// Same as Clone, then runs init on the builder so the caller can change values before
		/// building.
		/// </summary>
		public Builder Clone(ItemBuilder? owner, Action<Builder> init)
		{
			var b = Clone(owner);
			init(b);
			return b;
		}

		/// <summary>
		/// Writes all eight values into the builder's Property wrappers; BasedOn and the builder's
		/// owner are left untouched.
		/// </summary>
		public void CopyTo(Builder value)
		{
			value.Id.Value = Id;
			value.InitialValue.Value = InitialValue;
			value.AllowReuse.Value = AllowReuse;
			value.AllowUserNums.Value = AllowUserNums;
			value.ContinueUserNum.Value = ContinueUserNum;
			value.AllowDup.Value = AllowDup;
			value.Dimensions.Value = Dimensions;
			value.Format.Value = Format;
		}

		#endregion Преобразования

		#region Компоненты

		/// <summary>
		/// A numerator has no child items, so every name yields null.
		/// </summary>
		protected override Item GetChildItem(string name)
		{
			switch (name)
			{
			}
			return null;
		}

		/// <summary>
		/// Likewise there are no child collections, so null is returned for any name.
		/// </summary>
		protected override Ragtime.Metadata.Collection GetChildCollection(string name)
		{
			switch (name)
			{
			}
			return null;
		}

		#endregion Компоненты

		#region Построитель

		/// <summary>
		/// Mutable counterpart of Numerator: each setting is a named Property wrapper that can be
		/// copied, refined and finally populated into one cached result.
		/// </summary>
		public class Builder : ItemBuilder, IItemBuilder<Builder, Numerator>
		{
			/// <summary>
			/// Set by Numerator.Clone to the instance the builder was copied from; Builder.Clone
			/// leaves it null on the copy.
			/// </summary>
			public Numerator BasedOn;
		
			public bool Assigned { get { return Id.Value != Guid.Empty; } }

			#region Поля

			/// <summary>
			/// The name given to each Property matches the property name, which Parser and
			/// Serializer also use as the XML element and attribute name.
			/// </summary>
			public Property<Guid> Id
			{
				get;
				private set;
			} = new Property<Guid>("Id");	

			public Property<int> InitialValue
			{
				get;
				private set;
			} = new Property<int>("InitialValue");	

			public Property<bool> AllowReuse
			{
				get;
				private set;
			} = new Property<bool>("AllowReuse");	

			public Property<bool> AllowUserNums
			{
				get;
				private set;
			} = new Property<bool>("AllowUserNums");	

			public Property<bool> ContinueUserNum
			{
				get;
				private set;
			} = new Property<bool>("ContinueUserNum");	

			public Property<bool> AllowDup
			{
				get;
				private set;
			} = new Property<bool>("AllowDup");	

			public Property<string> Dimensions
			{
				get;
				private set;
			} = new Property<string>("Dimensions");	

			public Property<string> Format
			{
				get;
				private set;
			} = new Property<string>("Format");	

			#endregion Поля

			public Builder(ItemBuilder? owner)
			: base(owner)
			{
			}

			/// <summary>
			/// Runs init after the property initializers have created every wrapper, so init can
			/// set their values.
			/// </summary>
			public Builder(ItemBuilder? owner, Action<Builder> init)
			: this (owner)
			{
				init(this);
			}

			protected override string GetTitle() { return "Numerator"; }
			/// <summary>
			/// Builds only once: the first call runs Setup, constructs with the key from GetKey,
			/// copies _Position, then populates and validates; later calls return that same
			/// instance and ignore their owner, collection and index.
			/// </summary>
			public Numerator Build(Item? owner, Ragtime.Metadata.Collection collection, int index)
			{
				if (ΞResult == null)
				{
					Setup();
					ΞResult = new Numerator(owner, collection, GetKey(), index);
					ΞResult._Position = _Position;
					Populate(ΞResult);
					Validate(ΞResult);
				}
				return ΞResult;
			}

			/// <summary>
			/// Null until the first Build; afterwards it is the instance every Build call returns.
			/// </summary>
			private Numerator? ΞResult;

			/// <summary>
			/// Each value is assigned first, then its Property is stored in result.ΞInfo, so the
			/// indexer can later report how that value was set.
			/// </summary>
			public void Populate(Numerator result)
			{
				result.Id = Id.Value;
				result.ΞInfo.Set(Id);
				result.InitialValue = InitialValue.Value;
				result.ΞInfo.Set(InitialValue);
				result.AllowReuse = AllowReuse.Value;
				result.ΞInfo.Set(AllowReuse);
				result.AllowUserNums = AllowUserNums.Value;
				result.ΞInfo.Set(AllowUserNums);
				result.ContinueUserNum = ContinueUserNum.Value;
				result.ΞInfo.Set(ContinueUserNum);
				result.AllowDup = AllowDup.Value;
				result.ΞInfo.Set(AllowDup);
				result.Dimensions = Dimensions.Value;
				result.ΞInfo.Set(Dimensions);
				result.Format = Format.Value;
				result.ΞInfo.Set(Format);
			}

			/// <summary>
			/// Makes Setup's body run at most once per builder; Build calls it before constructing
			/// the result.
			/// </summary>
			private bool ΞSetUp;
			public void Setup() 
			{
				if (ΞSetUp) return;
				ΞSetUp = true;
			}

			/// <summary>
			/// Makes Validate's body run at most once per builder, whichever numerator is passed on
			/// later calls.
			/// </summary>
			private bool ΞValidated;
			public void Validate(Numerator value)
			{
				if (ΞValidated) return;
				ΞValidated = true;
			}

			/// <summary>
			/// The copy's owner defaults to this builder when none is given, whereas
			/// Numerator.Clone keeps null; BasedOn is not carried over.
			/// </summary>
			public Builder Clone(ItemBuilder? owner = null)
			{
				var b = new Builder(owner ?? this);
				CopyTo(b);
				return b;
			}

			/// <summary>
			/// Delegates to each Property's CopyTo, pushing this builder's eight values into to in
			/// declaration order.
			/// </summary>
			public void CopyTo(Builder to)
			{
				Id.CopyTo(to.Id);
				InitialValue.CopyTo(to.InitialValue);
				AllowReuse.CopyTo(to.AllowReuse);
				AllowUserNums.CopyTo(to.AllowUserNums);
				ContinueUserNum.CopyTo(to.ContinueUserNum);
				AllowDup.CopyTo(to.AllowDup);
				Dimensions.CopyTo(to.Dimensions);
				Format.CopyTo(to.Format);
			}

			/// <summary>
			/// Applies by's properties onto this builder's through Property.Refine, one property at
			/// a time in the same order as CopyTo.
			/// </summary>
			public void Refine(Builder by)
			{
				Id.Refine(by.Id);
				InitialValue.Refine(by.InitialValue);
				AllowReuse.Refine(by.AllowReuse);
				AllowUserNums.Refine(by.AllowUserNums);
				ContinueUserNum.Refine(by.ContinueUserNum);
				AllowDup.Refine(by.AllowDup);
				Dimensions.Refine(by.Dimensions);
				Format.Refine(by.Format);
			}
		}

		#endregion Построитель

		#region Коллекция

		/// <summary>
		/// Numerators built from a Collection.Builder; the constructor is private, so Builder.Build
		/// is the way to create one.
		/// </summary>
		public class Collection : Collection<Numerator>
		{
			
			private Collection(Item? owner, Collection.Builder builder)
			: base(owner, builder)
			{
			}

			/// <summary>
			/// Clones each numerator into the target builder under the owner that GetOwner returns
			/// for that builder, and adds every clone to it in enumeration order.
			/// </summary>
			public void CopyTo(Builder value)
			{
				var b = value.GetOwner();
				foreach (var e in this)
					value.Add(e.Clone(b));
			}

			public class Builder : CollectionBuilder<Numerator.Builder,  Numerator>
			{
				public Builder(ItemBuilder? owner, string name)
				: base(owner, name)
				{
				}

				public override void Setup()
				{
					base.Setup();
				}

				public override void Validate(Collection<Numerator> value)
				{
					base.Validate(value);
				}

				/// <summary>
				/// Each call creates a new collection; unlike Numerator.Builder.Build, nothing is
				/// cached here.
				/// </summary>
				public Collection Build(Item? owner)
				{
					return new Collection(owner, this);
				}
			}
		}

		#endregion Коллекция

		#region Парсинг

		/// <summary>
		/// Fills a Numerator.Builder from XML, taking each setting from either a child element or
		/// an attribute.
		/// </summary>
		public class Parser : Parser<Builder>
		{
			public Parser()
			:this (null, null)
			{
			}

			/// <summary>
			/// When target is null, a new Builder for owner is created, so the parameterless
			/// constructor yields a builder with no owner.
			/// </summary>
			public Parser(Builder? target, ItemBuilder? owner)
			: base(target ?? new Builder(owner))
			{
			}

			/// <summary>
			/// Element names are matched in the parent's namespace, so a child in another namespace
			/// is not recognised and false is returned; Dimensions and Format keep their raw text,
			/// while the others go through ParseGuid, ParseInt or ParseBool.
			/// </summary>
			public override bool ParseElement(XElement value, XElement e)
			{
				var ns = value.Name.Namespace;

				if (e.Name == ns + "Id")
				{
					_Target.Id.Value = ParseGuid(e.Value);
					return true;
				}
				if (e.Name == ns + "InitialValue")
				{
					_Target.InitialValue.Value = ParseInt(e.Value);
					return true;
				}
				if (e.Name == ns + "AllowReuse")
				{
					_Target.AllowReuse.Value = ParseBool(e.Value);
					return true;
				}
				if (e.Name == ns + "AllowUserNums")
				{
					_Target.AllowUserNums.Value = ParseBool(e.Value);
					return true;
				}
				if (e.Name == ns + "ContinueUserNum")
				{
					_Target.ContinueUserNum.Value = ParseBool(e.Value);
					return true;
				}
				if (e.Name == ns + "AllowDup")
				{
					_Target.AllowDup.Value = ParseBool(e.Value);
					return true;
				}
				if (e.Name == ns + "Dimensions")
				{
					_Target.Dimensions.Value = e.Value;
					return true;
				}
				if (e.Name == ns + "Format")
				{
					_Target.Format.Value = e.Value;
					return true;
				}
				return false;
			}

			public override bool ParseAttribute(string name, string value)
			{
				string? suffix = null;
				// A dotted name such as "Format.x" is split at the first dot into the base name
				// and a suffix; none of these properties accept a suffix, so any dotted form of a
				// known name throws, while an unknown name returns false even with a suffix.
				var ix = name?.IndexOf('.') ?? -1;
				if (ix >= 0)
				{
					suffix = name.Substring(ix + 1);
					name = name.Substring(0, ix);
				}
				else
					suffix = null;

				// A null name gives -1 from name?.IndexOf, skips the split and is rejected here.
				if (name == null) throw new ArgumentException("name");

				if (name == "Id")
				{
					if (suffix != null) throw new ArgumentException("Bad name: {0}", name);
					_Target.Id.Value = ParseGuid(value);
					return true;
				}
				if (name == "InitialValue")
				{
					if (suffix != null) throw new ArgumentException("Bad name: {0}", name);
					_Target.InitialValue.Value = ParseInt(value);
					return true;
				}
				if (name == "AllowReuse")
				{
					if (suffix != null) throw new ArgumentException("Bad name: {0}", name);
					_Target.AllowReuse.Value = ParseBool(value);
					return true;
				}
				if (name == "AllowUserNums")
				{
					if (suffix != null) throw new ArgumentException("Bad name: {0}", name);
					_Target.AllowUserNums.Value = ParseBool(value);
					return true;
				}
				if (name == "ContinueUserNum")
				{
					if (suffix != null) throw new ArgumentException("Bad name: {0}", name);
					_Target.ContinueUserNum.Value = ParseBool(value);
					return true;
				}
				if (name == "AllowDup")
				{
					if (suffix != null) throw new ArgumentException("Bad name: {0}", name);
					_Target.AllowDup.Value = ParseBool(value);
					return true;
				}
				if (name == "Dimensions")
				{
					if (suffix != null) throw new ArgumentException("Bad name: {0}", name);
					_Target.Dimensions.Value = value;
					return true;
				}
				if (name == "Format")
				{
					if (suffix != null) throw new ArgumentException("Bad name: {0}", name);
					_Target.Format.Value = value;
					return true;
				}
				return false;
			}
		}

		#endregion Парсинг

		#region Сериализация

		/// <summary>
		/// Writes a numerator as one element named by the caller, with its settings as attributes.
		/// </summary>
		public class Serializer : ISerializer<Numerator>
		{
			public void Serialize(string name, Numerator value, XmlWriter w)
			{
				w.WriteStartElement(name);
				SerializeAttributes(value, w);
				SerializeElements(value, w);
				w.WriteEndElement();
			}

			/// <summary>
			/// Only values whose recorded info is Explicit are written, so an unset value produces
			/// no attribute; XmlConvert formats Guid, int and bool in XML form, e.g. false as
			/// "false".
			/// </summary>
			protected void SerializeAttributes(Numerator value, XmlWriter w)
			{
				if (value[_ => _.Id].Explicit) w.WriteAttributeString("Id", XmlConvert.ToString(value.Id));
				if (value[_ => _.InitialValue].Explicit) w.WriteAttributeString("InitialValue", XmlConvert.ToString(value.InitialValue));
				if (value[_ => _.AllowReuse].Explicit) w.WriteAttributeString("AllowReuse", XmlConvert.ToString(value.AllowReuse));
				if (value[_ => _.AllowUserNums].Explicit) w.WriteAttributeString("AllowUserNums", XmlConvert.ToString(value.AllowUserNums));
				if (value[_ => _.ContinueUserNum].Explicit) w.WriteAttributeString("ContinueUserNum", XmlConvert.ToString(value.ContinueUserNum));
				if (value[_ => _.AllowDup].Explicit) w.WriteAttributeString("AllowDup", XmlConvert.ToString(value.AllowDup));
				if (value[_ => _.Dimensions].Explicit) w.WriteAttributeString("Dimensions", value.Dimensions);
				if (value[_ => _.Format].Explicit) w.WriteAttributeString("Format", value.Format);
			}

			/// <summary>
			/// Writes nothing, so every setting goes out as an attribute, though Parser also
			/// accepts the element form.
			/// </summary>
			protected void SerializeElements(Numerator value, XmlWriter w)
			{

			}
		}

		#endregion Сериализация

		#region Дизайнер

		/// <summary>
		/// Flat, editable view of the settings for a property grid: Browsable and Description
		/// expose each property with its caption text.
		/// </summary>
		public class Designer : DesignerBase
		{
			/// <summary>
			/// Identifies the icon that GetIcon passes to Icon together with a loader for its image
			/// bytes.
			/// </summary>
			private static Guid ΞIconId = Guid.Parse("d9dd1b35-3f55-4b99-9c02-71a2f9637c82");


			/// <summary>
			/// Chains to the caption constructor with a null caption.
			/// </summary>
			public Designer()
			: this(null)
			{
			}

			public Designer(string caption)
			{
				_Caption = caption;
			}

			/// <summary>
			/// Passes a delegate rather than the bytes, so the Base64 text is decoded when Icon
			/// invokes it.
			/// </summary>
			protected override Icon GetIcon() { return new Icon(ΞIconId, () => Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAABAAAAAQCAYAAAAf8/9hAAAACXBIWXMAAA7DAAAOwwHHb6hkAAAAQklEQVR4Xu2SMQoAIAwD+7b8/z1ZKzo4CBohgg4GDtoloSXxnkjmii0DAI06j7tMFgadebLmqIF/wv+BXyS/yvdVADDSaZDr86xdAAAAAElFTkSuQmCC")); }

			#region Поля

			[Browsable(true)]
			[Description("Id")]
			public Guid Id { get; set; }

			[Browsable(true)]
			[Description("Первоначальное значение")]
			public int InitialValue { get; set; }

			[Browsable(true)]
			[Description("Повторно использовать номера")]
			public bool AllowReuse { get; set; }

			[Browsable(true)]
			[Description("Пользовательские номера разрешены")]
			public bool AllowUserNums { get; set; }

			[Browsable(true)]
			[Description("Продолжать нумерацию от пользовательского номера")]
			public bool ContinueUserNum { get; set; }

			[Browsable(true)]
			[Description("Дубликаты разрешены")]
			public bool AllowDup { get; set; }

			[Browsable(true)]
			[Description("Строка, в разрезе ее значений формируются номера")]
			public string Dimensions { get; set; }

			[Browsable(true)]
			[Description("Строка форматирования строкового представления номера")]
			public string Format { get; set; }

			#endregion Поля

			/// <summary>
			/// Unlike Parser.ParseElement, names are compared without a namespace, and values go
			/// straight into this designer's properties through Parser&lt;Builder&gt;'s static
			/// helpers.
			/// </summary>
			public override bool LoadElement(Microsoft.Language.Xml.IXmlElement value, Microsoft.Language.Xml.IXmlElement e)
			{

				if (e.Name == "Id")
				{
					Id = Parser<Builder>.ParseGuid(e.Value);
					return true;
				}
				if (e.Name == "InitialValue")
				{
					InitialValue = Parser<Builder>.ParseInt(e.Value);
					return true;
				}
				if (e.Name == "AllowReuse")
				{
					AllowReuse = Parser<Builder>.ParseBool(e.Value);
					return true;
				}
				if (e.Name == "AllowUserNums")
				{
					AllowUserNums = Parser<Builder>.ParseBool(e.Value);
					return true;
				}
				if (e.Name == "ContinueUserNum")
				{
					ContinueUserNum = Parser<Builder>.ParseBool(e.Value);
					return true;
				}
				if (e.Name == "AllowDup")
				{
					AllowDup = Parser<Builder>.ParseBool(e.Value);
					return true;
				}
				if (e.Name == "Dimensions")
				{
					Dimensions = e.Value;
					return true;
				}
				if (e.Name == "Format")
				{
					Format = e.Value;
					return true;
				}
				return false;
			}

			public override bool LoadAttribute(string name, string value)
			{
				string? suffix = null;
				// Same split as in the parser: the part before the first dot is the property name,
				// the rest is a suffix that every known property rejects.
				var ix = name?.IndexOf('.') ?? -1;
				if (ix >= 0)
				{
					suffix = name!.Substring(ix + 1);
					name = name.Substring(0, ix);
				}
				else
					suffix = null;

				// As in the parser, a null name skips the split and ends up rejected here.
				if (name == null) throw new ArgumentException("name");
            
				if (name == "Id")
				{
					if (suffix != null) throw new ArgumentException("Bad name: {0}", name);
					Id = Parser<Builder>.ParseGuid(value);
					return true;
				}
				if (name == "InitialValue")
				{
					if (suffix != null) throw new ArgumentException("Bad name: {0}", name);
					InitialValue = Parser<Builder>.ParseInt(value);
					return true;
				}
				if (name == "AllowReuse")
				{
					if (suffix != null) throw new ArgumentException("Bad name: {0}", name);
					AllowReuse = Parser<Builder>.ParseBool(value);
					return true;
				}
				if (name == "AllowUserNums")
				{
					if (suffix != null) throw new ArgumentException("Bad name: {0}", name);
					AllowUserNums = Parser<Builder>.ParseBool(value);
					return true;
				}
				if (name == "ContinueUserNum")
				{
					if (suffix != null) throw new ArgumentException("Bad name: {0}", name);
					ContinueUserNum = Parser<Builder>.ParseBool(value);
					return true;
				}
				if (name == "AllowDup")
				{
					if (suffix != null) throw new ArgumentException("Bad name: {0}", name);
					AllowDup = Parser<Builder>.ParseBool(value);
					return true;
				}
				if (name == "Dimensions")
				{
					if (suffix != null) throw new ArgumentException("Bad name: {0}", name);
					Dimensions = value;
					return true;
				}
				if (name == "Format")
				{
					if (suffix != null) throw new ArgumentException("Bad name: {0}", name);
					Format = value;
					return true;
				}
				return false;
			}
		}

		#endregion Дизайнер
	}
}
