/*
 * Derives from GuardBase, giving its base constructor a module name, a display name and a fixed
 * Guid, and answers GetStateModel with the state model of BusinessProcess.
 */
using System;
using Ragtime;
using Ragtime.Metadata;
using Ragtime.BusinessAnalisys.Schema;
using Ragtime.BusinessAnalisys.Securty;
using static Ragtime.NullOrEmpty;

namespace Ragtime.BusinessAnalisys
{
    public class BusinessProcessGuard : GuardBase
    {
        public BusinessProcessGuard() : base("Ragtime.BusinessAnalisys", "Бизнес-процессы", new Guid("903B3C77-92D1-45DA-9C1A-7749669294C0"))
        { }
        protected override Metadata.StateModel GetStateModel() { return BusinessProcess.GetStateModel(); }
    }

}
