using System;

namespace Ragtime.Jobs
{
	// Идея такая. Выполняющаяся в фоне задача отдает свой статус (IProgressControl) и получает свое
	// управление через этот интерфейс.
	public interface IJobControl
	{
		void AddLog(String text, ErrorSeverity severity = ErrorSeverity.Info);
		void AddLog(Action<LogItem> init);
		void AddLog(LogItem item);

		void SetProgress(String value);
		void SetProcess(String message);
		void SetProcess(Func<String> message);

		// Request to cancel this job
		void Cancel();
		// Is this job cancelled
		bool CancellationRequested { get; }

		/// <summary>
		/// Cancel only records a request. The job stops only where it polls CancellationRequested
		/// or calls this method.
		/// </summary>
		void AbortIfCancellationRequested();
	}
}
