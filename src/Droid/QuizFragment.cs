/*
 * Hosts a quiz screen as a fragment and forwards each lifecycle call to a QuizPresenter, which
 * holds the quiz logic. The presenter is created in the constructor. ShowQuiz must be called
 * before the fragment is attached, because the presenter starts or resumes the quiz in OnAttach
 * using the data ShowQuiz stored.
 */
using Android.OS;
using Android.Views;
using Dalvinia.Data;
using Dalvinia.Data.Access;
using Java.Util;

namespace Dalvinia.Droid
{
    public class QuizFragment : FragmentBase
    {
        private QuizPresenter mPresenter;

        private string mTitle;
        public QuizFragment()
        {
            mPresenter = new QuizPresenter(this);
        }

        public void ShowQuiz(NavigationData data, Data.Category category, bool resume)
        {
            mPresenter.ShowQuiz(data, category, resume);
        }

        #region Lifecycle methods

        public override void OnAttach(Android.Content.Context context)
        {
            base.OnAttach(context);

            mPresenter.OnAttach(context);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            return inflater.Inflate(Resource.Layout.quiz_main, container, false);
        }

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            // The toolbar title is set only once the view exists, so GetToolbarTitle returns null
            // before that.
            mTitle = GetString(Resource.String.QuizResults_Instructions_Title);

            mPresenter.OnViewCreated(view);
        }

        public override void OnResume()
        {
            // On resume and pause, the presenter acts before the base call. On view destruction
            // and detach, it is told first as well.
            mPresenter.OnResume();
            base.OnResume();
        }

        public override void OnPause()
        {
            mPresenter.OnPause();
            base.OnPause();
        }

        public override void OnDestroyView()
        {
            mPresenter.OnViewDestroyed();
            base.OnDestroyView();
        }

        public override void OnDetach()
        {
            mPresenter.OnDetach();
            base.OnDetach();
        }

        #endregion

        public override string GetToolbarTitle()
        {
            return mTitle;
        }
    }
}
