/*
 * Gives each async call flow a stack of database scopes held in an AsyncLocal and exposes static
 * shortcuts that act on the innermost scope's connection. Use, UseCurrent, TryStartNewStack and
 * UseMarsClone push a UseScope, and each scope's dispose callback moves the current value back
 * toward an older scope. Instances track nested transaction scopes on a stack so that only the
 * outermost commit or rollback reaches the server, and actions can be postponed until that commit.
 * When database profiling is on, connections are wrapped for MiniProfiler and LinqToDB trace
 * events become profiler timings. A runtime initializer ties scope opening and closing to each
 * service call and request.
 */
using LinqToDB;
using LinqToDB.Data;
using LinqToDB.DataProvider;
using LinqToDB.DataProvider.SqlServer;
using LinqToDB.Expressions;
using LinqToDB.Mapping;
using Newtonsoft.Json;
using Ragtime.Data;
using Ragtime.DataService;
using Ragtime.Jobs;
using StackExchange.Profiling;
using StackExchange.Profiling.Data;
using StackExchange.Redis;
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Linq.Expressions;
using System.Threading;

namespace Ragtime.Data
{
    /// <summary>
    /// A LinqToDB connection that also carries a Provider, a transaction-scope stack and a queue of
    /// actions to run after commit.
    /// </summary>
    public class Database : DataConnection
    {
        /// <summary>
        /// Name of the job whose running state, checked through Manager.IsRunning, puts the
        /// database into service mode; DbInServiceMode reuses it as its ErrorId.
        /// </summary>
        public const string SERVICE_MODE = "Ragtime.Data.DbService";
        public const string DEFAULT_NAME = "Main";

        /// <summary>
        /// Built from the provider name in every constructor and bound to this connection; it
        /// supplies Merge, MARS support and whether isolation-level changes may be sent.
        /// </summary>
        public readonly Provider Provider;

        private const System.Data.IsolationLevel DEFAULT_ISOLATION_LEVEL = System.Data.IsolationLevel.ReadCommitted;

        /// <summary>
        /// Checks for settings without throwing; a null name means DEFAULT_NAME.
        /// </summary>
        public static bool Configured(string dbName = null)
        {
            return GetDbSettings(dbName ?? DEFAULT_NAME, false) != null;
        }

        /// <summary>
        /// Settings are looked up with throwing on, so an unknown name fails here. With profiling,
        /// Trace builds the connection; otherwise the provider name and connection string go
        /// straight to DataConnection.
        /// </summary>
        public static Database Create(string dbName)
        {
            var settings = GetDbSettings(dbName);
            if (Ragtime.Debug.Config.Get().Profiling.DatabaseEnabled)
                return Trace.CreateDatabase(settings);
            else
                return new Database(settings.ProviderName, settings.ConnectionString);
        }

        //returns current database or throws an exception.
        public static Database Current => CurrentScope.Database;

        /// <summary>
        /// Throws OperationError when no scope is active in the current async flow; Current and
        /// every static shortcut below go through here.
        /// </summary>
        public static UseScope CurrentScope
        {
            get
            {
                var value = _UseScope.Value;
                OperationError.ThrowIf(value == null, "D9A8E8F0A3D6", "No UseScope");
                return value;
            }
        }

        /// <summary>
        /// Checks for an active scope without throwing.
        /// </summary>
        public static bool Used => _UseScope.Value != null;

        /// <summary>
        /// Pushes a new scope onto the current flow. newDb or newStack asks the scope for a fresh
        /// database, and newStack also cuts the link to the previous scope.
        /// </summary>
        public static UseScope Use(string dbName = null, bool newDb = false, bool newStack = false, DbFlags flags = DbFlags.Default)
		{
			// With newStack there is no previous scope, so the chain started here does not lead
			// back to the scopes already open.
			var oldScope = newStack ? null : _UseScope.Value;
            // The dispose callback makes the scope after the current one current again; it reads
            // the AsyncLocal when it runs, not the scope captured here.
            var scope = new UseScope(dbName, newDb || newStack, flags, oldScope, () => _UseScope.Value = _UseScope.Value?.Next);
            // Only scopes flagged ServiceMode may open while the service-mode job is running; any
            // other request throws DbInServiceMode before the scope becomes current.
            if (!scope.HasFlag(DbFlags.ServiceMode))
            {
                if (InServiceMode)
                    throw new DbInServiceMode();
            }
            _UseScope.Value = scope;
            return scope;
        }

