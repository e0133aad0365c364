// Stand-in for Android.Widget (text, buttons, images, progress, layouts, list views driven by their adapters, toasts).
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
	public partial class TextView : View
	{
		private string mText = "";
		/// <summary>
		/// Only the URL is recorded here; nothing is fetched or rendered, whereas Android's WebView
		/// loads the page.
		/// </summary>
		private Java.Lang.ICharSequence mFormatted;

		public TextView(Context context) : base(context) { }
		public TextView(Context context, IAttributeSet attrs) : base(context, attrs)
		{
			if (attrs is AttributeSet a)
			{
				mText = a.Text(a.Android("text")) ?? "";
				Hint = a.Text(a.Android("hint"));
			}
		}
		/// <summary>
		/// defStyleAttr is ignored here, whereas Android applies that style's defaults to the view.
		/// </summary>
		public TextView(Context context, IAttributeSet attrs, int defStyleAttr) : this(context, attrs) { }
		public TextView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

		public string Text
		{
			get => mText;
			set
			{
				var old = mText;
				mFormatted = null;
				mText = value ?? "";
				if (old != mText) TextChanged?.Invoke(this, new Android.Text.TextChangedEventArgs(mText, 0, old.Length, mText.Length));
			}
		}

		/// <summary>The text as set, spans included.</summary>
		public Java.Lang.ICharSequence TextFormatted
		{
			get => mFormatted ?? new Java.Lang.String(mText);
			set { Text = value?.ToString(); mFormatted = value; }
		}

		public string Hint { get; set; }
		public float TextSize { get; set; } = 14f;
		public Android.Graphics.Color TextColor { get; private set; }

		public event EventHandler<Android.Text.TextChangedEventArgs> TextChanged;

		public void SetText(int resId) { Text = Context.GetString(resId); }
		public void SetText(string text) { Text = text; }
		public void SetTextColor(Android.Graphics.Color color) { TextColor = color; }
		public override string ToString() { return GetType().Name + " \"" + mText + "\""; }
	}

	public partial class EditText : TextView
	{
		public EditText(Context context) : base(context) { }
		public EditText(Context context, IAttributeSet attrs) : base(context, attrs) { }
	}

	public partial class Button : TextView
	{
		public Button(Context context) : base(context) { Clickable = true; }
		public Button(Context context, IAttributeSet attrs) : base(context, attrs) { Clickable = true; }
		public Button(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
	}

	public partial class CompoundButton : Button
	{
		public partial class CheckedChangeEventArgs : EventArgs
		{
			public CheckedChangeEventArgs(bool isChecked) { IsChecked = isChecked; }
			public bool IsChecked { get; }
		}

		private bool mChecked;

		public CompoundButton(Context context) : base(context) { }
		public CompoundButton(Context context, IAttributeSet attrs) : base(context, attrs)
		{
			if (attrs is AttributeSet a) mChecked = a.Android("checked") == "true";
		}

		public bool Checked
		{
			get => mChecked;
			set
			{
				if (mChecked == value) return;
				mChecked = value;
				CheckedChange?.Invoke(this, new CheckedChangeEventArgs(value));
			}
		}

		public event EventHandler<CheckedChangeEventArgs> CheckedChange;

		public void Toggle() { Checked = !Checked; }

		public override bool PerformClick()
		{
			Toggle();
			PerformClickListeners();
			return true;
		}

		internal bool PerformClickListeners() { return base.PerformClick(); }
	}

	public partial class CheckBox : CompoundButton
	{
		public CheckBox(Context context) : base(context) { }
		public CheckBox(Context context, IAttributeSet attrs) : base(context, attrs) { }
	}

	public partial class Switch : CompoundButton
	{
		public Switch(Context context) : base(context) { }
		public Switch(Context context, IAttributeSet attrs) : base(context, attrs) { }
	}

	public partial class RadioButton : CompoundButton
	{
		public RadioButton(Context context) : base(context) { }
		public RadioButton(Context context, IAttributeSet attrs) : base(context, attrs) { }

		/// <summary>A checked radio button stays checked when tapped again.</summary>
		public override bool PerformClick()
		{
			if (!Checked) Toggle();
			return PerformClickListeners();
		}
	}

	/// <summary>Checking one of its RadioButtons unchecks the others.</summary>
	public partial class RadioGroup : LinearLayout
	{
		public partial class CheckedChangeEventArgs : EventArgs
		{
			public CheckedChangeEventArgs(int checkedId) { CheckedId = checkedId; }
			public int CheckedId { get; }
		}

		public RadioGroup(Context context) : base(context) { }
		public RadioGroup(Context context, IAttributeSet attrs) : base(context, attrs) { }

		public event EventHandler<CheckedChangeEventArgs> CheckedChange;

		public int CheckedRadioButtonId
		{
			get
			{
				for (int i = 0; i < ChildCount; i++)
					if (GetChildAt(i) is RadioButton r && r.Checked) return r.Id;
				return View.NoId;
			}
		}

		/// <summary>
		/// This goes through PerformClick, so the button's click listeners also run, and an id of
		/// -1 changes nothing. Android's check sets the state directly and clears the group for -1.
		/// </summary>
		public void Check(int id) { (FindViewById(id) as RadioButton)?.PerformClick(); }

		public override void AddView(View child, int index)
		{
			base.AddView(child, index);
			if (child is RadioButton r) r.CheckedChange += (s, e) => OnChildChecked(r, e.IsChecked);
		}

		private void OnChildChecked(RadioButton button, bool isChecked)
		{
			if (!isChecked) return;
			for (int i = 0; i < ChildCount; i++)
				if (GetChildAt(i) is RadioButton other && other != button) other.Checked = false;
			CheckedChange?.Invoke(this, new CheckedChangeEventArgs(button.Id));
		}
	}

	public partial class ImageView : View
	{
		public ImageView(Context context) : base(context) { }
		public ImageView(Context context, IAttributeSet attrs) : base(context, attrs) { }
		public ImageView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

		public Android.Graphics.Drawables.Drawable Drawable { get; private set; }
		public void SetImageDrawable(Android.Graphics.Drawables.Drawable drawable) { Drawable = drawable; }
		public void SetImageResource(int resId) { Drawable = resId == 0 ? null : Resources.GetDrawable(resId); }
	}

	public partial class ImageButton : ImageView
	{
		public ImageButton(Context context) : base(context) { Clickable = true; }
		public ImageButton(Context context, IAttributeSet attrs) : base(context, attrs) { Clickable = true; }
	}

	public partial class ProgressBar : View
	{
		private int mMax = 100;
		private volatile int mProgress;

		public ProgressBar(Context context) : base(context) { }
		public ProgressBar(Context context, IAttributeSet attrs) : base(context, attrs)
		{
			if (attrs is AttributeSet a)
			{
				if (int.TryParse(a.Android("max"), out var max)) mMax = max;
				if (int.TryParse(a.Android("progress"), out var progress)) mProgress = progress;
				Indeterminate = a.Android("indeterminate") == "true";
			}
		}
		public ProgressBar(Context context, IAttributeSet attrs, int defStyleAttr) : this(context, attrs) { }
		public ProgressBar(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

		public bool Indeterminate { get; set; }

		public int Max
		{
			get => mMax;
			set { mMax = Math.Max(0, value); if (mProgress > mMax) mProgress = mMax; }
		}

		/// <summary>Kept within 0..Max; may be set from any thread.</summary>
		public virtual int Progress
		{
			get => mProgress;
			set => mProgress = Math.Max(0, Math.Min(mMax, value));
		}
	}

	public partial class SeekBar : ProgressBar
	{
		public partial class ProgressChangedEventArgs : EventArgs
		{
			public ProgressChangedEventArgs(SeekBar seekBar, int progress, bool fromUser) { SeekBar = seekBar; Progress = progress; FromUser = fromUser; }
			public SeekBar SeekBar { get; }
			public int Progress { get; }
			public bool FromUser { get; }
		}

		public SeekBar(Context context) : base(context) { }
		public SeekBar(Context context, IAttributeSet attrs) : base(context, attrs) { }

		public event EventHandler<ProgressChangedEventArgs> ProgressChanged;

		public override int Progress
		{
			get => base.Progress;
			set
			{
				int old = base.Progress;
				base.Progress = value;
				if (old != base.Progress) ProgressChanged?.Invoke(this, new ProgressChangedEventArgs(this, base.Progress, false));
			}
		}
	}

	public partial class FrameLayout : ViewGroup
	{
		public FrameLayout(Context context) : base(context) { }
		public FrameLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
		public FrameLayout(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
	}

	public partial class LinearLayout : ViewGroup
	{
		public LinearLayout(Context context) : base(context) { }
		public LinearLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
		public LinearLayout(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
	}

	public partial class RelativeLayout : ViewGroup
	{
		public RelativeLayout(Context context) : base(context) { }
		public RelativeLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
		public RelativeLayout(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
	}

	public partial class ScrollView : FrameLayout
	{
		public ScrollView(Context context) : base(context) { }
		public ScrollView(Context context, IAttributeSet attrs) : base(context, attrs) { }
	}

	public partial class HorizontalScrollView : FrameLayout
	{
		public HorizontalScrollView(Context context) : base(context) { }
		public HorizontalScrollView(Context context, IAttributeSet attrs) : base(context, attrs) { }
	}

	public partial interface IAdapter
	{
		int Count { get; }
		Java.Lang.Object GetItem(int position);
		long GetItemId(int position);
		int GetItemViewType(int position);
		View GetView(int position, View convertView, ViewGroup parent);
		bool HasStableIds { get; }
		bool IsEmpty { get; }
		int ViewTypeCount { get; }
	}

	public partial interface IListAdapter : IAdapter
	{
		bool AreAllItemsEnabled();
		bool IsEnabled(int position);
	}

	public abstract partial class BaseAdapter : Java.Lang.Object, IListAdapter
	{
		/// <summary>Lists showing this adapter rebuild their rows on it.</summary>
		internal event Action DataSetChanged;

		protected BaseAdapter() { }
		protected BaseAdapter(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

		public abstract int Count { get; }
		public abstract Java.Lang.Object GetItem(int position);
		public abstract long GetItemId(int position);
		public abstract View GetView(int position, View convertView, ViewGroup parent);
		public virtual int GetItemViewType(int position) { return 0; }
		public virtual int ViewTypeCount => 1;
		public virtual bool HasStableIds => false;
		public virtual bool IsEmpty => Count == 0;
		public virtual bool AreAllItemsEnabled() { return true; }
		public virtual bool IsEnabled(int position) { return true; }
		public void NotifyDataSetChanged() { DataSetChanged?.Invoke(); }
		public void NotifyDataSetInvalidated() { DataSetChanged?.Invoke(); }
	}

	public abstract partial class AdapterView : ViewGroup
	{
		public partial interface IOnItemClickListener
		{
			void OnItemClick(AdapterView parent, View view, int position, long id);
		}

		public partial class ItemClickEventArgs : EventArgs
		{
			public ItemClickEventArgs(AdapterView parent, View view, int position, long id) { Parent = parent; View = view; Position = position; Id = id; }
			public AdapterView Parent { get; }
			public View View { get; }
			public int Position { get; }
			public long Id { get; }
		}

		protected AdapterView(Context context) : base(context) { }
		protected AdapterView(Context context, IAttributeSet attrs) : base(context, attrs) { }

		public IOnItemClickListener OnItemClickListener { get; set; }
		public event EventHandler<ItemClickEventArgs> ItemClick;

		public bool PerformItemClick(View view, int position, long id)
		{
			bool handled = false;
			if (OnItemClickListener != null) { OnItemClickListener.OnItemClick(this, view, position, id); handled = true; }
			if (ItemClick != null) { ItemClick(this, new ItemClickEventArgs(this, view, position, id)); handled = true; }
			return handled;
		}
	}

	/// <summary>Shows every row of its adapter as a child view and rebuilds them when the adapter changes.</summary>
	public abstract partial class AbsListView : AdapterView
	{
		private IListAdapter mAdapter;
		private readonly List<View> mRows = new List<View>();

		protected AbsListView(Context context) : base(context) { }
		protected AbsListView(Context context, IAttributeSet attrs) : base(context, attrs) { }

		public virtual IListAdapter Adapter
		{
			get => mAdapter;
			set
			{
				if (mAdapter is BaseAdapter oldBase) oldBase.DataSetChanged -= Rebuild;
				mAdapter = value;
				if (mAdapter is BaseAdapter newBase) newBase.DataSetChanged += Rebuild;
				Rebuild();
			}
		}

		public int Count => mAdapter?.Count ?? 0;

		/// <summary>The row view shown for an adapter position, or null.</summary>
		public View GetRowView(int position) { return position >= 0 && position < mRows.Count ? mRows[position] : null; }

		/// <summary>Position of a row view (or of a view inside it), or -1.</summary>
		public int GetPositionForView(View view)
		{
			for (View v = view; v != null; v = v.Parent as View)
			{
				int i = mRows.IndexOf(v);
				if (i >= 0) return i;
			}
			return -1;
		}

		/// <summary>A list takes the touches that reach it (it scrolls).</summary>
		public override bool OnTouchEvent(MotionEvent e) { return true; }

		/// <summary>Header view shown above a position; none by default.</summary>
		internal virtual View HeaderFor(int position) { return null; }

		private void Rebuild()
		{
			RemoveAllViews();
			mRows.Clear();
			if (mAdapter == null) return;
			int count = mAdapter.Count;
			for (int i = 0; i < count; i++)
			{
				var header = HeaderFor(i);
				if (header != null) AddView(header);
				// convertView is always null and every row is built at once, unlike Android, which
				// builds only the visible rows and passes recycled views back in.
				var row = mAdapter.GetView(i, null, this);
				mRows.Add(row);
				if (row != null) AddView(row);
			}
		}
	}

	public partial class ListView : AbsListView
	{
		public ListView(Context context) : base(context) { }
		public ListView(Context context, IAttributeSet attrs) : base(context, attrs) { }
		public ListView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs) { }
	}

	public enum ToastLength { Short = 0, Long = 1 }

	public partial class Toast : Java.Lang.Object
	{
		private readonly string mText;
		private Toast(string text) { mText = text; }

		/// <summary>
		/// The duration is ignored here; Android uses it for how long the toast shows.
		/// </summary>
		public static Toast MakeText(Context context, string text, ToastLength duration) { return new Toast(text); }
		public static Toast MakeText(Context context, int resId, ToastLength duration) { return new Toast(context.GetString(resId)); }

		/// <summary>
		/// Show only records the text, unlike Android, which displays the toast on screen.
		/// </summary>
		public void Show() { Android.App.Host.Toasts.Add(mText); }
	}
}
