/*
 * Checks that events tracked through DalviniaAnalytics reach the Adobe provider only after that
 * provider is initialised, including events still pending at Dalvinia.Suspend that a new pool then
 * sends. Both tests read the shared AdobeRecord.Received list, so their collection turns off
 * parallel runs.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using Dalvinia.Analytics;
using Dalvinia.Droid;
using Xunit;
using AdobeRecord = Com.Adobe.Mobile.Analytics;

namespace Dalvinia.Tests
{
	[CollectionDefinition("Analytics", DisableParallelization = true)]
	public class AnalyticsCollection
	{
	}

	[Collection("Analytics")]
	public class AnalyticsTests
	{
		static AdobeAnalyticsProvider NewPool()
		{
			var provider = new AdobeAnalyticsProvider();
			DalviniaAnalytics.Initialise(new ApplicationInfo("1.0", "1"), new SystemInfo("Android", "10"), new DeviceInfo("test", "test"), new AnalyticsProvider[] { provider });
			return provider;
		}

		/// <summary>
		/// Polls every 20 ms for up to five seconds and returns true once any recorded line
		/// contains text, since delivery can come after Track returns.
		/// </summary>
		static bool Received(string text)
		{
			var watch = Stopwatch.StartNew();
			while (watch.ElapsedMilliseconds < 5000)
			{
				lock (AdobeRecord.Received)
					if (AdobeRecord.Received.Any(r => r.Contains(text)))
						return true;
				Thread.Sleep(20);
			}
			return false;
		}

		[Fact]
		public void EventTrackedBeforeInitialiseReachesProviderAfterwards()
		{
			string url = "http://example.invalid/" + Guid.NewGuid();
			AdobeAnalyticsProvider provider = NewPool();

			DalviniaAnalytics.Track(new LinkOpenedEvent(url));
			// Allows 200 ms for a send to show up before checking that nothing arrived ahead of
			// provider initialisation.
			Thread.Sleep(200);
			lock (AdobeRecord.Received)
				Assert.DoesNotContain(AdobeRecord.Received, r => r.Contains(url));

			provider.Initialise(new Android.App.Activity());

			Assert.True(Received("TrackAction Link Opened {url=" + url + "}"));
		}

		[Fact]
		public void PendingEventsSurviveSuspendAndAreSentByTheNextPool()
		{
			string option = Guid.NewGuid().ToString();
			NewPool();
			DalviniaAnalytics.Track(new SharedResultsEvent(80, option, null));

			Dalvinia.Suspend();
			AdobeAnalyticsProvider next = NewPool();
			next.Initialise(new Android.App.Activity());

			Assert.True(Received("shareOption=" + option));
		}
	}
}
