/*
 * Loads a qualification's subjects into a RecyclerView and reacts to taps and deletions.
 * ShowSubjects must be called before Attach, which tracks a screen event, finds the views and
 * starts LoadQualification. Each later change, whether a download finishing or a delete, ends in
 * another LoadQualification, whose result replaces mQualification and rebuilds the adapter when
 * subjects are present. Async results are dropped once Detach has cleared mAttached. Tapping a
 * subject with no fetched products subscribes to navigator events, so that a following
 * PRESENT_PRODUCT for an unfetched product starts its download.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using Dalvinia.Analytics;
using Dalvinia.Data;

namespace Dalvinia.Droid
{
    public class SubjectsPresenter
    {
        private Qualification mQualification;         // The qualification passed to ShowSubjects
        private RecyclerView mRecyclerView;            // The recyclerview that shows the subjects
        private View mProgressBar;                     // The progress bar showing while loading
        private SubjectAdapter mListAdapter;           // The adapter backing the recyclerview
        private FragmentBase mFragment;
        /// <summary>
        /// Volatile because async continuations read it; Attach sets it and Detach clears it.
        /// </summary>
        private volatile bool mAttached = false;

        public SubjectsPresenter(FragmentBase fragment)
        {
            mFragment = fragment;
        }

        public void ShowSubjects(Qualification qualification)
        {
            mQualification = qualification;
        }

        public string GetQualificationTitle()
        {
            // Needs ShowSubjects to have been called first; mQualification is read without a null
            // check.
            return mQualification.Title;
        }

        public void Attach(View rootView)
        {
            // Without a qualification nothing is set up and mAttached stays false, so later
            // callbacks do nothing.
            if(rootView == null || mQualification == null)
                return;

            DalviniaAnalytics.Track(new SubjectsScreenEvent(mQualification));

            mAttached = true;

            mProgressBar = rootView.FindViewById(Resource.Id.progressBar);
            mRecyclerView = rootView.FindViewById<RecyclerView>(Resource.Id.recyclerView);
            // Uses the fragment's Activity, so the fragment must already be attached to one.
            mRecyclerView.SetLayoutManager(new LinearLayoutManager(mFragment.Activity));
            mRecyclerView.HasFixedSize = true;

            LoadQualification();
        }

        public void Detach()
        {
            mAttached = false;
        }

        private async void OnNavigationEvent(NavigationEvent naviEvent, NavigationData data)
        {   
            // Only unfetched products are handled. The handler unsubscribes itself first, so one
            // subscription triggers at most one download, and it calls LoadQualification so the
            // progress bar shows while the download runs.
            if(naviEvent == NavigationEvent.PRESENT_PRODUCT)
            {   
                if(!data.Product.Fetched)
                {
                    mFragment.Navigator.Event -= OnNavigationEvent;

                    LoadQualification();
                    IResult<Product> result = await Dalvinia.DownloadProduct(data.Subject, data.Product);
                    // Both outcome handlers check mAttached, so a result that arrives after Detach
                    // is ignored.
                    if(result.Success)
                        OnProductDownloaded(data, result.Result);
                    else
                        OnProductDownloadError(data, result.Error);
                }
            }
        }

        private void OnProductDownloaded(NavigationData data, Product product)
        {
            if(!mAttached)
                return;

            DalviniaAnalytics.Track(new ProductDownloadedEvent(data.Qualification, data.Subject, product));
            LoadQualification();
        }

        private void OnProductDownloadError(NavigationData data, IError error)
        {
            if(!mAttached)
                return;

            LoadQualification();
            ShowError(error);

            DalviniaAnalytics.Track(new ProductDownloadFailedEvent(data.Qualification, data.Subject, data.Product, error));
        }

        /// <summary>
        /// Loads can overlap, for example one from a download and one from a delete; each result
        /// replaces mQualification as it arrives.
        /// </summary>
        private async void LoadQualification()
        {
            ShowProgressbar();
            IResult<Qualification> result = await Dalvinia.GetQualification(mQualification);
            OnQualificationResult(result);
        }

        private void OnQualificationResult(IResult<Qualification> result)
        {
            if(!mAttached)
                return;

            HideProgressbar();

            if(result.Success)
            {
                // Later loads and navigation data use this refreshed object.
                mQualification = result.Result;
                mRecyclerView.Visibility = ViewStates.Visible;
                // With no subjects the new adapter is empty, so no subject from an earlier load
                // keeps showing.
                if(mQualification.Subjects != null)
                {
                    PopulateView();
                }
            }
            else
            {
                ShowError(result.Error);
            }
        }

        private void PopulateView()
        {
            // A fresh adapter is built on each successful load, and its delegates route clicks
            // back to this presenter.
            mListAdapter = new SubjectAdapter(mRecyclerView.Context, mQualification);
            mListAdapter.ShowUndo = false;
            mListAdapter.ClickItem = OnSubjectItemClick;
            mListAdapter.DeleteItem = OnDeleteItemClick;
            mRecyclerView.SetAdapter(mListAdapter);
        }

        private void OnSubjectItemClick(SubjectItem item)
        {
            NavigationData nd = new NavigationData { Qualification = mQualification, Subject = item.Subject };

            INavigator n = mFragment.Navigator;
            if(nd.Subject.FetchedProducts.Count == 0)
            {
                // Removing before adding keeps at most one subscription, even after repeated taps.
                n.Event -= this.OnNavigationEvent;
                n.Event += this.OnNavigationEvent;
            }
            n.Next(NavigationScreen.QUALIFICATION, NavigationAction.SELECT_SUBJECT, nd);
        }

        private async void OnDeleteItemClick(SubjectItem item)
        {
            // Items that are null or have no subject are ignored.
            if(item != null && item.Subject != null)
            {
                // The row is flagged as deleting before the await so the list changes at once; the
                // reload afterwards shows the stored state.
                OnSubjectDeleting(item);
                await Dalvinia.DeleteSubject(mQualification, item.Subject);
                LoadQualification();
            }
        }

        private void OnSubjectDeleting(SubjectItem item)
        {
            item.IsDeleting = true;
            item.IsSelected = false;
            // Sorting comes before the redraw so the new flags are reflected in the order.
            mListAdapter.SortList();
            mListAdapter.NotifyDataSetChanged();
        }

        private void ShowProgressbar()
        {
            mProgressBar.Visibility = ViewStates.Visible;
        }

        private void HideProgressbar()
        {
            mProgressBar.Visibility = ViewStates.Gone;
        }

        private void ShowError(IError error)
        {
            ErrorHelper.ShowLoadingError(mFragment.Activity, 0, error, Android.Resource.String.Ok);
        }
    }
}
