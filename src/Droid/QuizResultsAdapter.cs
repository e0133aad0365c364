/*
 * Builds the rows of the quiz results screen once, in the constructor, from a finished quiz and
 * the count of quizzes on its question pack. A score header comes first, then disabled rows for
 * time taken, performance against past quizzes and skip rate. Action rows for reviewing errors
 * (only below 100%) and quiz history follow. Action rows carry fixed ids that GetItemId returns,
 * so a click handler can tell them apart by id instead of position. Each row's view is inflated
 * fresh according to its kind and layout.
 */
using System;
using System.Collections.Generic;

using Android.Widget;
using Android.Content;
using Android.Views;
using Dalvinia.Data;
using Dalvinia.Data.Store;

namespace Dalvinia.Droid
{
	public class QuizResultItem : Java.Lang.Object
	{
		/// <summary>
		/// Ids for the two clickable rows; every display-only row uses -1, which matches neither.
		/// </summary>
		public const int ID_REVIEW_ERRORS = 1;
		public const int ID_QUIZ_HISTORY = 2;

		public bool IsEnabled { get; set; }
		public int Id { get; set; }
	}

	public class QuizResultHeader : QuizResultItem
	{
		public string Percentage { get; set; }
		public string Statistics { get; set; }
		public string Feedback { get; set; }
	}

	public class QuizResultListItem : QuizResultItem
	{
		public int Layout { get; set; }
		public string Title { get; set; }
		public string Text { get; set; }
		public int IndicatorDrawable { get; set; }
	}

	public class QuizResultsAdapter : BaseAdapter
	{
		private Context mContext;
		private LayoutInflater mInflater;
		private Quiz mQuiz;
		private int mCompletedQuizzesCount;

		private List<QuizResultItem> mFullList = new List<QuizResultItem>();

		public QuizResultsAdapter(Context context, Quiz quiz)
		{
			ManagedCollection<UserQuiz> quizzes = quiz.QuestionPack.Quizzes;
			mContext = context;
			mInflater = LayoutInflater.From(context);
			mQuiz = quiz;
			// A missing collection counts as zero quizzes, which later turns the performance text
			// into a dash.
			mCompletedQuizzesCount = quizzes != null ? quizzes.Count : 0;

			BuildDisplayLists();
		}

		public override Java.Lang.Object GetItem(int position)
		{
			return mFullList[position];
		}

		public override long GetItemId(int position)
		{
			return mFullList[position].Id;
		}

		public override int Count
		{
			get { return mFullList.Count; }
		}

		public override bool IsEnabled(int position)
		{
			return mFullList[position].IsEnabled;
		}

		public override View GetView(int position, View convertView, ViewGroup parent)
		{
			Java.Lang.Object obj = mFullList[position];

			if (obj is QuizResultHeader)
				return GetHeaderView((QuizResultHeader)obj, convertView, parent);

			return GetItemView((QuizResultListItem)obj, convertView, parent);
		}

		private void BuildDisplayLists()
		{
			mFullList.Clear();

			int score = (int)(mQuiz.Score * 100);

			// Statistics reads as correct over total, for example "7/10".
			mFullList.Add(new QuizResultHeader
			{
				Id = -1,
				IsEnabled = false,
				Percentage = score + "%",
				Statistics = mQuiz.QuestionsAnsweredCorrectly + "/" + mQuiz.TotalQuestions,
				Feedback = GetScoreFeedback(score)
			});

			mFullList.Add(new QuizResultListItem
			{
				Id = -1,
				IsEnabled = false,
				Layout = Resource.Layout.item_quiz_result,
				Title = GetString(Resource.String.lbl_time_taken),
				Text = GetTimeStamp(mQuiz.TimeTaken),
				IndicatorDrawable = 0
			});

			mFullList.Add(new QuizResultListItem
			{
				Id = -1,
				IsEnabled = false,
				Layout = Resource.Layout.item_quiz_result,
				Title = GetString(Resource.String.lbl_your_performance),
				Text = GetPerformanceString(),
				IndicatorDrawable = GetPerformanceIndicator()
			});

			int skipRate = (int)(mQuiz.SkipRate * 100);
			mFullList.Add(new QuizResultListItem
			{
				Id = -1,
				IsEnabled = false,
				Layout = Resource.Layout.item_quiz_result,
				Title = GetString(Resource.String.lbl_skip_rate),
				Text = skipRate + "%",
				IndicatorDrawable = 0
			});

			// Uses the truncated score, so a Score of 0.999 becomes 99 and the review row is still
			// added.
			if (score < 100)
			{
				mFullList.Add(new QuizResultListItem
				{
					Id = QuizResultItem.ID_REVIEW_ERRORS,
					IsEnabled = true,
					Layout = Resource.Layout.item_list_action,
					Title = GetString(Resource.String.lbl_review_errors)
				});
			}

			mFullList.Add(new QuizResultListItem
			{
				Id = QuizResultItem.ID_QUIZ_HISTORY,
				IsEnabled = true,
				Layout = Resource.Layout.item_list_action,
				Title = GetString(Resource.String.lbl_quiz_history)
			});
		}

