using System;
using System.Collections.Generic;
using System.Linq;
using Ragtime.Security;

namespace Ragtime.BusinessAnalisys.Securty
{
    /// <summary>
    /// Абстракция защиты документа.
    /// </summary>
    public abstract class GuardBase : Guard<IGuardedObject>
    {
        /// <summary>
        /// Only the parameterless constructor leaves this null; every member that reads it first
        /// returns early when _IgnoreAll is set.
        /// </summary>
        private readonly string? _RefName;
        private readonly string? _Caption;
        private readonly bool _IgnoreAll;
        private readonly Guid _Id;
        private static readonly string DocPermissionObjectName = "Ragtime_BusinessAnalisys_Securty__Guard";

        /// <summary>
        /// Создание защиты без объекта разрешения.
        /// </summary>
        public GuardBase(){
            // A guard built this way publishes no permission objects, matches none and grants
            // nothing.
            _IgnoreAll = true;
        }

        /// <summary>
        /// Создание защиты с объектом разрешения.
        /// </summary>
        public GuardBase(string refName, string caption, Guid id){
            _RefName = refName;
            _Caption = caption;
            _Id = id;
            _IgnoreAll = false;
        }

        /// <summary>
        /// Получение метамодели документа. Переопределение метода частично решает пробемму с порядком генерации файлов.
        /// </summary>
        protected virtual Metadata.StateModel? GetStateModel() => null;

        /// <summary>
        /// Получение всех объектов разрешений, когда-либо використованных этой защитой. Полученные объекты будут синхронизированны с репозиторием.
        /// </summary>
        public override IEnumerable<PermissionObject2> GetObjects(){
            // Nothing is yielded for an ignore-all guard, so nothing from it is synchronized with
            // the repository.
            if (_IgnoreAll) yield break;
            // The capacity of 4 is only a starting size; the list holds five base actions and then
            // grows with each transition.
            var actions = new List<IAction>(4){
                new CreateAction(),
                new ViewAction(),
                new UpdateAction(),
                new DeleteAction(),
                new Ragtime.RefObject.AddRemoveEditionAction()
            };

            // Null by default; a derived guard supplies a state model to add one action per
            // transition that is neither hidden in the UI nor internal.
            var sm = GetStateModel();
            if(sm != null)
                foreach(var tr in sm.Transitions.Where(a => !a.Ui.Hidden && !a.Internal))
                    actions.Add(Security.Action.For(tr));

            // One object per guard, keyed by the shared object name plus this guard's reference
            // name.
            yield return new PermissionObject2(DocPermissionObjectName, _RefName!){
                Caption = _Caption!,
                Description = $"Разрешения, действующие на документ '{_Caption}'",
                Folders = new[] { "Документы" },
                Actions = actions.ToArray()
            };
        }
        
        /// <summary>
        /// Определение того, использует ли защита объект разрешения.
        /// </summary>
        public override bool UsesPermissionObject(PermissionObject po, Guid actionId){
            if (_IgnoreAll) return false;
            // The name is matched by substring, while the parameter must equal the reference name
            // exactly.
            return po.Name.Contains(DocPermissionObjectName) && po.Param == _RefName ;
        }

        /// <summary>
        /// Определение того, являются ли найденные разрешения актуальными.
        /// </summary>
        public override bool ShouldRecalculate(PermissionObject po, Guid actionId, IGuardedObject entity) =>
            UsesPermissionObject(po, actionId);

        /// <summary>
        /// Определение наличия у принципала разрешения на действие.
        /// </summary>
        protected override bool CalculatePermission(Principal principal, IGuardedObject @object, IAction action){
            if (_IgnoreAll) return false;
            // Only an explicit true grants access; a false or absent explicit permission both
            // deny.
            return principal.GetExplicitPermission(GetDocPermissionObject(), action) == true;
        }

        /// <summary>
        /// Определение объекта разрешений, используемого в данный момент.
        /// </summary>
        private PermissionObject GetDocPermissionObject(){
            // A new object is built on every check, using the same name and parameter that
            // GetObjects publishes.
            return new PermissionObject(DocPermissionObjectName, _RefName!);
        }

        /// <summary>
        /// Идентификатор защиты.
        /// </summary>
        public override Guid Id => _Id;
    }
}
