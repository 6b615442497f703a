/*
 * Schema upgrade step whose UpdateSchema calls Create on a WayBill DbTool held in a field, so
 * running the step invokes that tool's table creation.
 */
using LinqToDB;
using LinqToDB.Data;
using LinqToDB.Mapping;
using Ragtime.Data.DbUpgrade;
using static Ragtime.Data.DbUpgrade.StdTables;

namespace Main_0004_Gallanex
{
   [Use("Docs.WayBill", "doc")]
   public class Transition : Ragtime.Data.DbUpgrade.Transition
   {
      Docs.WayBill.DbTool doc = new Docs.WayBill.DbTool();

      public override void UpdateSchema()
      {
         doc.Create();
      }
   }
}
