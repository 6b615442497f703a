/*
 * Keeps the parent/child tree of business processes consistent. Validation checks the proposed
 * parent against the whole tree, and store and delete push changes to the hierarchy service.
 */
using System;

using Ragtime;
using Ragtime.RefObject;
using Ragtime.Metadata;
using Ragtime.Data.Hierarchy;

namespace Ragtime.BusinessAnalisys
{
    public partial class BusinessProcess
    {
        [Runtime.Init]
        public static void ΞHierarchyInitΞ()
        {
            var typeId = Metadata.Id;
            OnValidate += ( e, getOld, getDiff ) =>
            {
                // The tree is loaded fresh on each validation, so the checks see every stored
                // record.
                var tree = Ragtime.RefObject.Data.GetTree<BusinessProcess>( null, null );
                // Setting a record as its own parent or descendant would create a cycle; an empty
                // ParentRef passes the next check.
                ApplicationError.ThrowIf( tree.IsSubtreePart( e.ParentRef, e.Ref ), "Родитель указан неверно. Указанный родитель является ребенком этой записи или этой же записью" );
                ApplicationError.ThrowIf( e.ParentRef != Guid.Empty && !tree.CanHaveChildren( e.ParentRef ), "Указанный родитель не может иметь дочерних элементов" );
                ApplicationError.ThrowIf( !e.IsFolder && tree.HasChildFolders( e.Ref ), "Среди детей элемента имеются папки, что не допускается" );
            };
            AfterStore += e => Ragtime.Data.Hierarchy.Service.Update( typeId, e.Ref, e.ParentRef, e.IsFolder, e.CanHaveChildren );
            // Deletion discards the cached hierarchy for the whole type rather than removing one
            // node.
            AfterDelete += ( @ref, getOld ) => Ragtime.Data.Hierarchy.Service.Forget( typeId );
        }
    }
}
