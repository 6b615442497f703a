/*
 * Generates an accumulation register's C# file from two table-like builders, one for the
 * register's own metadata and one for its balance record. Both builders first write their C#
 * members inside the main namespace and class, then their COM members in a separate namespace, in
 * the same order each time.
 */
using Ragtime.Dev.TableLike;

namespace Ragtime.Dev.AccReg
{
  class CliFileBuilder: CliBuilder<DevObject>
  {
    public CliFileBuilder(DevObject devObject): base(devObject) { }

    public override void Run()
    {
      var mainBuilder = Helper.NewTableLikeBuilder<DevObject>(this, @_.Metadata);
      var balanceBuilder = Helper.NewTableLikeBuilder<DevObject>(this, @_.Metadata.BalanceRecord);
      Preamble();
      BlankLine();
      using(MainNamespace())
      using(MainClass())
      {
        //Builders
        mainBuilder.RunCs();
        balanceBuilder.RunCs();
      }    
      BlankLine();
      using(ComNamespace())
      {
        mainBuilder.RunCom();
        balanceBuilder.RunCom();
      }
    }
  }
}
