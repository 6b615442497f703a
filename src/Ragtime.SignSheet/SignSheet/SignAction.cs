using System.CodeDom.Compiler;
using Ragtime;
using Ragtime.Security;
using Ragtime.Metadata;

namespace Ragtime.SignSheet
{
	/// <summary>
	/// Действия с листом согласования
	/// </summary>
	[GeneratedCode("Ragtime", "0")]
	[MetadataAttribute(@"H4sIAAAAAAAACm2QwU7CQBCGX2WzJ00soLSASQtZARMPGmOVeykrbNLukm1L5CZc9ejdGF+AoDUgAV9h+iS+gtsaERJuszM73///8734Mmt3vocGVAZMcAsf5goYUe6KDuNdC0fhrVbBtarZ5JGPzjoWNoqGXm4Qoul1/VjTjRLRyGm5ohkF46RASs0i0QlGF45Pg77jUgtfOd2Q+TRnsy63e5SGGF0L4QU0bK1FD44wst0e9Z3/HkY3LFd3+mH2hCeIYZ6MkjFMYQYxrpqpRjWlEjf9Y+azhmlTN5IsHKIGC5y2R5XnUEYUo/xvinPqt6nMHFr4QnA1WavswRLiZLyPUcvxIjUv7F5r8o6QweYmvMAK3mABk2SkqilMFCr1+UdSeXaRSL8vxWCL9JpljJN7+IB3lXqboy61i3Mpqcd8xh05rAseSuFtIp8VLFYwZUtVMyUQwyJ5hGXyAHMEn8rxMhmr0Sptr7WKmVY+Fav+AEK0olQrAgAA", true)]
	[MetadataLocationAttribute(@"Ragtime.SignSheet", @"Ragtime.SignSheet.SignAction", @"Ragtime.SignSheet.SignAction", @"C:\Work\Ragtime\Ragtime.PG\Main\Ragtime.SignSheet\Src\SignAction.metadata")]
	[MetadataItemAttribute(typeof(SignAction), "53547daa-4c49-456a-af78-505b0a6e3a4a", "")]
	public enum SignAction
	{
		/// <summary>
		/// Нет действия
		/// </summary>
		None = 0,
		
		/// <summary>
		/// Завизировать
		/// </summary>
		Endorse = 1,
		
		/// <summary>
		/// Согласовать
		/// </summary>
		Approve = 2,
		
		/// <summary>
		/// Предварительный контроль
		/// </summary>
		PreliminaryControl = 3,
	}
}
