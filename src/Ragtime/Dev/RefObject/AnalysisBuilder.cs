/*
 * Emits the C# source for a reference object's analysis pass. Inside the main namespace and class
 * it writes, in order, a partial class with the parameters, an optional state enum, the table-like
 * part and a nested class with one field per motion. GetTables lists the object's tables: the
 * parameters come first, followed by whatever the table-like analyzer yields.
 */
using System;
using System.Collections.Generic;
using Ragtime.Dev.TableLike;
using Ragtime.Metadata;
namespace Ragtime.Dev.RefObject {
  internal class AnalysisBuilder : BackendBuilder<DevObject> {
    public AnalysisBuilder(DevObject devObject) : base(devObject) { }

    public override void Run() {
      using (MainNamespace()) {
        using (MainClass()) {
          Parameters();
          StateEnum();
          // The table-like section goes through a helper builder that shares this writer, so its
          // text lands between the state enum and the motions.
          Helper.NewTableLikeAnalysisBuilder(this, _.Metadata).Run();
          Motions();
        }
      }
    }

    private void Parameters() {
      using (WriteBlock($@"public partial class {_.Metadata.Name}")) {
        Helper.NewParametersAnalysisBuilder(this, _.Metadata.Parameters).Run();
      }
    }

    private void StateEnum() {
      if (_.Metadata.HasStateModel) {
        MetadataAttributes(_.Metadata.StateModel.StateEnum, true);
        using (WriteBlock($@"public enum {_.Metadata.Name}State")) {
          foreach (var state in _.Metadata.StateModel.States) {
            // Each state keeps its explicit numeric value, so the generated enum matches the
            // metadata values and not the declaration order.
            WriteLine($@"{state.Name} = {state.Value},");
          }
        }
      }
    }

    private void Motions() {
      if (_.Metadata.Motions.Count > 0) {
        using (WriteBlock($@"public partial class {_.Metadata.Name}")) {
          using (WriteBlock($@"public class ΞMotionsΞ")) {
            // Each field name is Ξ plus a MurmurString hash of the UTF-8 bytes of the motion's
            // type name, which keeps the identifier ASCII-free of the type's punctuation;
            // blankLines: 0 writes the fields on consecutive lines.
            WriteLines(_.Metadata.Motions,
              m => $@"public {m.Type} Ξ{Ragtime.Utils.MurmurString(Ragtime.Utils.AsUtf8(m.Type))};", blankLines: 0);
          }
        }
      }
    }

    public static IEnumerable<(string ClassFullName, Guid TypeId, object Metadata)> GetTables(Ragtime.Metadata.RefObject metadata) {
      // The "+" joins the outer and nested names the way reflection names nested types; the
      // parameters table carries Guid.Empty as its type id.
      yield return (metadata.FullName + "+" + metadata.Parameters.Name, Guid.Empty, metadata.Parameters);

      foreach (var t in Ragtime.Dev.TableLike.CodeAnalyzer.GetTables(metadata.FullName, metadata.Id, metadata)) {
        yield return t;
      }
    }
  }
}
