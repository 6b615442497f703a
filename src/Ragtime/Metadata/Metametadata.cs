/*
 * Defines a metadata object with an Id, Name, Namespace and Group, plus nested Ui and Doc items,
 * and the machinery to build, parse, write and edit it. Values are first gathered in a Builder,
 * either from code or from XML through Parser, which hands Ui and Doc content to their own
 * parsers. Builder.Build then runs Setup once, creates the object, fills it in Populate and checks
 * it in Validate, caching the result. Populate records each assigned property in ΞInfo, and
 * Serializer reads that record to write back only explicit attributes. Designer is a separate
 * editable model loaded from a different XML tree.
 */
using System;
using System.ComponentModel;
using Ragtime.Metadata;
//generated file
namespace Ragtime.Metadata{
    ///<summary>Описание объекта метаданных</summary>
    ///<related type="Ragtime.Metadata.MetadataUi"/>
    ///<related type="Ragtime.Metadata.Documentation"/>
    [System.Runtime.Serialization.DataContract]
    public class Metametadata:Item,IMetadataObject,IMetadataObjectBase,IHasType,IHasId,IHasName
    {
        /// <summary>
        /// A fixed identifier for this metadata type, parsed once when the type is initialized.
        /// </summary>
        public readonly static System.Guid TypeId=System.Guid.Parse("2C06DA22-31E8-49E3-BBB2-3620F6EDF23A");

        /// <summary>
        /// All three flags are ignored and an empty array is returned, so callers get no fields
        /// from this object whatever they request.
        /// </summary>
        public System.Collections.Generic.IEnumerable<FieldBase> GetFields(bool @base,bool children,bool aux)
        {
            return new FieldBase[]{};
        }
        /// <summary>
        /// Mutable staging area for one Metametadata: each scalar value is held in a Property, and
        /// Build turns the collected values into the object.
        /// </summary>
        public class Builder:ItemBuilder,IItemBuilder<Metametadata.Builder,Metametadata>,IMetadataObjectBuilder,IBuilder
        {
            /// <summary>
            /// Metametadata.Clone sets this to the object the builder was copied from;
            /// Builder.Clone leaves it null.
            /// </summary>
            public Metametadata BasedOn;

            /// <summary>
            /// Ui and Doc builders are created with this builder as their owner. Setup, Populate,
            /// CopyTo and Refine all call into them, so a builder built without them would fail on
            /// null.
            /// </summary>
            public Builder(Ragtime.Metadata.ItemBuilder owner):base(owner)
            {
                Ui=new MetadataUi.Builder(this);
                Doc=new Documentation.Builder(this);
            }

            /// <summary>
            /// init runs after the nested builders exist, so the callback can set Ui and Doc values
            /// as well as scalars.
            /// </summary>
            public Builder(Ragtime.Metadata.ItemBuilder owner,System.Action<Metametadata.Builder> init):this(owner)
            {
                init(this);
            }

            /// <summary>
            /// Always null, matching Metametadata.Class, so a builder never supplies a class.
            /// </summary>
            public Property<System.String> Class{get{return null;}}

            ///<summary>Идентификатор</summary>
            public Property<System.Guid> Id{get;private set;}=new Property<System.Guid>("Id");

            public Property<System.String> Name{get;private set;}=new Property<System.String>("Name");

            ///<summary>Пространство имен. Источник типа (класса спецификации), который создается на основе метаданных</summary>
            public Property<System.String> Namespace{get;private set;}=new Property<System.String>("Namespace");

            ///<summary>Группа в метаданных</summary>
            public Property<System.String> Group{get;private set;}=new Property<System.String>("Group");

            ///<summary>Интерфейс</summary>
            public MetadataUi.Builder Ui{get;private set;}

            ///<summary>Документация</summary>
            public Documentation.Builder Doc{get;private set;}

            /// <summary>
            /// For example, Name "Order" gives the title "Metametadata(Order)".
            /// </summary>
            protected override string GetTitle()
            {
                return "Metametadata("+Name.Value+")";
            }

            /// <summary>
            /// The Name value becomes the key passed to the Metametadata constructor in Build. A
            /// builder without a Name yields a null key.
            /// </summary>
            public override string GetKey()
            {
                return Name.Value;
            }

