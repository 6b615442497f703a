/*
 * Delegates for info register events: one takes a filter for deletes, the other records for
 * writes.
 */
using System.Collections.Generic;

namespace Ragtime.InfoReg
{
	public delegate void DeleteEventHandler<F>(F filter) where F : class;
	public delegate void WriteEventHandler<V>(IEnumerable<V> records) where V : class;
}
