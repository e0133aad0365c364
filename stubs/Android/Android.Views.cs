// Stand-in for Android.Views (+ Animations, InputMethods): the view tree, layout inflation from the app's layout XML, menus, touch and gestures.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Android.Content;
using Android.Content.Res;
using Android.Util;
using Android.Views.Animations;

namespace Android.Views
{
	public enum ViewStates { Visible = 0, Invisible = 4, Gone = 8 }

	[Flags]
	public enum SoftInput { StateHidden = 2, AdjustResize = 16, AdjustPan = 32 }

	public enum ScrollbarStyles { InsideOverlay = 0, InsideInset = 0x1000000, OutsideOverlay = 0x2000000, OutsideInset = 0x3000000 }

	public enum MeasureSpecMode { Unspecified = 0, Exactly = 0x40000000, AtMost = unchecked((int)0x80000000) }

	public partial interface IViewParent
	{
		IViewParent Parent { get; }
	}

	public partial class View : Java.Lang.Object
	{
		public const int NoId = -1;

		public partial interface IOnClickListener { void OnClick(View v); }
		public partial interface IOnTouchListener { bool OnTouch(View v, MotionEvent e); }

		public static partial class MeasureSpec
		{
			public static int MakeMeasureSpec(int size, MeasureSpecMode mode) { return (size & 0x3FFFFFFF) | (int)mode; }
			public static int GetSize(int measureSpec) { return measureSpec & 0x3FFFFFFF; }
			public static MeasureSpecMode GetMode(int measureSpec) { return (MeasureSpecMode)(measureSpec & unchecked((int)0xC0000000)); }
		}

		private IOnClickListener mClickListener;
		private IOnTouchListener mTouchListener;
		private ViewStates mVisibility;

		public View(Context context) { Context = context; }
		public View(Context context, IAttributeSet attrs) : this(context)
		{
			var a = attrs as AttributeSet;
			if (a == null) return;
			var id = a.Android("id");
			if (id != null) Id = a.ResolveId(id);
			switch (a.Android("visibility"))
			{
				case "invisible": mVisibility = ViewStates.Invisible; break;
				case "gone": mVisibility = ViewStates.Gone; break;
			}
			Enabled = a.Android("enabled") != "false";
			if (a.Android("clickable") == "true") Clickable = true;
			Tag = a.Android("tag") is string tag ? new Java.Lang.String(a.Text(tag)) : null;
			LayoutGravity = a.Android("layout_gravity");
		}
		public View(Context context, IAttributeSet attrs, int defStyleAttr) : this(context, attrs) { }
		public View(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }

		public Context Context { get; private set; }
		public Resources Resources => Context.Resources;
		public virtual int Id { get; set; } = NoId;
		public IViewParent Parent { get; internal set; }
		public virtual ViewStates Visibility { get => mVisibility; set => mVisibility = value; }
		public virtual bool Enabled { get; set; } = true;
		public virtual bool Clickable { get; set; }
		public bool Selected { get; set; }
		public float Alpha { get; set; } = 1f;
		public float TranslationX { get; set; }
		public float TranslationY { get; set; }
		public float ScaleX { get; set; } = 1f;
		public float ScaleY { get; set; } = 1f;
		public float Rotation { get; set; }
		public int Width { get; protected set; }
		public int Height { get; protected set; }
		public int MeasuredWidth { get; private set; }
		public int MeasuredHeight { get; private set; }
		public ScrollbarStyles ScrollBarStyle { get; set; }
		public Android.Graphics.Drawables.Drawable Background { get; set; }
		public Java.Lang.Object Tag { get; set; }
		public Android.Views.Animations.Animation Animation { get; private set; }
		/// <summary>android:layout_gravity from the layout, which DrawerLayout uses to find its drawers.</summary>
		internal string LayoutGravity;

		public bool IsShown
		{
			get
			{
				// A view without a parent counts as shown when it is visible; Android's IsShown
				// returns false until the chain reaches an attached window.
				for (View v = this; v != null; v = v.Parent as View)
					if (v.Visibility != ViewStates.Visible) return false;
				return true;
			}
		}

		public void SetBackgroundColor(Android.Graphics.Color color) { Background = new Android.Graphics.Drawables.ColorDrawable(color); }
		public void SetBackgroundResource(int resId) { Background = Resources.GetDrawable(resId); }

		public event EventHandler Click;

