using System;
using System.Collections.Generic;
using System.Linq;
using LinqToDB;
using LinqToDB.Data;

namespace Ragtime.Data {
  /// <summary>
  /// Schema and query operations for Microsoft SQL Server. Identifiers are quoted with brackets
  /// through Ident; names passed as values go as parameters.
  /// </summary>
  internal class SqlServerProvider: Provider {
    public SqlServerProvider(DataConnection connection)
        : base(connection) {
    }

    private const string LOOKUP_TEXT = nameof(Ragtime.RefObject.IHasFulltextLookup.LookupText);
    private const string FULLTEXT_CATALOG = "RagtimeFulltextCatalog";
    // Russian word breaking, as the PostgreSQL provider uses the Russian text search configuration.
    private const int FULLTEXT_LANGUAGE = 1049;

    public override string Name => "SqlServer";

    public override ProviderType Type => ProviderType.SqlServer;

    public override bool SupportsMars => true;

    public override bool SupportsIsolationLevelChange => true;

    /// <summary>
    /// Closing brackets are doubled. For example, a]b becomes [a]]b].
    /// </summary>
    public override string Ident(string name) {
      return "[" + name?.Replace("]", "]]") + "]";
    }

    /// <summary>
    /// Parameters use the at prefix. For example, Param("tableName") gives @tableName.
    /// </summary>
    public override string Param(string name) {
      return "@" + name;
    }

    public override string Bool(bool value) {
      return value ? "1" : "0";
    }

    /// <summary>
    /// The name as OBJECT_ID and COL_LENGTH take it: quoted, so dots and brackets in it stay part
    /// of the name. Temporary tables (#name) live in tempdb, so they are looked up there.
    /// </summary>
    private string ObjectName(string tableDbName) {
      return tableDbName.StartsWith("#") ? "tempdb.." + Ident(tableDbName) : Ident(tableDbName);
    }

    private bool ObjectExists(string objectDbName, string objectType) {
      return Connection.Execute<int>("SELECT CASE WHEN OBJECT_ID(" + Param("name") + ", " + Param("type") + ") IS NULL THEN 0 ELSE 1 END",
        new DataParameter("name", ObjectName(objectDbName), DataType.NVarChar),
        new DataParameter("type", objectType, DataType.VarChar)) != 0;
    }

    public override bool TableExists(string tableDbName) {
      return ObjectExists(tableDbName, "U");
    }

    public override string[] GetTableNames() {
      return Connection.Query<string>("SELECT TABLE_NAME FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_SCHEMA = SCHEMA_NAME() AND TABLE_TYPE = 'BASE TABLE'").ToArray();
    }

    public override bool ViewExists(string viewDbName) {
      return ObjectExists(viewDbName, "V");
    }

    public override string ScriptCreateTable(string tableDbName, IEnumerable<IColumnDeclaration> columns) {
      // SQL Server makes a table whose name starts with "#" temporary by itself.
      return new ScriptBuilder()
          .Add("CREATE TABLE " + Ident(tableDbName) + " (")
          .Items(columns, column => DataDefinition.GetColumnDeclarationSql(this, column, true))
          .AddList(", ")
          .Add(")")
          .Result;
    }

    public override string[] GetTableColumnNames(string tableDbName) {
      return Connection.Query<string>("SELECT name FROM sys.columns WHERE object_id = OBJECT_ID(" + Param("tableName") + ") ORDER BY column_id",
        new DataParameter("tableName", ObjectName(tableDbName), DataType.NVarChar)).ToArray();
    }

    public override bool PrimaryKeyExists(string tableDbName) {
      return Connection.Execute<int>("SELECT Count(*) FROM sys.key_constraints WHERE type = 'PK' AND parent_object_id = OBJECT_ID(" + Param("tableName") + ")",
        new DataParameter("tableName", ObjectName(tableDbName), DataType.NVarChar)) != 0;
    }

