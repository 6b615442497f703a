/*
 * Describes a user-interface entry for a transition (caption, description, hidden flag, icon name,
 * and whether to show text and icon) and moves it between XML, a mutable builder and a read-only
 * item. The Parser fills a TransitionUi.Builder's Property values from XML attributes or child
 * elements. Builder.Build then applies defaults once, creates the item, and copies each value into
 * it, along with the Property that held it. The Serializer uses those stored records to write back
 * only explicit values as attributes. Clone and CopyTo go the other way, from item to builder, and
 * the Designer keeps a separately editable copy that loads the same names.
 */
using System.Linq.Expressions;
using Ragtime;

using Ragtime.Metadata.Design;
using System.ComponentModel;
using Microsoft.Language.Xml;

namespace Ragtime.Metadata
{
	/// <summary>
	/// Read-only metadata item: its six values have protected setters and are filled by the nested
	/// Builder's Populate, so code outside the class changes them by cloning into a builder and
	/// rebuilding.
	/// </summary>
	[System.Runtime.Serialization.DataContract]
	public class TransitionUi : Item
	{
		protected TransitionUi(Item owner, Ragtime.Metadata.Collection collection, string key, int index)
			: base(owner, collection, key, index)
		{
		}

		#region Generated

		[System.Runtime.Serialization.DataMember]
		public string Caption
		{
			get
			{
				return ΞCaption;
			}

			protected set => ΞCaption = value;
		}

		private string ΞCaption;

		[System.Runtime.Serialization.DataMember]
		public string Description
		{
			get
			{
				return ΞDescription;
			}

			protected set => ΞDescription = value;
		}

		private string ΞDescription;

		[System.Runtime.Serialization.DataMember]
		public bool Hidden
		{
			get
			{
				return ΞHidden;
			}

			protected set => ΞHidden = value;
		}

		private bool ΞHidden;

		[System.Runtime.Serialization.DataMember]
		public string Icon
		{
			get
			{
				return ΞIcon;
			}

			protected set => ΞIcon = value;
		}

		private string ΞIcon;

		[System.Runtime.Serialization.DataMember]
		public bool ShowText
		{
			get
			{
				return ΞShowText;
			}

			protected set => ΞShowText = value;
		}

		private bool ΞShowText;

		[System.Runtime.Serialization.DataMember]
		public bool ShowIcon
		{
			get
			{
				return ΞShowIcon;
			}

			protected set => ΞShowIcon = value;
		}

		private bool ΞShowIcon;

		/// <summary>
		/// Per-property records filled in Populate from the builder's Property objects; the indexer
		/// reads them, and the Serializer asks them whether a value was Explicit.
		/// </summary>
		protected PropertyInfo ΞInfo = new PropertyInfo();

		/// <summary>
		/// Takes a selector such as _ =&gt; _.Caption and returns the record Populate stored for
		/// that property.
		/// </summary>
		public IPropertyInfo this[Expression<System.Func<TransitionUi, object>> propertySelector]
		{
			get => ΞInfo.Get(propertySelector);
		}

		/// <summary>
		/// Seeds a new builder with this item's current values and keeps the source in BasedOn, so
		/// the result can be edited and built into a separate item.
		/// </summary>
		public Builder Clone(ItemBuilder owner = null)
		{
			var b = new Builder(owner);
			b.BasedOn = this;
			this.CopyTo(b);
			return b;
		}

		/// <summary>
		/// init runs after CopyTo, so whatever it assigns overrides the copied values.
		/// </summary>
		public Builder Clone(ItemBuilder owner, System.Action<Builder> init)
		{
			var b = Clone(owner);
			init(b);
			return b;
		}

		public void CopyTo(Builder value)
		{
			value.Caption.Value = Caption;
			value.Description.Value = Description;
			value.Hidden.Value = Hidden;
			value.Icon.Value = Icon;
			value.ShowText.Value = ShowText;
			value.ShowIcon.Value = ShowIcon;
		}

		/// <summary>
		/// No named child items exist, so every name falls to the default branch and yields null.
		/// </summary>
		protected override Item GetChildItem(string name)
		{
			Item result;
			switch (name)
			{
				default:
					result = null;
					break;
			}

			return result;
		}

