// Stand-in for Xamarin.Insights (crash reporting): prints what it is given.
using System;

namespace Xamarin
{
	public static partial class Insights
	{
		public enum Severity { Warning, Error }

		/// <summary>
		/// This only prints a line; unlike Insights, nothing is sent to its service.
		/// </summary>
		public static void Initialize(string apiKey, Android.Content.Context context, bool blockOnStartup)
		{
			Console.Error.WriteLine("Insights: initialised");
		}

		public static void Report(Exception exception)
		{
			Report(exception, Severity.Error);
		}

		public static void Report(Exception exception, Severity severity)
		{
			Console.Error.WriteLine("Insights: {0}: {1}", severity, exception);
		}
	}
}
