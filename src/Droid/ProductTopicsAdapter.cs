/*
 * Drives a RecyclerView of topic rows for one product, built from a list of categories. Position 0
 * is always the start-quiz button row, and positions from 1 onward map to mFullList. That list
 * holds one TopicItem per category plus a header item, sorted so unlearnt topics come first, then
 * the header, then learnt ones; a swipe hint item is added while nothing is learnt. Swipable rows
 * pair an item view with a menu view whose parent is a ViewPager, and clicks on the button, rows
 * and menu are forwarded to the host through the public delegates.
 */
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using Dalvinia.Data;
using Android.Support.V4.View;

namespace Dalvinia.Droid
{
    public class ProductTopicsAdapter : SwipeListAdapter
    {
        #region Public embelishments

        // The host can optionally set these delegates to get information
        // about what the user is doing

        public delegate void ClickItemDelegate(TopicItem item);
        
        /// <summary>
        /// Raised from OnItemClick only for enabled, non-header items; when unset, row clicks do
        /// nothing.
        /// </summary>
        public ClickItemDelegate ClickItem { get; set; }
        public delegate void DeleteItemDelegate(TopicItem item);
        
        /// <summary>
        /// Raised after the row's pager has returned to page 1, with the item at the row's bound
        /// position.
        /// </summary>
        public DeleteItemDelegate DeleteItem { get; set; }
        public delegate void StartRandomQuizClickDelegate();

        /// <summary>
        /// Raised by the button at position 0; checked at click time, so it can be assigned after
        /// binding.
        /// </summary>
        public StartRandomQuizClickDelegate StartRandomQuizClick { get; set; }
        
        /// <summary>
        /// Read on each menu bind; when false, the undo button and its divider are hidden.
        /// </summary>
        public bool ShowUndo { get; set; }
        #endregion
        
        #region Private vars
        
        /// <summary>
        /// Static, so the format string is loaded once, from the first adapter's context, and
        /// reused by every later instance.
        /// </summary>
        private static String mNumQuestionFormatter;
        /// <summary>
        /// Used instead of the first format when the product has a FullProduct; takes the full
        /// count followed by the current count.
        /// </summary>
        private static String mNumQuestionFormatter2;

        private Context mContext;
        private Product mProduct;
        private LayoutInflater mInflater;

        /// <summary>
        /// The caller's list, kept by reference; BuildDisplayLists reads it again on each Refresh.
        /// </summary>
        private List<Category> mCategories;
        /// <summary>
        /// Rows in display order from position 1 onward, so an item's index here is its adapter
        /// position minus 1.
        /// </summary>
        private List<TopicItem> mFullList = new List<TopicItem>();
        /// <summary>
        /// Running counts kept in step with IsLearnt. A learnt count of zero is what puts the swipe
        /// hint row into the list.
        /// </summary>
        private int mLearntCount = 0;
        private int mUnlearntCount = 0;

        /// <summary>
        /// The same instance is removed and re-added around each sort; BuildDisplayLists replaces
        /// it on every rebuild.
        /// </summary>
        private SwipeHintItem mHintItem;

        /// <summary>
        /// Created lazily by the matching Get...Background helper on first use, then shared by
        /// every row in that band.
        /// </summary>
        private Drawable mNoScoreBg;
        private Drawable mLowScoreBg;
        private Drawable mMiddleScoreBg;
        private Drawable mHighScoreBg;

        /// <summary>
        /// Cast to int and used as RecyclerView view type ids, so each name's position fixes its
        /// id.
        /// </summary>
        private enum ViewType
        {
            ACTION_BUTTON,
            HEADER_VIEW,
            SWIPABLE_ITEM_VIEW,
            UNSWIPABLE_ITEM_VIEW,
            SWIPE_HINT_VIEW,
            TAIL_SPACE_VIEW
        }

        #endregion

        #region Private classes

        /// <summary>
        /// Holder for rows with nothing to bind: the header spacer, the swipe hint and the tail
        /// space.
        /// </summary>
        private class DummyViewHolder : RecyclerView.ViewHolder
        {
            public DummyViewHolder(View view) : base(view)
            {
            }
        }

