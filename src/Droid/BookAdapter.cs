/*
 * Backs a swipeable book list in which each row pairs a content view with a menu view holding
 * delete and undo buttons. The content view shows the cover, title, author, publisher and a
 * download, progress or arrow indicator. The constructor copies and sorts the products once, and
 * every position used afterwards, in binding, in ItemLoaded and in the three callbacks, indexes
 * that sorted copy rather than the caller's list. OnBindViewHolder splits each swipe holder into
 * its item and menu halves and binds them separately. Taps become ClickItem, DeleteItem or
 * DownloadItem calls carrying the position and product, and nothing happens when the matching
 * delegate is unset.
 */
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using Dalvinia.Data;
using Java.IO;
using Square.Picasso;
using String = System.String;

namespace Dalvinia.Droid
{
    public class BookAdapter : SwipeListAdapter
    {
        /// <summary>
        /// Handlers receive the row position in the adapter's sorted order, together with the
        /// product stored at that position when the tap is handled.
        /// </summary>
        public delegate void ClickItemDelegate(int position, Product item);
        public delegate void DeleteItemDelegate(int position, Product item);
        public delegate void DownloadItemDelegate(int position, Product item);

        public ClickItemDelegate ClickItem { get; set; }
        public DeleteItemDelegate DeleteItem { get; set; }
        public DownloadItemDelegate DownloadItem { get; set; }

        /// <summary>
        /// When true, BindMenuViewHolder shows the undo button and its divider and wires the undo
        /// tap; when false both are hidden on every bound menu.
        /// </summary>
        private bool mShowUndo = false;

        /// <summary>
        /// The label and the download button colour are resolved once in the constructor, so
        /// binding a row does not read resources again.
        /// </summary>
        private String mStrFree;
        private Color mDownloadBtnBg;
        private Context mContext;

        /// <summary>
        /// The adapter's own copy of the products, so row positions follow its sort order and not
        /// the order of the list passed in.
        /// </summary>
        private List<Product> mProducts = new List<Product>();
        private LayoutInflater mInflater;

        /// <summary>
        /// Pixel size of the cover thumbnail, read from dimension resources and used as the Picasso
        /// resize target.
        /// </summary>
        private int mIconWidth;
        private int mIconHeight;

        public BookAdapter(Context context, List<Product> products)
        {
            mContext = context;

            mInflater = LayoutInflater.From(context);
            mIconWidth = context.Resources.GetDimensionPixelSize(Resource.Dimension.product_cell_icon_width);
            mIconHeight = context.Resources.GetDimensionPixelSize(Resource.Dimension.product_cell_icon_height);

            mStrFree = mContext.GetString(Resource.String.free);
            mDownloadBtnBg = Util.GetColor(mContext, Resource.Color.theme_primary);

            // A null or empty list leaves mProducts empty, so ItemCount is 0 and nothing is bound.
            if (products != null && products.Count > 0)
            {
                mProducts.AddRange(products);
                // Sorts only the copy, by title with a case-insensitive comparison; for example
                // "algebra" sorts before "Biology" even though lowercase letters have higher
                // character codes.
                mProducts.Sort((l, r) => { return Util.CompareIgnoreCases(l.Title, r.Title); });
            }
        }

        /// <summary>
        /// Replaces the product at a sorted position, for example with a downloaded copy, and asks
        /// the list to rebind just that row; the position must lie within 0 to ItemCount-1 or the
        /// list indexer throws.
        /// </summary>
        public void ItemLoaded(int position, Product downloadedProduct)
        {
            mProducts[position] = downloadedProduct;
            NotifyItemChanged(position);
        }

        public override int ItemCount
        {
            get { return mProducts.Count; }
        }

        public override Android.Support.V7.Widget.RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            return CreateSwipeViewHolder(parent);
        }

        public override void OnBindViewHolder(Android.Support.V7.Widget.RecyclerView.ViewHolder holder, int position)
        {
            // The cast assumes the holder came from CreateSwipeViewHolder in OnCreateViewHolder;
            // that holder carries an item holder and a menu holder, which are bound separately.
            var swipeHolder = holder as SwipeViewHolder;

            BindItemViewHolder(swipeHolder.ItemViewHolder, position);
            BindMenuViewHolder(swipeHolder.MenuViewHolder, position);
        }

