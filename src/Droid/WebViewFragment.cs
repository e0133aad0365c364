/*
 * Shows one web page in a fragment. SetTitle and ShowUrl must be called before the view is
 * created, because OnCreateView loads the stored URL and logs a browser analytics event for it;
 * GetToolbarTitle returns the stored title. The web view is resumed and paused together with the
 * fragment.
 */
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.Webkit;

using Dalvinia.Analytics;

namespace Dalvinia.Droid
{
  public class WebViewFragment : FragmentBase
  {
    private string mTitle;
    private string mUrl;
    private WebView mWebView;

    public WebViewFragment()
    {
    }

    public void SetTitle(string title)
    {
      mTitle = title;
    }

    public void ShowUrl(string url)
    {
      mUrl = url;
    }

    public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
    {
      View fragment = inflater.Inflate(Resource.Layout.browser, container, false);
      mWebView = fragment.FindViewById<WebView>(Resource.Id.WebView);

      // A plain WebViewClient keeps link navigation inside this web view instead of handing it to
      // another app.
      mWebView.SetWebViewClient(new WebViewClient());
      mWebView.Settings.SetLayoutAlgorithm(WebSettings.LayoutAlgorithm.SingleColumn);
      mWebView.Settings.JavaScriptEnabled = true;
      mWebView.SetWebChromeClient(new WebChromeClient());
      mWebView.ScrollBarStyle = ScrollbarStyles.OutsideOverlay;

      // The page loads again each time the view is created again, for example on returning from
      // the back stack.
      mWebView.LoadUrl(mUrl);
      DalviniaAnalytics.Track(new BrowserScreenEvent(mUrl));

      return fragment;
    }

    public override string GetToolbarTitle()
    {
      return mTitle;
    }

    public override void OnResume()
    {
      base.OnResume();
      if (mWebView != null) mWebView.OnResume();
    }

    public override void OnPause()
    {
      base.OnPause();
      if (mWebView != null) mWebView.OnPause();
    }
  }
}
