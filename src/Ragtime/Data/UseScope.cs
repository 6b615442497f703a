/*
 * Disposable scopes that hand out a database and track state tied to it. UseScope instances form a
 * chain through Next. A scope reuses the next scope's Database when it names the same database and
 * a new one was not requested; otherwise it creates its own. Flag checks and temp-table name
 * lookups fall back along the chain. Dispose drops the scope's temp tables, closes the database
 * only when it is not shared with Next, and then runs the afterDispose callback.
 */
namespace Ragtime.Data {

using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using LinqToDB;
using LinqToDB.DataProvider;
using LinqToDB.Linq;
using Ragtime.Metadata;


/// <summary>
/// Commit and Dispose just run the actions supplied by the creator, which decides what they do.
/// </summary>
public class TransactionScope : IDisposable
  {

    public IsolationLevel IsoLevel { get; private set; }

    private Action _Commit, _Dispose;

    
    internal TransactionScope(Action commit, Action dispose, IsolationLevel isoLevel)
    {
      IsoLevel = isoLevel;
      _Commit = commit;
      _Dispose = dispose;
    }
    

    public void Commit()
      => _Commit();

    
    public void Dispose()
      => _Dispose();

  }

    
public class UseScope : IDisposable
  {

    internal UseScope Next { get; private set; }

    internal UseScope(string dbName, bool newDb, DbFlags flags, UseScope next, Action afterDispose)
    {
      // A null name falls back to "Main". The Database-based constructor below leaves DbName null
      // and uses the given database as is.
      DbName = dbName ?? "Main";
      Next = next;
      _NewDb = newDb;
      _Flags = flags;
      _AfterDispose = afterDispose;
    }


    internal UseScope(Database db, UseScope next, Action afterDispose)
    {
      _Database = db;
      Next = next;
      _AfterDispose = afterDispose;
    }


    public string DbName { get; private set; }


    public TransactionScope EnterTransaction(IsolationLevel isolationLevel = IsolationLevel.Unspecified)
    {
      return Database.EnterTransaction(isolationLevel);
    }


    /// <summary>
    /// The previous timeout is pushed so that RestoreTimeout can return to it, which means Set and
    /// Restore calls pair up last-in, first-out.
    /// </summary>
    public void SetTimeout(TimeSpan value)
    {
      var db = Database;
      if (_Timeouts == null)
        _Timeouts = new Stack<int>();

      _Timeouts.Push(db.CommandTimeout);

      // The value is truncated to whole seconds: 90.7 seconds becomes 90, and anything under a
      // second becomes 0.
      var val = (int)value.TotalSeconds;

      // The setter applies it to the current command too, so a command that already exists picks
      // up the new value.
      db.CommandTimeout = val;
    }


    public void RestoreTimeout()
    {
      // With nothing pushed, this does nothing, so an unmatched restore leaves the timeout as it
      // is.
      if (_Timeouts?.Count > 0)
      {
        var val = _Timeouts.Pop();
        var db = Database;
        db.CommandTimeout = val;
      }
    }

    
    /// <summary>
    /// The returned object restores the previous timeout when disposed, which suits a using block.
    /// </summary>
    public IDisposable Timeout(TimeSpan value)
    {
      SetTimeout(value);
      return new TimeoutScope(this);
    }
    
    
    public Database Database
    {
      get
      {
        // The database is resolved on first access and then kept until Close.
        if (_Database == null)
        {
          // Sharing needs all three conditions: no new database requested, a next scope exists,
          // and its name equals this one.
          if (_NewDb == false && Next != null && Utils.Eq(Next.DbName, DbName))
            _Database = Next.Database;
          else
            _Database = Database.Create(DbName);
        }

        return _Database;
      }
    }
    

    public ITable<T> CreateTempTable<T>(string tableName = null)
      where T : class
    {
      // The default name is "#", 32 hex digits from a fresh GUID, "_" and the type name, which
      // keeps repeated calls from colliding. A given name without a leading "#" gets one.
      if (tableName == null)
        tableName = "#" + NewPrefix + "_" + typeof(T).Name;

      if (!tableName.StartsWith("#"))
        tableName = "#" + tableName;

      new DataDefinition(Database.Provider).CreateTable(typeof(T), tableName);
      var table = Ragtime.Data.Database.GetTable<T>().TableName(tableName);
      // Registering the table is what lets Close drop it and lets CreateTempIndex find its name.
      RegisterTempTable(tableName, table);
      return table;
    }


