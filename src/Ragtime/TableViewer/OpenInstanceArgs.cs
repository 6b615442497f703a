/*
 * Request arguments for opening a table instance with typed parameters.
 */
using Newtonsoft.Json;
using Ragtime.Data;
using System;

namespace Ragtime.TableViewer
{
    public class OpenInstanceArgs<P> where P : class, new()
    {
        public Guid InstanceId = default;

        public P Parameters = new P();
    }
}
