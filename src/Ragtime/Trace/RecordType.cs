/*
 * Enumerates trace record kinds, with None as the zero default.
 */
namespace Ragtime.Trace
{
    public enum RecordType
    {
        None = 0,
        Entry = 1,
        Exit = 2,
        Exception = 3,
        Continuation = 4
    }
}
