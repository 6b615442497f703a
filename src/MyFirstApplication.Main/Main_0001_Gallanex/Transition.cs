/*
 * Runs the Main_0001_Gallanex step: UpdateSchema calls Create on a ref_cmn_OKEI DbTool held in the
 * refbook field, and UpdateData does nothing.
 */
using Ragtime.Metadata;
using Ragtime.Data;
using Ragtime.Data.DbUpgrade;

namespace Main_0001_Gallanex
{
    [UseAttribute("RefBooks.ref_cmn_OKEI", "refbook")]
    public class Transition : Ragtime.Data.DbUpgrade.Transition
    {
        RefBooks.ref_cmn_OKEI.DbTool refbook = new RefBooks.ref_cmn_OKEI.DbTool();

        public override void UpdateSchema()
        {
            refbook.Create();
        }

        public override void UpdateData()
        {
        }
    }
}