        /// <summary>
        /// True while the SERVICE_MODE job runs; request handlers report it to clients as
        /// dbUnderMaintenance.
        /// </summary>
        public static bool InServiceMode => Manager.IsRunning(SERVICE_MODE);
        public static UseScope UseCurrent() => Use(CurrentScope.DbName);

        /// <summary>
        /// Returns null when no scope is active. Otherwise it starts a fresh stack on the same
        /// database name, asks for a new database, and adds the given flags (or Default) to the
        /// current ones.
        /// </summary>
        public static UseScope TryStartNewStack(DbFlags? flags = default)
        {
            var value = _UseScope.Value;
            if (value == null)
                return null;
            // Disposing this scope sets the current scope to null rather than going back to the
            // one it replaced.
            var scope = new UseScope(value.DbName, true, value.Flags | (flags ?? DbFlags.Default), null, () => _UseScope.Value = null);
            _UseScope.Value = scope;
            return scope;
        }

        /// <summary>
        /// Gives a second Database on the connection already open so another command can run
        /// alongside, which needs MARS on that provider.
        /// </summary>
        public static UseScope UseMarsClone()
        {
            // With no scope, or with a provider lacking MARS, falls back to a new scope with a new
            // database under the default name.
            if (!Used || !Current.Provider.SupportsMars)
                return Use(null, true);
            // The clone shares the open transaction when there is one, so its commands run inside
            // it; otherwise it shares the bare connection.
            var dataConnection = Current.Transaction != null ? new Database(Current.DataProvider, Current.Transaction) : new Database(Current.DataProvider, Current.Connection);
            var scope = new UseScope(dataConnection, _UseScope.Value, () => _UseScope.Value = _UseScope.Value?.Next);
            _UseScope.Value = scope;
            return scope;
        }

        /// <summary>
        /// Disposes scopes from the innermost outward until none is current; it relies on each
        /// Dispose changing the current value, as the callbacks above do.
        /// </summary>
        public static void CloseUseScopes()
        {
            while (true)
            {
                var item = _UseScope.Value;
                if (item == null)
                    return;
                item.Dispose();
            }
        }

        public static void SetTimeout(TimeSpan value) => CurrentScope.SetTimeout(value);
        public static void RestoreTimeout() => CurrentScope.RestoreTimeout();
        public static IDisposable Timeout(TimeSpan value) => CurrentScope.Timeout(value);

        public static ITable<T> GetTable<T>() where T : class => Current.GetTable<T>();
        public static void Execute(string sql) => Current.Execute(sql);
        public static T Execute<T>(string sql) => Current.Execute<T>(sql);
        public static void Execute(string sql, object parameters) => Current.Execute(sql, parameters);
        public static T Execute<T>(string sql, object parameters) => Current.Execute<T>(sql, parameters);
        public static void Execute(string sql, params DataParameter[] parameters) => Current.Execute(sql, parameters);
        public static T Execute<T>(string sql, params DataParameter[] parameters) => Current.Execute<T>(sql, parameters);
        

        public void DoWhenTransactionCommited(Action<Database> action)
        {
            if (!_InTransaction)
                action(this);
            else
            {
                if (_PostponedActions == null)
                    _PostponedActions = new List<Action<Database>>();
                _PostponedActions.Add(action);
            }
        }

        public static IEnumerable<T> Query<T>(string sql, object parameters) => Current.Query<T>(sql, parameters);

        public static int Insert<T>(T value) where T : class => Current.Insert<T>(value);
        public static object InsertWithIdentity<T>(T value) where T : class => Current.InsertWithIdentity<T>(value);
        public static int InsertOrReplace<T>(T value) where T : class => Current.InsertOrReplace<T>(value);

        public static int Merge<T>(IEnumerable<T> data, int batchSize = 0) where T : class
        {
            return Current.Provider.Merge<T>(data, batchSize);
        }

