namespace Ragtime.SignSheet {
    using Ragtime.Security;
    using System;
    using System.Collections.Generic;
    
    
    /// <summary>
    /// Предоставляет права доступа для объектов, принадлежащих группе sec/SignSheet
    /// </summary>
    public class SignGatheringGuard : Guard<IAny> {
        
        private readonly string PermissionName = "SignGathering";
        
        /// <summary>
        /// This identifier names the permission group and has to stay fixed once permissions have
        /// been granted against it.
        /// </summary>
        private static Guid ID = new Guid("A1178712-F023-471D-8E50-86F22985794A");
        
        /// <summary>
        /// Уникальный идентификатор группы разрешений
        /// </summary>
        public override Guid Id {
            get {
                return ID;
            }
        }
        
        /// <summary>
        /// Проверяет разрешение
        /// </summary>
        protected override bool CalculatePermission(Principal principal, IAny @object, IAction action) {
            
            if ((((action.Id != ViewAction.ID) 
                        && (action.Id != UpdateAction.ID)) 
                        && (action.Id != DelegateAction.ID))) {
                // Any action other than view, update or delegate is checked as update, so the
                // settings never need a separate grant per action type.
                action = new UpdateAction();
            }
            // Only an explicit grant on the SignGathering object counts; when the principal has
            // neither an allow nor a deny, the result is false and access is refused.
            return principal.GetExplicitPermission(new PermissionObject(PermissionName, ""), action).GetValueOrDefault(false);
        }
        
        /// <summary>
        /// Возвращает список объектов разрешений (которые видны из UI)
        /// </summary>
        public override IEnumerable<PermissionObject2> GetObjects() {
            yield return new PermissionObject2(PermissionName, "") {
                    Caption = "Настройка сбора подписей",
                    Description = "Разрешения для настройки сбора подписей",
                    Folders = new string[] {
                            "Система"},
                    Actions = new IAction[] {
                            new ViewAction(),
                            new UpdateAction(),
                            new DelegateAction()}};
        }
        
        /// <summary>
        /// Проверяет использует ли Guard определённый объект разрешений
        /// Реализация по-умолчанию подходит только для декларативных Guards
        /// </summary>
        public override bool UsesPermissionObject(PermissionObject po, Guid actionId) {
            // This is a substring match on the name, so any permission object whose name contains
            // SignGathering counts as used by this guard.
            return po.Name.Contains(PermissionName);
        }
        
        /// <summary>
        /// Указывает, что разрешение нужно пересчитать для всех объектов
        /// </summary>
        public override bool ShouldRecalculate(PermissionObject po, Guid actionId, IAny entity) {
            // Permissions are recalculated exactly when the permission object is one this guard
            // uses.
            return UsesPermissionObject(po, actionId);
        }
    }
}