        private class ButtonViewHolder : RecyclerView.ViewHolder
        {
            public TextView Button { get; set; }
            public ButtonViewHolder(View view) : base(view)
            {
                Button = view.FindViewById<TextView>(Resource.Id.btnStartQuiz);
            }
        }

        /// <summary>
        /// Used both for unswipable rows and as the item half of a swipable row.
        /// </summary>
        private class ItemViewHolder : RecyclerView.ViewHolder
        {
            public TextView ScoreView { get; set; }
            public TextView TopicTitleView { get; set; }
            public TextView TopicSubtitleView { get; set; }
            public View ArrowView { get; set; }
            public View ProgressBar { get; set; }

            public ItemViewHolder(View view) : base(view)
            {
                ScoreView = view.FindViewById<TextView>(Resource.Id.scoreView);
                TopicTitleView = view.FindViewById<TextView>(Resource.Id.titleView);
                TopicSubtitleView = view.FindViewById<TextView>(Resource.Id.subtitleView);
                ArrowView = view.FindViewById(Resource.Id.arrowView);
                ProgressBar = view.FindViewById(Resource.Id.progressBar);
            }
        }

        /// <summary>
        /// Menu half of a swipable row, holding the learned toggle, the undo button and the divider
        /// between them.
        /// </summary>
        private class MenuViewHolder : RecyclerView.ViewHolder
        {
            public TextView DeleteButton { get; set; }
            public TextView UndoButton { get; set; }
            public View Divider { get; set; }

            public MenuViewHolder(View view) : base(view)
            {
                DeleteButton = view.FindViewById<TextView>(Resource.Id.deleteButton);
                UndoButton = view.FindViewById<TextView>(Resource.Id.undoButton);
                Divider = view.FindViewById(Resource.Id.divider);
            }
        }

        #endregion
        
        #region Public methods

        /// <summary>
        /// Builds the row list immediately, so ItemCount is valid as soon as the adapter exists.
        /// </summary>
        public ProductTopicsAdapter(Context context, Product product, List<Category> categories)
        {
            mContext = context;
            mProduct = product;
            mInflater = LayoutInflater.From(context);
            mCategories = categories;

            // Must come after mContext is set, because GetString reads that context's resources.
            if(mNumQuestionFormatter == null)
                mNumQuestionFormatter = GetString(Resource.String.num_questions_format);

            if(mNumQuestionFormatter2 == null)
                mNumQuestionFormatter2 = GetString(Resource.String.LblNumQuestionsFormat2);

            BuildDisplayLists();
        }

        /// <summary>
        /// Rebuilds from mCategories, so changed learned flags and added or removed categories
        /// appear, then redraws every row.
        /// </summary>
        public void Refresh()
        {
            BuildDisplayLists();
            NotifyDataSetChanged();
        }

        /// <summary>
        /// Adjusts this item and both counts in place instead of rebuilding, then re-sorts. For
        /// example, marking one of 3 unlearnt topics as learnt makes the counts 1 and 2, so the
        /// swipe hint is not put back. The category's own IsLearned is not changed here.
        /// </summary>
        public void SetTopicLearnt(TopicItem topic, bool learnt)
        {
            topic.IsLearnt = learnt;
            if(learnt)
            {
                mLearntCount++;
                mUnlearntCount--;
            }   
            else
            {
                mLearntCount--;
                mUnlearntCount++;
            }
            RefreshList();
            NotifyDataSetChanged();
        }
        #endregion
        
        #region Adapter overrides
        /// <summary>
        /// The extra slot is the start-quiz button; with no categories the count is 1 and only the
        /// button shows.
        /// </summary>
        public override int ItemCount => mFullList.Count + 1; // Convert to 1-indexed list

