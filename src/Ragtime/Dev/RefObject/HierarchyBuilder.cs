/*
 * Emits the hierarchy section of a record's partial class. Hierarchical records get both
 * IHasHierarchy interfaces and an init method. That method checks the parent link during
 * validation and, after each store or delete, reports the change to the hierarchy service under
 * the record type id.
 */
using Ragtime.Metadata;

namespace Ragtime.Dev.RefObject {
  class HierarchyBuilder: BackendBuilder<DevObject> {
    public HierarchyBuilder(CsBuilder<DevObject> owner): base(owner) { }

    public override void Run() {
      // The region is always emitted. Non-hierarchical records still need IsFolder, which always
      // reads false and ignores any value set.
      using (Region("Технология 'Древовидный справочник'")) {
        if(@_.Metadata.Hierarchical) {
          using (WriteBlock($"partial class {@_.Metadata.Name}: Ragtime.Data.IHasHierarchy, Ragtime.Data.IHasHierarchy<{@_.Metadata.FullName}>")) {
            // IsSubtreePart rejects a parent that is this record or lies below it, for example
            // making a record its own parent. The two folder checks are written only for
            // ItemsAndFolders or Hybrid hierarchies, a choice made while generating. An empty
            // ParentRef skips the can-have-children check. AfterDelete passes only the type id to
            // Forget.
            WriteLine(@$"
              [global::Ragtime.Runtime.Init]
              public static void ΞHierarchyInitΞ() {{
                var typeId = {@_.Metadata.FullName}.Metadata.Id;
                OnValidate += (e, getOld, getDiff) => {{
                  var tree = Ragtime.RefObject.Data.GetTree<{@_.Metadata.FullName}>();
                  Ragtime.ApplicationError.ThrowIf(tree.IsSubtreePart(e.ParentRef, e.Ref), ""Родитель указан неверно. Указанный родитель является ребенком этой записи или этой же записью"");
                  {IF(@_.Metadata.Hierarchy.In(HierarchyType.ItemsAndFolders, HierarchyType.Hybrid), () => @$"
                    Ragtime.ApplicationError.ThrowIf(e.ParentRef != Guid.Empty && !tree.CanHaveChildren(e.ParentRef), ""Указанный родитель не может иметь дочерних элементов"");
                    Ragtime.ApplicationError.ThrowIf(!e.IsFolder && tree.HasChildFolders(e.Ref), ""Среди детей элемента имеются папки, что не допускается"");
                  ")}
                }};
                AfterStore  += e => Ragtime.Data.Hierarchy.Service.Update(typeId, e.Ref, e.ParentRef, e.IsFolder, e.CanHaveChildren);
                AfterDelete += (@ref, getOld) => Ragtime.Data.Hierarchy.Service.Forget(typeId);
              }}
            ");
          }
        }
        else {
          using (WriteBlock($"partial class {@_.Metadata.Name}")) {
            WriteLine($"bool global::Ragtime.RefObject.IRefObject.IsFolder {{ get => false; set {{}} }}");
          }
        }
      }
    }
  }
}
