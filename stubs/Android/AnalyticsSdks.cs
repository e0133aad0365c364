// Stand-in for the analytics SDKs: Localytics, Adobe Mobile (Config, Analytics) and AppsFlyer. Each
// records what it receives in its Received list and prints it.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Com.Localytics.Android
{
	public static partial class Localytics
	{
		public static readonly List<string> Received = new List<string>();

		public static void AutoIntegrate(global::Android.App.Application application)
		{
			Com.Appsflyer.SdkRecord.Add(Received, "Localytics", "AutoIntegrate " + application.GetType().Name);
		}

		public static void SetCustomerId(string customerId)
		{
			Com.Appsflyer.SdkRecord.Add(Received, "Localytics", "SetCustomerId " + customerId);
		}

		public static void TagScreen(string screen)
		{
			Com.Appsflyer.SdkRecord.Add(Received, "Localytics", "TagScreen " + screen);
		}

		public static void TagEvent(string eventName, IDictionary<string, string> attributes)
		{
			Com.Appsflyer.SdkRecord.Add(Received, "Localytics", "TagEvent " + eventName + " " + Com.Appsflyer.SdkRecord.Format(attributes));
		}
	}
}

namespace Com.Adobe.Mobile
{
	public static partial class Config
	{
		public static void SetContext(global::Android.Content.Context context)
		{
			Com.Appsflyer.SdkRecord.Add(Analytics.Received, "Adobe", "SetContext " + context.GetType().Name);
		}

		public static string UserIdentifier
		{
			get { return _userIdentifier; }
			set
			{
				_userIdentifier = value;
				Com.Appsflyer.SdkRecord.Add(Analytics.Received, "Adobe", "UserIdentifier " + value);
			}
		}

		static string _userIdentifier;
	}

	public static partial class Analytics
	{
		public static readonly List<string> Received = new List<string>();

		public static void TrackState(string state, IDictionary<string, object> contextData)
		{
			Com.Appsflyer.SdkRecord.Add(Received, "Adobe", "TrackState " + state + " " + Com.Appsflyer.SdkRecord.Format(contextData));
		}

		public static void TrackAction(string action, IDictionary<string, object> contextData)
		{
			Com.Appsflyer.SdkRecord.Add(Received, "Adobe", "TrackAction " + action + " " + Com.Appsflyer.SdkRecord.Format(contextData));
		}
	}
}

namespace Com.Appsflyer
{
	public partial class AppsFlyerLib
	{
		public static readonly AppsFlyerLib Instance = new AppsFlyerLib();

		public readonly List<string> Received = new List<string>();

		public void StartTracking(global::Android.App.Application application, string devKey)
		{
			SdkRecord.Add(Received, "AppsFlyer", "StartTracking " + devKey);
		}
	}

	static class SdkRecord
	{
		/// <summary>
		/// Unlike the real SDKs, which send their calls to their services, each call here only
		/// appends an entry to a Received list, locked on that list, and prints it.
		/// </summary>
		internal static void Add(List<string> record, string sdk, string entry)
		{
			lock (record)
				record.Add(entry);
			Console.WriteLine("[{0}] {1}", sdk, entry);
		}

		internal static string Format<T>(IDictionary<string, T> values)
		{
			return "{" + string.Join(", ", values.OrderBy(v => v.Key).Select(v => v.Key + "=" + v.Value)) + "}";
		}
	}
}
