/*
 * Marks a Job<bool> class for Scheduler.Initialize, with an interval and first delay in minutes.
 */
using System;

namespace Ragtime.Jobs
{
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
	public class PeriodicalAttribute : Attribute
	{
		public readonly TimeSpan Interval;
		public readonly TimeSpan Delay;

		public PeriodicalAttribute(int minutes, int delay = 0)
		{
			Interval = TimeSpan.FromMinutes(minutes);
			Delay = TimeSpan.FromMinutes(delay);
		}
	}
}
