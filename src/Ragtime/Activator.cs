/*
 * Builds a fast constructor call from reflection metadata: Get compiles a delegate that takes
 * loose object arguments, converts each by position to the matching parameter type and invokes the
 * constructor.
 */
using System.Linq.Expressions;
using System.Reflection;

namespace Ragtime
{
    public static class Activator
    {
        public delegate T Constructor<out T>(params object[] args);

        /// <summary>
        /// Compiling happens on every call, so the returned delegate is what should be kept and
        /// reused.
        /// </summary>
        public static Constructor<T> Get<T>(ConstructorInfo ctor)
        {
            var parameters = ctor.GetParameters();
            var args = Expression.Parameter(typeof(object[]), "args");
            var expressions = new Expression[parameters.Length];

            for (var i = 0; i < parameters.Length; i++)
            {
                var index = Expression.Constant(i);
                var parameterType = parameters[i].ParameterType;
                var accessor = Expression.ArrayIndex(args, index);
                // Convert unboxes value types and casts reference types, so a wrongly typed
                // argument fails only when the delegate runs.
                var castedAccessor = Expression.Convert(accessor, parameterType);
                expressions[i] = castedAccessor;
            }

            var newExpression = Expression.New(ctor, expressions);
            var lambda = Expression.Lambda(typeof(Constructor<T>), newExpression, args);
            var activator = (Constructor<T>)lambda.Compile();
            return activator;
        }
    }
}
