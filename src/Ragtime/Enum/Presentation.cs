/*
 * Looks up display text for integer enum values from records matching a type id and a value set.
 * It reports not ready during database service mode and exposes one shared provider instance.
 */
using Ragtime.Data;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Ragtime.Enum {
    public class Presentation : Ragtime.Presentation.ProviderBase<int> {
        public override bool Ready => !Database.InServiceMode;
        protected override bool IsEmpty(int value) => false; // 0 is a valid enum value.
        protected override IEnumerable<(int, string)> GetPresentations(ISet<int> values, Guid typeId) {
            // ToArray runs the query before this scope is disposed, so only the later tuple
            // projection stays lazy, over rows already in memory.
            using (Database.UseMarsClone()) {
                return
                    (from _ in Record.Table()
                    where _.TypeId == typeId && values.Contains(_.Value)
                    select new { _.Value, _.Presentation })
                    .ToArray()
                    .Select(_ => ( Value: _.Value, Text: _.Presentation ));
            }    
        }
        public static readonly Ragtime.Presentation.IProvider Provider = new Presentation();
    }
}
