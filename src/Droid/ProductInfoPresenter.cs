/*
 * Fills the information page with one product's cover, title, author and publisher. ShowProduct
 * supplies the product and Attach supplies the root view, and each calls PopulateView, which does
 * nothing until both are present. Detach clears only the flag, so a later ShowProduct won't write
 * into a detached view. Every fill also tracks a screen event.
 */
using Android.Views;
using Android.Widget;
using Dalvinia.Analytics;
using Dalvinia.Data;
using Square.Picasso;

namespace Dalvinia.Droid
{
    /// <summary>
    /// Fills the information tab with the product's cover, title, author and publisher.
    /// </summary>
    public class ProductInfoPresenter : ProductPagePresenterBase
    {
        private volatile bool mAttached = false;
        private FragmentBase mFragment;
        private Product mProduct;
        private View mRootView;

        public ProductInfoPresenter(FragmentBase fragment)
        {
            mFragment = fragment;
        }

        public void ShowProduct(NavigationData data, Product product)
        {
            mProduct = product;
            PopulateView();
        }

        public override void Attach(View rootView)
        {
            mAttached = true;
            mRootView = rootView;
            PopulateView();
        }

        /// <summary>
        /// mRootView is kept; only the flag stops PopulateView from using it.
        /// </summary>
        public override void Detach()
        {
            mAttached = false;
        }

        /// <summary>
        /// Called from both ShowProduct and Attach; whichever runs second fills the view.
        /// </summary>
        private void PopulateView()
        {
            if (!mAttached || mProduct == null) return;

            // The owning fragment's Activity provides Picasso's context, the icon dimensions and
            // the fallback strings.
            var context = mFragment.Activity;
            var cover = mProduct.GetProductCoverImage();
            if (!string.IsNullOrEmpty(cover))
            {
                Picasso.With(context)
                       .Load(new Java.IO.File(cover))
                       .Resize(context.Resources.GetDimensionPixelSize(Resource.Dimension.product_list_icon_width),
                               context.Resources.GetDimensionPixelSize(Resource.Dimension.product_list_icon_height))
                       .OnlyScaleDown()
                       .Into(mRootView.FindViewById<ImageView>(Resource.Id.Cover));
            }

            mRootView.FindViewById<TextView>(Resource.Id.Title).Text = mProduct.Title;
            mRootView.FindViewById<TextView>(Resource.Id.Author).Text = string.IsNullOrEmpty(mProduct.Author)
                ? context.GetString(Resource.String.explore_product_author_unknown) : mProduct.Author;
            mRootView.FindViewById<TextView>(Resource.Id.Publisher).Text = mProduct.Publisher != null && !string.IsNullOrEmpty(mProduct.Publisher.Name)
                ? mProduct.Publisher.Name : context.GetString(Resource.String.explore_product_publisher_unknown);

            // Runs on each fill, so attaching the page again tracks the screen again.
            DalviniaAnalytics.Track(new ProductInfoScreenEvent(mProduct));
        }
    }
}
