/*
 * Defines a metadata item holding an ordered list of field names that belongs to a table-like
 * owner, together with the builder that produces it. The builder keeps the list as one raw comma-
 * or semicolon-separated string. While building, it splits that string, checks each name against
 * the owner's field builders and appends each field's supplementary fields. Build runs Setup,
 * constructs the item, then Populate and Validate in that order, because validation reads the
 * expanded names that Populate stores. Parser and Designer read the raw string from a Fields
 * element or attribute, and Serializer writes it back as an attribute only when it was set
 * explicitly. Clone and CopyTo carry only the Required flag and the raw text back into builders,
 * so every build recomputes the expansion.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Runtime.Serialization;
using System.Xml;
using System.Xml.Linq;
using System.Linq;
using Microsoft.Language.Xml;
using Ragtime.Dev;
using Ragtime.Metadata.Design;

namespace Ragtime.Metadata
{
    [DataContract]
    public class FieldNames: Item
    {
        /// <summary>
        /// Assigned only by the builder's DoPopulate; it can be longer than the Fields text because
        /// it also holds supplementary fields.
        /// </summary>
        private string[] _Names;
        private IReadOnlyList<Field> _Fields;
        public IReadOnlyList<string> GetFieldNames() => _Names;
        /// <summary>
        /// Resolves each expanded name against the owner's Fields through Get, keeping the order of
        /// _Names, and passes _Fields by ref to Utils.Cached with this lookup as the factory.
        /// </summary>
        public IReadOnlyList<Field> GetFields() => Ragtime.Utils.Cached<IReadOnlyList<Field>>(ref _Fields, () =>
        {
            var fields = GetOwner<ITableLike>().Fields;
            return _Names.Select(n => fields.Get(n)).ToArray();
        });
        /// <summary>
        /// Returns -1 when absent; positions index the expanded list, not the raw Fields text.
        /// </summary>
        public int IndexOf(Field field) => Array.IndexOf(_Names, field.Name);
        public int IndexOf(string fieldName) => Array.IndexOf(_Names, fieldName);
        public bool Has(string fieldName) => _Names.Contains(fieldName);
        public bool Has(FieldBase field) => _Names.Contains(field.Name);
        /// <summary>
        /// A null _Names, as on an item that never went through Populate, also counts as empty.
        /// </summary>
        public bool IsEmpty => _Names == null || _Names.Length == 0;

        /// <summary>
        /// Filled in Populate with one entry per builder property; the indexer below reads it, and
        /// Serializer uses it to decide whether Fields was explicit.
        /// </summary>
        protected PropertyInfo ΞInfo = new PropertyInfo();
        protected FieldNames(Item owner, Metadata.Collection collection, string key, int index): base(owner, collection, key, index)
        {
        }
        [DataMember]
        public bool Required
        {
            get => ΞRequired;
            protected set => ΞRequired = value;
        }
        bool ΞRequired;
        [DataMember]
        public string Fields
        {
            get => ΞFields;
            protected set => ΞFields = value;
        }
        string ΞFields;

        /// <summary>
        /// A selector such as _ =&gt; _.Fields returns the recorded info for that property.
        /// </summary>
        public IPropertyInfo this[Expression<Func<FieldNames, object>> propertySelector] => ΞInfo.Get(propertySelector);
        /// <summary>
        /// Only the raw Required and Fields values are copied, not _Names, so building the clone
        /// repeats the expansion against its own owner.
        /// </summary>
        public Builder Clone(ItemBuilder owner = null)
        {
            var b = new Builder(owner);
            b.BasedOn = this;
            CopyTo(b);
            return b;
        }
        /// <summary>
        /// init runs after the copy, so it can overwrite the copied values.
        /// </summary>
        public Builder Clone(ItemBuilder owner, Action<Builder> init)
        {
            var b = Clone(owner);
            init(b);
            return b;
        }

        public void CopyTo(Builder value)
        {
            value.Required.Value = Required;
            value.Fields.Value = Fields;
        }
        protected override Item GetChildItem(string name)
        {
            return null;
        }
        protected override Metadata.Collection GetChildCollection(string name)
        {
            return null;
        }

        public class Builder: ItemBuilder, IItemBuilder<Builder, FieldNames>
        {
            public IEnumerable<Field.Builder> FieldSource;
            public FieldNames BasedOn;
            public string[] GetFieldNames()
            {
                // For " A; B,,C " this yields ["A","B","C"]: both separators split, pieces are
                // trimmed and empty ones dropped, and a null Fields gives an empty array. The
                // string is split again on every call.
                return (Fields.Value ?? "").Split(',', ';').Select(b => b.Trim()).Where(b => b.IsNotNullOrEmpty()).ToArray();
            }
            public bool IsEmpty => GetFieldNames().Length == 0;
            public Property<bool> Required {get;private set;} = new Property<bool>("Required");
            public Property<string> Fields {get;private set;} = new Property<string>("Fields");
            
            public Builder(ItemBuilder owner): base(owner) {}
            public Builder(ItemBuilder owner, Action<Builder> init): this(owner) 
                {init(this);}
            protected override string GetTitle() => "FieldNames"; 

            FieldNames ΞResult;
            /// <summary>
            /// The first result is kept, so later calls return the same instance and ignore the
            /// owner, collection and index passed to them.
            /// </summary>
            public FieldNames Build(Item owner, Metadata.Collection collection, int index)
            {
                if(ΞResult == null)
                {
                    Setup();
                    ΞResult = new FieldNames(owner, collection, GetKey(), index);
                    // Carries the builder's _Position over to the built item.
                    ΞResult._Position = _Position;
                    Populate(ΞResult);
                    Validate(ΞResult); 
                }
                return ΞResult;
            }

            public void Populate(FieldNames result)
            {
                result.Required = Required.Value;
				// Each property is registered in ΞInfo right after its value is assigned, which is
				// what makes the Explicit check in Serializer work.
				result.ΞInfo.Set(Required);
                result.Fields = Fields.Value;
				result.ΞInfo.Set(Fields);
                DoPopulate(result);
            }

            bool ΞSetUp;
            public void Setup()
            {
                // ΞSetUp and ΞValidated make Setup and Validate run at most once per builder.
                if(ΞSetUp) return;
                ΞSetUp = true;
            }

            bool ΞValidated;
            public void Validate(FieldNames value)
            {
                if(ΞValidated) return;
                ΞValidated = true;
                DoValidate(value);
            }

            public Builder Clone(ItemBuilder owner = null)
            {
                // Unlike FieldNames.Clone, a missing owner defaults to this builder, and BasedOn
                // is left unset.
                var b = new Builder(owner ?? this);
                CopyTo(b);
                return b;
            }
            public void CopyTo(Builder to)
            {
                Required.CopyTo(to.Required);
                Fields.CopyTo(to.Fields);
            }
            /// <summary>
            /// Merges the other builder's values property by property; the merge rule belongs to
            /// Property.Refine.
            /// </summary>
            public void Refine(Builder by)
            {
                Required.Refine(by.Required);
                Fields.Refine(by.Fields);
            }
            /// <summary>
            /// Expands the list: each named field, then its supplementary fields not already
            /// present. Given "A,B", where A brings in X and B brings in X and Y, the result is [A,
            /// B, Y]; X is skipped for B because A's turn already added it to seen.
            /// </summary>
            private void DoPopulate(FieldNames value)
            {
                // Seeding the set with every explicitly listed name keeps a supplementary field
                // that is also listed explicitly from being added a second time. Explicit names
                // are still appended as written, so a name repeated in Fields appears twice.
                var seen = GetFieldNames().ToHashSet();
                if(seen.Count == 0)
                {
                    value._Names = new string[0];
                }
                else
                {
                    var list = new List<string>(); 
                    // An assigned FieldSource takes precedence; otherwise the owner must be an
                    // ITableLikeBuilder.
                    var flist = FieldSource ?? GetOwner<ITableLikeBuilder>().Fields; 
                    OperationError.ThrowIf(flist == null, "405B58C5C4CC", "Field source not found");  

                    // DistinctBy keeps the first builder for each name, so duplicate names in the
                    // source cannot make ToDictionary throw.
                    var fields = flist.DistinctBy(b => b.Name.Value).ToDictionary(b => b.Name.Value);
                    foreach(var r in GetFieldNames()) 
                    {
                        // Reports a name with no matching field builder, quoting that name in the
                        // message.
                        ErrorIf(!fields.ContainsKey(r), $"Поле не найдено: {r}");
                        list.Add(r);
                        foreach(var a in fields[r].GetSupplementaryItems())
                        {
                            // Supplementary items are cast to FieldBase.Builder, so an item of any
                            // other type throws InvalidCastException.
                            var n = ((FieldBase.Builder)a).Name.Value;
                            if(seen.Add(n))
                                list.Add(n);
                        }
                    }
                    value._Names = list.ToArray();
                }
            }
            private void DoValidate(FieldNames value)
            {
                // Only Required items must resolve to at least one name; an optional list may be
                // empty.
                ErrorIf(value.Required && value._Names.Length == 0, "Имена полей не указаны");
            }
        }
        
        /// <summary>
        /// CopyTo clones each item into the target builder, using that builder's owner as the owner
        /// of every clone.
        /// </summary>
        public class Collection: Metadata.Collection<FieldNames> 
        {
            /// <summary>
            /// The constructor is private, so instances come only from Builder.Build.
            /// </summary>
            private Collection(Item owner, Builder builder): base(owner, builder) {}    
            public void CopyTo(Builder value)
            {
                var owner = value.GetOwner();
                foreach (var item in this)
                    value.Add(item.Clone(owner));
            }
            public new class Builder: CollectionBuilder<FieldNames.Builder, FieldNames>
            {    
                public Builder(ItemBuilder owner, string name): base(owner, name) {}        
                public override void Setup() { base.Setup();}
                public override void Validate(Metadata.Collection<FieldNames> value){ base.Validate(value); }
                public Collection Build(Item owner)
                {
                    return new Collection(owner, this);
                }
            }

        }

        public class Parser: Metadata.Parser<Builder>
        {
            public Parser(): this (null, null) {}
            public Parser(Builder target, ItemBuilder owner): base(target ?? new Builder(owner)) 
            { }
            public override bool ParseElement(XElement value, XElement e)
            {
                // The child element must be in the same XML namespace as its parent to match.
                var ns = value.Name.Namespace;
                if ( e.Name == ns + "Fields") {
                    // The element text is stored raw; splitting and trimming happen later in
                    // GetFieldNames.
                    _Target.Fields.Value = e.Value;
                    return true;
                } else  return false;
            }
            /// <summary>
            /// A name such as "Fields.x" is split at the first dot into "Fields" and a suffix "x",
            /// and any suffix is rejected. A null name is read as Fields, so an unnamed value sets
            /// the field list.
            /// </summary>
            public override bool ParseAttribute(string name, string value)
            {
                string suffix = null;
                var i = name?.IndexOf('.') ?? -1;
                if(i >= 0) 
                {
                    suffix = name.Substring(i+1);
                    name = name.Substring(0, i);
                }
                else suffix = null;

                if (name == null)  name = "Fields";
                if (name == "Fields") {
                    if (suffix != null) throw new ArgumentException("Bad name: {0}", name);
                    _Target.Fields.Value = value;
                    return true;
                }
                else return false;
            }
        }
        
        public class Serializer: ISerializer<FieldNames>
        {
            public void Serialize(string name, FieldNames value, XmlWriter w)
            {
                w.WriteStartElement(name);
                SerializeAttributes(value, w);
                SerializeElements(value, w);
                w.WriteEndElement();
            }
            protected void SerializeAttributes(FieldNames value, XmlWriter w)
            {
                // Only Fields is written, and only when marked Explicit; Required is never
                // serialized, and SerializeElements writes nothing.
                if (value[_ => _.Fields].Explicit) w.WriteAttributeString("Fields", value.Fields);
            }
            protected void SerializeElements(FieldNames value, XmlWriter w)
            {
            }
        }

        public class Designer: Metadata.Design.DesignerBase
        {
            private static Guid ΞIconId = Guid.Parse("437e48c2-20e9-48e3-8433-1f3116fd88ed");
            public Designer(): this(null) {}
            public Designer(string caption) 
            { 
                _Caption = caption;
            }
            /// <summary>
            /// The factory decodes the embedded Base64 image data when the Icon calls it.
            /// </summary>
            protected override Icon GetIcon() => new Icon(ΞIconId, () => System.Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAABAAAAAQCAYAAAAf8/9hAAAAAXNSR0IArs4c6QAAAARnQU1BAACxjwv8YQUAAAAJcEhZcwAADsMAAA7DAcdvqGQAAAAYdEVYdFNvZnR3YXJlAHBhaW50Lm5ldCA0LjAuM4zml1AAAAB3SURBVDhPtZDBDYAgDEWdjVFkFJxHllKv6qVXzCepqUgVUQ8voTTvHdoQUXhDDBhjqjgElnl9xP8B3/v4n8J7vNWAJoOiADMOU7CtrQtIWUZ4fxlIZczFgZzMAm5zG3CuO8lAykANQEJEyjnUQCnfB2rYA/VQ2ADJTyZzW6/GYQAAAABJRU5ErkJggg=="));
            /// <summary>
            /// Holds the same raw separated text as the builder's Fields; the designer itself does
            /// no splitting or checking.
            /// </summary>
            [Browsable(true), Description("Список имен полей (через запятую)")]
            public string Fields { get; set; }
            
            public override bool LoadElement(IXmlElement value, IXmlElement e)
            {
                // Unlike Parser.ParseElement, the name is compared without a namespace.
                if ( e.Name == "Fields") {
                    Fields = e.Value;
                    return true;
                } else  return false;
            }
            /// <summary>
            /// Follows the same name and suffix rules as Parser.ParseAttribute.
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

                if (name == null)  name = "Fields";
                if (name == "Fields") {
                    if (suffix != null) throw new ArgumentException("Bad name: {0}", name);
                    Fields = value;
                    return true;
                }
                else return false;
            }
        }
    }
}
