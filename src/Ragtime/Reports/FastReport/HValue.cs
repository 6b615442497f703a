/*
 * Base hyperlink payload; FunctionName routes a click to its registered handler.
 */
namespace Ragtime.Reports.FastReport
{
	using FastReport;
	using Ragtime.Serialization;
	using Ragtime.Runtime;
	using Newtonsoft.Json;

	public class HValue
	{
		public string FunctionName;
	}
}
