using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

namespace Ragtime
{
    /// <summary>
    /// Helpers for building and reading lambda expressions.
    /// </summary>
    public static class ExpressionUtils
    {
        /// <summary>
        /// One predicate that holds when any of the given ones holds: their bodies joined by OrElse
        /// over a single shared parameter, so query providers can translate it. Null or no
        /// predicates give null (no filter); one predicate is returned as is.
        /// </summary>
        public static Expression<Func<T, bool>> CombineUsingOr<T>(this IEnumerable<Expression<Func<T, bool>>> predicates)
        {
            if (predicates == null) return null;
            var list = predicates.Where(a => a != null).ToList();
            if (list.Count == 0) return null;
            if (list.Count == 1) return list[0];

            var parameter = list[0].Parameters[0];
            Expression body = list[0].Body;
            foreach (var predicate in list.Skip(1))
                body = Expression.OrElse(body, new ReplaceParameter(predicate.Parameters[0], parameter).Visit(predicate.Body));
            return Expression.Lambda<Func<T, bool>>(body, parameter);
        }

        /// <summary>
        /// The name of the member a selector reads: "Name" for _ => _.Name, also through the boxing
        /// conversion of _ => (object)_.Count. The last member of a chain counts: _ => _.A.B gives "B".
        /// </summary>
        public static string GetMemberName(LambdaExpression selector)
        {
            var body = selector.Body;
            while (body is UnaryExpression unary && (unary.NodeType == ExpressionType.Convert || unary.NodeType == ExpressionType.ConvertChecked || unary.NodeType == ExpressionType.TypeAs))
                body = unary.Operand;

            switch (body)
            {
                case MemberExpression member:
                    return member.Member.Name;
                case MethodCallExpression call:
                    return call.Method.Name;
                default:
                    throw new ArgumentException("The expression does not select a member: " + selector, nameof(selector));
            }
        }

        private class ReplaceParameter : ExpressionVisitor
        {
            private readonly ParameterExpression _From;
            private readonly ParameterExpression _To;

            public ReplaceParameter(ParameterExpression from, ParameterExpression to)
            {
                _From = from;
                _To = to;
            }

            protected override Expression VisitParameter(ParameterExpression node) => node == _From ? _To : base.VisitParameter(node);
        }
    }
}
