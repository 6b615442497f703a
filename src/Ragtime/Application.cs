/*
 * Application is the static hub of the runtime: it reads the manifest found next to the entry
 * assembly, turns its dependencies into units and drives them through a replaceable handler. Start
 * goes through the handler, which by default initializes every unit in two passes and then starts
 * them. The manifest, units, private directory and database are built on first read and cached
 * process-wide. The database opens the .db file beside the entry assembly or, if that fails, a
 * private copy. Instance heartbeats live in the memory cache with a sliding expiry that raises
 * start and stop events.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using LiteDB;
using Microsoft.Extensions.Caching.Memory;
using Ragtime.DataService;
using Ragtime.Runtime;
using Ragtime.Unit;

namespace Ragtime
{
    using AppUnit = Runtime.Unit;

    [Trace]
    public static class Application
    {
        /// <summary>
        /// Replaced through SetHandler; passing null restores the default, so Handler is never
        /// null.
        /// </summary>
        private static IApplicationHandler Handler = new DefaultHandler();
        private static Cache<Manifest> _Manifest = new();
        private static Cache<AppUnit[]> _Units = new();
        // NOTE: Debug mode MUST be changeable at run-time! (for debug purpose)
        public static bool DebugMode = false;

        public class Config
        {
            public const string Section = "ragtime:application";
            private static Config? _Config;
            /// <summary>
            /// Binds the section once and keeps it; Configuration.Set must have run before the
            /// first call.
            /// </summary>
            public static Config Get() => Utils.Cached(ref _Config, () => Configuration.Current.Get<Config>(Section));

            public string? Directory { get; set; }
            public string? Title { get; set; }
            public string? Icon { get; set; }
            public string? Logo { get; set; }
            public string? Main { get; set; }
        }

        // ----------

        public static void SetHandler(IApplicationHandler? value) =>
            Handler = value ?? new DefaultHandler();

        public class DefaultHandler: IApplicationHandler
        {
            /// <summary>
            /// When false, stage 1 fills only the metadata catalogue and leaves the data service
            /// alone.
            /// </summary>
            public bool UseDataService = true;

            public virtual void Start()
            {
                InitializeUnits();
                StartUnits();
            }

            public virtual Task Stop()
            {
                return Task.FromResult(0);
            }

            /// <summary>
            /// Only stages 1 and 2 do anything; any other stage value is ignored.
            /// </summary>
            public void InitializeUnit(AppUnit unit, int stage)
            {
                if (stage == 1) // Fill meta-info caches
                {
                    Metadata.Cataloque.Initialize(unit);
                    if (UseDataService)
                        Service.Initialize(unit);
                }
                else if (stage == 2)// Call unit.[Init]
                {
                    foreach (var type in unit.NamedTypes)
                        unit.Invoke<InitAttribute>(type);
                }
            }

            public void StartUnit(AppUnit unit)
            {
                foreach (var type in unit.NamedTypes) // Call unit.[Start]
                    unit.Invoke<StartAttribute>(type);
            }
        }

        // ----------

        private static string? _ManifestFilePath;
        /// <summary>
        /// Read and parsed once; the cache keeps the first result.
        /// </summary>
        public static Manifest Manifest =>
            _Manifest.Cached(() => Manifest.FromFile(ManifestFile.FullName));
        /// <summary>
        /// Derived from the entry assembly path, e.g. /app/Host.dll gives /app/Host.manifest; the
        /// path is computed once, though a new FileInfo is made on each read.
        /// </summary>
        public static FileInfo ManifestFile => new FileInfo(
            Utils.Cached(ref _ManifestFilePath, () =>
            {
                var fileName = EntryAssembly.Location;
                var fileDir = Path.GetDirectoryName(fileName)!;
                var fileBase = Path.GetFileNameWithoutExtension(fileName);
                return Path.Combine(fileDir, fileBase + ".manifest");
            }));

        private static Assembly? _EntryAssembly;
        public static Assembly EntryAssembly
        {
            get => Utils.Cached(ref _EntryAssembly, () => Assembly.GetEntryAssembly())!;
            // Utils.Cached stores into the same field the getter reads, so once anything has read
            // EntryAssembly a set throws; a custom entry assembly has to be set before the first
            // read.
            set
            {
                OperationError.ThrowIf(
                    _EntryAssembly != null,
                    "53D4A78B7FB4", $"EntryAssembly: already assigned");
                _EntryAssembly = value;
            }
        }

        // ----------

        public static IReadOnlyList<AppUnit> Units => _Units.Cached(
            () => Manifest.Dependencies.Select(a => new AppUnit(a)).ToArray());

        // ---------- Actions

        public static void Start() => Handler.Start();

        public static Task Stop() => Handler.Stop();

        /// <summary>
        /// Two separate loops so every unit is catalogued before any unit's Init code runs. Units
        /// holds one unit per manifest dependency, in manifest order, built once.
        /// </summary>
        public static void InitializeUnits()
        {
            foreach (var unit in Units) // Fill meta-info caches
                Handler.InitializeUnit(unit, stage: 1);

            foreach (var unit in Units) // Call unit.[Init]
                Handler.InitializeUnit(unit, stage: 2);
        }

        public static void StartUnits()
        {
            foreach (var unit in Units) // Call unit.[Start]
                Handler.StartUnit(unit);
        }

        // ----------

        public static string Id => HostConfig.Get().Id;

        // ---

        private static Cache<string> _PrivateDirectory = new();
        /// <summary>
        /// Uses the configured directory or falls back to &lt;temp&gt;/Ragtime/&lt;host Id&gt;; the
        /// directory is created if missing and the path cached.
        /// </summary>
        public static string PrivateDirectory =>
            _PrivateDirectory.Cached(() =>
            {
                var dir = Application.Config.Get().Directory;
                if (string.IsNullOrEmpty(dir))
                    dir = Path.Combine(Path.GetTempPath(), "Ragtime", Id);

                Directory.CreateDirectory(dir);
                return dir;
            });

        /// <summary>
        /// Each call makes a fresh uniquely named folder under &lt;temp&gt;/Ragtime; nothing here
        /// deletes it.
        /// </summary>
        public static string CreateTempDirectory()
        {
            var dir = Path.Combine(
                Path.GetTempPath(), "Ragtime", Guid.NewGuid().ToString());
            Directory.CreateDirectory(dir);
            return dir;
        }

        // ---

        private static Cache<LiteDatabase> _Database = new();
        public static LiteDatabase Database => _Database.Cached(() =>
        {
            // The database sits beside the entry assembly, e.g. /app/Host.dll gives /app/Host.db,
            // and must exist.
            var srcFile = Path.ChangeExtension(EntryAssembly.Location, ".db");
            OperationError.ThrowIfNot(
                System.IO.File.Exists(srcFile),
                "95926DAFDBD1", $"File not found: {srcFile}");

            try
            {
                // Opening and closing a write stream probes whether the file is writable where it
                // lies; if that or opening the database throws, the catch block works on a copy
                // instead.
                using (System.IO.File.OpenWrite(srcFile)) { }
                return new LiteDatabase(srcFile);
            }
            catch
            {
                var srcFileInfo = new FileInfo(srcFile);
                // Identifies the source file version by size and last write time, so a changed
                // file yields a different id and forces a fresh copy.
                var sourceFileId = new BinaryKeyBuilder()
                .Append(srcFileInfo.Length)
                .Append(srcFileInfo.LastWriteTimeUtc.Ticks)
                .Build(true, false)
                .MurmurString();

                var workFolder = new DirectoryInfo(
                    Path.Combine(PrivateDirectory, "Database"));
                workFolder.Create();

                var indexFile = new FileInfo(
                    Path.Combine(workFolder.FullName, "index"));

                // The index holds two lines, the source id and the copy's file name; the copy is
                // reused only when the id matches.
                if (indexFile.Exists)
                {
                    var lines = System.IO.File.ReadAllLines(indexFile.FullName);
                    if (lines.Length == 2)
                    {
                        var fileId = lines[0];
                        var dbFileName = lines[1];

                        if (fileId == sourceFileId)
                            return new LiteDatabase(
                                Path.Combine(workFolder.FullName, dbFileName));
                    }
                }

                // Stale or unreadable state is wiped so the folder holds only the new copy and its
                // index.
                Utils.DeleteDirectory(workFolder.FullName);

                var dbFile = $"{Guid.NewGuid()}.db";
                var dbFilePath = Path.Combine(workFolder.FullName, dbFile);
                System.IO.File.Copy(srcFileInfo.FullName, dbFilePath, overwrite: true);

                // Written only after the copy succeeds, so the index points at a complete file.
                System.IO.File.WriteAllLines(indexFile.FullName,
                    new[] { sourceFileId, dbFile });

                return new LiteDatabase(dbFilePath);
            }
        });

        // ---------- Instance Events

        public delegate void InstanceEvent(string instanceId);

        public static event InstanceEvent? OnInstanceStart;
        public static event InstanceEvent? OnInstanceStop;

        public static string? CurrentInstanceId => Context.Current?.AppInstanceId;

        /// <summary>
        /// The first call for an id, or the first after its entry expired, stores a cache entry and
        /// raises OnInstanceStart; later calls only read the entry. Null or empty ids are ignored.
        /// </summary>
        public static void Alive(string instanceId)
        {
            if (instanceId.IsNullOrEmpty())
                return;

            var aliveKey = GetAliveKey(instanceId);
            // A read through Get also counts as access, which renews the sliding expiration.
            var wasAlive = MemoryCache.Get(aliveKey) != null;
            if (wasAlive == false) // Instance STARTED
            {
                MemoryCache.Set(aliveKey, entry =>
                {
                    entry.Value = instanceId;
                    // With no read of the entry for two minutes it expires, and the eviction
                    // callback raises OnInstanceStop with the stored id; IsAlive reads renew the
                    // window too.
                    entry.SlidingExpiration = TimeSpan.FromMinutes(2);
                    entry.RegisterPostEvictionCallback((_, value, _, _) =>
                    {
                        // Instance EXPIRED
                        OnInstanceStop?.Invoke((string)value);
                    });
                });

                // Invoke original ALIVE event
                OnInstanceStart?.Invoke(instanceId);
            }
        }

        /// <summary>
        /// Null ids are never alive; otherwise an id is alive while its heartbeat entry is cached.
        /// </summary>
        public static bool IsAlive(string? instanceId)
        {
            if (instanceId == null)
                return false;

            return MemoryCache.Get(GetAliveKey(instanceId)) != null;
        }

        /// <summary>
        /// E.g. id "a1" gives the key "Ragtime.Application/Alive/a1".
        /// </summary>
        private static string GetAliveKey(string instanceId) =>
            "Ragtime.Application/Alive/" + instanceId;
    }
}