        protected override Android.Support.V7.Widget.RecyclerView.ViewHolder OnCreateSwipeItemViewHolder(ViewGroup parent)
        {
            return CreateItemViewHolder(parent);
        }

        protected override Android.Support.V7.Widget.RecyclerView.ViewHolder OnCreateSwipeMenuViewHolder(ViewGroup parent)
        {
            return CreateMenuViewHolder(parent);
        }

        /// <summary>
        /// While the author is null or empty, the loading placeholder string is shown instead.
        /// </summary>
        private String GetAuthorName(String author)
        {
            if (!String.IsNullOrEmpty(author))
                return author;
            return mContext.GetString(Resource.String.loading_author);
        }

        /// <summary>
        /// The placeholder covers both a missing publisher and a publisher whose name is null or
        /// empty.
        /// </summary>
        private String GetPublisherName(Publisher publisher)
        {
            if (publisher != null && !String.IsNullOrEmpty(publisher.Name))
                return publisher.Name;
            return mContext.GetString(Resource.String.loading_publisher); 
        }

        /// <summary>
        /// Creating the viewholder for the MAIN content.
        /// </summary>
        /// <returns>The view holder.</returns>
        /// <param name="parent">Parent.</param>
        private Android.Support.V7.Widget.RecyclerView.ViewHolder CreateItemViewHolder(ViewGroup parent)
        {
            View v = mInflater.Inflate(Resource.Layout.book_cell, parent, false);
            return new ItemViewHolder(v);
        }

        /// <summary>
        /// Creating the viewholder for the context menu.
        /// </summary>
        /// <returns>The view holder.</returns>
        /// <param name="parent">Parent.</param>
        private Android.Support.V7.Widget.RecyclerView.ViewHolder CreateMenuViewHolder(ViewGroup parent)
        {
            View v = mInflater.Inflate(Resource.Layout.book_cell_menu, parent, false);
            return new MenuViewHolder(v);
        }

        private void BindItemViewHolder(Android.Support.V7.Widget.RecyclerView.ViewHolder h, int position)
        {
            var holder = h as ItemViewHolder;
            // The handler keeps the position passed to this bind, and OnItemClick looks the
            // product up again from that position when tapped.
            holder.ItemView.SetClick(delegate
            {
                OnItemClick(position);
            });

            var product = mProducts[position];
            var imgPath = product.GetProductCoverImage();
            // With no cover path nothing is loaded, and a recycled view drops the previous
            // thumbnail and any load still on its way to it.
            if (!String.IsNullOrEmpty(imgPath))
            {
                // Loads the cover from a local file, resized to the cell's icon size;
                // OnlyScaleDown keeps images already smaller than that from being enlarged.
                Picasso.With(mContext).Load(new Java.IO.File(imgPath)).Resize(mIconWidth, mIconHeight).OnlyScaleDown().Into(holder.ThumbView);
            }
            else
            {
                Picasso.With(mContext).CancelRequest(holder.ThumbView);
                holder.ThumbView.SetImageDrawable(null);
            }

            holder.TitleView.Text = product.Title;
            holder.AuthorView.Text = GetAuthorName(product.Author);
            holder.PublisherView.Text = GetPublisherName(product.Publisher);

            SetupButtonsAndArrow(holder, position, product);
        }

        private void BindMenuViewHolder(Android.Support.V7.Widget.RecyclerView.ViewHolder holder, int position)
        {
            var target = holder as MenuViewHolder;
            // The menu view's parent is taken as the row's ViewPager, which the delete and undo
            // handlers use to move the row back to page 0.
            var viewPager = holder.ItemView.Parent as Android.Support.V4.View.ViewPager;
            target.DeleteButton.SetClick(delegate
            {
                OnDeleteClick(viewPager, position);
            });

            if (mShowUndo)
            {
                target.UndoButton.Visibility = ViewStates.Visible;
                target.Divider.Visibility = ViewStates.Visible;
                target.UndoButton.SetClick(delegate { OnUndoClick(viewPager); });
            }
            else
            {
                target.UndoButton.Visibility = ViewStates.Gone;
                target.Divider.Visibility = ViewStates.Gone;
            }
        }

