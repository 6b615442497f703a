/*
 * Decides whether the current principal may use an application command. CalculatePermission tries
 * a fixed chain of sources (an explicit permission on the command, the guard of its metadata type,
 * the guard named by GuardId, and whether the command declares permission folders) and stops at
 * the first definite answer. GetObjects publishes permission objects for commands with folders.
 * UsesPermissionObject and ShouldRecalculate report which permission changes affect command
 * results, including changes to guards that commands delegate to. One instance is resolved lazily
 * from the registered guards.
 */
using LinqToDB;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO.Compression;
using System.Linq;
using System.Linq.Expressions;
using Action = Ragtime.Security.Action;

namespace Ragtime
{
    public class AppCommandGuard : Security.Guard<IGuardedAppCommand>
    {

        private static readonly Guid ID = new Guid("5D8B0667-5769-46D4-B691-DCB23CB80D7B");
        public override Guid Id => ID;

        /// <summary>
        /// Guards reached through command types and GuardIds; UsesPermissionObject relies on this
        /// list so that changes to those guards also trigger recalculation. AppCommand.Changed
        /// clears it with the command list.
        /// </summary>
        internal static Security._IGuard[] _CommandGuards = null;
        private static Security._IGuard[] CommandGuards
        {
            get
            {
                if (_CommandGuards == null)
                {
                    lock (_Lock)
                    {
                        if (_CommandGuards == null)
                        {
                            // Type-based guards first, then guards named by GuardId; ids with no
                            // guard are dropped, and duplicates are kept.
                            var guards1 = AppCommand.All.Where(a => a.TypeId != null).Select(a => Security.Guards.For(a.TypeId.Value)).Where(a => a != null).Cast<Security._IGuard>();
                            var guards2 = AppCommand.All.Where(a => a.GuardId != null).Select(a => Security.Guards.ById(a.GuardId.Value)).Where(a => a != null).Cast<Security._IGuard>();
                            var guards = guards1.Concat(guards2);
                            _CommandGuards = guards.ToArray();

                        }
                    }
                }
                return _CommandGuards;
            }
        }

        private bool? GetPermissionBasedOnTypeId(Security.PermissionObject obj, Guid? typeId, Security.IAction action)
        {
            if (typeId == null)
                return null;

            var cguard = Security.Guards.For(typeId.Value);
            return cguard?.Permitted(action);
        }

        private bool? GetPermissionBasedOnGuard(Security.PermissionObject obj, AppCommand command, Security.IAction action)
        {
            
            // A command's ActionId replaces the caller's action. For example, a View check on a
            // command with an ActionId asks the guard about that action instead.
            var xaction = command.ActionId == null ? action : new Action(command.ActionId.Value, null, null);

            if (command.GuardId == null)
                return null;

            var guard = Security.Guards.ById(command.GuardId.Value);
            if (guard is null)
                return null;

            // Without a Label the guard decides at guard level; with a Label the guard decides for
            // the entity built from it.
            if (command.Label == null)
                return guard.Permitted(xaction);

            var cmdObject = guard.BuildEntity(command.Label);
            return guard.Permitted(cmdObject, xaction);
        }

        protected override bool CalculatePermission(Security.Principal principal, IGuardedAppCommand guardedCommand, Security.IAction action)
        {
            var command = AppCommand.ById(guardedCommand.Id, false);
            // Commands that AppCommand cannot find are allowed.
            if (command == null)
                return true;

            var obj = new Security.PermissionObject(PermissionName, command.Id);

            bool? permitted = principal.GetExplicitPermission(obj, action);
            // TypeIdExplicit moves the type check ahead of the GuardId check; otherwise it runs
            // after it.
            if (!permitted.HasValue && command.TypeIdExplicit)
                permitted = GetPermissionBasedOnTypeId(obj, command.TypeId, action);

            if (!permitted.HasValue)
                permitted = GetPermissionBasedOnGuard(obj, command, action);


            if (!permitted.HasValue && !command.TypeIdExplicit)
                permitted = GetPermissionBasedOnTypeId(obj, command.TypeId, action);

            if (!permitted.HasValue)
            {
               // Last step: a command that lists permission folders and got no answer above is
               // denied, and one without folders is allowed. Example: folders set, no explicit
               // grant, no TypeId or GuardId guard, so the result is false.
               permitted = command.PermissionFolders == null;
            }

            return permitted.Value;
        }

        public const string PermissionName = "ApplicationCommand";
        public override IEnumerable<Security.PermissionObject2> GetObjects()
        {
            // Only commands with PermissionFolders get objects, matching the last step of
            // CalculatePermission that denies them until View is granted.
            foreach (var cmd in AppCommand.All.Where(a => a.PermissionFolders != null))
            {
                yield return new Security.PermissionObject2(PermissionName, cmd.Id)
                {
                    Caption = cmd.Text,
                    Description = "Разрешения для команды '" + cmd.Text + "'",
                    Folders = cmd.PermissionFolders,
                    Actions = new Security.IAction[] { new Security.ViewAction() }
                };
            }
        }

        public override bool UsesPermissionObject(Security.PermissionObject po, Guid actionId) {
            // Also true when any guard reached through a command's TypeId or GuardId uses the
            // object, so changes there also affect command results.
            return po.Name == PermissionName || CommandGuards.Any(a => a.UsesPermissionObject(po, actionId));
        }

        /// <summary>
        /// The command itself is not consulted, so any relevant change recalculates every command.
        /// </summary>
        public override bool ShouldRecalculate(Security.PermissionObject po, Guid actionId, IGuardedAppCommand icmd) => UsesPermissionObject(po, actionId);


        private static AppCommandGuard _Instance = null;
        private static object _Lock = new object();
        public static AppCommandGuard Instance
        {
            get
            {
                if (_Instance == null)
                {
                    lock (_Lock)
                    {
                        if (_Instance == null)
                        {
                            var guards = new Security.Guards();
                            // First throws if no AppCommandGuard is registered.
                            _Instance = guards.GetAll<AppCommandGuard>().First();
                        }
                    }
                }
                return _Instance;
            }
        }
    }
}