            /// <summary>
            /// Holds the first object built. Later Build calls return it unchanged, ignore their
            /// owner, collection and index arguments, and do not see edits made to the builder
            /// after the first build.
            /// </summary>
            Metametadata ΞResult;
            
            ///<summary>Создает новый объект <see cref="Metametadata" /></summary>
            ///<param name="owner">Владелец</param>
            ///<param name="collection">Коллекция, в которую входит объект</param>
            ///<param name="index">Индекс в коллекции</param>
            public Metametadata Build(Ragtime.Metadata.Item owner,Ragtime.Metadata.Collection collection,int index)
            {
                if(ΞResult==null)
                {
                    // Setup must come before Populate, because Populate builds Ui and Setup is
                    // what installs the Ui caption defaults.
                    Setup();

                    ΞResult=new Metametadata(owner,collection,GetKey(),index);
                    // The builder's _Position is carried over to the built object.
                    ΞResult._Position=_Position;
                    Populate(ΞResult);
                    // Validate runs last because it checks the values already copied onto the
                    // object.
                    Validate(ΞResult);
                }
                return ΞResult;
            }

            /// <summary>
            /// Builds a root object with no owner or collection and int.MinValue as the index. When
            /// source XML is given, its bytes are stored so AsXmlBytes returns that XML instead of
            /// serializing the object again.
            /// </summary>
            Ragtime.Metadata.IMetadataObject Ragtime.Metadata.IMetadataObjectBuilder.Build(System.Xml.Linq.XElement source)
            {
                var value=Build(null,null,int.MinValue);
                if(source!=null)value.ΞAsXmlBytes=source.SaveToBytes();
                return value;
            }

            /// <summary>
            /// Forwards to the IMetadataObjectBuilder version, so both interfaces share the same
            /// cached result and source handling.
            /// </summary>
            Ragtime.Metadata.IMetadataObjectBase Ragtime.Metadata.IBuilder.Build(System.Xml.Linq.XElement source)
            {
                return ((IMetadataObjectBuilder)this).Build(source);
            }
        
            ///<summary>Заполняет экзмепляр <see cref="Metametadata" /> заданными значениями</summary>
            ///<param name="result"><see cref="Metametadata" /> для заполнения</param>
            public void Populate(Metametadata result)
            {
                // Each scalar is copied and then registered in ΞInfo through Set. The indexer and
                // Serializer's Explicit checks rely on that registration.
                result.Id=Id.Value;result.ΞInfo.Set(Id);
                result.Name=Name.Value;result.ΞInfo.Set(Name);
                result.Namespace=Namespace.Value;result.ΞInfo.Set(Namespace);
                result.Group=Group.Value;result.ΞInfo.Set(Group);
                // Ui and Doc are built with the new object as owner, no collection and
                // int.MinValue as the index.
                result.Ui=Ui.Build(result,null,int.MinValue);
                result.Doc=Doc.Build(result,null,int.MinValue);
            }

            /// <summary>
            /// The ΞSetUp guard makes this run only once per builder. The nested builders are set
            /// up before their caption defaults are assigned here.
            /// </summary>
            public void Setup()
            {
                if(ΞSetUp)return;
                ΞSetUp=true;
                Ui.Setup();
                Doc.Setup();
                // The lambdas read the builder when they are evaluated, not when Setup runs, so a
                // Name or summary assigned later still feeds the default. The caption is chosen by
                // Utils.OneOf over Doc.Summary and Name, and the plural caption defaults to
                // whatever the caption turns out to be.
                Ui.Caption.GetDefaultValue=(p)=>Utils.OneOf(Doc.Summary.Value,Name.Value);
                Ui.CaptionPlural.GetDefaultValue=(p)=>Ui.Caption.Value;
            }

            bool ΞSetUp;
            bool ΞValidated;

            /// <summary>
            /// Runs once per builder. Only Name and Namespace are required, so Id and Group may
            /// stay unassigned.
            /// </summary>
            public void Validate(Metametadata value)
            {
                if(ΞValidated)return;
                ΞValidated=true;
                MustBeAssigned(value.Name,Name);
                MustBeAssigned(value.Namespace,Namespace);
            }