        private void SetupButtonsAndArrow(ItemViewHolder holder, int position, Product product)
        {
            holder.DownloadButton.SetClick(delegate
            {
                OnDownloadClick(position);
            });

            // Three exclusive states, checked in order. Fetched shows only the arrow, loading
            // shows only the progress bar, and anything else shows only the download button.
            // Fetched wins even when IsLoading would also be true. Each branch sets all three
            // visibilities because a recycled row keeps whatever the previous item left.
            if (product.Fetched)
            {
                holder.ProgressBar.Visibility = ViewStates.Gone;
                holder.DownloadButton.Visibility = ViewStates.Gone;
                holder.ArrowView.Visibility = ViewStates.Visible;
            }
            else if (product.IsLoading())
            {
                holder.ProgressBar.Visibility = ViewStates.Visible;
                holder.DownloadButton.Visibility = ViewStates.Gone;
                holder.ArrowView.Visibility = ViewStates.Gone;
            }
            else
            {
                holder.ProgressBar.Visibility = ViewStates.Gone;
                holder.DownloadButton.Visibility = ViewStates.Visible;
                holder.ArrowView.Visibility = ViewStates.Gone;
                // Only the downloadable state restyles the button, as a capsule in the theme
                // colour with the free label.
                holder.DownloadButton.Background = new CapsuleDrawable(mDownloadBtnBg, Color.Transparent, 0);
                holder.DownloadButton.Text = mStrFree;
            }
        }

        private void OnItemClick(int position)
        {
            // With no subscriber the tap is ignored.
            if (ClickItem != null)
            {
                ClickItem(position, mProducts[position]);
            }
        }

        private void OnDeleteClick(Android.Support.V4.View.ViewPager viewPager, int position)
        {
            // Returns the row's pager to page 0 at once, with no animation, before the delete
            // callback is raised; undo does the same with animation.
            viewPager.SetCurrentItem(0, false);

            if (DeleteItem != null)
            {
                DeleteItem(position, mProducts[position]);
            }
        }

        private void OnDownloadClick(int position)
        {
            if (DownloadItem != null)
            {
                DownloadItem(position, mProducts[position]);
            }
        }

        private void OnUndoClick(Android.Support.V4.View.ViewPager viewPager)
        {
            viewPager.SetCurrentItem(0, true);
        }

        /// <summary>
        /// Looks up the row's views once at construction, so binding only sets their values.
        /// </summary>
        private class ItemViewHolder : Android.Support.V7.Widget.RecyclerView.ViewHolder
        {
            public ImageView ThumbView { get; set; }
            public TextView TitleView { get; set; }
            public TextView AuthorView { get; set; }
            public TextView PublisherView { get; set; }
            public ImageView ArrowView { get; set; }
            public TextView DownloadButton { get; set; }
            public View ProgressBar { get; set; }

            public ItemViewHolder(View view) : base(view) 
            {
                ThumbView = view.FindViewById<ImageView>(Resource.Id.cell_thumb);
                TitleView = view.FindViewById<TextView>(Resource.Id.cell_title);
                AuthorView = view.FindViewById<TextView>(Resource.Id.cell_author);
                PublisherView = view.FindViewById<TextView>(Resource.Id.cell_publisher);
                ArrowView = view.FindViewById<ImageView>(Resource.Id.cell_arrow);
                DownloadButton = view.FindViewById<TextView>(Resource.Id.download_button);
                ProgressBar = view.FindViewById(Resource.Id.progressbar_view);
            }
        }

        /// <summary>
        /// Holds the menu half of a swipe row: the delete button, the undo button and the divider
        /// between them.
        /// </summary>
        private class MenuViewHolder : Android.Support.V7.Widget.RecyclerView.ViewHolder
        {
            public View DeleteButton { get; set; }
            public View UndoButton { get; set; }
            public View Divider { get; set; }

            public MenuViewHolder(View view) : base(view) 
            {
                DeleteButton = view.FindViewById(Resource.Id.delete_button);
                UndoButton = view.FindViewById(Resource.Id.undo_button);
                Divider = view.FindViewById(Resource.Id.divider);
            }
        }
    }
}
