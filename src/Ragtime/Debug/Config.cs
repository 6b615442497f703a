/*
 * Reads the debug settings from the "ragtime:debug" section once and caches them, so every caller
 * of Get shares one instance. The nested profiling settings expose derived flags, and each of them
 * requires the master Enabled switch. Most areas are on unless opted out, while bulk copy needs an
 * explicit opt-in. Turning Enabled off therefore switches off every area, including the
 * current-user and per-class checks.
 */
using System;
using System.Linq;
using Ragtime.Security;

namespace Ragtime.Debug
{
    //
    // Конфигурация
    //

    public class Config
    {
        public const string Section = "ragtime:debug";
        static Config _Config;

        public static Config Get() => Utils.Cached(ref _Config, () =>
        {
            var config = Configuration.Current.Get<Config>(Section);
            // A missing profiling subsection is replaced with defaults, so callers can read
            // Get().Profiling without a null check.
            config.Profiling = config.Profiling ?? new ProfilingConfig();
            return config;
        });


        //
        // Профилирование
        //

        public ProfilingConfig Profiling { get; set; }

        public class ProfilingConfig
        {
            public bool Enabled { get; set; }

            public bool EnabledForCurrentUser => Enabled && User.Current.Engineer;

            public bool DisableSerialization { get; set; }
            public bool SerializationEnabled => Enabled && !DisableSerialization;

            public bool DisableDatabase { get; set; }
            public bool DatabaseEnabled => Enabled && !DisableDatabase;

            public bool DisableLinq { get; set; }
            public bool LinqEnabled => Enabled && !DisableLinq;

            public bool EnableBulkCopy { get; set; }
            public bool BulkCopyEnabled => Enabled && EnableBulkCopy;

            public bool DisableCompiler { get; set; }
            public bool CompilerEnabled => Enabled && !DisableCompiler;

            public string[] Classes { get; set; }

            /// <summary>
            /// A type counts only when its full name, namespace included, appears in Classes. A
            /// null Classes profiles nothing.
            /// </summary>
            public bool ShouldProfile(Type type) => Enabled && (Classes?.Contains(type.FullName) ?? false);
            public bool ShouldProfile<T>() => ShouldProfile(typeof(T));

            public int LongSeconds { get; set; } = 30;
            public bool EnableImplicit { get; set; }
        }

        //
        // Общий запрет на начальное наполнение БД
        //

        public bool SkipInitContent { get; set; }

        //
        // Общий запрет на запуск повторяющихся заданий
        //

        public bool SkipScheduledJobs { get; set; }
    }
}