		public void SetOnClickListener(IOnClickListener listener)
		{
			mClickListener = listener;
			if (listener != null) Clickable = true;
		}

		public bool HasOnClickListeners => mClickListener != null || Click != null;

		public virtual bool PerformClick()
		{
			bool handled = false;
			if (mClickListener != null) { mClickListener.OnClick(this); handled = true; }
			if (Click != null) { Click(this, EventArgs.Empty); handled = true; }
			return handled;
		}

		public void SetOnTouchListener(IOnTouchListener listener) { mTouchListener = listener; }
		internal bool HasTouchListener => mTouchListener != null;

		/// <summary>Gives the event to the touch listener first, then to OnTouchEvent.</summary>
		public virtual bool DispatchTouchEvent(MotionEvent e)
		{
			if (mTouchListener != null && Enabled && mTouchListener.OnTouch(this, e)) return true;
			return OnTouchEvent(e);
		}

		/// <summary>
		/// Always false, so touches never click a view here; Android's handles press and release on
		/// a clickable view and calls PerformClick.
		/// </summary>
		public virtual bool OnTouchEvent(MotionEvent e) { return false; }

		public View FindViewById(int id) { return id == NoId ? null : FindViewTraversal(id); }

		public T FindViewById<T>(int id) where T : View
		{
			var v = FindViewById(id);
			return v == null ? null : (T)v;
		}

		internal virtual View FindViewTraversal(int id) { return id == Id ? this : null; }

		public void Measure(int widthMeasureSpec, int heightMeasureSpec) { OnMeasure(widthMeasureSpec, heightMeasureSpec); }

		protected virtual void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
		{
			// Takes the spec size whatever the mode; Android's default uses the suggested minimum
			// size under Unspecified.
			SetMeasuredDimension(MeasureSpec.GetSize(widthMeasureSpec), MeasureSpec.GetSize(heightMeasureSpec));
		}

		protected void SetMeasuredDimension(int measuredWidth, int measuredHeight)
		{
			MeasuredWidth = measuredWidth;
			MeasuredHeight = measuredHeight;
		}

		/// <summary>
		/// Only stores the animation; Android's also schedules it to play on the view.
		/// </summary>
		public void StartAnimation(Android.Views.Animations.Animation animation) { Animation = animation; }
		public void ClearAnimation() { Animation = null; }
		public ViewPropertyAnimator Animate() { return new ViewPropertyAnimator(this); }

		public void BringToFront() { (Parent as ViewGroup)?.MoveToFront(this); }
		/// <summary>
		/// Invalidate and RequestLayout do nothing here; on Android they schedule a redraw and a
		/// new layout pass.
		/// </summary>
		public void Invalidate() { }
		public void RequestLayout() { }

		public bool Post(Action action) { return new Android.OS.Handler(Android.OS.Looper.MainLooper).Post(action); }
		public bool PostDelayed(Action action, long delayMillis) { return new Android.OS.Handler(Android.OS.Looper.MainLooper).PostDelayed(action, delayMillis); }
	}

	public partial class ViewGroup : View, IViewParent
	{
		private readonly List<View> mChildren = new List<View>();

		public ViewGroup(Context context) : base(context) { }
		public ViewGroup(Context context, IAttributeSet attrs) : base(context, attrs) { }
		public ViewGroup(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs) { }
		public ViewGroup(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }

		IViewParent IViewParent.Parent => Parent;

		public int ChildCount => mChildren.Count;
		public View GetChildAt(int index) { return index >= 0 && index < mChildren.Count ? mChildren[index] : null; }
		public int IndexOfChild(View child) { return mChildren.IndexOf(child); }

		public virtual void AddView(View child) { AddView(child, -1); }

		/// <summary>A child that already has a parent is moved here rather than refused.</summary>
		public virtual void AddView(View child, int index)
		{
			if (child.Parent is ViewGroup old)
			{
				if (old == this) return;
				old.RemoveView(child);
			}
			if (index < 0 || index > mChildren.Count) mChildren.Add(child);
			else mChildren.Insert(index, child);
			child.Parent = this;
		}

		public virtual void RemoveView(View view)
		{
			if (mChildren.Remove(view)) view.Parent = null;
		}

		public void RemoveViewAt(int index) { RemoveView(mChildren[index]); }

		public virtual void RemoveAllViews()
		{
			foreach (var c in mChildren) c.Parent = null;
			mChildren.Clear();
		}

		internal void MoveToFront(View child)
		{
			if (mChildren.Remove(child)) mChildren.Add(child);
		}

