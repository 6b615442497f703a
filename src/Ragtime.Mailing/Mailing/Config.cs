/*
 * Reads mailing settings from the ragtime:mailing configuration section; Disabled stays false
 * unless configured otherwise.
 */
using Ragtime.Metadata;
using Ragtime.Serialization;

namespace Ragtime.Mailing
{
    public class Config
    {
        public const string Section = "ragtime:mailing";
        public static Config Get() => Configuration.Current.Get<Config>(Section);

        public bool Disabled { get; set; } = false;
        
    }
}
