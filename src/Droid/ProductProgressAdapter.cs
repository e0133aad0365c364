/*
 * Feeds a progress screen's list with six rows built from one ProgressReport: an average-score
 * header, best topic, worst topic, skip rate, percentage learned and a quiz-history row.
 * BuildDisplayLists turns the report into ProgressObject entries, and GetView picks a layout for
 * each entry by its type and header flag. Refresh rebuilds the entries from the same report object
 * and tells the list to redraw, so changes made to that object appear only after Refresh is
 * called. The quiz-history row calls back through the delegate given to the constructor.
 */
using Dalvinia.Data;
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Dalvinia.Data.Access;
using Square.Picasso;
using Java.Lang;
using Android.Graphics.Drawables;

namespace Dalvinia.Droid
{
    public class ProductProgressAdapter : BaseAdapter
    {
        public delegate void QuizHistoryClick();
        /// <summary>
        /// Shown in place of a percentage when the report has no value for that row.
        /// </summary>
        private static readonly string DASH = "–";

        private ProductProgressAdapter.QuizHistoryClick QuizHistoryDelegate;

        private Context mContext;
        private LayoutInflater mInflater;
        private List<ProgressObject> mFillList = new List<ProgressObject>();

        private ProgressReport mProgress;

        public ProductProgressAdapter(Context context, ProgressReport progress, ProductProgressAdapter.QuizHistoryClick showQuizHistoryDelegate)
        {
            mContext = context;
            mInflater = LayoutInflater.From(context);
            mProgress = progress;
            QuizHistoryDelegate = showQuizHistoryDelegate;
            BuildDisplayLists();
        }

        /// <summary>
        /// Call this after the report held in mProgress has changed. BuildDisplayLists re-reads the
        /// report before the list is notified.
        /// </summary>
        public void Refresh()
        {
            BuildDisplayLists();
            NotifyDataSetChanged();
        }

        #region implemented abstract members of BaseAdapter

        public override Java.Lang.Object GetItem(int position)
        {
            return mFillList[position];
        }

        public override long GetItemId(int position)
        {
            return position;
        }

        public override int Count
        {
            get { return mFillList.Count; }
        }

        public override bool IsEnabled(int position)
        {
            return true;
        }

        /// <summary>
        /// The quiz-history type check comes first, so that row never reaches the header or item
        /// branches, whatever its IsHeader value. convertView is not reused, and every call
        /// inflates a new row.
        /// </summary>
        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            ProgressObject obj = mFillList[position];

            if (obj is ProgressQuizHistoryObject) return GetQuizHistoryView(parent);
            if (obj.IsHeader) return GetHeaderView(obj, convertView, parent);
            return GetItemView(obj, convertView, parent);
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Clears and refills the list in a fixed order, so positions are stable: 0 header, 1 best,
        /// 2 worst, 3 skip rate, 4 percentage learned, 5 quiz history.
        /// </summary>
        private void BuildDisplayLists()
        {
            mFillList.Clear();

            //header
            int score = (int)((mProgress.AverageScore * 100) + 0.5);
            // Scores are fractions scaled to percent and rounded half up. For example, an
            // AverageScore of 0.675 gives 67.5 + 0.5, which truncates to 68.
            mFillList.Add(new ProgressObject() { Title = GetString(Resource.String.Progress_Title_Average), Score = score, IsHeader = true });

            // A missing best topic leaves Text null, which hides the value label in GetItemView,
            // and shows DASH as the percentage.
            mFillList.Add(new ProgressObject()
            {
                Title = GetString(Resource.String.Progress_Title_Best),
                Text = mProgress.BestTopic != null ? mProgress.BestTopic.Topic.Title : null,
                PercentageText = mProgress.BestTopic != null ? ((int)((mProgress.BestTopic.Score * 100) + 0.5)).ToString() + "%" : DASH,
                IsHeader = false
            });

            mFillList.Add(new ProgressObject()
            {
                Title = GetString(Resource.String.Progress_Title_Worst),
                Text = mProgress.WorstTopic != null ? mProgress.WorstTopic.Topic.Title : null,
                PercentageText = mProgress.WorstTopic != null ? ((int)((mProgress.WorstTopic.Score * 100) + 0.5)).ToString() + "%" : DASH,
                IsHeader = false
            });

            // The skip rate and percentage-learned rows show DASH until at least one quiz has been
            // taken. The skip-rate text comes from the report already formatted.
            mFillList.Add(new ProgressObject()
            {
                Title = GetString(Resource.String.Progress_Title_Skip),
                PercentageText = mProgress.TotalQuizzes > 0 ? mProgress.SkipRateText() : DASH,
                IsHeader = false
            });

            mFillList.Add(new ProgressObject()
            {
                Title = GetString(Resource.String.Progress_Title_Percentage_Learned),
                PercentageText = mProgress.TotalQuizzes > 0 ? ((int)((mProgress.PercentageLearned * 100) + 0.5)).ToString() + "%" : DASH,
                IsHeader = false
            });

            mFillList.Add(new ProgressQuizHistoryObject());
        }

