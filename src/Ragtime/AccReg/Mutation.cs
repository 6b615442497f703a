/*
 * One change to an owner's register records: either new Records, or predicates selecting records
 * to delete. Rewriter applies Records when they are non-null and otherwise applies a non-empty
 * Delete.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using Ragtime.RefObject;
using Ragtime.Serialization;
using Ragtime.StateModel;

namespace Ragtime.AccReg
{
    public class Mutation<M>
    where M : IItem
    {
        public IRefObject Owner;
        public DateTimeOffset Moment;
        public Guid UserRef;
        public TransitionInstance Transition;

        public List<M> Records;
        public List<Expression<Func<M, bool>>> Delete = new List<Expression<Func<M, bool>>>();
    }
}
