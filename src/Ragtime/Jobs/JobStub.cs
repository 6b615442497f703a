/*
 * No-op IJobControl: every call does nothing and CancellationRequested is always false, so code
 * written against IJobControl can run outside a managed job.
 */
using System;
using StackExchange.Redis;
using Ragtime.Serialization;

namespace Ragtime.Jobs
{
	public class JobStub : IJobControl
	{
		public void AddLog(string text, ErrorSeverity severity = ErrorSeverity.Info) { }
		public void AddLog(Action<LogItem> init) { }

		public void AddLog(LogItem item) { }

		public void SetProgress(string value) { }
		public void SetProcess(string message) { }
		public void SetProcess(Func<string> message) { }
		public void Cancel() { }

		public bool CancellationRequested => false;

		public void AbortIfCancellationRequested() { }
	}
}
