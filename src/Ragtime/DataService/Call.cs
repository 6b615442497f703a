using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using Ragtime.Serialization;

namespace Ragtime.DataService
{
    /// <summary>
    /// One call of a request: its parameters and "this" as sent, and the result and "this" to send
    /// back.
    /// </summary>
    public class Call
    {
        public Call(Context context, string service, string method, JObject @params, JToken @this, bool useDb, string dbName)
        {
            Context = context;
            Service = service;
            Method = method;
            Params = @params ?? new JObject();
            This = @this;
            UseDb = useDb;
            DbName = dbName;
        }

        public readonly Context Context;
        public readonly string Service;
        public readonly string Method;
        public readonly JObject Params;
        public readonly JToken This;
        /// <summary>Whether the call runs in a database scope (opened by a BeforeCall subscriber).</summary>
        public readonly bool UseDb;
        /// <summary>The database to use; null means the main one.</summary>
        public readonly string DbName;
        public readonly Dictionary<string, object> Tags = new Dictionary<string, object>();

        public bool HasResult { get; private set; }
        public object Result { get; private set; }
        public SerializerSettings ResultSettings { get; private set; }
        public bool HasNewThis { get; private set; }
        public object NewThis { get; private set; }

        // ---------- Parameters

        public T GetParam<T>(string name) => (T)GetParam(name, typeof(T));

        public object GetParam(string name, Type type)
        {
            if (!Params.TryGetValue(name, out var token))
                throw new OperationError("3C1B7E5A90D2", $"{Service}.{Method}: parameter not given: {name}");
            return Context.Serializer.GetValue(token, type);
        }

        public T TryGetParam<T>(string name) => Context.Serializer.TryGetValue<T>(Params, name);

        public T TryGetParam<T>(string name, T defaultValue) => HasParam(name) ? TryGetParam<T>(name) : defaultValue;

        public T TryGetParam<T>(string name, Func<T> defaultValue) => HasParam(name) ? TryGetParam<T>(name) : defaultValue();

        public object TryGetParam(string name, Type type) => Context.Serializer.TryGetValue(Params, name, type);

        /// <summary>Whether the parameter is given with a value other than null.</summary>
        public bool HasParam(string name) =>
            Params.TryGetValue(name, out var token) && token.Type != JTokenType.Null && token.Type != JTokenType.Undefined;

        // ---------- This

        public T GetThis<T>() => (T)GetThis(typeof(T));

        public object GetThis(Type type) => Context.Serializer.GetValue(This, type);

        /// <summary>Sends the (changed) object back as "this" of the call's answer.</summary>
        public void SetThis(object value)
        {
            NewThis = value;
            HasNewThis = true;
        }

        // ---------- Result

        public void SetResult(object value) => SetResult(value, null);

        /// <summary>Sets the result; presentations = false leaves out the presentations of the refs in it.</summary>
        public void SetResult(object value, bool presentations) =>
            SetResult(value, new SerializerSettings(presentations: presentations));

        public void SetResult(object value, SerializerSettings settings)
        {
            Result = value;
            ResultSettings = settings;
            HasResult = true;
        }
    }
}
