/*
 * Analyze returns nothing, so its findings can surface only through Terminals, StartEvents and
 * EndEvents.
 */
using System.Collections.Generic;

namespace Ragtime.BusinessAnalisys.Schema
{
    public interface IAnalyzer
    {
        void
            Analyze
            ();

        /// <summary>
        /// A plain enumerable, unlike the two indexed lists.
        /// </summary>
        IEnumerable<IElement>
            Terminals
        {
            get;
        }

        IReadOnlyList<IElement>
            StartEvents
        {
            get;
        }

        IReadOnlyList<IElement>
            EndEvents
        {
            get;
        }
    }
}
