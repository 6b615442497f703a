/*
 * Defines the permission guard for database maintenance. It exposes one permission object that has
 * a single start action, and it grants access only when the principal holds an explicit permission
 * for that object. The job's static Start method checks this guard before it starts the job.
 */
using System;
using System.Collections.Generic;
using Ragtime.Security;

namespace Ragtime.DbService.DbInit
{
    public class Guard : Ragtime.Security.Guard<Ragtime.Security.IAny>
    {
        #region Public

        private const string NAME = "Ragtime.DbService.DbInit";
        private static Guid ID = new Guid("F2B1D143-C663-4EE6-B53E-8B0C77515E16");

        public override Guid Id => ID;

        protected override bool CalculatePermission(Security.Principal principal, Ragtime.Security.IAny @object, Ragtime.Security.IAction action)
        {
            // A missing explicit permission comes back as null and counts as a denial, so access
            // has to be granted outright.
            var result = principal.GetExplicitPermission(new PermissionObject(NAME), action);
            return result ?? false;
        }

        public override IEnumerable<PermissionObject2> GetObjects()
        {
            yield return new PermissionObject2(NAME)
            {
                Caption = "Управление базой данных",
                Folders = new[] { "Система" },
                Description = "Настройка разрешений для управления базой данных",
                Actions = new IAction[]
                {
                    new StartDbServiceJobAction()
                }
            };
        }

        /// <summary>
        /// Matches on the object name alone; the action id is not consulted.
        /// </summary>
        public override bool UsesPermissionObject(PermissionObject po, Guid actionId)
        {
            return po.Name == NAME;
        }

        public override bool ShouldRecalculate(PermissionObject po, Guid actionId, Ragtime.Security.IAny entity)
        {
            // Recalculation is needed exactly when the changed permission object is this guard's
            // own.
            return UsesPermissionObject(po, actionId);
        }

        #endregion
    }

    public class StartDbServiceJobAction : Ragtime.Security.IAction
    {
        #region Public

        public static Guid ID = new Guid("36805D2F-0792-48B4-BE21-48DD8B7E0CC6");

        public Guid Id => ID;

        public string Caption => "Запуск обслуживания базы данных";

        public string Description => $"Запуск работы по обслуживанию базы данных";

        #endregion
    }
}
