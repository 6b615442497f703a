/*
 * Holds one table's storage settings as a read-only metadata item: its storage name, whether it is
 * stored, the default nullability, the intrinsic flag and two naming flags. The XML Parser fills
 * the values into a nested Builder. Builder.Build applies defaults, creates the item, copies each
 * value across and records per-property info in ΞInfo. Serializer reads that info back through the
 * indexer so it writes only the explicit values. Clone turns an item back into a builder, and
 * Designer keeps an editable copy of the same six settings that loads from the same XML names.
 */
using System;
using System.Linq.Expressions;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml;
using System.Xml.Linq;

using System.Runtime.Serialization;

using Microsoft.Language.Xml;

using Ragtime.Metadata;
using Ragtime.Metadata.Design;


namespace Ragtime.Metadata
{
  [DataContract]
  public class TableStorage : Item, ITableStorage, IHasName
  {
    /// <summary>
    /// Per-property info, filled by Builder.Populate through Set and read through the indexer;
    /// Serializer uses its Explicit flag to decide what to write.
    /// </summary>
    protected PropertyInfo ΞInfo = new PropertyInfo();

    /// <summary>
    /// Protected, so items are made by Builder.Build, which passes GetKey() as the key.
    /// </summary>
    protected TableStorage(Item owner, Ragtime.Metadata.Collection collection, string key, int index)
      : base(owner, collection, key, index)
    {
    }

    /// <summary>
    /// The protected setter can still be used by the nested Builder, whose Populate is the only
    /// code here that assigns it.
    /// </summary>
    [DataMember]
    public string Name { get => ΞName; protected set => ΞName = value; }
    private string ΞName;
    
    
    [DataMember]
    public bool Stored { get => ΞStored; protected set => ΞStored = value; }
    private bool ΞStored;
    
    
    [DataMember]
    public bool? DefaultCanBeNull { get => ΞDefaultCanBeNull; protected set => ΞDefaultCanBeNull = value; }
    private bool? ΞDefaultCanBeNull;
    
    
    [DataMember]
    public bool Intrinsic { get => ΞIntrinsic; protected set => ΞIntrinsic = value; }
    private bool ΞIntrinsic;
    
    
    [DataMember]
    public bool UseName { get => ΞUseName; protected set => ΞUseName = value; }
    private bool ΞUseName;
    
    
    [DataMember]
    public bool UseFullName { get => ΞUseFullName; protected set => ΞUseFullName = value; }
    private bool ΞUseFullName;
    

    /// <summary>
    /// Takes a property selector such as `_ =&gt; _.Stored` and returns the info that Populate
    /// recorded for that property.
    /// </summary>
    public IPropertyInfo this[Expression<Func<TableStorage, object>> propertySelector] => ΞInfo.Get(propertySelector);
    


    /// <summary>
    /// The new builder keeps BasedOn pointing at this item. CopyTo assigns every current value to
    /// it, including values that came from defaults.
    /// </summary>
    public Builder Clone(ItemBuilder owner = null)
    {
      var b = new Builder(owner);
      b.BasedOn = this;
      CopyTo(b);
      return b;
    }

    /// <summary>
    /// init runs after the copy, so anything it sets overrides the values copied from this item.
    /// </summary>
    public Builder Clone(ItemBuilder owner, Action<Builder> init)
    {
      var b = Clone(owner);
      init(b);
      return b;
    }

    public void CopyTo(Builder value)
    {
      value.Name.Value = Name;
      value.Stored.Value = Stored;
      value.DefaultCanBeNull.Value = DefaultCanBeNull;
      value.Intrinsic.Value = Intrinsic;
      value.UseName.Value = UseName;
      value.UseFullName.Value = UseFullName;
    }

    /// <summary>
    /// Every name, null included, yields null, so this item has no child items.
    /// </summary>
    protected override Item GetChildItem(string name)
    {
      switch (name)
      {
        case null:
          break;

        default:
          return null;
      }
      return null;
    }

    /// <summary>
    /// As with GetChildItem, every name yields null, so this item has no child collections.
    /// </summary>
    protected override Collection GetChildCollection(string name)
    {
      switch (name)
      {
        case null:
          break;
        
        default:
          return null;
      }
      return null;
    }

    

