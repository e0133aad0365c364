/*
 * Feeds a user's past quizzes, newest first, into an Android list view. Each row shows the quiz
 * title, a localized relative age such as "3 days ago", and the score as a percentage on a red,
 * orange or green background. The input is copied and sorted once in the constructor. No position
 * is enabled, so the rows are display-only.
 */
using System;
using System.Collections.Generic;

using Android.Widget;
using Android.Content;
using Android.Views;

using Dalvinia.Data;

namespace Dalvinia.Droid
{
    /// <summary>
    /// GetItem must return a Java object, so each call wraps the quiz in a new instance of this
    /// holder.
    /// </summary>
    public class QuizHistoryItem : Java.Lang.Object
    {
        public UserQuiz Quiz { get; set; }
    }

    public class QuizHistoryAdapter : BaseAdapter
    {
        private Context mContext;
        private LayoutInflater mInflater;

		private List<UserQuiz> mQuizzes;

        public QuizHistoryAdapter(Context context, IReadOnlyCollection<UserQuiz> quizzes)
        {
            mContext = context;
            mInflater = LayoutInflater.From(context);
            // Null or empty input yields an empty list, so Count is 0 instead of failing on a null
            // list.
            if (quizzes != null && quizzes.Count > 0)
            {
                mQuizzes = new List<UserQuiz>(quizzes);
                // Comparing right against left sorts by CreatedAt descending, putting the newest
                // quiz at position 0; the sort reorders only the new copy, not the caller's
                // collection.
                mQuizzes.Sort((left, right) => DateTime.Compare(right.CreatedAt, left.CreatedAt));
            }
            else
                mQuizzes = new List<UserQuiz>();
        }

        public override Java.Lang.Object GetItem(int position)
        {
            return new QuizHistoryItem { Quiz = mQuizzes[position] };
        }

        public override long GetItemId(int position)
        {
            return position;
        }

        public override int Count
        {
            get { return mQuizzes.Count; }
        }

        public override bool IsEnabled(int position)
        {
            return false;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            View rootView = convertView;
            // A recycled row is reused as is and only refilled; a new one is inflated only when
            // none is offered.
            if (rootView == null)
                rootView = mInflater.Inflate(Resource.Layout.item_quiz, parent, false);

            UserQuiz quiz = mQuizzes[position];

            TextView tvTitle = rootView.FindViewById<TextView>(Resource.Id.text_view_title);
            tvTitle.Text = quiz.Title;

            TextView tvSubTitle = rootView.FindViewById<TextView>(Resource.Id.text_view_sub_title);
			tvSubTitle.Text = GetHowLongAgoString(quiz.CreatedAt);

            // The cast truncates toward zero, so a rating of 0.876 shows as 87%.
            int score = (int)(quiz.QuizRating * 100);
            TextView tvIndicator = rootView.FindViewById<TextView>(Resource.Id.text_view_indicator);
            tvIndicator.Text = score + "%";
            tvIndicator.Background = GetScoreBackground(score);

            return rootView;
        }

        private Android.Graphics.Drawables.Drawable GetScoreBackground(int score)
        {
            int background;
            // Below 50 is red, above 75 is green, and 50 through 75 inclusive is orange; so 75 is
            // orange and 76 is green.
            if (score < 50)
                background = Resource.Drawable.layer_quiz_score_red;
            else if (score > 75)
                background = Resource.Drawable.layer_quiz_score_green;
            else
                background = Resource.Drawable.layer_quiz_score_orange;
            return Util.GetDrawable(mContext, background);
        }

        private string GetHowLongAgoString(DateTime time)
        {
            // A CreatedAt later than now gives a negative span that fails every check below and
            // yields the "now" text.
            TimeSpan span = DateTime.Now.Subtract(time);

            // Checks run from the largest unit down and each count is truncated, with a year taken
            // as 365 days and a month as 30. So 400 days gives 1 year, 45 days gives 1 month, and
            // 29 days gives 4 weeks.
            if (span.TotalDays >= 365)
            {
                int count = (int)(span.TotalDays / 365);
                return GetQuantityString(Resource.Plurals.lbl_years_ago, count);
            }

            if (span.TotalDays >= 30)
            {
                int count = (int)(span.TotalDays / 30);
                return GetQuantityString(Resource.Plurals.lbl_months_ago, count);
            }

            if (span.TotalDays >= 7)
            {
                int count = (int)(span.TotalDays / 7);
                return GetQuantityString(Resource.Plurals.lbl_weeks_ago, count);
            }

            if (span.TotalDays >= 1)
            {
				int count = (int)span.TotalDays;
				return GetQuantityString(Resource.Plurals.lbl_days_ago, count);
            }

            if (span.TotalHours >= 1)
            {
				int count = (int)span.TotalHours;
                return GetQuantityString(Resource.Plurals.lbl_hours_ago, count);
            }

            if (span.TotalMinutes >= 1)
            {
				int count = (int)span.TotalMinutes;
                return GetQuantityString(Resource.Plurals.lbl_minutes_ago, count);
            }

            if (span.TotalSeconds >= 1)
            {
				int count = (int)span.TotalSeconds;
				return GetQuantityString(Resource.Plurals.lbl_seconds_ago, count);
            }

            return mContext.Resources.GetString(Resource.String.lbl_now);
        }

        private string GetQuantityString(int res, int count)
        {
            // The count is passed twice: once to pick the plural form, once as the format argument
            // inserted into it.
            return mContext.Resources.GetQuantityString(res, count, count);
        }
    }
}
