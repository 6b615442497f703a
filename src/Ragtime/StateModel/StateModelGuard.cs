/*
 * Guards permission to configure state-model extensions through a single permission object named
 * StateModelExtension, which offers only view and update.
 */
using Ragtime.Security;
using System;
using System.Collections.Generic;

namespace Ragtime.StateModel
{
    public class StateModelGuard : Guard<IAny>
    {
        private readonly string PermissionName = "StateModelExtension";

        private static Guid ID = new Guid("20590C65-34B5-4B21-B443-AF53F7C542CF");
        public override Guid Id => ID;

        /// <summary>
        /// Any action other than view or update, such as create, delete or a transition, is checked
        /// as update. Only an explicit permission grants access; a missing one gives false.
        /// </summary>
        protected override bool CalculatePermission(Principal principal, IAny @object, IAction action)
        {
            // Для любого другого действия (кроме просмотра) используем обновление.
            if (action.Id != ViewAction.ID && action.Id != UpdateAction.ID)
                action = new UpdateAction();

            return principal.GetExplicitPermission(new PermissionObject(PermissionName, ""), action).GetValueOrDefault();
        }

        public override IEnumerable<PermissionObject2> GetObjects()
        {
            yield return new PermissionObject2(PermissionName, "")
            {
                Caption = "Настройка статусной модели",
                Description = "Разрешения для настройки статусной модели",
                Folders = new string[] { "Система" },
                Actions = new IAction[] { new ViewAction(), new UpdateAction() }
            };
        }

        public override bool UsesPermissionObject(PermissionObject po, Guid actionId)
        {
            // A substring test, so any permission object whose name contains StateModelExtension
            // counts as used. ShouldRecalculate repeats the same test.
            return po.Name.Contains(PermissionName);
        }

        public override bool ShouldRecalculate(PermissionObject po, Guid actionId, IAny entity)
        {
            return UsesPermissionObject(po, actionId);
        }
    }
}