    public override string ScriptCreatePrimaryKey(string tableDbName, IEnumerable<string> fieldDbNames) {
      return new ScriptBuilder()
         .Add("ALTER TABLE " + Ident(tableDbName) + " ADD CONSTRAINT " + Ident(DataDefinition.PrimaryKeyDbName(tableDbName)) + " PRIMARY KEY CLUSTERED (")
         .Items(fieldDbNames, field => Ident(field))
         .AddList(", ")
         .Add(")")
         .Result;
    }

    /// <summary>
    /// The existing key constraint, whatever its name, is dropped and the new one created; a
    /// full-text index keyed on the old constraint goes first and is rebuilt on the new one. The
    /// columns, the createTable callback and hasIdentityColumns are not needed: SQL Server changes
    /// a primary key in place.
    /// </summary>
    public override void AlterPrimaryKey(string tableDbName, IEnumerable<IColumnDeclaration> tableColumns, IEnumerable<string> keyFieldDbNames, Action createTable, bool hasIdentityColumns) {
      var fulltextKey = Connection.Query<string>(
          "SELECT i.name FROM sys.fulltext_indexes f JOIN sys.indexes i ON i.object_id = f.object_id AND i.index_id = f.unique_index_id " +
          "WHERE f.object_id = OBJECT_ID(" + Param("tableName") + ")",
          new DataParameter("tableName", ObjectName(tableDbName), DataType.NVarChar)).FirstOrDefault();
      var rebuildFulltext = fulltextKey == DataDefinition.PrimaryKeyDbName(tableDbName);
      if(rebuildFulltext)
        DropFulltextIndex(tableDbName);

      foreach(var name in GetPrimaryKeyNames(tableDbName))
        Connection.Execute($"ALTER TABLE {Ident(tableDbName)} DROP CONSTRAINT {Ident(name)}");
      Connection.Execute(ScriptCreatePrimaryKey(tableDbName, keyFieldDbNames));

      if(rebuildFulltext)
        CreateFulltextIndex(tableDbName, LOOKUP_TEXT, fulltextKey);
    }

    private string[] GetPrimaryKeyNames(string tableDbName) {
      return Connection.Query<string>("SELECT name FROM sys.key_constraints WHERE type = 'PK' AND parent_object_id = OBJECT_ID(" + Param("tableName") + ")",
        new DataParameter("tableName", ObjectName(tableDbName), DataType.NVarChar)).ToArray();
    }

    private string[] GetPrimaryKeyColumnNames(string tableDbName) {
      return Connection.Query<string>(@"
                SELECT c.name
                FROM sys.indexes i
                JOIN sys.index_columns ic ON ic.object_id = i.object_id AND ic.index_id = i.index_id
                JOIN sys.columns c ON c.object_id = ic.object_id AND c.column_id = ic.column_id
                WHERE i.is_primary_key = 1 AND i.object_id = OBJECT_ID(" + Param("tableName") + @")
                ORDER BY ic.key_ordinal",
        new DataParameter("tableName", ObjectName(tableDbName), DataType.NVarChar)).ToArray();
    }

    public override bool IndexExists(string tableDbName, string indexName) {
      string indexDbName = DataDefinition.IndexDbName(tableDbName, indexName);
      return Connection.Execute<int>("SELECT Count(*) FROM sys.indexes WHERE object_id = OBJECT_ID(" + Param("tableName") + ") AND name = " + Param("indexName"),
        new DataParameter("tableName", ObjectName(tableDbName), DataType.NVarChar),
        new DataParameter("indexName", indexDbName, DataType.NVarChar)) != 0;
    }

