using LinqToDB;
using Ragtime.Data.DbUpgrade;
using static Ragtime.Utils;

namespace Ragtime.Data.DbUpgrade
{
    /// <summary>
    /// A tool for an enum; none of the schema operations has any effect.
    /// </summary>
    public class EnumTool<R> : Tool, ITool
    {
        void ITool.Create() { }
        void ITool.Remove() { }
        void ITool.Reindex() { }
    }
}
