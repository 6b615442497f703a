/*
 * Setup for Notation, in two methods tagged for the runtime's Init and InitContent phases:
 * Initialize prepares the Array type and registers the enum presentation provider;
 * InitializeContent updates the enum record.
 */
using System;

namespace Ragtime.Private
{
	internal static class _3d8a958c51894714b2a1fe44ff44a3c7_Init
	{
		[Ragtime.Runtime.Init]
		private static void Initialize()
		{
			Array<Ragtime.BusinessAnalisys.Schema.Notation>.Initialize();

			Ragtime.Presentation.Service.RegisterProvider(Guid.Parse("3d8a958c-5189-4714-b2a1-fe44ff44a3c7"), Ragtime.Enum.Presentation.Provider);
		}

		[Ragtime.Runtime.InitContent]
		private static void InitializeContent()
		{
			// Takes the same GUID as the provider registration in Initialize, so both calls refer
			// to one key.
			Ragtime.Enum.Record.Update(Guid.Parse("3d8a958c-5189-4714-b2a1-fe44ff44a3c7"));
		}
	}
}
