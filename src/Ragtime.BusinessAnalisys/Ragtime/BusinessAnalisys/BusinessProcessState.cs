/*
 * Declares the state model of a business process as two enums, one of states and one of
 * transitions; the metadata attributes tie each enum to the BusinessProcess type and to its
 * StateModel.StateEnum or StateModel.TransitionEnum item.
 */
using Ragtime.Metadata;
using Ragtime.BusinessAnalisys.Schema;

namespace Ragtime.BusinessAnalisys
{
    [MetadataLocation("Ragtime.BusinessAnalisys", "Ragtime.BusinessAnalisys.BusinessProcess", "Ragtime.BusinessAnalisys.BusinessProcess", "C:\\Work\\Ragtime\\Ragtime.PG\\Main\\BusinessAnalisys\\Ragtime.BusinessAnalisys\\Src\\BusinessProcess\\BusinessProcess.metadata")]
    [MetadataItem(typeof(BusinessProcess), "bc761978-9956-25fb-1122-e4b593083d48", "StateModel.StateEnum")]
    [MetadataAttribute(typeof(BusinessProcess), "StateModel.StateEnum", false)]
    public enum BusinessProcessState
    {
        /// <summary>
        /// Members are numbered implicitly from zero: Draft 0, Project 1, Ready 2, Actual 3,
        /// Invalid 4.
        /// </summary>
        Draft,
        Project,
        Ready,
        Actual,
        Invalid,
    }
    [MetadataLocation("Ragtime.BusinessAnalisys", "Ragtime.BusinessAnalisys.BusinessProcess", "Ragtime.BusinessAnalisys.BusinessProcess", "C:\\Work\\Ragtime\\Ragtime.PG\\Main\\BusinessAnalisys\\Ragtime.BusinessAnalisys\\Src\\BusinessProcess\\BusinessProcess.metadata")]
    [MetadataItem(typeof(BusinessProcess), "abe944b0-2277-023e-c56f-de28cb762fcb", "StateModel.TransitionEnum")]
    [MetadataAttribute(typeof(BusinessProcess), "StateModel.TransitionEnum", false)]
    public enum BusinessProcessTransition
    {
        /// <summary>
        /// Numbered in declaration order from MakeDraftReady 0 to BackToProject 8; a member
        /// inserted mid-list renumbers every one after it.
        /// </summary>
        MakeDraftReady,
        MakeDraftProject,
        MakeProjectReady,
        MakeProjectInvalid,
        MakeProjectDraft,
        MakeActual,
        MakeReadyDraft,
        MakeInvalidValid,
        BackToProject,
    }
}
