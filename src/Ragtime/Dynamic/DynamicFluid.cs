/*
 * Chainable extension forms of the builder's using and append members. Each one forwards to the
 * matching underscore-prefixed member and returns the same builder typed as its own subclass T, so
 * that methods such as Invoke or Func stay reachable at the end of a chain.
 */
using System;

namespace Ragtime.Dynamic
{
	public static class DynamicFluid
	{
		/// <summary>
		/// Namespaces added here are written after the fixed default using lines when the source is
		/// emitted.
		/// </summary>
		public static T Using<T>(this T builder, string value) where T : DynamicBuilder
		{
			builder._Using(value);
			return builder;
		}

		public static T Append<T>(this T builder, string value) where T : DynamicBuilder
		{
			builder._Append(value);
			return builder;
		}
		public static T AppendLine<T>(this T builder, string value) where T : DynamicBuilder
		{
			builder._AppendLine(value);
			return builder;
		}
		public static T Append<T>(this T builder, string value, Type paramType, object paramValue) where T : DynamicBuilder
		{
			builder._Append(value, paramType, paramValue);
			return builder;
		}
		public static T AppendLine<T>(this T builder, string value, Type paramType, object paramValue) where T : DynamicBuilder
		{
			builder._AppendLine(value, paramType, paramValue);
			return builder;
		}
		public static T Append<T>(this T builder, string value, Type[] paramTypes, object[] paramValues) where T : DynamicBuilder
		{
			builder._Append(value, paramTypes, paramValues);
			return builder;
		}
		public static T AppendLine<T>(this T builder, string value, Type[] paramTypes, object[] paramValues) where T : DynamicBuilder
		{
			builder._AppendLine(value, paramTypes, paramValues);
			return builder;
		}
	}
}
