/*
 * Designed report contract: it holds the metadata and template path, works on a FastReport Report
 * and exposes named data sequences.
 */
using System.Collections;
using System.Collections.Generic;
using FastReport;

namespace Ragtime.Reports.FastReport
{
	public interface IDesignedReport
	{
		Ragtime.Metadata.Report Metadata { get; }

		string TemplatePath { get; set; }
		/// <summary>
		/// global:: is needed because inside Ragtime.Reports.FastReport the name FastReport would
		/// resolve to the enclosing namespace.
		/// </summary>
		void Initialize(global::FastReport.Report report);

		void DefineData(global::FastReport.Report report);
		void SetParameters(string value);

		IDictionary<string, IEnumerable> Data { get; }
	}
}
