/*
 * Contracts for supplying an array of commands and for commands that carry a settable Id.
 */
using Ragtime.Unit;
namespace Ragtime
{
	public interface IAppCommandProvider
	{
		Command[] Get();
	}
	public interface IGuardedAppCommand
	{
		string Id { get; set; }
	}
}
