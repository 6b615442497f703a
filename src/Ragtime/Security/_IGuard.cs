using System;
using System.Collections.Generic;

namespace Ragtime.Security
{
	// Represents entity guardian. 
	// Iface is used by RefObject and Trait
	internal interface _IGuard
	{
		Guid Id { get; } // Guard entity's Ref

		bool UsesPermissionObject(PermissionObject po, Guid actionId);

		bool ShouldRecalculate(PermissionObject po, Guid actionId, Label label);

		IEnumerable<PermissionObject2> GetObjects();

		/// <summary>
		/// This is a per-principal check, which IGuard's methods lack.
		/// </summary>
		bool GetPermission(Principal principal, IAction action);
	}
}