		public virtual bool OnInterceptTouchEvent(MotionEvent ev) { return false; }

		internal override View FindViewTraversal(int id)
		{
			if (id == Id) return this;
			foreach (var c in mChildren)
			{
				var found = c.FindViewTraversal(id);
				if (found != null) return found;
			}
			return null;
		}
	}

	/// <summary>Sets the end values at once and posts the end action to the UI looper.</summary>
	public partial class ViewPropertyAnimator : Java.Lang.Object
	{
		private readonly View mView;
		private readonly List<Action> mChanges = new List<Action>();
		private Java.Lang.IRunnable mEndAction;

		internal ViewPropertyAnimator(View view) { mView = view; }

		private ViewPropertyAnimator Change(Action change) { mChanges.Add(change); return this; }
		public ViewPropertyAnimator SetDuration(long duration) { return this; }
		public ViewPropertyAnimator SetStartDelay(long delay) { return this; }
		public ViewPropertyAnimator Alpha(float value) { return Change(() => mView.Alpha = value); }
		public ViewPropertyAnimator Rotation(float value) { return Change(() => mView.Rotation = value); }
		public ViewPropertyAnimator RotationBy(float value) { return Change(() => mView.Rotation += value); }
		public ViewPropertyAnimator TranslationX(float value) { return Change(() => mView.TranslationX = value); }
		public ViewPropertyAnimator TranslationY(float value) { return Change(() => mView.TranslationY = value); }
		public ViewPropertyAnimator ScaleX(float value) { return Change(() => mView.ScaleX = value); }
		public ViewPropertyAnimator ScaleY(float value) { return Change(() => mView.ScaleY = value); }
		public ViewPropertyAnimator WithEndAction(Java.Lang.IRunnable runnable) { mEndAction = runnable; return this; }

		/// <summary>
		/// Android starts a property animation by itself on the next frame; here the changes apply
		/// only when Start is called, all at once.
		/// </summary>
		public void Start()
		{
			foreach (var c in mChanges) c();
			if (mEndAction != null) mView.Post(mEndAction.Run);
		}
	}

	public enum MotionEventActions { Down = 0, Up = 1, Move = 2, Cancel = 3 }

	public sealed partial class MotionEvent : Java.Lang.Object
	{
		private float mX, mY;
		private MotionEvent() { }

		public static MotionEvent Obtain(long downTime, long eventTime, MotionEventActions action, float x, float y, int metaState)
		{
			return new MotionEvent { DownTime = downTime, EventTime = eventTime, Action = action, mX = x, mY = y };
		}

		public MotionEventActions Action { get; private set; }
		public long DownTime { get; private set; }
		public long EventTime { get; private set; }
		/// <summary>
		/// Raw coordinates equal the view coordinates here; Android's raw values are screen
		/// coordinates.
		/// </summary>
		public float RawX => mX;
		public float RawY => mY;
		public float GetX() { return mX; }
		public float GetY() { return mY; }
	}

	/// <summary>Reports a fling when the finger lifts faster than 50 px/s, else a single tap.</summary>
	public partial class GestureDetector : Java.Lang.Object
	{
		public partial interface IOnGestureListener
		{
			bool OnDown(MotionEvent e);
			bool OnFling(MotionEvent e1, MotionEvent e2, float velocityX, float velocityY);
			void OnLongPress(MotionEvent e);
			bool OnScroll(MotionEvent e1, MotionEvent e2, float distanceX, float distanceY);
			void OnShowPress(MotionEvent e);
			bool OnSingleTapUp(MotionEvent e);
		}

		public partial class SimpleOnGestureListener : Java.Lang.Object, IOnGestureListener
		{
			public virtual bool OnDown(MotionEvent e) { return false; }
			public virtual bool OnFling(MotionEvent e1, MotionEvent e2, float velocityX, float velocityY) { return false; }
			public virtual void OnLongPress(MotionEvent e) { }
			public virtual bool OnScroll(MotionEvent e1, MotionEvent e2, float distanceX, float distanceY) { return false; }
			public virtual void OnShowPress(MotionEvent e) { }
			public virtual bool OnSingleTapUp(MotionEvent e) { return false; }
		}

		private readonly IOnGestureListener mListener;
		private MotionEvent mDown, mLast;

		public GestureDetector(Context context, IOnGestureListener listener) { mListener = listener; }

