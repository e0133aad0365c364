/*
 * Loads a product's related products and shows them through a MoreProductAdapter, and the load and
 * Attach may finish in either order. ShowProduct resets state and starts the load, and Attach
 * finds the list and progress bar and calls PopulateView. A result that arrives while detached is
 * kept for the next Attach, and a load that fails while detached is retried there. Row taps open a
 * fetched version of the product. The Free button starts a download and reports progress and its
 * result to the adapter that was current when the download began.
 */
using System.Collections.Generic;
using Android.Views;
using Android.Widget;
using Dalvinia.Analytics;
using Dalvinia.Data;

namespace Dalvinia.Droid
{
    /// <summary>
    /// Lists the product's related products; a row's Free button downloads that product and a
    /// fetched one opens. Views are touched only between Attach and Detach.
    /// </summary>
    public class ProductMorePresenter : ProductPagePresenterBase
    {
        private volatile bool mAttached = false;
        /// <summary>
        /// Set only when a load fails while detached; Attach clears it and starts the load again.
        /// </summary>
        private bool mLoadFailed = false;
        private FragmentBase mFragment;
        private NavigationData mData;
        private Product mProduct;
        private List<Product> mRelatedProducts;
        private ListView mListView;
        private View mProgressBar;
        /// <summary>
        /// Created on the first fill after the list arrives and reused on each later Attach;
        /// ShowProduct resets it to null.
        /// </summary>
        private MoreProductAdapter mAdapter;

        public ProductMorePresenter(FragmentBase fragment)
        {
            mFragment = fragment;
        }

        public void ShowProduct(NavigationData data, Product product)
        {
            mData = data;
            mProduct = product;
            // Drops the previous product's list and adapter, so PopulateView shows the progress
            // bar rather than old rows until the new load ends.
            mRelatedProducts = null;
            mAdapter = null;
            mLoadFailed = false;
            LoadRelatedProducts();
        }

        public override void Attach(View rootView)
        {
            mAttached = true;
            mListView = rootView.FindViewById<ListView>(Resource.Id.list_view);
            mProgressBar = rootView.FindViewById(Resource.Id.ProgressBar);
            PopulateView();
            // A load that failed before the page was attached is tried again now.
            if (mLoadFailed)
            {
                mLoadFailed = false;
                LoadRelatedProducts();
            }
        }

        public override void Detach()
        {
            mAttached = false;
        }

        private async void LoadRelatedProducts()
        {
            IResult<IReadOnlyList<Product>> result = await Dalvinia.GetRelatedProducts(mProduct);
            if (result.Success)
            {
                // Kept even when detached; PopulateView then waits for Attach.
                mRelatedProducts = new List<Product>(result.Result);
                PopulateView();
            }
            else if (mAttached)
            {
                // The progress bar and the error dialog need views and an Activity, so only an
                // attached page reports the failure.
                mProgressBar.Visibility = ViewStates.Gone;
                ErrorHelper.ShowLoadingError(mFragment.Activity, 0, result.Error, Android.Resource.String.Ok);
            }
            else
            {
                mLoadFailed = true;
            }
        }

        /// <summary>
        /// Called from both LoadRelatedProducts and Attach; until the list arrives the progress bar
        /// shows.
        /// </summary>
        private void PopulateView()
        {
            if (!mAttached) return;

            if (mRelatedProducts == null)
            {
                mProgressBar.Visibility = ViewStates.Visible;
                return;
            }

            mProgressBar.Visibility = ViewStates.Gone;
            // Builds the adapter and tracks the screen once per product; a later Attach just sets
            // the same adapter on the new list view.
            if (mAdapter == null)
            {
                mAdapter = new MoreProductAdapter(mFragment.Activity, mRelatedProducts);
                mAdapter.ItemClick = OnItemClick;
                mAdapter.BuyProduct = OnBuyProduct;
                DalviniaAnalytics.Track(new MoreProductsScreenEvent(mData.Qualification, mData.Subject, mProduct));
            }
            mListView.Adapter = mAdapter;
        }

        /// <summary>
        /// Opens the first fetched of the product, its sample and its full version; a row with none
        /// fetched does nothing.
        /// </summary>
        private void OnItemClick(int position, Product product)
        {
            // For example, an unfetched product whose sample is fetched opens the sample, even if
            // its full version is fetched too.
            Product fetched = null;
            if (product.Fetched) fetched = product;
            else if (product.SampleProduct != null && product.SampleProduct.Fetched) fetched = product.SampleProduct;
            else if (product.FullProduct != null && product.FullProduct.Fetched) fetched = product.FullProduct;
            if (fetched == null) return;

            mData.Product = fetched;
            DalviniaAnalytics.Track(new ProductSelectedEvent(fetched));
            mFragment.Navigator.Next(NavigationScreen.MORE_PRODUCT_LIST, NavigationAction.SELECT_PRODUCT, mData);
        }

        private async void OnBuyProduct(int position, Product product)
        {
            // Captured before the await, so the result goes to the adapter that started the
            // download even if ShowProduct has replaced mAdapter in the meantime.
            var adapter = mAdapter;
            var task = Dalvinia.DownloadProduct(mData.Subject, product);
            // The row reads the running download and shows its progress bar.
            adapter.StartLoading(position);

            IResult<Product> result = await task;
            if (result.Success)
            {
                adapter.ItemLoaded(position, result.Result);
                DalviniaAnalytics.Track(new ProductDownloadedEvent(mData.Qualification, mData.Subject, result.Result));
            }
            else
            {
                adapter.LoadingFailed(position);
                // The adapter is updated even when detached, but the error dialog needs an
                // attached page.
                if (mAttached) ErrorHelper.ShowLoadingError(mFragment.Activity, 0, result.Error, Android.Resource.String.Ok);
                DalviniaAnalytics.Track(new ProductDownloadFailedEvent(mData.Qualification, mData.Subject, product, result.Error));
            }
        }
    }
}