		/// <summary>
		/// Likewise no child collections: any name returns null.
		/// </summary>
		protected override Collection GetChildCollection(string name)
		{
			switch (name)
			{
				default:
					return null;
			}
		}

		#region Builder
		/// <summary>
		/// Mutable counterpart of TransitionUi: one Property per field, turned into the item by
		/// Build.
		/// </summary>
		public class Builder : ItemBuilder, IItemBuilder<Builder, TransitionUi>
		{
			/// <summary>
			/// Set only by TransitionUi.Clone in the code shown and not read here.
			/// </summary>
			public TransitionUi BasedOn;

			protected override string GetTitle() => "TransitionUi";

			public Builder(ItemBuilder owner)
				: base(owner)
			{
			}

			public Builder(ItemBuilder owner, System.Action<Builder> init)
				: this(owner)
			{
				init(this);
			}

			/// <summary>
			/// Builds at most once per builder: the first call runs Setup, constructs, populates
			/// and validates, and later calls return the cached ΞResult, ignoring the new owner,
			/// collection and index arguments.
			/// </summary>
			public TransitionUi Build(Item owner, Ragtime.Metadata.Collection collection, int index)
			{
				if (ΞResult == null)
				{
					Setup();
					ΞResult = new TransitionUi(owner, collection, GetKey(), index);
					ΞResult._Position = _Position;
					Populate(ΞResult);
					Validate(ΞResult);
				}

				return ΞResult;
			}

			/// <summary>
			/// For each field, assigns the value and also registers the builder's Property in
			/// ΞInfo, which is what lets the Serializer later tell explicit values from defaults.
			/// </summary>
			public void Populate(TransitionUi result)
			{
				result.Caption = Caption.Value;
				result.ΞInfo.Set(Caption);
				result.Description = Description.Value;
				result.ΞInfo.Set(Description);
				result.Hidden = Hidden.Value;
				result.ΞInfo.Set(Hidden);
				result.Icon = Icon.Value;
				result.ΞInfo.Set(Icon);
				result.ShowText = ShowText.Value;
				result.ΞInfo.Set(ShowText);
				result.ShowIcon = ShowIcon.Value;
				result.ΞInfo.Set(ShowIcon);
			}

			TransitionUi ΞResult;

			/// <summary>
			/// A null owner makes this builder the owner of the copy, not null.
			/// </summary>
			public Builder Clone(ItemBuilder owner = null)
			{
				var result = new Builder(owner ?? this);
				CopyTo(result);
				return result;
			}

			bool ΞSetUp = false;
			/// <summary>
			/// The flag keeps defaults from being applied twice; only ShowText and ShowIcon get a
			/// default here (true), and the other four get none from this method.
			/// </summary>
			public void Setup()
			{
				if (ΞSetUp) return;
				ΞSetUp = true;

				ShowText.DefaultValue = true;
				ShowIcon.DefaultValue = true;
			}

			bool ΞValidated = false;
			/// <summary>
			/// Only marks the builder as validated; no checks run on value.
			/// </summary>
			public void Validate(TransitionUi value)
			{
				if (ΞValidated) return;
				ΞValidated = true;
			}

			/// <summary>
			/// Copies each Property into the matching one on to, field by field in declaration
			/// order.
			/// </summary>
			public void CopyTo(Builder to)
			{
				Caption.CopyTo(to.Caption);
				Description.CopyTo(to.Description);
				Hidden.CopyTo(to.Hidden);
				Icon.CopyTo(to.Icon);
				ShowText.CopyTo(to.ShowText);
				ShowIcon.CopyTo(to.ShowIcon);
			}

			/// <summary>
			/// Passes each of by's properties to the matching Property.Refine, field by field.
			/// </summary>
			public void Refine(Builder by)
			{
				Caption.Refine(by.Caption);
				Description.Refine(by.Description);
				Hidden.Refine(by.Hidden);
				Icon.Refine(by.Icon);
				ShowText.Refine(by.ShowText);
				ShowIcon.Refine(by.ShowIcon);
			}

