/*
 * Editing model of a RefObject for the design surface. It keeps scalar settings as plain browsable
 * properties and nested parts as child designer nodes. LoadElement and LoadAttribute load it from
 * an XML syntax tree using the same element and attribute names that Parser and Serializer use.
 * Scalars are parsed in place, single nested parts go to their child designer, and each repeated
 * element appends a new child to its collection designer.
 */
using System;
using System.ComponentModel;
using Ragtime.Metadata.Design;

namespace Ragtime.Metadata
{
	public partial class RefObject
	{
		// - Designer
		public class Designer : Ragtime.Metadata.Design.DesignerBase, IDesignObject {
			/// <summary>
			/// One fixed icon id shared by all RefObject designer nodes.
			/// </summary>
			private static Guid ΞIconId=Guid.Parse("c1f20529-9cc8-43f1-b882-433986014c93");
			/// <summary>
			/// The parameterless constructor leaves the caption null.
			/// </summary>
			public Designer() : this(null) {}

			/// <summary>
			/// Each child designer is named after the RefObject member it edits.
			/// </summary>
			private RefObjectUi.Designer ΞUi=new RefObjectUi.Designer("Ui");
			private FieldNames.Designer ΞFolder=new FieldNames.Designer("Folder");
			private TableStorage.Designer ΞStorage=new TableStorage.Designer("Storage");
			private Documentation.Designer ΞDoc=new Documentation.Designer("Doc");
			private Security.Designer ΞSecurity=new Security.Designer("Security");
			private Parameter.CollectionDesigner ΞParameters=new Parameter.CollectionDesigner("Parameters");
			private FieldGroup.CollectionDesigner ΞRootFieldGroups=new FieldGroup.CollectionDesigner("RootFieldGroups");
			private Field.CollectionDesigner ΞFields=new Field.CollectionDesigner("Fields");
			private TablePart.CollectionDesigner ΞTableParts=new TablePart.CollectionDesigner("TableParts");
			private Index.CollectionDesigner ΞIndexes=new Index.CollectionDesigner("Indexes");
			private StateModel.Designer ΞStateModel=new StateModel.Designer("StateModel");
			private Motion.CollectionDesigner ΞMotions=new Motion.CollectionDesigner("Motions");
			
			/// <summary>
			/// The children are added in a fixed order, which sets their order under this node.
			/// </summary>
			public Designer(string caption) {
				_Caption=caption;
				_Children.Add(ΞUi);
				_Children.Add(ΞFolder);
				_Children.Add(ΞStorage);
				_Children.Add(ΞDoc);
				_Children.Add(ΞSecurity);
				_Children.Add(ΞParameters);
				_Children.Add(ΞRootFieldGroups);
				_Children.Add(ΞFields);
				_Children.Add(ΞTableParts);
				_Children.Add(ΞIndexes);
				_Children.Add(ΞStateModel);
				_Children.Add(ΞMotions);
				}
			
