/*
 * Defines a metadata item holding a single Type string, with builder, collection, parser,
 * serializer and designer types. Values flow from XML or code into a Builder, whose cached Build
 * creates the item once, copies Type and requires it to be assigned. Serializer writes Type back
 * only when it was explicitly set, and there are no child elements. Id is not stored: it is
 * computed on first read by hashing the owning metadata object's Id together with Type, then
 * cached.
 */
using System;
using System.ComponentModel;
using Ragtime.Metadata;
//generated file
namespace Ragtime.Metadata{
    ///<related type="Ragtime.Metadata.MotionAttribute"/>
    ///<related type="Ragtime.Metadata.StateAttribute"/>
    [System.Runtime.Serialization.DataContract]
    public class Motion:Item,IHasId
    {
        /// <summary>
        /// Every flag is ignored, and the result is always empty.
        /// </summary>
        public System.Collections.Generic.IEnumerable<FieldBase> GetFields(bool @base,bool children,bool aux)
        {
            return new FieldBase[]{};
        }
        /// <summary>
        /// Builds a Motion from a single Type property; there are no nested builders to set up.
        /// </summary>
        public class Builder:ItemBuilder,IItemBuilder<Motion.Builder,Motion>
        {
            public Motion BasedOn;

            public Builder(Ragtime.Metadata.ItemBuilder owner):base(owner)
            {
            }

            public Builder(Ragtime.Metadata.ItemBuilder owner,System.Action<Motion.Builder> init):this(owner)
            {
                init(this);
            }

            ///<summary>Тип регистра</summary>
            public Property<System.String> Type{get;private set;}=new Property<System.String>("Type");

            /// <summary>
            /// The title is the constant "Motion". GetKey is not overridden here, so the key passed
            /// to the constructor comes from the base builder.
            /// </summary>
            protected override string GetTitle()
            {
                return "Motion";
            }

            /// <summary>
            /// Holds the first item built. Later Build calls return it and ignore their owner,
            /// collection and index arguments.
            /// </summary>
            Motion ΞResult;
            
            ///<summary>Создает новый объект <see cref="Motion" /></summary>
            ///<param name="owner">Владелец</param>
            ///<param name="collection">Коллекция, в которую входит объект</param>
            ///<param name="index">Индекс в коллекции</param>
            public Motion Build(Ragtime.Metadata.Item owner,Ragtime.Metadata.Collection collection,int index)
            {
                if(ΞResult==null)
                {
                    Setup();

                    ΞResult=new Motion(owner,collection,GetKey(),index);
                    ΞResult._Position=_Position;
                    Populate(ΞResult);
                    Validate(ΞResult);
                }
                return ΞResult;
            }

        
            ///<summary>Заполняет экзмепляр <see cref="Motion" /> заданными значениями</summary>
            ///<param name="result"><see cref="Motion" /> для заполнения</param>
            public void Populate(Motion result)
            {
                // Registering Type in ΞInfo is what lets Serializer see it as explicit.
                result.Type=Type.Value;result.ΞInfo.Set(Type);
            }

            /// <summary>
            /// Only sets the once-only flag; there are no defaults to install.
            /// </summary>
            public void Setup()
            {
                if(ΞSetUp)return;
                ΞSetUp=true;
            }

            bool ΞSetUp;
            bool ΞValidated;

            /// <summary>
            /// Runs once per builder and delegates to DoValidate.
            /// </summary>
            public void Validate(Motion value)
            {
                if(ΞValidated)return;
                ΞValidated=true;
                DoValidate(value);
            }

            /// <summary>
            /// With no owner given, the clone is owned by this builder, and BasedOn stays null.
            /// </summary>
            public Motion.Builder Clone(ItemBuilder owner=null)
            {
                var b=new Motion.Builder(owner??this);
                CopyTo(b);
                return b;
            }

            public void CopyTo(Motion.Builder to)
            {
                Type.CopyTo(to.Type);
            }

            /// <summary>
            /// Refines the single Type property with by's Type.
            /// </summary>
            public void Refine(Motion.Builder by)
            {
                Type.Refine(by.Type);
            }

            /// <summary>
            /// Type is the only required value.
            /// </summary>
            private void DoValidate(Motion value)
            {
                MustBeAssigned(value.Type,Type);
            }
        }
        /// <summary>
        /// Instances come only from Collection.Builder.Build, because the constructor is private.
        /// </summary>
        public class Collection:Ragtime.Metadata.Collection<Motion>
        {
            private Collection(Item owner,Builder builder) : base(owner,builder)
            {
            }