			/// <summary>
			/// The names given here are the same ones the Parser and Serializer use for XML
			/// attributes and elements.
			/// </summary>
			public Property<string> Caption { get; private set; } = new Property<string>("Caption");
			public Property<string> Description { get; private set; } = new Property<string>("Description");
			public Property<bool> Hidden { get; private set; } = new Property<bool>("Hidden");
			public Property<string> Icon { get; private set; } = new Property<string>("Icon");
			public Property<bool> ShowText { get; private set; } = new Property<bool>("ShowText");
			public Property<bool> ShowIcon { get; private set; } = new Property<bool>("ShowIcon");
		}
		#endregion


		#region Collection

		/// <summary>
		/// List of TransitionUi items; the private constructor means instances come from
		/// Collection.Builder.Build.
		/// </summary>
		public class Collection : Ragtime.Metadata.Collection<TransitionUi>
		{
			private Collection(Item owner, Builder builder)
			 : base(owner, builder)
			{
			}

			/// <summary>
			/// Clones every item into a new builder owned by value's owner and appends it, keeping
			/// enumeration order.
			/// </summary>
			public void CopyTo(Builder value)
			{
				var b = value.GetOwner();
				foreach (var e in this)
					value.Add(e.Clone(b));
			}

			#region Builder
			public class Builder : CollectionBuilder<TransitionUi.Builder, TransitionUi>
			{
				public Builder(ItemBuilder owner, string name) : base(owner, name) { }
				public override void Setup()
				{
					base.Setup();
				}

				public override void Validate(Ragtime.Metadata.Collection<TransitionUi> value)
				{
					base.Validate(value);
				}

				/// <summary>
				/// Hands this builder to the base constructor, which receives the element builders.
				/// </summary>
				public TransitionUi.Collection Build(Item owner)
				{
					return new TransitionUi.Collection(owner, this);
				}
			}
			#endregion

		}

		#endregion

		#endregion

		#region Extensible

		#region Parser
		/// <summary>
		/// Reads XML into a TransitionUi.Builder, either one that is passed in or one it creates.
		/// </summary>
		public class Parser :
			Ragtime.Metadata.Parser<TransitionUi.Builder>
		{
			public Parser()
				: this(null, null)
			{
			}

			/// <summary>
			/// When target is null a fresh builder is made with owner, and the parameterless
			/// constructor gives that builder a null owner.
			/// </summary>
			public Parser(TransitionUi.Builder target, ItemBuilder owner)
				: base(target ?? new TransitionUi.Builder(owner))
			{
			}

			/// <summary>
			/// Child elements match only in the parent element's namespace, so under a namespaced
			/// parent a Caption element without that namespace returns false, and so does any name
			/// not handled here.
			/// </summary>
			public override bool ParseElement(System.Xml.Linq.XElement value, System.Xml.Linq.XElement e)
			{
				// MUST support all elements!
				var ns = value.Name.Namespace;

				if (e.Name == ns + "Caption")
				{
					_Target.Caption.Value = e.Value;
					return true;
				}
				else if (e.Name == ns + "Description")
				{
					_Target.Description.Value = e.Value;
					return true;
				}
				else if (e.Name == ns + "Hidden")
				{
					// Boolean fields go through ParseBool, while string fields take the element
					// text as is.
					_Target.Hidden.Value = ParseBool(e.Value);
					return true;
				}
				else if (e.Name == ns + "Icon")
				{
					_Target.Icon.Value = e.Value;
					return true;
				}
				else if (e.Name == ns + "ShowText")
				{
					_Target.ShowText.Value = ParseBool(e.Value);
					return true;
				}
				else if (e.Name == ns + "ShowIcon")
				{
					_Target.ShowIcon.Value = ParseBool(e.Value);
					return true;
				}

				return false;
			}

			/// <summary>
			/// Splits the name at the first dot: "Caption.x" gives name "Caption" and scope "x".
			/// Since none of the six fields allows a scope, a dotted known name throws, while a
			/// dotted unknown name returns false. A null name gives dot -1 and then throws.
			/// </summary>
			public override bool ParseAttribute(string name, string value)
			{
				string scope = null;
				var dot = name?.IndexOf('.') ?? -1;
				if (dot >= 0)
				{
					scope = name.Substring(dot + 1);
					name = name.Substring(0, dot);
				}

				if (name == null) throw new System.ArgumentException("name");

				{
					if (name == ("Caption"))
					{
						if (scope != null) throw new System.ArgumentException("Bad name: {0}", name);

						_Target.Caption.Value = value; return true;
					}

				}
				{
					if (name == ("Description"))
					{
						if (scope != null) throw new System.ArgumentException("Bad name: {0}", name);

						_Target.Description.Value = value; return true;
					}

				}
				{
					if (name == ("Hidden"))
					{
						if (scope != null) throw new System.ArgumentException("Bad name: {0}", name);

						_Target.Hidden.Value = ParseBool(value); return true;
					}

				}
				{
					if (name == ("Icon"))
					{
						if (scope != null) throw new System.ArgumentException("Bad name: {0}", name);

						_Target.Icon.Value = value; return true;
					}

				}
				{
					if (name == ("ShowText"))
					{
						if (scope != null) throw new System.ArgumentException("Bad name: {0}", name);

						_Target.ShowText.Value = ParseBool(value); return true;
					}

				}
				{
					if (name == ("ShowIcon"))
					{
						if (scope != null) throw new System.ArgumentException("Bad name: {0}", name);

						_Target.ShowIcon.Value = ParseBool(value); return true;
					}

				}
				return false;
			}
		}
		#endregion

