/*
 * Runtime contract for FastReport reports: Prepare returns a bool, and BeginPrepare,
 * PrepareParameters, RegisterData, PrepareReport and EndPrepare each take the report.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Ragtime.Data;

namespace Ragtime.Reports.FastReport
{
	public interface IRuntime
	{
		Ragtime.Metadata.Report Metadata { get; }
		bool Prepare(global::FastReport.Report report);
		void BeginPrepare(global::FastReport.Report report);
		Parameters PrepareParameters(global::FastReport.Report report);
		void RegisterData(global::FastReport.Report report);
		void PrepareReport(global::FastReport.Report report);
		void EndPrepare(global::FastReport.Report report);


		/// <summary>
		/// This overload registers one named data sequence together with a close callback, instead
		/// of taking the report.
		/// </summary>
		void RegisterData(IEnumerable data, string name, Action close);

	}
}