            /// <summary>
            /// Clones every element into value, owned by value's owner.
            /// </summary>
            public void CopyTo(Builder value)
            {
                var owner=value.GetOwner();
                foreach(var e in this)value.Add(e.Clone(owner));
            }

            public new class Builder:Ragtime.Metadata.CollectionBuilder<Motion.Builder,Motion>
            {
                public Builder(Ragtime.Metadata.ItemBuilder owner,string name):base(owner,name)
                {
                }

                public override void Setup()
                {
                    base.Setup();
                }
                
                public override void Validate(Ragtime.Metadata.Collection<Motion> value)
                {
                    base.Validate(value);
                }
            
                /// <summary>
                /// Creates a new typed collection on every call.
                /// </summary>
                public new Motion.Collection Build(Ragtime.Metadata.Item owner)
                {
                    return new Collection(owner,this);
                }
            }
        }

        /// <summary>
        /// A null target makes the parser create its own Builder for owner.
        /// </summary>
        public class Parser:Ragtime.Metadata.Parser<Motion.Builder>
        {
            public Parser(Motion.Builder target,ItemBuilder owner):base(target??new Builder(owner))
            {
            }
                        
            public Parser():this(null,null)
            {
            }
            
            /// <summary>
            /// Only a Type child in the parent element's namespace is taken; anything else returns
            /// false.
            /// </summary>
            public override bool ParseElement(System.Xml.Linq.XElement value,System.Xml.Linq.XElement e)
            {
                var ns=value.Name.Namespace;
                if(e.Name==ns+"Type")
                {
                    _Target.Type.Value=e.Value;
                    return true;
                }
            
                return false;
            }

            /// <summary>
            /// Splits the name at its first dot, the same way Metametadata.Parser does. "Type" sets
            /// the value, "Type.X" throws, and any other name returns false.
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

                if(name=="Type")
                {
                    if(member!=null)
                            throw new ArgumentException("Bad name: {0}",name);
                    _Target.Type.Value=value;
                    return true;
                }
                return false;
            }
        }
        public class Serializer:ISerializer<Motion>
        {
            public void Serialize(string name,Motion value,System.Xml.XmlWriter w)
            {
                w.WriteStartElement(name);
                SerializeAttributes(value,w);
                SerializeElements(value,w);
                w.WriteEndElement();
            }

            protected void SerializeAttributes(Motion value,System.Xml.XmlWriter w)
            {
                // Type is written only when it was explicitly assigned.
                if(value[_=>_.Type].Explicit)w.WriteAttributeString("Type",value.Type);
            }

            /// <summary>
            /// A Motion has no child elements, so nothing is written here.
            /// </summary>
            protected void SerializeElements(Motion value,System.Xml.XmlWriter w)
            {
            }
        }

        /// <summary>
        /// Computed on first read and kept in _Id. The key is the Id of the object from
        /// GetMetadataObject followed by Type, hashed by MurmurGuid. Two motions with the same Type
        /// under the same metadata object therefore get the same Id.
        /// </summary>
        public System.Guid Id
        {
            get
            {
                return Ragtime.Utils.Cached<System.Guid>(ref _Id,()=>Ragtime.Utils.MurmurGuid(new Ragtime.BinaryKeyBuilder().Append(GetMetadataObject().Id).Append(Type).Build(true,false)));
            }
        }
        /// <summary>
        /// Stays null until Id is first read.
        /// </summary>
        System.Guid? _Id;
        [System.Runtime.Serialization.DataMember]
        public System.String Type
        {
            get
            {
                return ΞType;
            }
            protected set
            {
                ΞType=value;
            }
        }
        System.String ΞType;
        protected PropertyInfo ΞInfo=new PropertyInfo();
        protected Motion(Ragtime.Metadata.Item owner,Ragtime.Metadata.Collection collection,string key,int index):base(owner,collection,key,index)
        {
        }
        
        public IPropertyInfo this[System.Linq.Expressions.Expression<System.Func<Motion,object>> propertySelector]{get{return ΞInfo.Get(propertySelector);}}
        
        /// <summary>
        /// The owner is passed on as given, and BasedOn links the builder back to this item.
        /// </summary>
        public Motion.Builder Clone(ItemBuilder owner=null)
        {
            var b=new Motion.Builder(owner);
            b.BasedOn=this;
            
            CopyTo(b);
            return b;
        }

