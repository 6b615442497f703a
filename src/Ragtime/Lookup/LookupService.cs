/*
 * Builds selection lists for a metadata type identified by a Guid, as arrays of Item carrying a
 * value, display text and search text. GetList looks the type up in Cataloque and picks one
 * builder by its kind. Reference objects are read through generated query code and assembled into
 * a tree, other referencable types are read as a flat table, and state models and enums list their
 * states or members. The attribute-marked overload exposes the same list to remote calls through
 * the data service.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Linq.Expressions;

using Ragtime.Dynamic;
using Ragtime.Metadata;

using LinqToDB;

using Ragtime.DataService;

namespace Ragtime.Lookup 
{
    /// <summary>
    /// A node of the returned list; Value holds a Ref Guid for table-backed types and the member's
    /// own value for state models and enums.
    /// </summary>
    public class Item
    {
        public object Value;

        public string Presentation;
        
        public bool IsFolder;

        public string LookupText;

        public Item[] Children;
    }

    [Ragtime.DataService.Service("Ragtime.Lookup")]
    public static class Service
    {
        public static Item[] GetList(Guid typeId)
        {
            var metadata = Cataloque.GetItem(typeId);

            // The checks run in this order and the first match wins; an unmatched kind yields an
            // empty array rather than null.
            if(metadata is Ragtime.Metadata.RefObject) return RunRefObject(metadata as Ragtime.Metadata.RefObject);
            if(metadata is Ragtime.Metadata.IReferencable) return RunReferencable(metadata as Ragtime.Metadata.IReferencable);
            if(metadata is Ragtime.Metadata.StateModel) return RunStateModel(metadata as Ragtime.Metadata.StateModel);
            if(metadata is Ragtime.Metadata.Enum) return RunEnum(metadata as Ragtime.Metadata.Enum);

            return new Item[0];
        }

        [Ragtime.DataService.Method]
        static void GetList(Ragtime.DataService.Call call)
        {
            // Reads "typeId" from the call's parameters and puts the list back on the same call as
            // its result.
            call.SetResult( Service.GetList(call.GetParam<Guid>("typeId")));
        }

        static Item[] RunRefObject(Ragtime.Metadata.RefObject metadata)
        {
            var fields = new List<string>();
            
            fields.Add("Ref = _.Ref");
            fields.Add("Presentation = _.Presentation");
            
            // Optional columns are only projected when the type has them, so unset Record fields
            // keep their defaults.
            if(metadata.Hierarchical) fields.Add("ParentRef = _.ParentRef");
            if(metadata.Hierarchy == Ragtime.Metadata.HierarchyType.ItemsAndFolders) fields.Add("IsFolder = _.IsFolder");
            // Without full-text lookup, search falls back to the presentation text.
            if(metadata.UseFulltextLookup) fields.Add("LookupText = _.LookupText"); else fields.Add("LookupText = _.Presentation");

            var func = new DynamicFunction("LookupService");
            // For a hierarchical type the generated body reads like "return X.Records().Select(_
            // => new Record() { Ref = _.Ref, Presentation = _.Presentation, ParentRef =
            // _.ParentRef, LookupText = _.LookupText });".
            func.AppendLine("return " + metadata.FullName + ".Records().Select(_ => new Ragtime.Lookup.Service.Record() { " + fields.Join(", ") + " });");

            // ToDictionary throws if two records share a Ref.
            var records = func.Invoke<IQueryable<Record>>().ToDictionary(a => a.Ref);

            var byParentRef = records.Values.ToLookup(a => a.ParentRef, a => a);

            // Declared as null first so the lambda can refer to itself recursively.
            Action<Record> addChildrenTo = null;
            addChildrenTo = new Action<Record>(
                parent => 
                {
                    if(!byParentRef.Contains(parent.Ref)) return;
                    var children = byParentRef[parent.Ref].ToArray();
                    if(children.Length > 0)
                    {
                        parent.Children = children;
                        foreach(var child in children)
                        {
                            addChildrenTo(child);
                        }
                    }
                }
            );
            // For non-hierarchical types ParentRef stays Guid.Empty, so every record becomes a
            // root.
            var roots = records.Values.Where(a => a.ParentRef == Guid.Empty).ToArray();

            foreach(var root in roots) addChildrenTo(root);

            return roots.Select(a => a.ToItem()).ToArray();
        }

        public class Record
        {
            public Guid Ref;

            public string Presentation;
            
            public bool IsFolder;

            public string LookupText;

            public Guid ParentRef;

            public Record[] Children;

            /// <summary>
            /// Converts the subtree recursively, turning empty child arrays into null so leaves
            /// carry no Children.
            /// </summary>
            internal Item ToItem() {
                return new Item() {
                    Value = this.Ref,
                    Presentation = this.Presentation,
                    IsFolder = IsFolder,
                    LookupText = LookupText,
                    Children = Children == null || Children.Length == 0 ? null : Children.Select(a => a.ToItem()).ToArray()
                };
            }
        }

        static Item[] RunReferencable(Ragtime.Metadata.IReferencable metadata)
        {
            
            // Rows are returned flat, with the presentation also used as lookup text.
            var table  = Ragtime.RefObject.Data.Table<Ragtime.RefObject.IReferencable>(metadata.Id);

            return table.Select(_ => new Item(){Value = _.Ref, Presentation = _.Presentation, LookupText = _.Presentation }).ToArray();
        }

        static Item[] RunStateModel(Ragtime.Metadata.StateModel metadata)
        {
            var sm = Ragtime.StateModel.Metadata.Extend(metadata.GetMetadataObject().Id, metadata);
            return sm.States.Select(a => new Item(){Value = a.Value, Presentation = a.Ui.Caption, LookupText = a.Ui.Caption }).ToArray();
        }

        static Item[] RunEnum(Ragtime.Metadata.Enum metadata)
        {
            return metadata.Members.Select(a => new Item(){Value = a.Value, Presentation = a.Caption, LookupText = a.Caption }).ToArray();
        }
    }
}
