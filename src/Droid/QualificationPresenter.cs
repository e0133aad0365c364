/*
 * Loads and shows the qualification list in a sticky-header list and turns a tap into a navigator
 * event. Attach wires listeners, creates a Handler on the calling thread and posts the first load
 * to it. A user change is posted through the same handler to reload. Detach drops pending posts
 * and clears mAttached, so results that arrive afterwards are ignored.
 */
using System;
using System.Collections.Generic;
using Android.OS;
using Android.Views;
using Android.Widget;
using com.refractored.components.stickylistheaders;
using com.refractored.components.stickylistheaders.Interfaces;
using Dalvinia.Analytics;
using Dalvinia.Data;

namespace Dalvinia.Droid
{
	/// <summary>
	/// It extends Java.Lang.Object so that it can be registered as a Java click listener on the
	/// list.
	/// </summary>
	public class QualificationPresenter : Java.Lang.Object, IOnHeaderListClickListener, AdapterView.IOnItemClickListener
	{
		private StickyListHeadersListView mListView;
		private View mProgressBar;
		private QualificationAdapter mListAdapter;
		private FragmentBase mFragment;
		private Handler mHandler;
		private volatile bool mAttached = false;

		public QualificationPresenter(FragmentBase fragment)
		{
			mFragment = fragment;
		}

		public void Attach(View rootView)
		{
			if (rootView == null)
				return;

			DalviniaAnalytics.Track(new QualificationsScreenEvent());

			mListView = rootView.FindViewById<StickyListHeadersListView>(Resource.Id.list_view);
			mListView.OnItemClickListener = this;
			mListView.OnHeaderListClickListener = this;
			mProgressBar = rootView.FindViewById(Resource.Id.loading_progress);

			mAttached = true;
			// A Handler made without a Looper posts to the thread that called Attach. This
			// marshals the UserChanged callback, which may fire elsewhere, onto that thread.
			mHandler = new Handler();
			mHandler.Post(LoadQualifications);
			Dalvinia.UserChanged = user => mHandler.Post(OnLoginStateChanged);
		}

		public void Detach()
		{
			mHandler.RemoveCallbacksAndMessages(null);
			mAttached = false;
		}

		public void OnItemClick(AdapterView parent, View view, int position, long id)
		{
			var item = mListAdapter.GetItem(position) as QualificationObject;
			// Each selection starts a new NavigationData that holds only the qualification. Later
			// screens fill in the rest.
			var data = new NavigationData { Qualification = item.Qualification };
			mFragment.Navigator.Next(NavigationScreen.QUALIFICATION_LIST, NavigationAction.SELECT_QUALIFICATION, data);
		}

		public void OnHeaderClick(StickyListHeadersListView listView, View header, int itemPosition, long headerId, bool currentlySticky)
		{
		}

		private async void LoadQualifications()
		{
			// The progress bar is shown before the await. OnQualificationsLoaded hides it only if
			// the presenter is still attached.
			mProgressBar.Visibility = ViewStates.Visible;
			IResult<IReadOnlyList<Qualification>> result = await Dalvinia.GetQualifications();
			OnQualificationsLoaded(result);
		}

		private void OnQualificationsLoaded(IResult<IReadOnlyList<Qualification>> result)
		{
			// A load that finishes after Detach must not touch views or show errors.
			if (!mAttached)
				return;

			mProgressBar.Visibility = ViewStates.Gone;
			if (result.Success)
				ShowQualifications(result.Result);
			else
				ErrorHelper.ShowLoadingError(mFragment.Activity, 0, result.Error, Android.Resource.String.Ok);
		}

		private void ShowQualifications(IReadOnlyList<Qualification> qualifications)
		{
			mListView.Visibility = ViewStates.Visible;
			mListAdapter = new QualificationAdapter(mFragment.Activity, qualifications);
			mListView.Adapter = mListAdapter;
		}

		private void OnLoginStateChanged()
		{
			if (mAttached)
				LoadQualifications();
		}
	}
}
