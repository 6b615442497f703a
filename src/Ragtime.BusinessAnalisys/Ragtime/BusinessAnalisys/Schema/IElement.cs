/*
 * Defines a schema element and, for this assembly only, a second interface through which its
 * container and data flow are assigned.
 */
using System.Collections.Generic;
using Ragtime.BusinessAnalisys.Bpmn;
using System;

namespace Ragtime.BusinessAnalisys.Schema
{
    public interface IElement
    {
        string
            Key
        {
            get; set;
        }
        string
            Id
        {
            get;
        }
        string
            Name
        {
            get;
        }
        /// <summary>
        /// A string kept alongside the ElementType in Type.
        /// </summary>
        string
            _Type
        {
            get;
        }
        ElementType
            Type
        {
            get;
        }
        List<Flow>
            InFlows
        {
            get;
        }
        List<Flow>
            OutFlows
        {
            get;
        }
        Guid
            Ref
        {
            get;
        }
        /// <summary>
        /// Unlike the read-only Ref, this reference can be reassigned.
        /// </summary>
        Guid
            OperationRef
        {
            get; set;
        }
        IElement
            Container
        {
            get;
        }
        Role
            Role
        {
            get; set;
        }
    }

    /// <summary>
    /// An implementer of both interfaces lets code in this assembly set Container and the
    /// write-only DataFlow, while through IElement Container stays read-only.
    /// </summary>
    internal interface _IElement
    {
        DataFlow
            DataFlow
        {
            set;
        }
        IElement
            Container
        {
            get; set;
        }
    }
}
