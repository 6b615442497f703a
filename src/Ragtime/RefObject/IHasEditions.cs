/*
 * Edition support: an edition counter, a draft reference and flags, the edition's creation time
 * and user, and NewEdition and DeleteEdition, which returns an IRefObject.
 */
using System;

namespace Ragtime.RefObject
{
	public interface IHasEditions
	{
		Guid Ref { get; }
		void NewEdition();
		IRefObject DeleteEdition();

		int Edition { get; set; }
		Guid DraftRef { get; set; }
		bool HasDraft { get; set; }
		bool IsOldEdition { get; set; }
		DateTimeOffset CreateEditionDate { get; set; }
		Guid CreateEditionUserRef { get; set; }
	}
}
