/*
 * Fills the quiz results list and handles its actions. Attach records a screen analytics event,
 * wires item clicks and sets an adapter for the stored quiz. Clicks are dispatched by item id:
 * review errors opens a review fragment with the quiz and its answer map, and quiz history opens a
 * history fragment for the navigation data's product. ShareQuizResult sends a plain-text message
 * through the system chooser and tracks the share.
 */
using System;
using Android.Views;
using System.Collections.Generic;
using Android.Content;
using Android.Widget;
using Dalvinia.Data;

namespace Dalvinia.Droid
{
    public class QuizResultsPresenter
    {
        private FragmentBase mFragment;

        private NavigationData mData;
        private Quiz mQuiz;
        private Dictionary<Question, List<Answer>> mRansomisedAnswers;

        private ListView mListView;

        public QuizResultsPresenter(FragmentBase fragment)
        {
            mFragment = fragment;
        }

        /// <summary>
        /// Must be called before Attach; without it (a fragment the system recreated) Attach shows
        /// nothing.
        /// </summary>
        public void ShowQuizResults(NavigationData data, Quiz quiz, Dictionary<Question, List<Answer>> ransomisedAnswers)
        {
			mData = data;
            mQuiz = quiz;
            mRansomisedAnswers = ransomisedAnswers;
        }

        public void Attach(View rootView)
        {
            // With no quiz, Attach returns before touching the view, so the list gets no adapter
            // and no click handler.
            if (mQuiz == null) return;
			global::Dalvinia.Analytics.DalviniaAnalytics.Track(new global::Dalvinia.Analytics.QuizResultsScreenEvent(mQuiz.QuestionPack));
			mListView = rootView.FindViewById<ListView>(Resource.Id.list_view);
			// The id comes from the adapter's GetItemId, so display rows report -1 and match no
			// case in OnItemClicked.
			mListView.ItemClick += (s, e) => OnItemClicked(mListView.Adapter.GetItemId(e.Position));
            PopulateView();
        }

        public void Detach()
        {
            
        }

        private void PopulateView()
        {
            mListView.Adapter = new QuizResultsAdapter(mFragment.Activity, mQuiz);
        }

        private void OnItemClicked(long itemId)
        {
            switch (itemId)
            {
                case QuizResultItem.ID_REVIEW_ERRORS:
                    ReviewErrors();
                    break;
                case QuizResultItem.ID_QUIZ_HISTORY:
                    ShowQuizHistory();
                    break;
            }
        }

        private void ReviewErrors()
        {
            // A quiz with no incorrect answers, null or empty, makes the review click do nothing.
            if (mQuiz.IncorrectAnswers == null || mQuiz.IncorrectAnswers.Count == 0)
                return;

            var fragment = new QuizReviewFragment();
            fragment.ReviewErrors(mData, mQuiz, mRansomisedAnswers);
            (mFragment.Activity as MainActivity).ShowFragment(fragment, false);
        }

        private void ShowQuizHistory()
        {
            var fragment = new QuizHistoryFragment();
            // The product is taken from the navigation data, not from the quiz.
            fragment.ShowQuizHistory(mData, mData.Product);
            (mFragment.Activity as MainActivity).ShowFragment(fragment, false);
        }

        public void ShareQuizResult()
        {
            var sendIntent = new Intent();
            sendIntent.SetAction(Intent.ActionSend);
            sendIntent.PutExtra(Intent.ExtraText, GetShareMessage());
            sendIntent.SetType("text/plain");
            string shareMessage = GetString(Resource.String.lbl_share_with);
            mFragment.Activity.StartActivity(Intent.CreateChooser(sendIntent, shareMessage));
            // The tracked score is truncated the same way as the displayed one, for example 0.876
            // becomes 87.
            global::Dalvinia.Analytics.DalviniaAnalytics.Track(new global::Dalvinia.Analytics.SharedResultsEvent((int)(mQuiz.Score * 100), "Unavailable on Android", mQuiz.QuestionPack));
        }

        private string GetShareMessage()
        {
            string shareMessageFormat = GetString(Resource.String.lbl_share_message);
            string quizScore = (int)(mQuiz.Score * 100) + "%";
            string product = mData.Product.Title;

            // The subject is optional; when present the product part becomes "Product, Subject".
            if (mData.Subject != null)
                product += ", " + mData.Subject.Title;

            // The localized format receives the score text, such as "87%", as {0} and the product
            // text as {1}.
            return string.Format(shareMessageFormat, quizScore, product);
        }

        private string GetString(int strId)
        {
            return mFragment.GetString(strId);
        }
    }
}