    public void RegisterTempTable<T>(string tableName, ITable<T> value)
    {
      if (_TempTables == null)
        _TempTables = new Dictionary<object, string>();

      // The entry is keyed by the table object itself, so registering the same object again
      // overwrites its name.
      _TempTables[value] = tableName;
    }


    public void CreateTempIndex<T>(ITable<T> tempTable, params string[] fieldNames)
    {
      string tableDbName = null;
      if (_TempTables != null)
        tableDbName = _TempTables.TryGetValue(tempTable);

      // Unlike GetTempTableName, this looks only at this scope's own tables, not further along the
      // chain.
      OperationError.ThrowIf(tableDbName == null, "59789C9C3DC4",
        () => "Временная таблица неизвестна: " + tableDbName);
        
      new DataDefinition(Database.Provider).CreateIndex(typeof(T), tableDbName, fieldNames, false);
    }
    
    
    public string GetTempTableName<T>(ITable<T> tempTable)
    {
      string tableDbName = null;
      if (_TempTables != null)
        tableDbName = _TempTables.TryGetValue(tempTable);

      // The search moves outward along the chain and returns null when no scope registered the
      // table.
      if (tableDbName == null && Next != null)
        tableDbName = Next.GetTempTableName<T>(tempTable);

      return tableDbName;
    }


    public void DropTempTable(object tempTable)
    {
      string tableDbName = null;
      if (_TempTables != null)
        tableDbName = _TempTables.TryGetValue(tempTable);

      // A table unknown here is passed on to Next to drop.
      if (tableDbName == null && Next != null)
        Next.DropTempTable(tempTable);

      if (tableDbName != null)
      {
        // Any exception from the drop is ignored, and the entry is removed anyway.
        try
        {
          new DataDefinition(Database.Provider).RemoveTable(tableDbName);
        }
        catch
        {
        }
        _TempTables.Remove(tempTable);
      }
    }


    /// <summary>
    /// Each read produces a new GUID string with dashes removed.
    /// </summary>
    private string NewPrefix => Guid.NewGuid().ToString().Replace("-", "");


    public bool HasFlag(DbFlags value)
    {
      // True when this scope or any scope further along the chain carries the flag.
      if (_Flags.HasFlag(value))
        return true;
      else if (Next != null)
        return Next.HasFlag(value);
      else
        return false;
    }


    public DbFlags Flags
    {
      get
      {
        // Flags combines this scope's flags with those of every scope down the chain.
        var all = _Flags;
        if (Next != null)
          all |= Next.Flags;

        return all;
      }
    }


    public void Dispose()
    {
      // Close runs before the callback, so temp tables are dropped and the database released by
      // the time afterDispose runs.
      Close();
      _AfterDispose?.Invoke();
    }


    private void Close()
    {
      if (_TempTables != null)
      {
        // The keys are copied to an array first because DropTempTable removes entries from the
        // dictionary during the loop.
        foreach (var t in _TempTables.Keys.ToArray())
          DropTempTable(t);
      }

      if (_Database == null)
        return;
      else if (Next != null && ReferenceEquals(Next._Database, _Database))
        _Database = null;
      else
      {
        _Database.Close();
        _Database = null;
      }
    }


    private Database _Database;
    private bool _NewDb;
    private Action _AfterDispose;
    private Stack<int> _Timeouts;
    private Dictionary<object, string> _TempTables;
    private DbFlags _Flags;
  }


/// <summary>
/// Returned by UseScope.Timeout; disposing it undoes one SetTimeout.
/// </summary>
internal class TimeoutScope : IDisposable
  {
    private UseScope _UseScope;

    public TimeoutScope(UseScope useScope)
    {
      _UseScope = useScope;
    }

    public void Dispose()
    {
      _UseScope.RestoreTimeout();
    }
  }
}
