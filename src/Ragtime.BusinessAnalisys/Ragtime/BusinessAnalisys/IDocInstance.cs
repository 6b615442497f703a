/*
 * Identifies a document instance by a document type reference and a name.
 */
using System;

namespace Ragtime.BusinessAnalisys
{
    public interface IDocInstance
    {
        Guid
            DocTypeRef
        {
            get;
        }
        string
            InstanceName
        {
            get;
        }
    }
}
