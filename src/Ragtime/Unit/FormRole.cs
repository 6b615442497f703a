/*
 * Enumerates form roles; None is zero, the enum's default value.
 */
namespace Ragtime.Unit
{
    public enum FormRole
    {
        None = 0,
        Item = 1,
        List = 2,
        Lookup = 3,
        Folder = 4
    }
}
