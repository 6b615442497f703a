/*
 * Builds the full-text LookupText from Presentation, clearing it on MakeNew and rebuilding it on
 * every Complete.
 */
using System.Linq.Expressions;
using Ragtime;
using Ragtime.RefObject;
using Ragtime.BusinessAnalisys;

namespace Ragtime.BusinessAnalisys
{
    public partial class BusinessProcess
    {
        public void GenerateLookupText()
        {
            var fulltext = new FullTextBuilder();
            fulltext.Add( Presentation );
            LookupText = fulltext.Build();
        }

        [Runtime.Init]
        public static void ΞFullTextLookupInitΞ()
        {
            // Both handlers are tagged FullText and name Presentation, the tag under which
            // ΞPresentationInitΞ registers GeneratePresentation.
            OnMakeNew.Add( ( e, sourceRef ) => e.LookupText = null, "FullText", new[] { "Presentation" } );
            OnComplete.Add( e =>
            {
                e.GenerateLookupText();
            }, "FullText", new[] { "Presentation" } );
        }
    }
}