        public override int GetItemViewType(int position)
        {
            // Position 0 is checked first because GetItem returns null there.
            if(position == 0)
                return (int)ViewType.ACTION_BUTTON;

            TopicItem item = GetItem(position);

            // Checked before IsHeader and IsSwipable because the hint item has no Category, and
            // IsSwipable reads Category.ContentCount.
            if(item is SwipeHintItem)
                return (int)ViewType.SWIPE_HINT_VIEW;

            if(item.IsHeader)
                return (int)ViewType.HEADER_VIEW;

            // Topics with no content are not swipable and get a plain row.
            if(item.IsSwipable)
                return (int)ViewType.SWIPABLE_ITEM_VIEW;

            return (int)ViewType.UNSWIPABLE_ITEM_VIEW;
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            switch((ViewType)viewType)
            {
                case ViewType.ACTION_BUTTON:
                    return CreateButtonViewHolder(parent);
                case ViewType.HEADER_VIEW:
                    return CreateHeaderViewHolder(parent);
                case ViewType.SWIPABLE_ITEM_VIEW:
                    return CreateSwipeViewHolder(parent);
                case ViewType.UNSWIPABLE_ITEM_VIEW:
                    return CreateItemViewHolder(parent);
                case ViewType.SWIPE_HINT_VIEW:
                    return CreateHintViewHolder(parent);
                case ViewType.TAIL_SPACE_VIEW:
                    return CreateTailSpaceViewHolder(parent);
            }
            // An unrecognised view type yields no holder.
            return null;
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            // The type is recomputed from the position, which assumes the holder was created for
            // that same position's type.
            switch((ViewType)GetItemViewType(position))
            {
                case ViewType.ACTION_BUTTON:
                    BindButtonViewHolder(holder, position);
                    break;
                case ViewType.HEADER_VIEW:
                    // Nothing to do here
                    break;
                case ViewType.SWIPABLE_ITEM_VIEW:
                    // Both halves of the swipable row are bound with the same position, so the
                    // menu acts on the item shown beside it.
                    SwipeViewHolder swipeHolder = holder as SwipeViewHolder;
                    BindItemViewHolder(swipeHolder.ItemViewHolder, position);
                    BindMenuViewHolder(swipeHolder.MenuViewHolder, position);
                    break;
                case ViewType.UNSWIPABLE_ITEM_VIEW:
                    BindItemViewHolder(holder, position);
                    break;
                case ViewType.SWIPE_HINT_VIEW:
                    // Nothing to do here
                    break;
                case ViewType.TAIL_SPACE_VIEW:
                    // Nothing to do here
                    break;
                 }
        }
        #endregion
        
        #region Swipe list adapter overrides

        // This is a bit clunky - we must supply the inner view holders that the
        // base class will use to create the main view that contains the item
        // and the menu.

        protected override RecyclerView.ViewHolder OnCreateSwipeItemViewHolder(ViewGroup parent)
        {
            // Reuses the plain row layout, so swipable and unswipable topics look alike.
            return CreateItemViewHolder(parent);
        }

        protected override RecyclerView.ViewHolder OnCreateSwipeMenuViewHolder(ViewGroup parent)
        {
            return CreateMenuViewHolder(parent);
        }
        #endregion
        
        #region Private methods for supporting onCreateViewHolder/onBindViewHolder

        private RecyclerView.ViewHolder CreateHeaderViewHolder(ViewGroup parent)
        {
            View view = mInflater.Inflate(Resource.Layout.view_product_topics_spacer, parent, false);
            return new DummyViewHolder(view);
        }

        private RecyclerView.ViewHolder CreateItemViewHolder(ViewGroup parent)
        {
            View view = mInflater.Inflate(Resource.Layout.view_product_topic, parent, false);
            return new ItemViewHolder(view);
        }

        private RecyclerView.ViewHolder CreateMenuViewHolder(ViewGroup parent)
        {
            View view = mInflater.Inflate(Resource.Layout.view_product_topic_menu, parent, false);
            return new MenuViewHolder(view);
        }

        private RecyclerView.ViewHolder CreateHintViewHolder(ViewGroup parent)
        {
            View view = mInflater.Inflate(Resource.Layout.view_product_topic_swipe_hint, parent, false);
            return new DummyViewHolder(view);
        }

        private RecyclerView.ViewHolder CreateTailSpaceViewHolder(ViewGroup parent)
        {
            View view = mInflater.Inflate(Resource.Layout.view_list_footer_20dp, parent, false);
            return new DummyViewHolder(view);
        }

        private RecyclerView.ViewHolder CreateButtonViewHolder(ViewGroup parent)
        { 
            View view = mInflater.Inflate(Resource.Layout.view_product_topics_start_quiz, parent, false);
            return new ButtonViewHolder(view);
        }

