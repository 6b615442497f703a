/*
 * Reads a RefObject definition from LINQ to XML into a Builder. Scalar settings are assigned to
 * the builder's Property values. Single nested parts are parsed into the builder's existing
 * sub-builders, while each repeated element is parsed into a new builder and added to its
 * collection. Element and attribute names match those the Serializer writes.
 */
using System;
using System.Xml.Linq;

namespace Ragtime.Metadata
{
	public partial class RefObject {
		// - Parser
		
		public class Parser : Ragtime.Metadata.Parser<Builder>
		{
		/// <summary>
		/// The parameterless constructor targets a new builder that has no owner.
		/// </summary>
		public Parser() : this(null, null) {}
			/// <summary>
			/// When no target is given, the parser makes a new builder under the given owner.
			/// </summary>
			public Parser(Builder target, ItemBuilder owner) : base(target ?? new Builder(owner))
			{}

			public override bool ParseElement(XElement value, XElement e) {
				// Child elements are matched in the namespace of the element being parsed, so a
				// child in another namespace is not recognised.
				var ns=value.Name.Namespace;
				
					if(e.Name==ns+"Id") {
						_Target.Id.Value=ParseGuid(e.Value);
						return true;
					}
					if(e.Name==ns+"DbName") {
						_Target.DbName.Value=e.Value;
						return true;
					}
					if(e.Name==ns+"Namespace") {
						_Target.Namespace.Value=e.Value;
						return true;
					}
					if(e.Name==ns+"Class") {
						_Target.Class.Value=e.Value;
						return true;
					}
					if(e.Name==ns+"Name") {
						_Target.Name.Value=e.Value;
						return true;
					}
					if(e.Name==ns+"NamePlural") {
						_Target.NamePlural.Value=e.Value;
						return true;
					}
					if(e.Name==ns+"Group") {
						_Target.Group.Value=e.Value;
						return true;
					}
					if(e.Name==ns+"Ui") {
						// The nested parser writes into the existing Ui sub-builder, so values set
						// earlier are kept unless the element sets them again.
						new RefObjectUi.Parser(_Target.Ui, _Target).Parse(e);
						return true;
					}
					if(e.Name==ns+"Hierarchy") {
						_Target.Hierarchy.Value=ParseEnum<HierarchyType>(e.Value);
						return true;
					}
					if(e.Name==ns+"Folder") {
						new FieldNames.Parser(_Target.Folder, _Target).Parse(e);
						return true;
					}
					if(e.Name==ns+"Storage") {
						new TableStorage.Parser(_Target.Storage, _Target).Parse(e);
						return true;
					}
					if(e.Name==ns+"Doc") {
						new Documentation.Parser(_Target.Doc, _Target).Parse(e);
						return true;
					}
					if(e.Name==ns+"Internal") {
						_Target.Internal.Value=ParseBool(e.Value);
						return true;
					}
					if(e.Name==ns+"Security") {
						new Security.Parser(_Target.Security, _Target).Parse(e);
						return true;
					}
					if(e.Name==ns+"Parameter") {
						// Each Parameter element yields a new builder owned by the target. The
						// other collection elements below work the same way.
						_Target.Parameters.Add(new Parameter.Parser(null, _Target).Parse(e));
						return true;
					}
					if(e.Name==ns+"FieldGroup") {
						_Target.RootFieldGroups.Add(new FieldGroup.Parser(null, _Target).Parse(e));
						return true;
					}
					if(e.Name==ns+"Field") {
						_Target.Fields.Add(new Field.Parser(null, _Target).Parse(e));
						return true;
					}
					if(e.Name==ns+"TablePart") {
						_Target.TableParts.Add(new TablePart.Parser(null, _Target).Parse(e));
						return true;
					}
					if(e.Name==ns+"Index") {
						_Target.Indexes.Add(new Index.Parser(null, _Target).Parse(e));
						return true;
					}
					if(e.Name==ns+"StateModel") {
						new StateModel.Parser(_Target.StateModel, _Target).Parse(e);
						return true;
					}
					if(e.Name==ns+"TrackHistory") {
						_Target.TrackHistory.Value=ParseBool(e.Value);
						return true;
					}
					if(e.Name==ns+"UseAttachments") {
						_Target.UseAttachments.Value=ParseBool(e.Value);
						return true;
					}
					if(e.Name==ns+"UseDiscussion") {
						_Target.UseDiscussion.Value=ParseBool(e.Value);
						return true;
					}
					if(e.Name==ns+"UseEditions") {
						_Target.UseEditions.Value=ParseBool(e.Value);
						return true;
					}
					if(e.Name==ns+"UseFulltextLookup") {
						_Target.UseFulltextLookup.Value=ParseBool(e.Value);
						return true;
					}
					if(e.Name==ns+"Motion") {
						_Target.Motions.Add(new Motion.Parser(null, _Target).Parse(e));
						return true;
					}
					if(e.Name==ns+"UseExternalRef") {
						_Target.UseExternalRef.Value=ParseBool(e.Value);
						return true;
					}
				// Returning false leaves unknown elements to the base parser.
				return false;
			}
			
