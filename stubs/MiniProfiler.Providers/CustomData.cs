// Stand-in (see SqlStorageBase.cs): the CustomData of a profiler, which Ragtime fills with its
// trace and the SQL storages keep in the CustomData column of the profilers table.
using System.Runtime.CompilerServices;

namespace StackExchange.Profiling
{
	public static class MiniProfilerCustomData
	{
		static readonly ConditionalWeakTable<MiniProfiler, byte[]> _Values = new ConditionalWeakTable<MiniProfiler, byte[]>();

		extension(MiniProfiler profiler)
		{
			/// <summary>
			/// Extra data stored with the profiler; null when none was set.
			/// </summary>
			public byte[] CustomData
			{
				get => _Values.TryGetValue(profiler, out var value) ? value : null;
				set
				{
					if (value == null) _Values.Remove(profiler);
					else _Values.AddOrUpdate(profiler, value);
				}
			}
		}
	}
}
