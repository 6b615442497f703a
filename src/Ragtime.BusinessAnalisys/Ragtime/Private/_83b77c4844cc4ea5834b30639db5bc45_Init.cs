/*
 * Setup for ElementType, in two methods tagged for the runtime's Init and InitContent phases:
 * Initialize prepares the Array type and registers the enum presentation provider;
 * InitializeContent updates the enum record.
 */
using System;

namespace Ragtime.Private
{
	internal static class _83b77c4844cc4ea5834b30639db5bc45_Init
	{
		[Ragtime.Runtime.Init]
		private static void Initialize()
		{
			Array<Ragtime.BusinessAnalisys.Schema.ElementType>.Initialize();

			Ragtime.Presentation.Service.RegisterProvider(Guid.Parse("83b77c48-44cc-4ea5-834b-30639db5bc45"), Ragtime.Enum.Presentation.Provider);
		}

		[Ragtime.Runtime.InitContent]
		private static void InitializeContent()
		{
			// Takes the same GUID as the provider registration in Initialize, so both calls refer
			// to one key.
			Ragtime.Enum.Record.Update(Guid.Parse("83b77c48-44cc-4ea5-834b-30639db5bc45"));
		}
	}
}
