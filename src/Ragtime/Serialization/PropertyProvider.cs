using System.Collections.Generic;
using Newtonsoft.Json.Serialization;
using Ragtime.Metadata;

namespace Ragtime.Serialization
{
    /// <summary>
    /// Adds extra JSON properties to the contract of every type described by table metadata, for
    /// the given settings. Registered with Service.RegisterPropertyProvider; a null result adds
    /// nothing.
    /// </summary>
    public delegate IEnumerable<JsonProperty> PropertyProvider(ITableLike metadata, SerializerSettings settings);
}
