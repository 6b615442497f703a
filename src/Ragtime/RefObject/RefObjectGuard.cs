using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

using Ragtime.Security;

namespace Ragtime.RefObject
{
    /// <summary>
    /// Guard действующего на справочники
    /// </summary>
    public class RefObjectGuard : Guard<IAny>
    {
        /// <summary>
        /// Признак игнорирования всех объектов
        /// </summary>
        private readonly bool IgnoreAll;

        /// <summary>
        /// Конструктор guard
        /// </summary>
        public RefObjectGuard()
        {
            // Parameterless form makes a guard that publishes no permission objects, claims none
            // and denies every action; RefName, Caption and Folder stay null.
            IgnoreAll = true;
        }

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="refName">Имя справочника</param>
        /// <param name="folder">Группа разрешений</param>
        /// <param name="caption">Наименование</param>
        /// <param name="guardId">Идентификатор</param>
        public RefObjectGuard(string refName, string folder, string caption, Guid guardId)
        {
            // RefName becomes the permission parameter for this catalogue, so two guards given the
            // same name share one per-catalogue permission object.
            RefName = refName;
            Folder = folder;
            Caption = caption;
            GuardId = guardId;
            IgnoreAll = false;
        }

        /// <summary>
        /// Получить объекты безопасности, ассоциированные с данным guard
        /// </summary>
        /// <returns>Объекты безопасности</returns>
        public override IEnumerable<PermissionObject2> GetObjects()
        {
            // An ignoring guard yields nothing, so no permission entries appear for it.
            if (IgnoreAll) yield break;
            // The shared "all" object is yielded by every catalogue guard, so the same name and
            // parameter pair can arrive many times; consumers have to tolerate duplicates.
            yield return new PermissionObject2(PermissionObjectName, GetParam(true))
            {
                Caption = "Все справочники",
                Description = "Разрешения, действующие на все справочники",
                Folders = new string[] { "Справочники" },
                Actions = new IAction[]
                {
                    new ViewAction(),
                    new CreateAction(),
                    new UpdateAction(),
                    new DeleteAction(),
                    new AddRemoveEditionAction(),
                }.ToArray()
            };
            // Per-catalogue object, keyed by RefName and filed under the shared folder plus this
            // catalogue's own folder.
            yield return new PermissionObject2(PermissionObjectName, GetParam(false))
            {
                Caption = Caption,
                Description = $"Разрешения, действующие на справочник '{Caption}'",
                Folders = new string[] { "Справочники", Folder },
                Actions = new IAction[]
                {
                   new ViewAction(),
                   new CreateAction(),
                   new UpdateAction(),
                   new DeleteAction(),
                   new AddRemoveEditionAction(),
                }.ToArray()
            };
        }

        /// <summary>
        /// Получить имя объектов безопасности, ассоциированных с данным guard
        /// </summary>
        private static readonly string PermissionObjectName = "RefObjectGuard";

        /// <summary>
        /// Проверка использования Guard'ом Permission-объекта
        /// </summary>
        /// <param name="po">Проверяемый Permission-объект</param>
        /// <param name="actionId">Идентификатор действия</param>
        /// <returns>Результат проверки</returns>
        public override bool UsesPermissionObject(PermissionObject po, Guid actionId)
        {
            if (IgnoreAll) return false;
            // Name is matched by substring, not equality, so any object whose name contains
            // "RefObjectGuard" qualifies if its parameter is "all" or this RefName. The actionId
            // is not consulted.
            return po.Name.Contains(PermissionObjectName) && (po.Param == GetParam(true) || po.Param == GetParam(false));
        }

        /// <summary>
        /// Проверка необходимости пересчета в Permission-объекте
        /// </summary>
        /// <param name="po">Проверяемый Permission-объект</param>
        /// <param name="actionId">Идентификатор действия</param>
        /// <param name="entity">Объект, на котором выполняется проверка</param>
        /// <returns>Результат проверки</returns>
        public override bool ShouldRecalculate(PermissionObject po, Guid actionId, IAny entity)
            => UsesPermissionObject(po, actionId);

        /// <summary>
        /// Перерасчет разрешений
        /// </summary>
        /// <param name="principal">Пользователь, для которого необходимо высчитать разрешения</param>
        /// <param name="object">Объект, над которым выполняется действие</param>
        /// <param name="action">Действие</param>
        protected override bool CalculatePermission(Principal principal, IAny @object, IAction action)
        {
            // The ignoring guard always denies.
            if (IgnoreAll) return false;

            // поиск разрешения для конкретного справочника
            var byRef = principal.GetExplicitPermission(GetPermissionObject(false), action);
            // An explicit per-catalogue answer, allow or deny, wins over the shared one; e.g.
            // catalogue deny plus "all" allow gives deny.
            if (byRef != null) return byRef.Value;

            // поиск разрешения 'все справочники'
            return (principal.GetExplicitPermission(GetPermissionObject(true), action)).GetValueOrDefault();
        }

        /// <summary>
        /// Имя справочника
        /// </summary>
        private readonly string RefName;

        /// <summary>
        /// Наименование справочника
        /// </summary>
        private readonly string Caption;

        /// <summary>
        /// Имя группы доступа справочника
        /// </summary>
        private readonly string Folder;

        /// <summary>
        /// Получить Permission-объект
        /// </summary>
        /// <param name="all">Признак использования параметра для всех справочников</param>
        /// <returns>Permission-объект</returns>
        private PermissionObject GetPermissionObject(bool all)
            => new PermissionObject(PermissionObjectName, GetParam(all));

        /// <summary>
        /// Получить параметр Permission-объекта
        /// </summary>
        /// <param name="all">Признак использования параметра для всех справочников</param>
        /// <returns>Парамер Permission-объекта</returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private string GetParam(bool all) => all ? "all" : RefName;

        /// <summary>
        /// Получить идентификатор Guard-а
        /// </summary>
        public override Guid Id => GuardId;

        /// <summary>
        /// Идентификатор Guard-а
        /// </summary>
        private Guid GuardId;
    }
}
