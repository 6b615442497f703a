/*
 * Writes the CLI source from one table-like builder: C# members go inside the main class, and COM
 * members go in a separate COM namespace after it.
 */
namespace Ragtime.Dev.InfoReg {
  class CliFileBuilder: CliBuilder<DevObject> {
    public CliFileBuilder(DevObject devObject): base(devObject) { }
    public override void Run() {
      var builder = Helper.NewTableLikeBuilder(this, @_.Metadata);
      Preamble();
      BlankLine(1);
      using(MainNamespace()) {
        using(MainClass()) {
          builder.RunCs();
        }
      }
      BlankLine(1);
      using(ComNamespace()) {
        builder.RunCom();
      }
    }
  }
}
