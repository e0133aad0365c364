/*
 * Starts app-wide tracking and analytics when the process starts, then brings up the shared
 * business layer once. OnCreate reads the version and build strings and hands them to Init. Init
 * creates the key store and runs InitBL, which prepares a Library folder and then initializes and
 * starts Dalvinia. Only after that does it raise the stage-one flag and fire any registered
 * callback.
 */
using System;
using System.IO;
using Android.App;
using Android.OS;
using Android.Runtime;
using Dalvinia.Analytics;

namespace Dalvinia.Droid
{
	[Application(Debuggable = false, ManageSpaceActivity = typeof(SplashActivity))]
	public class DalviniaApp : Application
	{
		public delegate void OnStageOneInit();

		/// <summary>
		/// If a callback is assigned after stage one has finished, the setter calls it at once, so
		/// a late subscriber still gets the signal.
		/// </summary>
		public OnStageOneInit StageOneInitCallback
		{
			get { return mStageOneInitDelegate; }
			set
			{
				mStageOneInitDelegate = value;
				if (mStageOneInitialised && mStageOneInitDelegate != null)
					mStageOneInitDelegate();
			}
		}

		/// <summary>
		/// Set only by Init, and only after Dalvinia.Start has returned.
		/// </summary>
		private volatile bool mStageOneInitialised = false;
		private OnStageOneInit mStageOneInitDelegate = null;

		public DalviniaApp(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
		{
		}

		public override void OnCreate()
		{
			base.OnCreate();

			Com.Appsflyer.AppsFlyerLib.Instance.StartTracking(this, "YOUR_APPSFLYER_DEV_KEY");
			Xamarin.Insights.Initialize(Resources.GetText(Resource.String.insights_api_key), this, false);

			string appVersion = this.GetAppVersionName();
			// Joining with an empty string turns the numeric build number into text.
			string appBuild = "" + this.GetAppBuildNumber();

			LocalyticsProvider.Shared.Initialise(this);

			Init(appVersion, appBuild);
		}

		public override void OnTerminate()
		{
			Dalvinia.Suspend();
			base.OnTerminate();
		}

		private void Init(string appVersion, string appBuild)
		{
			KeyStoreManager.Create(this);
			InitBL(appVersion, appBuild);

			// The flag must be raised before the callback is checked, so that a callback assigned
			// from now on is run by the setter instead.
			mStageOneInitialised = true;
			if (StageOneInitCallback != null)
				StageOneInitCallback();
		}

		private void InitBL(string appVersion, string appBuild)
		{
			string documents = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
			// The folder is a sibling of Personal, not a child of it. If Personal is /a/files,
			// library becomes /a/Library. CreateDirectory does nothing when the folder already
			// exists.
			string library = Path.GetFullPath(Path.Combine(documents, "..", "Library"));
			Directory.CreateDirectory(library);

			Dalvinia.Initialize(library,
				new ApplicationInfo(appVersion, appBuild),
				new SystemInfo(Build.VERSION.Sdk, Build.VERSION.Release),
				new DeviceInfo(Build.Device, Build.Model),
				new AnalyticsProvider[] { AdobeAnalyticsProvider.Shared, LocalyticsProvider.Shared });
			Dalvinia.Start();
		}
	}
}
