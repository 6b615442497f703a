/*
 * Sets up the SignStatus type when the runtime starts: one hook prepares its array support and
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
	internal static class SignStatusInitializer
	{
		[Init]
		static void Initialize()
		{
			Array<Ragtime.SignSheet.SignStatus>.Initialize();
			Ragtime.Presentation.Service.RegisterProvider(Guid.Parse("431ea4ec-842e-4997-9229-2fd19217d250"), Ragtime.Enum.Presentation.Provider);
		}

		[InitContent]
		static void InitializeContent()
		{
			// Uses the same GUID that Initialize registers the presentation provider under.
			Ragtime.Enum.Record.Update(Guid.Parse("431ea4ec-842e-4997-9229-2fd19217d250"));
			
		}
	}
}