		#region Serializer
		/// <summary>
		/// Writes one element named by the caller; SerializeElements writes nothing, so all values
		/// go out as attributes.
		/// </summary>
		public class Serializer : Ragtime.Metadata.ISerializer<TransitionUi>
		{
			public void Serialize(string name, TransitionUi value, System.Xml.XmlWriter w)
			{
				w.WriteStartElement(name);
				SerializeAttributes(value, w);
				SerializeElements(value, w);
				w.WriteEndElement();
			}

			protected void SerializeAttributes(TransitionUi value, System.Xml.XmlWriter w)
			{
				// Values never marked explicit are left out, so a ShowText that is true only from
				// Setup's default writes no attribute; booleans are written with XmlConvert.
				if (value[_ => _.Caption].Explicit) w.WriteAttributeString("Caption", value.Caption);
				if (value[_ => _.Description].Explicit) w.WriteAttributeString("Description", value.Description);
				if (value[_ => _.Hidden].Explicit) w.WriteAttributeString("Hidden", System.Xml.XmlConvert.ToString(value.Hidden));
				if (value[_ => _.Icon].Explicit) w.WriteAttributeString("Icon", value.Icon);
				if (value[_ => _.ShowText].Explicit) w.WriteAttributeString("ShowText", System.Xml.XmlConvert.ToString(value.ShowText));
				if (value[_ => _.ShowIcon].Explicit) w.WriteAttributeString("ShowIcon", System.Xml.XmlConvert.ToString(value.ShowIcon));
			}

			protected void SerializeElements(TransitionUi value, System.Xml.XmlWriter w)
			{
			}
		}

		#endregion


		#region Designer
		/// <summary>
		/// Editable, property-grid facing copy of the same six fields; ShowText and ShowIcon start
		/// as true, like the defaults in Builder.Setup.
		/// </summary>
		public class Designer : Ragtime.Metadata.Design.DesignerBase
		{
			private static System.Guid ΞIconId = System.Guid.Parse(@"4fa3002d-282e-4a95-9424-94ff9b5a145a");

			public Designer()
				: this(null)
			{
			}

			public Designer(string caption)
			{
				_Caption = caption;
			}

			[Browsable(true)]
			[Description("Показывать текст на кнопке команды ?")]
			[System.ComponentModel.DefaultValue("true")]
			public bool ShowText { get; set; } = true;

			[Browsable(true)]
			[Description("Показывать иконку на кнопке команды ?")]
			[System.ComponentModel.DefaultValue("true")]
			public bool ShowIcon { get; set; } = true;

