/*
 * Defines a security action for forcibly delegating another participant's action, exposing a fixed
 * identifier, caption and description through IAction.
 */
using System;
using Ragtime;

namespace Ragtime.Security
{
	/// <summary>
	/// Принудительное делегирование действия другого участника
	/// </summary>
	public class DelegateAction : IAction
	{
		public static Guid ID = new Guid("3119EF66-CCE4-4BB2-8187-EB174575E20B");

		/// <summary>
		/// Returns the shared static ID, so every instance reports the same identifier.
		/// </summary>
		public Guid Id => ID;

		public string Caption => "Заменить участника";

		public string Description => "Принудительное делегирование действия другого участника";
	}
}