        /// <summary>
        /// init runs after Type is copied, so it can replace it.
        /// </summary>
        public Motion.Builder Clone(ItemBuilder owner,System.Action<Motion.Builder> init)
        {
            var result=Clone(owner);
            init(result);
            return result;
        }

        public void CopyTo(Motion.Builder value)
        {
            value.Type.Value=Type;
        }

        /// <summary>
        /// A Motion has neither child items nor child collections.
        /// </summary>
        protected override Item GetChildItem(string name)
        {
            return null;
        }

        protected override Ragtime.Metadata.Collection GetChildCollection(string name)
        {
            return null;
        }

        /// <summary>
        /// Editable model exposing Type to design tools, with no child designers.
        /// </summary>
        public class Designer:Design.DesignerBase
        {
            private static System.Guid ΞIconId=System.Guid.Parse("5dba0bba-78a0-4acf-962b-75cbd6f0236a");
            protected override Ragtime.Metadata.Design.Icon GetIcon()=>new Design.Icon(ΞIconId,()=>Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAABAAAAAQCAYAAAAf8/9hAAAACXBIWXMAAA7DAAAOwwHHb6hkAAAA6ElEQVR4XpWSO66DMBBFWUKWkCVkCRE9Ulp6FvBWQU/PHlLQ82p6+tBTuDCfknAsjRVGkBhLV1yKOZ47nij0TNO07CmoyFr7wsdxrPUbQEGWZYDctygKPAoDVFXlIPi2bZ1vmsZDgvICqOva+bIslzRNnZ/n+fq1dSStJ0mCJwL/W8AwDDcZFDoC0DpQovgIxpjLakye51KwUdd1EoHWibAd4jiOf33fS059u7/16BkB/EOXAg3A093hImHIR049h89FWi96rEO7awEgmwfoCCE7/mSqUnAawBDVsoiCALvPGJ04epFOA953/AQU7YEhHwAAAABJRU5ErkJggg=="));
            public Designer():this(null)
            {}

            public Designer(string caption)
            {
                _Caption=caption;
            }
            /// <summary>
            /// Shows the Type, or "Motion" while Type is null.
            /// </summary>
            protected override string GetCaption()=> Type?.ToString() ?? "Motion";

            [Browsable(true)][System.ComponentModel.Description("Тип регистра")]
            public System.String Type { get; set; }
            /// <summary>
            /// Only a Type element is recognized, and its name is compared without a namespace.
            /// </summary>
            public override bool LoadElement(Microsoft.Language.Xml.IXmlElement value,Microsoft.Language.Xml.IXmlElement e)
            {
                if(e.Name=="Type")
                {
                    Type=e.Value;
                    return true;
                }
                
                return false;
            }
            /// <summary>
            /// A dotted "Type.X" throws; any name other than Type returns false.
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

                if(name=="Type")
                {
                    if(member!=null)
                            throw new ArgumentException("Bad name: {0}",name);
                    Type=value;
                    return true;
                }
            
                return false;
            }
        }

        /// <summary>
        /// Designer for a list of Motion designers; it supplies only an icon and a caption.
        /// </summary>
        public class CollectionDesigner:Design.CollectionDesignerBase<Motion.Designer>
        {
            private static System.Guid ΞIconId=System.Guid.Parse("24d912ad-afd5-4961-bba1-f00184e6a988");
            protected override Ragtime.Metadata.Design.Icon GetIcon()=>new Design.Icon(ΞIconId,()=>Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAABAAAAAQCAYAAAAf8/9hAAAACXBIWXMAAA7DAAAOwwHHb6hkAAAA6ElEQVR4XpWSO66DMBBFWUKWkCVkCRE9Ulp6FvBWQU/PHlLQ82p6+tBTuDCfknAsjRVGkBhLV1yKOZ47nij0TNO07CmoyFr7wsdxrPUbQEGWZYDctygKPAoDVFXlIPi2bZ1vmsZDgvICqOva+bIslzRNnZ/n+fq1dSStJ0mCJwL/W8AwDDcZFDoC0DpQovgIxpjLakye51KwUdd1EoHWibAd4jiOf33fS059u7/16BkB/EOXAg3A093hImHIR049h89FWi96rEO7awEgmwfoCCE7/mSqUnAawBDVsoiCALvPGJ04epFOA953/AQU7YEhHwAAAABJRU5ErkJggg=="));
            /// <summary>
            /// Leaves the caption null.
            /// </summary>
            public CollectionDesigner():this(null)
            {}

            public CollectionDesigner(string caption)
            {
                _Caption=caption;
            }
            
        }
    }

}
