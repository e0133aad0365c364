/*
 * Deduplicates background actions per token. While a token's task is unfinished, another Run for
 * that token gets the same task instead of starting a new one. Each token's TaskCoalescer lives in
 * a dictionary guarded by a lock, and a continuation drops the entry once the task ends.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Dalvinia.Utils
{
	/// <summary>
	/// One coalescer per token while its task runs; it is removed when the task ends.
	/// </summary>
	public class CoalescedTaskCollection<TToken>
	{
		readonly Dictionary<TToken, TaskCoalescer> _coalescers = new Dictionary<TToken, TaskCoalescer>();

		public Task Run(TToken token, Action action)
		{
			lock (_coalescers)
			{
				TaskCoalescer coalescer = CoalescerForToken(token);
				if (coalescer != null)
					return coalescer.RunningTask;

				coalescer = new TaskCoalescer();
				_coalescers[token] = coalescer;
				Task task = coalescer.Run(action);
				// Remove checks identity, so a late continuation never drops a newer coalescer
				// that a later Run stored for the same token.
				task.ContinueWith(t => Remove(token, coalescer));
				return task;
			}
		}

		public bool IsRunningTaskForToken(TToken token)
		{
			return CoalescerForToken(token) != null;
		}

		public TaskCoalescer CoalescerForToken(TToken token)
		{
			lock (_coalescers)
			{
				TaskCoalescer coalescer;
				if (_coalescers.TryGetValue(token, out coalescer) && !coalescer.RunningTask.IsCompleted)
					return coalescer;

				return null;
			}
		}

		void Remove(TToken token, TaskCoalescer coalescer)
		{
			lock (_coalescers)
			{
				TaskCoalescer current;
				if (_coalescers.TryGetValue(token, out current) && current == coalescer)
					_coalescers.Remove(token);
			}
		}
	}
}
