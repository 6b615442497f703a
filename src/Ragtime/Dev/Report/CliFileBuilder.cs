/*
 * Emits CLI output for a report made up of only the preamble and an empty main namespace.
 */
namespace Ragtime.Dev.Report
{
  using Ragtime.Unit;
  using System.Runtime.CompilerServices;

  internal class CliFileBuilder: CliBuilder<DevObject>
  {
    // ****
    public CliFileBuilder(DevObject devObject): base(devObject) { }
    public override void Run()
    {
      Preamble();
      using(MainNamespace())
      {
      }
    }
  }
}
