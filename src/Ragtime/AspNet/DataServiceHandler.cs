// Wire format of the data service (POST, JSON, UTF-8):
//
//   request:  {"user": "<token from Ragtime.Security.User.Login, or null>",
//              "appInstanceId": "<id of the client instance, optional>",
//              "offset": <client's offset from UTC in minutes, optional>,
//              "calls": [{"service": "Ragtime.Application", "method": "GetConfig",
//                         "params": {...by name...}, "this": <object, optional>, "db": "<db name, optional>"}]}
//   answer:   {"authenticated": true|false, "dbUnderMaintenance": false, ...properties of the event subscribers...,
//              "results": [{"result": <value, if set>, "this": <object, if sent back>}
//                          | {"error": {"message": "...", "errorId": "..."}}]}
//
// Calls run in order; a failing call gives its error entry and the next calls still run. A request
// that fails as a whole (bad JSON, a failing hook) answers {"error": {...}}.
using System;
using System.IO;
using System.Net;
using System.Reflection;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Http.Extensions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Ragtime.DataService;

namespace Ragtime.AspNet
{
    /// <summary>
    /// Serves the data service: runs the calls of a request between the events of
    /// Ragtime.DataService.Service and writes one JSON answer.
    /// </summary>
    public class DataServiceHandler
    {
        public readonly PathString Path = new PathString("/ragtime/data");

        public void Use(IApplicationBuilder app)
        {
            app.Run(Handle);
        }

        private async Task Handle(HttpContext http)
        {
            if (!HttpMethods.IsPost(http.Request.Method))
            {
                http.Response.StatusCode = StatusCodes.Status405MethodNotAllowed;
                return;
            }

            JObject request;
            try
            {
                using (var reader = new StreamReader(http.Request.Body))
                using (var json = new JsonTextReader(new StringReader(await reader.ReadToEndAsync())) { DateParseHandling = DateParseHandling.None })
                    request = (JObject)JToken.ReadFrom(json);
            }
            catch (Exception e)
            {
                http.Response.StatusCode = StatusCodes.Status400BadRequest;
                await WriteAnswer(http, w => WriteError(w, "error", new OperationError("9A41D6E0B3C5", "Bad request: " + e.Message)));
                return;
            }

            var url = new Uri(http.Request.GetDisplayUrl());
            var ip = http.Connection.RemoteIpAddress;
            // The calls run on a thread of their own so that Context.Current and the database
            // scopes (async-local) stay theirs, and synchronous database work holds no request thread.
            var answer = await Task.Run(() => Run(request, url, ip));
            await WriteAnswer(http, answer);
        }

        private static string Run(JObject request, Uri url, IPAddress ip)
        {
            using (var text = new StringWriter())
            {
                using (var w = new JsonTextWriter(text))
                {
                    w.WriteStartObject();
                    var context = new Context(request, w, url, ip);
                    Context.Current = context;
                    try
                    {
                        Ragtime.Application.Alive(context.AppInstanceId);
                        Service.RaiseOnAuthenticate(context);
                        Service.RaiseBeforeRequest(context);
                        Service.RaiseBeforeCalls(context);

                        w.WritePropertyName("results");
                        w.WriteStartArray();
                        if (request["calls"] is JArray calls)
                            foreach (var item in calls)
                                RunCall(context, item as JObject ?? new JObject());
                        w.WriteEndArray();
                    }
                    catch (Exception e)
                    {
                        CloseToObject(w);
                        WriteError(w, "error", e);
                    }
                    finally
                    {
                        try
                        {
                            Service.RaiseAfterRequest(context);
                        }
                        catch (Exception e)
                        {
                            CloseToObject(w);
                            WriteError(w, "afterRequestError", e);
                        }
                        Context.Current = null;
                    }
                    CloseToObject(w);
                    w.WriteEndObject();
                }
                return text.ToString();
            }
        }

        /// <summary>
        /// One call: BeforeCall (which opens the database scope when the method uses one), the
        /// method, the serialization of its result (still inside the scope), AfterCall.
        /// </summary>
        private static void RunCall(Context context, JObject item)
        {
            var w = context.Response;
            var service = Text(item["service"]);
            var method = Text(item["method"]);
            if (!Service.TryGetMethod(service, method, out var entry))
            {
                w.WriteStartObject();
                WriteError(w, "error", new OperationError("4E7B1F0A2C93", $"Unknown data service method: {service}.{method}"));
                w.WriteEndObject();
                return;
            }

            var call = new Call(context, service, method, item["params"] as JObject, item["this"], entry.UseDb, Text(item["db"]));
            string result = null, @this = null;
            Exception error = null;
            try
            {
                Service.RaiseBeforeCall(call);
                entry.Invoke(call);
                if (call.HasResult)
                    result = context.Serializer.Serialize(call.Result, call.ResultSettings);
                if (call.HasNewThis)
                    @this = context.Serializer.Serialize(call.NewThis, null);
            }
            catch (Exception e)
            {
                error = e;
            }
            finally
            {
                try
                {
                    Service.RaiseAfterCall(call);
                }
                catch (Exception e)
                {
                    error = error ?? e;
                }
            }

            w.WriteStartObject();
            if (error != null)
                WriteError(w, "error", error);
            else
            {
                if (result != null)
                {
                    w.WritePropertyName("result");
                    w.WriteRawValue(result);
                }
                if (@this != null)
                {
                    w.WritePropertyName("this");
                    w.WriteRawValue(@this);
                }
            }
            w.WriteEndObject();
        }

        private static string Text(JToken token) => (token as JValue)?.Value?.ToString();

        private static void WriteError(JsonWriter w, string property, Exception e)
        {
            while (e is TargetInvocationException && e.InnerException != null)
                e = e.InnerException;
            if (e is AggregateException a && a.InnerExceptions.Count == 1)
                e = a.InnerException;

            w.WritePropertyName(property);
            w.WriteStartObject();
            w.WritePropertyName("message");
            w.WriteValue(e.Message);
            var errorId = (e as ApplicationError)?.ErrorId ?? (e as OperationError)?.ErrorId;
            if (errorId != null)
            {
                w.WritePropertyName("errorId");
                w.WriteValue(errorId);
            }
            w.WriteEndObject();
        }

        /// <summary>
        /// After a failure midway, ends what is left open at the top of the answer: a property
        /// without value (a hook that failed while writing) or the results array.
        /// </summary>
        private static void CloseToObject(JsonWriter w)
        {
            if (w.WriteState == WriteState.Property)
                w.WriteNull();
            if (w.WriteState == WriteState.Array)
                w.WriteEndArray();
        }

        private static Task WriteAnswer(HttpContext http, Action<JsonWriter> write)
        {
            using (var text = new StringWriter())
            {
                using (var w = new JsonTextWriter(text))
                {
                    w.WriteStartObject();
                    write(w);
                    w.WriteEndObject();
                }
                return WriteAnswer(http, text.ToString());
            }
        }

        private static async Task WriteAnswer(HttpContext http, string answer)
        {
            http.Response.ContentType = "application/json; charset=utf-8";
            await http.Response.WriteAsync(answer);
        }
    }
}