    public override string[] GetIndexColumnNames(string tableDbName, string indexName) {
      string indexDbName = DataDefinition.IndexDbName(tableDbName, indexName);
      return Connection.Query<string>(@"
                SELECT c.name
                FROM sys.indexes i
                JOIN sys.index_columns ic ON ic.object_id = i.object_id AND ic.index_id = i.index_id
                JOIN sys.columns c ON c.object_id = ic.object_id AND c.column_id = ic.column_id
                WHERE i.object_id = OBJECT_ID(" + Param("tableName") + @") AND i.name = " + Param("indexName") + @"
                ORDER BY ic.key_ordinal",
        new DataParameter("tableName", ObjectName(tableDbName), DataType.NVarChar),
        new DataParameter("indexName", indexDbName, DataType.NVarChar)).ToArray();
    }

    public override bool FieldExists(string tableDbName, string fieldDbName) {
      return Connection.Execute<int>("SELECT CASE WHEN COL_LENGTH(" + Param("tableName") + ", " + Param("columnName") + ") IS NULL THEN 0 ELSE 1 END",
        new DataParameter("tableName", ObjectName(tableDbName), DataType.NVarChar),
        new DataParameter("columnName", fieldDbName, DataType.NVarChar)) != 0;
    }

    /// <summary>
    /// SQL Server keeps a column default as a named constraint that blocks ALTER COLUMN, so it is
    /// dropped first; type and NULL/NOT NULL change in one statement, then the default from the
    /// declaration is added again.
    /// </summary>
    public override void AlterField(string tableDbName, IColumnDeclaration column) {
      DropDefaultConstraint(tableDbName, column.Name);

      var columnType = GetColumnType(column);
      // Existing NULLs would make NOT NULL fail: they get the default first.
      if(!column.Null) {
        string defaultSql = DataDefinition.GetDefaultValueSql(this, column, false);
        if(defaultSql != null)
          Connection.Execute($"UPDATE {Ident(tableDbName)} SET {Ident(column.Name)} = {defaultSql} WHERE {Ident(column.Name)} IS NULL");
      }
      Connection.Execute($"ALTER TABLE {Ident(tableDbName)} ALTER COLUMN {Ident(column.Name)} {columnType.Type} {(column.Null ? "NULL" : "NOT NULL")}");

      AddDefaultConstraint(tableDbName, column);
    }

    public override void RemoveField(string tableDbName, string fieldDbName) {
      DropDefaultConstraint(tableDbName, fieldDbName);
      Connection.Execute($"ALTER TABLE {Ident(tableDbName)} DROP COLUMN {Ident(fieldDbName)}");
    }

    public override void RenameField(string tableDbName, string oldFieldDbName, string fieldDbName) {
      Connection.Execute("EXEC sp_rename " + Param("objectName") + ", " + Param("newName") + ", 'COLUMN'",
        new DataParameter("objectName", Ident(tableDbName) + "." + Ident(oldFieldDbName), DataType.NVarChar),
        new DataParameter("newName", fieldDbName, DataType.NVarChar));
    }

    /// <summary>
    /// Makes the default full-text catalog when the database has none, then the full-text index
    /// on the column, keyed by the unique index keyIndexName (a database index name such as
    /// PK_table), with automatic change tracking.
    /// </summary>
    public override void CreateFulltextIndex(string tableDbName, string columnDbName, string keyIndexName) {
      if(Connection.Execute<int>("SELECT Count(*) FROM sys.fulltext_catalogs WHERE is_default = 1") == 0)
        Connection.Execute($"CREATE FULLTEXT CATALOG {Ident(FULLTEXT_CATALOG)} AS DEFAULT");

      Connection.Execute($"CREATE FULLTEXT INDEX ON {Ident(tableDbName)} ({Ident(columnDbName)} LANGUAGE {FULLTEXT_LANGUAGE}) " +
        $"KEY INDEX {Ident(keyIndexName)} WITH CHANGE_TRACKING AUTO");
    }

    public override void DropFulltextIndex(string tableDbName) {
      if(FulltextIndexExists(tableDbName))
        Connection.Execute($"DROP FULLTEXT INDEX ON {Ident(tableDbName)}");
    }

