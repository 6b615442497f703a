/*
 * Reads a DataPort's XML into a DataPort.Builder. Child element names must be in the parent
 * element's namespace. Scalar elements set the builder's Property values, nested elements are
 * handed to child parsers that write into the builder's existing child builders, and each
 * Parameter element becomes a new builder added to Parameters. ParseAttribute handles dotted
 * attribute names the same way, and unknown names return false.
 */
using System;
using System.Xml.Linq;

namespace Ragtime.Metadata {
	partial class DataPort {
		public class Parser: Metadata.Parser<DataPort.Builder> {
			public Parser(): this(null, null) {}
			/// <summary>
			/// With no target a new builder owned by owner is created; the parameterless
			/// constructor gives one with a null owner.
			/// </summary>
			public Parser(DataPort.Builder target, ItemBuilder owner): base(target ?? new DataPort.Builder(owner)) {}
			
			public override Boolean ParseElement(XElement value, XElement e) {
				// Names are qualified with the parent's namespace. If the parent is in namespace
				// X, only "{X}Name" matches, not an unqualified "Name".
				XNamespace ns = value.Name.Namespace;

				if (e.Name == ns + "Id") {
					_Target.Id.Value = ParseGuid(e.Value);
					return true;
				}

				if (e.Name == ns + "DbName") {
					_Target.DbName.Value = e.Value;
					return true;
				}

				if (e.Name == ns + "Namespace") {
					_Target.Namespace.Value = e.Value;
					return true;
				}

				if (e.Name == ns + "Class") {
					_Target.Class.Value = e.Value;
					return true;
				}

				if (e.Name == ns + "Name") {
					_Target.Name.Value = e.Value;
					return true;
				}

				if (e.Name == ns + "NameRu") {
					_Target.NameRu.Value = e.Value;
					return true;
				}

				if (e.Name == ns + "NamePlural") {
					_Target.NamePlural.Value = e.Value;
					return true;
				}

				if (e.Name == ns + "Group") {
					_Target.Group.Value = e.Value;
					return true;
				}

				// Child parsers target the builder's existing child builders, so values from
				// elements and attributes end up in the same object.
				if (e.Name == ns + "Ui") {
					new DataPortUi.Parser(_Target.Ui, _Target).Parse(e);
					return true;
				}

				if (e.Name == ns + "Doc") {
					new Documentation.Parser(_Target.Doc, _Target).Parse(e);
					return true;
				}

				if (e.Name == ns + "Internal") {
					_Target.Internal.Value = ParseBool(e.Value);
					return true;
				}

				if (e.Name == ns + "Security") {
					new Security.Parser(_Target.Security, _Target).Parse(e);
					return true;
				}

				// A null target makes the parameter parser create a fresh builder owned by
				// _Target, which is then added to the collection.
				if (e.Name == ns + "Parameter") {
					_Target.Parameters.Add(new Parameter.Parser(null, _Target).Parse(e));
					return true;
				}

				if (e.Name == ns + "Record") {
					new DataClass.Parser(_Target.Record, _Target).Parse(e);
					return true;
				}

				return false;
			}

			/// <summary>
			/// Splits at the first dot as the designer does. "Doc.Summary" goes to a new
			/// Documentation parser as "Summary", and a scalar name with a remainder throws
			/// ArgumentException.
			/// </summary>
			public override Boolean ParseAttribute(String name, String value) {
				String nextName = null;

				var i = name?.IndexOf('.') ?? -1;
				if (i >= 0) {
					nextName = name.Substring(i + 1);
					name = name.Substring(0, i);
				} else nextName = null;

				if (name == null)
					throw new ArgumentException("name");

				if (name == "Id") {
					if (nextName != null)
						throw new ArgumentException("Bad name: {0}", name);
					_Target.Id.Value = ParseGuid(value);
					return true;
				}
				
				if (name == "DbName") {
					if (nextName != null)
						throw new ArgumentException("Bad name: {0}", name);
					_Target.DbName.Value = value;
					return true;
				}
				
				if (name == "Namespace") {
					if (nextName != null)
						throw new ArgumentException("Bad name: {0}", name);
					_Target.Namespace.Value = value;
					return true;
				}
				
				if (name == "Class") {
					if (nextName != null)
						throw new ArgumentException("Bad name: {0}", name);
					_Target.Class.Value = value;
					return true;
				}
				
				if (name == "Name") {
					if (nextName != null)
						throw new ArgumentException("Bad name: {0}", name);
					_Target.Name.Value = value;
					return true;
				}
				
				if (name == "NameRu") {
					if (nextName != null)
						throw new ArgumentException("Bad name: {0}", name);
					_Target.NameRu.Value = value;
					return true;
				}
				
				if (name == "NamePlural") {
					if (nextName != null)
						throw new ArgumentException("Bad name: {0}", name);
					_Target.NamePlural.Value = value;
					return true;
				}
				
				if (name == "Group") {
					if (nextName != null)
						throw new ArgumentException("Bad name: {0}", name);
					_Target.Group.Value = value;
					return true;
				}
				
				if (name == "Ui") {
					new DataPortUi.Parser(_Target.Ui, _Target).ParseAttribute(nextName, value);
					return true;
				}
				
				if (name == "Doc") {
					new Documentation.Parser(_Target.Doc, _Target).ParseAttribute(nextName, value);
					return true;
				}
				
				if (name == "Internal") {
					if (nextName != null)
						throw new ArgumentException("Bad name: {0}", name);
					_Target.Internal.Value = ParseBool(value);
					return true;
				}
				
				if (name == "Security") {
					new Security.Parser(_Target.Security, _Target).ParseAttribute(nextName, value);
					return true;
				}
				
				if (name == "Record") {
					new DataClass.Parser(_Target.Record, _Target).ParseAttribute(nextName, value);
					return true;
				}
				

				return false;
			}
		}
	}
}
