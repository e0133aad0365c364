/*
 * Fills a swipe-capable RecyclerView list with a qualification's subjects. The constructor wraps
 * each subject in a SubjectItem that marks whether it is being deleted or has selected products.
 * SortList then puts selected items first and orders each group by title. Selected items not being
 * deleted get the swipeable view type, whose holder pairs the item row with a delete and undo
 * menu; the others get a plain row. Taps go to ClickItem and delete taps to DeleteItem, each only
 * if set. SortList only reorders the items and does not notify the list.
 */
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Support.V4.View;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using Dalvinia.Data;

namespace Dalvinia.Droid
{
    /// <summary>
    /// The subjects of a qualification: the user's subjects (those with selected products) first,
    /// each swipeable to a remove menu, then the others, by title within each group.
    /// </summary>
    public class SubjectAdapter : SwipeListAdapter
    {
        public delegate void ClickItemDelegate(SubjectItem item);
        public ClickItemDelegate ClickItem { get; set; }

        public delegate void DeleteItemDelegate(SubjectItem item);
        public DeleteItemDelegate DeleteItem { get; set; }

        /// <summary>
        /// Read at bind time, so a change shows only on rows bound afterwards.
        /// </summary>
        public bool ShowUndo { get; set; }

        private LayoutInflater mInflater;
        /// <summary>
        /// Every bind and click handler uses positions that index this list.
        /// </summary>
        private List<SubjectItem> mItems = new List<SubjectItem>();

        private enum ViewType
        {
            /// <summary>
            /// Ordinals 0 and 1 are what GetItemViewType returns and what OnCreateViewHolder casts
            /// back.
            /// </summary>
            SWIPABLE_ITEM_VIEW,
            UNSWIPABLE_ITEM_VIEW
        }

        private class ItemViewHolder : RecyclerView.ViewHolder
        {
            public TextView TitleView { get; set; }
            public View ArrowView { get; set; }
            public View ProgressBar { get; set; }

            public ItemViewHolder(View view) : base(view)
            {
                TitleView = view.FindViewById<TextView>(Resource.Id.titleView);
                ArrowView = view.FindViewById(Resource.Id.arrowView);
                ProgressBar = view.FindViewById(Resource.Id.progressBar);
            }
        }

        private class MenuViewHolder : RecyclerView.ViewHolder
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

        public SubjectAdapter(Context context, Qualification qualification)
        {
            mInflater = LayoutInflater.From(context);

            foreach (Subject subject in qualification.Subjects)
            {
                // A subject being deleted counts as not selected even if it has selected products,
                // so it sorts with the others and cannot be swiped.
                bool deleting = Dalvinia.IsDeleting(subject);
                mItems.Add(new SubjectItem
                {
                    Subject = subject,
                    IsDeleting = deleting,
                    IsSelected = !deleting && subject.SelectedProducts.Count > 0
                });
            }

            SortList();
        }

        public void SortList()
        {
            mItems.Sort((l, r) =>
            {
                // Selected items come before unselected ones: if l is selected and r is not, the
                // result is -1.
                if (l.IsSelected != r.IsSelected)
                    return l.IsSelected ? -1 : 1;
                return Util.CompareIgnoreCases(l.Subject.Title, r.Subject.Title);
            });
        }

        public override int ItemCount
        {
            get { return mItems.Count; }
        }

        public override int GetItemViewType(int position)
        {
            var item = mItems[position];
            // IsSelected is already false while deleting, so the IsDeleting check matters only if
            // a caller later sets both flags.
            return (int)(item.IsSelected && !item.IsDeleting ? ViewType.SWIPABLE_ITEM_VIEW : ViewType.UNSWIPABLE_ITEM_VIEW);
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            if ((ViewType)viewType == ViewType.SWIPABLE_ITEM_VIEW)
                return CreateSwipeViewHolder(parent);
            return CreateItemViewHolder(parent);
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            // The type is recomputed from the current item, so it must still match the type the
            // holder was created for. Flag changes therefore need the list notified before rows
            // are rebound.
            if ((ViewType)GetItemViewType(position) == ViewType.SWIPABLE_ITEM_VIEW)
            {
                var swipeHolder = holder as SwipeViewHolder;
                BindItemViewHolder(swipeHolder.ItemViewHolder, position);
                BindMenuViewHolder(swipeHolder.MenuViewHolder, position);
            }
            else
            {
                BindItemViewHolder(holder, position);
            }
        }

        protected override RecyclerView.ViewHolder OnCreateSwipeItemViewHolder(ViewGroup parent)
        {
            return CreateItemViewHolder(parent);
        }

        protected override RecyclerView.ViewHolder OnCreateSwipeMenuViewHolder(ViewGroup parent)
        {
            // The menu layout must contain the delete button, undo button and divider views.
            return new MenuViewHolder(mInflater.Inflate(Resource.Layout.book_cell_menu, parent, false));
        }

        private RecyclerView.ViewHolder CreateItemViewHolder(ViewGroup parent)
        {
            return new ItemViewHolder(mInflater.Inflate(Resource.Layout.subject_cell, parent, false));
        }

        private void BindItemViewHolder(RecyclerView.ViewHolder h, int position)
        {
            var holder = h as ItemViewHolder;
            var item = mItems[position];

            // The handler captures this bind's position, so after SortList moves a row it must be
            // rebound before taps map to the right item.
            holder.ItemView.SetClick(delegate { OnItemClick(position); });
            holder.TitleView.Text = item.Subject.Title;

            // A subject being removed or downloading shows the progress bar in place of the arrow.
            bool busy = item.IsDeleting || Dalvinia.IsDownloading(item.Subject);
            holder.ArrowView.Visibility = busy ? ViewStates.Gone : ViewStates.Visible;
            holder.ProgressBar.Visibility = busy ? ViewStates.Visible : ViewStates.Gone;
        }

        private void BindMenuViewHolder(RecyclerView.ViewHolder h, int position)
        {
            var holder = h as MenuViewHolder;
            // The menu sits inside a ViewPager whose page 0 is the item page, so undo and delete
            // return the row there by selecting page 0.
            var viewPager = holder.ItemView.Parent as ViewPager;

            holder.DeleteButton.SetClick(delegate { OnDeleteClick(viewPager, position); });

            if (ShowUndo)
            {
                holder.UndoButton.Visibility = ViewStates.Visible;
                holder.Divider.Visibility = ViewStates.Visible;
                // Undo only swipes the row back to its item page; nothing is removed.
                holder.UndoButton.SetClick(delegate { viewPager.SetCurrentItem(0, true); });
            }
            else
            {
                holder.UndoButton.Visibility = ViewStates.Gone;
                holder.Divider.Visibility = ViewStates.Gone;
            }
        }

        private void OnItemClick(int position)
        {
            var item = mItems[position];
            // Rows being deleted ignore taps.
            if (!item.IsDeleting && ClickItem != null)
                ClickItem(item);
        }

        private void OnDeleteClick(ViewPager viewPager, int position)
        {
            // Back to the item page before the row is re-sorted.
            viewPager.SetCurrentItem(0, false);

            // The item is looked up by the position captured when the menu was bound.
            if (DeleteItem != null)
                DeleteItem(mItems[position]);
        }
    }

    /// <summary>
    /// A row in the subjects list.
    /// </summary>
    public class SubjectItem
    {
        /// <summary>
        /// The wrapped subject, whose title drives both the row text and the sort order.
        /// </summary>
        public Subject Subject { get; set; }
        public bool IsDeleting { get; set; }
        public bool IsSelected { get; set; }
    }
}
