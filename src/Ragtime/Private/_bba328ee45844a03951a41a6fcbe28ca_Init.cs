/*
 * Runs start-up setup for EditLock.Status: Initialize prepares its Array support and registers the
 * enum presentation provider, and InitializeContent updates the matching Enum.Record.
 */
#pragma warning disable
using Ragtime.Enum;
using Ragtime.Presentation;
using Ragtime.Runtime;
using System;
using System.CodeDom.Compiler;

namespace Ragtime.Private
{
    internal static class _bba328ee45844a03951a41a6fcbe28ca_Init
    {
        [Runtime.Init]
        static void Initialize()
        {
            Array<EditLock.Status>.Initialize();
                        
            Service.RegisterProvider(new Guid("bba328ee-4584-4a03-951a-41a6fcbe28ca"), Enum.Presentation.Provider);
        }

        [Runtime.InitContent]
        static void InitializeContent()
        {
            // The same Guid as the provider registration above, so the provider and the record
            // share one key.
            Ragtime.Enum.Record.Update(new Guid("bba328ee-4584-4a03-951a-41a6fcbe28ca"));
        }
    }
}
#pragma warning restore