        public static int Update<T>(T value) where T : class => Current.Update<T>(value);
        /// <summary>
        /// A batch size of 0 leaves MaxBatchSize at 0, as in the default options.
        /// </summary>
        public static BulkCopyRowsCopied BulkCopy<T>(IEnumerable<T> data, int batchSize) where T : class => BulkCopy<T>(data, new BulkCopyOptions { MaxBatchSize = batchSize });

        /// <summary>
        /// The table must be known to the current scope; a name that cannot be resolved throws
        /// before any rows are sent.
        /// </summary>
        public static BulkCopyRowsCopied BulkCopy<T>(IEnumerable<T> data, ITable<T> tempTable) where T : class
        {
            var tableName = CurrentScope.GetTempTableName(tempTable);
            OperationError.ThrowIf(tableName == null, "4F648B65565C", "Bad temp table");
            return BulkCopy<T>(data, new BulkCopyOptions { TableName = tableName });
        }

        /// <summary>
        /// Every overload ends here, and the copy type is always forced to MultipleRows whatever
        /// the caller set. `with` makes a copy, so the caller's options object is not changed.
        /// </summary>
        public static BulkCopyRowsCopied BulkCopy<T>(IEnumerable<T> data, BulkCopyOptions options = null) where T : class
        {
            if (options == null)
                options = new BulkCopyOptions();
            options = options with { BulkCopyType = BulkCopyType.MultipleRows };
            // The profiler step is added only when bulk-copy profiling is on; otherwise the using
            // statement gets null and nothing is timed.
            var profiler = Ragtime.Debug.Config.Get().Profiling.BulkCopyEnabled ? MiniProfiler.Current : null;
            using (profiler?.StepIf("BulkCopy", 1, true))
                return Current.BulkCopy<T>(options, data);
        }

        public static ITable<T> CreateTempTable<T>(string tableName = null) where T : class => CurrentScope.CreateTempTable<T>(tableName);

        /// <summary>
        /// Creates the table through the current scope, then fills it by the temp-table overload,
        /// so the table is registered before rows are copied.
        /// </summary>
        public static ITable<T> CreateTempTable<T>(IEnumerable<T> data, string tableName = null) where T : class
        {
            var value = CreateTempTable<T>(tableName);
            BulkCopy(data, value);
            return value;
        }

        public static void RegisterTempTable<T>(string name, ITable<T> value) => CurrentScope.RegisterTempTable(name, value);

        public static string GetTempTableName<T>(ITable<T> tempTable) => CurrentScope.GetTempTableName(tempTable);
        public static void CreateTempIndex<T>(ITable<T> tempTable, params string[] columnNames) => CurrentScope.CreateTempIndex(tempTable, columnNames);

        public static void DropTempTable<T>(ITable<T> value) => CurrentScope.DropTempTable(value);

        /// <summary>
        /// One entry per EnterTransaction still open; a committed scope leaves null in its place
        /// until it is disposed.
        /// </summary>
        private Stack<TransactionScope> _TranScopes = new Stack<TransactionScope>();
        /// <summary>
        /// True from the outermost BeginTransaction until the commit or rollback that ends it.
        /// </summary>
        private bool _InTransaction = false;
        /// <summary>
        /// Created on first use; cleared after the outermost commit runs the actions or after a
        /// rollback drops them.
        /// </summary>
        private List<Action<Database>> _PostponedActions = null;

        private Database(string providerName, string connectionString)
            : base(providerName, connectionString)
        {
            Provider = Provider.Create(providerName, this);
        }

        private Database(IDataProvider provider, System.Data.Common.DbTransaction transaction)
            : base(provider, transaction)
        {
            Provider = Provider.Create(provider.Name, this);
        }

        private Database(IDataProvider provider, System.Data.Common.DbConnection connection)
            : base(provider, connection)
        {
            Provider = Provider.Create(provider.Name, this);
        }

        /// <summary>
        /// Rolls back an open transaction before closing and forgets all scopes, so queued
        /// post-commit actions are not run.
        /// </summary>
        public override void Close()
        {
            if (_InTransaction)
            {
                RollbackTransaction();
                _InTransaction = false;
            }
            _TranScopes.Clear();
            base.Close();
        }

        #region Transaction