        /// <summary>
        /// With no quizzes taken, the header uses a layout without a score, and the computed Score
        /// is ignored.
        /// </summary>
        private View GetHeaderView(ProgressObject obj, View convertView, ViewGroup parent)
        {
            if (mProgress.TotalQuizzes == 0) return GetNoScoreHeaderView(parent);
            return GetScoredHeaderView(obj, parent);
        }

        private View GetNoScoreHeaderView(ViewGroup parent)
        {
            View view = mInflater.Inflate(Resource.Layout.progress_row_no_score, parent, false);
            return view;
        }

        private View GetScoredHeaderView(ProgressObject obj, ViewGroup parent)
        {
            View view = mInflater.Inflate(Resource.Layout.progress_row, parent, false);

            TextView scoreText = view.FindViewById<TextView>(Resource.Id.scoreText);
            scoreText.Text = obj.Score.ToString() + "%";
            scoreText.Background = GetScoreBackground(obj.Score);

            return view;
        }

        /// <summary>
        /// When quizzes exist, a click on the row runs the history delegate if one was given.
        /// Otherwise the indicator is hidden and a do-nothing click handler is attached.
        /// </summary>
        private View GetQuizHistoryView(ViewGroup parent)
        {
            View view = mInflater.Inflate(Resource.Layout.progress_row_quiz_history, parent, false);

            View indicator = view.FindViewById(Resource.Id.indicator);
            if (mProgress.TotalQuizzes > 0)
            {
                view.SetClick((s, e) =>
                {
                    if (QuizHistoryDelegate != null) QuizHistoryDelegate();
                });
            }
            else
            {
                indicator.Visibility = Android.Views.ViewStates.Gone;
                view.SetClick((s, e) => { });
            }

            return view;
        }

        /// <summary>
        /// A null or empty PercentageText or Text hides the matching label rather than showing it
        /// blank. This lets the best and worst rows show both labels while the skip row shows only
        /// a percentage.
        /// </summary>
        private View GetItemView(ProgressObject obj, View convertView, ViewGroup parent)
        {
            View view = mInflater.Inflate(Resource.Layout.progress_row_item, parent, false);

            TextView titleText = view.FindViewById<TextView>(Resource.Id.titleText);
            titleText.Text = obj.Title;

            TextView percentText = view.FindViewById<TextView>(Resource.Id.percentText);
            if (!string.IsNullOrEmpty(obj.PercentageText)) percentText.Text = obj.PercentageText;
            else percentText.Visibility = ViewStates.Gone;

            TextView valueText = view.FindViewById<TextView>(Resource.Id.valueText);
            if (!string.IsNullOrEmpty(obj.Text)) valueText.Text = obj.Text;
            else valueText.Visibility = ViewStates.Gone;


            return view;
        }

        /// <summary>
        /// The bands are below 50, 50 to 75 inclusive, and above 75. A score of 75 keeps the middle
        /// bubble, and 76 gets the above-75 one.
        /// </summary>
        private Android.Graphics.Drawables.Drawable GetScoreBackground(int score)
        {
            int drawable = Resource.Drawable.bubble_50to75;

            if (score < 50) drawable = Resource.Drawable.bubble_below50;
            else if (score > 75) drawable = Resource.Drawable.bubble_above75;
            return Util.GetDrawable(mContext, drawable);
        }

        #endregion

        private string GetString(int res)
        {
            return mContext.Resources.GetString(res);
        }
    }
}
