/*
 * Migration step that, during the schema update, adds the Terminal field to
 * Document.StateModelState through a Document table tool.
 */
using Ragtime;
using Ragtime.Data.DbUpgrade;

namespace Main_0185_BA {
    //
    /// <summary>
    /// Добавить поле Terminal объектам типа Document.StateModelState.
    /// </summary>
    //
    [Use("Ragtime.BusinessAnalisys.Document")]
    public class Transition : global::Ragtime.Data.DbUpgrade.Transition {

        Ragtime.BusinessAnalisys.Document.DbTool Document = new Main_0185_BA.Ragtime.BusinessAnalisys.Document.DbTool();

        public override void UpdateSchema() {
            // Only the field name is passed, and no rows are written here.
            Document.StateModelState.AddField("Terminal");
        }
        
    }

    
}

namespace Main_0185_BA.Ragtime.BusinessAnalisys {

}
