/*
 * Defines the same five-value DocumentState enum in two namespaces; unlike the neighbouring enums,
 * neither copy carries Ragtime metadata attributes.
 */
namespace Main_0183_BA.Ragtime.BusinessAnalisys
{
    public enum DocumentState
    {
        Draft = 0,

        Project = 1,

        Loaded = 2,

        Actual = 3,

        Invalid = 4,
    }
}

namespace Main_0185_BA.Ragtime.BusinessAnalisys
{
    public enum DocumentState
    {
        Draft = 0,

        Project = 1,

        Loaded = 2,

        Actual = 3,

        Invalid = 4,
    }
}
