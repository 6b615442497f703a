/*
 * Prepares Ragtime.AccReg.ItemType for the runtime: Initialize sets up its array support and
 * registers the shared enum presentation provider, and InitializeContent updates the matching enum
 * record.
 */
using System;

using Ragtime;
using Ragtime.Data;
using Ragtime.DataPort;
using Ragtime.Presentation;
using Ragtime.Runtime;

namespace Ragtime.Private
{
    static class _674fb734f2bd4a33a5bb2d689205ee55_Init
    {
        [Init]
        static void Initialize()
        {
            Array<Ragtime.AccReg.ItemType>.Initialize();
            Service.RegisterProvider(
                new Guid("674fb734-f2bd-4a33-a5bb-2d689205ee55"),
                Ragtime.Enum.Presentation.Provider
            );
        }

        [InitContent]
        static void InitializeContent()
        {
            // Uses the same Guid literal as the RegisterProvider call, so the registration and the
            // record update share one key.
            Ragtime.Enum.Record.Update(new Guid("674fb734-f2bd-4a33-a5bb-2d689205ee55"));
        }
    }
}