        /// <summary>
        /// Nested calls share one server transaction. Only the first (empty stack) begins it, and
        /// later ones at most switch the isolation level.
        /// </summary>
        public TransactionScope EnterTransaction(IsolationLevel isolationLevel = IsolationLevel.Unspecified)
        {
            if (isolationLevel == IsolationLevel.Unspecified)
                isolationLevel = DEFAULT_ISOLATION_LEVEL;
            TransactionScope result;
            // Example: outer Enter gives [A] and begins; inner Enter gives [A,B]; inner commit
            // leaves [A,null]; inner dispose leaves [A]; outer commit pops A, commits, and leaves
            // [null]; outer dispose leaves [].
            if (_TranScopes.Count == 0)
            {
                BeginTransaction(isolationLevel);
                _InTransaction = true;
            }
            else
            {
                var prev = _TranScopes.Peek();
                // A nested scope asking for another level switches the session when the provider
                // allows it; commit of that scope switches back to the enclosing level.
                if (prev != null && isolationLevel != prev.IsoLevel && Provider.SupportsIsolationLevelChange)
                    Current.Execute("SET TRANSACTION ISOLATION LEVEL " + IsoLevelToSQL(isolationLevel));
            }
            result = new TransactionScope(CommitTransactionScope, DisposeTransactionScope, isolationLevel);
            _TranScopes.Push(result);
            return result;
        }

        /// <summary>
        /// Pops the scope and pushes null, so the Dispose that follows pops a placeholder and does
        /// no rollback.
        /// </summary>
        private void CommitTransactionScope()
        {
            if (_TranScopes.Count == 0)
                throw new OperationError("E4EEBF1EFDE8", "Bad CommitScope()");
            if (!_InTransaction)
                throw new OperationError("1429406EB9EE", "No transaction");
            // When an inner scope was disposed without commit, the transaction has already been
            // rolled back, so committing the enclosing scope throws "No transaction" above.
            var tranScope = _TranScopes.Pop();
            if (tranScope != null)
            {
                // Only the outermost scope commits; postponed actions run after the commit and
                // after the level is reset to ReadCommitted, with _InTransaction already false, so
                // actions that call DoWhenTransactionCommited run at once.
                if (_TranScopes.Count == 0)
                {
                    CommitTransaction();
                    if (tranScope.IsoLevel != IsolationLevel.ReadCommitted && Provider.SupportsIsolationLevelChange)
                        Current.Execute("SET TRANSACTION ISOLATION LEVEL " + IsoLevelToSQL(IsolationLevel.ReadCommitted));
                    _InTransaction = false;
                    if (_PostponedActions != null)
                    {
                        foreach (var action in _PostponedActions)
                            action(this);
                        _PostponedActions = null;
                    }
                }
                else
                {
                    // Inner commit: the server transaction stays open, and only the enclosing
                    // scope's isolation level is restored.
                    var prev = _TranScopes.Peek();
                    if (prev != null && tranScope.IsoLevel != prev.IsoLevel && Provider.SupportsIsolationLevelChange)
                        Current.Execute("SET TRANSACTION ISOLATION LEVEL " + IsoLevelToSQL(prev.IsoLevel));
                }
            }
            _TranScopes.Push(null);
        }

        /// <summary>
        /// Disposing a scope that was not committed, at any depth, rolls back the whole shared
        /// transaction.
        /// </summary>
        private void DisposeTransactionScope()
        {
            if (_TranScopes.Count == 0)
                throw new OperationError("ACB802740D54", "Bad DisposeScope()");
            var tranScope = _TranScopes.Pop();
            // A popped null is a scope already committed; a real scope after a rollback has
            // nothing left to undo.
            if (tranScope != null && _InTransaction)
            {
                RollbackTransaction();
                if (tranScope.IsoLevel != IsolationLevel.ReadCommitted && Provider.SupportsIsolationLevelChange)
                    Current.Execute("SET TRANSACTION ISOLATION LEVEL " + IsoLevelToSQL(IsolationLevel.ReadCommitted));
                _InTransaction = false;
                // The transaction ends by rollback, so its postponed actions never run; a nested
                // scope disposed after its commit leaves them for the outermost commit.
                _PostponedActions = null;
            }
        }

