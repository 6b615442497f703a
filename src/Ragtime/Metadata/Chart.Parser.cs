/*
 * Reads chart settings from XML into a Chart.Builder. Child elements and attributes named Name,
 * Type, Title and AggFunction go to the matching builder properties, with Type and AggFunction
 * passed through ParseEnum. Fields is handed to a FieldNames parser aimed at the builder's own
 * Fields builder. Both methods return false for a name they do not know, which leaves that name to
 * the caller.
 */
using System;
using System.Linq.Expressions;
using System.Xml.Linq;

#nullable enable
#pragma warning disable 0169,0219,1591


namespace Ragtime.Metadata
{
    public partial class Chart
    {
        public partial class Parser: Ragtime.Metadata.Parser<Chart.Builder>
        {
            
            /// <summary>
            /// The parameterless form creates a fresh builder with a null owner.
            /// </summary>
            public Parser() : this(null, null)
            {
            }
            /// <summary>
            /// A given target is filled in place. The owner is used only when a new builder has to
            /// be made.
            /// </summary>
            public Parser(Builder? target, ItemBuilder? owner) : base(target ?? new Builder(owner))
            {
            }

            public override bool ParseElement(XElement value, XElement e)
            {
                // Child names are matched in the parent element's namespace, so a child named
                // Title in another namespace is not recognised and yields false.
                XNamespace ns = value.Name.Namespace;
                if (e.Name == ns + "Name")
                {
                    _Target.Name.Value = e.Value;
                    return true;
                }
                else if (e.Name == ns + "Type")
                {
                    _Target.Type.Value = ParseEnum<ChartType>(e.Value);
                    return true;
                }
                else if (e.Name == ns + "Title")
                {
                    _Target.Title.Value = e.Value;
                    return true;
                }
                else if (e.Name == ns + "Fields")
                {
                    // The nested parser writes into _Target.Fields with the chart builder as
                    // owner, so parsed field names land in the existing nested builder.
                    new Ragtime.Metadata.FieldNames.Parser(_Target.Fields, _Target).Parse(e);
                    return true;
                }
                else if (e.Name == ns + "AggFunction")
                {
                    _Target.AggFunction.Value = ParseEnum<AggFunction>(e.Value);
                    return true;
                }
                else
                    return false;
            }

            public override bool ParseAttribute(String name, String value)
            {
                String? path = null;

                // An attribute name is split at its first dot. For example, Fields.Items.Count
                // becomes name Fields and path Items.Count. Without a dot, the path stays null.
                int pos = name != null ? name.IndexOf('.') : -1;
                if (pos >= 0)
                {
                    path = name.Substring(pos + 1);
                    name = name.Substring(0, pos);
                }
                else
                    path = null;

                // A null name leaves pos at -1 and ends here with an exception.
                if (name == null)
                    throw new ArgumentException("name");

                if (name == "Name")
                {
                    // Only Fields accepts a dotted path. Name, Type, Title and AggFunction throw
                    // when one is present.
                    if (path != null)
                        throw new ArgumentException("Bad name: {0}", name);
                    _Target.Name.Value = value;
                    return true;
                }
                else
                if (name == "Type")
                {
                    if (path != null)
                        throw new ArgumentException("Bad name: {0}", name);
                    _Target.Type.Value = ParseEnum<ChartType>(value);
                    return true;
                }
                else
                if (name == "Title")
                {
                    if (path != null)
                        throw new ArgumentException("Bad name: {0}", name);
                    _Target.Title.Value = value;
                    return true;
                }
                else
                if (name == "Fields")
                {
                    // The path after the dot, or null for a bare Fields attribute, is forwarded to
                    // a new FieldNames parser on the same nested builder.
                    new FieldNames.Parser(_Target.Fields, _Target).ParseAttribute(path, value);
                    return true;
                }
                else
                if (name == "AggFunction")
                {
                    if (path != null)
                        throw new ArgumentException("Bad name: {0}", name);
                    _Target.AggFunction.Value = ParseEnum<AggFunction>(value);
                    return true;
                }
                else
                    return false;
            }

        }
    }
}

#nullable restore