    public override bool FulltextIndexExists(string tableDbName) {
      return Connection.Execute<int>("SELECT Count(*) FROM sys.fulltext_indexes WHERE object_id = OBJECT_ID(" + Param("tableName") + ")",
        new DataParameter("tableName", ObjectName(tableDbName), DataType.NVarChar)) != 0;
    }

    /// <summary>
    /// Rows are filtered on the server only; the predicate cannot run in memory.
    /// </summary>
    public override IQueryable<T> ApplyFullTextQuery<T>(IQueryable<T> source, string lookupText) {
      return new FulltextLookup().Apply(source, lookupText);
    }

    private class FulltextLookup {
      /// <summary>
      /// A null or blank query returns the source unfiltered, so a blank search matches every row.
      /// </summary>
      public IQueryable<T> Apply<T>(IQueryable<T> source, string lookupText) {
        string query = GetQuery(lookupText);
        if(query == null)
          return source;

        var table = Ragtime.Metadata.Cataloque.GetTableLike(typeof(T), true);
        // The table must declare UseFulltextLookup, which means it carries the LookupText column
        // with a full-text index that the SQL predicate names literally.
        OperationError.ThrowIf(!table.UseFulltextLookup, "5D3C0A7B9E21", table.FullName + ": FulltextLookup не поддерживается");
        return source.Where((T _) => IsMatch(query));
      }

      /// <summary>
      /// The column name is written into the SQL text and must match LOOKUP_TEXT. The query is
      /// passed as a parameter.
      /// </summary>
      [LinqToDB.Sql.Extension("CONTAINS([LookupText], {query})", IsPredicate = true, ServerSideOnly = true)]
      private bool IsMatch([ExprParameter]string query) {
        throw new OperationError("8A41F2C6D05E", "Invalid call to server-side only method");
      }

      /// <summary>
      /// Each space-separated word becomes a quoted prefix term joined by AND. For example,
      /// "red  car" gives "\"red*\" AND \"car*\"". Quote characters are stripped from each word.
      /// </summary>
      private string GetQuery(string lookupText) {
        if(lookupText == null)
          return null;

        var words = lookupText.Split(' ', StringSplitOptions.RemoveEmptyEntries)
                              .Select(a => a.Replace("'", "").Replace("\"", ""))
                              .Where(a => a.Length > 0);
        string query = words.Select(a => "\"" + a + "*\"").Join(" AND ");
        return query.IsNotNullOrEmpty() ? query : null;
      }
    }

