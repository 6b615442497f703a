/*
 * Info register record contract whose only member returns its InfoReg metadata.
 */
using Ragtime.Metadata;

namespace Ragtime.InfoReg
{
	public interface IItem
	{
		Ragtime.Metadata.InfoReg GetMetadata();
	}
}
