/*
 * Rebuilds the totals table from scratch. It truncates the table, reads all motion ordered by
 * dimensions, and splits it into runs that share dimensions. It computes totals for each run and
 * bulk copies them in batches. ReadTotals answers every read of existing totals with an empty
 * list.
 */
using System.Collections.Generic;
using System.Linq;
using Ragtime.Data;
using Ragtime.RefObject;

namespace Ragtime.AccReg
{
    public class TotalsWriter<M, T> : WriterBase<M, T>
    where M : class, IItem
    where T : class, ITotalsItem, new()
    {
        public TotalsWriter(IAssistent<M, T> assistent) : base(assistent) { }

        public void Recreate()
        {
            new DataDefinition(Database.Current.Provider).TruncateTable(TotalsTableName);

            var buffer = new List<T>();
            // Segment starts a new slice wherever neighbours differ, so the ordering is what makes
            // each dimension combination one contiguous slice.
            foreach (var slice in Assistent.OrderByDimensions(Database.GetTable<M>()).Segment((a, b, i) => !Assistent.SameDimensions(a, b)))
            {
                buffer.AddRange(GetTotalsForSlice(slice));
                // Flushes once the buffer exceeds 1000 rows. The final Flush writes whatever
                // remains.
                if (buffer.Count > 1000) Flush(buffer);
            }

            Flush(buffer);
        }

        void Flush(List<T> buffer)
        {
            // The bulk copy runs inside UseMarsClone while the motion query is still being
            // enumerated.
            using (Database.UseMarsClone())
            {
                Database.BulkCopy(buffer);
            }

            buffer.Clear();
        }

        protected override SortedList<System.DateTime, T> ReadTotals(M dimensions, System.DateTime from, System.DateTime to)
        {
            return new SortedList<System.DateTime, T>();
        }
    }
}
