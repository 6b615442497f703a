/*
 * Adds a family reference and an external reference string to an object.
 */
using System;

namespace Ragtime.RefObject
{
	public interface IHasExternalRef
	{
		Guid FamilyRef { get; set; }
		String ExternalRef { get; set; }
	}
}
