/*
 * Reads a field definition from XML into a Field.Builder. Each element and attribute is first
 * offered to a FieldBase.Parser that writes into the same builder. Only when that parser declines
 * does this one match field-specific names: it sets the builder's Property values or hands
 * Storage, Rules and Numerator to their own parsers, with the field builder as owner. Both methods
 * return false for names they do not recognise.
 */
using Ragtime.Dev;
using System.Xml.Linq;
using System;
#nullable enable

namespace Ragtime.Metadata
{
    public partial class Field
    {
        public class Parser : Parser<Field.Builder>
        {
            /// <summary>
            /// Parser for the inherited members; it shares _Target with this parser.
            /// </summary>
            private FieldBase.Parser _Base;

            /// <summary>
            /// Parses into a new builder that has no owner.
            /// </summary>
            public Parser() : this(null, null) { }

            /// <summary>
            /// A null target gets a fresh Field.Builder under owner. _Target, set by the base
            /// constructor, is then handed to the base-member parser so that both fill one builder.
            /// </summary>
            public Parser(Field.Builder? target, ItemBuilder? owner) : base(target??new Field.Builder(owner))
            {
                _Base = new FieldBase.Parser(_Target, owner);
            }

            public override bool ParseElement(XElement value, XElement e)
            {
                // Base members take priority, so a name handled there never reaches the checks
                // below.
                if(_Base.ParseElement(value, e))
                    return true;
                // Field element names are matched in the namespace of the parent element, so a
                // child in another namespace is not recognised.
                var ns = value.Name.Namespace;
                if(e.Name == ns + "Storage")
                {
                    // A new nested parser fills the builder's existing Storage builder, with the
                    // field builder as owner; Rules and Numerator below work the same way.
                    new FieldStorage.Parser(_Target.Storage, _Target).Parse(e);
                    return true;
                }
                if(e.Name == ns + "Expression")
                {
                    // Text content is stored as is, while boolean and enum elements go through
                    // ParseBool and ParseEnum.
                    _Target.Expression.Value = e.Value;
                    return true;
                }
                if(e.Name == ns + "Default")
                {
                    _Target.Default.Value = ParseBool(e.Value);
                    return true;
                }
                if(e.Name == ns + "Rules")
                {
                    new FieldRules.Parser(_Target.Rules, _Target).Parse(e);
                    return true;
                }
                if(e.Name == ns + "Numerator")
                {
                    new Numerator.Parser(_Target.Numerator, _Target).Parse(e);
                    return true;
                }
                if(e.Name == ns + "Unstable")
                {
                    _Target.Unstable.Value = ParseBool(e.Value);
                    return true;
                }
                if(e.Name == ns + "RowId")
                {
                    _Target.RowId.Value = ParseBool(e.Value);
                    return true;
                }
                if(e.Name == ns + "FilterType")
                {
                    _Target.FilterType.Value = e.Value;
                    return true;
                }
                if(e.Name == ns + "Totals")
                {
                    _Target.Totals.Value = ParseBool(e.Value);
                    return true;
                }
                if(e.Name == ns + "Grouping")
                {
                    _Target.Grouping.Value = ParseBool(e.Value);
                    return true;
                }
                if(e.Name == ns + "Pivoting")
                {
                    _Target.Pivoting.Value = ParseBool(e.Value);
                    return true;
                }
                // AggFunctions stays the raw comma-separated text; Field.GetAggFunctions later
                // splits it, parses each name and throws OperationError on an unknown one.
                if(e.Name == ns + "AggFunctions")
                {
                    _Target.AggFunctions.Value = e.Value;
                    return true;
                }
                if(e.Name == ns + "AggFunction")
                {
                    // AggFunction, ChartDataType and FulltextLookup are parsed by ParseEnum into
                    // their own enum types.
                    _Target.AggFunction.Value = ParseEnum<AggFunction>(e.Value);
                    return true;
                }
                if(e.Name == ns + "ChartDataType")
                {
                    _Target.ChartDataType.Value = ParseEnum<ChartDataType>(e.Value);
                    return true;
                }
                if(e.Name == ns + "FulltextLookup")
                {
                    _Target.FulltextLookup.Value = ParseEnum<FieldFulltextLookup>(e.Value);
                    return true;
                }
                if(e.Name == ns + "DoNotUseReason")
                {
                    _Target.DoNotUseReason.Value = e.Value;
                    return true;
                }
                if(e.Name == ns + "RecNo")
                {
                    _Target.RecNo.Value = ParseBool(e.Value);
                    return true;
                }
                if(e.Name == ns + "NonClonable")
                {
                    _Target.NonClonable.Value = ParseBool(e.Value);
                    return true;
                }
                // Unknown element: the caller gets false.
                return false;
            }

