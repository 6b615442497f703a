/*
 * Runs the Main_0003_Gallanex step: UpdateSchema calls AddField("OkeiRef") on a ref_cmn_Mat
 * DbTool, and UpdateData is not overridden here.
 */
using Ragtime.Metadata;
using Ragtime.Data;
using Ragtime.Data.DbUpgrade;

namespace Main_0003_Gallanex
{
    [UseAttribute("RefBooks.ref_cmn_Mat", "refbook")]
    public class Transition : Ragtime.Data.DbUpgrade.Transition
    {
        RefBooks.ref_cmn_Mat.DbTool refbook = new RefBooks.ref_cmn_Mat.DbTool();

        public override void UpdateSchema()
        {
            refbook.AddField("OkeiRef");
        }
    }
}
