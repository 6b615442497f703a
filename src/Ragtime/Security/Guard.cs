/*
 * Base for guards that decide whether the current principal may perform an action on an entity. An
 * entity is reduced to a Label, whose thumbprint is derived from the guard id and the entity data.
 * Computed decisions are stored as Value rows keyed by principal, label and action, so each
 * decision is calculated once and then read from storage. Queries are filtered by joining to these
 * rows after Prepare has filled in any that are missing. Reset deletes the stored rows for one
 * entity's label and clears the shared Cache.
 */
using LinqToDB;
using Ragtime.Data;
using Ragtime.Serialization;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

namespace Ragtime.Security
{
    public abstract class Guard<GuardedEntity> : _IGuard, IGuard, IGuard<GuardedEntity> where GuardedEntity : class
    {
        public abstract Guid Id { get; }

        protected abstract bool CalculatePermission(Principal principal, GuardedEntity entity, IAction action);
        protected virtual string GetMessage(GuardedEntity entity, IAction action) => $"Недостаточно прав, чтобы выполнить действие '{action.Caption}'";

        protected virtual bool IsUnsecured => false;

        public virtual bool UsesPermissionObject(PermissionObject po, Guid actionId) => false;
        public virtual bool ShouldRecalculate(PermissionObject po, Guid actionId, GuardedEntity entity) => false;
        public virtual IEnumerable<PermissionObject2> GetObjects() => Enumerable.Empty<PermissionObject2>();


        /// <summary>
        /// Unsecured guards and unrestricted principals skip filtering entirely; a null action
        /// means view.
        /// </summary>
        public IQueryable<T> Permitted<T>(IQueryable<T> source, Expression<Func<T, Guid>> getLabelThumbprint, IAction action = null)
        {
            if (IsUnsecured) return source;
            var principal = Principal.Current;
            if (principal.IsUnrestricted) return source;
            if (action == null) action = new ViewAction();
            // Must run before the join: the join is inner, so labels that have no Value row yet
            // would silently drop out of the result.
            Prepare(principal, action);

            var query = FastValue.Where(p => p.PrincipalThumbprint == principal.Thumbprint && p.ActionId == action.Id && p.Permitted);
            // Rows of source whose label thumbprint has no permitted Value for this principal and
            // action are excluded.
            return source.Join(query, getLabelThumbprint, p => p.LabelThumbprint, (s, p) => s);
        }

        ITable<Value> FastValue
        {
            get
            {
                var query = Value.Table();
                // The NOLOCK hint is added only on SQL Server; other providers get the plain
                // table.
                if (Database.Current.Provider.Type == ProviderType.SqlServer)
                    return query.With("NOLOCK");
                else
                    return query;
            }
        }

        public Guid CreateLabel(GuardedEntity entity)
        {
            var label = BuildLabel(entity);
            // Writes the label through the cache and returns its thumbprint, for storing with the
            // entity and matching in Permitted.
            label.WriteThroughCache();
            return label.Thumbprint;
        }

        public bool Permitted(IAction action) => GetPermission(Principal.Current, default, action);
        public bool Permitted(GuardedEntity entity, IAction action) => GetPermission(Principal.Current, entity, action);
        bool IGuard.Permitted(object entity, IAction action) => GetPermission(Principal.Current, entity as GuardedEntity, action);

        public void CheckPermission(IAction action)
        {
            if (!Permitted(action))
                throw new ApplicationError(GetMessage(default, action));
        }

        public void CheckPermission(GuardedEntity entity, IAction action)
        {
            if (!Permitted(entity, action))
                throw new ApplicationError(GetMessage(entity, action));
        }
        void IGuard.CheckPermission(object entity, IAction action) => CheckPermission(entity as GuardedEntity, action);


        /// <summary>
        /// Removes the stored decisions of all principals and all actions for this entity's label,
        /// so they are calculated again on the next check.
        /// </summary>
        public void Reset(GuardedEntity entity)
        {
            var labelThumbprint = BuildLabel(entity).Thumbprint;
            Value.Table().Where(@_ => @_.LabelThumbprint == labelThumbprint).Delete();
            Cache.Invalidate();
        }


        public Label BuildLabel(GuardedEntity entity)
        {
            var label = new Label
            {
                GuardId = Id
            };
            label.SetData(entity);
            return label;
        }

        public object BuildEntity(string json)
        {
            var type = Label.GetTypeFor(typeof(GuardedEntity));
            return Service.Deserialize(type, json, new SerializerSettings(direct: true));
        }


        /// <summary>
        /// Finds this guard's labels that have no Value yet for this principal and action, decodes
        /// each label's data back into an entity, calculates it, and writes the whole batch in a
        /// single Merge.
        /// </summary>
        void Prepare(Principal principal, IAction action)
        {
            var guardId = Id;
            var labels = Label.Records()
                .Where(label => label.GuardId == guardId)
                .Where(label => !Value.Records().Any(p => p.PrincipalThumbprint == principal.Thumbprint &&
                                                          p.ActionId == action.Id &&
                                                          p.LabelThumbprint == label.Thumbprint))
                .ToList();

            var values = new List<Value>();
            foreach (var label in labels)
            {
                // The scope is disposed after each label, before the next calculation starts.
                using (Database.UseMarsClone())
                {
                    var permitted = CalculatePermission(principal, label.GetData<GuardedEntity>(), action);
                    var value = new Value
                    {
                        PrincipalThumbprint = principal.Thumbprint,
                        LabelThumbprint = label.Thumbprint,
                        ActionId = action.Id,
                        Permitted = permitted
                    };
                    values.Add(value);
                }
            }
            // Merge is skipped when every label already had a value.
            if (values.Count != 0)
                Database.Merge(values);
        }

        bool GetPermission(Principal principal, GuardedEntity entity, IAction action)
        {
            // A null action is always allowed, ahead of any other check.
            if (action == null) return true;
            if (IsUnsecured) return true;
            if (principal.IsUnrestricted) return true;
            // With a default entity the label is built from empty data, which gives one shared
            // decision per principal and action.
            var label = BuildLabel(entity);

            var value = Value.Records().FirstOrDefault(@_ => @_.PrincipalThumbprint == principal.Thumbprint &&
                                                @_.LabelThumbprint == label.Thumbprint &&
                                                @_.ActionId == action.Id);
            if (value == null)
            {
                // Without an entity, the one recovered from the label data is passed to
                // CalculatePermission.
                if (entity == null) entity = label.GetData<GuardedEntity>();
                bool permitted;
                using (Database.UseMarsClone())
                {
                    permitted = CalculatePermission(principal, entity, action);
                }
                value = new Value
                {
                    PrincipalThumbprint = principal.Thumbprint,
                    LabelThumbprint = label.Thumbprint,
                    ActionId = action.Id,
                    Permitted = permitted
                };
                // The label is stored as well as the value, so Prepare and Reset can find it
                // later.
                Database.InsertOrReplace(label);
                Database.InsertOrReplace(value);
            }
            return value.Permitted;
        }

        bool _IGuard.GetPermission(Principal principal, IAction action) => GetPermission(principal, default, action);
        bool _IGuard.ShouldRecalculate(PermissionObject po, Guid actionId, Label label) => ShouldRecalculate(po, actionId, label.GetData<GuardedEntity>());
    }
}
