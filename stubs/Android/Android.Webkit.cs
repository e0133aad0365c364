// Stand-in for Android.Webkit (WebView keeps the loaded URL; no page is rendered).
using System;
using Android.Content;
using Android.Util;
using Android.Views;

namespace Android.Webkit
{
	public partial class WebViewClient : Java.Lang.Object { }

	public partial class WebChromeClient : Java.Lang.Object { }

	public partial class WebSettings : Java.Lang.Object
	{
		public enum LayoutAlgorithm { Normal = 0, SingleColumn = 1, NarrowColumns = 2, TextAutosizing = 3 }

		public bool JavaScriptEnabled { get; set; }
		public LayoutAlgorithm Layout { get; private set; }
		public void SetLayoutAlgorithm(LayoutAlgorithm algorithm) { Layout = algorithm; }
	}

	public partial class WebView : ViewGroup
	{
		public WebView(Context context) : base(context) { }
		public WebView(Context context, IAttributeSet attrs) : base(context, attrs) { }

		public WebSettings Settings { get; } = new WebSettings();
		/// <summary>The last URL loaded.</summary>
		public string Url { get; private set; }
		public bool Paused { get; private set; }

		/// <summary>
		/// The client is dropped, so no page callbacks ever reach it, unlike Android.
		/// </summary>
		public void SetWebViewClient(WebViewClient client) { }
		public void SetWebChromeClient(WebChromeClient client) { }
		public void LoadUrl(string url) { Url = url; }
		public void OnPause() { Paused = true; }
		public void OnResume() { Paused = false; }
	}
}
