using System;
using System.ComponentModel;
using Microsoft.Language.Xml;
using Ragtime.Metadata.Design;

namespace Ragtime.Metadata
{
	public partial class Config
	{
		// =========================================================================
		// Config/Designer
		// -------------------------------------------------------------------------
		public partial class Designer : DesignerBase, IDesignObject
		{
			public Designer() : this(null)
			{
			}

			public Designer(string caption)
			{
				_Caption = caption;
				_Children.Add(ΞUi);
				_Children.Add(ΞStorage);
				_Children.Add(ΞDoc);
				_Children.Add(ΞSecurity);
				_Children.Add(ΞKey);
				_Children.Add(ΞRootFieldGroups);
				_Children.Add(ΞFields);
				_Children.Add(ΞChildren);
			}
			protected override string GetCaption() => "Config: " + (Name ?? "?");
			IDesignNode IDesignObject.Node { get => this; }

			MetadataUi.Designer ΞUi = new MetadataUi.Designer("Ui");
			TableStorage.Designer ΞStorage = new TableStorage.Designer("Storage");
			Documentation.Designer ΞDoc = new Documentation.Designer("Doc");
			Security.Designer ΞSecurity = new Security.Designer("Security");
			FieldNames.Designer ΞKey = new FieldNames.Designer("Key");
			FieldGroup.CollectionDesigner ΞRootFieldGroups = new FieldGroup.CollectionDesigner("RootFieldGroups");
			Field.CollectionDesigner ΞFields = new Field.CollectionDesigner("Fields");
			DataClass.CollectionDesigner ΞChildren = new DataClass.CollectionDesigner("Children");

			[Description("Id")]
			[Browsable(true)]
			public Guid Id { get; set; }

			[Description("Имя БД")]
			[Browsable(true)]
			public string DbName { get; set; }

			[Description("Пространство имен")]
			[Browsable(true)]
			public string Namespace { get; set; }

			[Description("Класс (как часть пространства имен)")]
			[Browsable(true)]
			public string Class { get; set; }

			[Description("Наименование")]
			[Browsable(true)]
			public string Name { get; set; }

			[Description("Наименование во множественном числе. Если не указано - то сгенерируется автоматически прибавлением к наименованию буквы `s`")]
			[Browsable(true)]
			public string NamePlural { get; set; }

			[Description("Визуальная группа. Члены разделены прямым слешом (/)")]
			[Browsable(true)]
			public string Group { get; set; }

			[Description("Только на сервере")]
			[Browsable(true)]
			public bool Internal { get; set; }

			[Description("Доступен на уровне пользователя")]
			[Browsable(true)]
			public bool CanBeUser { get; set; }

			// разбор совпавших элементов ****************************************
			//    вернул true - элемент был разобран *********************************************
			public override bool LoadElement(IXmlElement value, IXmlElement e)
			{
				// разбираем все известные элементы
				if(e.Name == "Id")
				{
					Id = Parser.ParseGuid(e.Value);
					return true;
				}
				else if(e.Name == "DbName")
				{
					DbName = e.Value;
					return true;
				}
				else if(e.Name == "Namespace")
				{
					Namespace = e.Value;
					return true;
				}
				else if(e.Name == "Class")
				{
					Class = e.Value;
					return true;
				}
				else if(e.Name == "Name")
				{
					Name = e.Value;
					return true;
				}
				else if(e.Name == "NamePlural")
				{
					NamePlural = e.Value;
					return true;
				}
				else if(e.Name == "Group")
				{
					Group = e.Value;
					return true;
				}
				else if(e.Name == "Ui")
				{
					ΞUi.Load(e);
					return true;
				}
				else if(e.Name == "Storage")
				{
					ΞStorage.Load(e);
					return true;
				}
				else if(e.Name == "Doc")
				{
					ΞDoc.Load(e);
					return true;
				}
				else if(e.Name == "Internal")
				{
					Internal = Parser.ParseBool(e.Value);
					return true;
				}
				else if(e.Name == "Security")
				{
					ΞSecurity.Load(e);
					return true;
				}
				else if(e.Name == "Key")
				{
					ΞKey.Load(e);
					return true;
				}
				else if(e.Name == "CanBeUser")
				{
					CanBeUser = Parser.ParseBool(e.Value);
					return true;
				}
				else if(e.Name == "FieldGroup")
				{
					ΞRootFieldGroups.Append().Load(e);
					return true;
				}
				else if(e.Name == "Field")
				{
					ΞFields.Append().Load(e);
					return true;
				}
				else if(e.Name == "DataClass")
				{
					ΞChildren.Append().Load(e);
					return true;
				}
				// ничего не разобрали
				return false;
			}

			// разбор совпавшего атрибута *********************************************
			//    вернул true - атрибут был разобран *********************************************
			public override bool LoadAttribute(string name, string value)
			{
				string selector = null;
				var i = name?.IndexOf('.') ?? -1;
				if(i >= 0)
				{
					selector = name.Substring(i + 1);
					name = name.Substring(0, i);
				}
				else selector = null;

				if(name == null) throw new ArgumentException("name");

				if(name == "Id")
				{
					if(selector != null) throw new ArgumentException("Bad name: {0}", name);
					Id = Parser.ParseGuid(value);
					return true;
				}
				else if(name == "DbName")
				{
					if(selector != null) throw new ArgumentException("Bad name: {0}", name);
					DbName = value;
					return true;
				}
				else if(name == "Namespace")
				{
					if(selector != null) throw new ArgumentException("Bad name: {0}", name);
					Namespace = value;
					return true;
				}
				else if(name == "Class")
				{
					if(selector != null) throw new ArgumentException("Bad name: {0}", name);
					Class = value;
					return true;
				}
				else if(name == "Name")
				{
					if(selector != null) throw new ArgumentException("Bad name: {0}", name);
					Name = value;
					return true;
				}
				else if(name == "NamePlural")
				{
					if(selector != null) throw new ArgumentException("Bad name: {0}", name);
					NamePlural = value;
					return true;
				}
				else if(name == "Group")
				{
					if(selector != null) throw new ArgumentException("Bad name: {0}", name);
					Group = value;
					return true;
				}
				else if(name == "Ui")
				{
					ΞUi.LoadAttribute(selector, value);
					return true;
				}
				else if(name == "Storage")
				{
					ΞStorage.LoadAttribute(selector, value);
					return true;
				}
				else if(name == "Doc")
				{
					ΞDoc.LoadAttribute(selector, value);
					return true;
				}
				else if(name == "Internal")
				{
					if(selector != null) throw new ArgumentException("Bad name: {0}", name);
					Internal = Parser.ParseBool(value);
					return true;
				}
				else if(name == "Security")
				{
					ΞSecurity.LoadAttribute(selector, value);
					return true;
				}
				else if(name == "Key")
				{
					ΞKey.LoadAttribute(selector, value);
					return true;
				}
				else if(name == "CanBeUser")
				{
					if(selector != null) throw new ArgumentException("Bad name: {0}", name);
					CanBeUser = Parser.ParseBool(value);
					return true;
				}
				// неизвестный атрибут
				return false;
			}
		}
	}
}
