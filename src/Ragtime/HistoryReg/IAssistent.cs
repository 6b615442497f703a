/*
 * Generic helper contract that updates last values from a sequence of M records.
 */
using System.Collections.Generic;

namespace Ragtime.HistoryReg
{
	public interface IAssistent<M>
	{
		void UpdateLastValues(IEnumerable<M> records);
	}
}