            public override bool ParseAttribute(string name, string value)
            {
                // Base attributes are tried first.
                if(_Base.ParseAttribute(name, value))
                    return true;
                // Splits at the first dot: Rules.IfEmpty gives name Rules and suffix IfEmpty, and
                // Storage.Param.X gives Storage and Param.X. A null name yields no suffix and is
                // rejected with ArgumentException below.
                var at = name?.IndexOf('.')??-1;
                string? i;
                if(at >=0)
                {
                    i = name!.Substring(at+1);
                    name = name.Substring(0, at);
                }
                else
                {
                    i = null;
                }
                if(name==null)
                    throw new ArgumentException("name");
                if(name=="Storage")
                {
                    // For a nested group, the suffix (or null when there is none) is passed to a
                    // new parser for that nested builder.
                    new FieldStorage.Parser(_Target.Storage, _Target).ParseAttribute(i, value);
                    return true;
                }
                if(name=="Expression")
                {
                    // Plain properties take no suffix, so a name such as Expression.X throws
                    // ArgumentException.
                    if(i!=null)
                        throw new ArgumentException("Bad name: {0}", name);
                    _Target.Expression.Value = value;
                    return true;
                }
                if(name=="Default")
                {
                    if(i!=null)
                        throw new ArgumentException("Bad name: {0}", name);
                    _Target.Default.Value = ParseBool(value);
                    return true;
                }
                if(name=="Rules")
                {
                    new FieldRules.Parser(_Target.Rules, _Target).ParseAttribute(i, value);
                    return true;
                }
                if(name=="Numerator")
                {
                    new Numerator.Parser(_Target.Numerator, _Target).ParseAttribute(i, value);
                    return true;
                }
                if(name=="Unstable")
                {
                    if(i!=null)
                        throw new ArgumentException("Bad name: {0}", name);
                    _Target.Unstable.Value = ParseBool(value);
                    return true;
                }
                if(name=="RowId")
                {
                    if(i!=null)
                        throw new ArgumentException("Bad name: {0}", name);
                    _Target.RowId.Value = ParseBool(value);
                    return true;
                }
                if(name=="FilterType")
                {
                    if(i!=null)
                        throw new ArgumentException("Bad name: {0}", name);
                    _Target.FilterType.Value = value;
                    return true;
                }
                if(name=="Totals")
                {
                    if(i!=null)
                        throw new ArgumentException("Bad name: {0}", name);
                    _Target.Totals.Value = ParseBool(value);
                    return true;
                }
                if(name=="Grouping")
                {
                    if(i!=null)
                        throw new ArgumentException("Bad name: {0}", name);
                    _Target.Grouping.Value = ParseBool(value);
                    return true;
                }
                if(name=="Pivoting")
                {
                    if(i!=null)
                        throw new ArgumentException("Bad name: {0}", name);
                    _Target.Pivoting.Value = ParseBool(value);
                    return true;
                }
                if(name=="AggFunctions")
                {
                    if(i!=null)
                        throw new ArgumentException("Bad name: {0}", name);
                    _Target.AggFunctions.Value = value;
                    return true;
                }
                if(name=="AggFunction")
                {
                    if(i!=null)
                        throw new ArgumentException("Bad name: {0}", name);
                    _Target.AggFunction.Value = ParseEnum<AggFunction>(value);
                    return true;
                }
                if(name=="ChartDataType")
                {
                    if(i!=null)
                        throw new ArgumentException("Bad name: {0}", name);
                    _Target.ChartDataType.Value = ParseEnum<ChartDataType>(value);
                    return true;
                }
                if(name=="FulltextLookup")
                {
                    if(i!=null)
                        throw new ArgumentException("Bad name: {0}", name);
                    _Target.FulltextLookup.Value = ParseEnum<FieldFulltextLookup>(value);
                    return true;
                }
                if(name=="DoNotUseReason")
                {
                    if(i!=null)
                        throw new ArgumentException("Bad name: {0}", name);
                    _Target.DoNotUseReason.Value = value;
                    return true;
                }
                if(name=="RecNo")
                {
                    if(i!=null)
                        throw new ArgumentException("Bad name: {0}", name);
                    _Target.RecNo.Value = ParseBool(value);
                    return true;
                }
                if(name=="NonClonable")
                {
                    if(i!=null)
                        throw new ArgumentException("Bad name: {0}", name);
                    _Target.NonClonable.Value = ParseBool(value);
                    return true;
                }
                // Unknown attribute: the caller gets false.
                return false;
            }
        }
    }
}
