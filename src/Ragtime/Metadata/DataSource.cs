/*
 * Holds the metadata for a data source, an item with a Name and a Type, and the helpers that
 * create, read, write and edit it. A DataSource.Builder collects property values from the parser
 * or from a clone, then Build creates the item once, fills it and validates it. The item records
 * in ΞInfo which properties were set, and the Serializer writes back only those. Designer and
 * CollectionDesigner load the same Name and Type from editor XML into plain properties, and
 * Collection and its Builder handle lists of data sources.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.Serialization;
using System.Xml;
using System.Xml.Linq;
using System.Reflection;
using Microsoft.Language.Xml;
using Ragtime;
using Ragtime.Metadata;
using Ragtime.Metadata.Design;
using Ragtime.Dev;

namespace Ragtime.Metadata
{
#region DataSource
//===========================================================================
// class DataSource
//===========================================================================
[DataContractAttribute]
public class DataSource
	: Item, IHasId, IHasType, IHasName
{
	/// <summary>
	/// The id comes from hashing the owning metadata object's Id together with Type. _Id is passed
	/// by ref as the cache slot, so Type should be final before the first read.
	/// </summary>
	public Guid Id
	{ get
	{ return Utils.Cached(ref _Id, () => Utils.MurmurGuid(new BinaryKeyBuilder()
		.Append(GetMetadataObject().Id)
		.Append(Type)
		.Build(true, false))); } }

	private Guid? _Id;

	/// <summary>
	/// Reading this throws with the item's path if no type has been set. The only setter call is in
	/// IHasType.SetType.
	/// </summary>
	[DataMemberAttribute]
	public TypeInfo TargetType
	{ get
	{ OperationError.ThrowIf(_TargetType == null, "DE13004D67CB", () => GetPath() + ": TargetType не установлен");
	return _TargetType; } private set
	{ _TargetType = value; } }

	/// <summary>
	/// The port is looked up from the target type's metadata and kept in _DataPort, so this also
	/// throws while TargetType is unset.
	/// </summary>
	public DataPort DataPort
	{ get { return Utils.Cached(ref _DataPort, () => TargetType.GetMetadataItem<DataPort>()); } }

	private TypeInfo _TargetType; private DataPort _DataPort;

	void IHasType.SetType(TypeInfo value)
	{
		TargetType = value;
		// A Type that was already set is kept, so the type's FullName only fills it when nothing
		// else did.
		if(Type == null) Type = value.FullName;
	}

	/// <summary>
	/// This is filled by Builder.Populate, one entry per property, and read through the indexer,
	/// for example by the Serializer's Explicit checks.
	/// </summary>
	protected PropertyInfo ΞInfo = new PropertyInfo();
	
	//---------------------------------------------------------------------------
	protected DataSource(Item owner, Ragtime.Metadata.Collection collection, string key, int index)
		: base(owner, collection, key, index)
	{ }

	[DataMemberAttribute]
	public string Name
	{
		get { return ΞName; }
		protected set { ΞName = value; }
	}

	[DataMemberAttribute]
	public string Type
	{
		get { return ΞType; }
		protected set { ΞType = value; }
	}

	string ΞName, ΞType;
	
	//---------------------------------------------------------------------------
	public IPropertyInfo this[Expression<Func<DataSource, object>> propertySelector]
	{
		get { return ΞInfo.Get(propertySelector); }
	}

	//---------------------------------------------------------------------------
	public DataSource.Builder Clone(ItemBuilder owner = null)
	{
		var b = new DataSource.Builder(owner);
		// BasedOn links the new builder to this built item. Only CopyTo carries the values across.
		b.BasedOn = this;
		CopyTo(b);
		return b;
	}

	//---------------------------------------------------------------------------
	public DataSource.Builder Clone(ItemBuilder owner, Action<DataSource.Builder> init)
	{
		// init runs after the values are copied, so anything it sets replaces the copied Name or
		// Type.
		var b = Clone(owner); init(b); return b;
	}

	//---------------------------------------------------------------------------
	public void CopyTo(DataSource.Builder value)
	{
		// Only the values are copied, not their ΞInfo state.
		value.Name.Value = Name;
		value.Type.Value = Type;
	}
	
	//---------------------------------------------------------------------------
	protected override Item GetChildItem(string name)
	{
		// A data source has no named child items or collections, so every lookup returns null.
		switch(name)
		{
			default: return null;
		}
	}
	
	//---------------------------------------------------------------------------
	protected override Ragtime.Metadata.Collection GetChildCollection(string name)
	{
		switch(name)
		{
			default: return null;
		}
	}

	//===========================================================================
	// class Builder
	//===========================================================================
	public class Builder : ItemBuilder, IItemBuilder<Builder, DataSource>
	{
		/// <summary>
		/// BasedOn is set by DataSource.Clone and is not read here.
		/// </summary>
		public DataSource BasedOn;
		public Property<string> Name { get; private set; } = new Property<string>("Name");
		public Property<string> Type { get; private set; } = new Property<string>("Type");
		
		public Builder(ItemBuilder owner) : base(owner) { }
		public Builder(ItemBuilder owner, Action<Builder> init)
			: this(owner)
		{ init(this); }
		protected override string GetTitle() => "DataSource("+Name.Value+")";
		/// <summary>
		/// The key is the Name value, so the built item's key is fixed at Build time.
		/// </summary>
		public override string GetKey() => Name.Value;
		
		//---------------------------------------------------------------------------
		public DataSource Build(Item owner, Ragtime.Metadata.Collection collection, int index)
		{
			// The result is kept in ΞResult, so later calls return the first instance even when
			// they pass a different owner, collection or index.
			if(ΞResult == null)
			{
				Setup();
				ΞResult = new DataSource(owner, collection, GetKey(), index);
				// The source position is copied before Populate and Validate so that any errors
				// can refer to it.
				ΞResult._Position = _Position;
				Populate(ΞResult);
				Validate(ΞResult);
			}
			return ΞResult;
		}

		//---------------------------------------------------------------------------
		public void Populate(DataSource result)
		{
			result.Name = Name.Value;
			// Each value is recorded in ΞInfo right after it is assigned. This keeps property info
			// and value paired for the Serializer.
			result.ΞInfo.Set(Name);
			result.Type = Type.Value;
			result.ΞInfo.Set(Type);
		}

		//---------------------------------------------------------------------------
		public void Setup()
		{
			// The flag makes Setup run only once. It does nothing else at present.
			if(ΞSetUp) return;
			ΞSetUp = true;
		}

		//-------------------------------------------------------------------
		public void Validate(DataSource value)
		{
			// Validation runs at most once per builder. A second call returns at once even for a
			// different item.
			if(ΞValidated) return;
			ΞValidated = true;
			DoValidate(value);
		}
		
		//---------------------------------------------------------------------------
		public DataSource.Builder Clone(ItemBuilder owner = null)
		{
			// Unlike DataSource.Clone, a null owner here falls back to this builder, so the clone
			// always has an owner. BasedOn is not set.
			var b = new DataSource.Builder(owner ?? this);
			CopyTo(b);
			return b;
		}

		//---------------------------------------------------------------------------
		public void CopyTo(DataSource.Builder to)
		{
			// CopyTo pushes this builder's values into the target's properties.
			Name.CopyTo(to.Name);
			Type.CopyTo(to.Type);
		}

		//---------------------------------------------------------------------------
		public void Refine(DataSource.Builder by)
		{
			// Refine applies the values from by onto this builder's properties.
			Name.Refine(by.Name);
			Type.Refine(by.Type);
		}

		private bool ΞSetUp = false;
		private bool ΞValidated = false;
		private DataSource ΞResult;
		//-------------------------------------------------------------------
		private void DoValidate(DataSource value)
		{
			// Both Name and Type must be assigned. The builder's property is passed along with
			// each value.
			MustBeAssigned(value.Name, Name);
			MustBeAssigned(value.Type, Type);
		}
	}

	//===========================================================================
	// class Collection
	//===========================================================================
	public class Collection : Collection<DataSource>
	{
		//---------------------------------------------------------------------------
		private Collection(Item owner, Collection.Builder builder)
			: base(owner, builder)
		{ }

		//---------------------------------------------------------------------------
		public void CopyTo(Collection.Builder value)
		{
			// Each element is cloned under the owner of the target collection builder.
			var b = value.GetOwner();
			foreach(var e in this) value.Add(e.Clone(b));
		}
		
		//===============================================================
		// class Collection.Builder
		//===============================================================
		public new class Builder : CollectionBuilder<DataSource.Builder, DataSource>
		{
			/// <summary>
			/// The collection reports itself as unique, and items are keyed by Name.
			/// </summary>
			public override bool IsUnique => true;
			public Builder(ItemBuilder owner, string name) : base(owner, name) { }

			//---------------------------------------------------------------------------
			public override void Setup()
			{
				base.Setup();
			}
			
			//---------------------------------------------------------------------------
			public override void Validate(Collection<DataSource> value)
			{
				base.Validate(value);
			}
			
			//-------------------------------------------------------------------
			public new Collection Build(Item owner)
			{
				// A new collection is created on every call. It is not cached the way
				// DataSource.Builder.Build caches.
				return new Collection(owner, this);
			}
		}
	}

	//===========================================================================
	// class Parser
	//===========================================================================
	public class Parser : Parser<DataSource.Builder>
	{
		//---------------------------------------------------------------------------
		public Parser() : this(null, null)
		{ }

		//---------------------------------------------------------------------------
		public Parser(DataSource.Builder target, ItemBuilder owner) : base(target ?? new DataSource.Builder(owner))
		{ }

		//---------------------------------------------------------------------------
		public override bool ParseElement(XElement value, XElement e)
		{
			// Child elements match only in the parent element's namespace. For example, a Name
			// element in another namespace returns false.
			XNamespace ns = value.Name.Namespace;
			if(e.Name == ns + "Name")
			{
				// Element text becomes the value. Nothing is checked at parse time, and missing
				// values are caught later by DoValidate.
				_Target.Name.Value = e.Value;
				return true;
			}
			if(e.Name == ns + "Type")
			{
				_Target.Type.Value = e.Value;
				return true;
			}
			// Returning false leaves the element to the base parser.
			return false;
		}
		
		//---------------------------------------------------------------------------
		public override bool ParseAttribute(string name, string value)
		{
			string ns = null;
			// Any suffix after the first dot is split off. For example, "Type.x" gives name "Type"
			// and ns "x", which then throws below, while "Type" alone sets the value.
			int nsΞ = name == null ? -1 : name.IndexOf('.');
			if(nsΞ >= 0){ns = name.Substring(nsΞ + 1); name = name.Substring(0, nsΞ); } else ns = null;
			// A null name skips the split with index -1 and fails here.
			if(name == null) throw new ArgumentException("name");
			
			if(name == "Name")
			{
				if(ns != null) throw new ArgumentException("Bad name: {0}", name);
				_Target.Name.Value = value;
				return true;
			}
			if(name == "Type")
			{
				if(ns != null) throw new ArgumentException("Bad name: {0}", name);
				_Target.Type.Value = value;
				return true;
			}
			// Unknown attribute names are not an error. Returning false leaves them to the caller.
			return false;
		}
	}

	//---------------------------------------------------------------------------
	// class Serializer
	//---------------------------------------------------------------------------
	public class Serializer : ISerializer<DataSource>
	{
		//---------------------------------------------------------------------------
		public void Serialize(string name, DataSource value, XmlWriter w)
		{
			// Both properties are written as attributes, and the element section is empty, so the
			// result is a single element with no children.
			w.WriteStartElement(name);
			SerializeAttributes(value, w);
			SerializeElements(value, w);
			w.WriteEndElement();
		}

		//---------------------------------------------------------------------------
		protected void SerializeAttributes(DataSource value, XmlWriter w)
		{
			// Only properties marked Explicit in ΞInfo are written, so values that were not set
			// explicitly are left out of the XML.
			if(value[_ => _.Name].Explicit) w.WriteAttributeString("Name", value.Name);
			if(value[_ => _.Type].Explicit) w.WriteAttributeString("Type", value.Type);
		}
	
		//---------------------------------------------------------------------------
		protected void SerializeElements(DataSource value, XmlWriter w)
		{
		}
	}
	
	//---------------------------------------------------------------------------
	// class Designer
	//---------------------------------------------------------------------------
	public class Designer : DesignerBase
	{
		//---------------------------------------------------------------------------
		public Designer() : this(null)
		{ }

		//---------------------------------------------------------------------------
		public Designer(string caption)
		{
			// A null caption comes from the parameterless constructor.
			_Caption = caption;
		}
		
		//---------------------------------------------------------------------------
		static Guid ΞIconId = Guid.Parse("8945f7aa-d160-4b10-9f47-42742afeb765");
		/// <summary>
		/// The icon is identified by ΞIconId. The lambda gives the image bytes to Icon only when
		/// they are asked for.
		/// </summary>
		protected override Icon GetIcon() => new Icon(ΞIconId, () => Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAABAAAAAQCAYAAAAf8/9hAAAAsUlEQVR4XqWRMa7CMAyGv1SdPHGaMpe5QwsrvBPQ03AAJGAF3pCZXokpK1ReMqSNQXySJUd2fv22HTOEEBbAEWhR+EeJbxHpCvK0TdMwhubpG2YFROSJDQU/ktvBCxtKMuisGbz3FEaDWXPRquUkFRARV8YGw4W1g9v1nhTXm+67Mw7DQz+NkbqIucbkFapqCRww0NknHez+tpxPF/p9j0nqIO6hrlefC5gLswXsU+V63qODPDbieT0qAAAAAElFTkSuQmCC"));

		//---------------------------------------------------------------------------
		protected override string GetCaption() => Name != null ? Name.ToString() : "DataSource";

		/// <summary>
		/// These plain properties hold the editor's copy of Name and Type. They are not the
		/// DataSource values.
		/// </summary>
		[Browsable(true), Description("Имя источника данных")]
		public string Name { get; set; }

		[Browsable(true), Description("Имя типа")]
		public string Type { get; set; }

		//---------------------------------------------------------------------------
		public override bool LoadElement(IXmlElement value, IXmlElement e)
		{
			// Elements are matched by bare name, with no namespace check, unlike
			// Parser.ParseElement.
			if(e.Name == "Name")
			{
				Name = e.Value;
				return true;
			}
			if(e.Name == "Type")
			{
				Type = e.Value;
				return true;
			}
			return false;
		}
		
		//---------------------------------------------------------------------------
		public override bool LoadAttribute(string name, string value)
		{
			string ns = null;
			int nsΞ = name == null ? -1 : name.IndexOf('.');
			// The same dot split as Parser.ParseAttribute applies, so a suffixed Name or Type
			// throws and a null name throws.
			if(nsΞ >= 0){ns = name.Substring(nsΞ + 1); name = name.Substring(0, nsΞ); } else ns = null;
			if(name == null) throw new ArgumentException("name");
			
			if(name == "Name")
			{
				if(ns != null) throw new ArgumentException("Bad name: {0}", name);
				Name = value;
				return true;
			}
			if(name == "Type")
			{
				if(ns != null) throw new ArgumentException("Bad name: {0}", name);
				Type = value;
				return true;
			}
			// Attributes other than Name and Type are left to the caller.
			return false;
		}
	}

	//---------------------------------------------------------------------------
	// class CollectionDesigner
	//---------------------------------------------------------------------------
	public class CollectionDesigner : CollectionDesignerBase<DataSource.Designer>
	{
		//---------------------------------------------------------------------------
		public CollectionDesigner() : this(null)
		{ }

		//---------------------------------------------------------------------------
		public CollectionDesigner(string caption)
		{
			// The caption is stored as given. A null value comes from the parameterless
			// constructor.
			_Caption = caption;
		}
		
		//---------------------------------------------------------------------------
		static Guid ΞIconId = Guid.Parse("e7a86b57-d699-4a0c-9518-2a6f72fa4bd3");
		/// <summary>
		/// The collection designer uses its own icon id with the same lazily supplied image bytes.
		/// </summary>
		protected override Icon GetIcon() => new Icon(ΞIconId, () => Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAABAAAAAQCAYAAAAf8/9hAAAAsUlEQVR4XqWRMa7CMAyGv1SdPHGaMpe5QwsrvBPQ03AAJGAF3pCZXokpK1ReMqSNQXySJUd2fv22HTOEEBbAEWhR+EeJbxHpCvK0TdMwhubpG2YFROSJDQU/ktvBCxtKMuisGbz3FEaDWXPRquUkFRARV8YGw4W1g9v1nhTXm+67Mw7DQz+NkbqIucbkFapqCRww0NknHez+tpxPF/p9j0nqIO6hrlefC5gLswXsU+V63qODPDbieT0qAAAAAElFTkSuQmCC"));
	}
}
#endregion
}
