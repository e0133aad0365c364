using System;
using System.Threading;
using System.Threading.Tasks;
using Dalvinia.Utils;
using Xunit;

namespace Dalvinia.Tests
{
	public class CoalescerTests
	{
		[Fact]
		public async Task CallersShareTheRunningTask()
		{
			var gate = new ManualResetEventSlim();
			int runs = 0;
			var coalescer = new TaskCoalescer<int>();

			Task<int> first = coalescer.Run(() => { gate.Wait(); return Interlocked.Increment(ref runs); });
			Task<int> second = coalescer.Run(() => Interlocked.Increment(ref runs));
			gate.Set();

			Assert.Same(first, second);
			Assert.Equal(1, await second);
			Assert.Equal(1, runs);
		}

		[Fact]
		public async Task TokensAreSeparate()
		{
			var gate = new ManualResetEventSlim();
			var collection = new CoalescedTaskCollection<string, string>();

			Task<string> a = collection.Run("a", () => { gate.Wait(); return "a"; });
			Task<string> b = collection.Run("b", () => { gate.Wait(); return "b"; });
			Assert.Same(a, collection.Run("a", () => "again"));
			gate.Set();

			Assert.Equal("a", await a);
			Assert.Equal("b", await b);
		}

		[Fact]
		public async Task FinishedTaskIsNotReused()
		{
			int runs = 0;
			var collection = new CoalescedTaskCollection<string>();

			Task first = collection.Run("a", () => Interlocked.Increment(ref runs));
			await first;
			Task second = collection.Run("a", () => Interlocked.Increment(ref runs));
			await second;

			Assert.NotSame(first, second);
			Assert.Equal(2, runs);
		}

		[Fact]
		public async Task ExceptionFaultsTheTask()
		{
			var coalescer = new TaskCoalescer();

			await Assert.ThrowsAsync<InvalidOperationException>(() => coalescer.Run(() => throw new InvalidOperationException()));
		}
	}
}
