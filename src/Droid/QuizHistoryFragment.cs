/*
 * Screen that lists a product's quiz history, delegating the list to a presenter created in its
 * constructor. ShowQuizHistory may be called before the view exists. The presenter is attached
 * when the view is created and detached when it is destroyed, and the toolbar title is loaded at
 * creation.
 */
using System;

using Android.Views;
using Android.OS;

using Dalvinia.Data;

namespace Dalvinia.Droid
{
    public class QuizHistoryFragment : FragmentBase
    {
        private QuizHistoryPresenter mPresenter;
        private string mTitle;

        public QuizHistoryFragment()
        {
            mPresenter = new QuizHistoryPresenter(this);
        }

        public void ShowQuizHistory(NavigationData data, Product product)
        {
            mPresenter.ShowQuizHistory(data, product);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            return inflater.Inflate(Resource.Layout.merge_content_list_layout, container, false);
        }

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);
            mTitle = GetString(Resource.String.lbl_quiz_history);
            mPresenter.Attach(view);
        }

        public override void OnDestroyView()
        {
            mPresenter.Detach();
            base.OnDestroyView();
        }

        public override string GetToolbarTitle()
        {
            return mTitle;
        }
    }
}