            /// <summary>
            /// With no owner given, the clone is owned by this builder. Values are copied through
            /// CopyTo, and BasedOn stays null.
            /// </summary>
            public Metametadata.Builder Clone(ItemBuilder owner=null)
            {
                var b=new Metametadata.Builder(owner??this);
                CopyTo(b);
                return b;
            }

            /// <summary>
            /// Copies property by property and recurses into Ui and Doc. The target already has its
            /// nested builders, because the constructor creates them.
            /// </summary>
            public void CopyTo(Metametadata.Builder to)
            {
                Id.CopyTo(to.Id);
                Name.CopyTo(to.Name);
                Namespace.CopyTo(to.Namespace);
                Group.CopyTo(to.Group);
                Ui.CopyTo(to.Ui);
                Doc.CopyTo(to.Doc);
            }

            /// <summary>
            /// Pairs each property with its counterpart in by, in the same order as CopyTo, and
            /// passes the Ui and Doc builders down to their own Refine.
            /// </summary>
            public void Refine(Metametadata.Builder by)
            {
                Id.Refine(by.Id);
                Name.Refine(by.Name);
                Namespace.Refine(by.Namespace);
                Group.Refine(by.Group);
                Ui.Refine(by.Ui);
                Doc.Refine(by.Doc);
            }

            /// <summary>
            /// When the owner is itself a metadata object builder, its FullName is prefixed and
            /// Namespace is ignored. For example, Namespace "Sales" and Name "Order" give
            /// "Sales.Order"; a child named "Line" under that owner gives "Sales.Order.Line".
            /// </summary>
            string Ragtime.Metadata.IMetadataObjectBuilder.FullName
            {
                get
                {
                    var o=GetOwner() as IMetadataObjectBuilder;
                    if(o==null)return Namespace.Value+"."+Name.Value;
                    return o.FullName+"."+Name.Value;
                }
            }
            Ragtime.Metadata.IMetadataUiBuilder Ragtime.Metadata.IMetadataObjectBuilder.Ui{get{return Ui;}}
        }
        /// <summary>
        /// The constructor is private, so instances come only from Collection.Builder.Build.
        /// </summary>
        public class Collection:Ragtime.Metadata.Collection<Metametadata>
        {
            private Collection(Item owner,Builder builder) : base(owner,builder)
            {
            }

            /// <summary>
            /// Each element is cloned into a builder owned by value's owner. Those clones have
            /// BasedOn pointing back to the element they came from.
            /// </summary>
            public void CopyTo(Builder value)
            {
                var owner=value.GetOwner();
                foreach(var e in this)value.Add(e.Clone(owner));
            }

            /// <summary>
            /// The Setup and Validate overrides only delegate to the base collection builder.
            /// </summary>
            public new class Builder:Ragtime.Metadata.CollectionBuilder<Metametadata.Builder,Metametadata>
            {
                public Builder(Ragtime.Metadata.ItemBuilder owner,string name):base(owner,name)
                {
                }

                public override void Setup()
                {
                    base.Setup();
                }
                
                public override void Validate(Ragtime.Metadata.Collection<Metametadata> value)
                {
                    base.Validate(value);
                }
            
                /// <summary>
                /// Hides the base Build to return the typed collection. Unlike the item builder, it
                /// creates a new collection on every call.
                /// </summary>
                public new Metametadata.Collection Build(Ragtime.Metadata.Item owner)
                {
                    return new Collection(owner,this);
                }
            }
        }

        /// <summary>
        /// When target is null, a fresh Builder is created for owner. The parameterless constructor
        /// therefore parses into an ownerless builder.
        /// </summary>
        public class Parser:Ragtime.Metadata.Parser<Metametadata.Builder>
        {
            public Parser(Metametadata.Builder target,ItemBuilder owner):base(target??new Builder(owner))
            {
            }
                        
            public Parser():this(null,null)
            {
            }
            
