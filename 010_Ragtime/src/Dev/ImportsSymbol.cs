using Ragtime.Templating;
using Ragtime.Templating.Аpi;
using System.Linq.Expressions;
using Ragtime.Dev.Templating.Symbols;
using Ragtime.Templating.Model;

namespace Ragtime.Dev
{
	public class ImportsSymbol: Templating.Symbol
	{
		public ImportsSymbol()
		{
			// The key depends only on a constant, so all instances share one key.
			Key = Ragtime.Utils.MurmurString(new ByteArrayBuilder().Append("Ts.Imports").Build());
		}
		public override string Key { get; }
	}
}
