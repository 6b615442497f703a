using LinqToDB;
using LinqToDB.Mapping;
using Ragtime.Data.DbUpgrade;
using Ragtime.Metadata;
using static Ragtime.Utils;

namespace Ragtime.Data.DbUpgrade
{
    /// <summary>
    /// A tool for a data class; creating, removing and reindexing do nothing, and only table access
    /// is provided.
    /// </summary>
    public class DataClassTool<R> : Tool, ITool where R : class
    {
        void ITool.Create() { }
        void ITool.Remove() { }
        void ITool.Reindex() { }
        public ITable<R> Table() => Database.GetTable<R>();
    }
}
