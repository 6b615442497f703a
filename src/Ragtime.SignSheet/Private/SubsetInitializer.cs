/*
 * Sets up the Subset type when the runtime starts: one hook prepares its array support and
 * registers the enum presentation provider, the other updates its enum record.
 */
using System;
using System.CodeDom.Compiler;
using System.Linq.Expressions;
using System.Runtime;
using Ragtime.Runtime;
using Newtonsoft.Json;
using Ragtime;


namespace Ragtime.Private
{
	internal static class SubsetInitializer
	{
		[Init]
		static void Initialize()
		{
			Array<Ragtime.SignSheet.Subset>.Initialize();
			Ragtime.Presentation.Service.RegisterProvider(Guid.Parse("7a83186a-5ad4-4b74-8f1f-e1185c3c2ced"), Ragtime.Enum.Presentation.Provider);
		}

		[InitContent]
		static void InitializeContent()
		{
			// Uses the same GUID as the provider registration in Initialize.
			Ragtime.Enum.Record.Update(Guid.Parse("7a83186a-5ad4-4b74-8f1f-e1185c3c2ced"));
			
		}
	}
}
