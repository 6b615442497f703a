/*
 * Reads the documentation settings section into a Config once and caches it; Books limits which
 * books are served.
 */
namespace Ragtime.Doc;




public class Config
{
    public const string Section = "ragtime:documentation";



    private static Config _Config;
    public static Config Get() => Ragtime.Utils.Cached(ref _Config, () => Ragtime.Configuration.Current.Get<Config>(Section));


    public string Title { get; set; }

    public string Icon { get; set; }

    public string Logo { get; set; }

    public string[] Books { get; set; }
}
