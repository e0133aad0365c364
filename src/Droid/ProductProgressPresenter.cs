using Android.Views;
using Android.Widget;
using Dalvinia.Analytics;
using Dalvinia.Data;

namespace Dalvinia.Droid
{
    /// <summary>
    /// Fills the progress tab from the product's progress report; its history row opens the quiz
    /// history. Views are touched only between Attach and Detach.
    /// </summary>
    public class ProductProgressPresenter : ProductPagePresenterBase
    {
        private volatile bool mAttached = false;
        private FragmentBase mFragment;
        private NavigationData mData;
        private Product mProduct;
        private ProgressReport mProgress;
        private ListView mListView;
        private ProductProgressAdapter mAdapter;

        public ProductProgressPresenter(FragmentBase fragment)
        {
            mFragment = fragment;
        }

        public void ShowProduct(NavigationData data, Product product)
        {
            mData = data;
            mProduct = product;
            mProgress = null;
            mAdapter = null;
            LoadProgressReport();
        }

        public override void Attach(View rootView)
        {
            mAttached = true;
            mListView = rootView.FindViewById<ListView>(Resource.Id.list_view);
            PopulateView();
        }

        public override void Detach()
        {
            mAttached = false;
        }

        /// <summary>
        /// Called by the topics tab after a topic is marked learned or unlearned.
        /// </summary>
        public void OnPercentageLearntChanged()
        {
            if (mProgress == null) return;

            mProgress.PercentageLearned = mProduct.PercentageLearned;
            if (mAdapter != null) mAdapter.Refresh();
        }

        private async void LoadProgressReport()
        {
            IResult<ProgressReport> result = await Dalvinia.GetProgressReport(mProduct);
            if (result.Success)
            {
                mProgress = result.Result;
                PopulateView();
            }
            else if (mAttached)
            {
                ErrorHelper.ShowLoadingError(mFragment.Activity, 0, result.Error, Android.Resource.String.Ok);
            }
        }

        /// <summary>
        /// Called from both LoadProgressReport and Attach; whichever runs second fills the list.
        /// </summary>
        private void PopulateView()
        {
            if (!mAttached || mProgress == null) return;

            if (mAdapter == null)
            {
                mAdapter = new ProductProgressAdapter(mFragment.Activity, mProgress, ShowQuizHistory);
                DalviniaAnalytics.Track(new ProgressReportScreenEvent(mProduct));
            }
            mListView.Adapter = mAdapter;
        }

        private void ShowQuizHistory()
        {
            var fragment = new QuizHistoryFragment();
            fragment.ShowQuizHistory(mData, mProduct);
            (mFragment.Activity as MainActivity).ShowFragment(fragment, false);
        }
    }
}
