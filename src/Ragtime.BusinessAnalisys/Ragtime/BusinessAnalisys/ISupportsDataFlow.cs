/*
 * Exposes a data flow as four read-only lists: incoming, result and outgoing document states, plus
 * the document actions.
 */
using System.Collections.Generic;

namespace Ragtime.BusinessAnalisys
{
    public interface ISupportsDataFlow
    {
        IReadOnlyList<IDocState>
            InData
        {
            get;
        }
        IReadOnlyList<IDocAction>
            DocActions
        {
            get;
        }
        IReadOnlyList<IDocState>
            ResultData
        {
            get;
        }
        IReadOnlyList<IDocState>
            OutData
        {
            get;
        }
    }
}