			/// <summary>
			/// Follows the same split and dispatch rules as the designer's LoadAttribute, but
			/// writes into the builder.
			/// </summary>
			public override bool ParseAttribute(string name, string value) {
			
				string subName=null;
				// Example: "Storage.Param" is sent to the storage parser as "Param".
				var i=name?.IndexOf('.') ?? -1;
				if(i>=0) {
					subName=name.Substring(i+1);
					name=name.Substring(0, i);
				} else {
					subName=null;
				}
				if(name==null) throw new ArgumentException("name");
				if(name=="Id") {
					if(subName!=null) throw new ArgumentException("Bad name: {0}", name);
					_Target.Id.Value=ParseGuid(value);
					return true;
				}
				if(name=="DbName") {
					if(subName!=null) throw new ArgumentException("Bad name: {0}", name);
					_Target.DbName.Value=value;
					return true;
				}
				if(name=="Namespace") {
					if(subName!=null) throw new ArgumentException("Bad name: {0}", name);
					_Target.Namespace.Value=value;
					return true;
				}
				if(name=="Class") {
					if(subName!=null) throw new ArgumentException("Bad name: {0}", name);
					_Target.Class.Value=value;
					return true;
				}
				if(name=="Name") {
					if(subName!=null) throw new ArgumentException("Bad name: {0}", name);
					_Target.Name.Value=value;
					return true;
				}
				if(name=="NamePlural") {
					if(subName!=null) throw new ArgumentException("Bad name: {0}", name);
					_Target.NamePlural.Value=value;
					return true;
				}
				if(name=="Group") {
					if(subName!=null) throw new ArgumentException("Bad name: {0}", name);
					_Target.Group.Value=value;
					return true;
				}
				if(name=="Ui") {
					new RefObjectUi.Parser(_Target.Ui, _Target).ParseAttribute(subName, value);
					return true;
				}
				if(name=="Hierarchy") {
					if(subName!=null) throw new ArgumentException("Bad name: {0}", name);
					_Target.Hierarchy.Value=ParseEnum<HierarchyType>(value);
					return true;
				}
				if(name=="Folder") {
					new FieldNames.Parser(_Target.Folder, _Target).ParseAttribute(subName, value);
					return true;
				}
				if(name=="Storage") {
					new TableStorage.Parser(_Target.Storage, _Target).ParseAttribute(subName, value);
					return true;
				}
				if(name=="Doc") {
					new Documentation.Parser(_Target.Doc, _Target).ParseAttribute(subName, value);
					return true;
				}
				if(name=="Internal") {
					if(subName!=null) throw new ArgumentException("Bad name: {0}", name);
					_Target.Internal.Value=ParseBool(value);
					return true;
				}
				if(name=="Security") {
					new Security.Parser(_Target.Security, _Target).ParseAttribute(subName, value);
					return true;
				}
				if(name=="StateModel") {
					new StateModel.Parser(_Target.StateModel, _Target).ParseAttribute(subName, value);
					return true;
				}
				if(name=="TrackHistory") {
					if(subName!=null) throw new ArgumentException("Bad name: {0}", name);
					_Target.TrackHistory.Value=ParseBool(value);
					return true;
				}
				if(name=="UseAttachments") {
					if(subName!=null) throw new ArgumentException("Bad name: {0}", name);
					_Target.UseAttachments.Value=ParseBool(value);
					return true;
				}
				if(name=="UseDiscussion") {
					if(subName!=null) throw new ArgumentException("Bad name: {0}", name);
					_Target.UseDiscussion.Value=ParseBool(value);
					return true;
				}
				if(name=="UseEditions") {
					if(subName!=null) throw new ArgumentException("Bad name: {0}", name);
					_Target.UseEditions.Value=ParseBool(value);
					return true;
				}
				if(name=="UseFulltextLookup") {
					if(subName!=null) throw new ArgumentException("Bad name: {0}", name);
					_Target.UseFulltextLookup.Value=ParseBool(value);
					return true;
				}
				if(name=="UseExternalRef") {
					if(subName!=null) throw new ArgumentException("Bad name: {0}", name);
					_Target.UseExternalRef.Value=ParseBool(value);
					return true;
				}
				// Collection members have no attribute form and fall through here.
				return false;
			}
		}
	}
}
