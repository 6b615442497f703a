/*
 * Runs at startup to initialize the Array of Docs.WayBillType and register the enum presentation
 * provider, and during content setup to update the enum record.
 */
namespace Ragtime.Private
{
    using System;
    using System.CodeDom.Compiler;
    
    
    internal static class _f515abddd0084d4fbef2640d8bcfe754_Init
    {
        
        [Ragtime.Runtime.InitAttribute()]
        private static void Initialize()
        {
            Array<Docs.WayBillType>.Initialize();
            Ragtime.Presentation.Service.RegisterProvider(System.Guid.Parse("f515abdd-d008-4d4f-bef2-640d8bcfe754"), Ragtime.Enum.Presentation.Provider);
        }
        
        [Ragtime.Runtime.InitContentAttribute()]
        private static void InitializeContent()
        {
            // Uses the same Guid that Initialize registers its provider under, so the two must
            // change together.
            Ragtime.Enum.Record.Update(System.Guid.Parse("f515abdd-d008-4d4f-bef2-640d8bcfe754"));
        }
    }
}