			/// <summary>
			/// The image bytes are decoded only when the icon callback runs.
			/// </summary>
			protected override Ragtime.Metadata.Design.Icon GetIcon() => new(ΞIconId, ()=>Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAABAAAAAQCAYAAAAf8/9hAAAACXBIWXMAAA7DAAAOwwHHb6hkAAAAP0lEQVR4Xu2SOwoAMAhDPVvuf56s7RYK/QwNThoICMojqFFAJMfL14EVAOBoAfaGD5B/AartBNk78K/g/0ErJuuSSohEMegfAAAAAElFTkSuQmCC"));
			/// <summary>
			/// For example "RefObject: Order", or "RefObject: ?" before a name is loaded.
			/// </summary>
			protected override string GetCaption() => "RefObject: "+(Name??"?");
			IDesignNode IDesignObject.Node => this;

			/// <summary>
			/// The Description texts are what the property grid shows for each setting.
			/// </summary>
			[Browsable(true)]
			[Description("Id")]
			public Guid Id {get;set;}
			[Browsable(true)]
			[Description("Имя БД")]
			public string DbName {get;set;}
			[Browsable(true)]
			[Description("Пространство имен")]
			public string Namespace {get;set;}
			[Browsable(true)]
			[Description("Класс (как часть пространства имен)")]
			public string Class {get;set;}
			[Browsable(true)]
			[Description("Наименование")]
			public string Name {get;set;}
			[Browsable(true)]
			[Description("Наименование во множественном числе")]
			public string NamePlural {get;set;}
			[Browsable(true)]
			[Description("Визуальная группа. Члены разделены прямым слешом (/)")]
			public string Group {get;set;}
			[Browsable(true)]
			[Description("Тип иерархии")]
			public HierarchyType Hierarchy {get;set;}
			[Browsable(true)]
			[Description("Только на сервере")]
			public bool Internal {get;set;}
			[Browsable(true)]
			[Description("Нужно ли отслеживать историю сущности")]
			public bool TrackHistory {get;set;}
			[Browsable(true)]
			[Description("Используются ли вложения")]
			public bool UseAttachments {get;set;}
			[Browsable(true)]
			[Description("Прикреплено ли к данному документу обсуждение")]
			public bool UseDiscussion {get;set;}
			[Browsable(true)]
			[Description("Используется ли механизм редакций")]
			public bool UseEditions {get;set;}
			[Browsable(true)]
			[Description("Используется для полнотекстовый поиск для форм выбора")]
			public bool UseFulltextLookup {get;set;}
			[Browsable(true)]
			[Description("Используется ссылка для внешних систем?")]
			public bool UseExternalRef {get;set;}
			
			/// <summary>
			/// Returns true when it handles the element and false otherwise. Collections use
			/// singular element names, so every repeated "Field" element appends one more field
			/// designer.
			/// </summary>
			public override bool LoadElement(Microsoft.Language.Xml.IXmlElement value, Microsoft.Language.Xml.IXmlElement e) {
					if(e.Name=="Id") {
						Id=Parser.ParseGuid(e.Value);
						return true;
					}
					if(e.Name=="DbName") {
						DbName=e.Value;
						return true;
					}
					if(e.Name=="Namespace") {
						Namespace=e.Value;
						return true;
					}
					if(e.Name=="Class") {
						Class=e.Value;
						return true;
					}
					if(e.Name=="Name") {
						Name=e.Value;
						return true;
					}
					if(e.Name=="NamePlural") {
						NamePlural=e.Value;
						return true;
					}
					if(e.Name=="Group") {
						Group=e.Value;
						return true;
					}
					if(e.Name=="Ui") {
						ΞUi.Load(e);
						return true;
					}
					if(e.Name=="Hierarchy") {
						Hierarchy=Parser.ParseEnum<HierarchyType>(e.Value);
						return true;
					}
					if(e.Name=="Folder") {
						ΞFolder.Load(e);
						return true;
					}
					if(e.Name=="Storage") {
						ΞStorage.Load(e);
						return true;
					}
					if(e.Name=="Doc") {
						ΞDoc.Load(e);
						return true;
					}
					if(e.Name=="Internal") {
						Internal=Parser.ParseBool(e.Value);
						return true;
					}
					if(e.Name=="Security") {
						ΞSecurity.Load(e);
						return true;
					}
					if(e.Name=="Parameter") {
						ΞParameters.Append().Load(e);
						return true;
					}
					if(e.Name=="FieldGroup") {
						ΞRootFieldGroups.Append().Load(e);
						return true;
					}
					if(e.Name=="Field") {
						ΞFields.Append().Load(e);
						return true;
					}
					if(e.Name=="TablePart") {
						ΞTableParts.Append().Load(e);
						return true;
					}
					if(e.Name=="Index") {
						ΞIndexes.Append().Load(e);
						return true;
					}
					if(e.Name=="StateModel") {
						ΞStateModel.Load(e);
						return true;
					}
					if(e.Name=="TrackHistory") {
						TrackHistory=Parser.ParseBool(e.Value);
						return true;
					}
					if(e.Name=="UseAttachments") {
						UseAttachments=Parser.ParseBool(e.Value);
						return true;
					}
					if(e.Name=="UseDiscussion") {
						UseDiscussion=Parser.ParseBool(e.Value);
						return true;
					}
					if(e.Name=="UseEditions") {
						UseEditions=Parser.ParseBool(e.Value);
						return true;
					}
					if(e.Name=="UseFulltextLookup") {
						UseFulltextLookup=Parser.ParseBool(e.Value);
						return true;
					}
					if(e.Name=="Motion") {
						ΞMotions.Append().Load(e);
						return true;
					}
					if(e.Name=="UseExternalRef") {
						UseExternalRef=Parser.ParseBool(e.Value);
						return true;
					}
				return false;
			}
			
			/// <summary>
			/// Accepts plain names for scalars and dotted names for nested parts, and returns false
			/// for unknown names.
			/// </summary>
			public override bool LoadAttribute(string name, string value) {
			
				string subName=null;
				// Splits at the first dot: "Ui.Caption" becomes name "Ui" with subName "Caption".
				// A name without a dot keeps subName null.
				var i=name?.IndexOf('.') ?? -1;
				if(i>=0) {
					subName=name.Substring(i+1);
					name=name.Substring(0, i);
				} else {
					subName=null;
				}
				if(name==null) throw new ArgumentException("name");
				if(name=="Id") {
					// A scalar attribute cannot carry a sub-name, so "Id.X" throws.
					if(subName!=null) throw new ArgumentException("Bad name: {0}", name);
					Id=Parser.ParseGuid(value);
					return true;
				}
				if(name=="DbName") {
					if(subName!=null) throw new ArgumentException("Bad name: {0}", name);
					DbName=value;
					return true;
				}
				if(name=="Namespace") {
					if(subName!=null) throw new ArgumentException("Bad name: {0}", name);
					Namespace=value;
					return true;
				}
				if(name=="Class") {
					if(subName!=null) throw new ArgumentException("Bad name: {0}", name);
					Class=value;
					return true;
				}
				if(name=="Name") {
					if(subName!=null) throw new ArgumentException("Bad name: {0}", name);
					Name=value;
					return true;
				}
				if(name=="NamePlural") {
					if(subName!=null) throw new ArgumentException("Bad name: {0}", name);
					NamePlural=value;
					return true;
				}
				if(name=="Group") {
					if(subName!=null) throw new ArgumentException("Bad name: {0}", name);
					Group=value;
					return true;
				}
				// Forwards the remainder to the child designer, which may be null when the
				// attribute was just "Ui".
				if(name=="Ui") {
					ΞUi.LoadAttribute(subName, value);
					return true;
				}
				if(name=="Hierarchy") {
					if(subName!=null) throw new ArgumentException("Bad name: {0}", name);
					Hierarchy=Parser.ParseEnum<HierarchyType>(value);
					return true;
				}
				if(name=="Folder") {
					ΞFolder.LoadAttribute(subName, value);
					return true;
				}
				if(name=="Storage") {
					ΞStorage.LoadAttribute(subName, value);
					return true;
				}
				if(name=="Doc") {
					ΞDoc.LoadAttribute(subName, value);
					return true;
				}
				if(name=="Internal") {
					if(subName!=null) throw new ArgumentException("Bad name: {0}", name);
					Internal=Parser.ParseBool(value);
					return true;
				}
				if(name=="Security") {
					ΞSecurity.LoadAttribute(subName, value);
					return true;
				}
				if(name=="StateModel") {
					ΞStateModel.LoadAttribute(subName, value);
					return true;
				}
				if(name=="TrackHistory") {
					if(subName!=null) throw new ArgumentException("Bad name: {0}", name);
					TrackHistory=Parser.ParseBool(value);
					return true;
				}
				if(name=="UseAttachments") {
					if(subName!=null) throw new ArgumentException("Bad name: {0}", name);
					UseAttachments=Parser.ParseBool(value);
					return true;
				}
				if(name=="UseDiscussion") {
					if(subName!=null) throw new ArgumentException("Bad name: {0}", name);
					UseDiscussion=Parser.ParseBool(value);
					return true;
				}
				if(name=="UseEditions") {
					if(subName!=null) throw new ArgumentException("Bad name: {0}", name);
					UseEditions=Parser.ParseBool(value);
					return true;
				}
				if(name=="UseFulltextLookup") {
					if(subName!=null) throw new ArgumentException("Bad name: {0}", name);
					UseFulltextLookup=Parser.ParseBool(value);
					return true;
				}
				if(name=="UseExternalRef") {
					if(subName!=null) throw new ArgumentException("Bad name: {0}", name);
					UseExternalRef=Parser.ParseBool(value);
					return true;
				}
				// Collection members such as Field or Index have no attribute form and fall
				// through here.
				return false;
			}
		}
	}
}
