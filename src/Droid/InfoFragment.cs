/*
 * Shows the info screen. It inflates the info layout, reads its toolbar title from a string
 * resource once the view exists, and hands that view to an InfoPresenter made with this fragment;
 * the presenter is detached when the fragment detaches.
 */
using System;

using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.Content;
using Android.Webkit;

using Dalvinia.Data;

namespace Dalvinia.Droid
{
  public class InfoFragment : FragmentBase
  {
    private InfoPresenter mPresenter;
    private string mTitle;

    public InfoFragment()
    {
      mPresenter = new InfoPresenter(this);
    }

    public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
    {
      return inflater.Inflate(Resource.Layout.info, container, false);
    }

    public override void OnViewCreated(View view, Bundle savedInstanceState)
    {
      base.OnViewCreated(view, savedInstanceState);
      // The title is set only after the view is created, so GetToolbarTitle returns null before
      // then.
      mTitle = GetString(Resource.String.toolbar_title_info);
      mPresenter.Attach(view);
    }

    public override void OnDetach()
    {
      mPresenter.Detach();
      base.OnDetach();
    }

    public override string GetToolbarTitle() {
      return mTitle;
    }
  }
}