    /// <summary>
    /// Collects the property values from parsing, cloning or refining, then produces a single
    /// TableStorage through Build.
    /// </summary>
    public class Builder : ItemBuilder, IItemBuilder<Builder, TableStorage>
    {
      public TableStorage BasedOn;
      /// <summary>
      /// Caches the built item. Later Build calls return it unchanged and ignore their owner,
      /// collection and index arguments.
      /// </summary>
      private TableStorage ΞResult;


      /// <summary>
      /// Makes Setup run once, so repeated calls do not install the defaults again.
      /// </summary>
      private bool ΞSetUp;
      
      public Property<string> Name { get; private set; } = new Property<string>("Name");
      public Property<bool> Stored { get; private set; } = new Property<bool>("Stored");
      public Property<bool?> DefaultCanBeNull { get; private set; } = new Property<bool?>("DefaultCanBeNull");
      public Property<bool> Intrinsic { get; private set; } = new Property<bool>("Intrinsic");
      public Property<bool> UseName { get; private set; } = new Property<bool>("UseName");
      public Property<bool> UseFullName { get; private set; } = new Property<bool>("UseFullName");

      public Builder(ItemBuilder owner)
        : base(owner)
      {
      }

      public Builder(ItemBuilder owner, Action<Builder> init)
        : this(owner)
      {
        init(this);
      }

      /// <summary>
      /// Example: a builder whose Name value is Orders has the title TableStorage(Orders).
      /// </summary>
      protected override string GetTitle() => $"TableStorage({Name.Value})";

      /// <summary>
      /// The key is the Name value, which after Setup can come from the owner's default rather than
      /// an explicit value.
      /// </summary>
      public override string GetKey() => Name.Value;

      /// <summary>
      /// Setup must run before the constructor because GetKey reads Name, whose default is
      /// installed by Setup. Populate and Validate then run on the new instance.
      /// </summary>
      public TableStorage Build(Item owner, Ragtime.Metadata.Collection collection, int index)
      {
        if (ΞResult == null)
        {
          Setup();
          ΞResult = new TableStorage(owner, collection, GetKey(), index);
          // Carries the builder's source position over to the built item.
          ΞResult._Position = _Position;
          Populate(ΞResult);
          Validate(ΞResult);
        }
        return ΞResult;
      }

      /// <summary>
      /// Each value is assigned and then its Property is passed to ΞInfo.Set, so the item keeps
      /// both the value and that property's state for Serializer.
      /// </summary>
      public void Populate(TableStorage result)
      {
        result.Name = Name.Value;
        result.ΞInfo.Set(Name);
        result.Stored = Stored.Value;
        result.ΞInfo.Set(Stored);
        result.DefaultCanBeNull = DefaultCanBeNull.Value;
        result.ΞInfo.Set(DefaultCanBeNull);
        result.Intrinsic = Intrinsic.Value;
        result.ΞInfo.Set(Intrinsic);
        result.UseName = UseName.Value;
        result.ΞInfo.Set(UseName);
        result.UseFullName = UseFullName.Value;
        result.ΞInfo.Set(UseFullName);
      }

      private void DoSetup()
      {
        // The default is a delegate that reads the owning ITableLikeBuilder's Name when needed.
        // For example, a storage with no Name under a table-like builder named Orders takes the
        // name Orders. A matching owner must be reachable at that point.
        Name.GetDefaultValue = p => GetOwner<ITableLikeBuilder>().Name.Value;
      }

      /// <summary>
      /// Sets Stored and UseName to default true; the other four properties get no default here.
      /// The flag is raised before the work is done.
      /// </summary>
      public void Setup()
      {
        if (ΞSetUp) return;
        ΞSetUp = true;
        Stored.DefaultValue = true;
        UseName.DefaultValue = true;
        DoSetup();
      }

      /// <summary>
      /// Only records that validation ran; it makes no checks on the value.
      /// </summary>
      public void Validate(TableStorage value)
      {
        if (ΞValidated) return;
        ΞValidated = true;
      }
      private     bool ΞValidated;


      /// <summary>
      /// With no owner given, this builder itself becomes the clone's owner. BasedOn is not carried
      /// over.
      /// </summary>
      public Builder Clone(ItemBuilder owner = null)
      { var result = new Builder(owner ?? this);
        CopyTo(result);
        return result;
      }

