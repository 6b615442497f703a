using Ragtime;
using Xunit;

namespace Ragtime.Tests
{
	// The signal service keeps the last signals in a CircularBuffer: the oldest go first.
	public class CircularBufferTests
	{
		[Fact]
		public void FullBufferDropsOldestAndKeepsOrder()
		{
			var buffer = new CircularBuffer<int>(3);
			for (var i = 1; i <= 4; i++)
				buffer.Enqueue(i);

			Assert.Equal(new[] { 2, 3, 4 }, buffer.ToArray());
			Assert.Equal(2, buffer.Dequeue());
			Assert.Equal(new[] { 3, 4 }, buffer.DequeueAll());
			Assert.Throws<OperationError>(() => buffer.Dequeue());
		}
	}
}
