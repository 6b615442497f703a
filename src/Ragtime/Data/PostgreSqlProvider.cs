/*
 * Implements the PostgreSQL side of the data layer. It quotes identifiers and parameters, checks
 * schema through information_schema, pg_catalog and to_regclass, and issues DDL for tables, keys,
 * columns and a trigger-maintained full-text index. It also maps abstract column types to
 * PostgreSQL types and merges rows with an upsert. All statements run on the DataConnection held
 * by the base class, and the constructor attaches an interceptor to it that rewrites money
 * parameters. Full-text search ties three pieces that must agree: the tsvector column and trigger,
 * its GIN index, and the prefix tsquery built by FulltextLookup and matched on the server.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using LinqToDB;
using LinqToDB.Data;

namespace Ragtime.Data {
  /// <summary>
  /// Table and column names go into SQL text through Ident, while catalog lookups by name in
  /// information_schema pass them as DataParameter values.
  /// </summary>
  internal class PostgreSqlProvider: Provider {
    public PostgreSqlProvider(DataConnection connection)
        : base(connection) {
      // Registered on the connection, so every command it runs, including those built from LINQ
      // queries, passes through MoneyAsDecimal.
      connection.AddInterceptor(MoneyAsDecimal.Instance);
    }

    /// <summary>
    /// Money columns are made decimal here (see the column types below), so their parameters go
    /// as numeric too: PostgreSQL has no comparison of numeric with money.
    /// </summary>
    private class MoneyAsDecimal: LinqToDB.Interceptors.CommandInterceptor {
      /// <summary>
      /// Keeps no state, so one shared instance serves every connection.
      /// </summary>
      public static readonly MoneyAsDecimal Instance = new MoneyAsDecimal();

      public override System.Data.Common.DbCommand CommandInitialized(LinqToDB.Interceptors.CommandEventData eventData, System.Data.Common.DbCommand command) {
        // Only Npgsql parameters are inspected and others are left alone; the command is changed
        // in place and the same object is returned.
        foreach(var parameter in command.Parameters.OfType<Npgsql.NpgsqlParameter>())
          if(parameter.NpgsqlDbType == NpgsqlTypes.NpgsqlDbType.Money)
            parameter.NpgsqlDbType = NpgsqlTypes.NpgsqlDbType.Numeric;
        return command;
      }
    }

    /// <summary>
    /// Name of the tsvector column and the base of its index name through
    /// DataDefinition.IndexDbName.
    /// </summary>
    private const string LOOKUP_INDEX = "LookupIndex";
    /// <summary>
    /// The same trigger name is used on each table; PostgreSQL scopes trigger names per table, so
    /// they do not collide.
    /// </summary>
    private const string LOOKUP_TRIGGER = "LookupIndexUpdate";

    public override void CreateFulltextIndex(string tableDbName, string columnDbName, string indexName) {
      // The column is added only when missing, but the index and trigger below are created
      // unconditionally, so they must not already exist.
      if(!FieldExists(tableDbName, LOOKUP_INDEX))
        Connection.Execute($"ALTER TABLE {Ident(tableDbName)} ADD {Ident(LOOKUP_INDEX)} tsvector null");

      // GIN index on the tsvector column, named from the table and LOOKUP_INDEX, which is the name
      // IndexExists and FulltextIndexExists look for.
      Connection.Execute($"CREATE INDEX {Ident(DataDefinition.IndexDbName(tableDbName, LOOKUP_INDEX))} ON {Ident(tableDbName)} USING GIN ({Ident(LOOKUP_INDEX)});");
      // tsvector_update_trigger recomputes LookupIndex from the LookupText column on each insert
      // or update, with the same text search configuration IsMatch uses; rows already in the table
      // stay null until they are next written.
      Connection.Execute($"CREATE TRIGGER {Ident(LOOKUP_TRIGGER)} BEFORE INSERT OR UPDATE ON {Ident(tableDbName)} " +
        $"FOR EACH ROW EXECUTE PROCEDURE tsvector_update_trigger({Ident(LOOKUP_INDEX)}, 'pg_catalog.russian', {Ident(nameof(RefObject.IHasFulltextLookup.LookupText))})");
    }


    public override void DropFulltextIndex(string tableDbName) {
      // The trigger goes first because it references the column dropped last; the index name is
      // derived exactly as in CreateFulltextIndex.
      Connection.Execute($"DROP TRIGGER IF EXISTS {Ident(LOOKUP_TRIGGER)} ON {Ident(tableDbName)}");
      Connection.Execute($"DROP INDEX {Ident(DataDefinition.IndexDbName(tableDbName, LOOKUP_INDEX))}");
      Connection.Execute($"ALTER TABLE {Ident(tableDbName)} DROP COLUMN IF EXISTS {Ident(LOOKUP_INDEX)}");
    }


    public override bool FulltextIndexExists(string tableDbName) {
      // Only the GIN index is checked, not the column or the trigger.
      return IndexExists(tableDbName, LOOKUP_INDEX);
    }

    public override IQueryable<T> ApplyFullTextQuery<T>(IQueryable<T> source, string lookupText) {
      // A fresh FulltextLookup per call; it holds no state.
      return new FulltextLookup().Apply(source, lookupText);
    }

    private class FulltextLookup {
      public IQueryable<T> Apply<T>(IQueryable<T> source, string lookupText) {
        // Null, empty or all-space text yields no query, and the source comes back unfiltered.
        string query = GetQuery(lookupText);
        if(query == null)
          return source;

        // T's catalog table is looked up so that types whose table is not set up for full-text
        // lookup fail through OperationError before any SQL runs.
        var table = Ragtime.Metadata.Cataloque.GetTableLike(typeof(T), true);
        OperationError.ThrowIf(!table.UseFulltextLookup, "C89CEEBF0C1A", table.FullName + ": FulltextLookup не поддерживается");
        // The lambda ignores the row: IsMatch is translated to SQL that names the LookupIndex
        // column unqualified, with query bound as a parameter.
        return source.Where((T _) => IsMatch(query));
      }

      /// <summary>
      /// The column name is written into the SQL text and must match LOOKUP_INDEX. The query is
      /// passed as a parameter and read with the configuration the trigger builds the index with.
      /// </summary>
      [LinqToDB.Sql.Extension("\"LookupIndex\" @@ to_tsquery('pg_catalog.russian', {query})", IsPredicate = true, ServerSideOnly = true)]
      private bool IsMatch([ExprParameter]string query) {
        // Reached only when IsMatch is invoked in memory instead of being translated into SQL.
        throw new OperationError("3B3D10EC6B9A", "Invalid call to server-side only method");
      }

      private string GetQuery(string lookupText) {
        if(lookupText == null)
          return null;

        // Splits only on the space character, so tabs or newlines stay inside words.
        var words = lookupText.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        // Each word loses its single and double quotes and gets the :* prefix marker, and the
        // terms are joined with AND; for example "ab c'd" becomes "ab:* & cd:*".
        string query = words.Select(a => a.Replace("'", ""))
                            .Select(a => a.Replace("\"", ""))
                            .Select(a => a + ":*")
                            .Join(" & ");

        return query.IsNotNullOrEmpty() ? query : null;
      }
    }


    public override string Name => "PostgreSql";

    public override ProviderType Type => ProviderType.PostgreSql;

    public override bool SupportsMars => false;

    public override bool SupportsIsolationLevelChange => false;

    public override string Ident(string name) {
      // Wraps the name in double quotes and doubles any embedded ones, so a"b becomes "a""b";
      // quoted names keep their case in PostgreSQL. A null name gives "".
      return "\"" + name?.Replace("\"", "\"\"") + "\"";
    }

    public override string Param(string name) {
      // Placeholders take a leading colon, matching the names given to DataParameter in the
      // queries below.
      return ":" + name;
    }

    public override string Bool(bool value) {
      return value? "true": "false";
    }


    public override bool TableExists(string tableDbName) {
      // The quoted name is embedded as a string literal with single quotes doubled; to_regclass
      // yields null instead of an error for an unknown name, giving false. It matches any
      // relation, not only tables.
      return Connection.Execute<bool>("SELECT to_regclass('" + Ident(tableDbName).Replace("'", "''") + "') IS NOT NULL");
    }


    public override string[] GetTableNames() {
      // Only ordinary tables in the public schema; views and other schemas are excluded.
      return Connection.Query<string>("SELECT table_name FROM information_schema.tables WHERE table_schema='public' AND table_type='BASE TABLE'").ToArray();
    }


    public override bool ViewExists(string viewDbName) {
      return Connection.Execute<bool>("SELECT to_regclass('" + Ident(viewDbName).Replace("'", "''") + "') IS NOT NULL");
    }


    public override string ScriptCreateTable(string tableDbName, IEnumerable<IColumnDeclaration> columns) {
      // A name starting with a single # becomes a TEMPORARY table, while ## and other names give a
      // normal table; the # stays part of the quoted name.
      string createTable = tableDbName.StartsWith("#") && !tableDbName.StartsWith("##") ? "TEMPORARY" : "";

      // Column declarations are built by DataDefinition with this provider passed in.
      return new ScriptBuilder()
          .Add("CREATE " + createTable + " TABLE " + Ident(tableDbName) + " (")
          .Items(columns, column => DataDefinition.GetColumnDeclarationSql(this, column, true))
          .AddList(", ")
          .Add(")")
          .Result;
    }


    public override string[] GetTableColumnNames(string tableDbName) {
      // Matches on table name in any schema.
      return Connection.Query<string>("SELECT column_name FROM information_schema.columns WHERE table_name=" + Param("tableName"),
        new DataParameter("tableName", tableDbName)).ToArray();
    }


    public override bool PrimaryKeyExists(string tableDbName) {
      string constraintName = DataDefinition.PrimaryKeyDbName(tableDbName);

      // The key is found by its derived constraint name alone, whatever the constraint's type or
      // schema.
      int n = Connection.Execute<int>("SELECT Count(*) FROM information_schema.constraint_table_usage WHERE constraint_name = " + Param("constraintName"),
        new DataParameter("constraintName", constraintName));
      return n != 0;
    }


    public override string ScriptCreatePrimaryKey(string tableDbName, IEnumerable<string> fieldDbNames) {
      return new ScriptBuilder()
         .Add("ALTER TABLE " + Ident(tableDbName) + " ADD CONSTRAINT " + Ident(DataDefinition.PrimaryKeyDbName(tableDbName)) + " PRIMARY KEY (")
         .Items(fieldDbNames, field => Ident(field))
         .AddList(", ")
         .Add(")")
         .Result;
    }


    public override void AlterPrimaryKey(string tableDbName, IEnumerable<IColumnDeclaration> tableColumns, IEnumerable<string> keyFieldDbNames, Action createTable, bool hasIdentityColumns) {
      // The key is replaced by dropping the named constraint and adding it again over the new
      // fields.
      Connection.Execute($"ALTER TABLE {Ident(tableDbName)} DROP CONSTRAINT {Ident(DataDefinition.PrimaryKeyDbName(tableDbName))}");
      Connection.Execute(ScriptCreatePrimaryKey(tableDbName, keyFieldDbNames));
    }


    public override bool IndexExists(string tableDbName, string indexName) {
      string indexDbName = DataDefinition.IndexDbName(tableDbName, indexName);
      // Same to_regclass check as TableExists, applied to the derived index name.
      return Connection.Execute<bool>("SELECT to_regclass('" + Ident(indexDbName).Replace("'", "''") + "') IS NOT NULL");
    }


    public override string[] GetIndexColumnNames(string tableDbName, string indexName) {
      string indexDbName = DataDefinition.IndexDbName(tableDbName, indexName);
      // Joins table, index and attribute catalog rows, keeping table columns whose number appears
      // in the index key array, and counting only indexes on ordinary tables (relkind r). Rows are
      // ordered by table and index name, not by position in the index.
      string sql = @"
                SELECT
                  a.attname as column_name
                FROM
                  pg_class t,
                  pg_class i,
                  pg_index ix,
                  pg_attribute a
                WHERE
                      t.oid = ix.indrelid
                  and i.oid = ix.indexrelid
                  and a.attrelid = t.oid
                  and a.attnum = ANY(ix.indkey)
                  and t.relkind = 'r'
                  and i.relname = " + Param("indexName") + @"
                ORDER BY
                  t.relname,
                  i.relname;
              ";
      return Connection.Query<string>(sql, new DataParameter("indexName", indexDbName)).ToArray();
    }


    public override bool FieldExists(string tableDbName, string fieldDbName) {
      // Counts matching rows in information_schema.columns; like the other lookups it does not
      // filter by schema.
      int n = Connection.Execute<int>("SELECT Count(*) FROM information_schema.columns WHERE table_name=" + Param("tableName") + " and column_name=" + Param("columnName"),
        new DataParameter("tableName", tableDbName), new DataParameter("columnName", fieldDbName));
      return n != 0;
    }


    public override void AlterField(string tableDbName, IColumnDeclaration column) {
      // NOT NULL is lifted first when the column becomes nullable. The old default is dropped so
      // it need not convert with the column, then the type changes, and AddColumnConstraints
      // restores the new default and NOT NULL.
      if(column.Null)
        DropNotNullConstraint(tableDbName, column.Name);

      DropDefaultConstraint(tableDbName, column.Name);

      var columnType = GetColumnType(column);
      Connection.Execute($"ALTER TABLE {Ident(tableDbName)} ALTER COLUMN {Ident(column.Name)} TYPE {columnType.Type}");

      AddColumnConstraints(tableDbName, column);
    }


    public override void RemoveField(string tableDbName, string fieldDbName) {
      Connection.Execute($"ALTER TABLE {Ident(tableDbName)} DROP COLUMN {Ident(fieldDbName)}");
    }


    public override void RenameField(string tableDbName, string oldFieldDbName, string fieldDbName) {
      Connection.Execute($"ALTER TABLE {Ident(tableDbName)} RENAME {Ident(oldFieldDbName)} TO {Ident(fieldDbName)}");
    }


    /// <summary>
    /// Maps the abstract type to PostgreSQL type text, an implicit default literal and a literal
    /// formatter. Types that take no size clear length, precision and scale. For the rest the size
    /// is appended, with length winning over precision: VarChar of length 50 gives varchar(50), and
    /// Decimal with precision 18 and scale 2 gives decimal(18,2).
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
        throw new OperationError("AF3A3DE0AE6A", "Type not specified. Field: " + column.Name);

      case DataType.Binary:
      case DataType.Blob:
        type = "bytea";
        defaultForType = "''";
        length = precision = scale = null;
        break;

      case DataType.Boolean:
        type = "boolean";
        defaultForType = "false";
        formatLiteral = FormatBooleanLiteral;
        length = precision = scale = null;
        break;

      case DataType.Byte:
        type = "smallint";
        defaultForType = "0";
        length = precision = scale = null;
        break;

      case DataType.Char:
      case DataType.NChar:
        type = "char";
        defaultForType = "''";
        break;

      case DataType.VarChar:
      case DataType.NVarChar:
        // A length of int.MaxValue marks unbounded text, mapped to text with no size.
        if(length == int.MaxValue) {
          type = "text";
          length = precision = scale = null;
        } else
          type = "varchar";
        defaultForType = "''";
        break;

      case DataType.Date:
        type = "date";
        defaultForType = "'0001-01-01Z'";
        length = precision = scale = null;
        break;

      case DataType.DateTime:
      case DataType.SmallDateTime:
        type = "timestamp ";
        defaultForType = "'0001-01-01Z'";
        length = precision = scale = null;
        break;

      case DataType.DateTime2:
        type = "timestamp ";
        defaultForType = "'0001-01-01Z'";
        length = precision = scale = null;
        break;

      case DataType.DateTimeOffset:
        type = "timestamp with time zone";
        defaultForType = "'0001-01-01Z'";
        length = precision = scale = null;
        break;

      case DataType.UInt64:
      case DataType.Decimal:
        type = "decimal";
        defaultForType = "0";
        break;

      case DataType.Double:
        type = "double precision";
        defaultForType = "0";
        break;

      case DataType.Guid:
        type = "UUID";
        defaultForType = "'00000000-0000-0000-0000-000000000000'";
        length = precision = scale = null;
        break;

      case DataType.Image:
        type = "bytea";
        defaultForType = "''";
        length = precision = scale = null;
        break;

      case DataType.Int16:
        type = "smallint";
        defaultForType = "0";
        length = precision = scale = null;
        break;

      case DataType.Int32:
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

      case DataType.Money:
      case DataType.SmallMoney:
        type = "decimal";
        defaultForType = "0";
        break;

      case DataType.NText:
      case DataType.Text:
        type = "text";
        defaultForType = "''";
        length = precision = scale = null;
        break;

      case DataType.SByte:
        type = "smallint";
        defaultForType = "0";
        break;

      case DataType.Single:
        type = "real";
        defaultForType = "0";
        break;

      case DataType.Time:
        type = "time";
        defaultForType = "'00:00'";
        break;

      case DataType.VarBinary:
        type = "bytea";
        defaultForType = "''";
        length = precision = scale = null;
        break;

      default:
        throw new OperationError("60B6AC275E33", "Unsupported type: " + column.DataType + ". Field: " + column.Name);
      }

      if(length != null)
        type = $"{type}({length.Value})";

      else if(precision != null) {
        // Scale is written only together with a precision; a scale without one is dropped.
        type = type + "(" + precision.Value;
        if(scale != null) {
          type = type + "," + scale.Value;
        }
        type = type + ")";
      }

      return new ColumnType {
        Type = type,
        ImplicitDefault = defaultForType,
        FormatLiteral = formatLiteral
      };
    }


    /// <summary>
    /// Upserts through a staging table: rows are bulk copied into a new table named from a GUID,
    /// then one script inserts them into T's table and drops the staging table. With a primary key,
    /// conflicting rows update each column DataDefinition lists for T from EXCLUDED; without one,
    /// rows are plainly inserted. The count returned is the rows copied into the staging table.
    /// </summary>
    public override int Merge<T>(IEnumerable<T> data, int batchSize = 0) {
      // Hyphens become underscores so the GUID text forms a plain identifier.
      string tempName = "_" + Guid.NewGuid().ToString().Replace("-", "_");
      var copyTable = Connection.CreateTempTable<T>(tempName);

      LinqToDB.Data.BulkCopyRowsCopied copied;
      // A batch size of 0 leaves batching to the BulkCopy default.
      if(batchSize == 0)
        copied = copyTable.BulkCopy(data);
      else
        copied = copyTable.BulkCopy(batchSize, data);

      string tableDbName = DataDefinition.TableDbName(typeof(T));
      var script = new ScriptBuilder();
      script.Add($"INSERT INTO {Ident(tableDbName)}");
      script.Add($"SELECT * FROM {Ident(tempName)}");
      if(PrimaryKeyExists(tableDbName)) {
        script.Add($"ON CONFLICT ON CONSTRAINT {Ident(DataDefinition.PrimaryKeyDbName(tableDbName))} DO UPDATE SET");
        var columns = DataDefinition.GetTableColumns(typeof(T));
        script.Items(columns, column => $"{Ident(column.Name)} = EXCLUDED.{Ident(column.Name)}").AddList(", ");
      }
      // The staging table is dropped in the same script, after the insert.
      script.NewLine().Add($";DROP TABLE {Ident(tempName)}");
      Connection.Execute(script.Result);

      // RowsCopied is a long, narrowed to int here.
      return (int)copied.RowsCopied;
    }

    /// <summary>
    /// Normalizes boolean literal text: null or empty gives null, "0" or "false" and "1" or "true"
    /// in any case give false or true, and other text such as "yes" is returned as written.
    /// </summary>
    private static string FormatBooleanLiteral(string value) {
      switch(value?.ToLower()) {
      case null:
      case "":
        return null;
      case "false":
      case "0":
        return "false";
      case "true":
      case "1":
        return "true";
      }

      return value;
    }



#region private
    protected void DropColumnConstraints(string tableDbName, string fieldDbName) {
      DropDefaultConstraint(tableDbName, fieldDbName);
      DropNotNullConstraint(tableDbName, fieldDbName);
    }


    private void DropNotNullConstraint(string tableDbName, string fieldDbName) {
      Connection.Execute($"ALTER TABLE {Ident(tableDbName)} ALTER COLUMN {Ident(fieldDbName)} DROP NOT NULL");
    }


    private void DropDefaultConstraint(string tableDbName, string fieldDbName) {
      Connection.Execute($"ALTER TABLE {Ident(tableDbName)} ALTER COLUMN {Ident(fieldDbName)} DROP DEFAULT");
    }


    protected void AddColumnConstraints(string tableDbName, IColumnDeclaration column) {
      // The default SQL comes from DataDefinition with this provider, and no default is set when
      // it is null; NOT NULL is applied after the default.
      string defaultSql = DataDefinition.GetDefaultValueSql(this, column, true);
      if(defaultSql != null)
        Connection.Execute($"ALTER TABLE {Ident(tableDbName)} ALTER COLUMN {Ident(column.Name)} SET DEFAULT {defaultSql}");

      if(!column.Null)
        Connection.Execute($"ALTER TABLE {Ident(tableDbName)} ALTER COLUMN {Ident(column.Name)} SET NOT NULL");
    }
#endregion
  }
}
