/*
 * Drives a product screen with four tabbed pages (topics, progress, information, more), each
 * backed by its own sub-presenter created up front with the hosting fragment. ShowProduct has to
 * store the navigation data and product before Attach runs, because Attach builds the pager and
 * tab strip and then reads the product at once. A product not yet fetched is downloaded
 * asynchronously. On success the stored product is replaced and the page presenters are refreshed;
 * on failure an error dialog is shown. Both outcomes are tracked in analytics, and neither touches
 * the screen after Detach.
 */
using Android.App;
using Android.Views;
using Android.Widget;
using Android.Support.V4.App;
using System.Collections.Generic;
using Android.Support.V4.View;
using com.refractored;

using Dalvinia.Data;
using Dalvinia.Analytics;

namespace Dalvinia.Droid
{
    public class ProductPresenter
    {
        private NavigationData mData;
        private Product mProduct;

        private PagerSlidingTabStrip mTabs;
        private ViewPager mPager;

        private FragmentBase mFragment;

        private ProductTopicsPresenter mTopicsPresenter;
        private ProductProgressPresenter mProgressPresenter;
        private ProductInfoPresenter mInfoPresenter;
        private ProductMorePresenter mMorePresenter;

        /// <summary>
        /// Set by Attach and cleared by Detach; the download callbacks check it, so a result
        /// arriving after the view is torn down changes nothing.
        /// </summary>
        private volatile bool mAttached = false;

        public ProductPresenter(FragmentBase fragment)
        {
            mFragment = fragment;
            mTopicsPresenter = new ProductTopicsPresenter(fragment);
            mProgressPresenter = new ProductProgressPresenter(fragment);
            mInfoPresenter = new ProductInfoPresenter(fragment);
            mMorePresenter = new ProductMorePresenter(fragment);
        }

        public void ShowProduct(NavigationData data, Product product)
        {
            mData = data;
            mProduct = product;
        }

        public void Attach(View rootView)
        {
            // Raised before the load starts so a download that completes while still attached is
            // applied.
            mAttached = true;
            mPager = rootView.FindViewById<ViewPager>(Resource.Id.pager);
            // Nested pages use the child fragment manager; tab order is the order BuildDisplayList
            // adds them.
            mPager.Adapter = new ProductPagerAdapter(mFragment.ChildFragmentManager, BuildDisplayList());
            mTabs = rootView.FindViewById<PagerSlidingTabStrip>(Resource.Id.tabs);
            // The pager's adapter is set first because the tab strip builds its tabs from it.
            mTabs.SetViewPager(mPager);
            LoadProduct();
        }

        public void Detach()
        {
            mAttached = false;
            mTopicsPresenter.Detach();
        }

        /// <summary>
        /// Attach does not wait for this. An already fetched product skips the download and
        /// refreshes the pages immediately.
        /// </summary>
        private async void LoadProduct()
		{
            if (!mProduct.Fetched)
            {
                // The download is requested with the navigation data's subject plus the current,
                // unfetched product.
                IResult<Product> result = await Dalvinia.DownloadProduct(mData.Subject, mProduct);
                if (result.Success)
                {
                    OnProductDownloaded(result.Result);
                }
                else
                {
                    OnProductDownloadError(result.Error, mProduct);
                }
            }
            else
            {
                Refresh();
            }
        }

        private void OnProductDownloaded(Product product)
        {
            if (!mAttached)
                return;
            
            // The downloaded copy replaces the stored one so Refresh and the analytics event use
            // the fetched data.
            mProduct = product;
            Refresh();
            DalviniaAnalytics.Track(new ProductDownloadedEvent(mData.Qualification, mData.Subject, mProduct));
        }

        private string GetString(int res)
        {
            return mFragment.GetString(res);
        }

        private List<ProductPageItem> BuildDisplayList()
        {
            List<ProductPageItem> pages = new List<ProductPageItem>();
            // The order of these four adds is the tab order: topics, progress, information, more.
            pages.Add(new ProductPageItem { Title = GetString(Resource.String.lbl_topics), Layout = Resource.Layout.fragment_product_topic, Presenter = mTopicsPresenter });
            pages.Add(new ProductPageItem { Title = GetString(Resource.String.lbl_progress), Layout = Resource.Layout.fragment_product_progress, Presenter = mProgressPresenter });
            pages.Add(new ProductPageItem { Title = GetString(Resource.String.lbl_information), Layout = Resource.Layout.fragment_product_information, Presenter = mInfoPresenter });
            pages.Add(new ProductPageItem { Title = GetString(Resource.String.lbl_more), Layout = Resource.Layout.fragment_product_more, Presenter = mMorePresenter });
            return pages;
        }

        private void OnProductDownloadError(IError error, Product product)
        {
            if (!mAttached)
                return;

            // The stored product stays the unfetched one, so the pages are not refreshed on
            // failure.
            ErrorHelper.ShowLoadingError(mFragment.Activity, 0, error, Android.Resource.String.Ok);
            DalviniaAnalytics.Track(new ProductDownloadFailedEvent(mData.Qualification, mData.Subject, product, error));
        }

        private void Refresh()
        {
            mTopicsPresenter.ShowTopics(mData, mProduct, null, mProduct.Categories);
            mProgressPresenter.ShowProduct(mData, mProduct);
            mInfoPresenter.ShowProduct(mData, mProduct);
            mMorePresenter.ShowProduct(mData, mProduct);
            // Links the topics page to the progress page so a learnt-percentage change updates
            // progress; plain assignment replaces any earlier handler on each refresh instead of
            // stacking one.
            mTopicsPresenter.PercentageLearntChanged = mProgressPresenter.OnPercentageLearntChanged;
        }

        /// <summary>
        /// Shows the activity-wide progress view; the hide method below uses Gone so the view also
        /// gives up its layout space.
        /// </summary>
        private void ShowMainProgressBar()
        {
            (mFragment.Activity as Activity).FindViewById(Resource.Id.main_progress).Visibility = ViewStates.Visible;
		}

        private void HideMainProgressBar()
        {
			(mFragment.Activity as Activity).FindViewById(Resource.Id.main_progress).Visibility = ViewStates.Gone;
        }
    }
}
