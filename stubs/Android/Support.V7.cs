// Stand-in for the Android support library v7 (AppCompatActivity, ActionBar, ActionBarDrawerToggle, Toolbar, RecyclerView, CardView, ItemTouchHelper).
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace Android.Support.V7.App
{
	using Toolbar = Android.Support.V7.Widget.Toolbar;
	using DrawerLayout = Android.Support.V4.Widget.DrawerLayout;

	public partial class AppCompatActivity : Android.Support.V4.App.FragmentActivity
	{
		public AppCompatActivity() { }
		public AppCompatActivity(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

		public ActionBar SupportActionBar { get; private set; }

		public void SetSupportActionBar(Toolbar toolbar)
		{
			SupportActionBar = toolbar == null ? null : new ActionBar(toolbar);
		}
	}

	/// <summary>An action bar over a Toolbar: its title is the toolbar's.</summary>
	public partial class ActionBar : Java.Lang.Object
	{
		internal ActionBar(Toolbar toolbar) { Toolbar = toolbar; }

		internal Toolbar Toolbar { get; }
		public string Title { get => Toolbar.Title; set => Toolbar.Title = value; }
		public string Subtitle { get => Toolbar.Subtitle; set => Toolbar.Subtitle = value; }
		public bool HomeAsUpEnabled { get; private set; }
		public void SetDisplayHomeAsUpEnabled(bool showHomeAsUp) { HomeAsUpEnabled = showHomeAsUp; }
		/// <summary>
		/// This does nothing in the stub; in the support library it turns the home button's
		/// clickability on or off.
		/// </summary>
		public void SetHomeButtonEnabled(bool enabled) { }
	}

	/// <summary>The toolbar's home button (android:id/home) opens or closes the drawer.</summary>
	public partial class ActionBarDrawerToggle : Java.Lang.Object, DrawerLayout.IDrawerListener
	{
		private readonly DrawerLayout mDrawer;

		/// <summary>
		/// The activity and both content-description resources are ignored here; the support
		/// library uses the descriptions to announce the drawer opening and closing for
		/// accessibility.
		/// </summary>
		public ActionBarDrawerToggle(Android.App.Activity activity, DrawerLayout drawerLayout, int openDrawerContentDescRes, int closeDrawerContentDescRes)
		{
			mDrawer = drawerLayout;
		}

		public bool DrawerIndicatorEnabled { get; set; } = true;

		/// <summary>
		/// An empty body in this stub; in the support library it brings the drawer indicator in
		/// line with whether the drawer is open.
		/// </summary>
		public void SyncState() { }

		public bool OnOptionsItemSelected(IMenuItem item)
		{
			if (item == null || item.ItemId != Android.Resource.Id.Home || !DrawerIndicatorEnabled) return false;
			if (mDrawer.IsDrawerOpen(0)) mDrawer.CloseDrawers();
			else mDrawer.OpenDrawer(0);
			return true;
		}

		public virtual void OnDrawerClosed(View drawerView) { }
		public virtual void OnDrawerOpened(View drawerView) { }
		public virtual void OnDrawerSlide(View drawerView, float slideOffset) { }
		public virtual void OnDrawerStateChanged(int newState) { }
	}
}

namespace Android.Support.V7.Widget
{
	public partial class Toolbar : ViewGroup
	{
		public Toolbar(Context context) : base(context) { }
		public Toolbar(Context context, IAttributeSet attrs) : base(context, attrs)
		{
			if (attrs is AttributeSet a) Title = a.Text(a.Android("title") ?? a.Any("title"));
		}

		public string Title { get; set; }
		public string Subtitle { get; set; }
	}

	public partial class CardView : Android.Widget.FrameLayout
	{
		public CardView(Context context) : base(context) { }
		public CardView(Context context, IAttributeSet attrs) : base(context, attrs) { }
	}

	/// <summary>Every item of its adapter has a bound holder whose item view is a child, in position order;
	/// Notify* calls rebind, insert, remove or move holders as RecyclerView does.</summary>
	public partial class RecyclerView : ViewGroup
	{
		public const long NoId = -1;

		public abstract partial class ViewHolder : Java.Lang.Object
		{
			protected ViewHolder(View itemView) { ItemView = itemView ?? throw new ArgumentNullException(nameof(itemView)); }
			public View ItemView { get; }
			public int AdapterPosition { get; internal set; } = -1;
			/// <summary>
			/// It is always the same as AdapterPosition here, unlike RecyclerView, where the two
			/// can differ while adapter updates wait for the next layout.
			/// </summary>
			public int LayoutPosition => AdapterPosition;
			public int ItemViewType { get; internal set; }
			public long ItemId { get; internal set; } = NoId;
		}

		public abstract partial class LayoutManager : Java.Lang.Object { }

		public abstract partial class Adapter : Java.Lang.Object
		{
			internal RecyclerView Owner;

			protected Adapter() { }
			protected Adapter(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

			public abstract int ItemCount { get; }
			public abstract ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType);
			public abstract void OnBindViewHolder(ViewHolder holder, int position);
			public virtual int GetItemViewType(int position) { return 0; }
			public virtual long GetItemId(int position) { return NoId; }
			public bool HasStableIds { get; set; }

			/// <summary>
			/// Each Notify call rebinds and lays out at once in this stub, whereas RecyclerView
			/// only marks the change and binds on its next layout pass.
			/// </summary>
			public void NotifyDataSetChanged() { Owner?.Rebind(0, int.MaxValue); }
			public void NotifyItemChanged(int position) { Owner?.Rebind(position, 1); }
			public void NotifyItemRangeChanged(int positionStart, int itemCount) { Owner?.Rebind(positionStart, itemCount); }
			public void NotifyItemInserted(int position) { Owner?.Insert(position, 1); }
			public void NotifyItemRangeInserted(int positionStart, int itemCount) { Owner?.Insert(positionStart, itemCount); }
			public void NotifyItemRemoved(int position) { Owner?.Remove(position, 1); }
			public void NotifyItemRangeRemoved(int positionStart, int itemCount) { Owner?.Remove(positionStart, itemCount); }
			public void NotifyItemMoved(int fromPosition, int toPosition) { Owner?.Move(fromPosition, toPosition); }
		}

		private Adapter mAdapter;
		private readonly List<ViewHolder> mHolders = new List<ViewHolder>();

		public RecyclerView(Context context) : base(context) { }
		public RecyclerView(Context context, IAttributeSet attrs) : base(context, attrs) { }

		public bool HasFixedSize { get; set; }

		public LayoutManager GetLayoutManager() { return mLayout; }
		private LayoutManager mLayout;
		public void SetLayoutManager(LayoutManager layout) { mLayout = layout; }

		public Adapter GetAdapter() { return mAdapter; }

		public void SetAdapter(Adapter adapter)
		{
			if (mAdapter != null && mAdapter.Owner == this) mAdapter.Owner = null;
			mHolders.Clear();
			RemoveAllViews();
			mAdapter = adapter;
			if (adapter == null) return;
			adapter.Owner = this;
			Rebind(0, int.MaxValue);
		}

		/// <summary>A list takes the touches that reach it (it scrolls).</summary>
		public override bool OnTouchEvent(MotionEvent e) { return true; }

		/// <summary>
		/// Neither scroll method does anything in this stub, unlike RecyclerView, which brings the
		/// position into view.
		/// </summary>
		public void ScrollToPosition(int position) { }
		public void SmoothScrollToPosition(int position) { }

		/// <summary>The item view bound at an adapter position, or null.</summary>
		public View GetRowView(int position) { return position >= 0 && position < mHolders.Count ? mHolders[position].ItemView : null; }

		public ViewHolder FindViewHolderForAdapterPosition(int position) { return position >= 0 && position < mHolders.Count ? mHolders[position] : null; }

		private ViewHolder Create(int position)
		{
			int type = mAdapter.GetItemViewType(position);
			var holder = mAdapter.OnCreateViewHolder(this, type);
			holder.ItemViewType = type;
			return holder;
		}

		private void Bind(ViewHolder holder, int position)
		{
			holder.AdapterPosition = position;
			holder.ItemId = mAdapter.GetItemId(position);
			mAdapter.OnBindViewHolder(holder, position);
		}

		private void Layout()
		{
			RemoveAllViews();
			for (int i = 0; i < mHolders.Count; i++)
			{
				mHolders[i].AdapterPosition = i;
				AddView(mHolders[i].ItemView);
			}
		}

		internal void Rebind(int start, int count)
		{
			int total = mAdapter.ItemCount;
			if (mHolders.Count > total) mHolders.RemoveRange(total, mHolders.Count - total);
			int end = (int)Math.Min((long)start + count, total);
			for (int pos = Math.Max(0, start); pos < end; pos++)
			{
				if (pos >= mHolders.Count) mHolders.Add(Create(pos));
				else if (mHolders[pos].ItemViewType != mAdapter.GetItemViewType(pos)) mHolders[pos] = Create(pos);
				Bind(mHolders[pos], pos);
			}
			for (int pos = mHolders.Count; pos < total; pos++)
			{
				mHolders.Add(Create(pos));
				Bind(mHolders[pos], pos);
			}
			Layout();
		}

		internal void Insert(int start, int count)
		{
			for (int i = 0; i < count; i++)
			{
				int pos = Math.Min(start + i, mHolders.Count);
				var holder = Create(pos);
				mHolders.Insert(pos, holder);
				Bind(holder, pos);
			}
			Layout();
		}

		internal void Remove(int start, int count)
		{
			if (start < mHolders.Count) mHolders.RemoveRange(start, Math.Min(count, mHolders.Count - start));
			Layout();
		}

		internal void Move(int from, int to)
		{
			if (from < 0 || from >= mHolders.Count || to < 0 || to >= mHolders.Count) return;
			var holder = mHolders[from];
			mHolders.RemoveAt(from);
			mHolders.Insert(to, holder);
			Layout();
		}
	}

	public partial class LinearLayoutManager : RecyclerView.LayoutManager
	{
		public const int Horizontal = 0;
		public const int Vertical = 1;

		public LinearLayoutManager(Context context) : this(context, Vertical, false) { }
		/// <summary>
		/// reverseLayout is ignored in this stub; the support library lays items out from the end
		/// when it is true.
		/// </summary>
		public LinearLayoutManager(Context context, int orientation, bool reverseLayout) { Orientation = orientation; }

		public int Orientation { get; set; }
	}
}

namespace Android.Support.V7.Widget.Helper
{
	public partial class ItemTouchHelper : Java.Lang.Object
	{
	}
}
