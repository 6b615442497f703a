using System;
using System.Collections.Generic;
using System.Net;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Ragtime.DataService
{
    /// <summary>
    /// One data service request: the parsed request object, the writer of the answer object (event
    /// subscribers add top-level properties to it), and what is known about the client.
    /// </summary>
    public class Context
    {
        private static readonly AsyncLocal<Context> _Current = new AsyncLocal<Context>();

        /// <summary>The request being served by the current flow, or null outside a request.</summary>
        public static Context Current
        {
            get => _Current.Value;
            set => _Current.Value = value;
        }

        public Context(JObject request, JsonWriter response, Uri url, IPAddress ip)
        {
            Request = request ?? new JObject();
            Response = response;
            Url = url;
            IP = ip;
            AppInstanceId = (Request["appInstanceId"] as JValue)?.Value?.ToString();
            // The client's offset from UTC in minutes ("offset"); without it the server's own offset.
            var offset = Request["offset"];
            Offset = offset != null && (offset.Type == JTokenType.Integer || offset.Type == JTokenType.Float)
                && Math.Abs((double)offset) <= 14 * 60
                ? TimeSpan.FromMinutes(Math.Round((double)offset))
                : DateTimeOffset.Now.Offset;
        }

        public readonly Guid Id = Guid.NewGuid();
        public readonly JObject Request;
        public readonly JsonWriter Response;
        public readonly Uri Url;
        public readonly IPAddress IP;
        public readonly string AppInstanceId;
        public readonly TimeSpan Offset;
        public readonly Serializer Serializer = new Serializer();
        public readonly Dictionary<string, object> Tags = new Dictionary<string, object>();

        /// <summary>The current time at the client's offset.</summary>
        public DateTimeOffset Now => DateTimeOffset.UtcNow.ToOffset(Offset);

        /// <summary>The moment to stamp records with: the client's now, or the server's outside a request.</summary>
        public static DateTimeOffset GetMoment() => Current?.Now ?? DateTimeOffset.Now;
    }
}
