/*
 * A list screen of examiners whose work is handed to ExaminersPresenter. MainPresenter calls
 * ShowExaminers on a new instance before it shows the fragment, so the presenter already holds its
 * data when OnViewCreated attaches it to the inflated view.
 */
using System;
using System.Collections.Generic;
using Android.OS;
using Android.Views;
using Dalvinia.Data;

namespace Dalvinia.Droid
{
	public class ExaminersFragment : FragmentBase
	{
		private ExaminersPresenter mPresenter;
		private string mTitle;

		public ExaminersFragment()
		{
			mPresenter = new ExaminersPresenter(this);
		}

		public void ShowExaminers(NavigationData data, IReadOnlyCollection<Examiner> examiners)
		{
			mPresenter.ShowExaminers(data, examiners);
		}

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			return inflater.Inflate(Resource.Layout.fragment_examiners, container, false);
		}

		public override void OnViewCreated(View view, Bundle savedInstanceState)
		{
			base.OnViewCreated(view, savedInstanceState);
			// The title is read here rather than in the constructor because string resources need
			// an attached context. FragmentBase.OnResume runs after this and pushes the title to
			// the toolbar.
			mTitle = GetString(Resource.String.examiners_title);
			mPresenter.Attach(view);
		}

		public override string GetToolbarTitle()
		{
			return mTitle;
		}
	}
}