    /// <summary>
    /// Maps the logical type to a SQL Server type, a literal used as the implicit default, and a
    /// literal formatter. Types that take no size clear length, precision and scale.
    /// </summary>
    public override ColumnType GetColumnType(IColumnDeclaration column) {
      int? length = column.Length;
      int? precision = column.Precision;
      int? scale = column.Scale;
      string type = null;
      string defaultForType = null;
      Func<string, string> formatLiteral = a => a;
      switch(column.DataType) {
      case DataType.Undefined:
        throw new OperationError("2F8E61C04B7D", "Type not specified. Field: " + column.Name);

      case DataType.Binary:
        type = "binary";
        defaultForType = "0x";
        break;

      case DataType.VarBinary:
      case DataType.Blob:
        type = "varbinary";
        defaultForType = "0x";
        // Without a length, or with int.MaxValue, the column is varbinary(max).
        if(length == null || length == int.MaxValue) {
          type = "varbinary(max)";
          length = null;
        }
        precision = scale = null;
        break;

      case DataType.Image:
        type = "varbinary(max)";
        defaultForType = "0x";
        length = precision = scale = null;
        break;

      case DataType.Boolean:
        type = "bit";
        defaultForType = "0";
        formatLiteral = FormatBooleanLiteral;
        length = precision = scale = null;
        break;

      case DataType.Byte:
        type = "tinyint";
        defaultForType = "0";
        length = precision = scale = null;
        break;

      case DataType.SByte:
      case DataType.Int16:
        type = "smallint";
        defaultForType = "0";
        length = precision = scale = null;
        break;

      case DataType.Int32:
      // Unsigned types go one size up so their full range fits.
      case DataType.UInt16:
        type = "int";
        defaultForType = "0";
        length = precision = scale = null;
        break;

      case DataType.Int64:
      case DataType.UInt32:
        type = "bigint";
        defaultForType = "0";
        length = precision = scale = null;
        break;

      case DataType.UInt64:
        type = "decimal";
        defaultForType = "0";
        length = null;
        precision ??= 20;
        scale ??= 0;
        break;

      case DataType.Char:
        type = "char";
        defaultForType = "''";
        break;

      case DataType.NChar:
        type = "nchar";
        defaultForType = "''";
        break;

      case DataType.VarChar:
      case DataType.NVarChar:
        // int.MaxValue or no length gives the unbounded (max) type.
        type = column.DataType == DataType.VarChar ? "varchar" : "nvarchar";
        if(length == null || length == int.MaxValue) {
          type += "(max)";
          length = null;
        }
        precision = scale = null;
        defaultForType = "''";
        break;

      case DataType.NText:
        type = "nvarchar(max)";
        defaultForType = "''";
        length = precision = scale = null;
        break;

      case DataType.Text:
        type = "varchar(max)";
        defaultForType = "''";
        length = precision = scale = null;
        break;

      case DataType.Date:
        type = "date";
        defaultForType = "'00010101'";
        length = precision = scale = null;
        break;

      case DataType.DateTime:
      case DataType.DateTime2:
        // datetime2 takes the whole .NET DateTime range, from 0001-01-01.
        type = "datetime2";
        defaultForType = "'00010101'";
        length = precision = scale = null;
        break;

      case DataType.SmallDateTime:
        type = "smalldatetime";
        defaultForType = "'19000101'";
        length = precision = scale = null;
        break;

      case DataType.DateTimeOffset:
        type = "datetimeoffset";
        defaultForType = "'00010101 00:00:00 +00:00'";
        length = precision = scale = null;
        break;

      case DataType.Time:
        type = "time";
        defaultForType = "'00:00'";
        length = null;
        break;

      case DataType.Decimal:
        type = "decimal";
        defaultForType = "0";
        length = null;
        break;

      case DataType.Money:
        type = "money";
        defaultForType = "0";
        length = precision = scale = null;
        break;

      case DataType.SmallMoney:
        type = "smallmoney";
        defaultForType = "0";
        length = precision = scale = null;
        break;

      case DataType.Double:
        type = "float";
        defaultForType = "0";
        length = precision = scale = null;
        break;

      case DataType.Single:
        type = "real";
        defaultForType = "0";
        length = precision = scale = null;
        break;

      case DataType.Guid:
        type = "uniqueidentifier";
        defaultForType = "'00000000-0000-0000-0000-000000000000'";
        length = precision = scale = null;
        break;

      default:
        throw new OperationError("7C19B3E05A48", "Unsupported type: " + column.DataType + ". Field: " + column.Name);
      }

      // Length wins over precision: length 50 gives nvarchar(50), precision 18 with scale 2 and no
      // length gives decimal(18,2).
      if(length != null)
        type = $"{type}({length.Value})";
      else if(precision != null) {
        type = type + "(" + precision.Value;
        if(scale != null)
          type = type + "," + scale.Value;
        type = type + ")";
      }

      return new ColumnType {
        Type = type,
        ImplicitDefault = defaultForType,
        FormatLiteral = formatLiteral
      };
    }

