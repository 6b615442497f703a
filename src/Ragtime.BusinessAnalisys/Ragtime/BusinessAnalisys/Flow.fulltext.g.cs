using Ragtime;
using Ragtime.RefObject;
using Ragtime.Metadata;
using Ragtime.Runtime;
using LinqToDB;

namespace Ragtime.BusinessAnalisys
{
	partial class Flow : IHasFulltextLookup
	{
		public void GenerateLookupText()
		{
			var b = new FullTextBuilder();
			b.Add(Presentation);
			LookupText = b.Build();
		}

		[Init]
		public static void ΞFullTextLookupInitΞ()
		{
			OnMakeNew.Add((e, sourceRef) => e.LookupText = null, "FullText", "Presentation");
			OnComplete.Add(e =>
			{
				e.GenerateLookupText();
			}, "FullText", "Presentation");
		}
	}
}