            /// <summary>
            /// Child names are matched in the namespace of the parent element value, so a child in
            /// any other namespace is not recognized. Ui and Doc are parsed into the existing
            /// nested builders, and false leaves any unknown element to the caller.
            /// </summary>
            public override bool ParseElement(System.Xml.Linq.XElement value,System.Xml.Linq.XElement e)
            {
                var ns=value.Name.Namespace;
                if(e.Name==ns+"Id")
                {
                    _Target.Id.Value=ParseGuid(e.Value);
                    return true;
                }
                if(e.Name==ns+"Name")
                {
                    _Target.Name.Value=e.Value;
                    return true;
                }
                if(e.Name==ns+"Namespace")
                {
                    _Target.Namespace.Value=e.Value;
                    return true;
                }
                if(e.Name==ns+"Group")
                {
                    _Target.Group.Value=e.Value;
                    return true;
                }
                if(e.Name==ns+"Ui")
                {
                    new MetadataUi.Parser(_Target.Ui,_Target).Parse(e);
                    return true;
                }
                if(e.Name==ns+"Doc")
                {
                    new Documentation.Parser(_Target.Doc,_Target).Parse(e);
                    return true;
                }
            
                return false;
            }

            /// <summary>
            /// A dotted name is split at its first dot, so "Ui.Caption" becomes name "Ui" with
            /// member "Caption", and "Ui.A.B" gives member "A.B". Without a dot, IndexOf returns -1
            /// and member stays null. A null name leaves the position null, the comparison is
            /// false, and the null check below throws.
            /// </summary>
            public override bool ParseAttribute(string name,string value)
            {
                string member=null;
                var ΞΞΞPos=name?.IndexOf('.');
                if(ΞΞΞPos>=0)
                {
                    member=name.Substring(ΞΞΞPos.Value+1);
                    name=name.Substring(0,ΞΞΞPos.Value);
                }
                else member=null;

                if(name==null)
                    throw new ArgumentException(nameof(name));

                // Scalar attributes reject the dotted form, so for example "Id.X" throws.
                if(name=="Id")
                {
                    if(member!=null)
                            throw new ArgumentException("Bad name: {0}",name);
                    _Target.Id.Value=ParseGuid(value);
                    return true;
                }
                if(name=="Name")
                {
                    if(member!=null)
                            throw new ArgumentException("Bad name: {0}",name);
                    _Target.Name.Value=value;
                    return true;
                }
                if(name=="Namespace")
                {
                    if(member!=null)
                            throw new ArgumentException("Bad name: {0}",name);
                    _Target.Namespace.Value=value;
                    return true;
                }
                if(name=="Group")
                {
                    if(member!=null)
                            throw new ArgumentException("Bad name: {0}",name);
                    _Target.Group.Value=value;
                    return true;
                }
                // The member part is forwarded, so the Ui and Doc parsers decide what the
                // remainder means.
                if(name=="Ui")
                {
                    new MetadataUi.Parser(_Target.Ui,_Target).ParseAttribute(member,value);
                    return true;
                }
                if(name=="Doc")
                {
                    new Documentation.Parser(_Target.Doc,_Target).ParseAttribute(member,value);
                    return true;
                }
                return false;
            }
        }
        /// <summary>
        /// Attributes are written before child elements because XmlWriter accepts attributes only
        /// before an element's content.
        /// </summary>
        public class Serializer:ISerializer<Metametadata>
        {
            public void Serialize(string name,Metametadata value,System.Xml.XmlWriter w)
            {
                w.WriteStartElement(name);
                SerializeAttributes(value,w);
                SerializeElements(value,w);
                w.WriteEndElement();
            }

            /// <summary>
            /// Only properties that Populate registered as explicit are written, so unassigned
            /// values stay absent when the XML is read back. Id is formatted through XmlConvert.
            /// </summary>
            protected void SerializeAttributes(Metametadata value,System.Xml.XmlWriter w)
            {
                if(value[_=>_.Id].Explicit)w.WriteAttributeString("Id",System.Xml.XmlConvert.ToString(value.Id));
                if(value[_=>_.Name].Explicit)w.WriteAttributeString("Name",value.Name);
                if(value[_=>_.Namespace].Explicit)w.WriteAttributeString("Namespace",value.Namespace);
                if(value[_=>_.Group].Explicit)w.WriteAttributeString("Group",value.Group);
            }

            /// <summary>
            /// Ui and Doc serializers are called on every write, whatever they contain.
            /// </summary>
            protected void SerializeElements(Metametadata value,System.Xml.XmlWriter w)
            {
                new MetadataUi.Serializer().Serialize("Ui",value.Ui,w);
                new Documentation.Serializer().Serialize("Doc",value.Doc,w);
            }
        }

