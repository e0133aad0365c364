/*
 * Lists the subjects of a qualification through a SubjectsPresenter, attaching it once the view is
 * created and detaching it when the view is destroyed, so presenter work is tied to the view's
 * lifetime rather than the fragment's.
 */
using Android.OS;
using Android.Runtime;
using Android.Views;

namespace Dalvinia.Droid
{
    using global::Dalvinia.Data;
    public class SubjectsFragment : FragmentBase
    {
        private SubjectsPresenter mPresenter;
		private string mTitle;

		public SubjectsFragment()
		{
            mPresenter = new SubjectsPresenter(this);
		}

        public void ShowSubjects(Qualification qualification)
        {
            mPresenter.ShowSubjects( qualification );
        }

        public override View OnCreateView( LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState )
        {
            return inflater.Inflate( Resource.Layout.subjects_layout, container, false );
        }

        public override void OnViewCreated( View view, Bundle savedInstanceState )
        {
            base.OnViewCreated( view, savedInstanceState );
			// The title is read from the presenter before Attach and cached, so GetToolbarTitle
			// returns null until the view exists.
			mTitle = mPresenter.GetQualificationTitle();
            mPresenter.Attach( view );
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
