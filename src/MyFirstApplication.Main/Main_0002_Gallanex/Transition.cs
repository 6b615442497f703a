/*
 * Runs the Main_0002_Gallanex step: UpdateSchema calls Create on the ref_cmn_Mat DbTool kept in
 * the refbook field, and UpdateData is left empty.
 */
using Ragtime.Metadata;
using Ragtime.Data;
using Ragtime.Data.DbUpgrade;

namespace Main_0002_Gallanex
{
    [UseAttribute("RefBooks.ref_cmn_Mat", "refbook")]
    public class Transition : Ragtime.Data.DbUpgrade.Transition
    {
        RefBooks.ref_cmn_Mat.DbTool refbook = new RefBooks.ref_cmn_Mat.DbTool();

        public override void UpdateSchema()
        {
            refbook.Create();
        }

        public override void UpdateData()
        {
        }
    }
}
