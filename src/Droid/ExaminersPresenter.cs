/*
 * Backs the examiner list. It copies the examiners it is given, binds them to a ListView when
 * attached, and reports screen and selection analytics. On a tap it writes the chosen examiner
 * into the shared NavigationData and passes that same object on to the navigator.
 */
using System.Collections.Generic;
using Android.Views;
using Android.Widget;
using Dalvinia.Analytics;
using Dalvinia.Data;

namespace Dalvinia.Droid
{
	public class ExaminersPresenter
	{
		private NavigationData mData;
		private List<Examiner> mExaminerList;
		private ListView mListView;
		private BaseAdapter mListAdapter;
		private INavigatorProvider mNavigatorProvider;

		public ExaminersPresenter(INavigatorProvider provider)
		{
			mNavigatorProvider = provider;
		}

		public void ShowExaminers(NavigationData data, IReadOnlyCollection<Examiner> examiners)
		{
			mData = data;
			// The list is copied, so later changes to the caller's collection don't reach the
			// adapter. A null collection gives an empty list.
			mExaminerList = new List<Examiner>();
			if (examiners != null)
				mExaminerList.AddRange(examiners);
		}

		public void Attach(View rootView)
		{
			// A fragment the system recreated was never given its examiners.
			if (rootView == null || mData == null)
				return;

			mListView = rootView.FindViewById<ListView>(Resource.Id.list_view);
			if (mListView != null)
			{
				mListAdapter = new ExaminerAdapter(rootView.Context, mExaminerList);
				mListView.Adapter = mListAdapter;
				mListView.ItemClick += OnListItemClick;

				// The screen event is sent only when the list view was found.
				DalviniaAnalytics.Track(new ExaminersScreenEvent(mData.Qualification, mData.Subject));
			}
		}

		public void OnExaminerClick(int position)
		{
			var item = mListAdapter.GetItem(position) as ExaminerObject;
			// This mutates the NavigationData that came from the previous screen. Each later
			// screen sees the examiner through the same object.
			mData.Examiner = item.Examiner;
			mNavigatorProvider.Navigator.Next(NavigationScreen.EXAMINER_LIST, NavigationAction.SELECT_EXAMINER, mData);

			DalviniaAnalytics.Track(new ExaminerSelectedEvent(mData.Qualification, mData.Subject, mData.Examiner));
		}

		private void OnListItemClick(object sender, AdapterView.ItemClickEventArgs args)
		{
			OnExaminerClick(args.Position);
		}
	}
}
