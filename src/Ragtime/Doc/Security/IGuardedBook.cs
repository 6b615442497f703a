/*
 * Contract for a guarded book that exposes a settable Name string.
 */
using Ragtime.Security;

namespace Ragtime.Doc.Security
{
	public interface IGuardedBook
	{
		string Name { get; set; }
	}
}
