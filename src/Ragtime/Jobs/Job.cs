/*
 * Base classes for background jobs whose state lives in Redis. Job forwards logging, progress and
 * cancellation calls to Manager under its Id, and Job<R> adds a body to run and a result to await.
 * The Id must exist before these calls; the subclass sets it, or Manager.Start assigns a new Guid
 * when it is empty. Cancel only records a request, so a running body must poll
 * CancellationRequested or call AbortIfCancellationRequested to stop.
 */
using System;
using System.Threading.Tasks;
using StackExchange.Redis;
using Ragtime.Serialization;
using SP = Ragtime.Serialization.Service;
using Ragtime.DataService;

namespace Ragtime.Jobs
{
	public abstract class Job : IJobControl
	{
		public abstract string Title { get; }

		#region Public - Info

		private string _Id;

		public string Id
		{
			get { return _Id; }
			set
			{
				// The Id can be set only once, while it is still null or empty; a second
				// assignment throws.
				OperationError.ThrowIf(!String.IsNullOrEmpty(_Id), "853004533B74", "Id уже присвоено");
				_Id = value;
			}
		}

		/// <summary>
		/// This is the lifetime of the info hash and log list, refreshed while the job runs;
		/// TimeSpan.MaxValue leaves them without expiry.
		/// </summary>
		public virtual TimeSpan TimeToLive
		{
			get { return Manager.DefaultInfoTtl; }
		}

		#endregion

		#region Public - API

		public void CanCancel(bool value) { Manager.CanCancel(Id, value); }

		public void AddLog(string text, ErrorSeverity severity = ErrorSeverity.Info)
		{
			AddLog(new LogItem { Severity = severity, Text = text });
		}

		public void AddLog(Action<LogItem> init)
		{
			var item = new LogItem();
			init(item);
			AddLog(item);
		}

		public void AddLog(LogItem item)
		{
			Manager.AddLog(Id, item);
			_LastLogDate = DateTime.Now;
		}

		public void AddLog(Exception e)
		{
			AddLog(new LogItem { Text = e.Message, Severity = ErrorSeverity.Error, Debug = e.ToString() });
		}

		public void SetProgress(string value) { Manager.SetProgress(Id, value); }

		/// <summary>
		/// Throttled log: the message is written only if at least one second has passed since this
		/// instance last logged or was created. For example, after AddLog at 0.2 s, a SetProcess at
		/// 0.9 s is dropped and one at 1.3 s is written.
		/// </summary>
		public void SetProcess(string message)
		{
			var now = DateTime.Now;
			if ((now - _LastLogDate).TotalSeconds >= 1) AddLog(message, ErrorSeverity.Info);
		}

		/// <summary>
		/// Same throttle, but the delegate is called only when the entry will actually be written.
		/// </summary>
		public void SetProcess(Func<string> message)
		{
			var now = DateTime.Now;
			if ((now - _LastLogDate).TotalSeconds >= 1) AddLog(message(), ErrorSeverity.Info);
		}

		public LogItem[] GetLog() { return Manager.GetLog(Id, 0); }

		/// <summary>
		/// The default int.MaxValue tells Manager.GetInfo to leave the log out.
		/// </summary>
		public JobInfo GetInfo(int logStart = int.MaxValue) { return Manager.GetInfo(Id, false, logStart); }

		public void Cancel() { Manager.Cancel(Id); }

		public bool CancellationRequested
		{
			get { return Manager.CancellationRequested(Id); }
		}

		public void AbortIfCancellationRequested()
		{
			if (CancellationRequested) throw new JobCanceledException();
		}

		#endregion

		#region Private

		private DateTime _LastLogDate = DateTime.Now;

		#endregion
	}

	public abstract class Job<R> : Job
	{ 
		#region Public - API

		private Task<R> _Result;

		public virtual bool ShouldRun
		{
			get { return true; }
		}
		
		/// <summary>
		/// Manager.Start calls Body when a subclass overrides it and BodyAsync otherwise; both
		/// defaults return default(R).
		/// </summary>
		public virtual R Body() { return default(R); }

		public virtual Task<R> BodyAsync() { return Task.FromResult(default(R)); }
		
		public Task<bool> Start(bool throwException = false, bool force = false)
		{
			return Manager.Start<R>(this, throwException, force);
		}

		/// <summary>
		/// Awaiting this waits until the job's running flag in Redis is deleted or expires, then
		/// reads the stored result, or default(R) if none was stored.
		/// </summary>
		public Task<R> Result
		{
			get { return Utils.Cached(ref _Result, () => Manager.GetResult<R>(Id)); }
		}
		
		/// <summary>
		/// Start returns once the run is queued, so the second await is what waits for completion.
		/// If Start returns false because the same Id is already running, this still waits for that
		/// run's result.
		/// </summary>
		public async Task<R> Run(bool throwException = false, bool force = false)
		{
			await Manager.Start<R>(this, throwException, force);

			return await Result;
		}

		#endregion
	}
}
