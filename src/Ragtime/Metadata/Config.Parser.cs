/*
 * Reads a Config from XML into a Config.Builder. ParseElement handles child elements, and
 * ParseAttribute handles attributes, including dotted names that are routed to nested parsers.
 * Scalars are written into the target's Property values. Nested single parts are parsed into the
 * existing nested builders, and each FieldGroup, Field or DataClass element becomes a new item
 * builder added to the matching collection. Names it does not recognise return false and are left
 * to the caller.
 */
using System;
using System.Xml.Linq;

namespace Ragtime.Metadata
{
	public partial class Config
	{
		// =========================================================================
		// Parser
		// -------------------------------------------------------------------------
		public partial class Parser : Metadata.Parser<Config.Builder>
		{
			public Parser() : this(null, null)
			{
			}

			/// <summary>
			/// With no target, a new builder owned by `owner` is parsed into. The parameterless
			/// constructor therefore gives a builder with a null owner.
			/// </summary>
			public Parser(Config.Builder target, ItemBuilder owner) : base(target ?? new Config.Builder(owner))
			{
			}

			public override bool ParseElement(XElement value, XElement e)
			{
				// пространство имен из заданного элемента
				var ns = value.Name.Namespace;
				// разбираем все известные элементы
				if(e.Name == ns + "Id")
				{
					_Target.Id.Value = ParseGuid(e.Value);
					return true;
				}
				else if(e.Name == ns + "DbName")
				{
					_Target.DbName.Value = e.Value;
					return true;
				}
				else if(e.Name == ns + "Namespace")
				{
					_Target.Namespace.Value = e.Value;
					return true;
				}
				else if(e.Name == ns + "Class")
				{
					_Target.Class.Value = e.Value;
					return true;
				}
				else if(e.Name == ns + "Name")
				{
					_Target.Name.Value = e.Value;
					return true;
				}
				else if(e.Name == ns + "NamePlural")
				{
					_Target.NamePlural.Value = e.Value;
					return true;
				}
				else if(e.Name == ns + "Group")
				{
					_Target.Group.Value = e.Value;
					return true;
				}
				else if(e.Name == ns + "Ui")
				{
					// The nested parser targets the Ui builder that already exists, so parsed
					// values go into it instead of replacing it. _Target becomes the owner of
					// anything it creates.
					new MetadataUi.Parser(_Target.Ui, _Target).Parse(e);
					return true;
				}
				else if(e.Name == ns + "Storage")
				{
					new TableStorage.Parser(_Target.Storage, _Target).Parse(e);
					return true;
				}
				else if(e.Name == ns + "Doc")
				{
					new Documentation.Parser(_Target.Doc, _Target).Parse(e);
					return true;
				}
				else if(e.Name == ns + "Internal")
				{
					_Target.Internal.Value = ParseBool(e.Value);
					return true;
				}
				else if(e.Name == ns + "Security")
				{
					new Security.Parser(_Target.Security, _Target).Parse(e);
					return true;
				}
				else if(e.Name == ns + "Key")
				{
					new FieldNames.Parser(_Target.Key, _Target).Parse(e);
					return true;
				}
				else if(e.Name == ns + "CanBeUser")
				{
					_Target.CanBeUser.Value = ParseBool(e.Value);
					return true;
				}
				else if(e.Name == ns + "FieldGroup")
				{
					// A null target makes the FieldGroup parser create a fresh builder for each
					// element. Each matching element adds exactly one item.
					_Target.RootFieldGroups.Add(new FieldGroup.Parser(null, _Target).Parse(e));
					return true;
				}
				else if(e.Name == ns + "Field")
				{
					_Target.Fields.Add(new Field.Parser(null, _Target).Parse(e));
					return true;
				}
				else if(e.Name == ns + "DataClass")
				{
					_Target.Children.Add(new DataClass.Parser(null, _Target).Parse(e));
					return true;
				}
				// ничего не разобрали
				return false;
			}

			// разбор указанного атрибута и его значения.
			//    вернул true - атрибут был разобран *********************************************
			public override bool ParseAttribute(string name, string value)
			{
				string selector = null;
				// Splits at the first dot. For example, "Ui.Caption" becomes name "Ui" with
				// selector "Caption", and "Ui.A.B" passes "A.B" down to be split again. A null
				// name gives -1 here and then throws below.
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
					// Scalar properties take no selector, so an attribute like "Id.X" throws
					// instead of being ignored.
					if(selector != null) throw new ArgumentException("Bad name: {0}", name);
					_Target.Id.Value = ParseGuid(value);
					return true;
				}
				else if(name == "DbName")
				{
					if(selector != null) throw new ArgumentException("Bad name: {0}", name);
					_Target.DbName.Value = value;
					return true;
				}
				else if(name == "Namespace")
				{
					if(selector != null) throw new ArgumentException("Bad name: {0}", name);
					_Target.Namespace.Value = value;
					return true;
				}
				else if(name == "Class")
				{
					if(selector != null) throw new ArgumentException("Bad name: {0}", name);
					_Target.Class.Value = value;
					return true;
				}
				else if(name == "Name")
				{
					if(selector != null) throw new ArgumentException("Bad name: {0}", name);
					_Target.Name.Value = value;
					return true;
				}
				else if(name == "NamePlural")
				{
					if(selector != null) throw new ArgumentException("Bad name: {0}", name);
					_Target.NamePlural.Value = value;
					return true;
				}
				else if(name == "Group")
				{
					if(selector != null) throw new ArgumentException("Bad name: {0}", name);
					_Target.Group.Value = value;
					return true;
				}
				else if(name == "Ui")
				{
					// Composite parts accept the selector. A plain "Ui" attribute passes a null
					// selector to the nested parser.
					new MetadataUi.Parser(_Target.Ui, _Target).ParseAttribute(selector, value);
					return true;
				}
				else if(name == "Storage")
				{
					new TableStorage.Parser(_Target.Storage, _Target).ParseAttribute(selector, value);
					return true;
				}
				else if(name == "Doc")
				{
					new Documentation.Parser(_Target.Doc, _Target).ParseAttribute(selector, value);
					return true;
				}
				else if(name == "Internal")
				{
					if(selector != null) throw new ArgumentException("Bad name: {0}", name);
					_Target.Internal.Value = ParseBool(value);
					return true;
				}
				else if(name == "Security")
				{
					new Security.Parser(_Target.Security, _Target).ParseAttribute(selector, value);
					return true;
				}
				else if(name == "Key")
				{
					new FieldNames.Parser(_Target.Key, _Target).ParseAttribute(selector, value);
					return true;
				}
				else if(name == "CanBeUser")
				{
					if(selector != null) throw new ArgumentException("Bad name: {0}", name);
					_Target.CanBeUser.Value = ParseBool(value);
					return true;
				}
				// неизвестный атрибут
				return false;
			}
		}
	}
}