			/// <summary>
			/// The Base64 bytes are decoded inside the delegate, so decoding happens only when Icon
			/// invokes it, not when the designer is created.
			/// </summary>
			protected override Icon GetIcon() => new Icon(ΞIconId, () => System.Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAABAAAAAQCAYAAAAf8/9hAAAAcElEQVR4XqWTwQqAIBBER9nP81J9Z3Xx27xuEIXiBkO77zIgOPM8mFprigACAKUUeKi1QvBw7Cf+sG7LnRlBZG7tdLN+bm3l48JYSJ8n4BADAjUga9yALFGDPC2ZZGSzZJIVBJFR34O8n8JLUlVEuADU2zFBPCpgEQAAAABJRU5ErkJggg=="));

			#region Properties

			[Browsable(true)]
			[Description("Заголовок")]
			public string Caption { get; set; }

			[Browsable(true)]
			[Description("Подробное описание. Используется, например, в качестве hint-а")]
			public string Description { get; set; }

			[Browsable(true)]
			[Description("Скрытые переходы не показываются пользователю")]
			public bool Hidden { get; set; }

			[Browsable(true)]
			[Description("Иконка команды")]
			public string Icon { get; set; }

			#endregion

			/// <summary>
			/// Uses an empty namespace, so element names are compared bare, unlike
			/// Parser.ParseElement, which uses the parent's namespace; booleans reuse the Parser's
			/// static ParseBool.
			/// </summary>
			public override bool LoadElement(IXmlElement value, IXmlElement e)
			{
				// MUST support all elements!
				var ns = "";
				if (e.Name == ns + "Caption")
				{
					this.Caption = e.Value;
					return true;
				}
				else if (e.Name == ns + "Description")
				{
					this.Description = e.Value;
					return true;
				}
				else if (e.Name == ns + "Hidden")
				{
					this.Hidden = Ragtime.Metadata.Parser<TransitionUi.Builder>.ParseBool(e.Value);
					return true;
				}
				else if (e.Name == ns + "Icon")
				{
					this.Icon = e.Value;
					return true;
				}
				else if (e.Name == ns + "ShowText")
				{
					this.ShowText = Ragtime.Metadata.Parser<TransitionUi.Builder>.ParseBool(e.Value);
					return true;
				}
				else if (e.Name == ns + "ShowIcon")
				{
					this.ShowIcon = Ragtime.Metadata.Parser<TransitionUi.Builder>.ParseBool(e.Value);
					return true;
				}

				return false;
			}

			/// <summary>
			/// Same dot-splitting and scope rules as Parser.ParseAttribute, but assigns to this
			/// designer's properties instead of a builder.
			/// </summary>
			public override bool LoadAttribute(string name, string value)
			{
				string scope = null;
				var dot = name?.IndexOf('.') ?? -1;
				if (dot >= 0)
				{
					scope = name.Substring(dot + 1);
					name = name.Substring(0, dot);
				}

				if (name == null) throw new System.ArgumentException("name");

				{
					if (name == ("Caption"))
					{
						if (scope != null) throw new System.ArgumentException("Bad name: {0}", name);

						this.Caption = value; return true;
					}

				}
				{
					if (name == ("Description"))
					{
						if (scope != null) throw new System.ArgumentException("Bad name: {0}", name);

						this.Description = value; return true;
					}

				}
				{
					if (name == ("Hidden"))
					{
						if (scope != null) throw new System.ArgumentException("Bad name: {0}", name);

						this.Hidden = Ragtime.Metadata.Parser<TransitionUi.Builder>.ParseBool(value); return true;
					}

				}
				{
					if (name == ("Icon"))
					{
						if (scope != null) throw new System.ArgumentException("Bad name: {0}", name);

						this.Icon = value; return true;
					}

				}
				{
					if (name == ("ShowText"))
					{
						if (scope != null) throw new System.ArgumentException("Bad name: {0}", name);

						this.ShowText = Ragtime.Metadata.Parser<TransitionUi.Builder>.ParseBool(value); return true;
					}

				}
				{
					if (name == ("ShowIcon"))
					{
						if (scope != null) throw new System.ArgumentException("Bad name: {0}", name);

						this.ShowIcon = Ragtime.Metadata.Parser<TransitionUi.Builder>.ParseBool(value); return true;
					}

				}
				return false;
			}
		}

		#endregion

		#endregion
	}
}
