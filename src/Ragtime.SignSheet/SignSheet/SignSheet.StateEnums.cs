using Ragtime;
using Ragtime.Metadata;
using Ragtime.Security;

namespace Ragtime.SignSheet
{
	/// <summary>
	/// Sheet states, keyed to the sheet's state model through the metadata attributes. The integer
	/// values are explicit, so reordering or renumbering members changes the meaning of values
	/// already stored.
	/// </summary>
	[MetadataAttribute(typeof(SignSheet), @"StateModel.StateEnum", false)]
	[MetadataLocationAttribute(@"Ragtime.SignSheet", @"Ragtime.SignSheet.SignSheet", @"Ragtime.SignSheet.SignSheet", @"C:\Work\Ragtime\Ragtime.PG\Main\Ragtime.SignSheet\Src\SignSheet.metadata")]
	[MetadataItemAttribute(typeof(SignSheet), "f190b97b-ba49-b0cc-c72c-997e547fe726", @"StateModel.StateEnum")]
	public enum SignSheetState : int
	{
		/// <summary>
		/// Черновик
		/// </summary>
		Draft = 0,
		
		/// <summary>
		/// В процессе
		/// </summary>
		InProcess = 1,
		
		/// <summary>
		/// Принят
		/// </summary>
		Accepted = 2,
		
		/// <summary>
		/// Отменен
		/// </summary>
		Rejected = 3,
		
		/// <summary>
		/// Отозван
		/// </summary>
		Revoked = 4,
	}
	
	/// <summary>
	/// Transitions between sheet states, for example Start leads from Draft toward InProcess. The
	/// values are explicit integers, so renumbering breaks stored or serialized transition values.
	/// </summary>
	[MetadataAttribute(typeof(SignSheet), @"StateModel.TransitionEnum", false)]
	[MetadataLocationAttribute(@"Ragtime.SignSheet", @"Ragtime.SignSheet.SignSheet", @"Ragtime.SignSheet.SignSheet", @"C:\Work\Ragtime\Ragtime.PG\Main\Ragtime.SignSheet\Src\SignSheet.metadata")]
	[MetadataItemAttribute(typeof(SignSheet), "f3161f0d-9494-a5b6-b49e-0aaee8f6bb33", @"StateModel.TransitionEnum")]
	public enum SignSheetTransition : int
	{
		/// <summary>
		/// Отправить на согласование
		/// </summary>
		Start = 0,
		
		/// <summary>
		/// Отменить
		/// </summary>
		Reject = 1,
		
		/// <summary>
		/// Принять
		/// </summary>
		Accept = 2,
		
		/// <summary>
		/// Отозвать
		/// </summary>
		Revoke = 3,
		
		/// <summary>
		/// Вернуть в черновики
		/// </summary>
		Cancel = 4,
	}
}
