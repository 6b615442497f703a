/*
 * Writes a state model to XML and loads a designer back from parsed XML. Serializer writes an
 * element named by the caller, with Type and UseSignGathering as attributes when set explicitly,
 * then Doc, States and Transitions as child elements. Designer keeps the same two values as
 * editable properties and holds three child designers, registered in its constructor, which
 * LoadElement and LoadAttribute fill from matching element or attribute names.
 */
using System;
using System.Xml;
using System.Linq;
using System.ComponentModel;
using Ragtime.Dev;
using Ragtime.Metadata;
using Ragtime.Metadata.Design;
using LinqToDB;
using LinqToDB.Mapping;
using System.Linq.Expressions;
using Ragtime;

namespace Ragtime.Metadata
{
	public partial class StateModel
	{
		/// <summary>
		/// Класс, определяющий методы сериализации модели состояний в XML.  
		/// </summary>
		public class Serializer : ISerializer<StateModel>
		{
			public void Serialize(String name, StateModel value, XmlWriter w)
			{
				// The attributes must be written before any child element, because XmlWriter
				// rejects an attribute once element content has started.
				w.WriteStartElement(name);
				SerializeAttributes(value, w);
				SerializeElements(value, w);
				w.WriteEndElement();
			}

			protected void SerializeAttributes(StateModel value, XmlWriter w)
			{
				// Only explicitly set values are written, so defaults filled in by Setup do not
				// show up in the XML.
				if(value[_ => _.Type].Explicit)
					w.WriteAttributeString("Type", value.Type.ToString());

				// XmlConvert writes the flag as lowercase "true" or "false".
				if(value[_ => _.UseSignGathering].Explicit)
					w.WriteAttributeString("UseSignGathering", XmlConvert.ToString(value.UseSignGathering));
			}

			protected void SerializeElements(StateModel value, XmlWriter w)
			{
				// Unlike the attributes, Doc is written unconditionally, before the States and
				// Transitions lists.
				new Documentation.Serializer().Serialize("Doc", value.Doc, w);
				// States and transitions are written as they were built, including default items
				// such as generated back transitions.
				foreach(var item in value.States) new State.Serializer().Serialize("State", item, w);
				foreach(var item in value.Transitions) new Transition.Serializer().Serialize("Transition", item, w);
			}
		}

		public class Designer : Ragtime.Metadata.Design.DesignerBase
		{
			public Designer() : this(null)
			{
			}

			public Designer(String caption)
			{
				_Caption = caption;
				// The registration order sets the order of the designer's children: Doc, then
				// States, then Transitions.
				_Children.Add(ΞDoc);
				_Children.Add(ΞStates);
				_Children.Add(ΞTransitions);
			}

			Documentation.Designer ΞDoc = new Documentation.Designer("Doc");
			State.CollectionDesigner ΞStates = new State.CollectionDesigner("States");
			Transition.CollectionDesigner ΞTransitions = new Transition.CollectionDesigner("Transitions");

			private static Guid ΞIconId = Guid.Parse("287c7f66-3e03-4b50-ba66-b9b7d115f96d");

			protected override Icon GetIcon()
			{
				return new Icon(ΞIconId, () => Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAABAAAAAQCAYAAAAf8/9hAAAACXBIWXMAAA7DAAAOwwHHb6hkAAAAVElEQVR4XrWTOwoAIAxDPVvvfxd1yaqjQktqCRayhdd/ywLAYnoym1kkDyDmEiCsYPR56wCcuQrgPeqAfIhJBqbfAN6CPAN5jfIhlU6ZAfRnkt95A2n6pU2Cs7F5AAAAAElFTkSuQmCC"));
			}

			[Browsable(true)]
			[Description("Тип")]
			public StateModelType Type { get; set; }
			[Browsable(true)]
			[Description("Используется технология 'Сбор подписей'?")]
			public bool UseSignGathering { get; set; }

			/// <summary>
			/// Unlike the Parser, element names are compared without a namespace.
			/// </summary>
			public override bool LoadElement(Microsoft.Language.Xml.IXmlElement value, Microsoft.Language.Xml.IXmlElement e)
			{
				// A repeated Type or UseSignGathering element overwrites the earlier value, while
				// each State or Transition element appends a new child designer. Unknown names
				// return false so the caller can handle them.
				if(e.Name == "Type") { Type = Parser.ParseEnum<StateModelType>(e.Value); return true; }
				else if(e.Name == "Doc") { ΞDoc.Load(e); return true; }
				else if(e.Name == "State") { ΞStates.Append().Load(e); return true; }
				else if(e.Name == "Transition") { ΞTransitions.Append().Load(e); return true; }
				else if(e.Name == "UseSignGathering") { UseSignGathering = Parser.ParseBool(e.Value); return true; }
				else return false;
			}

			public override bool LoadAttribute(String name, String value)
			{
				String suffix = null;
				// Uses the same dotted-name rule as Parser.ParseAttribute: a suffix is allowed
				// only for Doc.
				int i = name == null ? -1 : name.IndexOf('.');
				// IndexOf finds the first dot, so "Doc.A.B" yields name "Doc" and suffix "A.B".
				if(i >= 0)
				{
					suffix = name.Substring(i + 1);
					name = name.Substring(0, i);
				}
				else
				suffix = null;

				// A null name skips the split with i = -1 and is rejected here.
				if(name == null) throw new ArgumentException("name");

				if(name == "Type")
				{
					if(suffix != null) throw new ArgumentException("Bad name: {0}", name);
					Type = Parser.ParseEnum<StateModelType>(value);
					return true;
				}
				else
				if(name == "Doc")
				{
					// A plain "Doc" attribute passes a null suffix through to the Doc designer.
					ΞDoc.LoadAttribute(suffix, value);
					return true;
				}
				else
				if(name == "UseSignGathering")
				{
					if(suffix != null) throw new ArgumentException("Bad name: {0}", name);
					UseSignGathering = Parser.ParseBool(value);
					return true;
				}
				else
				return false;

			}
		}
	}
}
