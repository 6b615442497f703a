using Ragtime.Dev.TableLike;

namespace Ragtime.Dev.AccReg
{
  /// <summary>
  /// Emits the server-side file with main-record and balance-record table builders, both in the
  /// main class and in the COM namespace.
  /// </summary>
  class CliFileBuilder: CliBuilder<DevObject>
  {
    public CliFileBuilder(DevObject devObject): base(devObject) { }

    public override void Run()
    {
      var mba = Helper.NewTableLikeBuilder<DevObject>(this, @_.Metadata);
      var bba = Helper.NewTableLikeBuilder<DevObject>(this, @_.Metadata.BalanceRecord);
      Preamble();
      BlankLine();
      // Both builders have to run inside the main class block so their code is nested in it.
      using(MainNamespace())
      using(MainClass())
      {
        //Builders
        mba.RunCs();
        bba.RunCs();
      }    
      BlankLine();
      using(ComNamespace())
      {
        mba.RunCom();
        bba.RunCom();
      }
    }
  }
}
