/*
 * Motion extends the shared record list with a load callback and a list of delete predicates that
 * Delete appends to.
 */
using System;
using System.Linq.Expressions;
using System.Collections.Generic;

namespace Ragtime.RefObject
{
    public class BasicMotion<M>
    {
        public List<M> Records { get; set; }
    }

    public class Motion<M> : BasicMotion<M>
    {
        public Action<Predicate<M>> Load;
        public List<Expression<Func<M, bool>>> DeletePredicates = new List<Expression<Func<M, bool>>> { };
        /// <summary>
        /// A null predicate becomes a match-all lambda, so Delete() with no argument adds a
        /// predicate matching every record.
        /// </summary>
        public void Delete(Expression<Func<M, bool>> predicate = null) => DeletePredicates.Add(predicate ?? (a => true));
    }
}
