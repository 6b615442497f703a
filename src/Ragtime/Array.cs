using System;
using System.Linq;
using LinqToDB;
using LinqToDB.Data;
using LinqToDB.Mapping;
using Newtonsoft.Json;

namespace Ragtime
{
    /// <summary>
    /// Array columns and parameters of T for linq2db. T is an enum (stored as its underlying
    /// integer), a Ref&lt;X&gt; or other RefLike (stored as Guid) or a plain type. Initialize must run
    /// once for each such T before queries use T[] (the generated [Init] methods call it); it
    /// registers on the default mapping schema the conversions between T[] and the column text,
    /// and T[] to DataParameter: array columns are declared NVarChar, so the array is stored as
    /// the JSON array of its stored values (e.g. ["3f2e…","9a01…"] or [1,2]).
    /// </summary>
    public static class Array<T>
    {
        private static readonly object _Lock = new object();
        private static bool _Initialized;

        public static void Initialize()
        {
            lock (_Lock)
            {
                if (_Initialized) return;

                var m = MappingSchema.Default;
                var type = typeof(T);

                if (type.IsEnum)
                {
                    var underlying = System.Enum.GetUnderlyingType(type);
                    if (underlying == typeof(long))
                        Register(m, v => Convert.ToInt64(v), (long v) => (T)System.Enum.ToObject(type, v));
                    else if (underlying == typeof(short) || underlying == typeof(byte) || underlying == typeof(sbyte))
                        Register(m, v => Convert.ToInt16(v), (short v) => (T)System.Enum.ToObject(type, v));
                    else
                        Register(m, v => Convert.ToInt32(v), (int v) => (T)System.Enum.ToObject(type, v));
                }
                else if (typeof(RefLike).IsAssignableFrom(type))
                {
                    // Ref<X> has a constructor taking the Guid.
                    var ctor = type.GetConstructor(new[] { typeof(Guid) });
                    Register(m, v => ((RefLike)v).Value, (Guid g) => (T)ctor.Invoke(new object[] { g }));
                }
                else
                    Register(m, v => v, (T v) => v);

                _Initialized = true;
            }
        }

        private static void Register<S>(MappingSchema m, Func<T, S> toStored, Func<S, T> fromStored)
        {
            m.SetConverter<T[], string>(a => a == null ? null : JsonConvert.SerializeObject(a.Select(toStored)));
            m.SetConverter<string, T[]>(s => string.IsNullOrEmpty(s) ? null : JsonConvert.DeserializeObject<S[]>(s).Select(fromStored).ToArray());
            m.SetConverter<T[], DataParameter>(a => new DataParameter(null, a == null ? null : JsonConvert.SerializeObject(a.Select(toStored)), DataType.NVarChar));
        }
    }
}
