/*
 * Issues schema changes (tables, primary keys, indexes, fulltext indexes and columns) against the
 * database behind a Provider, taking column metadata from entity types by reflection. Static
 * helpers turn an entity type into a table name from its TableAttribute, and into
 * IColumnDeclaration objects built from its public fields and properties. Instance methods look
 * those columns up by member name and pass their database names to the Provider. Many operations
 * first ask the Provider whether the object exists, so drop, remove and create-if-missing calls
 * can be repeated, while CreateTable and RenameField throw instead. SQL text runs on the
 * Provider's DataConnection, with identifiers wrapped by Provider.Ident.
 */
using LinqToDB.Data;
using LinqToDB.Mapping;
using Ragtime.Metadata;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Ragtime.Data
{
	public class DataDefinition
	{
		/// <summary>
		/// Supplies both the connection that executes statements and the dialect-specific existence
		/// checks and scripts.
		/// </summary>
		public readonly Provider Provider;

		public DataDefinition(Provider provider)
		{
			Provider = provider;
		}

		/// <summary>
		/// Read from Provider on each access rather than stored here.
		/// </summary>
		public DataConnection Connection =>
			this.Provider.Connection;

		/// <summary>
		/// Returns the Name of the first TableAttribute declared on the type itself (inherit is
		/// false, so base classes are not searched), or null when there is none; methods given a
		/// null table name fall back to this.
		/// </summary>
		public static string TableDbName(Type entityType) =>
			entityType.GetCustomAttributes(false).OfType<TableAttribute>().FirstOrDefault()?.Name;

		/// <summary>
		/// Public instance fields come first, then public properties, and this order carries into
		/// the CREATE TABLE script. Members for which ColumnDeclarationBuilder.Build returns null
		/// are dropped. The sequence is lazy, so reflection and building rerun on each enumeration.
		/// </summary>
		public static IEnumerable<IColumnDeclaration> GetTableColumns(Type entityType)
		{
			var members = entityType.GetFields(BindingFlags.Instance | BindingFlags.Public).Cast<MemberInfo>().Concat(entityType.GetProperties(BindingFlags.Instance | BindingFlags.Public));
			return members.Select(a => new ColumnDeclarationBuilder(a, false).Build()).Where(a => a != null);
		}

		/// <summary>
		/// Matches on FieldName, the member-side name, and returns the declaration whose Name is
		/// the database column; throws OperationError rather than returning null when nothing
		/// matches.
		/// </summary>
		public static IColumnDeclaration GetTableColumn(Type entityType, string fieldName)
		{
			var result = GetTableColumns(entityType).FirstOrDefault(a => a.FieldName == fieldName);
			OperationError.ThrowIf(result == null, "D894A1D31B07", "Поле не найдено: " + entityType.FullName + "." + fieldName);
			return result;
		}

		public void CreateTable<T>(string tableDbName = null) => CreateTable(typeof(T), tableDbName);

		/// <summary>
		/// A null tableDbName falls back to the TableAttribute name; if that is also null,
		/// ScriptCreateTable throws before any SQL runs.
		/// </summary>
		public void CreateTable(Type entityType, string tableDbName = null)
		{
			if (tableDbName == null) tableDbName = TableDbName(entityType);
			var script = ScriptCreateTable(tableDbName, GetTableColumns(entityType));
			this.Connection.Execute(script);
		}

		/// <summary>
		/// Unlike the drop methods this is not repeatable: an existing table is an error, checked
		/// against the live database while the script is being built.
		/// </summary>
		public string ScriptCreateTable(string tableDbName, IEnumerable<IColumnDeclaration> columns)
		{
			OperationError.ThrowIf(tableDbName == null, "8D94CF08818F", "Не указано имя таблицы");
			OperationError.ThrowIf(this.Provider.TableExists(tableDbName), "52E01A2B360B", "Таблица уже существует: " + tableDbName);
			return this.Provider.ScriptCreateTable(tableDbName, columns);
		}

		/// <summary>
		/// Does nothing when the table is missing; DropTable below issues the same statement.
		/// </summary>
		public void RemoveTable(string tableDbName)
		{
			if (this.Provider.TableExists(tableDbName))
				this.Connection.Execute("DROP TABLE " + this.Provider.Ident(tableDbName));
		}

		/// <summary>
		/// Skipped when the table is missing, so calling it for an absent table is not an error.
		/// </summary>
		public void TruncateTable(string tableDbName)
		{
			if (this.Provider.TableExists(tableDbName))
				this.Connection.Execute("TRUNCATE TABLE " + this.Provider.Ident(tableDbName));
		}

		public void DropTable(string tableDbName)
		{
			if (this.Provider.TableExists(tableDbName))
				this.Connection.Execute("DROP TABLE " + this.Provider.Ident(tableDbName));
		}

		public string[] GetTableNames()
		{
			return this.Provider.GetTableNames();
		}

		public string[] GetTableColumnNames(string tableDbName)
		{
			return this.Provider.GetTableColumnNames(tableDbName);
		}

		// Primary key
		public static string PrimaryKeyDbName(string tableDbName) => "PK_" + tableDbName;

		/// <summary>
		/// Leaves an existing key as it is, whatever columns it covers; each Field contributes its
		/// Storage.Name as a key column.
		/// </summary>
		public void CreatePrimaryKey(string tableDbName, IEnumerable<Field> fields)
		{
			if (!this.Provider.PrimaryKeyExists(tableDbName))
				this.Connection.Execute(ScriptCreatePrimaryKey(tableDbName, fields));
		}

		public string ScriptCreatePrimaryKey(string tableDbName, IEnumerable<Field> fields) => this.Provider.ScriptCreatePrimaryKey(tableDbName, fields.Select(a => a.Storage.Name));

		/// <summary>
		/// The table name always comes from the entity's TableAttribute. An existing key is handed
		/// to Provider.AlterPrimaryKey together with all entity columns, the createTable callback
		/// and the identity flag; when there is no key, one is simply created from the field
		/// storage names.
		/// </summary>
		public void AlterPrimaryKey(Type entityType, IEnumerable<Field> fields, Action createTable, bool hasIdentityColumns)
		{
			var tableDbName = TableDbName(entityType);
			var pk = fields.Select(a => a.Storage.Name);
			if (this.Provider.PrimaryKeyExists(tableDbName))
				this.Provider.AlterPrimaryKey(tableDbName, GetTableColumns(entityType), pk, createTable, hasIdentityColumns);
			else
				this.Connection.Execute(this.Provider.ScriptCreatePrimaryKey(tableDbName, pk));
		}

		// Index
		public static string IndexDbName(string tableDbName, string indexName) => "AK_" + tableDbName + "_" + indexName;

		public void CreateIndex(string tableDbName, string indexName, FieldNames fields, bool unique) => CreateIndex(tableDbName, indexName, fields.GetFields(), unique);

		/// <summary>
		/// The index name joins member names, not column names, with underscores: fields CustomerId
		/// and Date on table Orders give index name CustomerId_Date and database name
		/// AK_Orders_CustomerId_Date. ToDictionary throws if two columns share a FieldName, and an
		/// unknown field name throws KeyNotFoundException once the column names are enumerated.
		/// </summary>
		public void CreateIndex(Type entityType, string tableDbName, IEnumerable<string> fieldNames, bool unique)
		{
			if (tableDbName == null) tableDbName = TableDbName(entityType);
			var indexName = Utils.Join(fieldNames, "_");
			var columns = GetTableColumns(entityType).ToDictionary(a => a.FieldName);
			var columnDbNames = fieldNames.Select(f => columns[f].Name);
			CreateIndex(tableDbName, indexName, columnDbNames, unique);
		}

		public void CreateIndex(string tableDbName, string indexName, IEnumerable<Field> fields, bool unique)
		{
			var columnDbNames = fields.Select(f => f.Storage.Name);
			CreateIndex(tableDbName, indexName, columnDbNames, unique);
		}

		/// <summary>
		/// Repeated calls leave one index that matches the current field list and uniqueness. The
		/// column identifiers go between the parentheses, separated by ", " through
		/// ScriptBuilder.AddList; a null from Ident becomes an empty entry.
		/// </summary>
		private void CreateIndex(string tableDbName, string indexName, IEnumerable<string> fieldDbNames, bool unique)
		{
			// Удаляем существующий индекс (потому что атрибуты полей могут измениться).
			if (this.Provider.IndexExists(tableDbName, indexName))
				RemoveIndex(tableDbName, indexName);

			// Создаем индекс.
			var s = new Ragtime.ScriptBuilder()
				.Add("CREATE " + (unique ? "UNIQUE" : "") + " INDEX " + this.Provider.Ident(IndexDbName(tableDbName, indexName)) + " ON " + this.Provider.Ident(tableDbName) + " (")
				.Items(fieldDbNames, f => this.Provider.Ident(f) ?? "")
				.AddList(", ")
				.Add(")");
			this.Connection.Execute(s.Result);
		}

		/// <summary>
		/// Existence is checked by the plain index name, while the DROP uses the prefixed
		/// IndexDbName; SQL Server's DROP INDEX needs the owning table, so " ON table" is appended
		/// only for that provider.
		/// </summary>
		public void RemoveIndex(string tableDbName, string indexName)
		{
			if (this.Provider.IndexExists(tableDbName, indexName))
				this.Connection.Execute("DROP INDEX " + this.Provider.Ident(IndexDbName(tableDbName, indexName)) + (this.Provider.Type == ProviderType.SqlServer ? " ON " + this.Provider.Ident(tableDbName) : ""));
		}

		public string[] GetIndexColumnNames(string tableDbName, string indexName)
		{
			return this.Provider.GetIndexColumnNames(tableDbName, indexName);
		}

		// Fulltext index
		public void CreateFulltextIndex(Type entityType, string tableDbName, string fieldName, string keyIndexName)
		{
			// Existence is tested per table, not per column, so once a table has a fulltext index,
			// later calls for other fields do nothing.
			if (!this.Provider.FulltextIndexExists(tableDbName))
				this.Provider.CreateFulltextIndex(tableDbName, GetTableColumn(entityType, fieldName).Name, keyIndexName);
		}

		public void CreateFulltextIndex(string tableDbName, string columnDbName, string indexName)
		{
			if (!this.Provider.FulltextIndexExists(tableDbName))
				this.Provider.CreateFulltextIndex(tableDbName, columnDbName, indexName);
		}

		public void DropFulltextIndex(string tableDbName)
		{
			if (this.Provider.FulltextIndexExists(tableDbName))
				this.Provider.DropFulltextIndex(tableDbName);
		}

		// Fields
		public void AddField(Type entityType, string tableDbName, string fieldName) => AddField(tableDbName, GetTableColumn(entityType, fieldName));

		/// <summary>
		/// Works as add-or-alter: a missing column is added, and an existing one is passed to
		/// Provider.AlterField, so the call can be repeated after the declaration changes.
		/// </summary>
		public void AddField(string tableDbName, IColumnDeclaration column)
		{
			if (!this.Provider.FieldExists(tableDbName, column.Name))
				DoAddField(tableDbName, column);
			else
				this.Provider.AlterField(tableDbName, column);
		}

		/// <summary>
		/// Passes withConstraints = true so the ADD clause carries a DEFAULT whenever one can be
		/// derived, giving rows already in the table a value for the new column.
		/// </summary>
		private void DoAddField(string tableDbName, IColumnDeclaration column)
		{
			var sql = GetColumnDeclarationSql(this.Provider, column, true);
			this.Connection.Execute("ALTER TABLE " + this.Provider.Ident(tableDbName) + " ADD " + sql);
		}

		/// <summary>
		/// Same add-or-alter path as AddField, with the column first resolved from the entity
		/// member; GetTableColumn throws if that member is not a column.
		/// </summary>
		public void AlterField(Type entityType, string tableDbName, string fieldName)
		{
			var column = GetTableColumn(entityType, fieldName);
			if (!this.Provider.FieldExists(tableDbName, column.Name))
				DoAddField(tableDbName, column);
			else
				this.Provider.AlterField(tableDbName, column);
		}

		/// <summary>
		/// The old name is a database column name and must exist, otherwise OperationError is
		/// thrown; the new name is the database name the entity member now declares.
		/// </summary>
		public void RenameField(Type entityType, string tableDbName, string fieldName, string oldFieldDbName)
		{
			OperationError.ThrowIf(!this.Provider.FieldExists(tableDbName, oldFieldDbName), "CF251EACF26A", "Поле не найдено: " + tableDbName + "." + oldFieldDbName);
			var fieldDbName = GetTableColumn(entityType, fieldName).Name;
			this.Provider.RenameField(tableDbName, oldFieldDbName, fieldDbName);
		}

		/// <summary>
		/// No-op when the column is absent.
		/// </summary>
		public void RemoveField(string tableDbName, string fieldDbName)
		{
			if (this.Provider.FieldExists(tableDbName, fieldDbName))
				this.Provider.RemoveField(tableDbName, fieldDbName);
		}

		// Script
		internal static string GetColumnDeclarationSql(Provider provider, IColumnDeclaration column, bool withConstraints)
		{
			// A nullable column without an explicit default yields just "<ident> <type> NULL"; a
			// NOT NULL column whose type has ImplicitDefault 0 gives "<ident> <type> NOT NULL
			// DEFAULT(0)".
			var type = provider.GetColumnType(column);

			// FIELD_NAME FIELD_TYPE NULL/NOT NULL DEFAULT(...)
			var result = provider.Ident(column.Name) + " " + type.Type;
			result += column.Null ? " NULL" : " NOT NULL";
			if (withConstraints)
			{
				// Inside this branch required is false, so a missing default never throws here;
				// the DEFAULT clause is simply omitted.
				var defaultValue = GetDefaultValueSql(provider, column, !withConstraints);
				if (defaultValue != null)
					result += " DEFAULT(" + defaultValue + ")";
			}
			return result;
		}

		/// <summary>
		/// Nullable columns get a default only when one is stated explicitly. For NOT NULL columns
		/// the explicit default is formatted first, and when that yields null the type's
		/// ImplicitDefault is used; an empty string counts as no default. The absence throws
		/// OperationError only when required is true.
		/// </summary>
		internal static string GetDefaultValueSql(Provider provider, IColumnDeclaration column, bool required)
		{
			var type = provider.GetColumnType(column);
			if (column.Null)
			{
				if (column.ExplicitDefault != null)
					return type.FormatLiteral(column.ExplicitDefault);
				else
					return null;
			}
			else
			{
				var result = type.FormatLiteral(column.ExplicitDefault) ?? type.ImplicitDefault;
				if (result.IsNullOrEmpty())
					result = null;
				OperationError.ThrowIf(result == null && required, "B8AD30CF24FF", "Для поля [" + column.Name + "] требуется значение по умолчанию, однако оно не указано");
				return result;
			}
		}
	}
}