        /// <summary>
        /// Built on first read and cached. The root element is named after the runtime type name.
        /// If Build received source XML, those stored bytes are returned instead.
        /// </summary>
        byte[] Ragtime.Metadata.IMetadataObject.AsXmlBytes
        {
            get
            {
                if(ΞAsXmlBytes==null)ΞAsXmlBytes=this.Serialize<Metametadata>(new Serializer(),this.GetType().Name,this);
                return ΞAsXmlBytes;
            }
        }
        byte[] ΞAsXmlBytes;

        /// <summary>
        /// Null when the owner is not an IMetadataObject.
        /// </summary>
        Ragtime.Metadata.IMetadataObject Ragtime.Metadata.IMetadataObject.Owner{get{return GetOwner() as IMetadataObject;}}
        Ragtime.Metadata.IMetadataUi Ragtime.Metadata.IMetadataObject.Ui{get{return Ui;}}
        Ragtime.Metadata.IMetadataUiBase Ragtime.Metadata.IMetadataObjectBase.Ui{get{return Ui;}}
        Ragtime.Metadata.IDocumentation Ragtime.Metadata.IMetadataObject.Doc{get{return Doc;}}
        Ragtime.Metadata.IDocumentationBase Ragtime.Metadata.IMetadataObjectBase.Doc{get{return Doc;}}

        Ragtime.Metadata.MetadataHeader Ragtime.Metadata.IMetadataObject.GetHeader()=>MetadataHeader.Create(this)
        ;

        /// <summary>
        /// The database name is fixed. NameRu is simply Name, and the plural appends "s", so
        /// "Order" gives "Orders".
        /// </summary>
        string Ragtime.Metadata.IMetadataObject.DbName{get{return "Main";}}
        string IMetadataObject.NameRu{get{return Name;}}
        string IMetadataObject.NamePlural{get{return Name+"s";}}

        string IMetadataObjectBase.MetadataTypeName{get{return GetType().Name;}}

        /// <summary>
        /// Uses the same rule as the builder's FullName, but reads the built values.
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public string FullName
        {
            get
            {
                var o=GetOwner() as IMetadataObject;
                if(o==null)return Namespace+"."+Name;
                return o.FullName+"."+Name;
            }
        }

        /// <summary>
        /// A root object gives Namespace.Name. A nested object gives the owner's EntityType text,
        /// then "+", then Name, for example "Sales.Order+Line".
        /// </summary>
        public string EntityTypeName
        {
            get
            {
                var o=GetOwner() as IMetadataObject;
                if(o==null)return Namespace+"."+Name;
                return o.EntityType?.ToString()+"+"+Name;
            }
        }

        public bool Draft{get{return MetadataObject.IsDraft(this);}}
        
        public bool HasClass{get{return Ragtime.Utils.IsNotNullOrEmpty(Class);}}

        /// <summary>
        /// Throws through OperationError, with the item path in the message, until IHasType.SetType
        /// has stored a type.
        /// </summary>
        public Type EntityType
        {
            get
            {
                OperationError.ThrowIf(ΞEntityType==null,"EA077A37365B",()=>GetPath()+": EntityType не установлен");
                return ΞEntityType;
            }
        }
        void IHasType.SetType(Ragtime.TypeInfo value)
        {
            ΞEntityType=value.Type;
        }
        Type ΞEntityType;
        /// <summary>
        /// Always null; HasClass passes this value to Utils.IsNotNullOrEmpty.
        /// </summary>
        public string Class{get{return null;}}
        [System.Runtime.Serialization.DataMember]
        public System.Guid Id
        {
            get
            {
                return ΞId;
            }
            protected set
            {
                ΞId=value;
            }
        }
        System.Guid ΞId;
        [System.Runtime.Serialization.DataMember]
        public System.String Name
        {
            get
            {
                return ΞName;
            }
            protected set
            {
                ΞName=value;
            }
        }
        System.String ΞName;
        [System.Runtime.Serialization.DataMember]
        public System.String Namespace
        {
            get
            {
                return ΞNamespace;
            }
            protected set
            {
                ΞNamespace=value;
            }
        }
        System.String ΞNamespace;
        [System.Runtime.Serialization.DataMember]
        public System.String Group
        {
            get
            {
                return ΞGroup;
            }
            protected set
            {
                ΞGroup=value;
            }
        }
        System.String ΞGroup;
        [System.Runtime.Serialization.DataMember]
        public MetadataUi Ui{get;protected set;}
        [System.Runtime.Serialization.DataMember]
        public Documentation Doc{get;protected set;}
        /// <summary>
        /// Populate fills this record of assigned properties, and the indexer reads it back.
        /// </summary>
        protected PropertyInfo ΞInfo=new PropertyInfo();
        /// <summary>
        /// Protected, so normal creation goes through Builder.Build.
        /// </summary>
        protected Metametadata(Ragtime.Metadata.Item owner,Ragtime.Metadata.Collection collection,string key,int index):base(owner,collection,key,index)
        {
        }
        string Ragtime.Metadata.IMetadataObjectBase.FileName{get;set;}
        
