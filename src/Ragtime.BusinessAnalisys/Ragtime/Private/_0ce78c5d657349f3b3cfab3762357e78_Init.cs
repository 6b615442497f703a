/*
 * Sets up FlowType arrays and registers a presentation provider in one init step, then updates a
 * record in a content-init step, both under the same Guid.
 */
using System;
using Ragtime.Runtime;
namespace Ragtime.Private {
    internal static class _0ce78c5d657349f3b3cfab3762357e78_Init {
        [InitAttribute( )]
        static void Initialize() {
            Array<Ragtime.BusinessAnalisys.FlowType>.Initialize();
            Presentation.Service.RegisterProvider(Guid.Parse("0ce78c5d-6573-49f3-b3cf-ab3762357e78"), Enum.Presentation.Provider);
        }
        [InitContentAttribute( )]
        static void InitializeContent() {
            // This Guid must match the one passed to RegisterProvider in Initialize.
            Enum.Record.Update(Guid.Parse("0ce78c5d-6573-49f3-b3cf-ab3762357e78"));
        }
    }
}
