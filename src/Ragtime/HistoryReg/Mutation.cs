/*
 * Carries one change to an owner's history register rows: either Records to write or, when Records
 * is null, predicates selecting the rows to delete.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using Ragtime.RefObject;
using Ragtime.StateModel;

namespace Ragtime.HistoryReg
{
    public class Mutation<M> where M : IItem
    {
        public IRefObject Owner;
        public DateTimeOffset Moment;
        public Guid UserRef;
        public TransitionInstance Transition;

        public List<M> Records;
        public List<Expression<Func<M, bool>>> Delete = new List<Expression<Func<M, bool>>>();
    }
}
