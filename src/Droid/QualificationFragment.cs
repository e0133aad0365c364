/*
 * Shows the qualification list screen by inflating its layout and handing the root view to a
 * QualificationPresenter. The presenter is created in OnCreate, attached to the view in OnStart
 * and detached in OnStop before the base stop runs. It is therefore bound to the view only while
 * the fragment is started.
 */
using Android.OS;
using Android.Views;
using Android.Widget;

namespace Dalvinia.Droid
{
    public class QualificationFragment : FragmentBase
    {
        private string mTitle;
        private QualificationPresenter mPresenter;
        private View mRootView;

        public QualificationFragment() { }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            mPresenter = new QualificationPresenter(this);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // The title is read here and cached, then returned by GetToolbarTitle.
            mTitle = GetString(Resource.String.title_qualification_list);
            mRootView = inflater.Inflate(Resource.Layout.qualifications_list, container, false);

            return mRootView;
        }

        public override void OnStart()
        {
            base.OnStart();
            mPresenter.Attach(mRootView);
        }

        public override void OnStop()
        {
            mPresenter.Detach();
            base.OnStop();
        }

        public override string GetToolbarTitle()
        {
            return mTitle;
        }
    }
}
