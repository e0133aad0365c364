/*
 * Feeds a ViewPager with pages described by ProductPageItem, each naming a layout, a title and a
 * presenter. The adapter creates a ProductPageFragment per position carrying the matching item.
 * The fragment inflates that layout and passes the view to the presenter's Attach, then calls
 * Detach when the view is destroyed, so the presenter's binding follows the fragment's view
 * lifecycle.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Support.V4.App;
using Android.Support.V4.View;
using Android.Views;
using Java.Lang;
using Object = Java.Lang.Object;

namespace Dalvinia.Droid
{
    public class ProductPageItem
    {
        public string Title { get; set; }
        /// <summary>
        /// Layout resource id that ProductPageFragment inflates.
        /// </summary>
        public int Layout { get; set; }
        /// <summary>
        /// Receives Attach with the inflated view and Detach when that view goes away; may be null,
        /// which the fragment tolerates.
        /// </summary>
        public ProductPagePresenterBase Presenter { get; set; }
    }

    class ProductPageFragment : Android.Support.V4.App.Fragment
    {
        public ProductPageItem PageItem { get; set; }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle state)
        {
            // A page the child fragment manager restored was never given its PageItem, so it shows
            // nothing.
            if (PageItem == null) return null;
            // attachToRoot is false because the fragment framework adds the returned view to the
            // container itself.
            View v = inflater.Inflate(PageItem.Layout, container, false);

            // Runs after inflation so the presenter can find its child views in v.
            PageItem?.Presenter?.Attach(v);

            return v;
        }

        public override void OnDestroyView()
        {
            PageItem?.Presenter?.Detach();
            base.OnDestroyView();
        }
    }

    public class ProductPagerAdapter : FragmentPagerAdapter
    {
        /// <summary>
        /// Held by reference, not copied; Count and GetItem read it on each call.
        /// </summary>
        private List<ProductPageItem> mPages;

        public ProductPagerAdapter(Android.Support.V4.App.FragmentManager fm, List<ProductPageItem> pages) : base(fm)
        {
            mPages = pages;
        }

        public override int Count => mPages.Count;

        public override Android.Support.V4.App.Fragment GetItem(int position)
        {
            // The item is set through a property and is not saved in the fragment's state, which
            // is why a restored fragment has no PageItem.
            return new ProductPageFragment { PageItem = mPages[position] };
        }

        public override ICharSequence GetPageTitleFormatted(int position)
        {
            // Wrapped in a Java string because the pager expects an ICharSequence.
            return new Java.Lang.String(mPages[position].Title);
        }
    }
}
