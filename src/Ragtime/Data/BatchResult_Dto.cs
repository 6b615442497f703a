/*
 * Maps a JSON batch result: a Guid array and an error message.
 */
using System;
using Newtonsoft.Json;

namespace Ragtime.Data
{
	public class BatchResult_Dto
	{
		[JsonProperty ( "success" )] public Guid[] Success;
		[JsonProperty ( "errorMessage" )] public string ErrorMessage;
	}
}
