using System;
using System.Threading.Tasks;

namespace Dalvinia.Utils
{
	/// <summary>
	/// Callers arriving while a task runs share it; once it has finished the next call starts anew.
	/// </summary>
	public class TaskCoalescer
	{
		readonly object _lock = new object();

		public Task RunningTask { get; private set; }

		public Task Run(Action action)
		{
			lock (_lock)
			{
				if (RunningTask == null || RunningTask.IsCompleted)
					RunningTask = Task.Run(action);

				return RunningTask;
			}
		}
	}
}