		/// <summary>
		/// OnShowPress and OnLongPress are never raised, and Cancel leaves the state alone;
		/// Android's detector raises them after press timeouts and resets on Cancel.
		/// </summary>
		public bool OnTouchEvent(MotionEvent e)
		{
			switch (e.Action)
			{
				case MotionEventActions.Down:
					mDown = mLast = e;
					return mListener.OnDown(e);
				case MotionEventActions.Move:
					if (mDown == null) return false;
					var last = mLast;
					mLast = e;
					// Every move after a down reports a scroll, with the distance taken as
					// previous minus current; Android's waits until the finger passes the touch
					// slop.
					return mListener.OnScroll(mDown, e, last.GetX() - e.GetX(), last.GetY() - e.GetY());
				case MotionEventActions.Up:
					if (mDown == null) return false;
					var down = mDown;
					mDown = null;
					float seconds = Math.Max(1, e.EventTime - down.EventTime) / 1000f;
					float vx = (e.GetX() - down.GetX()) / seconds, vy = (e.GetY() - down.GetY()) / seconds;
					if (Math.Abs(vx) > 50 || Math.Abs(vy) > 50) return mListener.OnFling(down, e, vx, vy);
					// A slow drag still ends as a single tap here; Android's reports OnSingleTapUp
					// only if the finger stayed within the tap region.
					return mListener.OnSingleTapUp(e);
			}
			return false;
		}
	}

	public partial interface IMenuItem
	{
		int ItemId { get; }
		int GroupId { get; }
		int Order { get; }
		Java.Lang.ICharSequence TitleFormatted { get; }
		bool IsVisible { get; }
		bool IsEnabled { get; }
		IMenuItem SetTitle(string title);
		IMenuItem SetTitle(int titleRes);
		IMenuItem SetVisible(bool visible);
		IMenuItem SetEnabled(bool enabled);
		IMenuItem SetIcon(int iconRes);
	}

	public partial interface IMenu
	{
		IMenuItem Add(string title);
		IMenuItem Add(int groupId, int itemId, int order, string title);
		IMenuItem FindItem(int id);
		IMenuItem GetItem(int index);
		int Size();
		void Clear();
		void RemoveItem(int id);
	}

	internal sealed class MenuItem : Java.Lang.Object, IMenuItem
	{
		private readonly Context mContext;
		private string mTitle;
		public MenuItem(Context context, int groupId, int itemId, int order, string title)
		{
			mContext = context; GroupId = groupId; ItemId = itemId; Order = order; mTitle = title;
		}
		public int ItemId { get; }
		public int GroupId { get; }
		public int Order { get; }
		public Java.Lang.ICharSequence TitleFormatted => new Java.Lang.String(mTitle);
		public bool IsVisible { get; private set; } = true;
		public bool IsEnabled { get; private set; } = true;
		public IMenuItem SetTitle(string title) { mTitle = title; return this; }
		public IMenuItem SetTitle(int titleRes) { mTitle = mContext.GetString(titleRes); return this; }
		public IMenuItem SetVisible(bool visible) { IsVisible = visible; return this; }
		public IMenuItem SetEnabled(bool enabled) { IsEnabled = enabled; return this; }
		/// <summary>
		/// The icon is dropped; Android's item keeps it.
		/// </summary>
		public IMenuItem SetIcon(int iconRes) { return this; }
		public override string ToString() { return mTitle; }
	}

	internal sealed class Menu : Java.Lang.Object, IMenu
	{
		private readonly Context mContext;
		private readonly List<IMenuItem> mItems = new List<IMenuItem>();
		public Menu(Context context) { mContext = context; }
		public IMenuItem Add(string title) { return Add(0, 0, 0, title); }
		public IMenuItem Add(int groupId, int itemId, int order, string title)
		{
			var item = new MenuItem(mContext, groupId, itemId, order, title);
			int at = mItems.FindLastIndex(i => i.Order <= order) + 1;
			mItems.Insert(at, item);
			return item;
		}
		public IMenuItem FindItem(int id) { return mItems.FirstOrDefault(i => i.ItemId == id); }
		public IMenuItem GetItem(int index) { return mItems[index]; }
		public int Size() { return mItems.Count; }
		public void Clear() { mItems.Clear(); }
		public void RemoveItem(int id) { mItems.RemoveAll(i => i.ItemId == id); }
	}

