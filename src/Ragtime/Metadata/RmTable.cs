/*
 * Describes a metadata table with identity, names, documentation, UI and storage settings, its own
 * fields and nested child tables, along with the types that create, read, write and edit it. A
 * Builder collects values from code, from XML through Parser, or from an existing table through
 * Clone and CopyTo. Build runs Setup once, constructs the RmTable, copies the values in through
 * Populate, validates once and caches the result. Populate also records each scalar property's
 * PropertyInfo, and Serializer uses it to write only explicit values back to XML in the shape
 * Parser reads. Designer and CollectionDesigner load the same XML shape into editable design-time
 * nodes.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Xml;
using Ragtime;
using Ragtime.Metadata;


namespace Ragtime.Metadata

{
    /// <summary>
    /// Members tagged DataMember make up the data-contract state; their setters are protected or
    /// private, so values arrive through the nested Builder's Populate.
    /// </summary>
    [System.Runtime.Serialization.DataContract]
    public class RmTable : Item, ITableLike, IHasType, IHasId, IHasName
    {

        /// <summary>
        /// Assigned only by IHasType.SetType; the EntityType getter throws while it is still null.
        /// </summary>
        private System.Type ΞEntityType;
        private System.Guid ΞId;
        private string ΞNamespace;
        private string ΞClass;
        private string ΞName;
        private string ΞNamePlural;
        private string ΞShortName;
        
		/// <summary>
		/// Recursive qualification through the owner chain: if the owner table's FullName is
		/// "Sales.Orders" and Name is "Lines", the result is "Sales.Orders.Lines". An owner that is
		/// neither ITableLike nor IMetadataObject throws, and so does a null owner, because both
		/// casts then yield null.
		/// </summary>
		public string FullName {
			get {
				var  owner = GetOwner();
				var ownerTable = owner as ITableLike;
				if (ownerTable != null) return ownerTable.FullName + '.' + Name;
				var ownerObject = owner as IMetadataObject;
				if (ownerObject != null) return ownerObject.FullName + '.' + Name;
				throw new System.Exception("Bad owner");
			}
		}
		
		
		/// <summary>
		/// The key and field groups are fixed to the empty values for every RmTable.
		/// </summary>
		FieldNames ITableLike.Key { get { return EmptyKey; } }		
		
		System.Collections.Generic.IReadOnlyList<FieldGroup> ITableLike.FieldGroups { get { return EmptyFieldGroups; } }

		/// <summary>
		/// Filled by Builder.Populate with one entry per scalar property; the indexer reads it and
		/// Serializer checks its Explicit flag before writing an attribute.
		/// </summary>
		protected PropertyInfo ΞInfo = new PropertyInfo();


        /// <summary>
        /// Protected, so instances come from Builder.Build; key is the builder's GetKey(), which is
        /// Name.
        /// </summary>
        protected RmTable( Item owner, Ragtime.Metadata.Collection collection, string key, int index)
            : base(owner, collection, key, index)
        {
        }
        
        
        /// <summary>
        /// An RmTable reports no Extends and no Base, and fulltext lookup, Internal and traits are
        /// all off.
        /// </summary>
        string ITableLike.Extends { get { return null; } }
        
        
        ITableLike ITableLike.Base { get { return null; } }
        
        
        bool ITableLike.UseFulltextLookup { get { return false; } }
        
        
        bool ITableLike.Internal { get { return false; } }
        
        
        bool ITableLike.UseTraits { get { return false; } }
        
        
        /// <summary>
        /// The interface views return the typed properties set by Populate.
        /// </summary>
        ITableStorage ITableLike.Storage { get { return Storage; } }
        
        
        IUi ITableLike.Ui { get { return Ui; } }
        
        
        Documentation ITableLike.Doc { get { return Doc; } }
        
        
        ICollection<ITableLike> ITableLike.Children { get { return Children; } }
        
        
        ICollection<Field> ITableLike.Fields { get { return Fields; } }




        public System.Collections.Generic.IEnumerable<FieldBase> GetFields(bool @base = false, bool children = false, bool aux = false)
        {
            foreach (var f in ((ITableLike)this).Fields)
                yield return f;
            
   			// Children are only reached after all of this table's own fields have been yielded.
   			if (children)
            foreach (var table in ((ITableLike)this).Children)
                foreach (var f in table.GetFields(@base, children, false)) yield return f;
        }







    	
		/// <summary>
		/// Read before SetType has run, this throws through OperationError.ThrowIf with a message
		/// that starts with the item's path; the message is built lazily, only when it is needed.
		/// </summary>
		public System.Type EntityType {
			get {
				OperationError.ThrowIf(ΞEntityType == null, "EA077A37365B", () => GetPath() + ": EntityType не установлен");
				return ΞEntityType;
			}
		}
		

		/// <summary>
		/// Stores value.Type; value itself is not checked for null.
		/// </summary>
		void IHasType.SetType(TypeInfo value) => ΞEntityType = value.Type;

        /// <summary>
        /// When built through Builder.Build, this holds the hash that DoSetup computes during
        /// Setup, because Setup runs before Populate copies Id.Value.
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public System.Guid Id
        {
            get { return ΞId;  }
            protected set => ΞId = value;
        }


        [System.Runtime.Serialization.DataMember]
        public string Namespace
        {
            get { return ΞNamespace;  }
            protected set => ΞNamespace = value;
        }


        [System.Runtime.Serialization.DataMember]
        public string Class
        {
            get { return ΞClass;  }
            protected set => ΞClass = value;
        }


        [System.Runtime.Serialization.DataMember]
        public string Name
        {
            get { return ΞName;  }
            protected set => ΞName = value;
        }


        [System.Runtime.Serialization.DataMember]
        public string NamePlural
        {
            get { return ΞNamePlural;  }
            protected set => ΞNamePlural = value;
        }


        [System.Runtime.Serialization.DataMember]
        public string ShortName
        {
            get { return ΞShortName;  }
            protected set => ΞShortName = value;
        }


        /// <summary>
        /// Doc, Ui and Storage are built in Populate with this table as owner and index
        /// int.MinValue, and GetChildItem returns them by name.
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public Documentation Doc
        { 
            get;
            protected set;
        }


        [System.Runtime.Serialization.DataMember]
        public MetadataUi Ui
        { 
            get;
            protected set;
        }


        [System.Runtime.Serialization.DataMember]
        public TableStorage Storage
        { 
            get;
            protected set;
        }

        /// <summary>
        /// Assigned only in Populate; the collection builder builds each one with this table as
        /// owner.
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public RmField.Collection Fields
        { 
            get;
            private set;
        }

        [System.Runtime.Serialization.DataMember]
        public RmTable.Collection Children
        { 
            get;
            private set;
        }

        /// <summary>
        /// Takes a selector such as t =&gt; t.Name and returns the PropertyInfo that Populate
        /// recorded for that property.
        /// </summary>
        public IPropertyInfo this[Expression<System.Func<RmTable, object>> propertySelector] => ΞInfo.Get(propertySelector);

        /// <summary>
        /// Returns a new builder with BasedOn pointing back to this table and every value copied,
        /// Id included. A null owner is passed through unchanged.
        /// </summary>
        public RmTable.Builder Clone(ItemBuilder owner = null)
        {
            var to = new RmTable.Builder(owner);
            to.BasedOn = this;
            CopyTo(to);
            return to;
        }
        /// <summary>
        /// init runs after the copy, so it can override any copied value before the builder is
        /// used.
        /// </summary>
        public  RmTable.Builder Clone(ItemBuilder owner, System.Action<RmTable.Builder> init)
        {
            var result = Clone(owner);
        	init(result);
        	return result;
        }
        
        /// <summary>
        /// Scalars are assigned into the builder's Property values, and the nested items and
        /// collections copy themselves. Doc, Ui and Storage must already be built, which holds
        /// after Populate.
        /// </summary>
        public void CopyTo(RmTable.Builder value)
        {
			value.Id.Value = Id;
			value.Namespace.Value = Namespace;
			value.Class.Value = Class;
			value.Name.Value = Name;
			value.NamePlural.Value = NamePlural;
			value.ShortName.Value = ShortName;
			Doc.CopyTo(value.Doc);
			Ui.CopyTo(value.Ui);
			Storage.CopyTo(value.Storage);
			Fields.CopyTo(value.Fields);
			Children.CopyTo(value.Children);
		}
        

		/// <summary>
		/// Name-based lookup of single child items, used for path navigation; any other name
		/// returns null instead of throwing.
		/// </summary>
		protected override Item GetChildItem(string name)
		{
			switch (name)
			{
				case "Doc": return Doc;
				case "Ui": return Ui;
				case "Storage": return Storage;
				default: Item result = null; return result;
			}
		}

		/// <summary>
		/// Same lookup for the two child collections; unknown names return null.
		/// </summary>
		protected override Ragtime.Metadata.Collection GetChildCollection(string name)
		{
			switch (name)
			{
				case "Fields": return Fields;
				case "Children": return Children;
				default: return null;
			}
		}





        /// <summary>
        /// The constructor is private, so a Collection is created only by Collection.Builder.Build.
        /// </summary>
        public class Collection : Ragtime.Metadata.Collection<RmTable>
        {
          private Collection(Item owner, Collection.Builder builder)
            : base(owner, builder)
          {
          }

            /// <summary>
            /// Each table is cloned into a builder owned by the target collection's owner and
            /// appended in enumeration order.
            /// </summary>
            public void CopyTo(Collection.Builder value)
            {
                var owner = value.GetOwner();
                foreach (var x in this) value.Add(x.Clone(owner));
            }




            public class Builder : CollectionBuilder<RmTable.Builder, RmTable>
            {
                /// <summary>
                /// Reported to the base CollectionBuilder as true; item keys come from each item
                /// builder's GetKey, which is Name.
                /// </summary>
                public override bool IsUnique { get { return true; } }

                public Builder(ItemBuilder owner, string name) :
                    base(owner, name)
                {
                }

                /// <summary>
                /// Adds nothing to the base behaviour; it exists as an override point.
                /// </summary>
                public override void Setup()
                {
                    base.Setup();
                }

                
                /// <summary>
                /// Only the base validation runs for the collection.
                /// </summary>
                public override void Validate(Collection<RmTable> value)
                {
                    base.Validate(value);
                }



                /// <summary>
                /// Each call constructs a new Collection, which reads its items from this builder
                /// through the base constructor.
                /// </summary>
                public RmTable.Collection Build(Item owner)
                {
                    return new RmTable.Collection(owner, this);
                }
            }
        }

        /// <summary>
        /// Mutable counterpart of RmTable: holds Property wrappers and nested builders until Build
        /// turns them into a table.
        /// </summary>
        public class  Builder : ItemBuilder, IItemBuilder<Builder, RmTable>, ITableLikeBuilder
        {

            /// <summary>
            /// Set by RmTable.Clone to the source table; builders created in other ways leave it
            /// null.
            /// </summary>
            public RmTable BasedOn;

            /// <summary>
            /// Cache of the first Build; later Build calls return this same instance whatever
            /// owner, collection or index they pass.
            /// </summary>
            private RmTable ΞResult;
            
            /// <summary>
            /// These flags make Setup and Validate run at most once per builder.
            /// </summary>
            private bool ΞSetUp;
            private bool ΞValidated;
            
            /// <summary>
            /// Each Property is named after the matching RmTable member; Populate passes the whole
            /// Property to ΞInfo.Set.
            /// </summary>
            public Property<System.Guid> Id { get; private set; } = new Property<System.Guid>("Id");
            
            public Property<string> Namespace { get; private set; } = new Property<string>("Namespace");

            public Property<string> Class { get; private set; } = new Property<string>("Class");

            public Property<string> Name { get; private set; } = new Property<string>("Name");

            public Property<string> NamePlural { get; private set; } = new Property<string>("NamePlural");

            public Property<string> ShortName { get; private set; } = new Property<string>("ShortName");

            /// <summary>
            /// Nested builders are created with this builder as owner, so their owner chain leads
            /// here, the same chain DoSetup walks for ancestors.
            /// </summary>
            public Builder(ItemBuilder owner)
                : base(owner)
            {
                Doc = new Documentation.Builder(this);
                Ui = new MetadataUi.Builder(this);
                Storage = new TableStorage.Builder(this);
                Fields = new  RmField.Collection.Builder(this, "Fields");
                Children = new  RmTable.Collection.Builder(this, "Children");
			}

            /// <summary>
            /// init runs after the nested builders exist, so it can fill Doc, Ui, Storage, Fields
            /// and Children.
            /// </summary>
            public Builder(ItemBuilder owner, System.Action<Builder> init): this(owner) 
            {
                init(this);
            }

        public Documentation.Builder Doc
        { 
            get;
            private set;
        }

        public MetadataUi.Builder Ui
        { 
            get;
            private set;
        }

        public TableStorage.Builder Storage
        { 
            get;
            private set;
        }

        public RmField.Collection.Builder Fields
        { 
            get;
            private set;
        }

        public RmTable.Collection.Builder Children
        { 
            get;
            private set;
        }






            /// <summary>
            /// Shown as, for example, "RmTable(Orders)" when Name is "Orders".
            /// </summary>
            protected override string GetTitle() => $"RmTable({Name.Value})";

            /// <summary>
            /// The item key is the table Name; Build passes it to the RmTable constructor.
            /// </summary>
            public override string GetKey() => Name.Value;


            /// <summary>
            /// The order matters: Setup installs defaults and computes Id before Populate reads the
            /// values, and Validate checks the populated table rather than the builder.
            /// </summary>
            public RmTable Build(Item owner, Ragtime.Metadata.Collection collection, int index)
            {
                if (ΞResult != null) return ΞResult;
                
                Setup();
                
                ΞResult = new RmTable(owner, collection, GetKey(), index);
                // Carries the builder's source position over to the built item.
                ΞResult._Position = _Position;
                
                Populate(ΞResult);
                
                Validate(ΞResult);
                
                return ΞResult;
            }

            /// <summary>
            /// Each scalar is assigned and then its Property is recorded in ΞInfo. The nested items
            /// and collections are built with the new table as their owner, so their owner chain,
            /// and FullName, lead through it.
            /// </summary>
            public void Populate(RmTable result)
            {
                result.Id = Id.Value;
                result.ΞInfo.Set(Id);
                result.Namespace = Namespace.Value;
                result.ΞInfo.Set(Namespace);
                result.Class = Class.Value;
                result.ΞInfo.Set(Class);
                result.Name = Name.Value;
                result.ΞInfo.Set(Name);
                result.NamePlural = NamePlural.Value;
                result.ΞInfo.Set(NamePlural);
                result.ShortName = ShortName.Value;
                result.ΞInfo.Set(ShortName);
                result.Doc = Doc.Build(result, default, int.MinValue);
                result.Ui = Ui.Build(result, default, int.MinValue);
                result.Storage = Storage.Build(result, default, int.MinValue);
                result.Fields = Fields.Build(result);
                result.Children = Children.Build(result);
            }

            /// <summary>
            /// Nested builders are set up first, then the default providers. NamePlural defaults to
            /// Name plus 's' ("Order" gives "Orders"), and the Ui caption defaults to Utils.OneOf
            /// over Doc.Summary and Name. Both lambdas read Name when the default is asked for, but
            /// DoSetup reads Name right away, so a Name changed after Setup does not change Id.
            /// </summary>
            public  void Setup()
            {
                if (ΞSetUp) return;
                ΞSetUp = true;
                Doc.Setup();
                Ui.Setup();
                Storage.Setup();
                Fields.Setup();
                Children.Setup();
                NamePlural.GetDefaultValue = _ => Name.Value + 's';
                Ui.Caption.GetDefaultValue = _ => Utils.OneOf(Doc.Summary.Value, Name.Value);
                DoSetup();
            }


            /// <summary>
            /// Name and NamePlural must both be assigned and must differ. A Name "Sheep" with an
            /// explicit NamePlural "Sheep" fails the last check. Once this has run, later calls
            /// return without checking, even for a different value.
            /// </summary>
            public void Validate(RmTable value)
            {
                if (ΞValidated) return;
                ΞValidated = true;
                MustBeAssigned(value.Name, Name);
                MustBeAssigned(value.NamePlural, NamePlural);
                MustNotBeTheSame(value.Name, value.NamePlural, Name, NamePlural);
            }

            /// <summary>
            /// Unlike RmTable.Clone, a null owner becomes this builder itself, and BasedOn is not
            /// set on the copy.
            /// </summary>
            public RmTable.Builder Clone(ItemBuilder owner = null)
            {
                var result = new RmTable.Builder(owner ?? this);
                CopyTo(result);
                return result;
            }
            
            /// <summary>
            /// Copies Property by Property and builder by builder, in the same member order as
            /// Populate.
            /// </summary>
            public void CopyTo(RmTable.Builder to)
            {
                Id.CopyTo(to.Id);
                Namespace.CopyTo(to.Namespace);
                Class.CopyTo(to.Class);
                Name.CopyTo(to.Name);
                NamePlural.CopyTo(to.NamePlural);
                ShortName.CopyTo(to.ShortName);
                Doc.CopyTo(to.Doc);
                Ui.CopyTo(to.Ui);
                Storage.CopyTo(to.Storage);
                Fields.CopyTo(to.Fields);
                Children.CopyTo(to.Children);
            }
            
            /// <summary>
            /// Applies `by` member by member in the same order as CopyTo; what refining a value
            /// means is left to Property.Refine and the nested builders.
            /// </summary>
            public void Refine(RmTable.Builder by)
            {
                Id.Refine(by.Id);
                Namespace.Refine(by.Namespace);
                Class.Refine(by.Class);
                Name.Refine(by.Name);
                NamePlural.Refine(by.NamePlural);
                ShortName.Refine(by.ShortName);
                Doc.Refine(by.Doc);
                Ui.Refine(by.Ui);
                Storage.Refine(by.Storage);
                Fields.Refine(by.Fields);
                Children.Refine(by.Children);
            }
            
            /// <summary>
            /// Walks up the owner chain and appends the Id of each ancestor that is a table builder
            /// or a metadata object builder, nearest first. It stops at the first ancestor that is
            /// neither, a null owner included. It then appends Name and hashes the key with
            /// Utils.MurmurGuid. A table "Lines" under table Orders under object M hashes
            /// [Orders.Id, M.Id, "Lines"], so equal ancestors and Name always give the same Id,
            /// using whatever ancestor Ids hold at that moment.
            /// </summary>
            private void DoSetup()
            {
            	var key = new BinaryKeyBuilder();
				var owner = this as ItemBuilder;
				while (true) {
					var parent = owner.GetOwner();
					var table = parent as ITableLikeBuilder;
					if (table != null) key.Append(table.Id.Value);
					else {
						var obj = parent as IMetadataObjectBuilder;
						if (obj != null) key.Append(obj.Id.Value);
						else
						  break;
					}
					owner = parent;
				}
	
				key.Append(Name.Value);
			
				Id.Value = Utils.MurmurGuid(key.Build(true, false));
            }

            /// <summary>
            /// Exposes the field builders as Field.Builder values for code that sees only
            /// ITableLikeBuilder.
            /// </summary>
            System.Collections.Generic.IEnumerable<Field.Builder> ITableLikeBuilder.Fields
            {
                get { return Fields.GetValues(); }
            }
        }


        /// <summary>
        /// Maps XML elements and attributes onto an RmTable.Builder, either a given one or a new
        /// one.
        /// </summary>
        public class Parser : Ragtime.Metadata.Parser<RmTable.Builder>
        {

            public Parser()
                : this(default, default)
            {
            }

            /// <summary>
            /// With a null target a fresh builder owned by owner is created; the parameterless
            /// constructor passes null for both.
            /// </summary>
            public Parser(RmTable.Builder target, ItemBuilder owner)
                : base(target ?? new RmTable.Builder(owner))
            {
            }
            
            /// <summary>
            /// Element names are matched in the namespace of the parent element `value`. Scalars
            /// take the element text, and Doc, Ui and Storage are parsed into the builders that
            /// already exist. Each RmField or RmTable element adds a new builder owned by this one,
            /// which makes nesting recursive. An unknown element returns false.
            /// </summary>
            public override bool ParseElement(System.Xml.Linq.XElement value, System.Xml.Linq.XElement e)
            {
                var ns = value.Name.Namespace;
    
                if (e.Name == ns + "Id")
                {
                    _Target.Id.Value = ParseGuid(e.Value);
                    return true;
                }
				if (e.Name == ns + "Namespace")
                {
                    _Target.Namespace.Value = e.Value;
                    return true;
                }
				if (e.Name == ns + "Class")
                {
                    _Target.Class.Value = e.Value;
                    return true;
                }
				if (e.Name == ns + "Name")
                {
                    _Target.Name.Value = e.Value;
                    return true;
                }
				if (e.Name == ns + "NamePlural")
                {
                    _Target.NamePlural.Value = e.Value;
                    return true;
                }
				if (e.Name == ns + "ShortName")
                {
                    _Target.ShortName.Value = e.Value;
                    return true;
                }
                if (e.Name == ns + "Doc")
                {
                    new Documentation.Parser(_Target.Doc, _Target).Parse(e);
                    return true;
                }
                if (e.Name == ns + "Ui")
                {
                    new MetadataUi.Parser(_Target.Ui, _Target).Parse(e);
                    return true;
                }
                if (e.Name == ns + "Storage")
                {
                    new TableStorage.Parser(_Target.Storage, _Target).Parse(e);
                    return true;
                }


                if (e.Name == ns + "RmField")
                {
                    _Target.Fields.Add(new RmField.Parser(null, _Target).Parse(e));
                    return true;
                }


                if (e.Name == ns + "RmTable")
                {
                    _Target.Children.Add(new RmTable.Parser(null, _Target).Parse(e));
                    return true;
                }


                return default;
            }
    
            /// <summary>
            /// A dotted name is split at its first dot: "Ui.Caption" sends ("Caption", value) to
            /// the MetadataUi parser, and "Doc.A.B" passes "A.B". Scalar names may not carry a dot
            /// and throw if they do. A null name throws. Fields and Children cannot be set through
            /// attributes.
            /// </summary>
            public override bool ParseAttribute(string name, string value)
            {
                string subName = null;
                var dotPos = name?.IndexOf('.') ?? -1;
                if (dotPos >= 0)
                {
                    subName = name.Substring(dotPos + 1);
                    name = name.Substring(0, dotPos);
                }
                else subName = null;
                if (name == null) throw new System.ArgumentException(nameof(name));
    
                if (name == "Id")
                {
                    if (subName != null) throw new System.ArgumentException("Bad name: {0}", name);
                    _Target.Id.Value = ParseGuid(value);
                    return true;
                }
                if (name == "Namespace")
                {
                    if (subName != null) throw new System.ArgumentException("Bad name: {0}", name);
                    _Target.Namespace.Value = value;
                    return true;
                }
                if (name == "Class")
                {
                    if (subName != null) throw new System.ArgumentException("Bad name: {0}", name);
                    _Target.Class.Value = value;
                    return true;
                }
                if (name == "Name")
                {
                    if (subName != null) throw new System.ArgumentException("Bad name: {0}", name);
                    _Target.Name.Value = value;
                    return true;
                }
                if (name == "NamePlural")
                {
                    if (subName != null) throw new System.ArgumentException("Bad name: {0}", name);
                    _Target.NamePlural.Value = value;
                    return true;
                }
                if (name == "ShortName")
                {
                    if (subName != null) throw new System.ArgumentException("Bad name: {0}", name);
                    _Target.ShortName.Value = value;
                    return true;
                }
                // Without a dot, subName stays null and is passed to the nested parser as is.
                if (name == "Doc")
                {
                    new Documentation.Parser(_Target.Doc, _Target).ParseAttribute(subName, value);
                    return true;
                }
                if (name == "Ui")
                {
                    new MetadataUi.Parser(_Target.Ui, _Target).ParseAttribute(subName, value);
                    return true;
                }
                if (name == "Storage")
                {
                    new TableStorage.Parser(_Target.Storage, _Target).ParseAttribute(subName, value);
                    return true;
                }
    

                return default;
            }
        }

        /// <summary>
        /// Writes one element holding the scalar attributes followed by the nested elements, using
        /// the names Parser reads back.
        /// </summary>
        public class Serializer : ISerializer<RmTable>
		{
            public void Serialize(string name, RmTable value, System.Xml.XmlWriter w)
    		{
                w.WriteStartElement(name);
				
                SerializeAttributes(value, w);
                SerializeElements(value, w);
						    		            
                w.WriteEndElement();
            }



            /// <summary>
            /// Only values whose recorded PropertyInfo is Explicit are written; Id is formatted
            /// with XmlConvert for the Guid text form.
            /// </summary>
            protected void SerializeAttributes(RmTable value, System.Xml.XmlWriter w)
            {        
                if (value[_ => _.Id].Explicit) w.WriteAttributeString("Id", System.Xml.XmlConvert.ToString(value.Id));
                if (value[_ => _.Namespace].Explicit) w.WriteAttributeString("Namespace", value.Namespace);
                if (value[_ => _.Class].Explicit) w.WriteAttributeString("Class", value.Class);
                if (value[_ => _.Name].Explicit) w.WriteAttributeString("Name", value.Name);
                if (value[_ => _.NamePlural].Explicit) w.WriteAttributeString("NamePlural", value.NamePlural);
                if (value[_ => _.ShortName].Explicit) w.WriteAttributeString("ShortName", value.ShortName);
			}

            /// <summary>
            /// Doc, Ui and Storage are written every time, with no Explicit check, followed by one
            /// RmField element per field and one RmTable element per child, recursing through the
            /// children.
            /// </summary>
            protected void SerializeElements(RmTable value, System.Xml.XmlWriter w)
            {        
				new Documentation.Serializer().Serialize("Doc", value.Doc, w);
				new MetadataUi.Serializer().Serialize("Ui", value.Ui, w);
				new TableStorage.Serializer().Serialize("Storage", value.Storage, w);

                foreach (var e in value.Fields)
                    new RmField.Serializer().Serialize("RmField", e, w);
						

                foreach (var e in value.Children)
                    new RmTable.Serializer().Serialize("RmTable", e, w);
						
			}
		}

	/// <summary>
	/// Design-time node: loads the XML syntax tree into plain settable properties and forwards
	/// nested parts to child designers registered in _Children.
	/// </summary>
	public class Designer: Ragtime.Metadata.Design.DesignerBase
	{


        /// <summary>
        /// Captions match the element names the loaders dispatch on, and the constructor adds these
        /// designers to _Children in this order.
        /// </summary>
        private Documentation.Designer ΞDoc = new Documentation.Designer("Doc");
        private MetadataUi.Designer ΞUi = new MetadataUi.Designer("Ui");
        private TableStorage.Designer ΞStorage = new TableStorage.Designer("Storage");
        private RmField.CollectionDesigner ΞFields = new RmField.CollectionDesigner("Fields");
        private RmTable.CollectionDesigner ΞChildren = new RmTable.CollectionDesigner("Children");
        /// <summary>
        /// Passes a null caption.
        /// </summary>
        public Designer() : this(default) {}
        public Designer(string caption)
        {
            _Caption = caption;
            _Children.Add(ΞDoc);
            _Children.Add(ΞUi);
            _Children.Add(ΞStorage);
            _Children.Add(ΞFields);
            _Children.Add(ΞChildren);
        }


			/// <summary>
			/// Browsable with a description, so these show up in a System.ComponentModel property
			/// grid.
			/// </summary>
			[System.ComponentModel.Browsable(true)]
			[System.ComponentModel.Description(@"Id")]
			public System.Guid Id { get; set; }
			
			[System.ComponentModel.Browsable(true)]
			[System.ComponentModel.Description(@"Пространство имен")]
			public string Namespace { get; set; }
			
			[System.ComponentModel.Browsable(true)]
			[System.ComponentModel.Description(@"Класс (как часть пространства имен)")]
			public string Class { get; set; }
			
			[System.ComponentModel.Browsable(true)]
			[System.ComponentModel.Description(@"Имя")]
			public string Name { get; set; }
			
			[System.ComponentModel.Browsable(true)]
			[System.ComponentModel.Description(@"Наименование во множественном числе")]
			public string NamePlural { get; set; }
			
			[System.ComponentModel.Browsable(true)]
			[System.ComponentModel.Description(@"Краткое имя")]
			public string ShortName { get; set; }

        
        /// <summary>
        /// Unlike Parser.ParseElement, names are compared as bare strings with no namespace. Each
        /// RmField or RmTable element appends a new item designer and loads it.
        /// </summary>
        public override bool LoadElement(Microsoft.Language.Xml.IXmlElement value, Microsoft.Language.Xml.IXmlElement e)
		{
            if (e.Name == "Id")
            {
                Id = Parser.ParseGuid(e.Value);
                return true;
            }
			if (e.Name == "Namespace")
            {
                Namespace = e.Value;
                return true;
            }
			if (e.Name == "Class")
            {
                Class = e.Value;
                return true;
            }
			if (e.Name == "Name")
            {
                Name = e.Value;
                return true;
            }
			if (e.Name == "NamePlural")
            {
                NamePlural = e.Value;
                return true;
            }
			if (e.Name == "ShortName")
            {
                ShortName = e.Value;
                return true;
            }
			{        
				if (e.Name == "Doc")
				{
                    ΞDoc.Load(e);
					return true;
				}
			}
			{        
				if (e.Name == "Ui")
				{
                    ΞUi.Load(e);
					return true;
				}
			}
			{        
				if (e.Name == "Storage")
				{
                    ΞStorage.Load(e);
					return true;
				}
			}


            if (e.Name == "RmField")
			{
                ΞFields.Append().Load(e);
				return true;
			}


            if (e.Name == "RmTable")
			{
                ΞChildren.Append().Load(e);
				return true;
			}


		    return default;
		}
		
		/// <summary>
		/// Uses the same dotted-name split and the same exceptions as Parser.ParseAttribute, but
		/// fills the designer's own properties and child designers.
		/// </summary>
		public override bool LoadAttribute(string name, string value)
		{
			string subName = null;
			var dotPos = name?.IndexOf('.') ?? -1;
			if (dotPos >= 0)
			{
				subName = name.Substring(dotPos + 1);
				name = name.Substring(0, dotPos);
			}
			else subName = null;
			if (name == null) throw new System.ArgumentException(nameof(name));

    if (name == "Id")
    {
        if (subName != null) throw new System.ArgumentException("Bad name: {0}", name);
        Id = Parser.ParseGuid(value);
        return true;
    }
	if (name == "Namespace")
    {
        if (subName != null) throw new System.ArgumentException("Bad name: {0}", name);
        Namespace = value;
        return true;
    }
	if (name == "Class")
    {
        if (subName != null) throw new System.ArgumentException("Bad name: {0}", name);
        Class = value;
        return true;
    }
	if (name == "Name")
    {
        if (subName != null) throw new System.ArgumentException("Bad name: {0}", name);
        Name = value;
        return true;
    }
	if (name == "NamePlural")
    {
        if (subName != null) throw new System.ArgumentException("Bad name: {0}", name);
        NamePlural = value;
        return true;
    }
	if (name == "ShortName")
    {
        if (subName != null) throw new System.ArgumentException("Bad name: {0}", name);
        ShortName = value;
        return true;
    }
	{        
		// Without a dot, subName is null when it reaches the child designer.
		if (name == "Doc")
		{
            ΞDoc.LoadAttribute(subName, value);
			return true;
		}
	}
	{        
		if (name == "Ui")
		{
            ΞUi.LoadAttribute(subName, value);
			return true;
		}
	}
	{        
		if (name == "Storage")
		{
            ΞStorage.LoadAttribute(subName, value);
			return true;
		}
	}


		    return default;

		}

	}   
	    
    /// <summary>
    /// Design-time list of RmTable.Designer items, used for the Children node.
    /// </summary>
    public class CollectionDesigner : Ragtime.Metadata.Design.CollectionDesignerBase<RmTable.Designer>
	{

        public CollectionDesigner() : this(default)
        {
        }

        public CollectionDesigner(string caption)
        {
            _Caption = caption;
        }

		/// <summary>
		/// Creates a throwaway RmTable.Designer on each call and returns its Icon, so the list
		/// shows the same icon as a single table.
		/// </summary>
		protected override Ragtime.Metadata.Design.Icon GetIcon() => ((Ragtime.Metadata.Design.IDesignNode)new RmTable.Designer()).Icon;

    }

        
    }

}
