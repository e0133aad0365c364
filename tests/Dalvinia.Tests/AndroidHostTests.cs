using System.Collections.Generic;
using System.Threading;
using Android.App;
using Android.OS;
using Android.Support.V4.App;
using Android.Views;
using Dalvinia.Droid;
using Xunit;

namespace Dalvinia.Tests
{
	/// <summary>
	/// What the screens rest on in the Android host: the back stack the app names and pops, and work coming back
	/// to the UI thread.
	/// </summary>
	[Collection("DefaultContext")]
	public class AndroidHostTests
	{
		private class Screen : Fragment
		{
			public static readonly List<string> Calls = new List<string>();
			public string Name;
			public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle state)
			{
				Calls.Add(Name + " view");
				return null;
			}
			public override void OnResume() => Calls.Add(Name + " resume");
			public override void OnDetach() => Calls.Add(Name + " detach");
		}

		private class ScreenActivity : FragmentActivity { }

		[Fact]
		public void PopBackStackByReturnsToTheEntryStepsBelowTheTop()
		{
			Host.Reset();
			Host.Prepare();
			new Activity().StartActivity(typeof(ScreenActivity));
			Host.RunPending();
			var fm = ((FragmentActivity)Host.CurrentActivity).SupportFragmentManager;
			for (int i = 1; i <= 4; i++)
			{
				var t = fm.BeginTransaction();
				t.Replace(Android.Resource.Id.Content, new Screen { Name = "s" + i });
				t.AddToBackStackEx(fm);
				t.Commit();
				fm.ExecutePendingTransactions();
			}
			Screen.Calls.Clear();

			fm.PopBackStackBy(2);
			Host.RunPending();

			Assert.Equal(2, fm.BackStackEntryCount);
			Assert.Equal(new[] { "s4 detach", "s3 detach", "s2 view", "s2 resume" }, Screen.Calls);
		}

		[Fact]
		public void TimerProgressBarTimesOutOnTheUiThread()
		{
			Host.Reset();
			Host.Prepare();
			var ui = Thread.CurrentThread;
			var bar = new TimerProgressBar(new Activity()) { TotalTimeInSec = 1 };
			Thread timedOutOn = null;
			var seconds = new List<int>();

			bar.Start(() => timedOutOn = Thread.CurrentThread, sec => seconds.Add(sec));

			Assert.True(Host.RunUntil(() => timedOutOn != null, 5000));
			Assert.Same(ui, timedOutOn);
			Assert.Equal(new[] { 0 }, seconds);
		}
	}
}
