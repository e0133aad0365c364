/*
 * Screen showing a finished quiz's results, with a share action in its options menu. List building
 * and the row and share actions live in a presenter created in the constructor. ShowQuizResults
 * hands the quiz, navigation data and answer map to that presenter before the view is created. The
 * presenter is attached in OnViewCreated and detached in OnDestroyView.
 */
using System;
using System.Collections.Generic;

using Android.Views;
using Android.OS;
using Dalvinia.Data;

namespace Dalvinia.Droid
{
    public class QuizResultsFragment : FragmentBase
    {
        private QuizResultsPresenter mPresenter;
        private string mTitle;

        public QuizResultsFragment()
        {
            mPresenter = new QuizResultsPresenter(this);
        }

        public void ShowQuizResults(NavigationData data, Quiz quiz, Dictionary<Question, List<Answer>> ransomisedAnswers)
        {
            mPresenter.ShowQuizResults(data, quiz, ransomisedAnswers);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            return inflater.Inflate(Resource.Layout.merge_fragment_grey_list_layout, container, false);
        }

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);
			// Without this flag the system would not call OnCreateOptionsMenu, and the share
			// action would not appear.
			HasOptionsMenu = true;
            mTitle = GetString(Resource.String.lbl_quiz_result);
            mPresenter.Attach(view);
        }

        public override void OnDestroyView()
        {
            mPresenter.Detach();
            base.OnDestroyView();
        }

		public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
		{
			inflater.Inflate(Resource.Menu.menu_activity_result, menu);
		}

		public override bool OnOptionsItemSelected(IMenuItem item)
		{
			switch (item.ItemId)
			{
				case Resource.Id.action_share_result:
					mPresenter.ShareQuizResult();
					return true;
			}

			// Items other than share return false so the activity or other fragments can handle
			// them.
			return false;
		}

		/// <summary>
		/// Back is consumed here and asks the activity to pop two back-stack entries at once
		/// instead of one.
		/// </summary>
		public override bool OnBackPressed()
        {
            (Activity as MainActivity).PopBackStackBy(2);
            return true;
        }

        public override string GetToolbarTitle()
        {
            return mTitle;
        }
    }
}
