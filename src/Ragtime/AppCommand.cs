/*
 * Wraps command definitions from the application manifests as AppCommand objects and keeps static
 * caches of them. GetAll composes the manifests of the application's dependencies and appends the
 * commands of every registered IAppCommandProvider into one array. All, both ById overloads and
 * the Id dictionary are built from that array, and Changed drops the caches so the next read
 * rebuilds them. Register stores a security label for each command in the database when content is
 * initialised.
 */
using LinqToDB;
using LinqToDB.Data;
using LinqToDB.Mapping;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Ragtime.Data;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO.Compression;
using System.Linq;

namespace Ragtime
{
    [DataService.Service("Ragtime.Application.Commands")]
    public class AppCommand : IGuardedAppCommand
    {

        public AppCommand(Unit.Command baseCommand){
            _Base = baseCommand;
        }

        /// <summary>
        /// The wrapped definition. The Id setter writes through to it, so every wrapper of the same
        /// definition sees a changed Id.
        /// </summary>
        private readonly Unit.Command _Base;

        public string Id { get => _Base.Id; set => _Base.Id = value; }
        public Guid? TypeId => _Base.TypeId;
        public bool TypeIdExplicit => _Base.TypeIdExplicit;
        public Guid? GuardId => _Base.GuardId;
        public Guid? ActionId => _Base.ActionId;
        public string Label => _Base.Label;
        public string Text => _Base.Text;
        public string[] PermissionFolders => _Base.PermissionFolders;

        private static Unit.Command[] _All = null;
        private static Dictionary<string, AppCommand> _AllDict = null;
        private static object _Lock = new object();
        /// <summary>
        /// Each read wraps the cached definitions in new AppCommand objects, so wrappers are not
        /// shared between calls.
        /// </summary>
        public static AppCommand[] All { get => GetAll().Select(a => new AppCommand(a)).ToArray(); }
        /// <summary>
        /// Clears the merged list and the Id lookup and command guards built from it.
        /// </summary>
        public static void Changed() { 
            lock (_Lock)
                (_All, _AllDict, AppCommandGuard._CommandGuards) = (null, null, null);
            // The signal is queued after the caches are cleared, so handlers that read All see the
            // rebuilt list.
            Signal.Service.Enqueue("AppCommands.Changed");
        }

        [Client.Ui]
        static Unit.Command[] GetAll()
        {
            lock (_Lock)
            {
                if(_All == null)
                {
                    lock (_Lock)
                    {

                        var manifests = Application.Manifest.Dependencies.Select(a => new Runtime.Unit(a).Manifest);
                        var all = Unit.Manifest.Compose(manifests.ToArray());
                        // A composed manifest with no commands gives an empty sequence, so
                        // provider commands alone can still fill the list.
                        IEnumerable<Ragtime.Unit.Command> commands = all.Commands ?? new Ragtime.Unit.Command[0];
                        foreach (var getter in Services.GetList<IAppCommandProvider>())
                            commands = commands.Concat(getter.Get());
                        _All = commands.ToArray();
                    }
                }
            }
            return _All;
        }


        [Client.Ui]
        static string[] GetPermitted(Guid ownerRef)
        {
            // The list is in memory: each command is checked alone, as it cannot be joined with the stored values.
            return All.Where(_ => AppCommandGuard.Instance.Permitted(_, new Security.ViewAction())).Select(_ => _.Id).ToArray();
        }

        /// <summary>
        /// Linear scan over a fresh wrapper array; returns null when no command has the Id.
        /// </summary>
        public static AppCommand ById(string id) => All.FirstOrDefault(a => a.Id == id);

        public static AppCommand ById(string Id, bool mustThrow = true)
        {
            if (_AllDict == null)
            {
                lock (_Lock)
                {
                    if (_AllDict == null)
                    {
                        // ToDictionary throws if two commands share an Id.
                        _AllDict = All.ToDictionary(a => a.Id);
                    }
                }
            }
            if (_AllDict.ContainsKey(Id))
                return _AllDict[Id];
            // With mustThrow false an unknown Id gives null; CalculatePermission relies on this.
            if (mustThrow)
            {
                throw new OperationError("297B7E97", "Не найдена команда по ID \"" + Id + "\".");
            }
               
            return null;
        }
        
        [Runtime.InitContent]
        static void Register()
        {
            // Each command's label is built by the shared guard instance.
            var labels = (from a in All select AppCommandGuard.Instance.BuildLabel(a));
            Database.Merge(labels, 0);
        }
    }
}
