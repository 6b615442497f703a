/*
 * Gives a design-time editable node for a DataPort. Scalars are plain browsable properties, and
 * child designers for Ui, Doc, Security, Parameters and Record are registered as children.
 * LoadElement and LoadAttribute take values from a parsed XML tree by name, either into scalars or
 * by forwarding to the child designers. They return false for names they do not know, leaving
 * those to the caller. GetIcon and GetCaption give the node's display.
 */
using System;
using Microsoft.Language.Xml;
using Ragtime;
using Ragtime.Metadata;

namespace Ragtime.Metadata {
	partial class DataPort {
		
		public class Designer: Ragtime.Metadata.Design.DesignerBase, Ragtime.Metadata.Design.IDesignObject {

			public Designer(): this(null) {}
			/// <summary>
			/// Field initializers run before this body, so the child designers already exist when
			/// they are added, in the order Ui, Doc, Security, Parameters, Record.
			/// </summary>
			public Designer(String caption) {
				_Caption = caption;
				_Children.Add(ΞUi);
				_Children.Add(ΞDoc);
				_Children.Add(ΞSecurity);
				_Children.Add(ΞParameters);
				_Children.Add(ΞRecord);
				
			}

			private DataPortUi.Designer ΞUi = new DataPortUi.Designer("Ui");

			private Documentation.Designer ΞDoc = new Documentation.Designer("Doc");

			private Security.Designer ΞSecurity = new Security.Designer("Security");

			private Parameter.CollectionDesigner ΞParameters = new Parameter.CollectionDesigner("Parameters");

