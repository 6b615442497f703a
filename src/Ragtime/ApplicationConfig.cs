/*
 * Application settings for wallpaper and the start screen, read from the current configuration's
 * section on first Get and cached after that.
 */
using System.Reflection.Emit;
using System.Runtime.Serialization.Json;
using System.Security.Principal;

namespace Ragtime
{
    public class ApplicationConfig : Application.Config
    {
        static ApplicationConfig _Config;
        public static new ApplicationConfig Get() => Utils.Cached(ref _Config, () => Configuration.Current.Get<ApplicationConfig>(Section));

        public string Wallpaper { get; set; }
        public string WallpaperStyle { get; set; }
        public bool DisableStartScreen { get; set; }
    }
}
