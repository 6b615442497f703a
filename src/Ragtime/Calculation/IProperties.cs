/*
 * String-keyed lookup that groups Property values under each key, with an All sequence of Property
 * values.
 */
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using Ragtime.Calculation;

namespace Ragtime.Calculation
{
	public interface IProperties : ILookup<string, Property>
	{
		IEnumerable<Property> All { get; }
	}
}
