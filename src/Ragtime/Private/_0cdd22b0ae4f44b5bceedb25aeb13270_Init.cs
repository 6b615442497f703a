/*
 * Hooks Ragtime.Debug.ProfilingOp into the runtime under one Guid, which both the enum
 * presentation provider registration and the enum record update use.
 */
using System;
using Ragtime;
using Ragtime.Runtime;
using Ragtime.Data;
using LinqToDB;

namespace Ragtime.Private
{
    static class _0cdd22b0ae4f44b5bceedb25aeb13270_Init
    {
        [Init]
        static void Initialize()
        {
            Array<Ragtime.Debug.ProfilingOp>.Initialize();
            Ragtime.Presentation.Service.RegisterProvider(new Guid("0cdd22b0-ae4f-44b5-bcee-db25aeb13270"), Ragtime.Enum.Presentation.Provider);
        }

        [InitContent]
        static void InitializeContent()
        {
            // Passes the same Guid as the provider registration above, so both calls refer to one
            // type.
            Ragtime.Enum.Record.Update(new Guid("0cdd22b0-ae4f-44b5-bcee-db25aeb13270")); // Ragtime.Debug.ProfilingOp
        }
    } // class
} // namespace