        /// <summary>
        /// Looks up property information by a selector expression. For example,
        /// value[_=&gt;_.Name].Explicit tells Serializer whether Name was assigned.
        /// </summary>
        public IPropertyInfo this[System.Linq.Expressions.Expression<System.Func<Metametadata,object>> propertySelector]{get{return ΞInfo.Get(propertySelector);}}
        
        /// <summary>
        /// Unlike Builder.Clone, the owner is passed on as given and may be null, and BasedOn links
        /// the new builder back to this object.
        /// </summary>
        public Metametadata.Builder Clone(ItemBuilder owner=null)
        {
            var b=new Metametadata.Builder(owner);
            b.BasedOn=this;
            
            CopyTo(b);
            return b;
        }

        /// <summary>
        /// init runs after the values are copied, so anything it sets overrides the copied values.
        /// </summary>
        public Metametadata.Builder Clone(ItemBuilder owner,System.Action<Metametadata.Builder> init)
        {
            var result=Clone(owner);
            init(result);
            return result;
        }

        /// <summary>
        /// Ui and Doc must be non-null here; Populate assigns both during Build.
        /// </summary>
        public void CopyTo(Metametadata.Builder value)
        {
            	    	value.Id.Value=Id;
            	    	value.Name.Value=Name;
            	    	value.Namespace.Value=Namespace;
            	    	value.Group.Value=Group;
            Ui.CopyTo(value.Ui);Doc.CopyTo(value.Doc);
            
        }

        /// <summary>
        /// Only "Ui" and "Doc" resolve to child items; any other name gives null.
        /// </summary>
        protected override Item GetChildItem(string name)
        {
            switch(name){
                case "Ui":return Ui;			case "Doc":return Doc;		}
            return null;
        }