		private View GetHeaderView(QuizResultHeader obj, View convertView, ViewGroup parent)
		{
			// A new view is inflated on every call; convertView is not reused for the header or
			// the other rows.
			View rootView = mInflater.Inflate(Resource.Layout.item_quiz_result_score, parent, false);

			View scoreboard = rootView.FindViewById(Resource.Id.layout_score_board);
			// The background is recomputed from the quiz score with the same 50 and 75 thresholds
			// as the feedback text.
			scoreboard.Background = GetScoreBackground((int)(mQuiz.Score * 100));

			TextView tvPercentage = rootView.FindViewById<TextView>(Resource.Id.text_view_percentage);
			tvPercentage.Text = obj.Percentage;

			TextView tvStatistics = rootView.FindViewById<TextView>(Resource.Id.text_view_statistics);
			tvStatistics.Text = obj.Statistics;

			TextView tvFeedback = rootView.FindViewById<TextView>(Resource.Id.text_view_feedback);
			tvFeedback.Text = obj.Feedback;

			return rootView;
		}

		private View GetItemView(QuizResultListItem obj, View convertView, ViewGroup parent)
		{
			View rootView = mInflater.Inflate(obj.Layout, parent, false);

			// Action rows set only a title; result rows also fill a subtitle and an optional
			// indicator.
			if (obj.Layout == Resource.Layout.item_list_action)
			{
				TextView tvTitle1 = rootView.FindViewById<TextView>(Resource.Id.text_view_title);
				tvTitle1.Text = obj.Title;
			}
			else
			{
				TextView tvTitle = rootView.FindViewById<TextView>(Resource.Id.text_view_title);
				tvTitle.Text = obj.Title;

				TextView tvSubTitle = rootView.FindViewById<TextView>(Resource.Id.text_view_sub_title);
				tvSubTitle.Text = obj.Text;

				ImageView ivIndicator = rootView.FindViewById<ImageView>(Resource.Id.image_view_indicator);
				// Zero means no icon: the image view is removed from layout instead of showing an
				// empty image.
				if (obj.IndicatorDrawable != 0)
				{
					ivIndicator.SetImageResource(obj.IndicatorDrawable);
					ivIndicator.Visibility = ViewStates.Visible;
				}
				else
					ivIndicator.Visibility = ViewStates.Gone;
			}

			return rootView;
		}

		private Android.Graphics.Drawables.Drawable GetScoreBackground(int score)
		{
			int background;
			// Below 50 is red, above 75 is green, and 50 through 75 inclusive is orange.
			if (score < 50)
				background = Resource.Drawable.layer_quiz_score_red;
			else if (score > 75)
				background = Resource.Drawable.layer_quiz_score_green;
			else
				background = Resource.Drawable.layer_quiz_score_orange;
			return Util.GetDrawable(mContext, background);
		}

		private string GetScoreFeedback(int score)
		{
			int feedbackRes;
			if (score < 50)
				feedbackRes = Resource.String.lbl_quiz_score_less_than_50;
			else if (score > 75)
				feedbackRes = Resource.String.lbl_quiz_score_more_than_75;
			else
				feedbackRes = Resource.String.lbl_quiz_score_between_50and75;
			return GetString(feedbackRes);
		}

		private string GetPerformanceString()
		{
			// With fewer than two quizzes on the pack, the row shows a dash instead of a
			// comparison.
			if (mCompletedQuizzesCount < 2)
				return "-";

			switch (mQuiz.Performance)
			{
				case Quiz.PerformanceType.Above:
					string above = GetString(Resource.String.lbl_above_your_usual);
					// The localized format receives the performance percentage as its first
					// argument.
					return string.Format(above, mQuiz.PerformancePercentage);
				case Quiz.PerformanceType.Below:
					string below = GetString(Resource.String.lbl_below_your_usual);
					return string.Format(below, mQuiz.PerformancePercentage);
			}

			// Any performance other than Above or Below falls through to the "equal to your usual"
			// text.
			return GetString(Resource.String.lbl_equal_to_your_usual);
		}

		private int GetPerformanceIndicator()
		{
			switch (mQuiz.Performance)
			{
				case Quiz.PerformanceType.Above:
					return Resource.Drawable.up;
				case Quiz.PerformanceType.Below:
					return Resource.Drawable.down;
			}

			// Zero tells GetItemView to hide the indicator.
			return 0;
		}

		private string GetTimeStamp(TimeSpan timeSpan)
		{
			// The span becomes a time of day and only minutes and seconds are printed. So 125
			// seconds shows "02:05", but 65 minutes shows "05:00" because the hour is dropped;
			// negative ticks make the DateTime constructor throw.
			DateTime timeStamp = new DateTime(timeSpan.Ticks);
			return timeStamp.ToString("mm:ss");
		}

		private string GetString(int res)
		{
			return mContext.Resources.GetString(res);
		}
	}
}
