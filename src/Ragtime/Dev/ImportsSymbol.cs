/*
 * Template symbol whose key is hashed from a constant string, so every instance has the same key.
 */
using System.Linq.Expressions;

namespace Ragtime.Dev
{
	public class ImportsSymbol: Templating.Symbol
	{
		public ImportsSymbol()
		{
			Key = Ragtime.Utils.MurmurString(new ByteArrayBuilder().Append("Ts.Imports").Build());
		}
		public override string Key { get; }
	}
}
