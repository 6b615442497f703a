/*
 * Hooks Ragtime.Config.Scope into the runtime under one Guid, which the presentation provider
 * registration and the enum record update share.
 */
using System;
using Ragtime;
using Ragtime.Runtime;
using Ragtime.Data;
using LinqToDB;

namespace Ragtime.Private
{
    static class _18cf83ac2efd48d682278e21d193d89f_Init
    {
        [Init]
        static void Initialize()
        {
            Array<Ragtime.Config.Scope>.Initialize();
            // This Guid string matches the one passed to Enum.Record.Update below.
            Ragtime.Presentation.Service.RegisterProvider(new Guid("18cf83ac-2efd-48d6-8227-8e21d193d89f"), Ragtime.Enum.Presentation.Provider);
        }

        [InitContent]
        static void InitializeContent()
        {
            Ragtime.Enum.Record.Update(new Guid("18cf83ac-2efd-48d6-8227-8e21d193d89f")); // Ragtime.Config.Scope
        }
    } // class
} // namespace
