/*
 * Read-only storage settings: a name, a stored flag, and a nullable default-nullability setting.
 */
namespace Ragtime.Metadata
{
    public interface ITableStorage
    {
        string Name    { get; }
        bool   Stored  { get; }

        bool? DefaultCanBeNull { get; }
    }
}
