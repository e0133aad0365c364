using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Support.V7.App;

namespace Dalvinia.Droid
{
	/// <summary>
	/// The launcher: shown until the app has finished its first stage of start-up, then hands over to MainActivity.
	/// </summary>
	[Activity(Label = "@string/app_name", MainLauncher = true, NoHistory = true, Icon = "@drawable/ic_app", Theme = "@style/AppTheme",
		ScreenOrientation = ScreenOrientation.Portrait)]
	public class SplashActivity : AppCompatActivity
	{
		protected override void OnCreate(Bundle bundle)
		{
			base.OnCreate(bundle);
			SetContentView(Resource.Layout.activity_splash);

			((DalviniaApp)Application).StageOneInitCallback = () => RunOnUiThread(StartMain);
		}

		private void StartMain()
		{
			StartActivity(new Intent(this, typeof(MainActivity)));
			Finish();
		}
	}
}