      /// <summary>
      /// Copies each property through Property.CopyTo, in declaration order, into the matching
      /// property of `to`.
      /// </summary>
      public void CopyTo(Builder to)
      {
        Name.CopyTo(to.Name);
        Stored.CopyTo(to.Stored);
        DefaultCanBeNull.CopyTo(to.DefaultCanBeNull);
        Intrinsic.CopyTo(to.Intrinsic);
        UseName.CopyTo(to.UseName);
        UseFullName.CopyTo(to.UseFullName);
      }

      /// <summary>
      /// Refines each property with its counterpart in `by`, one property at a time.
      /// </summary>
      public void Refine(Builder by)
      {
        Name.Refine(by.Name);
        Stored.Refine(by.Stored);
        DefaultCanBeNull.Refine(by.DefaultCanBeNull);
        Intrinsic.Refine(by.Intrinsic);
        UseName.Refine(by.UseName);
        UseFullName.Refine(by.UseFullName);
      }
    }
    
    /// <summary>
    /// The private constructor means instances come only from the nested Builder.Build.
    /// </summary>
    public class Collection : Collection<TableStorage>
    {
      private Collection(Item owner, Builder builder)
        : base(owner, builder)
      {
      }

      /// <summary>
      /// Each element is cloned under the owner of the target collection builder before it is
      /// added, so the clones belong to that builder's tree.
      /// </summary>
      public void CopyTo(Builder value)
      {
        var owner = value.GetOwner();
        foreach (var e in this)
          value.Add(e.Clone(owner));        
      }

      public class Builder : CollectionBuilder<TableStorage.Builder, TableStorage>
      {
        
        public Builder(ItemBuilder owner, string name)
          : base(owner, name)
        {
        }

        /// <summary>
        /// Only delegates to the base setup; this collection adds no defaults of its own.
        /// </summary>
        public override void Setup()
        {
          base.Setup();
        }

        /// <summary>
        /// Adds no checks beyond those of the base class.
        /// </summary>
        public override void Validate(Collection<TableStorage> value)
        {
          base.Validate(value);
        }

        public Collection Build(Item owner) => new Collection(owner, this);
      }
    }


    
    public class Parser : Parser<Builder>
    {
      public Parser() : this(null, null)
      {
      }

      /// <summary>
      /// With no target, a new Builder is made under `owner`. The parameterless constructor
      /// therefore parses into a builder without an owner.
      /// </summary>
      public Parser(Builder target, ItemBuilder owner) : base(target ?? new Builder(owner))
      {
      }
      
      /// <summary>
      /// Child names are matched in the namespace of the parent element `value`, so a child in
      /// another namespace is not recognised and false is returned. Boolean text goes through
      /// ParseBool.
      /// </summary>
      public override bool ParseElement(XElement value, XElement e)
      {
        var ns = value.Name.Namespace;
        if (e.Name == ns + "Name")
        {
          _Target.Name.Value = e.Value;
          return true;
        }
        
        if (e.Name == ns + "Stored")
        {
          _Target.Stored.Value = ParseBool(e.Value);
          return true;
        }
        
        if (e.Name == ns + "DefaultCanBeNull")
        {
          _Target.DefaultCanBeNull.Value = ParseBool(e.Value);
          return true;
        }
        
        if (e.Name == ns + "Intrinsic")
        {
          _Target.Intrinsic.Value = ParseBool(e.Value);
          return true;
        }
        
        if (e.Name == ns + "UseName")
        {
          _Target.UseName.Value = ParseBool(e.Value);
          return true;
        }
        
        if (e.Name == ns + "UseFullName")
        {
          _Target.UseFullName.Value = ParseBool(e.Value);
          return true;
        }
        
        return false;
      }

