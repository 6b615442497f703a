/*
 * Marks an object as owned by another through a settable OwnerRef.
 */
using System;

namespace Ragtime.RefObject
{
	public interface ISlave
	{
		Guid OwnerRef { get; set; }
	}
}
