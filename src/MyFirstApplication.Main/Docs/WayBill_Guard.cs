/*
 * Ties a Docs_Guard to WayBill documents through fixed constructor arguments and hands back
 * WayBill's own state model.
 */
using System;
using Ragtime;
using Ragtime.Metadata;

namespace Docs
{
    public class WayBill_Guard : Docs_Guard
    {
        public WayBill_Guard() : base("WayBill", "Накладные", new Guid("AC451051-CBA2-4F28-8723-8D6BCFAE089E"))
        {
        }

        protected override StateModel GetStateModel()
        {
            return WayBill.GetStateModel();
        }
    }
}
