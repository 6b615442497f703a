/*
 * Sends one data-service call as a JSON POST and turns the answer into a typed result or an
 * exception. Call builds a request with the user token, this client's instance id, the local UTC
 * offset in minutes and a one-element calls array, posts it through a shared HttpClient, then
 * reads the first entry of "results". Current must be assigned before generated code reads it, or
 * its getter throws.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Ragtime.DataService
{
    /// <summary>
    /// Calls the data service of a Ragtime server over HTTP, in the wire format described in
    /// Ragtime.AspNet.DataServiceHandler: one call a request.
    /// </summary>
    public class Client
    {
        private static Client _Current;

        /// <summary>The client that generated client code calls through; set it before use.</summary>
        public static Client Current
        {
            get
            {
                OperationError.ThrowIf(_Current == null, "5D0E8B3A1C27", "Ragtime.DataService.Client.Current is not set");
                return _Current;
            }
            set => _Current = value;
        }

        public Client(Uri address, string user = null)
        {
            Address = address;
            User = user;
        }

        /// <summary>Full address of the data service, e.g. http://host:5000/ragtime/data.</summary>
        public readonly Uri Address;
        /// <summary>The user's token (from User.Login), or null for the anonymous user.</summary>
        public string User;
        /// <summary>
        /// A new id for each Client instance, sent as appInstanceId with every request it makes.
        /// </summary>
        public readonly string AppInstanceId = Guid.NewGuid().ToString("N");

        /// <summary>
        /// A single HttpClient shared by every Client instance.
        /// </summary>
        private static readonly HttpClient _Http = new HttpClient();

        public async Task<T> Call<T>(string service, string method, object args)
        {
            // The offset is whole minutes; UTC+05:30 gives 330. Context on the server keeps values
            // up to 840 either way and otherwise uses its own offset.
            var request = new JObject
            {
                ["user"] = User,
                ["appInstanceId"] = AppInstanceId,
                ["offset"] = (int)DateTimeOffset.Now.Offset.TotalMinutes,
                ["calls"] = new JArray(new JObject
                {
                    ["service"] = service,
                    ["method"] = method,
                    ["params"] = args == null ? new JObject() : Parse(Serialization.Service.Serialize(args))
                })
            };

            using (var content = new StringContent(request.ToString(Formatting.None), Encoding.UTF8, "application/json"))
            using (var response = await _Http.PostAsync(Address, content))
            {
                var text = await response.Content.ReadAsStringAsync();
                // A failing status throws here only when the body does not start with "{"; a JSON
                // error body is parsed below so its message and errorId surface instead.
                OperationError.ThrowIf(!response.IsSuccessStatusCode && !text.StartsWith("{"),
                    "0C8F6E2B4D19", () => $"{service}.{method}: HTTP {(int)response.StatusCode}");

                var answer = (JObject)Parse(text);
                // A top-level error is checked before the first call's own error.
                var error = answer["error"] ?? answer["results"]?[0]?["error"];
                if (error != null)
                    throw new ApplicationError((string)error["message"]) { ErrorId = (string)error["errorId"] };

                var result = answer["results"]?[0]?["result"];
                // An absent or JSON null result gives default(T), such as null for a class or 0
                // for int.
                return result == null || result.Type == JTokenType.Null
                    ? default(T)
                    : Serialization.Service.Deserialize<T>(result.ToString(Formatting.None));
            }
        }

        private static JToken Parse(string json)
        {
            // DateParseHandling.None keeps date-like strings as strings, so the Ragtime
            // deserializer decides how dates are read.
            using (var reader = new JsonTextReader(new StringReader(json)) { DateParseHandling = DateParseHandling.None })
                return JToken.ReadFrom(reader);
        }
    }
}
