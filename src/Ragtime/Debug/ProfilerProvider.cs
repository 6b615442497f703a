using StackExchange.Profiling;

namespace Ragtime.Debug
{
	/// <summary>
	/// Makes a profiling session started in an earlier request the current profiler of this one.
	/// MiniProfiler keeps the current profiler of the async flow in its default provider, whose
	/// setter only providers may use.
	/// </summary>
	internal class ProfilerProvider : DefaultProfilerProvider
	{
		static readonly ProfilerProvider _Instance = new ProfilerProvider();

		public static void SetCurrent(MiniProfiler profiler) => _Instance.CurrentProfiler = profiler;
	}
}
