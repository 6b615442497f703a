/*
 * Wraps a DynamicPredicate as a typed LINQ predicate and applies it to queries; a null or empty
 * predicate leaves the filter empty, and an empty or null filter returns the query unchanged.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;


namespace Ragtime.Data
{
	public class DynamicFilter<T> : IDynamicFilter
	{
		private Expression<Func<T, bool>> _Predicate;
		
		/// <summary>
		/// Lets the filter be built empty and filled later through IDynamicFilter.SetPredicate.
		/// </summary>
		internal DynamicFilter()
		{ }

        public DynamicFilter(Ragtime.Dynamic.DynamicPredicate predicate)
        {
            SetPredicate(predicate);
        }

        void IDynamicFilter.SetPredicate(Ragtime.Dynamic.DynamicPredicate predicate) => SetPredicate(predicate);

		private void SetPredicate(Ragtime.Dynamic.DynamicPredicate predicate)
		{
			// A null or empty predicate leaves any predicate already set in place.
			if (predicate?.IsEmpty == false)
				_Predicate = predicate.Expression<T>();
		}
		
		public IQueryable<T> Apply(IQueryable<T> data)
		{
			if (_Predicate == null)
				return data;
			return data.Where(_Predicate);
		}
		
		public bool IsEmpty => _Predicate == null;
		
	}

	public static class DynamicFilterHelper
	{
		/// <summary>
		/// Passing a DynamicFilter selects this overload over Queryable.Where; null means no
		/// filtering.
		/// </summary>
		public static IQueryable<T> Where<T>(this IQueryable<T> data, DynamicFilter<T> filter)
		{
			if (filter != null)
				return filter.Apply(data);
			return data;
		}
	}
}
