/*
 * Transition.Designer is a node of the configuration tree editor. It keeps plain copies of the
 * transition's fields, shown in a property grid through Browsable and Description, and has three
 * child nodes for Ui, BackUi and Doc. LoadElement reads child XML elements and LoadAttribute reads
 * attributes, both through Microsoft.Language.Xml. Each returns false for a name it does not know,
 * so the caller can handle it. Dotted attribute names are split, and the part after the dot goes
 * to the matching child designer. CollectionDesigner is the node for a list of transitions and
 * only adds a caption and an icon.
 */
using System;
using System.Linq.Expressions;
using System.ComponentModel;
using Microsoft.Language.Xml;

namespace Ragtime.Metadata
{
	using Collection = Ragtime.Metadata.Collection;
	
	
	
	using DesignerBase = Ragtime.Metadata.Design.DesignerBase;
	using IDesignNode = Ragtime.Metadata.Design.IDesignNode;
	using Icon = Ragtime.Metadata.Design.Icon;

	#region Designer

	// Переход
	public partial class Transition
	{

		// Узел в дереве конфигурации
		public class Designer : DesignerBase
		{
			// Конструктор
			public Designer() : this(null) { }
			public Designer(string caption)
			{
				// Children are added in a fixed order: Ui, BackUi, Doc.
				_Caption = caption;

				_Children.Add(ΞUi);
				_Children.Add(ΞBackUi);
				_Children.Add(ΞDoc);

            }


			protected override Icon GetIcon()
			{
				// The icon pairs the static ΞIconId with a delegate that decodes the embedded
				// image bytes only when it is called.
				return new Icon(ΞIconId, () => Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAABAAAAAQCAYAAAAf8/9hAAAACXBIWXMAAA7EAAAOxAGVKw4bAAABSklEQVR4XpVSv0vDQBi9kyIkS/MniIubBFxcLHFyyVLcQkRcOhUsrjq4uHTSNTj5I6AgEZxcTCCLTi3q5CD6F7RT1vN75fIRwxXSB4/vB7z33X13YhEUReFWa6WUWBKLIa2btAxTBhQOiSuV9g/xguhok23btsd1oUMc3eVfav3oQYndSyZq9EmowvMXxAnRxRUYEPejnEXtvSvVOXlC5N7x7Rsim7ABFac0gcXDZFROSRGj58/SiInTVJe4f5Z8CGAYboj+ztqj7ntEJ9xaFfeDjjChhbtjYe+/E9G2lyGeUn2gl5j2olfnJv82afkVXCTFdVD2xrThKSK2HfU2U8rnmsiGn2dmUhdbliWNBvpaid4BkBG7OFnTn5jEcez5vi9A5NqwjrkGHom40LmHiQaD5pBSNjbIgiDgQueZ+RnN6JIoIf5bosngD2DBzm0zd/RYAAAAAElFTkSuQmCC"));
			}

			// Заголовок для отображения
			protected override string GetCaption() { return Name?.ToString() ?? "Transition"; }

			#region Свойства

			// Устойчивый идентификатор
			[Browsable(true), Description("Устойчивый идентификатор")]
			public Guid Id { get; set; }

			// Имя перехода
			[Browsable(true), Description("Имя перехода")]
			public string Name { get; set; }

			// Имя обратного перехода
			[Browsable(true), Description("Имя обратного перехода")]
			public string BackName { get; set; }

			// Из какого состояния (имя)
			[Browsable(true), Description("Из какого состояния (имя)")]
			public string From { get; set; }

			// В какое состояние (имя)
			[Browsable(true), Description("В какое состояние (имя)")]
			public string To { get; set; }

			// Для внутренних целей прикладного программиста
			[Browsable(true), Description("Для внутренних целей прикладного программиста")]
			public bool Internal { get; set; }

			// Это пользовательский переход?
			[Browsable(true), Description("Это пользовательский переход?")]
			public bool IsUser { get; set; }

			// Имя перехода, для которого надо начать сбор подписей. Если указан, то этот переход инициирует сбор подписей.
			[Browsable(true), Description("Имя перехода, для которого надо начать сбор подписей. Если указан, то этот переход инициирует сбор подписей.")]
			public string SignGathering { get; set; }

			#endregion Свойства

			/// <summary>
			/// Scalar elements are read from their text content, and Id, Internal and IsUser are
			/// converted through the Parser&lt;Builder&gt; helpers. Ui, BackUi and Doc elements are
			/// passed whole to the matching child designer.
			/// </summary>
			public override bool LoadElement(IXmlElement value, IXmlElement e)
			{
				if (e.Name == "Id") { Id = Parser<Builder>.ParseGuid(e.Value); return true; }
				if (e.Name == "Name") { Name = e.Value; return true; }
				if (e.Name == "BackName") { BackName = e.Value; return true; }
				if (e.Name == "From") { From = e.Value; return true; }
				if (e.Name == "To") { To = e.Value; return true; }
				if (e.Name == "Internal") { Internal = Parser<Builder>.ParseBool(e.Value); return true; }
				if (e.Name == "Ui") { ΞUi.Load(e); return true; }
				if (e.Name == "BackUi") { ΞBackUi.Load(e); return true; }
				if (e.Name == "Doc") { ΞDoc.Load(e); return true; }
				if (e.Name == "IsUser") { IsUser = Parser<Builder>.ParseBool(e.Value); return true; }
				if (e.Name == "SignGathering") { SignGathering = e.Value; return true; }
				return false;
			}

			public override bool LoadAttribute(string name, string value)
			{
				string _Subname = null;
				// Splits at the first dot. For example, "Ui.Caption" becomes name "Ui" with
				// subname "Caption", while "Name" has no subname.
				var j = (name != null) ? name.IndexOf('.') : -1;
				if (j >= 0)
				{
					_Subname = name.Substring(j + 1);
					name = name.Substring(0, j);
				}
				else
					_Subname = null;

				// Checked only after the split, because a null name skips it and reaches this
				// throw.
				if (name == null) throw new ArgumentException("name");

				// Scalar properties accept no subname, so "Id.X" throws ArgumentException.
				if (name == "Id") { if (_Subname != null) throw new ArgumentException("Bad name: {0}", name); Id = Parser<Builder>.ParseGuid(value); return true; }
				if (name == "Name") { if (_Subname != null) throw new ArgumentException("Bad name: {0}", name); Name = value; return true; }
				if (name == "BackName") { if (_Subname != null) throw new ArgumentException("Bad name: {0}", name); BackName = value; return true; }
				if (name == "From") { if (_Subname != null) throw new ArgumentException("Bad name: {0}", name); From = value; return true; }
				if (name == "To") { if (_Subname != null) throw new ArgumentException("Bad name: {0}", name); To = value; return true; }
				if (name == "Internal") { if (_Subname != null) throw new ArgumentException("Bad name: {0}", name); Internal = Parser<Builder>.ParseBool(value); return true; }
				// The subname, which may be null for a plain "Ui", is passed to the child designer
				// unchanged.
				if (name == "Ui") { ΞUi.LoadAttribute(_Subname, value); return true; }
				if (name == "BackUi") { ΞBackUi.LoadAttribute(_Subname, value); return true; }
				if (name == "Doc") { ΞDoc.LoadAttribute(_Subname, value); return true; }
				if (name == "IsUser") { if (_Subname != null) throw new ArgumentException("Bad name: {0}", name); IsUser = Parser<Builder>.ParseBool(value); return true; }
				if (name == "SignGathering") { if (_Subname != null) throw new ArgumentException("Bad name: {0}", name); SignGathering = value; return true; }
				return false;
			}

			#region Поля
			/// <summary>
			/// Static, so every Designer instance shares one icon id.
			/// </summary>
			private static Guid ΞIconId = Guid.Parse("4be855f5-ec24-4a57-85a7-8290fac3726a");
			/// <summary>
			/// Field initializers run before the constructor body, so these children already exist
			/// when _Children.Add is called.
			/// </summary>
			private TransitionUi.Designer ΞUi = new TransitionUi.Designer("Ui");
			private TransitionUi.Designer ΞBackUi = new TransitionUi.Designer("BackUi");
			private Documentation.Designer ΞDoc = new Documentation.Designer("Doc");
			#endregion Поля

		}
		#endregion Designer

