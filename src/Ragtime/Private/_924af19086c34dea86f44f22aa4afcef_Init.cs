/*
 * Hooks Month into the runtime under one Guid, which the provider registration in Initialize and
 * the record update in InitializeContent share.
 */
using System;
using Ragtime;
using Ragtime.Runtime;
using Ragtime.Data;
using LinqToDB;

namespace Ragtime.Private
{
    static class _924af19086c34dea86f44f22aa4afcef_Init
    {
        [Init]
        static void Initialize()
        {
            Array<Month>.Initialize();
            Ragtime.Presentation.Service.RegisterProvider(new Guid("924af190-86c3-4dea-86f4-4f22aa4afcef"), Ragtime.Enum.Presentation.Provider);
        }

        [InitContent]
        static void InitializeContent()
        {
            // Reuses the Guid registered with the presentation provider above.
            Ragtime.Enum.Record.Update(new Guid("924af190-86c3-4dea-86f4-4f22aa4afcef")); // Ragtime.Month
        }
    } // class
} // namespace
