/*
 * Wires up the navigation drawer. Setup finds the DrawerLayout, attaches an ActionBarDrawerToggle
 * as its listener and installs a fresh DrawerAdapter on the drawer's list. Setup must run before
 * the other members, because the drawer, toggle and list fields stay null until then. Menu taps
 * arrive as ids through the adapter's ItemClick; each tap closes the drawer and then calls the
 * main presenter's Home or shows a fragment through the activity.
 */
using Android.Content.Res;
using Android.Support.V4.Widget;
using Android.Views;
using Android.Widget;
using Dalvinia.Analytics;

namespace Dalvinia.Droid
{
    /// <summary>
    /// Navigation drawer presenter.
    /// </summary>
    public class DrawerPresenter
    {
        private MainActivity mActivity;
        private MainPresenter mMainPresenter;

        private DrawerLayout mDrawer;
        private Android.Support.V7.App.ActionBarDrawerToggle mToggle;

        private ListView mListView;
        private DrawerAdapter mDrawerAdapter;

        public Android.Support.V7.App.ActionBarDrawerToggle DrawerToggle
        {
            get { return mToggle; }
        }

        /// <summary>
        /// Once Destroy sets this, Refresh does nothing; it is volatile, so a write from another
        /// thread is seen.
        /// </summary>
        private volatile bool mDestroyed = false;

        /// <summary>
        /// Creates an instance of the drawer presenter.
        /// </summary>
        /// <param name="mainActivity">The main activity.</param>
        /// <param name="mainPresenter">The main presenter.</param>
        public DrawerPresenter(MainActivity mainActivity, MainPresenter mainPresenter)
        {
            mActivity = mainActivity;
            mMainPresenter = mainPresenter;
        }

        /// <summary>
        /// Setup various stuff for the drawer.
        /// </summary>
        /// <param name="drawerId">Drawer identifier.</param>
        public void Setup(int drawerId)
        {
            mDrawer = mActivity.FindViewById<DrawerLayout>(drawerId);
            mToggle = new Android.Support.V7.App.ActionBarDrawerToggle(mActivity, mDrawer, Resource.String.drawer_open, Resource.String.drawer_close);
            mDrawer.SetDrawerListener(mToggle);
            // Aligns the toggle's indicator with whether the drawer is open right now.
            mToggle.SyncState();

            mListView = mDrawer.FindViewById<ListView>(Resource.Id.drawer_listview);
            Refresh();
        }

        public void Destroy()
        {
            mDestroyed = true;
        }

        private void OnLogoutStart()
        {
            ShowProgressBar();
        }

        private void Refresh()
        {
            // Each call that passes this check builds a new adapter and reattaches the click
            // handler, replacing the previous adapter.
            if (mDestroyed) return;

            mDrawerAdapter = new DrawerAdapter(mActivity);
            mListView.Adapter = mDrawerAdapter;
            mDrawerAdapter.ItemClick = OnItemClick;
        }

        private void OnItemClick(long itemId)
        {
            // The drawer closes before the switch. Ids 0, 1 and 2 come from DrawerMainMenuAdapter,
            // and any other id only closes the drawer.
            CloseDrawer();

            // These item ids are the Action constant values.
            switch (itemId)
            {
                case 0:
                    mMainPresenter.Home();
                    break;
                case 1:
                    ShowQuizSettingsFragment();
                    break;
                case 2:
                    ShowInfoFragment();
                    break;
            }
        }

        private void CloseDrawer()
        {
            // Closes the drawer panel that contains the menu list view.
            mDrawer.CloseDrawer(mListView);
        }

        private void ShowQuizSettingsFragment()
        {
            mActivity.ShowFragment(new QuizSettingsFragment(), false);
        }

        private void ShowInfoFragment()
        {
            mActivity.ShowFragment(new InfoFragment(), false);
        }

        /// <summary>
        /// Shows the progress bar.
        /// </summary>
        private void ShowProgressBar()
        {
            mActivity.FindViewById(Resource.Id.drawer_progress).Visibility = ViewStates.Visible;
        }

        /// <summary>
        /// Hides the progress bar.
        /// </summary>
        private void HideProgressBar()
        {
            mActivity.FindViewById(Resource.Id.drawer_progress).Visibility = ViewStates.Gone;
        }
    }

    /// <summary>
    /// Drawer navigation item.
    /// </summary>
    class DrawerItem : Java.Lang.Object
    {
        /// <summary>
        /// -1 for dividers and subheaders; 0, 1 or 2 for the menu actions.
        /// </summary>
        public long Id { get; set; }
        /// <summary>
        /// String and drawable resource ids, where 0 means none.
        /// </summary>
        public int Title { get; set; }
        public int Drawable { get; set; }
        public bool IsDivider { get; set; }
        public bool IsSubheader { get; set; }
        public bool Clickable { get; set; }
    }
}