        private void BindButtonViewHolder(RecyclerView.ViewHolder h, int position)
        {
            ButtonViewHolder holder = h as ButtonViewHolder;

            // Rebuilt on every bind: a new CapsuleDrawable in the accent colour, and the click
            // handler set again through SetClick.
            Color accentColor = Util.GetColor(mContext, Resource.Color.accent);
            holder.Button.Background = new CapsuleDrawable(accentColor, Color.Transparent, 0);
            holder.Button.SetClick(delegate(object s, EventArgs e) 
                                   {
                                       if(StartRandomQuizClick != null)
                                           StartRandomQuizClick();
                                   });
        }
                
        private void BindItemViewHolder(RecyclerView.ViewHolder h, int position)
        {
            TopicItem item = GetItem(position);
            Category category = item.Category;

            ItemViewHolder holder = h as ItemViewHolder;

            // Pass on click events
            holder.ItemView.SetClick(delegate(object sender, EventArgs args) { OnItemClick(position); });

            // Without a rating, the score text is blank and the unknown-score background is used.
            if(category.HasRating)
            {
                // RagRating is treated as a fraction and rounded to the nearest percent. For
                // example, 0.746 gives 74.6 + 0.5 = 75.1, which truncates to 75.
                int score = (int)(category.RagRating * 100 + 0.5);

                holder.ScoreView.Text = score + "%";
                // A score of 75 falls in the middle band; see GetScoreBackground.
                holder.ScoreView.Background = GetScoreBackground(score);
            }
            else
            {
                holder.ScoreView.Text = "";
                holder.ScoreView.Background = Util.GetDrawable(mContext, Resource.Drawable.score_unknown_bg);
            }

            holder.TopicTitleView.Text = category.Title;
            holder.TopicSubtitleView.Text = GetContentCountString(category);

            // Children are faded to 0.5 for learnt topics and for any topic with no content, and
            // to 1.0 otherwise.
            if(category.ContentCount > 0)
                holder.ItemView.FadeChildren(item.IsLearnt ? 0.5f : 1.0f);
            else
                holder.ItemView.FadeChildren(0.5f);

            // Swaps the arrow for the progress bar while updating; BuildDisplayLists always starts
            // items with IsUpdating false.
            if(item.IsUpdating)
            {
                holder.ArrowView.Visibility = ViewStates.Gone;
                holder.ProgressBar.Visibility = ViewStates.Visible;
            }
            else
            {
                holder.ArrowView.Visibility = ViewStates.Visible;
                holder.ProgressBar.Visibility = ViewStates.Gone;
            }
        }

        private void BindMenuViewHolder(RecyclerView.ViewHolder h, int position)
        {
            TopicItem item = GetItem(position);
            Category category = item.Category;

            MenuViewHolder holder = h as MenuViewHolder;
            // The menu's parent pager is captured now so the click handlers can switch its page
            // later.
            ViewPager viewPager = holder.ItemView.Parent as ViewPager;

            // The label follows Category.IsLearned, which SetTopicLearnt does not change.
            holder.DeleteButton.Text = GetString(category.IsLearned ? Resource.String.lbl_mark_as_unlearned : Resource.String.LblMarkAsLearned);
            // Captures the position at bind time, and OnDeleteClick looks the item up again by
            // that position.
            holder.DeleteButton.SetClick(delegate(object sender, EventArgs args) { OnDeleteClick(viewPager, position); });

            if(ShowUndo)
            {
                // Show the UI for allowing the user to revert a recent operation
                holder.UndoButton.SetClick(delegate(object sender, EventArgs args) { OnUndoClick(viewPager); });
            }
            else
            {
                // Just hide the buttons that offer the undo functionality
                holder.UndoButton.Visibility = ViewStates.Gone;
                holder.Divider.Visibility = ViewStates.Gone;
            }
        }

        #endregion
        
        #region Other private methods

        private void BuildDisplayLists()
        {
            // The counts are reset together with the list, so they describe only what is rebuilt
            // below.
            mFullList.Clear();
            mLearntCount = 0;
            mUnlearntCount = 0;

            // With no categories the list stays empty, with no header and no hint, leaving just
            // the start-quiz button.
            if(mCategories == null || mCategories.Count == 0)
                return;

            foreach(Category c in mCategories)
            {
                // IsLearnt copies the category's flag at build time; later changes to the category
                // show up only after Refresh.
                TopicItem item = new TopicItem
                {
                    Category = c,
                    IsLearnt = c.IsLearned,
                    IsUpdating = false
                };
                mFullList.Add(item);

                if(c.IsLearned)
                    mLearntCount++;
                else 
                    mUnlearntCount++;
            }
            // A single header item is added, and the sort places it between unlearnt and learnt
            // topics.
            mFullList.Add(new TopicItem { IsHeader = true });
            
            mHintItem = new SwipeHintItem();
            
            RefreshList();
        }

