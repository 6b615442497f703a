/*
 * Writes a plain C# model of a table-like entity for code analysis. For each entity it writes
 * metadata attributes, then a partial class with auto-properties, and nests child entities
 * recursively. A class that extends another gets a BaseΞ field of the base type.
 */
using System.Linq;
using System.Runtime.CompilerServices;
using Ragtime.Metadata;

namespace Ragtime.Dev.TableLike
{
    public class AnalysisBuilder<T>: Dev.BackendBuilder<T> where T : DevObject
    {
        readonly ITableLike _Entity;

        public AnalysisBuilder(CsBuilder<T> owner, ITableLike entity) : base(owner)
        {
            _Entity = entity;
        }
        public override void Run()
        {
            Run(_Entity);
        }
        void Run(ITableLike entity)
        {
            MetadataAttributes(entity as Item, true);
            using (WriteBlock($"public partial class {entity.Name}", " {", "}"))
            {
                if(entity.Extends != null) 
                    WriteLine($"public {entity.Extends} BaseΞ;");
                // Virtual fields are included only when their Type is set explicitly.
                foreach (var field in entity.Fields.Where(f => !f.IsVirtual || f[_=>_.Type].Explicit))
                {
                    WriteLine($"public {field.Type} {field.Name} {{ get; set; }}");
                    // Reference and link fields each get an extra property holding the referenced
                    // or linked value, next to the field itself.
                    if (field.IsReference)
                        WriteLine($"public {field.RefTo.Type} {field.ColName} {{ get; set; }}");
                    else if (field.IsLink)
                        WriteLine($"public {field.LinkTo.Type} {field.LinkTo.Name} {{ get; set; }}");
                }
                foreach (var e in entity.Children) Run(e);
            }
        }
    }
}
