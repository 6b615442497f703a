/*
 * Reads the XML form of a state model into a StateModel.Builder. Child elements carry the type,
 * documentation, states, transitions and the sign-gathering flag, and attributes carry the scalar
 * properties. ParseElement matches names in the parent element's namespace. ParseAttribute splits
 * dotted names and passes the suffix on to the documentation parser. Unrecognised names return
 * false.
 */
using System;
using Ragtime.Dev;
using System.Diagnostics.CodeAnalysis;
using Ragtime.Metadata.Design;
using System.Xml.Linq;
using System.Xml.XPath;
using LinqToDB.Mapping;

namespace Ragtime.Metadata
{
	public partial class StateModel
	{
		/// <summary>
		/// Класс, выполняющий разбор XML-представления модели состояний.
		/// </summary>
		public class Parser : Ragtime.Metadata.Parser<Ragtime.Metadata.StateModel.Builder>
		{
			/// <summary>
			/// Parses into a fresh builder that has no owner.
			/// </summary>
			public Parser() : this(null, null)
			{
			}

			/// <summary>
			/// A null target is replaced by a new builder owned by owner.
			/// </summary>
			public Parser(Ragtime.Metadata.StateModel.Builder target, ItemBuilder owner)
			: base(target ?? new Ragtime.Metadata.StateModel.Builder(owner))
			{
			}

			/// <summary>
			/// Анализирует дочерний XML элемент, связанный с данным объектом.
			/// </summary>
			/// <param name="value">Родительский элемент анализируемого элемента.</param>
			/// <param name="e">Анализируемый элемент.</param>
			/// <returns></returns>
			public override bool ParseElement(XElement value, XElement e)
			{
				// Child names are compared in the parent's namespace, so a same-named element in
				// another namespace is not matched.
				var ns = value.Name.Namespace;

				if(e.Name == (ns + "Type")) { _Target.Type.Value = ParseEnum<StateModelType>(e.Value); return true; }
				else
				if(e.Name == (ns + "Doc")) { new Documentation.Parser(_Target.Doc, _Target).Parse(e); return true; }
				else
				if(e.Name == (ns + "State")) { _Target.States.Add(new State.Parser(null, _Target).Parse(e)); return true; }
				else
				if(e.Name == (ns + "Transition")) { _Target.Transitions.Add(new Transition.Parser(null, _Target).Parse(e)); return true; }
				else
				if(e.Name == (ns + "UseSignGathering")) { _Target.UseSignGathering.Value = ParseBool(e.Value); return true; }
				else
				return false;
			}

			/// <summary>
			/// Анализирует атрибут, связанный с данным элементом.
			/// </summary>
			/// <param name="name">Имя атрибута.</param>
			/// <param name="value">Значение атрибута.</param>
			/// <returns></returns>
			public override bool ParseAttribute(String name, String value)
			{
				String suffix = null;
				// Only the first dot splits the name: "Doc.Summary" gives name "Doc" and suffix
				// "Summary", and "Doc.A.B" gives suffix "A.B".
				int i = name == null ? -1 : name.IndexOf('.');
				if(i >= 0)
				{
					suffix = name.Substring(i + 1);
					name = name.Substring(0, i);
				}
				else
					suffix = null;

				if(name == null) throw new ArgumentException("name");

				if(name == "Type")
				{
					// Type and UseSignGathering take no suffix, so a dotted form such as "Type.X"
					// throws.
					if(suffix != null) throw new ArgumentException("Bad name: {0}", name);
					_Target.Type.Value = ParseEnum<StateModelType>(value);
					return true;
				}
				else
				if(name == "Doc")
				{
					// A bare "Doc" attribute reaches the documentation parser with a null suffix.
					new Documentation.Parser(_Target.Doc, _Target).ParseAttribute(suffix, value);
					return true;
				}
				else
				if(name == "UseSignGathering")
				{
					if(suffix != null) throw new ArgumentException("Bad name: {0}", name);
					_Target.UseSignGathering.Value = ParseBool(value);
					return true;
				}
				else
				return false;
			}
		}
	}
}
