/*
 * History register record: an Id and a period, the owner's reference, type, caption, edition and
 * status name, a transition reference, document number and date, a creation time and user, and a
 * comment, with GetMetadata returning its HistoryReg metadata.
 */
using System;
using Ragtime.Metadata;

namespace Ragtime.HistoryReg
{
	public interface IItem
	{
		Guid Id { get; set; }

		Ragtime.Metadata.HistoryReg GetMetadata();
		DateTime Period { get; set; }
		Guid OwnerRef { get; set; }
		Guid OwnerTypeId { get; set; }
		string OwnerTypeCaption { get; set; }
		int OwnerEdition { get; set; }

		Guid TransitionRef { get; set; }
		string DocNo { get; set; }
		DateTime DocDate { get; set; }
		DateTimeOffset CreateDate { get; set; }
		Guid CreateUserRef { get; set; }
		string Comment { get; set; }

		string OwnerStatusName { get; set; }
	}
}
