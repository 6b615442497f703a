/*
 * Keeps one table row per named transition that records whether its schema, data and cleanup steps
 * have run, keyed by a hash of DbName, Order and Suffix. Each step method sets its flag, writes
 * the row and calls the matching handler method inside one transaction, so the mark and the step's
 * changes commit together. The handler class is created by name from the unit's assembly and is
 * called only for the steps it overrides.
 */
using System;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using LinqToDB;
using LinqToDB.Data;
using LinqToDB.Mapping;
using Ragtime;
using Ragtime.Data;
using Ragtime.Data.DbUpgrade;
using Ragtime.Runtime;
using Ragtime.Unit;


namespace Ragtime.DbService.DbInit
{
    /// <summary>
    /// Only members marked Column are mapped, so ClassName, Unit, Job and the handler never reach
    /// the table.
    /// </summary>
    [Table(TABLE_NAME, IsColumnAttributeRequired = true)]
    class Transition
    {
        public const string TABLE_NAME = "Ragtime_Data_DbUpgrade";


        #region Поля таблицы

        [Column(CanBeNull = false, DataType = DataType.NVarChar, Length = 50),
        ColumnDeclaration("DbName", "DbName", DataType.NVarChar, Null = false, Length = 50)]
        public string DbName;

        [Column(CanBeNull = false, DataType = DataType.Int16),
        ColumnDeclaration("Order", "Order", DataType.Int32, Null = false)]
        public int Order;

        [Column(CanBeNull = false, DataType = DataType.NVarChar, Length = 30),
        ColumnDeclaration("Suffix", "Suffix", DataType.NVarChar, Null = false, Length = 30)]
        public string Suffix;

        private Guid _Key;
        [Column(CanBeNull = false, IsPrimaryKey = true, DataType = DataType.Guid),
        ColumnDeclaration("Key", "Key", DataType.Guid, Null = false)]
        public Guid Key
        {
            get
            {
                // Empty means not yet assigned. The hash is computed once and kept, so changing
                // DbName, Order or Suffix afterwards does not change the key.
                if (_Key == Guid.Empty)
                    _Key = new Guid(new Murmur3().ComputeHash(new ByteArrayBuilder()
                        .Append(DbName)
                        .Append(Order)
                        .Append(Suffix)
                        .Build(reverse: true)));
                return _Key;
            }
            internal set { _Key = value; }
        }

        [Column(CanBeNull = true, DataType = DataType.Boolean),
        ColumnDeclaration("Schema", "Schema", DataType.Boolean, ExplicitDefault = "1", Null = false)]
        public bool Schema;

        [Column(CanBeNull = true, DataType = DataType.Boolean),
        ColumnDeclaration("Data", "Data", DataType.Boolean, ExplicitDefault = "1", Null = false)]
        public bool Data;

        [Column(CanBeNull = true, DataType = DataType.Boolean),
        ColumnDeclaration("Cleanup", "Cleanup", DataType.Boolean, ExplicitDefault = "1", Null = false)]
        public bool Cleanup;

        #endregion

        public readonly string ClassName;
        public readonly Runtime.Unit Unit;
        private Ragtime.Data.DbUpgrade.Transition _Handler;


        /// <summary>
        /// Instances made here have no Unit or ClassName, so only the mapped fields are usable on
        /// them.
        /// </summary>
        public Transition() { }

        public Transition(Runtime.Unit unit, DbTransition source)
        {
            this.Unit = unit;
            DbName = source.DbName;
            Order = source.Order;
            Suffix = source.Suffix;
            ClassName = source.ClassName;
        }



        public Job Job { get; internal set; }

        /// <summary>
        /// False only when all three flags are true. For example, Schema and Data true with Cleanup
        /// false gives true, because cleanup is still pending.
        /// </summary>
        public bool ShouldRun => !(Schema && Data) || !Cleanup;


        public void UpdateSchema(Action beforeRun)
        {
            // Skips the step when it is already recorded. The flag is written before the handler
            // runs, and Commit is reached only if the handler returns without throwing.
            if (!Schema) using (var tr = Database.Current.EnterTransaction())
            {
                Schema = true;
                Write();
                if (IsOverridden(nameof(Ragtime.Data.DbUpgrade.Transition.UpdateSchema))) {
                    // Called only when the handler overrides this step, so steps with nothing to
                    // do trigger no callback.
                    beforeRun?.Invoke();
                    Handler.UpdateSchema();
                }
                tr.Commit();
            }
        }

        public void UpdateData(Action beforeRun)
        {
            if (!Data) using (var tr = Database.Current.EnterTransaction())
            {
                Data = true;
                Write();
                if (IsOverridden(nameof(Ragtime.Data.DbUpgrade.Transition.UpdateData)))
                {
                    beforeRun?.Invoke();
                    Handler.UpdateData();
                }
                tr.Commit();
            }
        }

        public void DoCleanup(Action beforeRun)
        {
            if (!Cleanup) using (var tr = Database.Current.EnterTransaction())
            {
                Cleanup = true;
                Write();
                if (IsOverridden(nameof(Ragtime.Data.DbUpgrade.Transition.DoCleanup)))
                {
                    beforeRun?.Invoke();
                    Handler.DoCleanup();
                }
                tr.Commit();
            }
        }

        /// <summary>
        /// CreateInstance gives null for an unknown name, and the as cast gives null for a class
        /// not derived from Transition; both raise OperationError.
        /// </summary>
        Ragtime.Data.DbUpgrade.Transition Handler => Utils.Cached(ref _Handler, ()=>{
            var item = Unit.Assembly.CreateInstance(ClassName) as Ragtime.Data.DbUpgrade.Transition;
            OperationError.ThrowIf(item == null, "942624162EE8", "Класс не найден: " + ClassName);
            return item;
        });


        public static bool TableExists() => Database.Current.Provider.TableExists(TABLE_NAME);

        public static void CreateOrUpdateTable()
        {
            // The column loop that follows runs whether or not the table was just created, passing
            // every declared column to AddField.
            if (!TableExists())
                Database.Current.CreateTable<Transition>();
            var declaration = new DataDefinition(Database.Current.Provider);

            var columns = DataDefinition.GetTableColumns(typeof(Transition));
            foreach (var column in columns)
                declaration.AddField(TABLE_NAME, column);

            // Rows with all three flags false are marked fully done, so ShouldRun becomes false
            // for them.
            Database.GetTable<Transition>()
                .Where(_ => _.Schema == false && _.Data == false && _.Cleanup == false)
                .Set(_ => _.Schema, _ => true)
                .Set(_ => _.Data, _ => true)
                .Set(_ => _.Cleanup, _ => true)
                .Update();
        }

        /// <summary>
        /// Matches on Key, so writing the same transition again overwrites its row.
        /// </summary>
        public void Write() => Database.Current.InsertOrReplace(this);

        bool IsOverridden(string method)
        {
            // If the handler does not override the method, GetMethod finds the base declaration,
            // the declaring types match and the result is false.
            var m = Handler.GetType().GetMethod(method);
            var b = typeof(Ragtime.Data.DbUpgrade.Transition).GetMethod(method);
            return m.DeclaringType != b.DeclaringType;
        }
    }
}
