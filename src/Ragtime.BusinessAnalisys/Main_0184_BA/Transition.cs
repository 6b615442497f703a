/*
 * Upgrade step tied by the Use attribute to Ragtime.BusinessAnalisys.DocAction; UpdateSchema asks
 * its DocAction tool to alter Presentation, declared in this step as NVarChar of length 255.
 */
using Ragtime;
using Ragtime.Data.DbUpgrade;
using Ragtime.BusinessAnalisys;
using Ragtime.Data;

namespace Main_0184_BA
{
    [global::Ragtime.Data.DbUpgrade.Use("Ragtime.BusinessAnalisys.DocAction", null)]
    public class Transition : global::Ragtime.Data.DbUpgrade.Transition
    {
        Main_0184_BA.Ragtime.BusinessAnalisys.DocAction.DbTool DocAction = new Main_0184_BA.Ragtime.BusinessAnalisys.DocAction.DbTool();

        public override void UpdateSchema()
        {
            DocAction.AlterField("Presentation");
        }
    }
}