		#region CollectionDesigner

		// Узел в дереве конфигурации
		public class CollectionDesigner : Ragtime.Metadata.Design.CollectionDesignerBase<Transition.Designer>
		{
			// Конструктор
			public CollectionDesigner() : this(null) { }
			public CollectionDesigner(string caption)
			{
				// Unlike Designer, it registers no child nodes here.
				_Caption = caption;
			}


			protected override Icon GetIcon()
			{
				return new Icon(ΞIconId, () => Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAABAAAAAQCAYAAAAf8/9hAAAACXBIWXMAAA7EAAAOxAGVKw4bAAABSklEQVR4XpVSv0vDQBi9kyIkS/MniIubBFxcLHFyyVLcQkRcOhUsrjq4uHTSNTj5I6AgEZxcTCCLTi3q5CD6F7RT1vN75fIRwxXSB4/vB7z33X13YhEUReFWa6WUWBKLIa2btAxTBhQOiSuV9g/xguhok23btsd1oUMc3eVfav3oQYndSyZq9EmowvMXxAnRxRUYEPejnEXtvSvVOXlC5N7x7Rsim7ABFac0gcXDZFROSRGj58/SiInTVJe4f5Z8CGAYboj+ztqj7ntEJ9xaFfeDjjChhbtjYe+/E9G2lyGeUn2gl5j2olfnJv82afkVXCTFdVD2xrThKSK2HfU2U8rnmsiGn2dmUhdbliWNBvpaid4BkBG7OFnTn5jEcez5vi9A5NqwjrkGHom40LmHiQaD5pBSNjbIgiDgQueZ+RnN6JIoIf5bosngD2DBzm0zd/RYAAAAAElFTkSuQmCC"));
			}


			#region Поля
			/// <summary>
			/// A separate icon id for the collection node.
			/// </summary>
			private static Guid ΞIconId = Guid.Parse("2d309fc5-8f4b-4b7e-b5e8-a0720f9b1bb7");
			#endregion Поля
		}
		#endregion CollectionDesigner
	}
}
