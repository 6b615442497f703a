/*
 * Defines a documentation item that holds optional Summary and Remarks text, along with the types
 * that read, build, copy, write and edit it. Parser fills a Documentation.Builder from XML child
 * elements or attributes. Builder.Build then creates the item once, copying each text and its
 * explicit flag into ΞInfo. Serializer later writes back only the texts whose flag is explicit.
 * Clone and CopyTo turn an item or a builder back into a new builder, and Designer loads the same
 * two names into plain editable properties.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Runtime.Serialization;
using System.Xml;
using System.Xml.Linq;
using System.Reflection;
using Microsoft.Language.Xml;
using Ragtime.Metadata;
using Ragtime.Metadata.Design;

namespace Ragtime.Metadata
{
#region Documentation
//===========================================================================
// class Documentation
//===========================================================================
[DataContractAttribute]
public class Documentation
	: Item, IDocumentation, IDocumentationBase
{
	/// <summary>
	/// True when either text is non-empty; both null or empty means nothing is documented.
	/// </summary>
	public bool Assigned
	{ get { return 
		Ragtime.Utils.IsNotNullOrEmpty(Summary) ||
		Ragtime.Utils.IsNotNullOrEmpty(Remarks); } }


	/// <summary>
	/// Holds explicit flags per property, read by the serializer.
	/// </summary>
	protected PropertyInfo ΞInfo = new PropertyInfo();
	
	//---------------------------------------------------------------------------
	protected Documentation(Item owner, Ragtime.Metadata.Collection collection, string key, int index)
		: base(owner, collection, key, index)
	{ }

	/// <summary>
	/// The setter is protected, so after construction only code inside this class and its nested
	/// types, here Builder.Populate, can assign the text.
	/// </summary>
	[DataMemberAttribute]
	public string Summary
	{
		// Returns the raw backing field, which stays null until Builder.Populate assigns it.
		get { return ΞSummary; }
		protected set { ΞSummary = value; }
	}

	[DataMemberAttribute]
	public string Remarks
	{
		// Returns the raw backing field, which stays null until Builder.Populate assigns it.
		get { return ΞRemarks; }
		protected set { ΞRemarks = value; }
	}

	/// <summary>
	/// Both fields start as null, which Assigned treats the same as an empty string.
	/// </summary>
	string ΞSummary, ΞRemarks;
	
	//---------------------------------------------------------------------------
	public IPropertyInfo this[Expression<Func<Documentation, object>> propertySelector]
	{
		// Serializer uses this indexer to decide whether to write each text. It returns whatever
		// flags Builder.Populate stored for the selected property.
		get { return ΞInfo.Get(propertySelector); }
	}

	//---------------------------------------------------------------------------
	public Documentation.Builder Clone(ItemBuilder owner = null)
	{
		// The new builder gets the requested owner, which may be null here because this overload,
		// unlike Builder.Clone, does not default it.
		var b = new Documentation.Builder(owner);
		// BasedOn records the item the builder came from; the copied texts do not depend on it.
		b.BasedOn = this;
		CopyTo(b);
		return b;
	}

	//---------------------------------------------------------------------------
	public Documentation.Builder Clone(ItemBuilder owner, Action<Documentation.Builder> init)
	{
		// init runs after copying so it can override the copied texts.
		var b = Clone(owner); init(b); return b;
	}

	//---------------------------------------------------------------------------
	public void CopyTo(Documentation.Builder value)
	{
		// Only the text values are copied; the flags held in ΞInfo are not read here.
		value.Summary.Value = Summary;
		value.Remarks.Value = Remarks;
	}
	
	//---------------------------------------------------------------------------
	protected override Item GetChildItem(string name)
	{
		// Documentation has no named child items, so every name falls through to null.
		switch(name)
		{
			default: return null;
		}
	}
	
	//---------------------------------------------------------------------------
	protected override Ragtime.Metadata.Collection GetChildCollection(string name)
	{
		// Documentation has no named child collections either, so every lookup returns null.
		switch(name)
		{
			default: return null;
		}
	}

	//===========================================================================
	// class Builder
	//===========================================================================
	public class Builder : ItemBuilder, IItemBuilder<Builder, Documentation>
	{
		public Documentation BasedOn;
		/// <summary>
		/// The property name matches the XML name used by Parser and Serializer.
		/// </summary>
		public Property<string> Summary { get; private set; } = new Property<string>("Summary");
		public Property<string> Remarks { get; private set; } = new Property<string>("Remarks");
		
		//---------------------------------------------------------------------------
		public void Populate(IDocumentation source)
		{
			// Fills the builder from any IDocumentation source, such as an already built item.
			Summary.Value = source.Summary;
			Remarks.Value = source.Remarks;
		}

		/// <summary>
		/// GetKey is not overridden here, so the key passed on Build comes from the base builder.
		/// </summary>
		public Builder(ItemBuilder owner) : base(owner) { }
		/// <summary>
		/// init runs after both properties exist, so it can set their values directly.
		/// </summary>
		public Builder(ItemBuilder owner, Action<Builder> init)
			: this(owner)
		{ init(this); }
		protected override string GetTitle() => "Documentation";
		
		//---------------------------------------------------------------------------
		public Documentation Build(Item owner, Ragtime.Metadata.Collection collection, int index)
		{
			// Memoized: the first call builds and later calls return the same instance regardless
			// of arguments.
			if(ΞResult == null)
			{
				Setup();
				// The key comes from the base builder, while the owner, collection and index are
				// the first call's arguments.
				ΞResult = new Documentation(owner, collection, GetKey(), index);
				// Carries the builder's position over to the built item.
				ΞResult._Position = _Position;
				// Copies values and their explicit flags into the item before validation.
				Populate(ΞResult);
				// Validation comes after Populate, so it sees the final texts.
				Validate(ΞResult);
			}
			return ΞResult;
		}

		//---------------------------------------------------------------------------
		public void Populate(Documentation result)
		{
			result.Summary = Summary.Value;
			// Stores the Property object itself in ΞInfo, which is how Explicit later reflects the
			// builder's state.
			result.ΞInfo.Set(Summary);
			result.Remarks = Remarks.Value;
			result.ΞInfo.Set(Remarks);
		}

		//---------------------------------------------------------------------------
		public void Setup()
		{
			// Guard flag: every call after the first returns immediately.
			if(ΞSetUp) return;
			ΞSetUp = true;
		}

		//-------------------------------------------------------------------
		public void Validate(Documentation value)
		{
			// Guard flag: only the first call marks the builder as validated, whichever item is
			// passed.
			if(ΞValidated) return;
			ΞValidated = true;
		}
		
		//---------------------------------------------------------------------------
		public Documentation.Builder Clone(ItemBuilder owner = null)
		{
			// Defaults the owner to this builder when none is given.
			var b = new Documentation.Builder(owner ?? this);
			// Copies through Property.CopyTo, which hands over each Property's state rather than
			// only the plain text as the item's CopyTo does.
			CopyTo(b);
			return b;
		}

		//---------------------------------------------------------------------------
		public void CopyTo(Documentation.Builder to)
		{
			Summary.CopyTo(to.Summary);
			Remarks.CopyTo(to.Remarks);
		}

		//---------------------------------------------------------------------------
		public void Refine(Documentation.Builder by)
		{
			// Each property is refined by the matching property of the other builder, in the same
			// Summary-then-Remarks order.
			Summary.Refine(by.Summary);
			Remarks.Refine(by.Remarks);
		}

		private bool ΞSetUp = false;
		private bool ΞValidated = false;
		private Documentation ΞResult;
	}

	//===========================================================================
	// class Collection
	//===========================================================================
	public class Collection : Collection<Documentation>
	{
		//---------------------------------------------------------------------------
		private Collection(Item owner, Collection.Builder builder)
			: base(owner, builder)
		{ }

		//---------------------------------------------------------------------------
		public void CopyTo(Collection.Builder value)
		{
			// Clones each element under the target builder's owner.
			var b = value.GetOwner();
			// Every clone shares the target builder's owner and is appended in source order.
			foreach(var e in this) value.Add(e.Clone(b));
		}
		
		//===============================================================
		// class Collection.Builder
		//===============================================================
		public new class Builder : CollectionBuilder<Documentation.Builder, Documentation>
		{
			/// <summary>
			/// Uniqueness is not overridden here, unlike the DataSource collection.
			/// </summary>
			public Builder(ItemBuilder owner, string name) : base(owner, name) { }

			//---------------------------------------------------------------------------
			public override void Setup()
			{
				base.Setup();
			}
			
			//---------------------------------------------------------------------------
			public override void Validate(Collection<Documentation> value)
			{
				base.Validate(value);
			}
			
			//-------------------------------------------------------------------
			public new Collection Build(Item owner)
			{
				// Unlike Documentation.Builder.Build, this is not memoized: each call creates a
				// new collection.
				return new Collection(owner, this);
			}
		}
	}

	//===========================================================================
	// class Parser
	//===========================================================================
	public class Parser : Parser<Documentation.Builder>
	{
		//---------------------------------------------------------------------------
		public Parser() : this(null, null)
		{ }

		//---------------------------------------------------------------------------
		public Parser(Documentation.Builder target, ItemBuilder owner) : base(target ?? new Documentation.Builder(owner))
		{ }

		//---------------------------------------------------------------------------
		public override bool ParseElement(XElement value, XElement e)
		{
			// Child names are matched in the parent element's namespace, so a Summary element in
			// another namespace is not recognised.
			XNamespace ns = value.Name.Namespace;
			if(e.Name == ns + "Summary")
			{
				// XElement.Value joins all descendant text, so any markup nested inside Summary is
				// flattened to plain text.
				_Target.Summary.Value = e.Value;
				return true;
			}
			if(e.Name == ns + "Remarks")
			{
				_Target.Remarks.Value = e.Value;
				return true;
			}
			// False tells the caller that this element was not consumed.
			return false;
		}
		
		//---------------------------------------------------------------------------
		public override bool ParseAttribute(string name, string value)
		{
			// A dotted name is split into base and suffix, and a suffix on a known attribute
			// throws. A null name is treated as Summary, so an unnamed value lands in Summary.
			string ns = null;
			// For example, "Summary.x" gives nsΞ 7, base name "Summary" and suffix "x", which then
			// throws. "Remarks" has no dot, so nsΞ is -1.
			int nsΞ = name == null ? -1 : name.IndexOf('.');
			if(nsΞ >= 0){ns = name.Substring(nsΞ + 1); name = name.Substring(0, nsΞ); } else ns = null;
			if(name == null) name = "Summary";
			
			if(name == "Summary")
			{
				// Any suffix is rejected for this attribute, even an empty one as in "Summary.".
				if(ns != null) throw new ArgumentException("Bad name: {0}", name);
				_Target.Summary.Value = value;
				return true;
			}
			if(name == "Remarks")
			{
				if(ns != null) throw new ArgumentException("Bad name: {0}", name);
				_Target.Remarks.Value = value;
				return true;
			}
			return false;
		}
	}

	//---------------------------------------------------------------------------
	// class Serializer
	//---------------------------------------------------------------------------
	public class Serializer : ISerializer<Documentation>
	{
		//---------------------------------------------------------------------------
		public void Serialize(string name, Documentation value, XmlWriter w)
		{
			// XmlWriter requires attributes to be written before any child content, hence this
			// order.
			w.WriteStartElement(name);
			SerializeAttributes(value, w);
			SerializeElements(value, w);
			w.WriteEndElement();
		}

		//---------------------------------------------------------------------------
		protected void SerializeAttributes(Documentation value, XmlWriter w)
		{
			// Writes only explicitly set texts, and only as attributes.
			if(value[_ => _.Summary].Explicit) w.WriteAttributeString("Summary", value.Summary);
			if(value[_ => _.Remarks].Explicit) w.WriteAttributeString("Remarks", value.Remarks);
		}
	
		//---------------------------------------------------------------------------
		protected void SerializeElements(Documentation value, XmlWriter w)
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
		static Guid ΞIconId = Guid.Parse("12e7a9df-3e90-453a-a6f5-1876aacf7f24");
		/// <summary>
		/// Fixed icon identity with a lazily decoded image.
		/// </summary>
		protected override Icon GetIcon() => new Icon(ΞIconId, () => Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAABAAAAAQCAYAAAAf8/9hAAAACXBIWXMAAA7EAAAOxAGVKw4bAAAAqklEQVR4Xu2TsQ3CMBBFf5ArL+AtUnqKNEDHLjQWpeUy9CSUQJMhLLJANmABy6KwZHKFpXRWcEPBa77O0r3ifFfFGFFC5b0vMjCKpmnwDcMwgKXifntgDbv9FsQGBfyK4C9gy39NdJce4/hEe24RQsgLaKOItJX9tYO1Fkop1HWdFVSLOlJM0wRjDIQQJwDHVTOQUkJr/Z6bD5zz1JyHzpou0zn3mlOmtxwfbsA79eNANRsAAAAASUVORK5CYII="));

		/// <summary>
		/// Browsable exposes the property for editing in a property grid.
		/// </summary>
		[Browsable(true), Description("Краткое описание")]
		public string Summary { get; set; }

		[Browsable(true), Description("Подробное описание")]
		public string Remarks { get; set; }

		//---------------------------------------------------------------------------
		public override bool LoadElement(IXmlElement value, IXmlElement e)
		{
			// Unlike Parser, names are compared as plain strings with no namespace.
			if(e.Name == "Summary")
			{
				Summary = e.Value;
				return true;
			}
			if(e.Name == "Remarks")
			{
				Remarks = e.Value;
				return true;
			}
			return false;
		}
		
		//---------------------------------------------------------------------------
		public override bool LoadAttribute(string name, string value)
		{
			string ns = null;
			int nsΞ = name == null ? -1 : name.IndexOf('.');
			if(nsΞ >= 0){ns = name.Substring(nsΞ + 1); name = name.Substring(0, nsΞ); } else ns = null;
			// A null name maps to Summary, as it does in Parser.ParseAttribute.
			if(name == null) name = "Summary";
			
			if(name == "Summary")
			{
				if(ns != null) throw new ArgumentException("Bad name: {0}", name);
				Summary = value;
				return true;
			}
			if(name == "Remarks")
			{
				if(ns != null) throw new ArgumentException("Bad name: {0}", name);
				Remarks = value;
				return true;
			}
			// Unknown names are left for the caller to handle.
			return false;
		}
	}
}
#endregion
}
