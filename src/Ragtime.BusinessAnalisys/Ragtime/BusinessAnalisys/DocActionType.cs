using System.CodeDom.Compiler;
using Ragtime.Metadata;

namespace Ragtime.BusinessAnalisys
{
    [GeneratedCode("Ragtime", "0")]
    [MetadataAttribute("H4sIAAAAAAAACnXPT07CQBQG8KtM3r5AEVpJ2hKgLFzgwqD7sYxkknZKOtTIzj8xGjcs3SnxBGpogiHIFd6cxCs4FaNEcDGLmbzvN9/7mC+d+lkUklOWSB4LF8xCCQgTQdzjou9COjwxdqHuOW2RRmSv50KlVC1bpl81bNuyjEqtZhlNy27pa9v3Tdsqm34LyD6NmBzQgLlwQPtDHrFCM5VcMCkbgoZcjuRqyAU/DhrBUH/eHQ0YeM4hJy06yB9cwCec4ZLgFDN8UxfqEl9xpsZAiqtGHRYds+Qb6lCR0hDW0hN1pW5wge+YATmiYaqn9Hrbwt2ECsnz3DrwiJk61+daE9MfwtxO+CwIaUL/Gg/4ou7UWDef6y0WeqHfMuV/yrAk4mJDusdnrehG6nZD2vmSijnlfQK1jgmK1gEAAA==", true)]
    [MetadataLocation("Ragtime.BusinessAnalisys", "Ragtime.BusinessAnalisys.DocActionType", "Ragtime.BusinessAnalisys.DocActionType", "C:\\Work\\Ragtime\\Ragtime.PG\\Main\\BusinessAnalisys\\Ragtime.BusinessAnalisys\\Src\\DataFlow\\DocAction\\DocActionType.metadata")]
    [MetadataItem(typeof(DocActionType), "405261d5-7766-4996-b67c-77edd17621dc", "")]
    public enum DocActionType
    {
        Manual,
        Transition,
        Declaration,
        Termination,
    }
}
