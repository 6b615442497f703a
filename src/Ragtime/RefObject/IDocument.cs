/*
 * Document header fields: a string document number and a document date.
 */
using System;

namespace Ragtime.RefObject
{
	public interface IDocument
	{
		string DocNo { get; set; }
		DateTime DocDate { get; set; }
	}
}