        private void RefreshList()
        {
            // Lower the learnt items (to bottom of list)
            mFullList.Remove(mHintItem);
            // Uses TopicItem.CompareTo: unlearnt topics by title, then the header, then learnt
            // topics by title, comparing titles without regard to case.
            mFullList.Sort((left,right)=>left.CompareTo(right));

            // The hint is taken out before sorting because it has no Category for CompareTo to
            // read. It is put back only while no topic is learnt.
            if(mLearntCount == 0)
                mFullList.AddIfNotIn(mHintItem);
        }

        private Drawable GetScoreBackground(int score)
        {
            // Bands: below 50 is low, above 75 is high, and 50 to 75 inclusive is middle. For
            // example, 49 is low, 50 and 75 are middle, and 76 is high.
            if(score < 50)
                return GetLowScoreBackground();
            else if(score > 75)
                return GetHighScoreBackground();

            return GetMiddleScoreBackground();
        }

        private Drawable GetNoScoreBackground()
        {
            if(mNoScoreBg == null)
                mNoScoreBg = Util.GetDrawable(mContext, Resource.Drawable.score_unknown_bg);
            return mNoScoreBg;
        }

        private Drawable GetLowScoreBackground()
        {
            // Fetched once per adapter; the same Drawable is then set on every row in this band.
            if(mLowScoreBg == null)
                mLowScoreBg = Util.GetDrawable(mContext, Resource.Drawable.score_low_bg);
            return mLowScoreBg;
        }

        private Drawable GetMiddleScoreBackground()
        {
            if(mMiddleScoreBg == null)
                mMiddleScoreBg = Util.GetDrawable(mContext, Resource.Drawable.score_medium_bg);
            return mMiddleScoreBg;
        }

        private Drawable GetHighScoreBackground()
        {
            if(mHighScoreBg == null)
                mHighScoreBg = Util.GetDrawable(mContext, Resource.Drawable.score_high_bg);
            return mHighScoreBg;
        }

        private void OnItemClick(int position)
        {
            // The position is the one captured when the row was bound.
            TopicItem item = GetItem(position);

            // Presenter can provide a callback
            if(item.IsEnabled && ClickItem != null)
                ClickItem(item);
        }

        /// <summary>
        /// Switches pages without animation, unlike OnUndoClick, and then passes the host the item
        /// at the bound position.
        /// </summary>
        private void OnDeleteClick(ViewPager viewSwitcher, int position)
        {
            // Return to main page
            viewSwitcher.SetCurrentItem(1, false);

            // Presenter can provide a callback
            if(DeleteItem != null)
                DeleteItem(GetItem(position));
        }

        /// <summary>
        /// Only slides the row back to page 1 with animation; no delegate is raised, so nothing is
        /// reverted here.
        /// </summary>
        private void OnUndoClick(ViewPager viewSwitcher)
        {
            // Return to main page
            viewSwitcher.SetCurrentItem(1, true);
        }

        private TopicItem GetItem(int position)
        {
            // Returned null for position 0 (because adapter is 1-indexed)
            if(position == 0)
                return null;

            // Shifted by one because position 0 is the button; for example, position 1 reads
            // mFullList[0].
            return mFullList[position - 1];
        }

        #endregion
        
        #region Other utility methods
       
        private string GetString(int res)
        {
            return mContext.Resources.GetString(res);
        }

        private string GetContentCountString(Category category)
        {
            // With a FullProduct, the second format receives FullContentCount and then
            // ContentCount; otherwise only ContentCount is shown.
            if(mProduct.FullProduct != null)
                return string.Format(mNumQuestionFormatter2, category.FullContentCount, category.ContentCount);
            
            return string.Format(mNumQuestionFormatter, category.ContentCount);
        }
        #endregion
    }
}