	/// <summary>Reads Resources/menu/&lt;name&gt;.xml items (id, title, orderInCategory, visible, enabled).</summary>
	public partial class MenuInflater : Java.Lang.Object
	{
		private readonly Context mContext;
		public MenuInflater(Context context) { mContext = context; }

		public void Inflate(int menuRes, IMenu menu)
		{
			var file = mContext.Resources.Table.File(menuRes, "menu");
			// Every item element at any depth is added flat to this menu in group 0; Android's
			// inflater puts nested items into submenus and groups.
			foreach (var e in XElement.Load(file).Descendants().Where(x => x.Name.LocalName == "item"))
			{
				var a = new AttributeSet(mContext, e);
				int.TryParse(a.Android("orderInCategory"), out var order);
				var item = menu.Add(0, a.Android("id") is string id ? a.ResolveId(id) : 0, order, a.Text(a.Android("title")));
				item.SetVisible(a.Android("visible") != "false");
				item.SetEnabled(a.Android("enabled") != "false");
			}
		}
	}

	public partial class InflateException : Exception
	{
		public InflateException(string message) : base(message) { }
		public InflateException(string message, Exception inner) : base(message, inner) { }
	}

	/// <summary>The attributes of one layout element.</summary>
	internal sealed class AttributeSet : Java.Lang.Object, IAttributeSet
	{
		public const string AndroidNs = "http://schemas.android.com/apk/res/android";
		private readonly List<XAttribute> mAttrs;
		public readonly Context Context;
		public readonly XElement Element;

		public AttributeSet(Context context, XElement element)
		{
			Context = context;
			Element = element;
			mAttrs = element.Attributes().Where(a => !a.IsNamespaceDeclaration).ToList();
		}

		public string Android(string name) { return (string)Element.Attribute(XName.Get(name, AndroidNs)); }
		public string Any(string name) { return (string)mAttrs.FirstOrDefault(a => a.Name.LocalName == name); }

		/// <summary>@string/x becomes its text; other values stay as written.</summary>
		public string Text(string value)
		{
			if (value == null) return null;
			return value.StartsWith("@string/") ? Context.Resources.Table.Resolve(value) : value.Replace("\\n", "\n");
		}

		/// <summary>@+id/x, @id/x and @android:id/x become the resource id.</summary>
		public int ResolveId(string value)
		{
			var table = Context.Resources.Table;
			if (value.StartsWith("@android:id/")) return table.IdOf("id", "android:" + value.Substring(12)) is int f && f != 0 ? f : View.NoId;
			int slash = value.IndexOf('/');
			var name = slash >= 0 ? value.Substring(slash + 1) : value;
			int id = table.IdOf("id", name);
			return id != 0 ? id : View.NoId;
		}

		public int AttributeCount => mAttrs.Count;
		public string GetAttributeName(int index) { return mAttrs[index].Name.LocalName; }
		public string GetAttributeValue(int index) { return mAttrs[index].Value; }
		public string GetAttributeValue(string ns, string name) { return (string)Element.Attribute(XName.Get(name, ns ?? "")); }
		public bool GetAttributeBooleanValue(string ns, string name, bool defaultValue)
		{
			return bool.TryParse(GetAttributeValue(ns, name), out var b) ? b : defaultValue;
		}
		public int GetAttributeIntValue(string ns, string name, int defaultValue)
		{
			return int.TryParse(GetAttributeValue(ns, name), out var i) ? i : defaultValue;
		}
	}

	/// <summary>Finds classes named in layouts: Java names (android.support.v7.widget.Toolbar), the app's own
	/// classes (Dalvinia.Droid.X or dalvinia.droid.X) and bare framework names (TextView, WebView).</summary>
	internal static class TypeFinder
	{
		private static Dictionary<string, Type> sTypes;
		private static readonly string[] sPrefixes = { "android.widget.", "android.views.", "android.webkit.", "android.app." };

		public static Type Find(string name)
		{
			var t = Lookup(name, false) ?? Lookup(name, true);
			return t;
		}

		private static Type Lookup(string name, bool rescan)
		{
			if (rescan || sTypes == null)
			{
				var all = new Dictionary<string, Type>();
				foreach (var a in AppDomain.CurrentDomain.GetAssemblies().Where(x => !x.IsDynamic))
				{
					Type[] types;
					try { types = a.GetTypes(); } catch (ReflectionTypeLoadException e) { types = e.Types.Where(x => x != null).ToArray(); }
					foreach (var t in types)
						if (t.FullName != null) all[t.FullName.Replace('+', '.').ToLowerInvariant()] = t;
				}
				sTypes = all;
			}
			// Lookup ignores case and reads nested types with dots; Android's class lookup needs
			// the exact name.
			var key = name.ToLowerInvariant();
			if (sTypes.TryGetValue(key, out var type)) return type;
			if (!name.Contains('.'))
				foreach (var p in sPrefixes)
					if (sTypes.TryGetValue(p + key, out type)) return type;
			return null;
		}
	}

