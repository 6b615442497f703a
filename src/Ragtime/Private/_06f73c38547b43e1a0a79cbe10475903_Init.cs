/*
 * Prepares ErrorSeverity for the runtime: Initialize sets up its array support and registers the
 * shared enum presentation provider, and InitializeContent updates the matching enum record.
 */
using System;

using Ragtime;
using Ragtime.Data;
using Ragtime.DataPort;
using Ragtime.Presentation;
using Ragtime.Runtime;

namespace Ragtime.Private
{
    static class _06f73c38547b43e1a0a79cbe10475903_Init
    {
        [Init]
        static void Initialize()
        {
            Array<ErrorSeverity>.Initialize();
            Service.RegisterProvider(
                new Guid("06f73c38-547b-43e1-a0a7-9cbe10475903"),
                Ragtime.Enum.Presentation.Provider
            );
        }

        [InitContent]
        static void InitializeContent()
        {
            // Uses the same Guid literal as the RegisterProvider call, so the registration and the
            // record update share one key.
            Ragtime.Enum.Record.Update(new Guid("06f73c38-547b-43e1-a0a7-9cbe10475903"));
        }
    }
}
