/*
 * Copies the products into a private list sorted by title without regard to case, then builds one
 * row per product. A row holds a cover loaded by Picasso from a local file and scaled into a fixed
 * icon box, the title, the author and the publisher, each falling back to a string resource when
 * missing, and a status indicator. GetItem wraps the product in a ProductObject for Java list
 * APIs, and item ids are positions.
 */
using System.Collections.Generic;
using Android.Content;
using Android.Views;
using Android.Widget;
using Dalvinia.Data;
using Square.Picasso;

namespace Dalvinia.Droid
{
    /// <summary>
    /// Products to choose from, sorted by title without regard to case. Every row is enabled, so
    /// the list raises item clicks for products not yet fetched.
    /// </summary>
    public class ProductAdapter : BaseAdapter
    {
        /// <summary>
        /// A private copy, so sorting never reorders the caller's list.
        /// </summary>
        private List<Product> mProducts = new List<Product>();
        private int mIconWidth;
        private int mIconHeight;
        private Context mContext;
        private LayoutInflater mInflater;

        public ProductAdapter(Context context, List<Product> products)
        {
            mContext = context;
            mInflater = LayoutInflater.From(context);

            // Read once here; GetView resizes every cover to this width and height.
            mIconWidth = mContext.Resources.GetDimensionPixelSize(Resource.Dimension.product_list_icon_width);
            mIconHeight = mContext.Resources.GetDimensionPixelSize(Resource.Dimension.product_list_icon_height);

            if (products != null && products.Count > 0)
            {
                mProducts.AddRange(products);
                mProducts.Sort((l, r) => Util.CompareIgnoreCases(l.Title, r.Title));
            }
        }

        public override Java.Lang.Object GetItem(int position)
        {
            return new ProductObject { Product = mProducts[position] };
        }

        public override long GetItemId(int position)
        {
            return position;
        }

        public override int Count
        {
            get { return mProducts.Count; }
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            View view = mInflater.Inflate(Resource.Layout.product_list_item, parent, false);
            var product = mProducts[position];

            var cover = product.GetProductCoverImage();
            // Without a cover path Picasso is skipped, and the ImageView keeps what the layout
            // gives it.
            if (!string.IsNullOrEmpty(cover))
            {
                // With OnlyScaleDown, covers smaller than the icon box keep their size and only
                // larger ones are resized.
                Picasso.With(mContext)
                       .Load(new Java.IO.File(cover))
                       .Resize(mIconWidth, mIconHeight)
                       .OnlyScaleDown()
                       .Into(view.FindViewById<ImageView>(Resource.Id.Cover));
            }

            view.FindViewById<TextView>(Resource.Id.Title).Text = product.Title;
            view.FindViewById<TextView>(Resource.Id.Author).Text = string.IsNullOrEmpty(product.Author)
                ? mContext.GetString(Resource.String.explore_product_author_unknown) : product.Author;
            view.FindViewById<TextView>(Resource.Id.Publisher).Text = product.Publisher != null && !string.IsNullOrEmpty(product.Publisher.Name)
                ? product.Publisher.Name : mContext.GetString(Resource.String.explore_product_publisher_unknown);

            // Fetched shows the check mark, a running download the progress bar, otherwise the arrow.
            bool loading = !product.Fetched && product.IsLoading();
            // The buy button is hidden on every row.
            view.FindViewById(Resource.Id.BuyButton).Visibility = ViewStates.Gone;
            // A fetched product never counts as loading, so the check mark and the progress bar
            // never show together.
            view.FindViewById(Resource.Id.CheckMark).Visibility = product.Fetched ? ViewStates.Visible : ViewStates.Gone;
            view.FindViewById(Resource.Id.ProgressBar).Visibility = loading ? ViewStates.Visible : ViewStates.Gone;
            // Invisible rather than Gone keeps the arrow's space, so rows keep one width. For
            // example, Fetched false and IsLoading true gives a visible progress bar, no check
            // mark and a hidden arrow.
            view.FindViewById(Resource.Id.NextArrow).Visibility = product.Fetched || loading ? ViewStates.Invisible : ViewStates.Visible;

            return view;
        }
    }
}
