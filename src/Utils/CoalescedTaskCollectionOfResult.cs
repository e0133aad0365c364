/*
 * Deduplicates background functions per token. While a token's task is unfinished, further Run
 * calls for it return the same Task<TResult>, so every such caller shares one result. Entries live
 * in a dictionary of TaskCoalescer<TResult> guarded by a lock, and a continuation removes them
 * once the task completes.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Dalvinia.Utils
{
	/// <summary>
	/// One coalescer per token while its task runs; it is removed when the task ends.
	/// </summary>
	public class CoalescedTaskCollection<TToken, TResult>
	{
		readonly Dictionary<TToken, TaskCoalescer<TResult>> _coalescers = new Dictionary<TToken, TaskCoalescer<TResult>>();

		public Task<TResult> Run(TToken token, Func<TResult> func)
		{
			lock (_coalescers)
			{
				TaskCoalescer<TResult> coalescer = CoalescerForToken(token);
				if (coalescer != null)
					return coalescer.RunningTask;

				coalescer = new TaskCoalescer<TResult>();
				_coalescers[token] = coalescer;
				Task<TResult> task = coalescer.Run(func);
				task.ContinueWith(t => Remove(token, coalescer));
				return task;
			}
		}

		public bool IsRunningTaskForToken(TToken token)
		{
			return CoalescerForToken(token) != null;
		}

		TaskCoalescer<TResult> CoalescerForToken(TToken token)
		{
			lock (_coalescers)
			{
				TaskCoalescer<TResult> coalescer;
				if (_coalescers.TryGetValue(token, out coalescer) && !coalescer.RunningTask.IsCompleted)
					return coalescer;

				return null;
			}
		}

		void Remove(TToken token, TaskCoalescer<TResult> coalescer)
		{
			lock (_coalescers)
			{
				TaskCoalescer<TResult> current;
				// A completed task already counts as absent, so Run may have replaced the entry.
				// Only the coalescer this continuation belongs to is removed.
				if (_coalescers.TryGetValue(token, out current) && current == coalescer)
					_coalescers.Remove(token);
			}
		}
	}
}
