/*
 * Reads cloud-part settings from XML into a CloudPart.Builder. Name, Caption, Icon and Type may
 * appear as child elements or attributes and are stored as plain strings, with no enum parsing and
 * no nested parser. A name it does not know yields false, leaving that name to the caller.
 */
using System;
using System.Linq.Expressions;
using System.Xml.Linq;

#nullable enable
#pragma warning disable 0169,0219,1591


namespace Ragtime.Metadata
{
    public partial class CloudPart
    {
        public partial class Parser: Ragtime.Metadata.Parser<CloudPart.Builder>
        {
            
            public Parser() : this(null, null)
            {
            }
            /// <summary>
            /// A given target is filled in place. Otherwise a new builder with the given owner is
            /// created, and the parameterless form passes null for both.
            /// </summary>
            public Parser(Builder? target, ItemBuilder? owner) : base(target ?? new Builder(owner))
            {
            }

            public override bool ParseElement(XElement value, XElement e)
            {
                // Children match only in the parent element's namespace, and any other child
                // returns false.
                XNamespace ns = value.Name.Namespace;
                if (e.Name == ns + "Name")
                {
                    _Target.Name.Value = e.Value;
                    return true;
                }
                else if (e.Name == ns + "Caption")
                {
                    _Target.Caption.Value = e.Value;
                    return true;
                }
                else if (e.Name == ns + "Icon")
                {
                    _Target.Icon.Value = e.Value;
                    return true;
                }
                else if (e.Name == ns + "Type")
                {
                    _Target.Type.Value = e.Value;
                    return true;
                }
                else
                    return false;
            }

            public override bool ParseAttribute(String name, String value)
            {
                String? path = null;

                // The name is split at its first dot, so Caption.Text gives name Caption and path
                // Text. No cloud-part attribute takes a path, so any recognised name with a dot
                // throws.
                int pos = name != null ? name.IndexOf('.') : -1;
                if (pos >= 0)
                {
                    path = name.Substring(pos + 1);
                    name = name.Substring(0, pos);
                }
                else
                    path = null;

                // A null name leaves pos at -1 and is rejected here.
                if (name == null)
                    throw new ArgumentException("name");

                if (name == "Name")
                {
                    if (path != null)
                        throw new ArgumentException("Bad name: {0}", name);
                    _Target.Name.Value = value;
                    return true;
                }
                else
                if (name == "Caption")
                {
                    if (path != null)
                        throw new ArgumentException("Bad name: {0}", name);
                    _Target.Caption.Value = value;
                    return true;
                }
                else
                if (name == "Icon")
                {
                    if (path != null)
                        throw new ArgumentException("Bad name: {0}", name);
                    _Target.Icon.Value = value;
                    return true;
                }
                else
                if (name == "Type")
                {
                    if (path != null)
                        throw new ArgumentException("Bad name: {0}", name);
                    _Target.Type.Value = value;
                    return true;
                }
                else
                    return false;
            }

        }
    }
}

#nullable restore
