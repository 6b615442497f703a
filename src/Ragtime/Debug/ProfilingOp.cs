using System.CodeDom.Compiler;
using System.Diagnostics;
using Ragtime.Debug;
using Ragtime.Metadata;

namespace Ragtime.Debug
{
	[GeneratedCode("Ragtime", "0")]
	[Metadata("H4sIAAAAAAAACo2OQW7CMBBFr2LN3pCYBFhgEE6MxKKlKoi9gSGyFMdRYiPuxqJH6hUIRUIUUMR2/vvvz+/pZzQ5mpwcsKq1LTiEnQAIFlu700XGwbs9HcJkPJKFN2S+4xAkacqYCOhURjMaRSKmIpGSpoLFUynCHhs0hk9lsC7VFjl8q8xpg50UNz67Jhy+KrvXeTOxKOEq/0CzweoxXjpVOSBrlfvmHALpttO2vMHsNbx0WP639trAO2H0mkt87axZafP0bvxO4W6g/8d3L4XxGSO3iXqaAQAA", true)]
	[MetadataItem(typeof(ProfilingOp), "0cdd22b0-ae4f-44b5-bcee-db25aeb13270")]
	[MetadataLocation("Ragtime", "Ragtime.Debug.ProfilingOp", "Ragtime.Debug.ProfilingOp", @"C:\Work\Ragtime\Ragtime.PG\Main\Ragtime\Src\Debug\ProfilingOp.metadata")]
	public enum ProfilingOp
	{
		ProfilingStart = 1,
		ProfilingStop,
		StepStart,
		StepStop,
		CustomTimingStart,
		CustomTimingStop
	}
}
