/*
 * Holds the user-interface settings of a table part: a caption, a description and a read-only
 * flag. Its nested Builder collects values, from a Parser reading XML or from Clone copying an
 * existing item, and Build turns them into one immutable TablePartUi. Populate records each
 * property in the item's PropertyInfo, and Serializer reads those records back to decide which
 * attributes to write. Collection and its own Builder hold lists of these items. Designer mirrors
 * the Parser's name matching but writes into plain editable properties for a design surface.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Linq;
using System.Linq.Expressions;
using Microsoft.Language.Xml;
using System.Runtime.Serialization;
using System.ComponentModel;

namespace Ragtime.Metadata
{
  [DataContract]
  public class TablePartUi: Item, IUi
  {
    #region Properties

    /// <summary>Заголовок</summary>
    [DataMember] public string Caption
    {
      get { return ΞCaption; }
      protected set { ΞCaption = value; } 
    }
    private string ΞCaption;

    /// <summary>Подробное описание. Используется, например, в качестве hint-а</summary>
    [DataMember] public string Description
    {
      get { return ΞDescription; }
      protected set { ΞDescription = value; } 
    }
    private string ΞDescription;

    /// <summary>Табличная часть доступна тольк для чтения ?</summary>
    [DataMember] public bool ReadOnly
    {
      get { return ΞReadOnly; }
      protected set { ΞReadOnly = value; } 
    }
    private bool ΞReadOnly;

    /// <summary>
    /// IUi members that this item never supplies; both always return null.
    /// </summary>
    string IUi.CaptionPlural => null;
    string IUi.Icon => null;
    #endregion

    #region Data
    /// <summary>Информация о свойствах табличной части пользовательского интерфейса</summary>
    protected PropertyInfo ΞInfo = new PropertyInfo();

    /// <summary>
    /// Looks up the per-property record that Populate stored, using a selector such as _ =&gt;
    /// _.Caption; Serializer uses this to test whether a value was set explicitly.
    /// </summary>
    public IPropertyInfo this[Expression<Func<TablePartUi,object>> propertySelector] => ΞInfo.Get<TablePartUi>(propertySelector);
    #endregion

    #region Constructors
    /// <summary>
    /// Builder.Build calls this protected constructor; the setters are protected too, so values
    /// arrive only through Populate.
    /// </summary>
    protected TablePartUi(
      Item owner,
      Ragtime.Metadata.Collection collection,
      string key,
      int index
      ) : base(owner, collection, key, index)
    {
      
    }
    #endregion

    #region Methods
    /// <summary>
    /// Produces an editable builder whose BasedOn points back to this item and whose properties
    /// hold this item's current values.
    /// </summary>
    public Builder Clone(ItemBuilder owner = null)
    {
      var b = new Builder(owner);
      b.BasedOn = this;
      CopyTo(b);
      return b;
    }

    /// <summary>
    /// init runs after the copy, so anything it assigns overrides the copied values.
    /// </summary>
    public Builder Clone(ItemBuilder owner, Action<Builder> init)
    {
      var b = Clone(owner);
      init(b);
      return b;
    }

    public void CopyTo(Builder value)
    {
      value.Caption.Value = Caption;
      value.Description.Value = Description;
      value.ReadOnly.Value = ReadOnly;
    }

    /// <summary>
    /// A table part UI has no named child items or collections, so every name, known or not, yields
    /// null here and in GetChildCollection.
    /// </summary>
    protected override Item GetChildItem(string name)
    {
      switch (name)
      {
        default:
          return null;
      }
    }

    protected override Ragtime.Metadata.Collection GetChildCollection(string name)
    {
      switch (name)
      {
        default:
          return null;
      }
    }

    #endregion

    #region Types
    /// <summary>
    /// Builder properties are named Property wrappers rather than raw values, so that explicit
    /// settings can be tracked and copied or refined one by one.
    /// </summary>
    public class Builder: ItemBuilder, IItemBuilder<Builder, TablePartUi>
    {
			/// <summary>
			/// Set only by TablePartUi.Clone; Builder.Clone leaves it null.
			/// </summary>
			public TablePartUi BasedOn;
			public Property<string> Caption {get; private set;} = new Property<string>("Caption");
			public Property<string> Description {get; private set;} = new Property<string>("Description");
			public Property<bool> ReadOnly {get; private set;} = new Property<bool>("ReadOnly");

      public Builder(ItemBuilder owner): base(owner) { }
      public Builder(ItemBuilder owner, Action<Builder> init): this(owner)
      {
				init(this);
      }

			protected override string GetTitle() => "TablePartUi";

			/// <summary>
			/// Caches the built item: the first Build creates it, and every later call returns that
			/// same instance, ignoring the new owner, collection and index.
			/// </summary>
			TablePartUi ΞResult = null;
			public TablePartUi Build(Item owner, Ragtime.Metadata.Collection collection, int index)
			{
				if (ΞResult == null)
				{
          // Runs before construction so that Setup takes effect on the values before they are
          // copied; Validate then sees the populated result.
          Setup();
					ΞResult = new TablePartUi(owner, collection, GetKey(), index);
          // Carries the builder's source position onto the item.
          ΞResult._Position = _Position;
					Populate(ΞResult);
					Validate(ΞResult);
				}

				return ΞResult;
			}

			public void Populate(TablePartUi result)
			{
			  result.Caption = Caption.Value;
			  // Each Set call stores the property's metadata next to its value; without these
			  // calls the Serializer's Explicit checks would have nothing to read.
			  result.ΞInfo.Set(Caption);
			  result.Description = Description.Value;
			  result.ΞInfo.Set(Description);
			  result.ReadOnly = ReadOnly.Value;
			  result.ΞInfo.Set(ReadOnly);
			}

      bool ΞSetUp;
			public void Setup()
			{
				// The flag makes Setup idempotent; it currently has no other effect, and Validate
				// follows the same pattern.
				if (ΞSetUp) return;
				ΞSetUp = true;
			}

      bool ΞValidated;
			public void Validate(TablePartUi value)
			{
				if (ΞValidated) return;
				ΞValidated = true;
			}

      public Builder Clone(ItemBuilder owner = null)
      {
        // With no owner given, the new builder is owned by this builder. BasedOn is not copied.
        var b = new Builder(owner ?? this);
        CopyTo(b);
        return b;
      }

      public void CopyTo(Builder to)
      {
        Caption.CopyTo(to.Caption);
        Description.CopyTo(to.Description);
        ReadOnly.CopyTo(to.ReadOnly);
      }

      /// <summary>
      /// Applies the other builder's properties to this one's, one property at a time, in the same
      /// order as CopyTo.
      /// </summary>
      public void Refine(Builder by)
      {
        Caption.Refine(by.Caption);
        Description.Refine(by.Description);
        ReadOnly.Refine(by.ReadOnly);
      }
    }

    /// <summary>Коллекция [TablePartUi]</summary>
    public class Collection: Collection<TablePartUi>
    {
			public class Builder : CollectionBuilder<TablePartUi.Builder, TablePartUi>
			{
				public Builder(ItemBuilder owner, string name) : base(owner, name) {}

				public override void Setup()
				{
					base.Setup();
				}

				public override void Validate(Collection<TablePartUi> value)
				{
					base.Validate(value);
				}

				public TablePartUi.Collection Build(Item owner)
				{
					return new TablePartUi.Collection(owner, this);
				}
			}

      private Collection(Item owner, Builder builder): base(owner, builder)
      {
      }

      public void CopyTo(Builder value)
      {
        // Every cloned element is owned by whatever owns the target collection builder, not by the
        // collection builder itself.
        var b = value.GetOwner();
        foreach (var e in this) value.Add(e.Clone(owner: b));
      }
    }

		public class Parser : Parser<Builder>
		{
			/// <summary>
			/// Without a target, the Parser creates a fresh Builder with no owner.
			/// </summary>
			public Parser() : this(null, null)
			{
			}

			public Parser(Builder target, ItemBuilder owner) : base(target ?? new Builder(owner))
			{
			}

      public override bool ParseElement(XElement value, XElement e)
      {
      	// Child element names must share the namespace of the enclosing element. Returning false
      	// leaves an unknown element for the caller to handle.
      	XNamespace n = value.Name.Namespace;

      	if (e.Name == n + "Caption") 
        {
          _Target.Caption.Value = e.Value;

          return true;
        }
      	else if (e.Name == n + "Description") 
        {
          _Target.Description.Value = e.Value;

          return true;
        }
      	else if (e.Name == n + "ReadOnly") 
        {
          _Target.ReadOnly.Value = ParseBool(e.Value);

          return true;
        }
      	else return false;
      }

      public override bool ParseAttribute(string name, string value)
      {
        string fieldName = null;
      	// A dotted name is split at its first dot, so "ReadOnly.X" becomes name "ReadOnly" and
      	// fieldName "X". A null name gives i = -1 and then throws below.
      	var i = name?.IndexOf('.') ?? -1;
      	if (!(i < 0))
        {
          fieldName = name.Substring(i + 1);
          name = name.Substring(0, i);
        }
        else fieldName = null;

        if (name == null) throw new ArgumentException(nameof(name));

      	if (name == "Caption")
        {
          // None of these properties has sub-fields, so a dotted form of a known name throws,
          // while an unknown name returns false.
          if (fieldName != null) throw new ArgumentException("Bad name: {0}", name);
          _Target.Caption.Value = value;

          return true;
        }
      	else if (name == "Description")
        {
          if (fieldName != null) throw new ArgumentException("Bad name: {0}", name);
          _Target.Description.Value = value;

          return true;
        }
      	else if (name == "ReadOnly")
        {
          if (fieldName != null) throw new ArgumentException("Bad name: {0}", name);
          _Target.ReadOnly.Value = ParseBool(value);

          return true;
        }
      	else return false;
      }
    }

		public class Serializer : ISerializer<TablePartUi>
		{
			public void Serialize(string name, TablePartUi value, XmlWriter w)
			{
				w.WriteStartElement(name);
				SerializeAttributes(value, w);
				SerializeElements(value, w);
				w.WriteEndElement();
			}

			protected void SerializeAttributes(TablePartUi value, XmlWriter w)
			{
				// Only properties recorded as explicit are written, so defaults never reach the
				// XML. The bool is written as "true" or "false" by XmlConvert.
				if (value[_ => _.Caption].Explicit) w.WriteAttributeString("Caption", value.Caption);

				if (value[_ => _.Description].Explicit) w.WriteAttributeString("Description", value.Description);

				if (value[_ => _.ReadOnly].Explicit) w.WriteAttributeString("ReadOnly", XmlConvert.ToString(value.ReadOnly));
			}

			/// <summary>
			/// Every value is written as an attribute, so there are no child elements to emit.
			/// </summary>
			protected void SerializeElements(TablePartUi value, XmlWriter w)
			{
			}
		}


		public class Designer : Design.DesignerBase
    {
    	public Designer() : this(null)
    	{
    	}

    	public Designer(string caption)
    	{
    	  // Stores the caption in the inherited _Caption field, not in the Caption property
    	  // declared below.
    	  _Caption = caption;
    	}

		  [Browsable(true)]
		  [Description("Заголовок")]
		  public string Caption { get; set; }

		  [Browsable(true)]
		  [Description("Подробное описание. Используется, например, в качестве hint-а")]
		  public string Description { get; set; }

		  [Browsable(true)]
		  [Description("Табличная часть доступна тольк для чтения ?")]
		  public bool ReadOnly { get; set; }

      /// <summary>Загружает значение из элемента xml.</summary>
      /// <param name="value">Тэг xml</param>
      /// <param name="e">Разбираемый элемент xml</param>
      public override bool LoadElement(IXmlElement value, IXmlElement e)
      {
      	// Unlike Parser.ParseElement, this compares plain names without any namespace.
      	if (e.Name == "Caption") 
        {
          this.Caption = e.Value;

          return true;
        }
      	else if (e.Name == "Description") 
        {
          this.Description = e.Value;

          return true;
        }
      	else if (e.Name == "ReadOnly") 
        {
          this.ReadOnly = Parser<TablePartUi.Builder>.ParseBool(e.Value);

          return true;
        }
      	else return false;
      }

      /// <summary>Загружает значение из атрибута.</summary>
      /// <param name="name">Имя разбираемого атрибута</param>
      /// <param name="value">Значение атрибута</param>
      public override bool LoadAttribute(string name, string value)
      {
        string fieldName = null;
      	// Same dotted-name handling as Parser.ParseAttribute: a null name throws, a dotted known
      	// name throws, and an unknown name returns false.
      	var i = name?.IndexOf('.') ?? -1;
      	if (!(i < 0))
        {
          fieldName = name.Substring(i + 1);
          name = name.Substring(0, i);
        }
        else fieldName = null;

        if (name == null) throw new ArgumentException(nameof(name));

      	if (name == "Caption")
        {
          if (fieldName != null) throw new ArgumentException("Bad name: {0}", name);
          this.Caption = value;

          return true;
        }
      	else if (name == "Description")
        {
          if (fieldName != null) throw new ArgumentException("Bad name: {0}", name);
          this.Description = value;

          return true;
        }
      	else if (name == "ReadOnly")
        {
          if (fieldName != null) throw new ArgumentException("Bad name: {0}", name);
          this.ReadOnly = Parser<TablePartUi.Builder>.ParseBool(value);

          return true;
        }
      	else return false;
      }

      private static Guid ΞIconId = Guid.Parse("bb010c23-61c4-47db-a03f-2cd5c66fbf5a");
      /// <summary>
      /// The icon pairs a fixed Guid with a lazily decoded embedded image.
      /// </summary>
      protected override Design.Icon GetIcon() => new Design.Icon(ΞIconId, 
        () => Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAABAAAAAQCAYAAAAf8/9hAAAAcElEQVR4XqWTwQqAIBBER9nP81J9Z3Xx27xuEIXiBkO77zIgOPM8mFprigACAKUUeKi1QvBw7Cf+sG7LnRlBZG7tdLN+bm3l48JYSJ8n4BADAjUga9yALFGDPC2ZZGSzZJIVBJFR34O8n8JLUlVEuADU2zFBPCpgEQAAAABJRU5ErkJggg=="));
		}
    #endregion
  }
}
