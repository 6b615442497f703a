/*
 * Rewrites the explicit permission grants stored for one owner reference and clears cached values
 * that the change may affect. The constructor loads the owner's stored grants into Items. Callers
 * then edit Items and call Write, which replaces every stored row for the owner with the contents
 * of Items. Write first captures the previous grants so that DropValues can compare old and new.
 * DropValues picks the guards that use any changed object and action, gathers their affected
 * label/action pairs into a temporary table, and deletes matching stored values for every
 * dependant principal.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LinqToDB;
using LinqToDB.Mapping;
using Ragtime.Data;

#nullable enable

namespace Ragtime.Security
{
    public class PermissionSet
    {
        private Guid _OwnerRef;
        public List<PermissionItem> Items;

        public PermissionSet(Guid ownerRef)
        {
            _OwnerRef = ownerRef;
            Items = GetItems().ToList();
        }

        public void Write()
        {
            if (Items == null)
                Items = new List<PermissionItem>();

            // This must be read before the delete below, or the comparison in DropValues would see
            // no old grants.
            var oldItems = GetItems().ToArray();
            Permission.Records().Where(_ => _.OwnerRef == _OwnerRef).Delete();

            Database.BulkCopy(Items.Select(a => new Permission() { OwnerRef = _OwnerRef, ActionId = a.ActionId, PermissionObject = a.Object.FullName, Permitted = a.Value }));
            DropValues(oldItems);
            Cache.Invalidate();
        }

        IEnumerable<PermissionItem> GetItems()
        {
            foreach (var permission in Permission.Records().Where(_ => _.OwnerRef == _OwnerRef))
                yield return new PermissionItem()
                {
                    OwnerRef = permission.OwnerRef,
                    Object = new PermissionObject(permission.PermissionObject),
                    ActionId = permission.ActionId,
                    Value = permission.Permitted
                };
        }

        void DropValues(IEnumerable<PermissionItem> oldItems)
        {
            // The key includes Value, so flipping a grant counts as a change. For example, old (X,
            // A, true) and new (X, A, false) differ in key, so both land in changedItems.
            Func<PermissionItem, byte[]> key = (item) => new ByteArrayBuilder().Append(item.Object.FullName).Append(item.ActionId).Append(item.Value).Build();

            var oldKeys = oldItems.Select(a => key(a)).ToHashSet(new ByteArrayComparer());
            var newKeys = Items.Select(a => key(a)).ToHashSet(new ByteArrayComparer());

            // This is the symmetric difference: grants that were removed plus grants that were
            // added. Grants present in both old and new sets are skipped.
            PermissionItem[] changedItems = Enumerable.Empty<PermissionItem>()
                .Concat(oldItems.Where(item => !newKeys.Contains(key(item))))
                .Concat(Items.Where(item => !oldKeys.Contains(key(item))))
                .ToArray();


            List<_IGuard> guards = new List<_IGuard>();
            // The break adds each guard at most once, at its first matching change.
            foreach (var guard in Guards.All)
                foreach (var change in changedItems)
                    if (guard.UsesPermissionObject(change.Object, change.ActionId))
                    {
                        guards.Add(guard);
                        break;
                    }

            var table = Database.CreateTempTable<LabelAndAction>();
            foreach (var guard in guards)
            {
                // The set removes duplicate pairs within one guard before the bulk copy. It relies
                // on the Equals and GetHashCode overrides below.
                HashSet<LabelAndAction> labelAndActions = new HashSet<LabelAndAction>();

                var labels = Label.Records().Where(_ => _.GuardId == guard.Id).ToArray();
                foreach (var change in changedItems)
                    foreach (var label in labels)
                        if (guard.ShouldRecalculate(change.Object, change.ActionId, label))
                            labelAndActions.Add(new LabelAndAction()
                            {
                                LabelThumbprint = label.Thumbprint,
                                ActionId = change.ActionId,
                            });

                Database.BulkCopy(labelAndActions, table);
            }

            // Deletes values only for the owner's dependant principals, and only for label/action
            // pairs written to the temp table.
            foreach (var principalThumbprint in Principal.GetDependants(_OwnerRef))
                Value.Records().Where(v => v.PrincipalThumbprint == principalThumbprint)
                    .Join(table, v => new { v.LabelThumbprint, v.ActionId }, d => new { d.LabelThumbprint, d.ActionId }, (v, d) => v)
                    .Delete();
        }

        [Table]
        internal class LabelAndAction
        {
            [Column(IsPrimaryKey = true, PrimaryKeyOrder = 0)]
            [ColumnDeclaration(FieldName = "LabelThumbprint", Name = "LabelThumbprint", DataType = DataType.Guid, Null = false)]
            public Guid LabelThumbprint;
            [Column(IsPrimaryKey = true, PrimaryKeyOrder = 1)]
            [ColumnDeclaration(FieldName = "ActionId", Name = "ActionId", DataType = DataType.Guid, Null = false)]
            public Guid ActionId;


            /// <summary>
            /// Equality compares both key fields. The first check is reference equality, since ==
            /// is not overloaded here.
            /// </summary>
            public override bool Equals(object obj)
            {
                var right = (LabelAndAction)obj;
                if (this == right)
                    return true;
                else if (this == null || right == null)
                    return false;
                else
                    return LabelThumbprint == right.LabelThumbprint && ActionId == right.ActionId;

            }

            /// <summary>
            /// Combines the two field hashes with XOR, matching Equals, which compares the same two
            /// fields.
            /// </summary>
            public override int GetHashCode() => LabelThumbprint.GetHashCode() ^ ActionId.GetHashCode();
        }
    }
}
