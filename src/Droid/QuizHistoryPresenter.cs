/*
 * Binds a product's quizzes to the quiz history list, accepting the product and the view in either
 * order. ShowQuizHistory stores the product and fills the list only if already attached. Attach
 * finds the list and fills it only if a product is stored.
 */
using Android.Views;
using Android.Widget;

using Dalvinia.Data;

namespace Dalvinia.Droid
{
    public class QuizHistoryPresenter
    {
        private FragmentBase mFragment;
        private Product mProduct;
        private ListView mListView;

        public QuizHistoryPresenter(FragmentBase fragment)
        {
            mFragment = fragment;
        }

        public void ShowQuizHistory(NavigationData data, Product product)
        {
            mProduct = product;
            if (mListView != null) ShowQuizHistory();
        }

        public void Attach(View rootView)
        {
            mListView = rootView.FindViewById<ListView>(Resource.Id.list_view);
            ShowQuizHistory();
        }

        public void Detach()
        {
            
        }

        protected void ShowQuizHistory()
        {
            if (mProduct == null)
                return;

            mListView.Adapter = new QuizHistoryAdapter(mFragment.Activity, mProduct.Quizzes);
        }
    }
}
