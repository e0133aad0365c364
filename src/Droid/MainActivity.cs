/*
 * The single hosting activity. It owns the toolbar, the fragment back stack and MainPresenter. The
 * qualification fragment is found in the layout, and every later screen is swapped into
 * fragment_container through ShowFragment and added to the back stack. Activity results go out
 * through the ActivityResult event. An environment update carrying end-of-life text replaces this
 * activity with EndOfLifeActivity.
 */
using System;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Support.V7.App;
using Android.Views;
using Dalvinia.Service;

namespace Dalvinia.Droid
{
	[Activity(Label = "@string/app_name", MainLauncher = false, Icon = "@drawable/ic_app", Theme = "@style/AppTheme",
		ScreenOrientation = ScreenOrientation.Portrait, WindowSoftInputMode = SoftInput.AdjustPan)]
	[IntentFilter(new[] { "android.intent.action.VIEW" }, DataScheme = "ampyour-localytics-app-key",
		Categories = new[] { "android.intent.category.DEFAULT", "android.intent.category.BROWSABLE" })]
	public class MainActivity : AppCompatActivity
	{
		// Request codes passed to OnActivityResult so that subscribers can tell which request a
		// result answers.
		public const int REQ_DRAWER_PICK_IMAGE = 1;
		public const int REQ_DRAWER_TAKE_PICTURE = 2;
		public const int REQ_LOCATION_ACCESS = 3;
		public const int REQ_REGISTER_PICK_IMAGE = 4;
		public const int REQ_REGISTER_TAKE_PICTURE = 5;
		public const int REQ_INAPP_PURCHASE = 6;

		private MainPresenter mMainPresenter;
		private QualificationFragment mQualificationFragment;

		public event ActivityResultDelegate ActivityResult;

		public void SetToolbarTitle(string title)
		{
			if (SupportActionBar != null)
			{
				SupportActionBar.Title = title;
			}
		}

		public void OnFragmentDetached(FragmentBase fragment)
		{
			// Counts the fragments that stay attached once this one leaves. If only one is left,
			// for example the qualification fragment after a subjects screen detaches, the toolbar
			// gets the qualification title back.
			int count = 0;
			foreach (var other in SupportFragmentManager.Fragments)
			{
				if (other != null && other != fragment)
				{
					count++;
				}
			}

			if (count == 1)
			{
				SetToolbarTitle(mQualificationFragment.GetToolbarTitle());
			}
		}

		public int ShowFragment(FragmentBase fragment, bool animate)
		{
			var transaction = SupportFragmentManager.BeginTransaction();
			if (animate)
			{
				// The four animations are applied in this order: enter, exit, pop-enter, pop-exit.
				transaction.SetCustomAnimations(Resource.Animation.slide_in_left, Resource.Animation.slide_out_left,
					Resource.Animation.slide_in_right, Resource.Animation.slide_out_right);
			}
			transaction.Replace(Resource.Id.fragment_container, fragment);
			transaction.AddToBackStackEx(SupportFragmentManager);
			// The returned value is the commit identifier. CommitAllowingStateLoss lets the change
			// go through even after the activity state has been saved.
			return transaction.CommitAllowingStateLoss();
		}

		public void PopBackStack()
		{
			SupportFragmentManager.PopBackStack();
		}

		public void PopBackStack(string nameValue, int flags)
		{
			SupportFragmentManager.PopBackStack(nameValue, flags);
		}

		public void PopBackStackBy(int steps)
		{
			SupportFragmentManager.PopBackStackBy(steps);
		}

		public void PopBackStackTo(int level)
		{
			// Pops enough entries to leave `level` on the stack. With 3 entries and level 1, it
			// asks PopBackStackBy for 2 steps.
			int count = SupportFragmentManager.BackStackEntryCount;
			SupportFragmentManager.PopBackStackBy(count - level);
		}

		public FragmentBase GetTopFragment()
		{
			Android.Support.V4.App.Fragment top = null;
			// The last non-null entry in the manager's list is taken as the top fragment.
			foreach (var fragment in SupportFragmentManager.Fragments)
			{
				if (fragment != null)
				{
					top = fragment;
				}
			}
			return top as FragmentBase;
		}

		public override bool OnOptionsItemSelected(IMenuItem item)
		{
			if (mMainPresenter.OnOptionsItemSelected(item))
			{
				return true;
			}
			return base.OnOptionsItemSelected(item);
		}

		public override void OnBackPressed()
		{
			// The top fragment gets the first chance to consume the back press.
			if (!GetTopFragment().OnBackPressed())
			{
				base.OnBackPressed();
			}
		}

		protected override void OnCreate(Bundle bundle)
		{
			base.OnCreate(bundle);
			SetContentView(Resource.Layout.activity_main);

			var toolbar = FindViewById<Android.Support.V7.Widget.Toolbar>(Resource.Id.toolbar);
			// The toolbar must become the support action bar before SupportActionBar is used on
			// the next lines.
			SetSupportActionBar(toolbar);
			SupportActionBar.SetDisplayHomeAsUpEnabled(true);
			SupportActionBar.SetHomeButtonEnabled(true);

			AdobeAnalyticsProvider.Shared.Initialise(this);

			Init();
		}

		protected override void OnNewIntent(Intent intent)
		{
			base.OnNewIntent(intent);
		}

		private void Init()
		{
			DalviniaEnvironmentService.SharedService.DidUpdateEnvironment = service =>
			{
				// The callback may run off the UI thread, so the screen change is posted with
				// RunOnUiThread.
				var endOfLifeText = (string)service.Get(DalviniaEnvironmentService.Identifier.EndOfLifeIdentifier_Android);
				if (endOfLifeText != null)
				{
					RunOnUiThread(() => ShowEndOfLife(endOfLifeText));
				}
			};

			// The presenter must exist before the qualification fragment can be given its
			// Navigator. PostInit comes last because it may navigate straight away.
			mMainPresenter = new MainPresenter(this);

			var fragment = SupportFragmentManager.FindFragmentById(Resource.Id.qualification_fragment);
			mQualificationFragment = fragment as QualificationFragment;
			mQualificationFragment.Navigator = mMainPresenter.Navigator;

			mMainPresenter.PostInit();
		}

		protected override void OnStart()
		{
			base.OnStart();
		}

		protected override void OnResume()
		{
			base.OnResume();
		}

		protected override void OnPause()
		{
			base.OnPause();
		}

		protected override void OnStop()
		{
			base.OnStop();
		}

		protected override void OnDestroy()
		{
			mMainPresenter.Destroy();
			// Clearing the callback keeps a later environment update from reaching this destroyed
			// activity.
			DalviniaEnvironmentService.SharedService.DidUpdateEnvironment = null;
			base.OnDestroy();
		}

		protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
		{
			if (ActivityResult != null)
			{
				// The base implementation is not called. Results go only to subscribers of
				// ActivityResult.
				ActivityResult(requestCode, resultCode, data);
			}
		}

		private void ShowEndOfLife(string message)
		{
			var intent = new Intent(this, typeof(EndOfLifeActivity));
			intent.PutExtra(EndOfLifeActivity.EOL_MESSAGE, message);
			StartActivity(intent);
			// The activity finishes, so the end-of-life screen replaces it rather than sitting on
			// top of it.
			Finish();
		}
	}
}
