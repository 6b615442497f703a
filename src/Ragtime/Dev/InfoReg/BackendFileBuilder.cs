/*
 * Writes the backend source for an information register in a fixed order. First come the preamble,
 * then the table-like code, the rule set and the API inside the main class, and last the
 * table-viewer support outside the namespace. The rule-set and table-viewer helper builders are
 * configured through delegate properties before they run.
 */
using System;

namespace Ragtime.Dev.InfoReg {
  class BackendFileBuilder: BackendBuilder<DevObject> {
    public BackendFileBuilder(DevObject devObject): base(devObject, null) { }
    public override void Run() {
      Preamble();
      using(MainNamespace()) {
        using(MainClass()) {
          Helper.NewTableLikeBuilder(this, @_.Metadata).Run();
          RuleSet();
          new ApiBuilder(this).Run();
        }
      }
      // This runs after both using blocks have closed, so the table-viewer code lands outside the
      // main namespace and class.
      TableViewerSupport();
    }

    //----------------------------------------

    Action DoGetRecords(string fullName) => () => {
      WriteLine(@$"var records = global::{fullName}.PermittedRecords();");
    };

    void TableViewerSupport() {
      var b = Helper.NewTableViewerBuilder(this, @_.Metadata);
      b.DoGetRecords = DoGetRecords(@_.Metadata.FullName);
      // Node records are fetched the same way as ordinary records, by reusing the same delegate.
      b.DoGetNodeRecords = b.DoGetRecords;
      b.Run();
    }

    void RuleSet() {
      var b = Helper.NewRuleSetBuilder(this, @_.Metadata);
      b.Methods = () => {
        BlankLine(1);
        WriteLine($"public static RuleSet GetRuleSet(object _entity) {{ /* Это заглушка. Нет пока времени реализовать правильно. Если вам надо - зовите Аркадия */ return new RuleSet(); }}");
      };
      b.Run();
    }
  }
}