        /// <summary>
        /// Maps levels to SQL keywords; Unspecified, Chaos and any other value throw.
        /// </summary>
        private string IsoLevelToSQL(IsolationLevel value)
        {
            switch (value)
            {
                case IsolationLevel.ReadCommitted:
                    return "READ COMMITTED";
                case IsolationLevel.ReadUncommitted:
                    return "READ UNCOMMITTED";
                case IsolationLevel.RepeatableRead:
                    return "REPEATABLE READ";
                case IsolationLevel.Serializable:
                    return "SERIALIZABLE";
                case IsolationLevel.Snapshot:
                    return "SNAPSHOT";
                default:
                    throw new OperationError("9968A80463E7", "Unsupported isolation level: " + value.ToString());
            }
        }
        #endregion

        #region Settings

        /// <summary>
        /// Case-insensitive cache of settings read from Config; only names that were found are
        /// added.
        /// </summary>
        private static ConcurrentDictionary<string, Config.DbSettings> _DbSettings = new ConcurrentDictionary<string, Config.DbSettings>(StringComparer.InvariantCultureIgnoreCase);

        public static Config.DbSettings GetDbSettings(string dbName = "Main", bool throwException = true)
        {
            // A name missing from both the cache and Config is not cached, so each call looks it
            // up in Config again.
            if (!_DbSettings.TryGetValue(dbName, out var value))
            {
                if (Config.Get().Db.TryGetValue(dbName, out value))
                    _DbSettings.TryAdd(dbName, value);
            }
            // With throwException false, a missing name returns null; Configured relies on this.
            OperationError.ThrowIf(value == null && throwException, "E0BE638A25DD", () => "Настройка для базы данных " + dbName + " не найдена");
            return value;
        }
        #endregion

        #region MiniProfiler

        /// <summary>
        /// Turns LinqToDB connections and trace events into MiniProfiler timings.
        /// </summary>
        private class Trace
        {
            private const string LINQ_QUERY = "Linq.Query"; //Linq запросы
            private const string LINQ_MAPPER = "Linq.Mapper"; //Время формирования строк по запросу
            private const string LINQ_ERROR = "Linq.Error";

            /// <summary>
            /// Keyed by connection, so one query timing per connection can be open; a second
            /// BeforeExecute replaces the first timing, which is then never stopped.
            /// </summary>
            static ConcurrentDictionary<DataConnection, Timing> _Execute = new ConcurrentDictionary<DataConnection, Timing>();

            /// <summary>
            /// Runs at startup; with LINQ profiling off, no trace handler is installed and tracing
            /// stays as configured.
            /// </summary>
            [Ragtime.Runtime.Init]
            public static void Initialize()
            {
                if (!Debug.Config.Get().Profiling.LinqEnabled)
                    return;
                DataConnection.TraceSwitch.Level = System.Diagnostics.TraceLevel.Verbose;

                DataConnection.DefaultOnTraceConnection = Handler;
            }

            /// <summary>
            /// Utils.startswith on the provider name chooses between SQL Server 2012 with
            /// Microsoft.Data.SqlClient and PostgreSQL; MARS is enabled only on the SQL Server
            /// branch.
            /// </summary>
            public static Database CreateDatabase(Config.DbSettings settings)
            {
                var sqlServer = Utils.startswith(settings.ProviderName, "SqlServer");
                var provider = sqlServer
                    ? SqlServerTools.GetDataProvider(SqlServerVersion.v2012, LinqToDB.DataProvider.SqlServer.SqlServerProvider.MicrosoftDataSqlClient)
                    : LinqToDB.DataProvider.PostgreSQL.PostgreSQLTools.GetDataProvider(connectionString: settings.ConnectionString);
                var conn = provider.CreateConnection(settings.ConnectionString);
                var profiledConn = new ProfiledDbConnection(conn, MiniProfiler.Current);
                // The connection is wrapped by ProfiledDbConnection, so commands are timed by
                // MiniProfiler.
                var dataConnection = new Database(provider, profiledConn) { IsMarsEnabled = sqlServer };
                // These conversions let LinqToDB reach the provider's own connection, reader,
                // transaction and command inside the profiled wrappers.
                dataConnection.MappingSchema.SetConvertExpression<ProfiledDbConnection, System.Data.IDbConnection>(db => db.WrappedConnection);
                dataConnection.MappingSchema.SetConvertExpression<ProfiledDbDataReader, System.Data.IDataReader>(db => db.WrappedReader);
                dataConnection.MappingSchema.SetConvertExpression<ProfiledDbTransaction, System.Data.IDbTransaction>(db => db.WrappedTransaction);
                dataConnection.MappingSchema.SetConvertExpression<ProfiledDbCommand, System.Data.IDbCommand>(db => db.InternalCommand);
                return dataConnection;
            }

