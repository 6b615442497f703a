/*
 * Replays a sequence of mutations in memory, then either replaces the owner's stored motion in one
 * transaction or returns the aggregated result without writing. The overridden Writer hooks direct
 * appends, deletes and reads to the _Motion list instead of the database.
 */
using System;
using System.Collections.Generic;
using System.Data;
using LinqToDB;
using System.Linq;
using System.Linq.Expressions;
using LinqToDB.Data;
using Ragtime.Data;
using Ragtime.RefObject;

namespace Ragtime.AccReg
{
    public class Rewriter<M, T> : Writer<M, T>
    where M : class, IItem
    where T : class, ITotalsItem, new()
    {
        /// <summary>
        /// Rebuilt from empty at the start of each Rewrite or Load call.
        /// </summary>
        List<M> _Motion;

        public Rewriter(IAssistent<M, T> assistent) : base(assistent) { }

        public void Rewrite(IEnumerable<Mutation<M>> mutations, bool _ignoreTotals)
        {
            // The owner comes from the first mutation only, and an empty sequence writes nothing.
            var owner = mutations.FirstOrDefault()?.Owner;
            if(owner == null) return;

            _Motion = new List<M>();
            foreach (var mutation in mutations)
            {
                if(mutation.Records != null) AddMotion(mutation);
                else if (mutation.Delete.Count > 0) RemoveMotion(mutation);
            }

            using (var tran = Database.Current.EnterTransaction(IsolationLevel.Unspecified))
            {
                // Deletes every stored row of this owner, matched by ref and metadata id in any
                // edition, and bulk copies the replayed list. A failure before Commit leaves the
                // old rows in place.
                Database.GetTable<M>().Where(a => a.OwnerRef == owner.Ref && a.OwnerTypeId == owner.GetMetadata().Id).Delete();
                Database.BulkCopy(_Motion);
                tran.Commit();
            }
        }

        public List<M> Load(IEnumerable<Mutation<M>> mutations, Predicate<M> predicate)
        {
            _Motion = new List<M>();
            foreach (var mutation in mutations)
            {
                if (mutation.Records != null) AddMotion(mutation);
                else if (mutation.Delete.Count > 0) RemoveMotion(mutation);
            }

            // Same replay as Rewrite, but the result goes through Aggregate with the predicate and
            // nothing is written.
            return Aggregate(_Motion, predicate);
        }

        protected override void AppendMotion(List<M> data)
        {
            _Motion.AddRange(data);
        }

        /// <summary>
        /// An edition of 0 matches any edition. The predicates are ORed, and when they combine to
        /// null every edition-matching row is removed.
        /// </summary>
        protected override void DeleteMotion(IRefObject owner, int edition, List<Expression<Func<M, bool>>> predicates)
        {
            IEnumerable<M> query = _Motion;

            if (edition != 0) query = query.Where(a => a.OwnerEdition == edition);
            var filter = ExpressionUtils.CombineUsingOr(predicates);
            if(filter != null) query = query.AsQueryable().Where(filter);

            // Materialised first, then _Motion is rebuilt without those rows, so the source list
            // is not changed while the query is still reading it.
            var deleted = query.ToHashSet();
            _Motion = _Motion.Where(a => !deleted.Contains(a)).ToList();
        }

        protected override M[] ReadMotion(IRefObject owner, int edition, List<Expression<Func<M, bool>>> predicates)
        {
            IEnumerable<M> query = _Motion;

            if(edition != 0) query = query.Where(a => a.OwnerEdition == edition);

            var filter = ExpressionUtils.CombineUsingOr(predicates);
            if(filter != null) query = query.AsQueryable().Where(filter);

            // Returns clones, so callers can modify the results without touching _Motion.
            return query.Select(a => Assistent.CloneMotion(a)).ToArray();
        }
    }
}
