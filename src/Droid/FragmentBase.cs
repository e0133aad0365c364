/*
 * The base for the app's content fragments. Each fragment exposes the Navigator that presenters
 * use to move between screens. On resume it pushes its own title into the hosting MainActivity's
 * toolbar, and on detach it tells that activity, so the activity can restore the title of the
 * screen underneath.
 */
using System;
using Android.OS;
using Android.Views;

namespace Dalvinia.Droid
{
	public abstract class FragmentBase : Android.Support.V4.App.Fragment, INavigatorProvider
	{
		public abstract string GetToolbarTitle();

		public INavigator Navigator { get; set; }

		public FragmentBase()
		{
		}

		public override void OnViewCreated(View view, Bundle savedInstanceState)
		{
			base.OnViewCreated(view, savedInstanceState);
			HasOptionsMenu = false;
		}

		public override void OnResume()
		{
			base.OnResume();
			var activity = Activity as MainActivity;
			// The title is set on every resume, so returning to a fragment from the back stack
			// restores its title.
			activity.SetToolbarTitle(GetToolbarTitle());
		}

		public override void OnDetach()
		{
			(Activity as MainActivity).OnFragmentDetached(this);
			base.OnDetach();
		}

		public virtual bool OnBackPressed()
		{
			// Returning false leaves back handling to the activity's default behaviour. Subclasses
			// return true to consume the press.
			return false;
		}

		public void RunOnUiThread(Action action)
		{
			Activity.RunOnUiThread(action);
		}
	}
}
