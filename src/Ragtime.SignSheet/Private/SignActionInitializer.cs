/*
 * Sets up the SignAction type when the runtime starts: one hook prepares its array support and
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
	internal static class SignActionInitializer
	{
		[Init]
		static void Initialize()
		{
			Array<Ragtime.SignSheet.SignAction>.Initialize();
			Ragtime.Presentation.Service.RegisterProvider(Guid.Parse("53547daa-4c49-456a-af78-505b0a6e3a4a"), Ragtime.Enum.Presentation.Provider);
		}

		[InitContent]
		static void InitializeContent()
		{
			// Uses the same GUID as the provider registration in Initialize.
			Ragtime.Enum.Record.Update(Guid.Parse("53547daa-4c49-456a-af78-505b0a6e3a4a"));
			
		}
	}
}
