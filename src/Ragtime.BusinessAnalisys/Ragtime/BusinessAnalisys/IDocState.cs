/*
 * Describes, read-only, the state of a named instance of a document type, including whether it is
 * terminated.
 */
using Ragtime.BusinessAnalisys.Schema;

namespace Ragtime.BusinessAnalisys
{
    using System;

    public interface IDocState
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
        Document.StateModelState
            State
        {
            get;
        }
        string
            InstanceName
        {
            get;
        }
        Boolean
            Terminated
        {
            get;
        }
        /// <summary>
        /// Integer counterpart to the ActionN of the state; nothing here constrains its range.
        /// </summary>
        int
            ActionN
        {
            get;
        }
    }
}
