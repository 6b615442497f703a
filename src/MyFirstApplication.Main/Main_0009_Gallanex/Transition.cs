/*
 * Data upgrade step: UpdateData schedules a repost job for WayBill documents, then a totals
 * recalculation job for MatBalanceReg.
 */
using Ragtime;
using Ragtime.Data.DbUpgrade;

namespace Main_0009_Gallanex {
	using Documents = Ragtime.RefObject.RepostJob;
	using Totals = Ragtime.AccReg.RecalcTotalsJob;

	public class Transition : Ragtime.Data.DbUpgrade.Transition {
		public override void UpdateData() {
			
			Documents.Schedule<Docs.WayBill>(null, true);

			Totals.Schedule<Regs.MatBalanceReg>();
		}
	}
}
