//!!! DO NOT EDIT. Auto-generated file.

using System;
using System.Collections.Generic;

using System.Runtime.Serialization;
using System.Xml;
using System.Xml.Linq;
using System.Linq.Expressions;
using System.ComponentModel;

namespace Ragtime.Metadata
{
	[DataContract]
	public class Index : FieldNames, IHasName
	{
		protected Index(Item owner, Ragtime.Metadata.Collection collection, string key, int index) : base(owner, collection, key, index) { }

		[DataMember]
		public string Name { get { return ΞName; } protected set { ΞName = value; } }
		string ΞName;
		[DataMember]
		public bool Unique { get { return ΞUnique; } protected set { ΞUnique = value; } }
		bool ΞUnique;
		public IPropertyInfo this [ Expression<Func<Index, object>> propertySelector ] { get { return ΞInfo.Get<Index>(propertySelector); } }


		public Builder Clone(ItemBuilder owner = null)
		{
			Index.Builder b = new Index.Builder(owner);
			b.BasedOn = this;
			CopyTo(b);
			return b;
		}

		public Builder Clone(ItemBuilder owner, Action<Builder> init)
		{
			Index.Builder b = Clone(owner);
			init(b);
			return b;
		}


		public void CopyTo(Builder value)
		{
			base.CopyTo(value);
			value.Name.Value = Name;
			value.Unique.Value = Unique;
		}


		protected override Item GetChildItem(string name)
		{
			Item b;
			string d;
			switch (name)
			{
				default: return null;
			}
		}


		protected override Metadata.Collection GetChildCollection(string name)
		{
			string b;
			switch (name)
			{
				default: return null;
			}
		}


		public class Builder : FieldNames.Builder, IItemBuilder<Index.Builder, Index>
		{
			public Builder(ItemBuilder owner) : base(owner) { }
			public Builder(ItemBuilder owner, Action<Builder> init) : this(owner) { init(this); }

			new public Index BasedOn { get { return base.BasedOn as Index; } set { base.BasedOn = value; } }

			protected override string GetTitle() => "Index(" + Name.Value + ")";

			Index ΞResult;

			public override string GetKey() => Name.Value;
			public Index Build(Item owner, Ragtime.Metadata.Collection collection, int index)
			{
				if (ΞResult == null)
				{
					Setup();
					ΞResult = new Index(owner, collection, GetKey(), index);
					ΞResult._Position = _Position;
					Populate(ΞResult);
					Validate(ΞResult);
				}
				return ΞResult;
			}


			public Property<string> Name { get; private set; } = new Property<string>("Name");
			public Property<bool> Unique { get; private set; } = new Property<bool>("Unique");


			public void Populate(Index result)
			{
				base.Populate(result);
				result.Name = Name.Value;
				result.ΞInfo.Set(Name);
				result.Unique = Unique.Value;
				result.ΞInfo.Set(Unique);
			}


			bool ΞSetUp;
			public void Setup()
			{
				if (ΞSetUp) return;
				ΞSetUp = true;
				base.Setup();
				DoSetup();
			}


			bool ΞValidated;
			public void Validate(Index value)
			{
				if (ΞValidated) return;
				ΞValidated = true;
				base.Validate(value);
				DoValidate(value);
			}


			public Index.Builder Clone(ItemBuilder owner = null)
			{
				Index.Builder b = new Index.Builder(owner ?? this);
				CopyTo(b);
				return b;
			}


			public void CopyTo(Index.Builder to)
			{
				base.CopyTo(to);
				Name.CopyTo(to.Name);
				Unique.CopyTo(to.Unique);
			}


			public void Refine(Index.Builder by)
			{
				base.Refine(by);
				Name.Refine(by.Name);
				Unique.Refine(by.Unique);
			}




			void DoSetup()
			{
				Required.Value = true;
			}


			void DoValidate(Index value)
			{
				MustBeAssigned(value.Name, Name);
			}

		}


		public new class Collection : Metadata.Collection<Index>
		{
			Collection(Item owner, Builder builder) : base(owner, builder) { }

			public void CopyTo(Collection.Builder value)
			{
				ItemBuilder b = value.GetOwner();
				foreach (Index e in this)
					value.Add(e.Clone(b));
			}

			public new class Builder : CollectionBuilder<Index.Builder, Index>
			{
				public override bool IsUnique => true;
				public Builder(ItemBuilder owner, string name) : base(owner, name) { }

				public override void Setup()
				{
					base.Setup();
				}


				public override void Validate(Metadata.Collection<Index> value)
				{
					base.Validate(value);
				}


				public Collection Build(Item owner)
				{
					return new Collection(owner, this);
				}

			}
		}



		public class Parser : Metadata.Parser<Index.Builder>
		{
			public Parser() : this(null, null) { }
			public Parser(Index.Builder target, ItemBuilder owner) : base(target ?? new Index.Builder(owner)) { _Base = new FieldNames.Parser(_Target, owner); }
			FieldNames.Parser _Base;

			public override bool ParseElement(XElement value, XElement e)
			{
				if (_Base.ParseElement(value, e))
					return true;
				XNamespace ns = value.Name.Namespace;
				if (e.Name == ns+"Name")
				{
					_Target.Name.Value = e.Value;
					return true;
				}
				if (e.Name == ns+"Unique")
				{
					_Target.Unique.Value = ParseBool(e.Value);
					return true;
				}
				return false;
			}

