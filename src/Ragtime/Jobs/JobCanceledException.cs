/*
 * Thrown by Job.AbortIfCancellationRequested to stop a body.
 */
using Ragtime.Serialization;
using System;

namespace Ragtime.Jobs
{
	public class JobCanceledException : Exception
	{
		public JobCanceledException() : base("Работа отменена")
		{
		}
	}
}
