using System;
using System.Collections.Concurrent;
using LinqToDB;
using Ragtime;
using Ragtime.Runtime;
using Ragtime.Enum;

namespace Ragtime.Private
{
	/// <summary>
	/// Static holder for this module's startup hooks; the Guid used below must match in both
	/// methods so the registered provider and updated enum records refer to the same module.
	/// </summary>
	internal static class _405261d577664996b67c77edd17621dc_Init
	{
		/// <summary>
		/// Initializes the assembly.
		/// </summary>
		[Init]
		private static void Initialize()
		{
			// referenced assemblies may have to be initialized first
			global::Ragtime.Array<global::Ragtime.BusinessAnalisys.DocActionType>.Initialize();
			// Registered after the dependency's enumeration is initialized.
			global::Ragtime.Presentation.Service.RegisterProvider(Guid.Parse("405261d5-7766-4996-b67c-77edd17621dc"), global::Ragtime.Enum.Presentation.Provider);
		}

		/// <summary>
		/// Initializes the content.
		/// </summary>
		[InitContent]
		private static void InitializeContent()
		{
			global::Ragtime.Enum.Record.Update(Guid.Parse("405261d5-7766-4996-b67c-77edd17621dc"));
		}
	}
}