      /// <summary>
      /// The name is split at its first dot. For example, Stored.X becomes Stored with subName X,
      /// which throws, while Foo.Bar falls to the default case and returns false. A null name
      /// leaves index at -1 and throws.
      /// </summary>
      public override bool ParseAttribute(string name, string value)
      {
        string subName = null;
        int index = name?.IndexOf('.') ?? -1;
        if (index >= 0)
        {
          subName = name.Substring(index + 1);
          name = name.Substring(0, index);
        }
        else
          subName = null;
        if (name == null) 
          throw new ArgumentException(nameof(name));

        switch(name)
        {
          case "Name":
          {
            if (subName != null)
              throw new ArgumentException("Bad name: {0}", name);
            _Target.Name.Value = value;
            return true;
          }
          
          case "Stored":
          {
            if (subName != null)
              throw new ArgumentException("Bad name: {0}", name);
            _Target.Stored.Value = ParseBool(value);
            return true;
          }
          
          case "DefaultCanBeNull":
          {
            if (subName != null)
              throw new ArgumentException("Bad name: {0}", name);
            _Target.DefaultCanBeNull.Value = ParseBool(value);
            return true;
          }
          
          case "Intrinsic":
          {
            if (subName != null)
              throw new ArgumentException("Bad name: {0}", name);
            _Target.Intrinsic.Value = ParseBool(value);
            return true;
          }
          
          case "UseName":
          {
            if (subName != null)
              throw new ArgumentException("Bad name: {0}", name);
            _Target.UseName.Value = ParseBool(value);
            return true;
          }
          
          case "UseFullName":
          {
            if (subName != null)
              throw new ArgumentException("Bad name: {0}", name);
            _Target.UseFullName.Value = ParseBool(value);
            return true;
          }
          
          default:
            return false;
        }
      }
    }
    


    /// <summary>
    /// Writes an item as one element whose attributes carry only the explicitly set properties.
    /// </summary>
    public class Serializer : ISerializer<TableStorage>
    {
      public void Serialize(string name, TableStorage value, XmlWriter w)
      {
        // The caller chooses the element name. Attributes must be written before any content, so
        // they come first.
        w.WriteStartElement(name);
        SerializeAttributes(value, w);
        SerializeElements(value, w);
        w.WriteEndElement();
      }
      
      protected void SerializeAttributes(TableStorage value, XmlWriter w)
      {
        // Defaulted values are left out, so reading the output back leaves them to the builder's
        // defaults again. Booleans are written by XmlConvert as true or false.
        if (value[_ => _.Name].Explicit)
          w.WriteAttributeString("Name", value.Name);
        if (value[_ => _.Stored].Explicit)
          w.WriteAttributeString("Stored", XmlConvert.ToString(value.Stored));
        // An explicit DefaultCanBeNull is written only when it holds a value, since null has no
        // attribute form.
        if (value[_ => _.DefaultCanBeNull].Explicit && value.DefaultCanBeNull.HasValue)
          w.WriteAttributeString("DefaultCanBeNull", XmlConvert.ToString(value.DefaultCanBeNull.Value));
        if (value[_ => _.Intrinsic].Explicit)
          w.WriteAttributeString("Intrinsic", XmlConvert.ToString(value.Intrinsic));
        if (value[_ => _.UseName].Explicit)
          w.WriteAttributeString("UseName", XmlConvert.ToString(value.UseName));
        if (value[_ => _.UseFullName].Explicit)
          w.WriteAttributeString("UseFullName", XmlConvert.ToString(value.UseFullName));
      }
      
      /// <summary>
      /// Writes nothing, since this item has no child elements.
      /// </summary>
      protected void SerializeElements(TableStorage value, XmlWriter w)
      {
      }
    }
    

    /// <summary>
    /// Holds the same six settings as plain, freely settable properties for editing. Stored and
    /// UseName start as true, matching Builder.Setup.
    /// </summary>
    public class Designer : Design.DesignerBase
    {
      public Designer() : this(null)
      {
      }

      public Designer(string caption)
      {
        _Caption = caption;
      }