        /// <summary>
        /// There are no child collections.
        /// </summary>
        protected override Ragtime.Metadata.Collection GetChildCollection(string name)
        {
            return null;
        }
        /// <summary>
        /// Editable model for design tools. Its properties are marked Browsable, and its Ui and Doc
        /// child designers are registered as children.
        /// </summary>
        public class Designer:Design.DesignerBase,Design.IDesignObject
        {
            private static System.Guid ΞIconId=System.Guid.Parse("a2b49374-b3b3-46ff-8d99-5c2f42f17b1b");
            /// <summary>
            /// The icon image is handed over as a function that decodes it, not as ready bytes.
            /// </summary>
            protected override Ragtime.Metadata.Design.Icon GetIcon()=>new Design.Icon(ΞIconId,()=>Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAABAAAAAQCAYAAAAf8/9hAAAACXBIWXMAAA7DAAAOwwHHb6hkAAAA5UlEQVR4Xq2TMQ6CUAyGOYpnYecSwipxxBkvgWGTS8jiEXBgUVd1RYfC+MzfpEnT2GCiL/lD82i/v/D6Im8R0XocxwFCHH27pmlaENGx7/uQZRkLMfbwDoBZ17quQ5IkoT20EMfYM934rnEch647hefwYt1vj1AUG78b63o5X7mg2TcMENluNIBdq2qnCwAACECBIIdzUWMBnwp0N/L0AbZAd5KvcgG7AO0ujgLTcBdg3fG9kP0fPgDHpZPLcgtpKOcIwD1GaTddphBi5xidQYIjnOQTvEGaHWX8eciO8l8v08/X+Q2sWjSj0asChQAAAABJRU5ErkJggg=="));
            private MetadataUi.Designer ΞUi=new MetadataUi.Designer("Ui");
            private Documentation.Designer ΞDoc=new Documentation.Designer("Doc");
            /// <summary>
            /// Leaves the caption null.
            /// </summary>
            public Designer():this(null)
            {}

            /// <summary>
            /// Child designers are added in a fixed order: Ui, then Doc.
            /// </summary>
            public Designer(string caption)
            {
                _Caption=caption;
                _Children.Add(ΞUi);            _Children.Add(ΞDoc);            
            }
            /// <summary>
            /// Shows "Metametadata: ?" while Name is null.
            /// </summary>
            protected override string GetCaption()=> "Metametadata: "+(Name??"?");

            Ragtime.Metadata.Design.IDesignNode Design.IDesignObject.Node { get { return this; }}
            ///<summary>Идентификатор</summary>
            [Browsable(true)][System.ComponentModel.Description("")]
            public System.Guid Id { get; set; }

            [Browsable(true)][System.ComponentModel.Description("")]
            public System.String Name { get; set; }

            ///<summary>Пространство имен. Источник типа (класса спецификации), который создается на основе метаданных</summary>
            [Browsable(true)][System.ComponentModel.Description("")]
            public System.String Namespace { get; set; }

            ///<summary>Группа в метаданных</summary>
            [Browsable(true)][System.ComponentModel.Description("")]
            public System.String Group { get; set; }
            /// <summary>
            /// Names are compared without a namespace, unlike Parser.ParseElement. Id uses the same
            /// static ParseGuid as the parser.
            /// </summary>
            public override bool LoadElement(Microsoft.Language.Xml.IXmlElement value,Microsoft.Language.Xml.IXmlElement e)
            {
                if(e.Name=="Id")
                {
                    Id=Ragtime.Metadata.Parser<Metametadata.Builder>.ParseGuid(e.Value);
                    return true;
                }
                if(e.Name=="Name")
                {
                    Name=e.Value;
                    return true;
                }
                if(e.Name=="Namespace")
                {
                    Namespace=e.Value;
                    return true;
                }
                if(e.Name=="Group")
                {
                    Group=e.Value;
                    return true;
                }
                    
                    if(e.Name=="Ui")
                    {
                        ΞUi.Load(e);
                        return true;
                    }
                    
                    if(e.Name=="Doc")
                    {
                        ΞDoc.Load(e);
                        return true;
                    }
                
                return false;
            }
            /// <summary>
            /// Uses the same first-dot split and rules as Parser.ParseAttribute, but writes into
            /// this designer and its child designers.
            /// </summary>
            public override bool LoadAttribute(string name,string value)
            {
                string member=null;
                var ΞΞΞPos=name?.IndexOf('.');
                if(ΞΞΞPos>=0)
                {
                    member=name.Substring(ΞΞΞPos.Value+1);
                    name=name.Substring(0,ΞΞΞPos.Value);
                }
                else member=null;

                if(name==null)
                    throw new ArgumentException(nameof(name));

                if(name=="Id")
                {
                    if(member!=null)
                            throw new ArgumentException("Bad name: {0}",name);
                    Id=Ragtime.Metadata.Parser<Metametadata.Builder>.ParseGuid(value);
                    return true;
                }
                if(name=="Name")
                {
                    if(member!=null)
                            throw new ArgumentException("Bad name: {0}",name);
                    Name=value;
                    return true;
                }
                if(name=="Namespace")
                {
                    if(member!=null)
                            throw new ArgumentException("Bad name: {0}",name);
                    Namespace=value;
                    return true;
                }
                if(name=="Group")
                {
                    if(member!=null)
                            throw new ArgumentException("Bad name: {0}",name);
                    Group=value;
                    return true;
                }
                if(name=="Ui")
                {
                    ΞUi.LoadAttribute(member,value);
                    return true;
                }
                if(name=="Doc")
                {
                    ΞDoc.LoadAttribute(member,value);
                    return true;
                }
            
                return false;
            }
        }
    }
}
