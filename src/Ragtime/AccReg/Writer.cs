/*
 * Writes register motion for an owner object and keeps the totals table in step with it. Mutate
 * runs in a serializable transaction. New records replace the owner's existing motion, or the
 * Delete predicates remove matching rows. In both cases the resulting motion, old rows passed
 * through Invert plus any new ones, is grouped by dimensions and merged into totals. Reads and
 * deletes are limited to the owner's Ref and metadata Id, and to its edition when it has one.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Data;
using Ragtime;
using System.Linq;
using LinqToDB;
using LinqToDB.Data;
using Ragtime.Data;
using Ragtime.RefObject;
using Ragtime.Metadata;

namespace Ragtime.AccReg
{
    public class Writer<M, T> : WriterBase<M, T> 
        where M : class, IItem
        where T : class, ITotalsItem, new()
    {
        public Writer(IAssistent<M, T> assistent)
            : base(assistent)
        { }

        public void Complete(Mutation<M> mutation)
        {
            if (mutation.Records == null) return;
            Complete(mutation.Owner, mutation.Moment, mutation.UserRef, mutation.Transition, mutation.Records);
        }

        public void Mutate(Mutation<M> mutation)
        {
            // Serializable isolation keeps reading old motion, replacing it and updating totals as
            // one unit. When Records is null and Delete is empty, nothing is written.
            using (var tr = Database.Current.EnterTransaction(IsolationLevel.Serializable))
            {
                IEnumerable<M> deltaT = null;
                if (mutation.Records != null) deltaT = this.AddMotion(mutation);
                else if (mutation.Delete.Count > 0) deltaT = RemoveMotion(mutation);
                if (deltaT != null) WriteTotals(deltaT);
                tr.Commit();
            }
        }

        public List<M> Load(IRefObject owner, Predicate<M> predicate)
        {
            var motion = ReadMotion(owner, 0, null);
            return Aggregate(motion, predicate);
        }

        protected IEnumerable<M> AddMotion(Mutation<M> mutation)
        {
            var motion = new List<M>();
            var records = new List<M>();
            // The old rows, passed through Invert, go first into the returned motion, which
            // WriteTotals applies to totals together with the new records.
            var oldRecords = Invert(ReadMotion(mutation.Owner, 0, null));
            motion.AddRange(oldRecords);
            motion.AddRange(mutation.Records);
            records.AddRange(mutation.Records);
            var edition = (mutation.Owner as IHasEditions)?.Edition ?? 0;
            // Edition 0 means the owner has no editions, so all of its motion is deleted;
            // otherwise only rows of the current edition are deleted.
            DeleteMotion(mutation.Owner, edition, null);
            if (edition != 0) records.AddRange(oldRecords.Where(a => a.OwnerEdition < edition));
            Complete(mutation.Owner, mutation.Moment, mutation.UserRef, mutation.Transition, records);
            records = Aggregate(records, null);
            // Only the completed and aggregated records are stored, while the unaggregated motion
            // list is returned for the totals update.
            AppendMotion(records);
            return motion;
        }

        protected IEnumerable<M> RemoveMotion(Mutation<M> mutation)
        {
            var edition = (mutation.Owner as IHasEditions)?.Edition ?? 0;
            var oldRecords = Invert(ReadMotion(mutation.Owner, edition, mutation.Delete));
            DeleteMotion(mutation.Owner, edition, mutation.Delete);
            return oldRecords;
        }

        protected void WriteTotals(IEnumerable<M> deltaT)
        {
            var totals = new List<T>();
            // Sorting by dimensions and cutting wherever two neighbours differ makes each slice a
            // single dimension combination, from which GetTotalsForSlice builds totals rows.
            foreach (var slice in this.Assistent.OrderByDimensions(deltaT).Segment((a, b, i) => !this.Assistent.SameDimensions(a, b))) totals.AddRange(this.GetTotalsForSlice(slice));
            this.WriteTotals(totals);
        }

        protected virtual M[] ReadMotion(IRefObject owner, int edition, List<Expression<Func<M, bool>>> predicates)
        {
            var q = from _ in Database.GetTable<M>() where _.OwnerRef == owner.Ref && _.OwnerTypeId == owner.GetMetadata().Id select _;
            if (edition != 0) q = from _ in q where _.OwnerEdition == edition select _;
            // Predicates are combined with OR, so a row matching any of them is read; when the
            // combination is null the query stays unfiltered.
            var expr = ExpressionUtils.CombineUsingOr(predicates);
            if (expr != null) q = q.Where(expr);
            return q.ToArray();
        }

        protected virtual void DeleteMotion(IRefObject owner, int edition, List<Expression<Func<M, bool>>> predicates)
        {
            var q = from _ in Database.GetTable<M>() where _.OwnerRef == owner.Ref && _.OwnerTypeId == owner.GetMetadata().Id select _;
            var expr = ExpressionUtils.CombineUsingOr(predicates);
            if (expr != null) q = q.Where(expr);
            if (edition != 0) q = from _ in q where _.OwnerEdition == (owner as IHasEditions).Edition select _;
            q.Delete();
        }

        protected virtual void AppendMotion(List<M> data)
        {
            // Rows are bulk copied in batches of 500; the WriteTotals overload below merges totals
            // in batches of the same size.
            foreach (var batch in data.Batch(500))
                Database.BulkCopy(batch);
        }

        protected virtual void WriteTotals(IReadOnlyList<T> data)
        {
            foreach (var batch in data.Batch(500))
                Database.Merge(batch);
        }
    }
}