	public partial class LayoutInflater : Java.Lang.Object
	{
		protected LayoutInflater(Context context) { Context = context; }

		public Context Context { get; }

		public static LayoutInflater From(Context context) { return new LayoutInflater(context); }

		public View Inflate(int resource, ViewGroup root) { return Inflate(resource, root, root != null); }

		public View Inflate(int resource, ViewGroup root, bool attachToRoot)
		{
			var file = Context.Resources.Table.File(resource, "layout");
			XElement xml;
			try { xml = XElement.Load(file); }
			catch (Exception e) { throw new InflateException("Cannot read layout " + file, e); }
			if (xml.Name.LocalName == "merge")
			{
				// With no root to attach to, a merge layout goes into a new FrameLayout; Android
				// throws an InflateException instead.
				var host = root != null && attachToRoot ? root : new Android.Widget.FrameLayout(Context);
				InflateChildren(xml, host);
				return host;
			}
			var view = CreateView(xml, root);
			if (root != null && attachToRoot)
			{
				root.AddView(view);
				return root;
			}
			return view;
		}

		private View CreateView(XElement e, ViewGroup parent)
		{
			var attrs = new AttributeSet(Context, e);
			string name = e.Name.LocalName == "view" ? attrs.Any("class") : e.Name.LocalName;
			var type = TypeFinder.Find(name);
			if (type == null || !typeof(View).IsAssignableFrom(type))
				throw new InflateException("Binary XML: error inflating class " + name);
			View view;
			try
			{
				// Falls back to a context-only constructor; Android's inflater needs the
				// constructor taking context and attributes and fails without it.
				var ctor = type.GetConstructor(new[] { typeof(Context), typeof(IAttributeSet) });
				view = ctor != null ? (View)ctor.Invoke(new object[] { Context, attrs })
					: (View)Activator.CreateInstance(type, Context);
			}
			catch (TargetInvocationException t) { throw new InflateException("Binary XML: error inflating class " + name, t.InnerException); }
			if (view is ViewGroup group) InflateChildren(e, group);
			return view;
		}

		private void InflateChildren(XElement e, ViewGroup parent)
		{
			foreach (var child in e.Elements())
			{
				switch (child.Name.LocalName)
				{
					// The focus request is dropped; Android gives focus to the enclosing view.
					case "requestFocus":
						break;
					case "include":
						var layout = (string)child.Attribute("layout");
						var id = Context.Resources.Table.IdOf("layout", layout.Substring(layout.IndexOf('/') + 1));
						var included = XElement.Load(Context.Resources.Table.File(id, "layout"));
						if (included.Name.LocalName == "merge") { InflateChildren(included, parent); break; }
						var v = CreateView(included, parent);
						var a = new AttributeSet(Context, child);
						// Only id and visibility on the include tag override the included root;
						// Android also applies the tag's layout_ attributes.
						if (a.Android("id") is string idValue) v.Id = a.ResolveId(idValue);
						if (a.Android("visibility") is string vis) v.Visibility = vis == "gone" ? ViewStates.Gone : vis == "invisible" ? ViewStates.Invisible : ViewStates.Visible;
						parent.AddView(v);
						break;
					case "fragment":
						parent.AddView(Android.Support.V4.App.FragmentManager.InflateFragment(Context, parent, new AttributeSet(Context, child)));
						break;
					default:
						parent.AddView(CreateView(child, parent));
						break;
				}
			}
		}
	}
}

namespace Android.Views.Animations
{
	public abstract partial class Animation : Java.Lang.Object
	{
		public long Duration { get; set; }
		public long StartOffset { get; set; }
		public bool FillAfter { get; set; }
	}

	public partial class TranslateAnimation : Animation
	{
		public TranslateAnimation(float fromXDelta, float toXDelta, float fromYDelta, float toYDelta) { }
	}
}

namespace Android.Views.InputMethods
{
	public partial class InputMethodManager : Java.Lang.Object
	{
	}
}
