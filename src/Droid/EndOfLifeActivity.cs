using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Support.V7.App;
using Android.Widget;

namespace Dalvinia.Droid
{
	/// <summary>
	/// Shown instead of the app once the server declares this version at its end of life.
	/// </summary>
	[Activity(Label = "@string/app_name", MainLauncher = false, Icon = "@drawable/ic_app", Theme = "@style/AppTheme",
		ScreenOrientation = ScreenOrientation.Portrait)]
	public class EndOfLifeActivity : AppCompatActivity
	{
		/// <summary>
		/// Intent extra key holding the message to show.
		/// </summary>
		public const string EOL_MESSAGE = "eol_message";

		protected override void OnCreate(Bundle bundle)
		{
			base.OnCreate(bundle);
			SetContentView(Resource.Layout.activity_end_of_life);

			FindViewById<TextView>(Resource.Id.eol_message).Text = Intent.GetStringExtra(EOL_MESSAGE);
		}
	}
}
