/*
 * Request arguments for selecting all rows of an instance: the subset and user filters, plus typed
 * parameters in the generic subclass.
 */
using System;
using Ragtime.Data;
using Ragtime.Dev;
using Newtonsoft.Json;

namespace Ragtime.TableViewer
{
    public abstract class SelectAllArgs<R>
    {
        public Guid InstanceId = default;
        public DynamicFilter<R> SubsetFilter = new DynamicFilter<R>();
        public TableFilter<R> UserFilter = new TableFilter<R>();
    }

    public class SelectAllArgs<R, P> : SelectAllArgs<R>
        where P : class, new()
    {
        public P Parameters = new P();
    }
}
