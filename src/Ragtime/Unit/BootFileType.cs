/*
 * Defines the string names for boot file kinds: script, module and CSS.
 */
namespace Ragtime.Unit
{
    public static class BootFileType
    {
        public const string Script = "Script";
        public const string Module = "Module";
        public const string Css = "Css";
    }
}
