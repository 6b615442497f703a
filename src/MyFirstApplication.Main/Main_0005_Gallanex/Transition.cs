/*
 * Schema upgrade step whose UpdateSchema calls AddStateModel on a WayBill DbTool built from the
 * Docs.WayBill mapping in this namespace.
 */
using LinqToDB;
using LinqToDB.Data;
using LinqToDB.Mapping;
using Ragtime.Data.DbUpgrade;
using static Ragtime.Data.DbUpgrade.StdTables;

namespace Main_0005_Gallanex
{
   [Use("Docs.WayBill", "doc")]
   public class Transition : Ragtime.Data.DbUpgrade.Transition
   {
      Docs.WayBill.DbTool doc = new Docs.WayBill.DbTool();

      public override void UpdateSchema()
      {
         doc.AddStateModel();
      }
   }
}
