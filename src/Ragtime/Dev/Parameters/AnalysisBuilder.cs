/*
 * Writes a partial class named after a parameter collection. It has an auto-property for each
 * parameter, plus one more for each reference or active link, typed by the referenced or linked
 * type.
 */
using System;
using Ragtime.Metadata;

namespace Ragtime.Dev.Parameters
{
    public class AnalysisBuilder<T> : BackendBuilder<T>
      where T : DevObject
    {
        readonly Parameter.Collection _Parameters;

        public AnalysisBuilder(Ragtime.Dev.CsBuilder<T> owner, Parameter.Collection data)
          : base(owner)
          => _Parameters = data;

        public override void Run()
        {
            using (WriteBlock($@"public partial class {_Parameters.Name}", " {", "}"))
                foreach (var p in _Parameters)
                {
                    WriteLine($@"public {p.Type} {p.Name} {{ get; set; }}");
                    // Reference is checked first, so a parameter flagged both ways gets only the
                    // reference property.
                    if (p.IsReference)
                        WriteLine($@"public {p.RefTo.Type} {p.ColName} {{ get; set; }}");
                    else if (p.IsActiveLink)
                        WriteLine($@"public {p.LinkTo.Type} {p.LinkTo.Name} {{ get; set; }}");
                }
        }
    }
}
