/*
 * Carries a handler's seed and per-part counts, serialized as seedDto and counts.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Ragtime.EntityCloud
{
    public class HeadDto
    {
        [JsonProperty("seedDto")]
        public object Seed;

        [JsonProperty("counts")]
        public Dictionary<string, int> Counts;
    }
}