            /// <summary>
            /// Does nothing when no profiler runs on the current request.
            /// </summary>
            public static void Handler(TraceInfo info)
            {
                var profiler = MiniProfiler.Current;
                if (profiler == null)
                    return;
                switch (info.TraceInfoStep)
                {
                    case TraceInfoStep.BeforeExecute:
                        _Execute[info.DataConnection] = profiler.Step(LINQ_QUERY);
                        break;
                    case TraceInfoStep.AfterExecute:
                        // An AfterExecute without a matching start is ignored.
                        if (_Execute.TryRemove(info.DataConnection, out var t))
                            t.Stop();
                        break;
                    case TraceInfoStep.MapperCreated:
                        // Start is the trace start time in UTC minus the profiler start, and the
                        // duration comes from the trace; the mapper expression text names the
                        // timing.
                        var timing = new CustomTiming(profiler, info.MapperExpression.GetDebugView(), null, true) { StartMilliseconds = (decimal)(info.StartTime.Value.ToUniversalTime() - profiler.Started).TotalMilliseconds, DurationMilliseconds = (decimal)info.ExecutionTime.Value.TotalMilliseconds };
                        profiler.Head.AddCustomTiming(LINQ_MAPPER, timing);
                        timing.Stop();
                        break;
                    case TraceInfoStep.Error:
                        var error = new CustomTiming(profiler, info.Exception.Message, null, true) { StartMilliseconds = (decimal)(info.StartTime.Value.ToUniversalTime() - profiler.Started).TotalMilliseconds };
                        profiler.Head.AddCustomTiming(LINQ_ERROR, error);
                        error.Stop();
                        break;
                }
            }
        }
        #endregion

        /// <summary>
        /// Each async flow sees its own current scope; a value set inside an awaited child flow
        /// does not reach the caller.
        /// </summary>
        static AsyncLocal<UseScope> _UseScope = new AsyncLocal<UseScope>();


        /// <summary>
        /// Ties scopes to the service pipeline: a call marked UseDb gets a new-database scope that
        /// ends after the call, and any scope still open ends with the request.
        /// </summary>
        [Ragtime.Runtime.Init]
        private static void Initialize()
        {
            // Turns off LinqToDB's guard on GroupBy queries.
            LinqToDB.Common.Configuration.Linq.GuardGrouping = false;
            // Every response carries dbUnderMaintenance, written before the calls.
            Service.BeforeCalls += context => 
            { 
                context.Response.WritePropertyName("dbUnderMaintenance");
                context.Response.WriteValue(InServiceMode);
            };
            // The scope is kept in the call's Tags under a fixed key so AfterCall can dispose that
            // same scope.
            Service.BeforeCall += call =>
            {
                if (call.UseDb)
                    call.Tags["Ragtime.DataBase.UseScope"] = Database.Use(call.DbName, true);
            };
            Service.AfterCall += call =>
            {
                if (call.UseDb)
                {
                    if (call.Tags.TryGetValue("Ragtime.DataBase.UseScope", out var scope))
                    {
                        (scope as IDisposable)?.Dispose();
                    }
                }
            };
            // Closes whatever the calls left open, including nested scopes they never disposed.
            Service.AfterRequest += context => Database.CloseUseScopes();
        }

    }



    /// <summary>
    /// Thrown by Use when the service-mode job runs and the scope lacks the ServiceMode flag.
    /// </summary>
    public class DbInServiceMode : ApplicationError
    {
        public DbInServiceMode()
            : base("База данных находится в режиме обслуживания")
        {
            ErrorId = "Ragtime.Data.DbService";
        }
    }
}
