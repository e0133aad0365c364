using System;
using System.Threading.Tasks;

namespace Dalvinia.Utils
{
	/// <summary>
	/// Callers arriving while a task runs share it and its result; once it has finished the next
	/// call starts anew.
	/// </summary>
	public class TaskCoalescer<T>
	{
		readonly object _lock = new object();

		public Task<T> RunningTask { get; private set; }

		public Task<T> Run(Func<T> func)
		{
			lock (_lock)
			{
				if (RunningTask == null || RunningTask.IsCompleted)
					RunningTask = Task.Run(func);

				return RunningTask;
			}
		}
	}
}
