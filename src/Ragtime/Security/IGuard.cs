using System;

namespace Ragtime.Security
{
	// Represents entity guardian. 
	// Iface is used by RefObject and Trait
	public interface IGuard
	{
		Guid Id { get; } // Guard entity's Ref
		object BuildEntity(string json);
		bool Permitted(IAction action);
		bool Permitted(object entity, IAction action);
		void CheckPermission(IAction action);
		void CheckPermission(object entity, IAction action);
	}

	// Typed version
	public interface IGuard<GuardedEntity> : IGuard where GuardedEntity : class
	{
		/// <summary>
		/// The object-based CheckPermission from IGuard stays available beside this typed overload.
		/// </summary>
		void CheckPermission(GuardedEntity entity, IAction action);
	}
}
