/*
 * Upgrade step tied by the Use attribute to Ragtime.BusinessAnalisys.Document; UpdateSchema runs
 * AddStateModel and then AddEditions on one Document tool kept in a field.
 */
using Ragtime;
using Ragtime.Data.DbUpgrade;
using Ragtime.Data;
using Ragtime.BusinessAnalisys;

namespace Main_0183_BA
{
    [global::Ragtime.Data.DbUpgrade.Use("Ragtime.BusinessAnalisys.Document", null)]
    public class Transition : global::Ragtime.Data.DbUpgrade.Transition
    {
        Main_0183_BA.Ragtime.BusinessAnalisys.Document.DbTool Document = new Main_0183_BA.Ragtime.BusinessAnalisys.Document.DbTool();

        public override void UpdateSchema()
        {
            Document.AddStateModel();
            Document.AddEditions();
        }
    }
}
