/*
 * Defines the database-neutral contract the data layer works through: naming and quoting, schema
 * queries, DDL, full-text search, column type mapping and bulk merge, each implemented by a
 * subclass per database. Every instance wraps the DataConnection given at construction and runs
 * its SQL there. Create chooses the subclass from the start of a provider name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using LinqToDB.Data;

namespace Ragtime.Data {
  public abstract class Provider {
    /// <summary>
    /// Set once in the constructor; subclasses run their statements on it.
    /// </summary>
    public readonly DataConnection Connection;

    public abstract string Name { get; }
    public abstract ProviderType Type { get; }
    public abstract bool SupportsMars { get; }
    public abstract bool SupportsIsolationLevelChange { get; }

    public abstract string Ident(string value);
    public abstract string Param(string value);
    public abstract string Bool(bool value);
    public abstract string ScriptCreateTable(string tableDbName, IEnumerable<IColumnDeclaration> columns);
    public abstract bool PrimaryKeyExists(string tableDbName);
    public abstract string ScriptCreatePrimaryKey(string tableDbName, IEnumerable<string> fieldDbNames);
    public abstract void AlterPrimaryKey(string tableDbName, IEnumerable<IColumnDeclaration> tableColumns, IEnumerable<string> keyFieldDbNames, Action createTable, bool hasIdentityColumns);
    public abstract void AlterField(string tableDbName, IColumnDeclaration column);
    public abstract void RemoveField(string tableDbName, string fieldDbName);
    public abstract void RenameField(string tableDbName, string oldFieldDbName, string fieldDbName);
    public abstract bool TableExists(string tableDbName);
    public abstract string[] GetTableNames();
    public abstract string[] GetTableColumnNames(string tableDbName);
    public abstract bool ViewExists(string viewDbName);
    public abstract bool FieldExists(string tableDbName, string fieldDbName);

    public abstract bool IndexExists(string tableDbName, string indexName);
    public abstract string[] GetIndexColumnNames(string tableDbName, string indexName);
    public abstract void CreateFulltextIndex(string tableDbName, string columnDbName, string keyIndexName);
    public abstract void DropFulltextIndex(string tableDbName);
    public abstract bool FulltextIndexExists(string tableDbName);
    public abstract IQueryable<T> ApplyFullTextQuery<T>(IQueryable<T> source, string lookupText);

    public abstract ColumnType GetColumnType(IColumnDeclaration column);
    public abstract int Merge<T>(IEnumerable<T> data, int batchSize = 0) where T : class;


    protected Provider(DataConnection connection) {
      Connection = connection;
    }

    /// <summary>
    /// Picks the implementation by name prefix, so a name beginning with "PostgreSQL" gives
    /// PostgreSqlProvider; a name matching neither prefix throws OperationError.
    /// </summary>
    public static Provider Create(string name, DataConnection dataConnection) {
      if(name.startswith("SqlServer")) return new SqlServerProvider(dataConnection);
      if(name.startswith("PostgreSQL")) return new PostgreSqlProvider(dataConnection);
      throw new OperationError("641E0A4977A9", "Unknown provider name: " + name);
    }
  }


  /// <summary>
  /// Result of GetColumnType: Type holds the SQL type text, ImplicitDefault a default literal for
  /// that type, and FormatLiteral rewrites literal text for it, as with boolean values.
  /// </summary>
  public class ColumnType {
    public string Type;
    public string ImplicitDefault;
    public Func<string, string> FormatLiteral;
  }
}
