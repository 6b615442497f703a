/*
 * Describes, read-only, one action applied to a named instance of a document type, with the state
 * and transition it involves.
 */
using Ragtime.BusinessAnalisys.Schema;

namespace Ragtime.BusinessAnalisys
{
    public interface IDocAction
    {
        DocInstanceKey
            Key
        {
            get;
        }
        string
            Description
        {
            get;
        }
        Document
            DocType
        {
            get;
        }
        string
            InstanceName
        {
            get;
        }
        /// <summary>
        /// State and Transition use types nested in Document, not the DocumentState and
        /// DocumentTransition enums.
        /// </summary>
        Document.StateModelState
            State
        {
            get;
        }
        Document.StateModelTransition
            Transition
        {
            get;
        }
        bool
            Scan
        {
            get;
        }
    }
}
