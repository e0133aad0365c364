// Stand-in for the com.refractored components (PagerSlidingTabStrip, StickyListHeadersListView); their
// listener and adapter interfaces are the app's own (src/com), so the app's objects are reached by method name.
using System;
using System.Reflection;
using Android.Content;
using Android.Support.V4.View;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace com.refractored
{
	/// <summary>One TextView tab per page, titled by the pager adapter; tapping a tab shows its page.</summary>
	public partial class PagerSlidingTabStrip : HorizontalScrollView
	{
		private ViewPager mPager;
		private readonly LinearLayout mTabs;

		public PagerSlidingTabStrip(Context context) : this(context, null) { }
		public PagerSlidingTabStrip(Context context, IAttributeSet attrs) : base(context, attrs)
		{
			mTabs = new LinearLayout(context);
			AddView(mTabs);
		}

		public void SetViewPager(ViewPager pager)
		{
			if (mPager != null) mPager.AdapterChanged -= NotifyDataSetChanged;
			mPager = pager;
			pager.AdapterChanged += NotifyDataSetChanged;
			pager.PageSelected += (s, e) => UpdateSelection();
			NotifyDataSetChanged();
		}

		public void NotifyDataSetChanged()
		{
			mTabs.RemoveAllViews();
			var adapter = mPager?.Adapter;
			if (adapter == null) return;
			for (int i = 0; i < adapter.Count; i++)
			{
				int position = i;
				var tab = new TextView(Context) { Text = adapter.GetPageTitle(i) ?? "" };
				tab.Click += (s, e) => mPager.SetCurrentItem(position, true);
				mTabs.AddView(tab);
			}
			UpdateSelection();
		}

		private void UpdateSelection()
		{
			for (int i = 0; i < mTabs.ChildCount; i++) mTabs.GetChildAt(i).Selected = i == mPager.CurrentItem;
		}
	}
}

namespace com.refractored.components.stickylistheaders
{
	/// <summary>A list whose adapter may also give section headers (GetHeaderId / GetHeaderView): a header is
	/// shown above the first row of each header id. OnHeaderListClickListener takes the app's header listener.</summary>
	public partial class StickyListHeadersListView : ListView
	{
		public StickyListHeadersListView(Context context) : base(context) { }
		public StickyListHeadersListView(Context context, IAttributeSet attrs) : base(context, attrs) { }

		public object OnHeaderListClickListener { get; set; }

		internal override View HeaderFor(int position)
		{
			var adapter = Adapter;
			if (adapter == null) return null;
			var idMethod = adapter.GetType().GetMethod("GetHeaderId", new[] { typeof(int) });
			var viewMethod = adapter.GetType().GetMethod("GetHeaderView", new[] { typeof(int), typeof(View), typeof(ViewGroup) });
			if (idMethod == null || viewMethod == null) return null;
			long id = (long)idMethod.Invoke(adapter, new object[] { position });
			if (position > 0 && (long)idMethod.Invoke(adapter, new object[] { position - 1 }) == id) return null;
			var header = (View)viewMethod.Invoke(adapter, new object[] { position, null, this });
			if (header != null && !header.HasOnClickListeners)
				header.Click += (s, e) => OnHeaderListClickListener?.GetType()
					.GetMethod("OnHeaderClick", new[] { typeof(StickyListHeadersListView), typeof(View), typeof(int), typeof(long), typeof(bool) })
					?.Invoke(OnHeaderListClickListener, new object[] { this, header, position, id, false });
			return header;
		}
	}
}
