/*
 * Models one member of an enumeration in the metadata model: an EnumMember item with a name, an
 * integer value, documentation, a caption, a description and a NotEmpty flag. A mutable Builder
 * collects these values, installs default providers in Setup, and then builds, populates and
 * validates the item once. Collection and its Builder group members, look them up by integer value
 * and reject duplicate values. Parser reads XML into a Builder, Designer reads XML into plain
 * properties for a design surface, and Serializer writes back only the properties marked explicit.
 * Clone and CopyTo turn a built item back into a builder.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Runtime.Serialization;
using System.Xml;
using System.Xml.Linq;
using Ragtime;
using Microsoft.Language.Xml;

namespace Ragtime.Metadata
{
  [DataContract]
  public class EnumMember:
    Item,
    IHasName
  {
    /// <summary>
    /// Backing fields for the data-contract properties below; their setters are protected and are
    /// filled by Builder.Populate.
    /// </summary>
    private string ΞName;
    private int ΞValue;
    private string ΞCaption;
    private string ΞDescription;
    private bool ΞNotEmpty;

    /// <summary>
    /// Holds per-property info recorded by Populate from the builder's Property objects; the
    /// indexer reads it and Serializer checks its Explicit flag.
    /// </summary>
    protected PropertyInfo ΞInfo = new PropertyInfo();
    /// <summary>
    /// Protected, so instances come from Builder.Build, which passes the builder's Name as the key.
    /// </summary>
    protected EnumMember(Item owner, Metadata.Collection collection, string key, int index):
      base(owner, collection, key, index)
    {
    }

    [DataMember]
    public string Name
    {
      get { return ΞName; }
      protected set { ΞName = value; }
    }

    [DataMember]
    public int Value
    {
      get { return ΞValue; }
      protected set { ΞValue = value; }
    }

    [DataMember]
    public Documentation Doc { get; protected set; }

    [DataMember]
    public string Caption
    {
      get { return ΞCaption; }
      protected set { ΞCaption = value; }
    }

    [DataMember]
    public string Description
    {
      get { return ΞDescription; }
      protected set { ΞDescription = value; }
    }

    [DataMember]
    public bool NotEmpty
    {
      get { return ΞNotEmpty; }
      protected set { ΞNotEmpty = value; }
    }

    /// <summary>
    /// Takes a selector lambda such as m[_ =&gt; _.Caption] and returns the info that Populate
    /// recorded for that property.
    /// </summary>
    public IPropertyInfo this[Expression<Func<EnumMember, object>> propertySelector]
    {
      get => ΞInfo.Get(propertySelector);
    }

    /// <summary>
    /// Marks the new builder as based on this item, then copies every value into it; owner may be
    /// null.
    /// </summary>
    public Builder Clone(ItemBuilder owner = null)
    {
      var b = new Builder(owner);
      b.BasedOn = this;
      CopyTo(b);
      return b;
    }

    /// <summary>
    /// init runs after the copy, so values it sets override the copied ones.
    /// </summary>
    public Builder Clone(ItemBuilder owner, Action<Builder> init)
    {
      var b = Clone(owner);
      init(b);
      return b;
    }

    /// <summary>
    /// Writes each value into the matching builder Property; Doc is copied through Documentation's
    /// own CopyTo, so Doc must already have been built.
    /// </summary>
    public void CopyTo(Builder value)
    {
      value.Name.Value = Name;
      value.Value.Value = Value;
      Doc.CopyTo(value.Doc);
      value.Caption.Value = Caption;
      value.Description.Value = Description;
      value.NotEmpty.Value = NotEmpty;
    }

    /// <summary>
    /// Doc is the only child item; any other name yields null, and GetChildCollection below reports
    /// no child collections at all.
    /// </summary>
    protected override Item GetChildItem(string name)
    {
      switch (name)
      {
        case "Doc":
          return Doc;
        default:
          return null;
      }
    }

    protected override Metadata.Collection GetChildCollection(string name)
    {
      return null;
    }

    public class Builder:
      ItemBuilder,
      IItemBuilder<EnumMember.Builder, EnumMember>
    {
      /// <summary>
      /// Set by EnumMember.Clone to the item this builder was copied from.
      /// </summary>
      public EnumMember BasedOn;
      /// <summary>
      /// Caches the built item, so Build returns the same instance on every later call whatever
      /// arguments it gets.
      /// </summary>
      private EnumMember ΞResult;

      /// <summary>
      /// These flags make Setup and Validate run at most once per builder.
      /// </summary>
      private bool ΞSetUp = false;
      private bool ΞValidated = false;

      public Property<string> Name { get; private set; } = new Property<string>("Name");
      public Property<int> Value { get; private set; } = new Property<int>("Value");
      public Property<string> Caption { get; private set; } = new Property<string>("Caption");
      public Property<string> Description { get; private set; } = new Property<string>("Description");
      public Property<bool> NotEmpty { get; private set; } = new Property<bool>("NotEmpty");

      /// <summary>
      /// Doc is created here with this builder as owner, so it already exists when an init callback
      /// runs.
      /// </summary>
      public Builder(ItemBuilder owner): base(owner)
      {
        Doc = new Documentation.Builder(this);
      }

      public Builder(ItemBuilder owner, Action<Builder> init): this(owner)
      {
        init(this);
      }

      public Documentation.Builder Doc { get; private set; }

      /// <summary>
      /// Both title and key come from Name.Value; the key becomes the built item's key.
      /// </summary>
      protected override string GetTitle() => "EnumMember(" + Name.Value + ")";
      public override string GetKey() => Name.Value;

      /// <summary>
      /// Order matters: Setup installs default providers before Populate reads the values, and
      /// Validate runs last because it checks the populated Name. Example: Name "Red", Value 1,
      /// Build(owner, coll, 0) gives an item keyed "Red" at index 0.
      /// </summary>
      public EnumMember Build(Item owner, Metadata.Collection collection, int index)
      {
        if (ΞResult != null) return ΞResult;

        Setup();
        ΞResult = new EnumMember(owner, collection, GetKey(), index);
        ΞResult._Position = _Position;
        Populate(ΞResult);
        Validate(ΞResult);

        return ΞResult;
      }

      /// <summary>
      /// For each property the value is copied and its Property object is recorded in ΞInfo, which
      /// is what later lets Serializer tell explicit values from defaults.
      /// </summary>
      public void Populate(EnumMember result)
      {
        result.Name = Name.Value;
          result.ΞInfo.Set(this.Name);
          result.Value = Value.Value;
          result.ΞInfo.Set(this.Value);
            // Documentation is built as a child owned by the result, with no collection and
            // int.MinValue as its index.
            result.Doc = Doc.Build(result, null, int.MinValue);
          result.Caption = Caption.Value;
          result.ΞInfo.Set(this.Caption);
          result.Description = Description.Value;
          result.ΞInfo.Set(this.Description);
          result.NotEmpty = NotEmpty.Value;
          result.ΞInfo.Set(this.NotEmpty);
      }

      /// <summary>
      /// The flag is set before the nested calls, and Doc's setup runs before this builder's own
      /// defaults are installed.
      /// </summary>
      public void Setup()
      {
        if (ΞSetUp) return;
        ΞSetUp = true;
        Doc.Setup();
        DoSetup();
      }

      /// <summary>
      /// The flag is set before DoValidate, so any later call returns immediately.
      /// </summary>
      public void Validate(EnumMember value)
      {
        if (ΞValidated) return;

        ΞValidated = true;
        DoValidate(value);
      }

      /// <summary>
      /// Unlike EnumMember.Clone, a null owner falls back to this builder itself; BasedOn and the
      /// cached result are not copied.
      /// </summary>
      public Builder Clone(ItemBuilder owner = null)
      {
        var b = new Builder(owner ?? this);
        CopyTo(b);
        return b;
      }

      /// <summary>
      /// Copies Property state one by one, Doc included, in the same order Refine uses.
      /// </summary>
      public void CopyTo(Builder to)
      {
        Name.CopyTo(to.Name);
        Value.CopyTo(to.Value);
        Doc.CopyTo(to.Doc);
        Caption.CopyTo(to.Caption);
        Description.CopyTo(to.Description);
        NotEmpty.CopyTo(to.NotEmpty);
      }

      /// <summary>
      /// Hands each of by's properties to the matching Property's Refine, Doc through
      /// Documentation's Refine.
      /// </summary>
      public void Refine(Builder by)
      {
        Name.Refine(by.Name);
        Value.Refine(by.Value);
        Doc.Refine(by.Doc);
        Caption.Refine(by.Caption);
        Description.Refine(by.Description);
        NotEmpty.Refine(by.NotEmpty);
      }

      /// <summary>
      /// Default providers: Summary falls back to Caption, Remarks to Description, Caption to
      /// Utils.OneOf over Doc.Summary and Name, and Description to an empty string.
      /// </summary>
      private void DoSetup()
      {
        Doc.Summary.GetDefaultValue = p => Caption.Value;
        Doc.Remarks.GetDefaultValue = p => Description.Value;
        Caption.GetDefaultValue = p => Utils.OneOf(Doc.Summary.Value, Name.Value);
        Description.GetDefaultValue = p => "";
      }

      /// <summary>
      /// Name is the only property that must be assigned.
      /// </summary>
      private void DoValidate(EnumMember value)
      {
        MustBeAssigned(value.Name, Name);
      }
    }

    public class Collection:
      Collection<EnumMember>
    {
      /// <summary>
      /// Built lazily on the first Get; ToDictionary throws if two members share a value, and the
      /// dictionary indexer throws KeyNotFoundException for an absent value.
      /// </summary>
      private Dictionary<int, EnumMember> _ByValue;

      public EnumMember Get(int value)
      {
        if (_ByValue == null) _ByValue = this.ToDictionary(b => b.Value);
        return _ByValue[value];
      }

      private Collection(Item owner, Builder builder): base(owner, builder)
      {
      }

      /// <summary>
      /// Each member is cloned with the target builder's owner and added in collection order.
      /// </summary>
      public void CopyTo(Builder value)
      {
        var o = value.GetOwner();
        foreach(var e in this) value.Add(e.Clone(o));
      }

      public class Builder:
        CollectionBuilder<EnumMember.Builder, EnumMember>
      {
        public override bool IsUnique => true;

        public Builder(ItemBuilder owner, string name): base(owner, name)
        {
        }

        /// <summary>
        /// Members are taken from this builder by the private Collection constructor.
        /// </summary>
        public virtual Collection Build(Item owner)
        {
          return new Collection(owner, this);
        }

        public override void Setup()
        {
          base.Setup();
        }

        /// <summary>
        /// Base validation runs first, then the duplicate-value check.
        /// </summary>
        public override void Validate(Metadata.Collection<EnumMember> value)
        {
          base.Validate(value);

          DoValidate(value);
        }

        private void DoValidate(Metadata.Collection<EnumMember> value)
        {
          // Example: values 1, 2, 2, 3, 3 give dupValues [2, 3]; the message reports only the
          // first, 2, and it indexes dupValues[0], which exists only when the condition is true.
          var dupValues = value.GroupBy(b => b.Value).Where(b => b.Count() > 1).Select(b => b.Key).ToArray();
          ErrorIf(dupValues.Length != 0, () => $"Неуникальное значение {dupValues[0]}");
        }
      }
    }

    /// <summary>
    /// Design-surface counterpart of EnumMember: plain settable properties plus a Doc child
    /// designer.
    /// </summary>
    public class Designer:
      Design.DesignerBase
    {
      /// <summary>
      /// Example: Value 3 and Name "Green" give the caption "3 = Green".
      /// </summary>
      protected override string GetCaption() => $"{Value} = {Name}";

      public Designer(): this(null)
      {
      }

      /// <summary>
      /// Added to _Children by the constructor, so the design tree shows Doc beneath the member.
      /// </summary>
      private Documentation.Designer ΞDoc = new Documentation.Designer("Doc");

      public Designer(string caption)
      {
        _Caption = caption;
        _Children.Add(ΞDoc);
      }

      /// <summary>
      /// The icon bytes come through a lambda, so the Base64 conversion runs only when Icon invokes
      /// it.
      /// </summary>
      static Guid ΞIconId = Guid.Parse("2ed9738b-acd1-4d91-bda6-677b2c864fea");
      protected override Design.Icon GetIcon() => new Design.Icon(ΞIconId, () => Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAABAAAAAQCAYAAAAf8/9hAAAACXBIWXMAAA7EAAAOxAGVKw4bAAAAz0lEQVR4XqWTMcrCMBTH35NQSAf1AG7BI7iLJ3DQ5QMHodfwCC7dBDdBkG/1ADmCk1sHJ1cnM9ZX4UEb8oI0Pwgd/s2P139SrOsaUsBQ0EidcxMKLC0jCCpacwUydne5mf31HgyLxdSU25mNCb6bX8d1MBwX/0AC4wvEl1t0pEoq0d8goags0fA+/UHjRwTIN+fwBEBwGBGJU3AHsbL46Z8CEJWCH3keVp1gqDO+B3Lbj3IJzCjPUGstfwKXEwMRwWcAiaj2+H1QfEx9Sf6dP4rhROX94shtAAAAAElFTkSuQmCC"));

      /// <summary>
      /// Browsable(true) exposes these properties to a property grid.
      /// </summary>
      [System.ComponentModel.Browsable(true)]
      [System.ComponentModel.Description("Имя")]
      public string Name { get; set; }

      [System.ComponentModel.Browsable(true)]
      [System.ComponentModel.Description("Необязательное явно заданное значение")]
      public int Value { get; set; }

      [System.ComponentModel.Browsable(true)]
      [System.ComponentModel.Description("Заголовок")]
      public string Caption { get; set; }

      [System.ComponentModel.Browsable(true)]
      [System.ComponentModel.Description("Подробное описание. Используется, например, в качестве hint-а")]
      public string Description { get; set; }

      [System.ComponentModel.Browsable(true)]
      [System.ComponentModel.Description("Флаг: это значение - не пустое")]
      public bool NotEmpty { get; set; }

      /// <summary>
      /// Matches a child element by its name; Doc is handed to the child designer, and false leaves
      /// unknown elements to the caller.
      /// </summary>
      public override bool LoadElement(IXmlElement value, IXmlElement e)
      {
        if (e.Name == "Name")
        {
          Name = e.Value;
            return true;
        }

        if (e.Name == "Value")
        {
          Value = Metadata.Parser<EnumMember.Builder>.ParseInt(e.Value);
            return true;
        }

        if (e.Name == "Doc")
        {
          ΞDoc.Load(e);
            return true;
        }

        if (e.Name == "Caption")
        {
          Caption = e.Value;
            return true;
        }

        if (e.Name == "Description")
        {
          Description = e.Value;
            return true;
        }

        if (e.Name == "NotEmpty")
        {
          NotEmpty = Metadata.Parser<EnumMember.Builder>.ParseBool(e.Value);
            return true;
        }

        return false;
      }

      /// <summary>
      /// A dotted name such as "Doc.Summary" splits into "Doc" and "Summary"; only Doc accepts a
      /// sub-name and every other property throws on one.
      /// </summary>
      public override bool LoadAttribute(string name, string value)
      {
        string attrName = null;
        int i = (name??"").IndexOf('.');
        if (i >= 0)
        {
          attrName = name.Substring(i + 1);
          name = name.Substring(0, i);
        }
        else attrName = null;
        
        // After the split, name is null only if the caller passed null, since the IndexOf works on
        // an empty string instead.
        if (name == null) throw new ArgumentException("name");

        if (name == "Name")
        {
          if (attrName != null) throw new ArgumentException("Bad name: {0}", name);
        
          Name = value;
        
          return true;
        }

        if (name == "Value")
        {
          if (attrName != null) throw new ArgumentException("Bad name: {0}", name);
        
          Value = Metadata.Parser<EnumMember.Builder>.ParseInt(value);
        
          return true;
        }

        if (name == "Doc")
        {
          // attrName may be null here when the attribute is plain "Doc".
          ΞDoc.LoadAttribute(attrName, value);
          
          return true;
        }

        if (name == "Caption")
        {
          if (attrName != null) throw new ArgumentException("Bad name: {0}", name);
        
          Caption = value;
        
          return true;
        }

        if (name == "Description")
        {
          if (attrName != null) throw new ArgumentException("Bad name: {0}", name);
        
          Description = value;
        
          return true;
        }

        if (name == "NotEmpty")
        {
          if (attrName != null) throw new ArgumentException("Bad name: {0}", name);
        
          NotEmpty = Metadata.Parser<EnumMember.Builder>.ParseBool(value);
        
          return true;
        }

      
        return false;
      }
    }


    /// <summary>
    /// Same dispatch as Designer, but values go into the target Builder's Property objects and XML
    /// arrives as XElement.
    /// </summary>
    public class Parser:
      Metadata.Parser<EnumMember.Builder>
    {
      public Parser() : this(null, null)
      {
      }
 
      /// <summary>
      /// With no target, a new builder owned by owner is created and parsed into.
      /// </summary>
      public Parser(EnumMember.Builder target, ItemBuilder owner):
        base(target ?? new EnumMember.Builder(owner))
      {
      }


      public override bool ParseElement(XElement value, XElement e)
      {
        // Child names are compared in the parent element's namespace, so a child must share it to
        // be recognised.
        XNamespace ns = value.Name.Namespace;
        if (e.Name == ns + "Name")
        {
          _Target.Name.Value = e.Value;
          return true;
        }

        if (e.Name == ns + "Value")
        {
          _Target.Value.Value = ParseInt(e.Value);
          return true;
        }

        if (e.Name == ns + "Doc")
        {
          // Nested parser fills the target's Doc builder, with the target as owner.
          new Documentation.Parser(_Target.Doc, _Target).Parse(e);
            return true;
        }

        if (e.Name == ns + "Caption")
        {
          _Target.Caption.Value = e.Value;
          return true;
        }

        if (e.Name == ns + "Description")
        {
          _Target.Description.Value = e.Value;
          return true;
        }

        if (e.Name == ns + "NotEmpty")
        {
          _Target.NotEmpty.Value = ParseBool(e.Value);
          return true;
        }

        return false;
      }
      /// <summary>
      /// Splits dotted names as Designer.LoadAttribute does; only Doc takes a sub-name.
      /// </summary>
      public override bool ParseAttribute(string name, string value)
      {
        string attrName = null;
        int i = (name??"").IndexOf('.');
        if (i >= 0)
        {
          attrName = name.Substring(i + 1);
          name = name.Substring(0, i);
        }
        else attrName = null;
        
        if (name == null) throw new ArgumentException("name");

        if (name == "Name")
        {
          if (attrName != null) throw new ArgumentException("Bad name: {0}", name);
        
          _Target.Name.Value = value;
        
          return true;
        }

        if (name == "Value")
        {
          if (attrName != null) throw new ArgumentException("Bad name: {0}", name);
        
          _Target.Value.Value = ParseInt(value);
        
          return true;
        }

        if (name == "Doc")
        {
          new Documentation.Parser(_Target.Doc, _Target).ParseAttribute(attrName, value);
          
          return true;
        }

        if (name == "Caption")
        {
          if (attrName != null) throw new ArgumentException("Bad name: {0}", name);
        
          _Target.Caption.Value = value;
        
          return true;
        }

        if (name == "Description")
        {
          if (attrName != null) throw new ArgumentException("Bad name: {0}", name);
        
          _Target.Description.Value = value;
        
          return true;
        }

        if (name == "NotEmpty")
        {
          if (attrName != null) throw new ArgumentException("Bad name: {0}", name);
        
          _Target.NotEmpty.Value = ParseBool(value);
        
          return true;
        }

      
        return false;
      }
    }

    /// <summary>
    /// Writes one element: attributes for the scalar properties, then Doc as a child element.
    /// </summary>
    public class Serializer:
      ISerializer<EnumMember>
    {
       public void Serialize(string name, EnumMember value, XmlWriter w)
       {
         w.WriteStartElement(name);
         SerializeAttributes(value, w);
         SerializeElements(value, w);
         w.WriteEndElement();
       }

       protected void SerializeAttributes(EnumMember value, XmlWriter w)
       {

         // Only properties whose recorded info reports Explicit are written; the rest are left out
         // of the output.
         if (value[_ => _.Name].Explicit) w.WriteAttributeString("Name", value.Name);
         // XmlConvert gives culture-invariant text, for example -5 becomes "-5" and true becomes
         // "true".
         if (value[_ => _.Value].Explicit) w.WriteAttributeString("Value", XmlConvert.ToString(value.Value));
         if (value[_ => _.Caption].Explicit) w.WriteAttributeString("Caption", value.Caption);
         if (value[_ => _.Description].Explicit) w.WriteAttributeString("Description", value.Description);
         if (value[_ => _.NotEmpty].Explicit) w.WriteAttributeString("NotEmpty", XmlConvert.ToString(value.NotEmpty));
      }

       protected void SerializeElements(EnumMember value, XmlWriter w)
       {
         // Doc is written as a child element every time, whatever its content.
         new Documentation.Serializer().Serialize("Doc", value.Doc, w);
      }
  }

    /// <summary>
    /// Design-surface container for member Designers, with its own caption and icon.
    /// </summary>
    public class CollectionDesigner:
      Design.CollectionDesignerBase<Designer>
    {
      public CollectionDesigner(): this(null)
      {
      }

      public CollectionDesigner(string caption)
      {
        _Caption = caption;
      }

      static Guid ΞIconId = Guid.Parse("7c8c72ff-45d8-4689-997c-5332e07f98f2");
      protected override Design.Icon GetIcon() => new Design.Icon(ΞIconId, () => Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAABAAAAAQCAYAAAAf8/9hAAAACXBIWXMAAA7EAAAOxAGVKw4bAAAAz0lEQVR4XqWTMcrCMBTH35NQSAf1AG7BI7iLJ3DQ5QMHodfwCC7dBDdBkG/1ADmCk1sHJ1cnM9ZX4UEb8oI0Pwgd/s2P139SrOsaUsBQ0EidcxMKLC0jCCpacwUydne5mf31HgyLxdSU25mNCb6bX8d1MBwX/0AC4wvEl1t0pEoq0d8goags0fA+/UHjRwTIN+fwBEBwGBGJU3AHsbL46Z8CEJWCH3keVp1gqDO+B3Lbj3IJzCjPUGstfwKXEwMRwWcAiaj2+H1QfEx9Sf6dP4rhROX94shtAAAAAElFTkSuQmCC"));
    }
  }
}
