/*
 * Immutable options read by the serialization service and its converters; the constructor fixes
 * every field, and its defaults describe the common case.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using System;
using System.Collections.Generic;

namespace Ragtime.Serialization
{
    public class SerializerSettings
    {
        /// <summary>
        /// Service.Explore runs its exploring pass only when Presentations is true and Direct is
        /// false.
        /// </summary>
        public readonly Boolean Direct;
        public readonly Boolean Presentations;
        public readonly SerializationDepth Depth;
        public readonly Boolean Internal;
        public readonly Boolean Readonly;
        /// <summary>
        /// A DateConverter matches these settings only when its own UseClientOffset is equal.
        /// </summary>
        public readonly Boolean UseClientOffset;
        /// <summary>
        /// Indents output only in Service.Serialize(value, settings), the overload that returns a
        /// string.
        /// </summary>
        public readonly Boolean PrettyLook;
        /// <summary>
        /// This field and the next two are copied onto each JsonSerializer built by
        /// Service.GetSerializer.
        /// </summary>
        public readonly TypeNameHandling TypeNameHandling;
        public readonly NullValueHandling NullValueHandling;
        public readonly ITraceWriter TraceWriter;
        public readonly ISet<Guid> Ignore;

        public SerializerSettings(
            Boolean direct = false,
            Boolean presentations = true,
            SerializationDepth depth = SerializationDepth.Full,
            Boolean @internal = false,
            Boolean @readonly = false,
            Boolean useClientOffset = true,
            Boolean prettyLook = false,
            TypeNameHandling typeNameHandling = TypeNameHandling.None,
            ITraceWriter traceWriter = null,
            NullValueHandling nullValueHandling = NullValueHandling.Include,
            IEnumerable<Guid> ignore = null)
        {
            Direct = direct;
            Presentations = presentations;
            Depth = depth;
            Internal = @internal;
            Readonly = @readonly;
            UseClientOffset = useClientOffset;
            PrettyLook = prettyLook;
            TypeNameHandling = typeNameHandling;
            NullValueHandling = nullValueHandling;
            TraceWriter = traceWriter;
            // Copied into a fresh set, so a null argument becomes empty and duplicates collapse.
            // Later changes to the caller's sequence do not reach it.
            Ignore = new HashSet<Guid>(ignore ?? new Guid[0]);
        }
    }
}
