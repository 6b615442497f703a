/*
 * Defines the DataPortUi metadata item, which adds a single OwnerRef string to MetadataUi, plus
 * the nested types that create, copy, read and write it. XML attributes or elements are read by
 * Parser into a DataPortUi.Builder, and Builder.Build turns that builder into a finished item
 * exactly once. Clone and CopyTo go the other way, from a built item back to a builder that can be
 * edited. Serializer writes OwnerRef back as an attribute only when the item marks it as
 * explicitly set. Designer reads the same markup into a plain editable property.
 */
using System;
using System.Collections.Generic;
using Ragtime;
using System.Linq.Expressions;
using System.Xml;
using System.Xml.Linq;
using System.Runtime.Serialization;

namespace Ragtime.Metadata
{
	[DataContract]
	public class DataPortUi : MetadataUi
	{
		private String ΞOwnerRef;
		
		/// <summary>
		/// Looks up the field named by OwnerRef among the Record fields of the enclosing DataPort.
		/// </summary>
		public Field OwnerRefField { get { return this.GetOwner<DataPort>().Record.Fields.TryGet(OwnerRef); } }
		
		protected DataPortUi(Item owner, Metadata.Collection collection, string key, int index) : base(owner, collection, key, index) {}
		
		[DataMember] public String OwnerRef { get { return ΞOwnerRef; } protected set { ΞOwnerRef = value; } }
		
		/// <summary>
		/// Serializer uses this indexer, with a selector such as _ =&gt; _.OwnerRef, to get the
		/// recorded state of a property, for example whether it was set explicitly.
		/// </summary>
		public IPropertyInfo this[Expression<Func<DataPortUi, object>> propertySelector] { get { return ΞInfo.Get(propertySelector); } }
		
		/// <summary>
		/// BasedOn lets the new builder refer back to the item it was cloned from; the values are
		/// then copied into its properties.
		/// </summary>
		public DataPortUi.Builder Clone(ItemBuilder owner = null)
		{
			var b = new Builder(owner);
			b.BasedOn = this;
			CopyTo(b);
			return b;
		}
		
		public DataPortUi.Builder Clone(ItemBuilder owner, Action<DataPortUi.Builder> init)
		{
			var b = Clone(owner);
			init(b);
			return b;
		}

		public void CopyTo(DataPortUi.Builder value)
		{
			base.CopyTo(value);
			value.OwnerRef.Value = OwnerRef;
		}
		
		/// <summary>
		/// The item has no named child items, so this returns null for every name.
		/// </summary>
		protected override Item GetChildItem(string name)
		{
			return null;
		}
		
		/// <summary>
		/// There are no child collections either, so this also returns null for every name.
		/// </summary>
		protected override Metadata.Collection GetChildCollection(string name)
		{
			return null;
		}
		
		public class Builder : MetadataUi.Builder, IItemBuilder<DataPortUi.Builder, DataPortUi>
		{
			/// <summary>
			/// ΞResult caches the built item, and the two flags below make Setup and Validate run
			/// at most once per builder.
			/// </summary>
			private DataPortUi ΞResult;
			private Boolean ΞSetUp = false;
			private Boolean ΞValidated = false;
			public Property<String> OwnerRef { get; private set; } = new Property<String>("OwnerRef");
			
			public Builder(ItemBuilder owner) : base(owner) {}
			
			public Builder(ItemBuilder owner, Action<DataPortUi.Builder> init) : this(owner) { init(this); }
			
			new public DataPortUi BasedOn { get { return base.BasedOn as DataPortUi; } set { base.BasedOn = value; } }
			
			protected override string GetTitle() { return "DataPortUi"; }
			
			/// <summary>
			/// After the first call, the cached result is returned and owner, collection and index
			/// are ignored, so the same instance comes back each time.
			/// </summary>
			public DataPortUi Build(Metadata.Item owner, Metadata.Collection collection, int index)
			{
				if (ΞResult == null)
				{
					Setup();
#pragma warning disable 0612
					ΞResult = new DataPortUi(owner, collection, GetKey(), index);
#pragma warning restore 0612
					// The position is copied before Populate, so it is already set when
					// base.Populate and Validate run.
					ΞResult._Position = _Position;
					Populate(ΞResult);
					Validate(ΞResult);
				}
				return ΞResult;
			}
			
			public void Populate(DataPortUi result)
			{
				base.Populate(result);
				result.OwnerRef = OwnerRef.Value;
				// Records the OwnerRef property state in ΞInfo; Serializer later reads it as
				// Explicit through the indexer.
				result.ΞInfo.Set(OwnerRef);
			}
			
			public void Setup()
			{
				if (ΞSetUp)
					return;
				// The flag is set before the base call, so a nested call made during base.Setup
				// returns at once.
				ΞSetUp = true;
				base.Setup();
			}
			
			public void Validate(DataPortUi value)
			{
				if (ΞValidated)
					return;
				ΞValidated = true;
				base.Validate(value);
			}
			
			public DataPortUi.Builder Clone(ItemBuilder owner = null)
			{
				// Unlike DataPortUi.Clone, a null owner here defaults to this builder.
				var b = new Builder(owner ?? this);
				CopyTo(b);
				return b;
			}
			
			public void CopyTo(DataPortUi.Builder to)
			{
				base.CopyTo(to);
				OwnerRef.CopyTo(to.OwnerRef);
			}
			
			public void Refine(DataPortUi.Builder by)
			{
				base.Refine(by);
				OwnerRef.Refine(by.OwnerRef);
			}
		}
		
