/*
 * Defines the metadata item for a numbered state, together with its builder, collection, XML
 * parser, XML serializer and designer. XML is read by Parser into a State.Builder, whose Build
 * runs Setup once to wire default rules, creates the State, copies values in through Populate and
 * then validates it. Populate also records each builder property in ΞInfo, and Serializer uses
 * that record to write back only the properties marked Explicit. Clone and CopyTo go the other
 * way, from a built State or builder to a fresh builder. Value packs a user code above the low 8
 * bits and a base code in the low 8 bits.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using Ragtime;
using Ragtime.Dev;
using Ragtime.Metadata.Design;
using Microsoft.Language.Xml;
using System.ComponentModel;
using System.Xml.Serialization;
using System.Linq.Expressions;

namespace Ragtime.Metadata
{
	/// <summary>
	/// Состояние.
	/// </summary>
	[DataContract]
	public class State : Item, IHasName
	{
		/// <summary>
		/// True when any bit above the low 8 is set, for example Value 0x0305 gives 3 here. Because
		/// the shift keeps the sign, a negative Value also counts as a user state.
		/// </summary>
		public bool IsUser => Value >> 8 != 0;
		/// <summary>
		/// The low 8 bits, so the range is 0 to 255; for Value 0x0305 this is 5.
		/// </summary>
		public int BaseValue => Value & 0xff;

		/// <summary>
		/// Serialized for readers of the contract but derived entirely from Value; the empty setter
		/// discards any incoming value on deserialization.
		/// </summary>
		[DataMember]
		public int UserValue { get => Value >> 8; set { } }

		/// <summary>
		/// Same masking as BaseValue, for raw integers that are not wrapped in a State.
		/// </summary>
		public static int GetBaseValue(int value) => value & 0xff;

		#region Properties

		/// <summary>
		/// Backing fields are filled only through the protected setters, which Builder.Populate
		/// calls.
		/// </summary>
		private Guid ΞId;
		private String ΞName;
		private Int32 ΞValue;
		private Boolean ΞDraft;
		private Boolean ΞReadOnly;
		private Boolean ΞNewEditionAllowed;
		private Boolean ΞDeleteEditionAllowed;

		#endregion

		#region PropertyInfo

		/// <summary>
		/// Holds per-property information copied from the builder's Property objects in Populate;
		/// the indexer below reads it and Serializer checks its Explicit flag.
		/// </summary>
		protected PropertyInfo ΞInfo = new PropertyInfo();

		#endregion

		#region Constructors

		/// <summary>
		/// Конструктор.
		/// </summary>
		///
		/// <param name='owner'>
		/// Владелец.
		/// </param>
		///
		/// <param name='collection'>
		/// Коллекция, к которой принадлежит объект.
		/// </param>
		///
		/// <param name='key'>
		/// Ключ объекта в коллекции.
		/// </param>
		///
		/// <param name='index'>
		/// Индекс (начиная с 0) объекта в его коллекции.
		/// </param>
		protected State(Item owner, Ragtime.Metadata.Collection collection, string key, int index) : base(owner, collection, key, index) { }

		#endregion

		#region Properties

		/// <summary>
		/// Can be derived in DoPopulate from the owner's full name and Name when the builder leaves
		/// it empty.
		/// </summary>
		[DataMember]
		public Guid Id
		{
			get
			{
				return ΞId;
			}
			protected set
			{
				ΞId = value;
			}
		}

		[DataMember]
		public String Name
		{
			get
			{
				return ΞName;
			}
			protected set
			{
				ΞName = value;
			}
		}

		/// <summary>
		/// Packed code: user part above bit 8, base part in the low 8 bits; see SetUserValue.
		/// </summary>
		[DataMember]
		public Int32 Value
		{
			get
			{
				return ΞValue;
			}
			protected set
			{
				ΞValue = value;
			}
		}

		[DataMember]
		public Boolean Draft
		{
			get
			{
				return ΞDraft;
			}
			protected set
			{
				ΞDraft = value;
			}
		}

		[DataMember]
		public Boolean ReadOnly
		{
			get
			{
				return ΞReadOnly;
			}
			protected set
			{
				ΞReadOnly = value;
			}
		}

		[DataMember]
		public Boolean NewEditionAllowed
		{
			get
			{
				return ΞNewEditionAllowed;
			}
			protected set
			{
				ΞNewEditionAllowed = value;
			}
		}

		[DataMember]
		public Boolean DeleteEditionAllowed
		{
			get
			{
				return ΞDeleteEditionAllowed;
			}
			protected set
			{
				ΞDeleteEditionAllowed = value;
			}
		}

		/// <summary>
		/// Built in Populate with this State as its owner, so it is non-null for any State produced
		/// by a builder.
		/// </summary>
		[DataMember]
		public StateUi Ui { get; protected set; }

		[DataMember]
		public Documentation Doc { get; protected set; }

		/// <summary>
		/// Looks up the recorded property information by a selector expression such as _ =&gt;
		/// _.Id.
		/// </summary>
		public IPropertyInfo this[Expression<Func<State, object>> propertySelector] => ΞInfo.Get(propertySelector);

		#endregion

		#region Clone

		/// <summary>
		/// Создать построитель-копию объекта
		/// </summary>
		/// <param name="owner">
		/// Владелец объекта
		/// </param>
		public Builder Clone(ItemBuilder owner = null)
		{
			// BasedOn lets the new builder refer back to the State it was copied from.
			var b = new Builder(owner);
			b.BasedOn = this;
			// Copies current values, including defaulted ones, into the builder's properties.
			CopyTo(b);
			return b;
		}

		/// <summary>
		/// Clones first, then lets the caller adjust the copy before it is used.
		/// </summary>
		public Builder Clone(ItemBuilder owner, Action<Builder> init)
		{
			var b = Clone(owner);
			init(b);
			return b;
		}

		/// <summary>
		/// Ui and Doc are copied by their own CopyTo, so they must not be null; Populate guarantees
		/// this for built states.
		/// </summary>
		public void CopyTo(Builder value)
		{
			value.Id.Value = Id;
			value.Name.Value = Name;
			value.Value.Value = Value;
			value.Draft.Value = Draft;
			value.ReadOnly.Value = ReadOnly;
			value.NewEditionAllowed.Value = NewEditionAllowed;
			value.DeleteEditionAllowed.Value = DeleteEditionAllowed;
			Ui.CopyTo(value.Ui);
			Doc.CopyTo(value.Doc);
		}

		#endregion

		/// <summary>
		/// Resolves named children for the base Item; only "Ui" and "Doc" are known, and any other
		/// name gives null.
		/// </summary>
		protected override Item GetChildItem(string name)
		{
			switch (name)
			{
				case "Ui": return Ui;
				case "Doc": return Doc;
				default: return null;
			}
		}

		/// <summary>
		/// A state has no child collections.
		/// </summary>
		protected override Ragtime.Metadata.Collection GetChildCollection(string name)
		{
			return null;
		}

		/// <summary>
		/// Collection of states that can also be looked up by numeric Value.
		/// </summary>
		public class Collection : Collection<State>
		{
			/// <summary>
			/// Lazy index by Value, built on the first TryGet and never rebuilt afterwards.
			/// ToDictionary throws if two states share a Value, which the collection builder's
			/// DoValidate flags.
			/// </summary>
			private Dictionary<int, State> _ByValue;

			/// <summary>
			/// Same lookup as TryGet, but raises an application error naming the value when nothing
			/// is found.
			/// </summary>
			public State Get(int value)
			{
				var result = TryGet(value);
				ApplicationError.ThrowIf(result == null, string.Format("Состояние не найдено: {0}", value));
				return result;
			}

			public State TryGet(int value)
			{
				if (_ByValue == null)
					_ByValue = this.ToDictionary(b => b.Value);
				// Get treats a null result here as not found.
				return _ByValue.TryGetValue(value);
			}

			/// <summary>
			/// Private, so instances come only from Collection.Builder.Build.
			/// </summary>
			private Collection(Item owner, Builder builder)
				: base(owner, builder)
			{

			}

			#region Clone

			/// <summary>
			/// Each state is cloned into a new builder owned by the target collection builder's
			/// owner.
			/// </summary>
			public void CopyTo(Builder value)
			{
				var owner = value.GetOwner();
				foreach (var i in this)
					value.Add(i.Clone(owner));
			}

			#endregion

			public class Builder : CollectionBuilder<State.Builder, State>
			{
				public override bool IsUnique => true;

				/// <summary>
				/// Searches ExplicitValues and throws from First when no builder has this Value.
				/// </summary>
				public State.Builder Get(int value)
				{
					return ExplicitValues.First(b => b.Value.Value == value);
				}

				/// <summary>
				/// Same search as Get, but returns null when nothing matches.
				/// </summary>
				public State.Builder TryGet(int value)
				{
					return ExplicitValues.FirstOrDefault(b => b.Value.Value == value);
				}

				#region Constructors

				public Builder(ItemBuilder owner, String name) : base(owner, name)
				{
				}

				#endregion

				#region Setup

				public override void Setup()
				{
					base.Setup();
				}

				#endregion

				#region Validate

				/// <summary>
				/// Runs the base checks first, then rejects duplicate Value codes.
				/// </summary>
				public override void Validate(Collection<State> value)
				{
					base.Validate(value);
					DoValidate(value);
				}

				private void DoValidate(Collection<State> value)
				{
					// Values 1, 2, 2 give dupValues [2]; only the first duplicate is named. The
					// message lambda runs only when ErrorIf needs it.
					var dupValues = value.GroupBy(b => b.Value).Where(b => b.Count() > 1).Select(b => b.Key).ToArray();
					ErrorIf(dupValues.Length > 0, () => $"Неуникальное значение {dupValues[0]}");
				}

				#endregion

				#region Build

				public Collection Build(Item owner)
				{
					return new Collection(owner, this);
				}

				#endregion
			}
		}

		/// <summary>
		/// Mutable description of a State; each scalar is a Property that can be explicit or come
		/// from a default rule.
		/// </summary>
		public class Builder : ItemBuilder, IItemBuilder<Builder, State>
		{
			/// <summary>
			/// Set by State.Clone to the state this builder was copied from.
			/// </summary>
			public State BasedOn;
			/// <summary>
			/// Cache of the built State: later Build calls return this instance and ignore their
			/// arguments.
			/// </summary>
			private State ΞResult;

			/// <summary>
			/// Puts value above bit 8 and ORs in baseValue, so baseValue 5 and value 3 give (3
			/// &lt;&lt; 8) | 5 = 773 (0x305). baseValue is not masked and has to fit in 0 to 255,
			/// or it spills into the user bits.
			/// </summary>
			public void SetUserValue(int baseValue, int value)
			{
				ErrorIf(value <= 0, "Неверное значение");
				Value.Value = (value << 8) | baseValue;
			}

			#region Properties

			public Property<Guid> Id { get; private set; } = new Property<Guid>("Id");
			public Property<String> Name { get; private set; } = new Property<String>("Name");
			public Property<Int32> Value { get; private set; } = new Property<Int32>("Value");
			public Property<Boolean> Draft { get; private set; } = new Property<Boolean>("Draft");
			public Property<Boolean> ReadOnly { get; private set; } = new Property<Boolean>("ReadOnly");
			public Property<Boolean> NewEditionAllowed { get; private set; } = new Property<Boolean>("NewEditionAllowed");
			public Property<Boolean> DeleteEditionAllowed { get; private set; } = new Property<Boolean>("DeleteEditionAllowed");

			/// <summary>
			/// Deterministic: the same owner full name and state name always hash to the same Guid.
			/// </summary>
			public static Guid GetId(string ownerFullName, string name)
			{
				return new ByteArrayBuilder().Append(ownerFullName).Append(name).Build(true, false).MurmurGuid();
			}

			#endregion

			#region Constructors

			/// <summary>
			/// Child builders are created here with this builder as owner, so Ui and Doc are never
			/// null.
			/// </summary>
			public Builder(ItemBuilder owner)
				: base(owner)
			{
				Ui = new StateUi.Builder(this);
				Doc = new Documentation.Builder(this);
			}

			/// <summary>
			/// init runs after Ui and Doc exist, so it can set their properties.
			/// </summary>
			public Builder(ItemBuilder owner, Action<Builder> init)
				: this(owner)
			{
				init(this);
			}

			public StateUi.Builder Ui { get; private set; }
			public Documentation.Builder Doc { get; private set; }

			protected override string GetTitle() => "State(" + Name.Value + ")";

			#endregion

			/// <summary>
			/// The state's Name is its key within the collection.
			/// </summary>
			public override string GetKey() => Name.Value;

			/// <summary>
			/// On the first call Setup comes before Populate so the default rules are wired before
			/// values are read, and Validate comes last so it checks the final values.
			/// </summary>
			public State Build(Item owner, Ragtime.Metadata.Collection collection, int index)
			{
				var result = ΞResult;
				if (result == null)
				{
					Setup();
					result = ΞResult = new State(owner, collection, GetKey(), index);
					result._Position = _Position;
					Populate(result);
					Validate(result);
				}
				return result;
			}

			/// <summary>
			/// Each scalar is assigned and then its Property is recorded in ΞInfo, which later
			/// tells Serializer whether it was explicit.
			/// </summary>
			public void Populate(State result)
			{
				result.Id = Id.Value;
				result.ΞInfo.Set(Id);
				result.Name = Name.Value;
				result.ΞInfo.Set(Name);
				result.Value = Value.Value;
				result.ΞInfo.Set(Value);
				result.Draft = Draft.Value;
				result.ΞInfo.Set(Draft);
				result.ReadOnly = ReadOnly.Value;
				result.ΞInfo.Set(ReadOnly);
				result.NewEditionAllowed = NewEditionAllowed.Value;
				result.ΞInfo.Set(NewEditionAllowed);
				result.DeleteEditionAllowed = DeleteEditionAllowed.Value;
				result.ΞInfo.Set(DeleteEditionAllowed);
				// Ui and Doc are single children, not collection members, so they get no
				// collection and the index Int32.MinValue.
				result.Ui = Ui.Build(result, null, Int32.MinValue);
				result.Doc = Doc.Build(result, null, Int32.MinValue);
				// Runs last because deriving Id needs Name and the owner chain already in place.
				DoPopulate(result);
			}

			#region Setup

			/// <summary>
			/// Set before the children are set up, so a re-entrant call returns at once.
			/// </summary>
			private bool ΞSetUp;

			public void Setup()
			{
				if (ΞSetUp)
					return;
				ΞSetUp = true;
				Ui.Setup();
				Doc.Setup();
				DoSetup();
			}

			#endregion

			#region Validate

			private bool ΞValidated;

			/// <summary>
			/// Runs DoValidate only once per builder, guarded by ΞValidated.
			/// </summary>
			public void Validate(State value)
			{
				if (ΞValidated)
					return;
				ΞValidated = true;
				DoValidate(value);
			}

			#endregion

			#region Clone

			/// <summary>
			/// A null owner makes this builder the owner of the copy, whereas State.Clone passes
			/// null through.
			/// </summary>
			public Builder Clone(ItemBuilder owner = null)
			{
				var to = new Builder(owner ?? this);
				CopyTo(to);
				return to;
			}

			/// <summary>
			/// Copies each Property's state, not just its value, into the target, then recurses
			/// into Ui and Doc.
			/// </summary>
			public void CopyTo(Builder to)
			{
				Id.CopyTo(to.Id);
				Name.CopyTo(to.Name);
				Value.CopyTo(to.Value);
				Draft.CopyTo(to.Draft);
				ReadOnly.CopyTo(to.ReadOnly);
				NewEditionAllowed.CopyTo(to.NewEditionAllowed);
				DeleteEditionAllowed.CopyTo(to.DeleteEditionAllowed);
				Ui.CopyTo(to.Ui);
				Doc.CopyTo(to.Doc);
			}

			#endregion

			#region Refine

			/// <summary>
			/// Applies another builder onto this one property by property, including Ui and Doc,
			/// through each Property's Refine.
			/// </summary>
			public void Refine(Builder by)
			{
				Id.Refine(by.Id);
				Name.Refine(by.Name);
				Value.Refine(by.Value);
				Draft.Refine(by.Draft);
				ReadOnly.Refine(by.ReadOnly);
				NewEditionAllowed.Refine(by.NewEditionAllowed);
				DeleteEditionAllowed.Refine(by.DeleteEditionAllowed);
				Ui.Refine(by.Ui);
				Doc.Refine(by.Doc);
			}

			#endregion

			/// <summary>
			/// With only Value 0 set: Draft is true, ReadOnly false and DeleteEditionAllowed true.
			/// Leaving Value unset gives -1, which fails DoValidate.
			/// </summary>
			private void DoSetup()
			{
				Value.DefaultValue = -1;
				Draft.GetDefaultValue = p => Value.Value == 0;
				ReadOnly.GetDefaultValue = p => !Draft.Value;
				DeleteEditionAllowed.GetDefaultValue = p => Draft.Value;
				// Caption falls back to Utils.OneOf of the summary and the Value as text; Summary
				// and Remarks fall back to the caption and the description.
				Ui.Caption.GetDefaultValue = p => Utils.OneOf(Doc.Summary.Value, Value.Value.ToString());
				Doc.Summary.GetDefaultValue = p => Ui.Caption.Value;
				Doc.Remarks.GetDefaultValue = p => Ui.Description.Value;
			}

			/// <summary>
			/// Id is derived only when it is empty and an IMetadataObject owner is found; otherwise
			/// it stays empty.
			/// </summary>
			private void DoPopulate(State value)
			{
				if (value.Id.IsNullOrEmpty())
				{
					IMetadataObject owner = value.GetOwner<IMetadataObject>();
					if (owner != null)
						value.Id = GetId(owner.FullName, value.Name);
				}
			}

			/// <summary>
			/// Name must be assigned; a negative Value, including the default -1, is flagged.
			/// </summary>
			private void DoValidate(State value)
			{
				MustBeAssigned(value.Name, Name);
				ErrorIf(value.Value < 0, "Значение состояния должно быть указано и быть больше нуля");
			}
		}

		/// <summary>
		/// Fills a State.Builder from XML elements and attributes.
		/// </summary>
		public class Parser : Parser<Builder>
		{
			public Parser() : this(null, null) { }
			/// <summary>
			/// Without a target, parses into a new builder under the given owner.
			/// </summary>
			public Parser(Builder target, ItemBuilder owner) : base(target ?? new State.Builder(owner)) { }
			/// <summary>
			/// Names are compared in the parent element's namespace. Returning false for an unknown
			/// element lets the caller handle it. Ui and Doc are parsed into the existing child
			/// builders.
			/// </summary>
			public override Boolean ParseElement(XElement value, XElement e)
			{
				var ns = value.Name.Namespace;
				if (e.Name == ns + "Id")
				{
					_Target.Id.Value = ParseGuid(e.Value);
					return true;
				}
				else
				if (e.Name == ns + "Name")
				{
					_Target.Name.Value = e.Value;
					return true;
				}
				else
				if (e.Name == ns + "Value")
				{
					_Target.Value.Value = ParseInt(e.Value);
					return true;
				}
				else
				if (e.Name == ns + "Draft")
				{
					_Target.Draft.Value = ParseBool(e.Value);
					return true;
				}
				else
				if (e.Name == ns + "ReadOnly")
				{
					_Target.ReadOnly.Value = ParseBool(e.Value);
					return true;
				}
				else
				if (e.Name == ns + "NewEditionAllowed")
				{
					_Target.NewEditionAllowed.Value = ParseBool(e.Value);
					return true;
				}
				else
				if (e.Name == ns + "DeleteEditionAllowed")
				{
					_Target.DeleteEditionAllowed.Value = ParseBool(e.Value);
					return true;
				}
				else
				if (e.Name == ns + "Ui")
				{
					new StateUi.Parser(_Target.Ui, _Target).Parse(e);
					return true;
				}
				else
				if (e.Name == ns + "Doc")
				{
					new Documentation.Parser(_Target.Doc, _Target).Parse(e);
					return true;
				}
				else return false;
			}
			/// <summary>
			/// A dotted name such as "Ui.Caption" splits into "Ui" and "Caption" and is forwarded
			/// to the child parser; scalar names reject any dotted suffix.
			/// </summary>
			public override Boolean ParseAttribute(string name, string value)
			{
				String localName = null;
				var dot = name == null ? -1 : name.IndexOf('.');
				if (dot >= 0)
				{
					localName = name.Substring(dot + 1);
					name = name.Substring(0, dot);
				}
				else localName = null;
				// A null name is rejected only after the split, which leaves null unchanged.
				if (name == null) throw new ArgumentException("name");
				if (name == "Id")
				{
					if (localName != null) throw new ArgumentException("Bad name: {0}", name);
					_Target.Id.Value = ParseGuid(value);
					return true;
				}
				else
				if (name == "Name")
				{
					if (localName != null) throw new ArgumentException("Bad name: {0}", name);
					_Target.Name.Value = value;
					return true;
				}
				else
				if (name == "Value")
				{
					if (localName != null) throw new ArgumentException("Bad name: {0}", name);
					_Target.Value.Value = ParseInt(value);
					return true;
				}
				else
				if (name == "Draft")
				{
					if (localName != null) throw new ArgumentException("Bad name: {0}", name);
					_Target.Draft.Value = ParseBool(value);
					return true;
				}
				else
				if (name == "ReadOnly")
				{
					if (localName != null) throw new ArgumentException("Bad name: {0}", name);
					_Target.ReadOnly.Value = ParseBool(value);
					return true;
				}
				else
				if (name == "NewEditionAllowed")
				{
					if (localName != null) throw new ArgumentException("Bad name: {0}", name);
					_Target.NewEditionAllowed.Value = ParseBool(value);
					return true;
				}
				else
				if (name == "DeleteEditionAllowed")
				{
					if (localName != null) throw new ArgumentException("Bad name: {0}", name);
					_Target.DeleteEditionAllowed.Value = ParseBool(value);
					return true;
				}
				else
				if (name == "Ui")
				{
					new StateUi.Parser(_Target.Ui, _Target).ParseAttribute(localName, value);
					return true;
				}
				else
				if (name == "Doc")
				{
					new Documentation.Parser(_Target.Doc, _Target).ParseAttribute(localName, value);
					return true;
				}
				else return false;
			}
		}

		/// <summary>
		/// Writes a State as one XML element with the caller's name.
		/// </summary>
		public class Serializer : ISerializer<State>
		{
			public void Serialize(String name, State value, XmlWriter w)
			{
				w.WriteStartElement(name);
				SerializeAttributes(value, w);
				SerializeElements(value, w);
				w.WriteEndElement();
			}
			/// <summary>
			/// Writes only explicit properties, so defaulted values are recomputed when the XML is
			/// parsed again. XmlConvert gives culture-independent text.
			/// </summary>
			protected void SerializeAttributes(State value, XmlWriter w)
			{
				if (value[_ => _.Id].Explicit)
					w.WriteAttributeString("Id", System.Xml.XmlConvert.ToString(value.Id));
				if (value[_ => _.Name].Explicit)
					w.WriteAttributeString("Name", value.Name);
				if (value[_ => _.Value].Explicit)
					w.WriteAttributeString("Value", System.Xml.XmlConvert.ToString(value.Value));
				if (value[_ => _.Draft].Explicit)
					w.WriteAttributeString("Draft", System.Xml.XmlConvert.ToString(value.Draft));
				if (value[_ => _.ReadOnly].Explicit)
					w.WriteAttributeString("ReadOnly", System.Xml.XmlConvert.ToString(value.ReadOnly));
				if (value[_ => _.NewEditionAllowed].Explicit)
					w.WriteAttributeString("NewEditionAllowed", System.Xml.XmlConvert.ToString(value.NewEditionAllowed));
				if (value[_ => _.DeleteEditionAllowed].Explicit)
					w.WriteAttributeString("DeleteEditionAllowed", System.Xml.XmlConvert.ToString(value.DeleteEditionAllowed));
			}
			/// <summary>
			/// Ui and Doc are always written as child elements, whether or not they hold explicit
			/// values.
			/// </summary>
			protected void SerializeElements(State value, XmlWriter w)
			{
				new StateUi.Serializer().Serialize("Ui", value.Ui, w);
				new Documentation.Serializer().Serialize("Doc", value.Doc, w);
			}
		}

		/// <summary>
		/// Editable view of a state for design tools, loaded from an XML syntax tree; Ui and Doc
		/// are child designers.
		/// </summary>
		public class Designer : DesignerBase
		{
			private static Guid ΞIconId = Guid.Parse("71f8ac84-21fa-4638-ba64-b200e87d4de2");
			public Designer() : this(null) { }
			private StateUi.Designer ΞUi = new StateUi.Designer("Ui");
			private Documentation.Designer ΞDoc = new Documentation.Designer("Doc");
			/// <summary>
			/// Registers the child designers, so they appear under this node.
			/// </summary>
			public Designer(string caption)
			{
				_Caption = caption;
				_Children.Add(ΞUi);
				_Children.Add(ΞDoc);
			}
			protected override Icon GetIcon() => new Icon(ΞIconId, () => Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAABAAAAAQCAYAAAAf8/9hAAAACXBIWXMAAA7DAAAOwwHHb6hkAAAAVklEQVR4XqWTsQkAIAwEHckZMlzWtQlple8NV7zwYOEdJCZrOlW1u/souv/eIJyZVxkkDEeEAhKAQQIwSBBmCcMsARgltsAuwWqi/43+IPmj7C+Tvc4PJxOsAMFX0MoAAAAASUVORK5CYII="));
			/// <summary>
			/// Falls back to "State" when Name is null.
			/// </summary>
			protected override string GetCaption() => Name?.ToString() ?? "State";

			#region Properties

			[Browsable(true), Description("Устойчивый идентификатор")]
			public Guid Id { get; set; }

			[Browsable(true), Description("Имя")]
			public String Name { get; set; }

			[Browsable(true), Description("Числовой код")]
			public Int32 Value { get; set; }

			[Browsable(true), Description("Признак черновика")]
			public Boolean Draft { get; set; }

			[Browsable(true), Description("Признак ReadOnly")]
			public Boolean ReadOnly { get; set; }

			[Browsable(true), Description("Можно ли создать новую редакцию в этом состоянии?")]
			public Boolean NewEditionAllowed { get; set; }

			[Browsable(true), Description("Можно ли удалить редакцию в этом состоянии?")]
			public Boolean DeleteEditionAllowed { get; set; }

			#endregion


			/// <summary>
			/// Mirrors Parser.ParseElement but compares unqualified names and sets designer
			/// properties via Parser's static helpers.
			/// </summary>
			public override bool LoadElement(IXmlElement value, IXmlElement e)
			{
				if (e.Name == "Id")
				{
					Id = Parser<Builder>.ParseGuid(e.Value);
					return true;
				}
				else
				if (e.Name == "Name")
				{
					Name = e.Value;
					return true;
				}
				else
				if (e.Name == "Value")
				{
					Value = Parser<Builder>.ParseInt(e.Value);
					return true;
				}
				else
				if (e.Name == "Draft")
				{
					Draft = Parser<Builder>.ParseBool(e.Value);
					return true;
				}
				else
				if (e.Name == "ReadOnly")
				{
					ReadOnly = Parser<Builder>.ParseBool(e.Value);
					return true;
				}
				else
				if (e.Name == "NewEditionAllowed")
				{
					NewEditionAllowed = Parser<Builder>.ParseBool(e.Value);
					return true;
				}
				else
				if (e.Name == "DeleteEditionAllowed")
				{
					DeleteEditionAllowed = Parser<Builder>.ParseBool(e.Value);
					return true;
				}
				else
				if (e.Name == "Ui")
				{
					ΞUi.Load(e);
					return true;
				}
				else
				if (e.Name == "Doc")
				{
					ΞDoc.Load(e);
					return true;
				}
				else return false;
			}
			/// <summary>
			/// Uses the same dotted-name split as Parser.ParseAttribute, forwarding "Ui.x" and
			/// "Doc.x" to the child designers.
			/// </summary>
			public override bool LoadAttribute(string name, string value)
			{
				String localName = null;
				var dot = name == null ? -1 : name.IndexOf('.');
				if (dot >= 0)
				{
					localName = name.Substring(dot + 1);
					name = name.Substring(0, dot);
				}
				else localName = null;
				if (name == null) throw new ArgumentException("name");
				if (name == "Id")
				{
					if (localName != null) throw new ArgumentException("Bad name: {0}", name);
					Id = Parser<Builder>.ParseGuid(value);
					return true;
				}
				else
				if (name == "Name")
				{
					if (localName != null) throw new ArgumentException("Bad name: {0}", name);
					Name = value;
					return true;
				}
				else
				if (name == "Value")
				{
					if (localName != null) throw new ArgumentException("Bad name: {0}", name);
					Value = Parser<Builder>.ParseInt(value);
					return true;
				}
				else
				if (name == "Draft")
				{
					if (localName != null) throw new ArgumentException("Bad name: {0}", name);
					Draft = Parser<Builder>.ParseBool(value);
					return true;
				}
				else
				if (name == "ReadOnly")
				{
					if (localName != null) throw new ArgumentException("Bad name: {0}", name);
					ReadOnly = Parser<Builder>.ParseBool(value);
					return true;
				}
				else
				if (name == "NewEditionAllowed")
				{
					if (localName != null) throw new ArgumentException("Bad name: {0}", name);
					NewEditionAllowed = Parser<Builder>.ParseBool(value);
					return true;
				}
				else
				if (name == "DeleteEditionAllowed")
				{
					if (localName != null) throw new ArgumentException("Bad name: {0}", name);
					DeleteEditionAllowed = Parser<Builder>.ParseBool(value);
					return true;
				}
				else
				if (name == "Ui")
				{
					ΞUi.LoadAttribute(localName, value);
					return true;
				}
				else
				if (name == "Doc")
				{
					ΞDoc.LoadAttribute(localName, value);
					return true;
				}
				else return false;
			}
		}

		/// <summary>
		/// Designer for a list of states, supplying only a caption and an icon.
		/// </summary>
		public class CollectionDesigner : CollectionDesignerBase<Designer>
		{
			private static Guid ΞIconId = Guid.Parse("e6e551e2-8014-4164-8118-3b4f5a81ee40");
			public CollectionDesigner() : this(null) { }
			public CollectionDesigner(string caption) { _Caption = caption; }
			protected override Icon GetIcon() => new Icon(ΞIconId, () => Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAABAAAAAQCAYAAAAf8/9hAAAACXBIWXMAAA7DAAAOwwHHb6hkAAAAVklEQVR4XqWTsQkAIAwEHckZMlzWtQlple8NV7zwYOEdJCZrOlW1u/souv/eIJyZVxkkDEeEAhKAQQIwSBBmCcMsARgltsAuwWqi/43+IPmj7C+Tvc4PJxOsAMFX0MoAAAAASUVORK5CYII="));
		}
	}
}
