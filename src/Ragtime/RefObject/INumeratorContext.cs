/*
 * Numbering context: Format turns an int number into a string, and Dimensions returns a string.
 */
using System;

namespace Ragtime.RefObject
{
	public interface INumeratorContext
	{
		String Format(int Number);
		String Dimensions();
	}
}
