using System;
using Ixritro;
using Ixritro.Metadata;
using Ixritro.BusinessAnalisys.Schema;
using Ixritro.BusinessAnalisys.Securty;
using static Ixritro.NullOrEmpty;

namespace Ixritro.BusinessAnalisys
{
    /// <summary>
    /// Access rights for the business-process area, using the state model returned by
    /// BusinessProcess.GetStateModel.
    /// </summary>
    public class BusinessProcessGuard : GuardBase
    {
        public BusinessProcessGuard() : base("Ixritro.BusinessAnalisys", "Бизнес-процессы", new Guid("903B3C77-92D1-45DA-9C1A-7749669294C0"))
        { }
        protected override StateModel GetStateModel() { return BusinessProcess.GetStateModel(); }
    }

}