		public class Collection : Metadata.Collection<Metadata.DataPortUi>
		{
			private Collection(Item owner, DataPortUi.Collection.Builder builder) : base(owner, builder) {}
			
			/// <summary>
			/// Each element is cloned with the owner of the target builder and appended, so the
			/// target ends up holding builders rather than built items.
			/// </summary>
			public void CopyTo(DataPortUi.Collection.Builder value)
			{
				var b = value.GetOwner();
				foreach (var e in this)
					value.Add(e.Clone(b));
			}
			
			public class Builder : Metadata.CollectionBuilder<Metadata.DataPortUi.Builder, Metadata.DataPortUi>
			{
				public Builder(ItemBuilder owner, String name) : base(owner, name) {}
				
				public override void Setup()
				{
					base.Setup();
				}
				
				public override void Validate(Metadata.Collection<DataPortUi> value)
				{
					base.Validate(value);
				}
				
				/// <summary>
				/// This hides the base Build so that callers receive the typed
				/// DataPortUi.Collection.
				/// </summary>
				public new Metadata.DataPortUi.Collection Build(Item owner)
				{
					return new Metadata.DataPortUi.Collection(owner, this);
				}
			}
		}
		
		public class Parser : Metadata.Parser<DataPortUi.Builder>
		{
			private MetadataUi.Parser _Base;

			public Parser() : this(null, null) {}
			public Parser(DataPortUi.Builder target, ItemBuilder owner) : base(target ?? new DataPortUi.Builder(owner)) { _Base = new MetadataUi.Parser(_Target, owner); }
			
			/// <summary>
			/// The base MetadataUi parser gets the first chance at each element. Only an element it
			/// rejects is matched here, and the child must share the parent's namespace; a child
			/// OwnerRef in another namespace returns false.
			/// </summary>
			public override Boolean ParseElement(XElement value, XElement e)
			{
				if (_Base.ParseElement(value, e))
					return true;
				
				var ns = value.Name.Namespace;
				if (e.Name == ns + "OwnerRef")
				{
					_Target.OwnerRef.Value = e.Value;
					return true;
				}
				
				return false;
			}

			public override Boolean ParseAttribute(String name, String value)
			{
				if (_Base.ParseAttribute(name, value))
					return true;
				
		#pragma warning disable 168, 219
				String extra = null;
				// The name is split at the first dot, so "OwnerRef.X" becomes name "OwnerRef" and
				// extra "X", while a name with no dot leaves extra null.
				int dot = (name != null) ? name.IndexOf('.') : -1;
				if (dot >= 0)
				{
					extra = name.Substring(dot + 1);
					name = name.Substring(0, dot);
				}
				else
					extra = null;
		#pragma warning restore 168, 219
				
				if (name == null)
					throw new ArgumentException("name");
				
				switch (name)
				{
					case "OwnerRef":
					{
						// A suffix is not allowed on OwnerRef, so "OwnerRef.X" throws instead of
						// being ignored.
						if (extra != null)
							throw new ArgumentException("Bad name: {0}", name);
						
						_Target.OwnerRef.Value = value;
						return true;
					}
					default:
					{
						// Unknown names return false, which leaves them to the caller.
						return false;
					}
				}
			}
		}
		
		public class Serializer : MetadataUi.Serializer, ISerializer<DataPortUi>
		{
			public void Serialize(String name, DataPortUi value, XmlWriter w)
			{
				w.WriteStartElement(name);
				SerializeAttributes(value, w);
				SerializeElements(value, w);
				w.WriteEndElement();
			}
			
			protected void SerializeAttributes(DataPortUi value, XmlWriter w)
			{
				base.SerializeAttributes(value, w);
				// An OwnerRef that was not set explicitly is left out of the output entirely.
				if (value[_ => _.OwnerRef].Explicit)
					w.WriteAttributeString("OwnerRef", value.OwnerRef);
			}
			
			protected void SerializeElements(DataPortUi value, XmlWriter w)
			{
				base.SerializeElements(value, w);
			}
		}
		
		/// <summary>
		/// Designer repeats the Parser rules but stores values in its own OwnerRef property instead
		/// of a builder.
		/// </summary>
		public class Designer : MetadataUi.Designer
		{
			public Designer() : this(null) {}
			public Designer(string caption) { _Caption = caption; }
			
			[System.ComponentModel.Browsable(true)]
			[System.ComponentModel.Description("Имя поля в Record, которое указывает на сущность-хозяина записи")]
			public String OwnerRef { get; set; }
			
			public override Boolean LoadElement(Microsoft.Language.Xml.IXmlElement value, Microsoft.Language.Xml.IXmlElement e)
			{
				if (base.LoadElement(value, e))
					return true;
				
				// Unlike Parser, the element name is compared without a namespace.
				if (e.Name == "OwnerRef")
				{
					OwnerRef = e.Value;
					return true;
				}
				
				return false;
			}

			public override Boolean LoadAttribute(String name, String value)
			{
				if (base.LoadAttribute(name, value))
					return true;
				
		#pragma warning disable 168, 219
				String extra = null;
				int dot = (name != null) ? name.IndexOf('.') : -1;
				if (dot >= 0)
				{
					extra = name.Substring(dot + 1);
					name = name.Substring(0, dot);
				}
				else
					extra = null;
		#pragma warning restore 168, 219
				
				if (name == null)
					throw new ArgumentException("name");
				
				switch (name)
				{
					case "OwnerRef":
					{
						if (extra != null)
							throw new ArgumentException("Bad name: {0}", name);
						
						OwnerRef = value;
						return true;
					}
					default:
					{
						return false;
					}
				}
			}
		}
	}
}


#pragma warning restore 1591
