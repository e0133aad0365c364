using System;
using System.Diagnostics;

namespace Dalvinia.Utils
{
	/// <summary>
	/// Logs how long the work took; an exception from it passes through after the time is logged.
	/// </summary>
	public static class DebugTimer
	{
		public static void Time(Log.Layer layer, string name, Action action)
		{
			Time<object>(layer, name, () => { action(); return null; });
		}

		public static T Time<T>(Log.Layer layer, string name, Func<T> func)
		{
			Stopwatch watch = Stopwatch.StartNew();
			try
			{
				return func();
			}
			finally
			{
				Log.WriteLine(layer, "{0}: {1} ms", name, watch.ElapsedMilliseconds);
			}
		}
	}
}
