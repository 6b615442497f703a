/*
 * Rebuilds all history rows of one owner by replaying a sequence of mutations in memory, then
 * replaces that owner's stored rows within one transaction. It reuses the base writer's AddMotion
 * and RemoveMotion but overrides the storage hooks so they act on the _Motion list instead of the
 * database. Load replays the same way and returns the rows without writing anything.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Linq.Expressions;
using LinqToDB;
using Ragtime.Data;
using Ragtime.RefObject;

namespace Ragtime.HistoryReg
{
    public class Rewriter<M> : Writer<M> where M : class, IItem
    {
        /// <summary>
        /// Reset at the start of each Rewrite or Load; holds the replayed rows until that call
        /// finishes.
        /// </summary>
        List<M> _Motion;

        public Rewriter(IAssistent<M> assistent) : base(assistent) { }

        public void Rewrite(IEnumerable<Mutation<M>> mutations)
        {
            // The first mutation's owner decides which stored rows are replaced; an empty sequence
            // returns before touching the database.
            var owner = mutations.FirstOrDefault()?.Owner;

            if (owner == null)
                return;

            _Motion = new List<M>();

            foreach (var mutation in mutations)
            {
                if (mutation.Records != null)
                    AddMotion(mutation);
                else if (mutation.Delete.Count > 0)
                    RemoveMotion(mutation);
            }

            using (var scope = Database.Current.EnterTransaction(IsolationLevel.Unspecified))
            {
                // Every stored row of the owner is deleted, across all editions, and then the
                // replayed rows are bulk-copied in batches of 1000.
                Database.GetTable<M>().Where(_ => _.OwnerRef == owner.Ref && _.OwnerTypeId == owner.GetMetadata().Id).Delete();
                Database.BulkCopy(_Motion, 1000);
                scope.Commit();
            }
        }

        public List<M> Load(IEnumerable<Mutation<M>> mutations, Predicate<M> predicate)
        {
            _Motion = new List<M>();

            foreach (var mutation in mutations)
            {
                if (mutation.Records != null)
                    AddMotion(mutation);
                else if (mutation.Delete.Count > 0)
                    RemoveMotion(mutation);
            }

            return predicate != null ? _Motion.Where(a => predicate(a)).ToList() : _Motion;
        }

        protected override void AppendMotion(List<M> data)
        {
            _Motion.AddRange(data);
        }

        /// <summary>
        /// The owner is not used because _Motion holds only this replay's rows. When the combined
        /// predicate is null, only the edition filter applies, which is how AddMotion clears an
        /// edition before appending.
        /// </summary>
        protected override void DeleteMotion(IRefObject owner, int edition, List<Expression<Func<M, bool>>> predicates)
        {
            var tmp = _Motion.AsEnumerable();

            if (edition != 0)
                tmp = tmp.Where(a => a.OwnerEdition == edition);

            var predicate = ExpressionUtils.CombineUsingOr(predicates);

            if (predicate != null)
                tmp = tmp.AsQueryable().Where(predicate).AsEnumerable();

            // Matches are gathered into a set and filtered out, so the remaining rows keep their
            // order.
            var deleted = tmp.ToHashSet();

            _Motion = _Motion.Where(a => !deleted.Contains(a)).ToList();
        }

        protected override M[] ReadMotion(IRefObject owner, int edition, List<Expression<Func<M, bool>>> predicates)
        {
            var tmp = _Motion.AsEnumerable();

            if (edition != 0)
                tmp = tmp.Where(a => a.OwnerEdition == edition);

            var predicate = ExpressionUtils.CombineUsingOr(predicates);

            if (predicate != null)
                tmp = tmp.AsQueryable().Where(predicate).AsEnumerable();

            return tmp.ToArray();
        }
    }
}
