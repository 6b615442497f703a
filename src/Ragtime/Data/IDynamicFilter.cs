/*
 * Internal contract for objects that accept a DynamicPredicate through SetPredicate.
 */
using System.Linq.Expressions;
using Ragtime.Dynamic;

namespace Ragtime.Data
{
	internal interface IDynamicFilter
	{
		void SetPredicate(DynamicPredicate expression);
	}

}
