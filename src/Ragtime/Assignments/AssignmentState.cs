using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Ragtime.Metadata;
using ExtendedProperties = System.Collections.Generic.IReadOnlyDictionary<string, object>;
namespace Ragtime.Assignments
{
	/// <summary>
	/// Состояния задания
	/// </summary>
	[MetadataAttribute(typeof(Assignment), "StateModel.StateEnum", false)]
	[MetadataLocation("Ragtime", "Ragtime.Assignments.Assignment", "Ragtime.Assignments.Assignment", @"C:\Work\Ragtime\Ragtime.PG\Main\Ragtime\Src\Assignments\Assignment.metadata")]
	[MetadataItem(typeof(Assignment), "411ed5aa-546e-47bd-0b7e-17b39202cae9", "StateModel.StateEnum")]
	public enum AssignmentState
	{
		/// <summary>
		/// Подготовка
		/// </summary>
		Draft = 0,
		/// <summary>
		/// Создано
		/// </summary>
		Created = 1,
		/// <summary>
		/// Принято к исполнению
		/// </summary>
		Accepted = 2,
		/// <summary>
		/// Отклонено
		/// </summary>
		Rejected = 3,
		/// <summary>
		/// Исполнено
		/// </summary>
		Executed = 4
	}
}
