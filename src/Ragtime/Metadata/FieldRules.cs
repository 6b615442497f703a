/*
 * Describes how one field's values are handled: what to do with null, empty or overlong values,
 * whether to trim, how finely dates are kept, and whether a reference may point only at folders.
 * Values are gathered in a Builder, whose Property<T> wrappers carry a value together with its
 * state, and Build runs Setup, creation, Populate and Validate once, then caches the result.
 * Populate copies each value onto the item and records its Property in ΞInfo; the Serializer later
 * reads that record and writes only explicit values, as attributes. Parser fills a Builder from
 * XML elements or attributes, while Designer loads the same names into plain editable properties.
 * Collection holds built items and can clone them all back into builders.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Runtime.Serialization;
using System.Xml;
using System.Xml.Linq;
using Microsoft.Language.Xml;
using Ragtime.Metadata.Design;

namespace Ragtime.Metadata
{
    /// <summary>
    /// Metadata item with per-field handling rules for null, empty and overlong values, trimming,
    /// date granularity and folder-only references.
    /// </summary>
    [DataContract]
    public class FieldRules: Item
    {
        /// <summary>
        /// Records which properties were set explicitly; Serializer writes only those.
        /// </summary>
        protected PropertyInfo ΞInfo = new PropertyInfo();
        /// <summary>
        /// Protected, so items come from Builder.Build, which passes the builder's key from GetKey
        /// along with the caller's owner, collection and index.
        /// </summary>
        protected FieldRules(Item owner, Metadata.Collection collection, string key, int index): base(owner, collection, key, index)
        {
        }
        /// <summary>
        /// Every rule property has a protected setter. Outside code can only read a built
        /// FieldRules; the nested Builder can assign it because nested types see protected members.
        /// </summary>
        [DataMember]
        public FieldNoValueAction IfNull
        {
            get => ΞIfNull;
            protected set => ΞIfNull = value;
        }
        /// <summary>
        /// Holds the type's default value until Populate assigns the builder's value.
        /// </summary>
        FieldNoValueAction ΞIfNull;
        /// <summary>
        /// Uses the same enum as IfNull, so a null value and an empty value can each get their own
        /// action.
        /// </summary>
        [DataMember]
        public FieldNoValueAction IfEmpty
        {
            get => ΞIfEmpty;
            protected set => ΞIfEmpty = value;
        }
        FieldNoValueAction ΞIfEmpty;
        /// <summary>
        /// Uses its own enum, FieldTooLongAction, rather than FieldNoValueAction.
        /// </summary>
        [DataMember]
        public FieldTooLongAction IfTooLong
        {
            get => ΞIfTooLong;
            protected set => ΞIfTooLong = value;
        }
        FieldTooLongAction ΞIfTooLong;
        [DataMember]
        public bool Trim
        {
            get => ΞTrim;
            protected set => ΞTrim = value;
        }
        bool ΞTrim;
        [DataMember]
        public DateGranularity Granularity
        {
            get => ΞGranularity;
            protected set => ΞGranularity = value;
        }
        DateGranularity ΞGranularity;
        [DataMember]
        public bool FoldersOnly
        {
            get => ΞFoldersOnly;
            protected set => ΞFoldersOnly = value;
        }
        bool ΞFoldersOnly;

        /// <summary>
        /// Called as value[_ =&gt; _.Trim]: the expression names the property whose recorded info
        /// is wanted, and Serializer reads Explicit from the result.
        /// </summary>
        public IPropertyInfo this[Expression<Func<FieldRules, object>> propertySelector] => ΞInfo.Get(propertySelector);
        /// <summary>
        /// Returns a new builder seeded from all six properties, with BasedOn set to this item.
        /// </summary>
        public Builder Clone(ItemBuilder owner = null)
        {
            // The owner is passed through as given and may be null here, unlike Builder.Clone,
            // which falls back to itself.
            var b = new Builder(owner);
            // Links the new builder back to the item it was cloned from.
            b.BasedOn = this;
            CopyTo(b);
            return b;
        }
        /// <summary>
        /// init runs after CopyTo, so anything it sets replaces the copied values.
        /// </summary>
        public Builder Clone(ItemBuilder owner, Action<Builder> init)
        {
            var b = Clone(owner);
            init(b);
            return b;
        }

        /// <summary>
        /// Copies the plain values only, so every property is assigned on the target builder
        /// whether or not it was explicit here.
        /// </summary>
        public void CopyTo(Builder value)
        {
            value.IfNull.Value = IfNull;
            value.IfEmpty.Value = IfEmpty;
            value.IfTooLong.Value = IfTooLong;
            value.Trim.Value = Trim;
            value.Granularity.Value = Granularity;
            value.FoldersOnly.Value = FoldersOnly;
        }
        /// <summary>
        /// FieldRules has no named child items or collections, so every lookup by name returns
        /// null.
        /// </summary>
        protected override Item GetChildItem(string name)
        {
            return null;
        }
        protected override Metadata.Collection GetChildCollection(string name)
        {
            return null;
        }

        /// <summary>
        /// Mutable counterpart of FieldRules. Its properties can be copied, refined and parsed into
        /// before Build freezes them into an item.
        /// </summary>
        public class Builder: ItemBuilder, IItemBuilder<Builder, FieldRules>
        {
            public FieldRules BasedOn;
            /// <summary>
            /// Each Property is given the same name that Parser and Serializer use for the matching
            /// XML attribute or element.
            /// </summary>
            public Property<FieldNoValueAction> IfNull {get;private set;} = new Property<FieldNoValueAction>("IfNull");
            public Property<FieldNoValueAction> IfEmpty {get;private set;} = new Property<FieldNoValueAction>("IfEmpty");
            public Property<FieldTooLongAction> IfTooLong {get;private set;} = new Property<FieldTooLongAction>("IfTooLong");
            public Property<bool> Trim {get;private set;} = new Property<bool>("Trim");
            public Property<DateGranularity> Granularity {get;private set;} = new Property<DateGranularity>("Granularity");
            public Property<bool> FoldersOnly {get;private set;} = new Property<bool>("FoldersOnly");
            
            public Builder(ItemBuilder owner): base(owner) {}
            /// <summary>
            /// Property initializers run before the constructor body, so init sees all six
            /// properties already created.
            /// </summary>
            public Builder(ItemBuilder owner, Action<Builder> init): this(owner) 
                {init(this);}
            protected override string GetTitle() => "FieldRules"; 

            /// <summary>
            /// Set by the first Build and never cleared. A builder produces at most one FieldRules.
            /// </summary>
            FieldRules ΞResult;
            /// <summary>
            /// Builds once; later calls return the cached instance and ignore their arguments.
            /// </summary>
            public FieldRules Build(Item owner, Metadata.Collection collection, int index)
            {
                if(ΞResult == null)
                {
                    // Setup comes before the item exists, and Validate comes after Populate so it
                    // sees the final values. _Position is carried from the builder onto the
                    // result.
                    Setup();
                    ΞResult = new FieldRules(owner, collection, GetKey(), index);
                    ΞResult._Position = _Position;
                    Populate(ΞResult);
                    Validate(ΞResult); 
                }
                return ΞResult;
            }

            /// <summary>
            /// Each ΞInfo.Set call records the property's state next to its value; the serializer
            /// relies on it to skip defaults.
            /// </summary>
            public void Populate(FieldRules result)
            {
                // Populate has no run-once guard of its own. Build calls it only once, but a
                // direct call assigns every property again.
                result.IfNull = IfNull.Value;
				result.ΞInfo.Set(IfNull);
                result.IfEmpty = IfEmpty.Value;
				result.ΞInfo.Set(IfEmpty);
                result.IfTooLong = IfTooLong.Value;
				result.ΞInfo.Set(IfTooLong);
                result.Trim = Trim.Value;
				result.ΞInfo.Set(Trim);
                result.Granularity = Granularity.Value;
				result.ΞInfo.Set(Granularity);
                result.FoldersOnly = FoldersOnly.Value;
				result.ΞInfo.Set(FoldersOnly);
            }

            /// <summary>
            /// Setup does nothing beyond setting this flag. The flag only makes repeated calls
            /// return early.
            /// </summary>
            bool ΞSetUp;
            public void Setup()
            {
                if(ΞSetUp) return;
                ΞSetUp = true;
            }

            bool ΞValidated;
            /// <summary>
            /// Only marks the builder as validated; this type has no validation rules.
            /// </summary>
            public void Validate(FieldRules value)
            {
                // The flag belongs to the builder, not the item, so calling Validate again with a
                // different FieldRules returns at once.
                if(ΞValidated) return;
                ΞValidated = true;
            }

            public Builder Clone(ItemBuilder owner = null)
            {
                // With no owner given, the clone is owned by this builder.
                var b = new Builder(owner ?? this);
                // Unlike FieldRules.CopyTo, which sets plain values, this copies Property to
                // Property through Property.CopyTo.
                CopyTo(b);
                return b;
            }
            /// <summary>
            /// to must not be null; each of its six properties is written from the matching one
            /// here.
            /// </summary>
            public void CopyTo(Builder to)
            {
                IfNull.CopyTo(to.IfNull);
                IfEmpty.CopyTo(to.IfEmpty);
                IfTooLong.CopyTo(to.IfTooLong);
                Trim.CopyTo(to.Trim);
                Granularity.CopyTo(to.Granularity);
                FoldersOnly.CopyTo(to.FoldersOnly);
            }
            /// <summary>
            /// Applies the given builder's value for each property to this builder's, one property
            /// at a time.
            /// </summary>
            public void Refine(Builder by)
            {
                // Each property is refined on its own, in the same order as CopyTo. A property
                // left alone in by is handled by Property.Refine, not here.
                IfNull.Refine(by.IfNull);
                IfEmpty.Refine(by.IfEmpty);
                IfTooLong.Refine(by.IfTooLong);
                Trim.Refine(by.Trim);
                Granularity.Refine(by.Granularity);
                FoldersOnly.Refine(by.FoldersOnly);
            }
        }
        
        /// <summary>
        /// The constructor is private, so a Collection is created only through
        /// Collection.Builder.Build.
        /// </summary>
        public class Collection: Metadata.Collection<FieldRules> 
        {
            private Collection(Item owner, Builder builder): base(owner, builder) {}    
            /// <summary>
            /// Inside Collection, Builder means Collection.Builder. Each clone is owned by that
            /// builder's owner, not by the collection builder itself, and its BasedOn points at its
            /// source item.
            /// </summary>
            public void CopyTo(Builder value)
            {
                var owner = value.GetOwner();
                foreach (var item in this)
                    value.Add(item.Clone(owner));
            }
            /// <summary>
            /// Declared with new, so this Builder hides the inherited nested name inside
            /// Collection.
            /// </summary>
            public new class Builder: CollectionBuilder<FieldRules.Builder, FieldRules>
            {    
                public Builder(ItemBuilder owner, string name): base(owner, name) {}        
                /// <summary>
                /// Setup and Validate add nothing here and only pass through to CollectionBuilder.
                /// </summary>
                public override void Setup() { base.Setup();}
                public override void Validate(Metadata.Collection<FieldRules> value){ base.Validate(value); }
                /// <summary>
                /// Unlike FieldRules.Builder.Build, this does not cache: each call wraps a new
                /// Collection around the same builder.
                /// </summary>
                public Collection Build(Item owner)
                {
                    return new Collection(owner, this);
                }
            }

        }

        public class Parser: Metadata.Parser<Builder>
        {
            /// <summary>
            /// With no target and no owner, the parser makes its own Builder with a null owner.
            /// </summary>
            public Parser(): this (null, null) {}
            /// <summary>
            /// owner is used only when target is null; a given target keeps whatever owner it
            /// already has.
            /// </summary>
            public Parser(Builder target, ItemBuilder owner): base(target ?? new Builder(owner)) 
            { }
            /// <summary>
            /// Element names must be in the parent element's namespace. Enum and bool text goes
            /// through ParseEnum and ParseBool, whose rules on bad text apply here.
            /// </summary>
            public override bool ParseElement(XElement value, XElement e)
            {
                // Names are compared with the parent's namespace applied, so <Trim> in another
                // namespace does not match and the method returns false.
                var ns = value.Name.Namespace;
                if ( e.Name == ns + "IfNull") {
                    // e.Value is the element's full text content. ParseEnum turns it into the enum
                    // value.
                    _Target.IfNull.Value = ParseEnum<FieldNoValueAction>(e.Value);
                    return true;
                } else if ( e.Name == ns + "IfEmpty") {
                    _Target.IfEmpty.Value = ParseEnum<FieldNoValueAction>(e.Value);
                    return true;
                } else if ( e.Name == ns + "IfTooLong") {
                    _Target.IfTooLong.Value = ParseEnum<FieldTooLongAction>(e.Value);
                    return true;
                } else if ( e.Name == ns + "Trim") {
                    _Target.Trim.Value = ParseBool(e.Value);
                    return true;
                } else if ( e.Name == ns + "Granularity") {
                    _Target.Granularity.Value = ParseEnum<DateGranularity>(e.Value);
                    return true;
                } else if ( e.Name == ns + "FoldersOnly") {
                    _Target.FoldersOnly.Value = ParseBool(e.Value);
                    return true;
                } else  return false;
            }
            /// <summary>
            /// A null name throws here, unlike FieldNames, which reads a null name as Fields. Any
            /// dotted suffix is rejected, and an unknown name returns false so other handlers can
            /// try it.
            /// </summary>
            public override bool ParseAttribute(string name, string value)
            {
                string suffix = null;
                // For a null name the null-conditional gives -1, so no split happens and the null
                // check below is reached.
                var i = name?.IndexOf('.') ?? -1;
                if(i >= 0) 
                {
                    suffix = name.Substring(i+1);
                    name = name.Substring(0, i);
                }
                else suffix = null;

                if (name == null) throw new ArgumentException("name");
                if (name == "IfNull") {
                    if (suffix != null) throw new ArgumentException("Bad name: {0}", name);
                    _Target.IfNull.Value = ParseEnum<FieldNoValueAction>(value);
                    return true;
                }
                else if (name == "IfEmpty") {
                    if (suffix != null) throw new ArgumentException("Bad name: {0}", name);
                    _Target.IfEmpty.Value = ParseEnum<FieldNoValueAction>(value);
                    return true;
                }
                else if (name == "IfTooLong") {
                    if (suffix != null) throw new ArgumentException("Bad name: {0}", name);
                    _Target.IfTooLong.Value = ParseEnum<FieldTooLongAction>(value);
                    return true;
                }
                else if (name == "Trim") {
                    if (suffix != null) throw new ArgumentException("Bad name: {0}", name);
                    _Target.Trim.Value = ParseBool(value);
                    return true;
                }
                else if (name == "Granularity") {
                    if (suffix != null) throw new ArgumentException("Bad name: {0}", name);
                    _Target.Granularity.Value = ParseEnum<DateGranularity>(value);
                    return true;
                }
                else if (name == "FoldersOnly") {
                    if (suffix != null) throw new ArgumentException("Bad name: {0}", name);
                    _Target.FoldersOnly.Value = ParseBool(value);
                    return true;
                }
                else return false;
            }
        }
        
        public class Serializer: ISerializer<FieldRules>
        {
            /// <summary>
            /// Attributes are written before any child content, because XmlWriter requires
            /// attributes to come straight after WriteStartElement.
            /// </summary>
            public void Serialize(string name, FieldRules value, XmlWriter w)
            {
                w.WriteStartElement(name);
                SerializeAttributes(value, w);
                SerializeElements(value, w);
                w.WriteEndElement();
            }
            protected void SerializeAttributes(FieldRules value, XmlWriter w)
            {
                // Enum names are written with ToString, so the text can be read back through
                // ParseEnum by name.
                if (value[_ => _.IfNull].Explicit) w.WriteAttributeString("IfNull", value.IfNull.ToString());
                if (value[_ => _.IfEmpty].Explicit) w.WriteAttributeString("IfEmpty", value.IfEmpty.ToString());
                if (value[_ => _.IfTooLong].Explicit) w.WriteAttributeString("IfTooLong", value.IfTooLong.ToString());
                // XmlConvert writes "true" or "false", the XML Schema form, not Boolean.ToString's
                // "True".
                if (value[_ => _.Trim].Explicit) w.WriteAttributeString("Trim", XmlConvert.ToString(value.Trim));
                if (value[_ => _.Granularity].Explicit) w.WriteAttributeString("Granularity", value.Granularity.ToString());
                if (value[_ => _.FoldersOnly].Explicit) w.WriteAttributeString("FoldersOnly", XmlConvert.ToString(value.FoldersOnly));
            }
            /// <summary>
            /// All rules are written as attributes, so there are no child elements.
            /// </summary>
            protected void SerializeElements(FieldRules value, XmlWriter w)
            {
            }
        }

        /// <summary>
        /// Edits the same six rules as plain auto-properties. Unlike Builder's Property&lt;T&gt;,
        /// they keep no record of whether a value was set explicitly.
        /// </summary>
        public class Designer: Metadata.Design.DesignerBase
        {
            /// <summary>
            /// The fixed Guid identifies this type's icon. The icon's bytes are embedded below as
            /// Base64.
            /// </summary>
            private static Guid ΞIconId = Guid.Parse("6bcc98e3-691b-47b1-9d18-df15fc09e1ad");
            /// <summary>
            /// The parameterless form leaves _Caption null.
            /// </summary>
            public Designer(): this(null) {}
            public Designer(string caption) 
            { 
                _Caption = caption;
            }
            /// <summary>
            /// The image bytes are handed over as a delegate, so Convert.FromBase64String runs only
            /// when that delegate is called.
            /// </summary>
            protected override Icon GetIcon() => new Icon(ΞIconId, () => System.Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAABAAAAAQCAYAAAAf8/9hAAAACXBIWXMAAA7DAAAOwwHHb6hkAAAAkElEQVR4Xq2TOw6DMBAFczb3PgocxamdNtShhhpqaIFDkDRuHU2zFYVfHEsjPVvasdafGyOllH+BWhM45xSuBe/zU0KZYBzG3DYtkDUBBd773D07ICMpF7BrjA8ykFmrFsgtIAG1BZMgBf0QYd8OEyzLqgvmaTZB/+p1Ab1zhRSHcJcFzK8y/PUp13+m6u/8BZyvw3sn28h7AAAAAElFTkSuQmCC"));
            /// <summary>
            /// The Browsable and Description attributes control how each property shows in a
            /// property grid. The description texts are user-facing strings.
            /// </summary>
            [Browsable(true), Description("Что делать, если поле содержит `null`")]
            public FieldNoValueAction IfNull { get; set; }
            [Browsable(true), Description("Что делать, если поле пустое")]
            public FieldNoValueAction IfEmpty { get; set; }
            [Browsable(true), Description("Что делать, если в поле - слишком длинное значение")]
            public FieldTooLongAction IfTooLong { get; set; }
            [Browsable(true), Description("Автоматически удалять пробелы в начале и в конце строк")]
            public bool Trim { get; set; }
            [Browsable(true), Description("Детальность даты (секунда, минута, час, и т д)")]
            public Ragtime.DateGranularity Granularity { get; set; }
            [Browsable(true), Description("Для RefObject-ов, имеющих иерархию ItemsAndFolders: в этом поле могут лежать только ref-ы папок")]
            public bool FoldersOnly { get; set; }
            
            /// <summary>
            /// Matches by element name with no namespace, and uses Parser's static parse helpers so
            /// the designer reads values the same way the builder parser does.
            /// </summary>
            public override bool LoadElement(IXmlElement value, IXmlElement e)
            {
                if ( e.Name == "IfNull") {
                    IfNull = Parser.ParseEnum<FieldNoValueAction>(e.Value);
                    return true;
                } else if ( e.Name == "IfEmpty") {
                    IfEmpty = Parser.ParseEnum<FieldNoValueAction>(e.Value);
                    return true;
                } else if ( e.Name == "IfTooLong") {
                    IfTooLong = Parser.ParseEnum<FieldTooLongAction>(e.Value);
                    return true;
                } else if ( e.Name == "Trim") {
                    Trim = Parser.ParseBool(e.Value);
                    return true;
                } else if ( e.Name == "Granularity") {
                    Granularity = Parser.ParseEnum<DateGranularity>(e.Value);
                    return true;
                } else if ( e.Name == "FoldersOnly") {
                    FoldersOnly = Parser.ParseBool(e.Value);
                    return true;
                } else  return false;
            }
            /// <summary>
            /// Uses the same dotted-suffix and null-name rules as Parser.ParseAttribute, so the
            /// designer and the parser accept the same attributes.
            /// </summary>
            public override bool LoadAttribute(string name, string value)
            {
                string suffix = null;
                var i = name?.IndexOf('.') ?? -1;
                if(i >= 0) 
                {
                    suffix = name.Substring(i+1);
                    name = name.Substring(0, i);
                }
                else suffix = null;

                if (name == null) throw new ArgumentException("name");
                if (name == "IfNull") {
                    if (suffix != null) throw new ArgumentException("Bad name: {0}", name);
                    IfNull = Parser.ParseEnum<FieldNoValueAction>(value);
                    return true;
                }
                else if (name == "IfEmpty") {
                    if (suffix != null) throw new ArgumentException("Bad name: {0}", name);
                    IfEmpty = Parser.ParseEnum<FieldNoValueAction>(value);
                    return true;
                }
                else if (name == "IfTooLong") {
                    if (suffix != null) throw new ArgumentException("Bad name: {0}", name);
                    IfTooLong = Parser.ParseEnum<FieldTooLongAction>(value);
                    return true;
                }
                else if (name == "Trim") {
                    if (suffix != null) throw new ArgumentException("Bad name: {0}", name);
                    Trim = Parser.ParseBool(value);
                    return true;
                }
                else if (name == "Granularity") {
                    if (suffix != null) throw new ArgumentException("Bad name: {0}", name);
                    Granularity = Parser.ParseEnum<DateGranularity>(value);
                    return true;
                }
                else if (name == "FoldersOnly") {
                    if (suffix != null) throw new ArgumentException("Bad name: {0}", name);
                    FoldersOnly = Parser.ParseBool(value);
                    return true;
                }
                else return false;
            }
        }
    }
}
