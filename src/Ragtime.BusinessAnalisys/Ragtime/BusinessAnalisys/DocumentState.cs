/*
 * Declares the state model of a document as two enums, one of states and one of transitions, which
 * the metadata attributes tie to the Document type's StateModel items.
 */
using Ragtime.Metadata;
using Ragtime.BusinessAnalisys.Schema;

namespace Ragtime.BusinessAnalisys
{
    [MetadataLocation("Ragtime.BusinessAnalisys", "Ragtime.BusinessAnalisys.Document", "Ragtime.BusinessAnalisys.Document", "C:\\Work\\Ragtime\\Ragtime.PG\\Main\\BusinessAnalisys\\Ragtime.BusinessAnalisys\\Src\\Document\\Document.metadata")]
    [MetadataItem(typeof(Document), "112ce939-b93a-fd25-3b7c-5beebfe2ea60", "StateModel.StateEnum")]
    [MetadataAttribute(typeof(Document), "StateModel.StateEnum", false)]
    public enum DocumentState
    {
        /// <summary>
        /// Implicit numbering from zero gives Draft 0, Project 1, Loaded 2, Actual 3, Invalid 4.
        /// </summary>
        Draft,
        Project,
        Loaded,
        Actual,
        Invalid,
    }
    [MetadataLocation("Ragtime.BusinessAnalisys", "Ragtime.BusinessAnalisys.Document", "Ragtime.BusinessAnalisys.Document", "C:\\Work\\Ragtime\\Ragtime.PG\\Main\\BusinessAnalisys\\Ragtime.BusinessAnalisys\\Src\\Document\\Document.metadata")]
    [MetadataItem(typeof(Document), "b283f184-b5e4-dca3-0191-794af2f516d0", "StateModel.TransitionEnum")]
    [MetadataAttribute(typeof(Document), "StateModel.TransitionEnum", false)]
    public enum DocumentTransition
    {
        /// <summary>
        /// Values run from MakeReady 0 to BackToDraft 8 in declaration order, so inserting a member
        /// shifts all later values.
        /// </summary>
        MakeReady,
        Load,
        MakeProjectValid,
        MakeProjectInvalid,
        MakeProjectDraft,
        MakeLoadedValid,
        MakeLoadedInvalid,
        MakeInvalidValid,
        BackToDraft,
    }
}