			private DataClass.Designer ΞRecord = new DataClass.Designer("Record");
			private static Guid ΞIconId = Guid.Parse("83a066c9-b69d-4490-89ed-940459226468");
			/// <summary>
			/// The image bytes are decoded from Base64 only when the delegate is invoked. ΞIconId
			/// identifies the icon.
			/// </summary>
			protected override Ragtime.Metadata.Design.Icon GetIcon() => new Ragtime.Metadata.Design.Icon(ΞIconId, () => Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAABAAAAAQCAYAAAAf8/9hAAAACXBIWXMAAA7DAAAOwwHHb6hkAAAAXElEQVR4Xs2SQQqAQAhFO1Jn8HBe1wnE7dSfnQ2hIUwJf6OPB4rb96Wqu5nJlZ6IgHcCNJm5E1EYcODvggE0OcKAA18VuGQEjyvlBfN8gaCwQvmIsaD8SPVX/lWd7ooz4YiDPXIAAAAASUVORK5CYII="));
			/// <summary>
			/// Shows "?" while Name is null.
			/// </summary>
			protected override String GetCaption() => "DataPort: " + (Name ?? "?");

			Ragtime.Metadata.Design.IDesignNode Ragtime.Metadata.Design.IDesignObject.Node => this;
			
				/// <summary>
				/// Browsable exposes this and the properties below in a property grid, with
				/// Description as the displayed hint text.
				/// </summary>
				[System.ComponentModel.Browsable(true)]
				[System.ComponentModel.Description("Id")]
				public Guid Id { get; set; }
	
				[System.ComponentModel.Browsable(true)]
				[System.ComponentModel.Description("Имя БД")]
				public String DbName { get; set; }
	
				[System.ComponentModel.Browsable(true)]
				[System.ComponentModel.Description("Пространство имен")]
				public String Namespace { get; set; }
	
				[System.ComponentModel.Browsable(true)]
				[System.ComponentModel.Description("Класс (как часть пространства имен)")]
				public String Class { get; set; }
	
				[System.ComponentModel.Browsable(true)]
				[System.ComponentModel.Description("Наименование")]
				public String Name { get; set; }
	
				[System.ComponentModel.Browsable(true)]
				[System.ComponentModel.Description("Наименование (по-русски)")]
				public String NameRu { get; set; }
	
				[System.ComponentModel.Browsable(true)]
				[System.ComponentModel.Description("Наименование во множественном числе")]
				public String NamePlural { get; set; }
	
				[System.ComponentModel.Browsable(true)]
				[System.ComponentModel.Description("Визуальная группа. Члены разделены прямым слешом (/)")]
				public String Group { get; set; }
	
				[System.ComponentModel.Browsable(true)]
				[System.ComponentModel.Description("Только на сервере")]
				public Boolean Internal { get; set; }
	

			/// <summary>
			/// Matches the child element's name. Guid and Boolean text goes through Parser's
			/// ParseGuid and ParseBool, other scalars take the raw text, and nested elements are
			/// loaded by their designers.
			/// </summary>
			public override Boolean LoadElement(IXmlElement value, IXmlElement e) {
				if (e.Name == "Id") {
					Id = Parser.ParseGuid(e.Value);
					return true;
				}
				
				if (e.Name == "DbName") {
					DbName = e.Value;
					return true;
				}
				
				if (e.Name == "Namespace") {
					Namespace = e.Value;
					return true;
				}
				
				if (e.Name == "Class") {
					Class = e.Value;
					return true;
				}
				
				if (e.Name == "Name") {
					Name = e.Value;
					return true;
				}
				
				if (e.Name == "NameRu") {
					NameRu = e.Value;
					return true;
				}
				
				if (e.Name == "NamePlural") {
					NamePlural = e.Value;
					return true;
				}
				
				if (e.Name == "Group") {
					Group = e.Value;
					return true;
				}
				
				if (e.Name == "Ui") {
					ΞUi.Load(e);
					return true;
				}
				
				if (e.Name == "Doc") {
					ΞDoc.Load(e);
					return true;
				}
				
				if (e.Name == "Internal") {
					Internal = Parser.ParseBool(e.Value);
					return true;
				}
				
				if (e.Name == "Security") {
					ΞSecurity.Load(e);
					return true;
				}
				
				// Every "Parameter" element appends a new designer, so repeated elements build up
				// the collection in document order.
				if (e.Name == "Parameter") {
					ΞParameters.Append().Load(e);
					return true;
				}
				
				if (e.Name == "Record") {
					ΞRecord.Load(e);
					return true;
				}
				

				return false;
			}

			/// <summary>
			/// A dotted name is split at its first dot. "Ui.Caption" becomes name "Ui" and nextName
			/// "Caption", and the remainder is forwarded to the child designer. A scalar name that
			/// carries a remainder, such as "Id.X", throws ArgumentException.
			/// </summary>
			public override Boolean LoadAttribute(String name, String value) {

				String nextName = null;

				// A null name gives -1 here and then fails the null check below with
				// ArgumentException.
				Int32 i = name?.IndexOf('.') ?? -1;
				if (i >= 0) {
					nextName = name.Substring(i + 1);
					name = name.Substring(0, i);
				} else nextName = null;

				if (name == null)
					throw new ArgumentException("name");

				if (name == "Id") {
					if (nextName != null)
						throw new ArgumentException("Bad name: {0}", name);
					Id = Parser.ParseGuid(value);
					return true;
				}
				
				if (name == "DbName") {
					if (nextName != null)
						throw new ArgumentException("Bad name: {0}", name);
					DbName = value;
					return true;
				}
				
				if (name == "Namespace") {
					if (nextName != null)
						throw new ArgumentException("Bad name: {0}", name);
					Namespace = value;
					return true;
				}
				
				if (name == "Class") {
					if (nextName != null)
						throw new ArgumentException("Bad name: {0}", name);
					Class = value;
					return true;
				}
				
				if (name == "Name") {
					if (nextName != null)
						throw new ArgumentException("Bad name: {0}", name);
					Name = value;
					return true;
				}
				
				if (name == "NameRu") {
					if (nextName != null)
						throw new ArgumentException("Bad name: {0}", name);
					NameRu = value;
					return true;
				}
				
				if (name == "NamePlural") {
					if (nextName != null)
						throw new ArgumentException("Bad name: {0}", name);
					NamePlural = value;
					return true;
				}
				
				if (name == "Group") {
					if (nextName != null)
						throw new ArgumentException("Bad name: {0}", name);
					Group = value;
					return true;
				}
				
				if (name == "Ui") {
					ΞUi.LoadAttribute(nextName, value);
					return true;
				}
				
				if (name == "Doc") {
					ΞDoc.LoadAttribute(nextName, value);
					return true;
				}
				
				if (name == "Internal") {
					if (nextName != null)
						throw new ArgumentException("Bad name: {0}", name);
					Internal = Parser.ParseBool(value);
					return true;
				}
				
				if (name == "Security") {
					ΞSecurity.LoadAttribute(nextName, value);
					return true;
				}
				
				if (name == "Record") {
					ΞRecord.LoadAttribute(nextName, value);
					return true;
				}
				

				return false;
			}

		}
	}
}
