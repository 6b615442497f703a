/*
 * Schema upgrade step for WayBill: UpdateSchema calls AddTrackHistory, then AddEditions, on the
 * DbTool imported through the using static directive.
 */
using LinqToDB;
using LinqToDB.Mapping;

using Ragtime;

using Ragtime.Metadata;

using Ragtime.Data.DbUpgrade;

using static Main_0006_Gallanex.Docs.WayBill;

namespace Main_0006_Gallanex {
	[Use("Docs.WayBill", "doc")]
	public class Transition : Ragtime.Data.DbUpgrade.Transition {

		public override void UpdateSchema() {

			doc.AddTrackHistory();

			doc.AddEditions();
		}

		private DbTool doc = new DbTool();
	}
}
