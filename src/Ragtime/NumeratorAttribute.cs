/*
 * Attribute carrying a single settable caption string.
 */
using System;

namespace Ragtime
{
	public class NumeratorAttribute : Attribute
	{
		public string Caption { get; set; }
	}
}
