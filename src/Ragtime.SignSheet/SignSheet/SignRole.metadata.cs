/*
 * Adds a shared handler that runs on each deserialized SignRole.
 */
using System.Runtime.CompilerServices;
using Ragtime.Metadata;
using Ragtime.Calculation;
using Ragtime.Data;

namespace Ragtime.SignSheet
{
	public partial class SignRole
	{
		/// <summary>
		/// Null until an init hook adds handlers; it is invoked null-safely.
		/// </summary>
		public static EntityEventHandler<SignRole> OnDeserialized;
	}
}
