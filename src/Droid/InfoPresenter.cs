/*
 * Wires up the info screen's buttons. Attach logs an info-screen analytics event, then finds each
 * button in the given view and gives it a shared capsule background and a click handler. The
 * handlers open web pages, the privacy policy or licence agreement, an email or social pages
 * through Util helpers, using the fragment's activity. Setup also fills the version footer from a
 * format string. Detach does nothing.
 */
using System;
using System.Text;
using Android.Graphics;
using Android.Views;
using Android.Widget;

using Dalvinia.Data;
using Dalvinia.Analytics;
using Android.Content;

namespace Dalvinia.Droid
{
  public class InfoPresenter
  {
    private FragmentBase mFragment;
    private CapsuleDrawable mButtonBg;
    private View mAboutButton;
    private View mVisitSiteButton;
    private View mPrivacyButton;
    private View mEulaButton;
    private View mEmailUsButton;
    private View mFollowFacebookButton;
    private View mFollowTwitterButton;

    public InfoPresenter(FragmentBase fragment)
    {
      mFragment = fragment;
    }

    public void Attach(View view)
    {
      DalviniaAnalytics.Track(new InfoScreenEvent());
      SetupView(view);
    }

    public void Detach()
    {
    }

    private void SetupView(View view)
    {
      Color buttonBg = Util.GetColor(mFragment.Activity, Resource.Color.indigo);
      // One drawable instance serves as the background for all seven buttons.
      mButtonBg = new CapsuleDrawable(buttonBg, Android.Graphics.Color.Transparent);

      mAboutButton = view.FindViewById(Resource.Id.AboutButton);
      mAboutButton.Background = mButtonBg;
      mAboutButton.SetClick((s, e) => OnAboutButtonClicked());

      mVisitSiteButton = view.FindViewById(Resource.Id.VisitSiteButton);
      mVisitSiteButton.Background = mButtonBg;
      mVisitSiteButton.SetClick((s, e) => OnVisitSiteButtonClicked());

      mPrivacyButton = view.FindViewById(Resource.Id.PrivacyButton);
      mPrivacyButton.Background = mButtonBg;
      mPrivacyButton.SetClick((s, e) => OnPrivacyButtonClicked());

      mEulaButton = view.FindViewById(Resource.Id.EulaButton);
      mEulaButton.Background = mButtonBg;
      mEulaButton.SetClick((s, e) => OnEulaButtonClicked());

      mEmailUsButton = view.FindViewById(Resource.Id.EmailUsButton);
      mEmailUsButton.Background = mButtonBg;
      mEmailUsButton.SetClick((s, e) => OnEmailButtonClicked());

      mFollowFacebookButton = view.FindViewById(Resource.Id.FollowFacebookButton);
      mFollowFacebookButton.Background = mButtonBg;
      mFollowFacebookButton.SetClick((s, e) => OnFollowFacebookButtonClicked());

      mFollowTwitterButton = view.FindViewById(Resource.Id.FollowTwitterButton);
      mFollowTwitterButton.Background = mButtonBg;
      mFollowTwitterButton.SetClick((s, e) => OnFollowTwitterButtonClicked());

      var versionInfo = view.FindViewById<TextView>(Resource.Id.VersionInfo);
      var versionInfoStringFormat = mFragment.Activity.GetString(Resource.String.about_foot);
      var versionNumber = AndroidExtensions.GetAppVersionName(mFragment.Activity);
      // The version name and the current year are the first and second format arguments; the
      // version name is null when the package lookup fails.
      versionInfo.Text = string.Format(versionInfoStringFormat, versionNumber, DateTime.Now.Year);
    }

    private void OnAboutButtonClicked() {
      // The as-cast gives null when the host activity is not a MainActivity, and that null is what
      // the helper receives.
      Util.ShowWebViewFragment(mFragment.Activity as MainActivity, 0, "http://www.studyapp.example/about");
    }

    private void OnVisitSiteButtonClicked() {
      Util.ShowWebViewFragment(mFragment.Activity as MainActivity, 0, "http://www.studyapp.example/");
    }

    private void OnPrivacyButtonClicked()
    {
      Util.ShowPrivacyPolicy(mFragment.Activity as MainActivity);
    }

    private void OnEulaButtonClicked()
    {
      Util.ShowEula(mFragment.Activity as MainActivity);
    }

    private void OnEmailButtonClicked() {
      Util.SendEmail(mFragment.Activity);
    }

    private void OnFollowFacebookButtonClicked() {
      // The social links go through LaunchWebView instead of ShowWebViewFragment and pass the
      // activity without casting it.
      Util.LaunchWebView(mFragment.Activity, "http://facebook.com/studyapp");
    }

    private void OnFollowTwitterButtonClicked() {
      Util.LaunchWebView(mFragment.Activity, "http://twitter.com/StudyApp");
    }
  }
}
