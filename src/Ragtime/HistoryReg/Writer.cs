/*
 * Writes history register rows for an owner object and stamps them with owner, document and
 * creation data. Mutate runs inside a serializable transaction. A mutation with Records deletes
 * the owner's rows for the current edition, then stamps and appends the new records. A mutation
 * with only Delete predicates reads the matching rows, deletes them, and passes the rows it read
 * to the assistant's UpdateLastValues. The protected virtual query, delete, append and read
 * methods are the storage hooks that a subclass can redirect away from the database.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Linq.Expressions;
using LinqToDB;
using Ragtime.Data;
using Ragtime.Presentation;
using Ragtime.RefObject;
using Ragtime.StateModel;

namespace Ragtime.HistoryReg
{
    public class Writer<M> where M : class, IItem
    {
        private readonly IAssistent<M> Assistent;

        public Writer(IAssistent<M> assistent)
        {
            Assistent = assistent;
        }

        public void Complete(Mutation<M> mutation)
        {
            if (mutation.Records != null)
                Complete(mutation.Owner, mutation.Moment, mutation.UserRef, mutation.Transition, mutation.Records);
        }

        private void Complete(IRefObject owner, DateTimeOffset moment, Guid userRef, TransitionInstance transition, IReadOnlyList<M> records)
        {
            // Owners that are not documents get a null DocNo and a DocDate of DateTime.MinValue.
            // Owners without editions use edition 0.
            var doc_no = (owner as IDocument)?.DocNo;
            var doc_date = (owner as IDocument)?.DocDate ?? DateTime.MinValue;
            var edition = (owner as IHasEditions)?.Edition ?? 0;

            foreach (var record in records)
            {
                // Every record gets a fresh Id, so completing the same records again replaces
                // their ids.
                record.Id = Guid.NewGuid();
                record.OwnerRef = owner?.Ref ?? Guid.Empty;
                record.OwnerTypeId = owner?.GetMetadata().Id ?? Guid.Empty;
                record.OwnerTypeCaption = owner?.GetMetadata().Ui.Caption;
                record.OwnerEdition = edition;
                record.DocNo = doc_no;
                record.DocDate = doc_date;
                record.CreateDate = moment;
                record.CreateUserRef = userRef;

                if (transition != null)
                {
                    // A status name or transition reference already set on a record is kept; only
                    // empty ones are filled from the transition.
                    if (record.OwnerStatusName == null || record.OwnerStatusName.Length == 0)
                    {
                        if (owner != null)
                            record.OwnerStatusName = Service.Get(owner.GetMetadata().StateField, transition.Transition.ToState.Value);
                    }

                    if (record.TransitionRef == Guid.Empty)
                        record.TransitionRef = transition.TransitionRef;
                }
            }
        }

        public List<M> Load(IRefObject owner, Predicate<M> predicate)
        {
            // Edition 0 means no edition filter, so the owner's rows from every edition are read.
            return predicate != null ? ReadMotion(owner, 0, null).Where(a => predicate(a)).ToList() : ReadMotion(owner, 0, null).ToList();
        }

        public void Mutate(Mutation<M> mutation)
        {
            using (var scope = Database.Current.EnterTransaction(IsolationLevel.Serializable))
            {
                IReadOnlyList<M> last_values = null;

                if (mutation.Records != null)
                    last_values = AddMotion(mutation);
                else if (mutation.Delete.Count > 0)
                    last_values = RemoveMotion(mutation);

                if (last_values != null)
                    Assistent.UpdateLastValues(last_values);

                scope.Commit();
            }
        }

        protected IReadOnlyList<M> AddMotion(Mutation<M> mutation)
        {
            var edition = (mutation.Owner as IHasEditions)?.Edition ?? 0;

            // The owner's rows for this edition are deleted first, or all of its rows when the
            // edition is 0. As a result, Records replaces the stored rows rather than adding to
            // them.
            DeleteMotion(mutation.Owner, edition, null);
            Complete(mutation.Owner, mutation.Moment, mutation.UserRef, mutation.Transition, mutation.Records);
            AppendMotion(mutation.Records);

            return mutation.Records;
        }

        protected IReadOnlyList<M> RemoveMotion(Mutation<M> mutation)
        {
            var edition = (mutation.Owner as IHasEditions)?.Edition ?? 0;
            // Rows are read before the delete so that last values can be updated from the rows
            // that disappear.
            var last_values = QueryMotion(mutation.Owner, edition, mutation.Delete).ToArray();

            DeleteMotion(mutation.Owner, edition, mutation.Delete);

            return last_values;
        }

        protected virtual IQueryable<M> QueryMotion(IRefObject owner, int edition, List<Expression<Func<M, bool>>> predicates)
        {
            var query = Database.GetTable<M>().Where(_ => _.OwnerRef == owner.Ref && _.OwnerTypeId == owner.GetMetadata().Id);

            if (edition != 0)
                query = query.Where(_ => _.OwnerEdition == edition);

            var predicate = ExpressionUtils.CombineUsingOr(predicates);

            if (predicate != null)
                query = query.Where(predicate);

            return query;
        }

        protected virtual void DeleteMotion(IRefObject owner, int edition, List<Expression<Func<M, bool>>> predicates)
        {
            IQueryable<M> query = Database.GetTable<M>();
            
            // With a null owner the owner filter is skipped, and only the predicate and edition
            // filters narrow the delete.
            if (owner != null)
                query = query.Where(_ => _.OwnerRef == owner.Ref && _.OwnerTypeId == owner.GetMetadata().Id); 

            var predicate = ExpressionUtils.CombineUsingOr(predicates);

            if (predicate != null)
                query = query.Where(predicate);

            if (edition != 0)
                query = query.Where(_ => _.OwnerEdition == edition);

            query.Delete();
        }

        protected virtual void AppendMotion(List<M> data)
        {
            // Rows are inserted with a separate bulk copy for each batch of 500.
            foreach (var batch in data.Batch(500))
                Database.BulkCopy(batch);
        }

        protected virtual M[] ReadMotion(IRefObject owner, int edition, List<Expression<Func<M, bool>>> predicates)
        {
            return QueryMotion(owner, edition, predicates).ToArray();
        }
    }
}
