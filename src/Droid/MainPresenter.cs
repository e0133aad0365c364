/*
 * Drives navigation for MainActivity. Screens raise navigator events, and OnNavigationEvent turns
 * each event into a new fragment, fills it with the NavigationData it received, and shows it. At
 * startup a user-data migration runs first. Home is reached either directly or after a successful
 * migration login, and it clears the back stack and reopens the last selected qualification. A
 * progress bar is shown while the migration and its login run.
 */
using System;
using System.Collections.Generic;
using Android.Views;
using Dalvinia.Data;

namespace Dalvinia.Droid
{
	public class MainPresenter
	{
		private MainActivity mActivity;
		private INavigator mNavigator;
		private LocationHelper mLocationHelper;
		private DrawerPresenter mDrawerPresenter;

		public INavigator Navigator
		{
			get { return mNavigator; }
		}

		public QualificationFragment QualificationFragment { get; set; }

		public MainPresenter(MainActivity activity)
		{
			mLocationHelper = new LocationHelper(activity);
			mActivity = activity;
			mNavigator = new Navigator();
			// Every screen shares this one navigator, so all of their events arrive in
			// OnNavigationEvent.
			mNavigator.Event += OnNavigationEvent;

			mDrawerPresenter = new DrawerPresenter(activity, this);
			mDrawerPresenter.Setup(Resource.Id.drawer_layout);

			LoadSettings();
		}

		public void Destroy()
		{
			mLocationHelper.Destroy();
		}

		public bool OnOptionsItemSelected(IMenuItem item)
		{
			return mDrawerPresenter.DrawerToggle.OnOptionsItemSelected(item);
		}

		public void OnNavigationEvent(NavigationEvent naviEvent, NavigationData data)
		{
			// Events not listed here are ignored.
			switch (naviEvent)
			{
				case NavigationEvent.BACK:
					Back();
					break;
				case NavigationEvent.PRESENT_QUALIFICATION:
					PresentQualification(data.Qualification);
					break;
				case NavigationEvent.PRESENT_EXAMINER_LIST:
					PresentExaminerList(data, data.Subject.ExaminersWithProducts);
					break;
				case NavigationEvent.PRESENT_PRODUCT_LIST:
					PresentProductList(data, data.ProductList);
					break;
				case NavigationEvent.PRESENT_PRODUCT:
					PresentProduct(data, data.Product);
					break;
			}
		}

		public int ShowFragment(FragmentBase fragment, bool animate)
		{
			return mActivity.ShowFragment(fragment, animate);
		}

		public void PostInit()
		{
			// If a migration starts, Home is delayed until its login succeeds
			// (OnMigrationLoginFinished leads to OnLoginStateChanged).
			if (!StartMigration())
			{
				Home();
			}
		}

		public void Home()
		{
			// A null name with the inclusive flag pops every back stack entry, leaving only the
			// qualification fragment from the layout.
			mActivity.PopBackStack(null, Android.Support.V4.App.FragmentManager.PopBackStackInclusive);
			NavigateToLastSelectedQualification();
		}

		private void NavigateToLastSelectedQualification()
		{
			var qualification = Dalvinia.LastSelectedQualification;
			if (qualification != null)
			{
				PresentQualification(qualification);
			}
		}

		private void OnLoginStateChanged()
		{
			Home();
		}

		private void PresentQualification(Qualification qualification)
		{
			var fragment = new SubjectsFragment();
			fragment.Navigator = mNavigator;
			fragment.ShowSubjects(qualification);
			ShowFragment(fragment, false);

			// The choice is stored, so the next Home call reopens this qualification.
			Dalvinia.SelectQualification(qualification);
		}

		private void PresentExaminerList(NavigationData data, IReadOnlyCollection<Examiner> examiners)
		{
			var fragment = new ExaminersFragment();
			fragment.Navigator = mNavigator;
			fragment.ShowExaminers(data, examiners);
			ShowFragment(fragment, false);
		}

		private void PresentProductList(NavigationData data, IReadOnlyCollection<Product> products)
		{
			var fetchedProducts = new List<Product>();
			foreach (var product in products)
			{
				if (product.Fetched)
				{
					fetchedProducts.Add(product);
				}
			}

			// With one fetched product, the code opens it directly. With two or more, it shows a
			// bookshelf of only the fetched ones. With none, it shows the full product list.
			if (fetchedProducts.Count == 1)
			{
				PresentProduct(data, fetchedProducts[0]);
			}
			else if (fetchedProducts.Count > 1)
			{
				var fragment = new BookShelfFragment();
				fragment.Navigator = mNavigator;
				fragment.ShowProducts(data, fetchedProducts);
				ShowFragment(fragment, false);
			}
			else
			{
				var fragment = new ProductsFragment();
				fragment.Navigator = mNavigator;
				fragment.ShowProducts(data, products);
				ShowFragment(fragment, false);
			}
		}

		private void PresentProduct(NavigationData data, Product product)
		{
			if (data == null || product == null)
				return;

			// Level 1 keeps the subjects screen pushed by PresentQualification. Level 0 clears
			// everything above the qualification fragment.
			if (data.Qualification.HasSubject())
			{
				mActivity.PopBackStackTo(1);
			}
			else
			{
				mActivity.PopBackStackTo(0);
			}

			// An unfetched product under a qualification that has subjects opens no product screen
			// here. The stack is only rewound to the subjects screen.
			if (product.Fetched || !data.Qualification.HasSubject())
			{
				var fragment = new ProductFragment();
				fragment.Navigator = mNavigator;
				fragment.ShowProduct(data, product);
				ShowFragment(fragment, false);
			}
		}

		private void Back()
		{
			mActivity.PopBackStack();
		}

		private void LoadSettings()
		{
			QuizSettings.Instance(mActivity);
		}

		private void ShowProgressBar()
		{
			mActivity.FindViewById(Resource.Id.progress_bar).Visibility = ViewStates.Visible;
		}

		private void HideProgressBar()
		{
			mActivity.FindViewById(Resource.Id.progress_bar).Visibility = ViewStates.Gone;
		}

		private bool StartMigration()
		{
			var migrator = new UserDataMigrator(mActivity);
			migrator.MigrationStrated = OnMigrationStarted;
			migrator.MigrationFinished = OnMigrationFinished;
			migrator.MigrationLoginStarted = OnMigrationLoginStarted;
			migrator.MigrationLoginFinished = OnMigrationLoginFinished;
			// The return value says whether a migration began, which decides whether PostInit goes
			// Home itself.
			return migrator.StartMigration();
		}

		private void OnMigrationStarted()
		{
			ShowProgressBar();
		}

		private void OnMigrationFinished()
		{
			HideProgressBar();
		}

		private void OnMigrationLoginStarted()
		{
			ShowProgressBar();
		}

		private void OnMigrationLoginFinished(IResult<User> result)
		{
			HideProgressBar();
			if (result.Success)
			{
				OnLoginStateChanged();
			}
			else
			{
				// On failure, only an alert is shown, and Home is not called.
				AlertHelper.ShowWithOkButton(mActivity, Resource.String.error_title, Resource.String.migration_login_failed,
					Android.Resource.String.Ok, null);
			}
		}
	}
}
