/*
 * Defines DocActionType in the Main_0184_BA and Main_0187_BA namespaces with the same four
 * members, metadata attributes and metadata item Guid. The two are distinct types, so code in one
 * namespace can pass its value to the other only through a cast via the underlying number.
 */
namespace Main_0184_BA.Ragtime.BusinessAnalisys
{
    [global::Ragtime.Metadata.Metadata("H4sIAAAAAAAACnXPT07CQBQG8KtM3r5AEVpJ2hKgLFzgwqD7sYxkknZKOtTIzj8xGjcs3SnxBGpogiHIFd6cxCs4FaNEcDGLmbzvN9/7mC+d+lkUklOWSB4LF8xCCQgTQdzjou9COjwxdqHuOW2RRmSv50KlVC1bpl81bNuyjEqtZhlNy27pa9v3Tdsqm34LyD6NmBzQgLlwQPtDHrFCM5VcMCkbgoZcjuRqyAU/DhrBUH/eHQ0YeM4hJy06yB9cwCec4ZLgFDN8UxfqEl9xpsZAiqtGHRYds+Qb6lCR0hDW0hN1pW5wge+YATmiYaqn9Hrbwt2ECsnz3DrwiJk61+daE9MfwtxO+CwIaUL/Gg/4ou7UWDef6y0WeqHfMuV/yrAk4mJDusdnrehG6nZD2vmSijnlfQK1jgmK1gEAAA==", false)]
    [global::Ragtime.Metadata.MetadataLocation(
        "Ragtime.BusinessAnalisys",
        "Ragtime.BusinessAnalisys.DocActionType",
        "Ragtime.BusinessAnalisys.DocActionType", null
    )]
    [global::Ragtime.Metadata.MetadataItem(typeof(DocActionType), "405261d5-7766-4996-b67c-77edd17621dc", "")]
    public enum DocActionType
    {
        /// <summary>
        /// The explicit values 0 to 3 keep each name's number stable; adding a member to only one
        /// copy would let the same number mean different things in the two namespaces.
        /// </summary>
        Manual = 0,

        Transition = 1,

        Declaration = 2,

        Termination = 3,
    }
}

namespace Main_0187_BA.Ragtime.BusinessAnalisys
{
    /// <summary>
    /// Member-for-member copy of the Main_0184_BA enum.
    /// </summary>
    [global::Ragtime.Metadata.Metadata("H4sIAAAAAAAACnXPT07CQBQG8KtM3r5AEVpJ2hKgLFzgwqD7sYxkknZKOtTIzj8xGjcs3SnxBGpogiHIFd6cxCs4FaNEcDGLmbzvN9/7mC+d+lkUklOWSB4LF8xCCQgTQdzjou9COjwxdqHuOW2RRmSv50KlVC1bpl81bNuyjEqtZhlNy27pa9v3Tdsqm34LyD6NmBzQgLlwQPtDHrFCM5VcMCkbgoZcjuRqyAU/DhrBUH/eHQ0YeM4hJy06yB9cwCec4ZLgFDN8UxfqEl9xpsZAiqtGHRYds+Qb6lCR0hDW0hN1pW5wge+YATmiYaqn9Hrbwt2ECsnz3DrwiJk61+daE9MfwtxO+CwIaUL/Gg/4ou7UWDef6y0WeqHfMuV/yrAk4mJDusdnrehG6nZD2vmSijnlfQK1jgmK1gEAAA==", false)]
    [global::Ragtime.Metadata.MetadataLocation(
        "Ragtime.BusinessAnalisys",
        "Ragtime.BusinessAnalisys.DocActionType",
        "Ragtime.BusinessAnalisys.DocActionType", null
    )]
    [global::Ragtime.Metadata.MetadataItem(typeof(DocActionType), "405261d5-7766-4996-b67c-77edd17621dc", "")]
    public enum DocActionType
    {
        Manual = 0,

        Transition = 1,

        Declaration = 2,

        Termination = 3,
    }
}