			public override bool ParseAttribute(string name, string value)
			{
				if (_Base.ParseAttribute(name, value))
					return true;
				string tail = null;
				int j = name == null ? -1 : name.IndexOf('.');
				if (j >= 0)
				{
					tail = name.Substring(j+1);
					name = name.Substring(0, j);
				}
				else
					tail = null;
				if (name == null) throw new ArgumentException("name");
				bool complete = tail == null;
				switch (name)
				{
					case "Name":
						if (tail != null) throw new ArgumentException("Bad name: {0}", name);
						_Target.Name.Value = value;
						return true;
					case "Unique":
						if (tail != null) throw new ArgumentException("Bad name: {0}", name);
						_Target.Unique.Value = ParseBool(value);
						return true;
				}
				return false;
			}

		}


		public class Serializer : FieldNames.Serializer, ISerializer<Index>
		{
			public void Serialize(string name, Index value, XmlWriter w)
			{
				w.WriteStartElement(name);
				SerializeAttributes(value, w);
				SerializeElements(value, w);
				w.WriteEndElement();
			}

			protected void SerializeAttributes(Index value, XmlWriter w)
			{
				base.SerializeAttributes(value, w);
				if (value[_ => _.Name].Explicit)
					w.WriteAttributeString("Name", value.Name);
				if (value[_ => _.Unique].Explicit)
					w.WriteAttributeString("Unique", XmlConvert.ToString(value.Unique));
			}

			protected void SerializeElements(Index value, XmlWriter w)
			{
				base.SerializeElements(value, w);
			}
		}



		public new class Designer : FieldNames.Designer
		{
			static Guid ΞIconId = Guid.Parse("434c7bc1-fb11-4662-99f6-4b46d023c2eb");

			public Designer() : this(null) { }
			public Designer(string caption) { _Caption = caption; }
			protected override Design.Icon GetIcon() => new Design.Icon(ΞIconId, () => Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAABAAAAAQCAYAAAAf8/9hAAAACXBIWXMAAA7EAAAOxAGVKw4bAAAAfElEQVR4XtVTQQoDIAyzpRd9m8/1bfbY4aBzM04nnhaoQhKiSCQzCzcQVZ0lUErpg2gHzbzclpzza9ZAL7tQSnnOGuiTQaf3K3eAbhAATiLgaq3A8Ui0x4sxOrHVOJzjXwO+NVamRt9R2waYqh5XueG4yg7xev4G9F5/5wfPgETG9l+BwQAAAABJRU5ErkJggg=="));
			protected override string GetCaption() => Name?.ToString() ?? "Index";

			[Browsable(true), Description("Наименование")] 
			public string Name { get; set; }
			[Browsable(true), Description("Дубликаты допускаются?")] 
			public bool Unique { get; set; }


			public override bool LoadElement(Microsoft.Language.Xml.IXmlElement value, Microsoft.Language.Xml.IXmlElement e)
			{
				if (base.LoadElement(value, e))
					return true;
				if (e.Name == "Name")
				{
					Name = e.Value;
					return true;
				}

				if (e.Name == "Unique")
				{
					Unique = Metadata.Parser<Index.Builder>.ParseBool(e.Value);
					return true;
				}

				return false;
			}

			public override bool LoadAttribute(string name, string value)
			{
				if (base.LoadAttribute(name, value))
					return true;
				string tail = null;
				int j = name == null ? -1 : name.IndexOf('.');
				if (j >= 0)
				{
					tail = name.Substring(j+1);
					name = name.Substring(0, j);
				}
				else
					tail = null;
				if (name == null) throw new ArgumentException("name");
				bool complete = tail == null;
				switch (name)
				{
					case "Name":
						if (tail != null) throw new ArgumentException("Bad name: {0}", name);
						Name = value;
						return true;
					case "Unique":
						if (tail != null) throw new ArgumentException("Bad name: {0}", name);
						Unique = Metadata.Parser<Index.Builder>.ParseBool(value);
						return true;
				}
				return false;
			}
		}


		public class CollectionDesigner : Design.CollectionDesignerBase<Index.Designer>
		{
			static Guid ΞIconId = Guid.Parse("275a3649-deb6-45e4-b922-6849dadd13e7");

			public CollectionDesigner() : this(null) { }
			public CollectionDesigner(string caption) { _Caption = caption; }
			protected override Design.Icon GetIcon() => new Design.Icon(ΞIconId, () => Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAABAAAAAQCAYAAAAf8/9hAAAACXBIWXMAAA7EAAAOxAGVKw4bAAAAfElEQVR4XtVTQQoDIAyzpRd9m8/1bfbY4aBzM04nnhaoQhKiSCQzCzcQVZ0lUErpg2gHzbzclpzza9ZAL7tQSnnOGuiTQaf3K3eAbhAATiLgaq3A8Ui0x4sxOrHVOJzjXwO+NVamRt9R2waYqh5XueG4yg7xev4G9F5/5wfPgETG9l+BwQAAAABJRU5ErkJggg=="));
		}

	}
}
