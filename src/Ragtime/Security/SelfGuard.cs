/*
 * Grants an action only when the principal has an explicit permission set to true on the
 * "Security" permission object; a false or missing permission denies it. Its decisions are
 * recalculated whenever that object changes, and it publishes the object with view, create, update
 * and delete actions.
 */
using System;
using System.Collections.Generic;

namespace Ragtime.Security
{
    public class SelfGuard : Guard<IAny>
    {
        public override Guid Id => ID;
        static Guid ID = new Guid("B6F5B489-565B-4730-9C6F-A25F911A2FEB");

        protected override bool CalculatePermission(Principal principal, IAny @object, IAction action)
        {
            // Only an explicit true grants access; false and null both deny.
            return principal.GetExplicitPermission(new PermissionObject("Security"), action) == true;
        }

        public override bool UsesPermissionObject(PermissionObject po, Guid actionId) => po.Name == "Security";

        /// <summary>
        /// The action id is ignored, so a change to any action of "Security" triggers
        /// recalculation.
        /// </summary>
        public override bool ShouldRecalculate(PermissionObject po, Guid actionId, IAny entity) => UsesPermissionObject(po, actionId);

        public override IEnumerable<PermissionObject2> GetObjects()
        {
            yield return new PermissionObject2("Security")
            {
                Caption = "Управление безопасностью",
                Description = "Настройка разрешений для управления безопасностью",
                Folders = new[] { "Система" },
                Actions = new IAction[]
                {
                    new ViewAction(),
                    new CreateAction(),
                    new UpdateAction(),
                    new DeleteAction()
                }
            };
        }
    }
}
