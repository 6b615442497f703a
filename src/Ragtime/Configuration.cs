/*
 * Holds the process-wide configuration, built from a builder by Set, and hands out typed sections
 * from it.
 */
using Microsoft.Extensions.Configuration;

namespace Ragtime
{
    public class Configuration
    {
        public static Configuration? Current { get; private set; }

        public static void Set(IConfigurationBuilder builder)
        {
            Current = new Configuration { _Data = builder.Build() };
        }

        // ----------

        private IConfiguration _Data;

        public IConfiguration Data => _Data;

        /// <summary>
        /// A missing section yields a new T with default values instead of null.
        /// </summary>
        public T Get<T>(string section) where T: class, new()
        {
            var value = _Data.GetSection(section).Get<T>();
            if (value == null)
                value = new T();
            return value;
        }
    }
}