      /// <summary>
      /// A fixed identifier for the icon. The image data is passed to Icon as a delegate rather
      /// than decoded here.
      /// </summary>
      private static Guid ΞIconId = Guid.Parse("bfdef0aa-c98a-4e68-8ec9-955eece3908b");
      protected override Icon GetIcon() => new Icon(ΞIconId, () => Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAABAAAAAQCAYAAAAf8/9hAAAACXBIWXMAAA7EAAAOxAGVKw4bAAAA+UlEQVR4Xq2TrY7CQBSFD4QCGQEGtxZFEJts8AgMSQ1gK3gC6CrEPgRtnwCB5UdUInCIFbsKHmCzbgWLGELbBG7aTNKQTptSvuSKyZ37czJnciA451c8SEEcVFVFWmzbRh7ZCDXIKmG5WCGO/qAn7ohz0IBzPj0cPVj7Mza/Dlq1oOfnn4fOSxGjBkOdxWzgXFxd254waZZhvlURZv3jQNv+Y9etiKnREk6u9BXDuWgJxZICAh9fZz9CEtL5gJAW0pAYCcnIJDzTB8nES6goOelLUE74XrqBMW9XdWvPfSOFEUYiDMbYOyIQ33kIYEzxepf/pjCpeAYJN9YEVnAPCVotAAAAAElFTkSuQmCC"));
      
      [Browsable(true), Description("Если Stored == false, то объект не присутствует в БД"), DefaultValue("true")]
      public bool Stored { get; set; } = true;

      [Browsable(true), Description("Использовать для именования таблицы имя объекта метаданных"), DefaultValue("true")]
      public bool UseName { get; set; } = true;
      
      [Browsable(true), Description("Базовое имя объекта в БД")]
      public string Name { get; set; }
      
      [Browsable(true), Description("Nullabiliby по умолчанию для полей")]
      public bool? DefaultCanBeNull { get; set; }
      
      [Browsable(true), Description("Intrinsic - таблицы не надо создавать - предполагается, что они уже существуют в БД")]
      public bool Intrinsic { get; set; }
      
      [Browsable(true), Description("Использовать для именования таблицы полное имя объекта метаданных")]
      public bool UseFullName { get; set; }


      /// <summary>
      /// Element names are compared as plain strings with no namespace check, unlike
      /// Parser.ParseElement, which matches within the parent's namespace.
      /// </summary>
      public override bool LoadElement(IXmlElement value, IXmlElement e)
      {
        switch (e.Name)
        {
          case "Name":
          {
            Name = e.Value;
            return true;
          }
          
          case "Stored":
          {
            Stored = Parser<Builder>.ParseBool(e.Value);
            return true;
          }
          
          case "DefaultCanBeNull":
          {
            DefaultCanBeNull = Parser<Builder>.ParseBool(e.Value);
            return true;
          }
          
          case "Intrinsic":
          {
            Intrinsic = Parser<Builder>.ParseBool(e.Value);
            return true;
          }
          
          case "UseName":
          {
            UseName = Parser<Builder>.ParseBool(e.Value);
            return true;
          }
          
          case "UseFullName":
          {
            UseFullName = Parser<Builder>.ParseBool(e.Value);
            return true;
          }
          
          default:
            return false;
        }
      }

      /// <summary>
      /// Applies the same dotted-name splitting and errors as Parser.ParseAttribute, but stores the
      /// values on this designer instead of a builder.
      /// </summary>
      public override bool LoadAttribute(string name, string value)
      {
        string subName = null;
        int index = name?.IndexOf('.') ?? -1;
        if (index >= 0)
        {
          subName = name.Substring(index + 1);
          name = name.Substring(0, index);
        }
        else
          subName = null;
        if (name == null) 
          throw new ArgumentException(nameof(name));

        switch(name)
        {
          case "Name":
          {
            if (subName != null)
              throw new ArgumentException("Bad name: {0}", name);
            Name = value;
            return true;
          }
          
          case "Stored":
          {
            if (subName != null)
              throw new ArgumentException("Bad name: {0}", name);
            Stored = Parser<Builder>.ParseBool(value);
            return true;
          }
          
          case "DefaultCanBeNull":
          {
            if (subName != null)
              throw new ArgumentException("Bad name: {0}", name);
            DefaultCanBeNull = Parser<Builder>.ParseBool(value);
            return true;
          }
          
          case "Intrinsic":
          {
            if (subName != null)
              throw new ArgumentException("Bad name: {0}", name);
            Intrinsic = Parser<Builder>.ParseBool(value);
            return true;
          }
          
          case "UseName":
          {
            if (subName != null)
              throw new ArgumentException("Bad name: {0}", name);
            UseName = Parser<Builder>.ParseBool(value);
            return true;
          }
          
          case "UseFullName":
          {
            if (subName != null)
              throw new ArgumentException("Bad name: {0}", name);
            UseFullName = Parser<Builder>.ParseBool(value);
            return true;
          }
          
          default:
            return false;
        }
      }
    }
  }
}
