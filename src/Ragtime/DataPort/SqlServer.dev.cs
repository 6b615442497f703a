/*
 * Creates and drops the temporary SQL tables that hold data port instance data. Each name carries
 * the instance Id, a logical name and the creation time in UTC ticks, so Purge can tell owner and
 * age from the name alone. An object tracks only the tables it created, and its lock serializes
 * creating and dropping them; the static Purge instead scans every database table with the prefix.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Ragtime.Data;
using Ragtime.Metadata;

namespace Ragtime.DataPort
{
	internal class SqlServer
	{
		const string StorageNamePrefix = "Ragtime_DataPort(";
		const string StorageNameSuffix = ")";

		/// <summary>
		/// Names created by this object, compared case-insensitively.
		/// </summary>
		HashSet<string> _Tables = new HashSet<string>(StringComparer.InvariantCultureIgnoreCase);	// tableSQLName

		public string CreateTable<T>(Guid instanceId, string name) where T : class
		{
			lock(this)
			{
				if(name==null)
					name = typeof(T).Name;

				// Names look like Ragtime_DataPort(<id>,Data,<ticks>).
				var tableDbName = GetStorageName(instanceId, name);
				OperationError.ThrowIf(_Tables.Contains(tableDbName), "16A41A35410C", "Неуникальное имя: " + name);

				var table = Cataloque.GetTableLike(typeof(T), true);
				var definition = new DataDefinition(Database.Current.Provider);

				definition.CreateTable<T>(tableDbName);
				// A primary key is added only when the catalogue declares key fields for T.
				if(!table.Key.IsEmpty)
					definition.CreatePrimaryKey(tableDbName, table.Key.GetFields());

				_Tables.Add(tableDbName);
				return tableDbName;
			}
		}

		/// <summary>
		/// Nullable columns use only an explicit default; non-null columns fall back to
		/// implicitDefault, and an empty result becomes null.
		/// </summary>
		string GetDefault(IColumnDeclaration column, string implicitDefault)
		{
			if(column.Null)
			{
				if(column.ExplicitDefault!=null)
					return column.ExplicitDefault;
				return null;
			}
			
			string def = column.ExplicitDefault ?? implicitDefault;
			if(def.IsNullOrEmpty())
				def = null;
			return def;
		}

		public void DropTable(string tableDbName)
		{
			lock(this)
			{
				if(_Tables.Contains(tableDbName))
				{
					try
					{
						new DataDefinition(Database.Current.Provider).DropTable(tableDbName);
					}
					catch
					{
					}
				}

				// Forgotten even when the drop fails, leaving the table to Purge.
				_Tables.Remove(tableDbName);
			}
		}

		public void DropTables()
		{
			lock(this)
			{
				// Iterates a copy because DropTable removes from the set; the nested lock is
				// reentrant on the same thread.
				foreach(var tableDbName in _Tables.ToArray())
					DropTable(tableDbName);
			}
		}

		public static void Purge()
		{
			var definition = new DataDefinition(Database.Current.Provider);
			var tables = definition.GetTableNames()
				.Where(a => a.StartsWith(StorageNamePrefix));
			foreach(var i in tables)
			{
				var (instanceId, _, ticks) = ParseStorageName(i);
				var instance = Instance.TryGet(instanceId);
				if(instance==null)
				{
					// Drops only tables over an hour old whose instance is not registered in this
					// process; an unparsable name gives Guid.Empty and 0 ticks, so it counts as
					// unregistered and old.
					if(TimeSpan.FromTicks(DateTime.UtcNow.Ticks - ticks).TotalHours > 1)
					{
						try
						{
							definition.DropTable(i);
						}
						catch
						{
						}
					}
				}
			}
		}

		static string GetStorageName(Guid instanceId, string tableName) => $"{StorageNamePrefix}{instanceId},{tableName},{DateTime.UtcNow.Ticks}{StorageNameSuffix}";

		static (Guid instanceId, string table, long ticks) ParseStorageName(string value)
		{
			var instanceId = Guid.Empty;
			string tableName = null;
			long ticks = 0;
			// The payload lies between the first prefix and the last closing parenthesis and is
			// split on commas; anything but three parts keeps the defaults.
			var p1 = value.IndexOf(StorageNamePrefix);
			var p2 = value.LastIndexOf(StorageNameSuffix);
			if(p1>=0 && p2>=0)
			{
				value = value.Substring(0, p2);
				value = value.Substring(p1+StorageNamePrefix.Length);
				var a = value.Split(',');
				if(a.Length==3)
				{
					Guid.TryParse(a[0], out instanceId);
					tableName = a[1];
					long.TryParse(a[2], out ticks);
				}
			}

			return (instanceId, tableName, ticks);
		}
	}
}
