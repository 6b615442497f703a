/*
 * Lists the transitions of the Assignment state model, numbered from 0 (Create) to 6
 * (CancelExecute); the attributes link it to the Assignment type's StateModel.TransitionEnum
 * metadata item.
 */
using System.CodeDom.Compiler;
using Ragtime.Metadata;

namespace Ragtime.Assignments
{
	[MetadataAttribute(typeof(Assignment), "StateModel.TransitionEnum", false)]
	[MetadataItem(typeof(Assignment), "7d97389f-77c8-ad38-70e3-70abc783521d", "StateModel.TransitionEnum")]
	[MetadataLocation("Ragtime", "Ragtime.Assignments.Assignment", "Ragtime.Assignments.Assignment", @"C:\Work\Ragtime\Ragtime.PG\Main\Ragtime\Src\Assignments\Assignment.metadata")]
	public enum AssignmentTransition
	{
		Create,
		Accept,
		Reject,
		Execute,
		CancelCreate,
		CancelAccept,
		CancelExecute
	}
}