    /// <summary>
    /// The rows are bulk copied into a temporary table, then merged into the target: rows whose
    /// primary key exists update every other column, the others are inserted. Without a primary
    /// key every row is inserted. Returns the number of rows copied.
    /// </summary>
    public override int Merge<T>(IEnumerable<T> data, int batchSize = 0) {
      string tableDbName = DataDefinition.TableDbName(typeof(T));
      string tempName = "#" + Guid.NewGuid().ToString("N");

      using(var copyTable = Connection.CreateTempTable<T>(tempName)) {
        var options = new BulkCopyOptions { BulkCopyType = BulkCopyType.ProviderSpecific };
        if(batchSize != 0)
          options = options with { MaxBatchSize = batchSize };
        var copied = copyTable.BulkCopy(options, data);

        var columns = DataDefinition.GetTableColumns(typeof(T)).Select(a => a.Name).ToArray();
        var keys = GetPrimaryKeyColumnNames(tableDbName);
        var script = new ScriptBuilder();
        if(keys.Length == 0) {
          script.Add($"INSERT INTO {Ident(tableDbName)} (")
                .Items(columns, Ident).AddList(", ")
                .Add(") SELECT")
                .Items(columns, Ident).AddList(", ")
                .Add($"FROM {Ident(tempName)};");
        } else {
          var others = columns.Where(a => !keys.Contains(a, StringComparer.OrdinalIgnoreCase)).ToArray();
          script.Add($"MERGE INTO {Ident(tableDbName)} AS t USING {Ident(tempName)} AS s ON")
                .Items(keys, a => $"t.{Ident(a)} = s.{Ident(a)}").AddList(" AND ");
          if(others.Length > 0)
            script.Add("WHEN MATCHED THEN UPDATE SET")
                  .Items(others, a => $"t.{Ident(a)} = s.{Ident(a)}").AddList(", ");
          script.Add("WHEN NOT MATCHED THEN INSERT (")
                .Items(columns, Ident).AddList(", ")
                .Add(") VALUES (")
                .Items(columns, a => "s." + Ident(a)).AddList(", ")
                .Add(");");
        }
        Connection.Execute(script.Result);

        return (int)copied.RowsCopied;
      }
    }

    private static string FormatBooleanLiteral(string value) {
      // Input is case-insensitive. Null or empty gives null, "false"/"true" map to 0/1, and any
      // other text is returned unchanged.
      switch(value?.ToLower()) {
      case null:
      case "":
        return null;
      case "false":
      case "0":
        return "0";
      case "true":
      case "1":
        return "1";
      }

      return value;
    }

#region private
    private static string DefaultConstraintName(string tableDbName, string fieldDbName) => "DF_" + tableDbName + "_" + fieldDbName;

    /// <summary>
    /// Drops the default constraint of the column under whatever name it was made.
    /// </summary>
    private void DropDefaultConstraint(string tableDbName, string fieldDbName) {
      var names = Connection.Query<string>(
          "SELECT d.name FROM sys.default_constraints d JOIN sys.columns c ON c.object_id = d.parent_object_id AND c.column_id = d.parent_column_id " +
          "WHERE d.parent_object_id = OBJECT_ID(" + Param("tableName") + ") AND c.name = " + Param("columnName"),
          new DataParameter("tableName", ObjectName(tableDbName), DataType.NVarChar),
          new DataParameter("columnName", fieldDbName, DataType.NVarChar)).ToArray();
      foreach(var name in names)
        Connection.Execute($"ALTER TABLE {Ident(tableDbName)} DROP CONSTRAINT {Ident(name)}");
    }

    private void AddDefaultConstraint(string tableDbName, IColumnDeclaration column) {
      string defaultSql = DataDefinition.GetDefaultValueSql(this, column, false);
      if(defaultSql != null)
        Connection.Execute($"ALTER TABLE {Ident(tableDbName)} ADD CONSTRAINT {Ident(DefaultConstraintName(tableDbName, column.Name))} DEFAULT ({defaultSql}) FOR {Ident(column.Name)}");
    }
#endregion
  }
}
