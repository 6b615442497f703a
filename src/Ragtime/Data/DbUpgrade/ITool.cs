/*
 * Operations a database tool provides: create, remove and reindex.
 */
using Ragtime.Data;

namespace Ragtime.Data.DbUpgrade
{
    public interface ITool
    {
        void Create();

        void Remove();

        void Reindex();
    }
}
