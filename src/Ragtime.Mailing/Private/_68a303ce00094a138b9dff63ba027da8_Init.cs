/*
 * Sets up the module at start-up by initializing the SubscriptionState enum array and registering
 * the enum presentation provider under the module GUID, then updates enum records for that GUID
 * during content initialization. Compiler warnings are off for the whole file.
 */
#pragma warning disable

namespace Ragtime.Private
{
    using Ragtime.DataService;
    using Ragtime.Enum;
    using Ragtime.Metadata;
    using Ragtime.Presentation;
    using Ragtime.Runtime;
    using Ragtime.Serialization;
    using Ragtime.TableViewer;
    using System;
    using LinqToDB;

    // 68a303ce-0009-4a13-8b9d-ff63ba027da8
    internal static class _68a303ce00094a138b9dff63ba027da8_Init
    {
        [Init]
        private static void Initialize()
        {
            /// Enums
            Array<Ragtime.Mailing.SubscriptionState>.Initialize();
            
            /// Services
            Ragtime.Presentation.Service.RegisterProvider(System.Guid.Parse("68a303ce-0009-4a13-8b9d-ff63ba027da8"), Ragtime.Enum.Presentation.Provider);
        }

        [InitContent]
        private static void InitializeContent()
        {
            // This GUID must match the one used for the provider registration.
            Ragtime.Enum.Record.Update(System.Guid.Parse("68a303ce-0009-4a13-8b9d-ff63ba027da8"));
        }
    }
}

#pragma warning restore
