/*
 * Template symbol for an import of one name from one module, keyed by a MurmurString hash of a
 * fixed prefix, the name and the module.
 */
using System.Linq.Expressions;

namespace Ragtime.Dev
{
	public class ImportSymbol: Templating.Symbol
	{
		public ImportSymbol(string module, string name)
      {
        Name=name;
        Module=module;
			Key = Ragtime.Utils.MurmurString(new ByteArrayBuilder().Append("Ts.Import:").Append(Name).Append('-').Append(Module).Build());
		}
		public override string Key { get; }
		public readonly string Name;
		public readonly string Module;
	}
}
