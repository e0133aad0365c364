// Stand-in for Android.App (Application, Activity and its lifecycle, dialogs, manifest attributes).
using System;
using System.Collections.Generic;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

namespace Android.App
{
	public enum Result { Canceled = 0, Ok = -1, FirstUser = 1 }

	[AttributeUsage(AttributeTargets.Class)]
	public sealed partial class ApplicationAttribute : Attribute
	{
		public bool Debuggable { get; set; }
		public Type ManageSpaceActivity { get; set; }
		public string Label { get; set; }
		public string Icon { get; set; }
		public string Theme { get; set; }
	}

	[AttributeUsage(AttributeTargets.Class)]
	public sealed partial class ActivityAttribute : Attribute
	{
		public string Label { get; set; }
		public bool MainLauncher { get; set; }
		public bool NoHistory { get; set; }
		public string Icon { get; set; }
		public string Theme { get; set; }
		public Android.Content.PM.ScreenOrientation ScreenOrientation { get; set; }
		public SoftInput WindowSoftInputMode { get; set; }
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed partial class IntentFilterAttribute : Attribute
	{
		public IntentFilterAttribute(string[] actions) { Actions = actions; }
		public string[] Actions { get; }
		public string[] Categories { get; set; }
		public string DataScheme { get; set; }
		public string DataHost { get; set; }
	}

	public partial class Application : ContextWrapper
	{
		public Application() { }
		public Application(IntPtr javaReference, JniHandleOwnership transfer) { }

		public static Context Context => Host.Application;

		public virtual void OnCreate() { }
		public virtual void OnTerminate() { }
	}

	/// <summary>Lifecycle states run by Host: created 1, started 2, resumed 3; 0 before create and after destroy.</summary>
	public partial class Activity : ContextWrapper
	{
		internal int LifeState;
		internal Activity Caller;
		internal int RequestCode = -1;
		internal Result ResultCode = Result.Canceled;
		internal Intent ResultData;
		private FrameLayout mDecor;

		public Activity() { }
		public Activity(IntPtr javaReference, JniHandleOwnership transfer) { }

		public Intent Intent { get; set; }
		public Application Application => Host.Application;
		public bool IsFinishing { get; private set; }
		public bool IsDestroyed { get; private set; }
		public string Title { get; set; }
		public virtual MenuInflater MenuInflater => new MenuInflater(this);
		public LayoutInflater LayoutInflater => LayoutInflater.From(this);

		/// <summary>The window's content frame (android:id/content) holding the content view.</summary>
		public ViewGroup Decor => mDecor ?? (mDecor = new FrameLayout(this) { Id = Android.Resource.Id.Content });

		public virtual void SetContentView(int layoutResID)
		{
			Decor.RemoveAllViews();
			LayoutInflater.Inflate(layoutResID, Decor, true);
		}

		public virtual void SetContentView(View view)
		{
			Decor.RemoveAllViews();
			Decor.AddView(view);
		}

		public View FindViewById(int id) { return Decor.FindViewById(id); }
		public T FindViewById<T>(int id) where T : View { return Decor.FindViewById<T>(id); }

		protected virtual void OnCreate(Bundle savedInstanceState) { }
		protected virtual void OnStart() { }
		protected virtual void OnRestart() { }
		protected virtual void OnResume() { }
		protected virtual void OnPostResume() { }
		protected virtual void OnPause() { }
		protected virtual void OnStop() { }
		protected virtual void OnDestroy() { }
		protected virtual void OnNewIntent(Intent intent) { }
		protected virtual void OnActivityResult(int requestCode, Result resultCode, Intent data) { }

		public virtual void OnBackPressed() { Finish(); }
		public virtual bool OnCreateOptionsMenu(IMenu menu) { return true; }
		public virtual bool OnPrepareOptionsMenu(IMenu menu) { return true; }
		public virtual bool OnOptionsItemSelected(IMenuItem item) { return false; }
		/// <summary>
		/// Does nothing in this stub, unlike Android, where it marks the options menu to be created
		/// again before it is next shown.
		/// </summary>
		public virtual void InvalidateOptionsMenu() { }

		/// <summary>Runs at once on the UI thread, else queues it there.</summary>
		public void RunOnUiThread(Action action)
		{
			if (Looper.MainLooper.IsCurrentThread) action();
			else new Handler(Looper.MainLooper).Post(action);
		}

		public virtual void Finish()
		{
			if (IsFinishing) return;
			IsFinishing = true;
			Host.FinishActivity(this);
		}

		public void SetResult(Result resultCode) { ResultCode = resultCode; }
		public void SetResult(Result resultCode, Intent data) { ResultCode = resultCode; ResultData = data; }

		public virtual void StartActivityForResult(Intent intent, int requestCode) { Host.StartActivity(this, intent, requestCode); }

		internal virtual bool CreateOptionsMenu(IMenu menu)
		{
			bool show = OnCreateOptionsMenu(menu);
			return OnPrepareOptionsMenu(menu) && show;
		}

		internal virtual bool PerformOptionsItemSelected(IMenuItem item) { return OnOptionsItemSelected(item); }

		/// <summary>
		/// OnCreate always gets a null bundle here, even where Android would pass the state saved
		/// by an earlier instance of the activity.
		/// </summary>
		internal void PerformCreate() { OnCreate(null); LifeState = 1; }
		internal void PerformStart(bool restart) { if (restart) OnRestart(); OnStart(); LifeState = 2; }
		internal void PerformResume() { OnResume(); LifeState = 3; OnPostResume(); }
		internal void PerformPause() { OnPause(); LifeState = 2; }
		internal void PerformStop() { OnStop(); LifeState = 1; }
		internal void PerformDestroy() { OnDestroy(); LifeState = 0; IsDestroyed = true; }
		internal void PerformNewIntent(Intent intent) { OnNewIntent(intent); }
		internal void PerformActivityResult(int requestCode, Result resultCode, Intent data) { OnActivityResult(requestCode, resultCode, data); }
	}

	public enum DialogButtonType { Positive = -1, Negative = -2, Neutral = -3 }

	/// <summary>A shown dialog is on Host.Dialogs until dismissed; its views are a tree like an activity's.</summary>
	public partial class Dialog : Java.Lang.Object, IDialogInterface
	{
		private FrameLayout mContent;

		public Dialog(Context context) { Context = context; }

		public Context Context { get; }
		public bool IsShowing { get; private set; }
		public bool Cancelable { get; private set; } = true;
		public string Title { get; private set; }

		/// <summary>The root of the dialog's views.</summary>
		public ViewGroup Content => mContent ?? (mContent = new FrameLayout(Context));

		public event EventHandler DismissEvent;
		public event EventHandler CancelEvent;

		public void SetTitle(string title) { Title = title; }
		public void SetTitle(int titleId) { Title = Context.GetString(titleId); }
		public void SetCancelable(bool flag) { Cancelable = flag; }
		/// <summary>
		/// The flag is ignored in this stub, unlike Android, where it lets a touch outside the
		/// dialog cancel it.
		/// </summary>
		public void SetCanceledOnTouchOutside(bool cancel) { }

		public virtual void SetContentView(View view)
		{
			Content.RemoveAllViews();
			Content.AddView(view);
		}

		public virtual void SetContentView(int layoutResID)
		{
			Content.RemoveAllViews();
			LayoutInflater.From(Context).Inflate(layoutResID, Content, true);
		}

		public View FindViewById(int id) { return Content.FindViewById(id); }
		public T FindViewById<T>(int id) where T : View { return Content.FindViewById<T>(id); }

		public virtual void Show()
		{
			if (IsShowing) return;
			IsShowing = true;
			Host.Dialogs.Add(this);
		}

		public virtual void Dismiss()
		{
			if (!IsShowing) return;
			IsShowing = false;
			Host.Dialogs.Remove(this);
			DismissEvent?.Invoke(this, EventArgs.Empty);
		}

		public virtual void Cancel()
		{
			CancelEvent?.Invoke(this, EventArgs.Empty);
			Dismiss();
		}
	}

	/// <summary>Title, message, custom view and buttons (neutral, negative, positive) are real views;
	/// pressing a button calls its handler and dismisses the dialog.</summary>
	public partial class AlertDialog : Dialog
	{
		private readonly Dictionary<int, Button> mButtons = new Dictionary<int, Button>();

		protected AlertDialog(Context context) : base(context) { }

		public string Message { get; private set; }

		public Button GetButton(int whichButton) { return mButtons.TryGetValue(whichButton, out var b) ? b : null; }
		public void SetMessage(string message) { Message = message; }

		public partial class Builder : Java.Lang.Object
		{
			private readonly Context mContext;
			private string mTitle, mMessage;
			private View mView;
			private bool mCancelable = true;
			private readonly SortedDictionary<int, (string text, EventHandler<DialogClickEventArgs> handler)> mButtons =
				new SortedDictionary<int, (string, EventHandler<DialogClickEventArgs>)>();

			public Builder(Context context) { mContext = context; }

			public Context Context => mContext;
			public Builder SetTitle(int titleId) { mTitle = mContext.GetString(titleId); return this; }
			public Builder SetTitle(string title) { mTitle = title; return this; }
			public Builder SetMessage(int messageId) { mMessage = mContext.GetString(messageId); return this; }
			public Builder SetMessage(string message) { mMessage = message; return this; }
			public Builder SetView(View view) { mView = view; return this; }
			public Builder SetCancelable(bool cancelable) { mCancelable = cancelable; return this; }

			private Builder Button(DialogButtonType which, string text, EventHandler<DialogClickEventArgs> handler)
			{
				mButtons[(int)which] = (text, handler);
				return this;
			}

			public Builder SetPositiveButton(int textId, EventHandler<DialogClickEventArgs> handler) { return Button(DialogButtonType.Positive, mContext.GetString(textId), handler); }
			public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler) { return Button(DialogButtonType.Positive, text, handler); }
			public Builder SetNegativeButton(int textId, EventHandler<DialogClickEventArgs> handler) { return Button(DialogButtonType.Negative, mContext.GetString(textId), handler); }
			public Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler) { return Button(DialogButtonType.Negative, text, handler); }
			public Builder SetNeutralButton(int textId, EventHandler<DialogClickEventArgs> handler) { return Button(DialogButtonType.Neutral, mContext.GetString(textId), handler); }
			public Builder SetNeutralButton(string text, EventHandler<DialogClickEventArgs> handler) { return Button(DialogButtonType.Neutral, text, handler); }

			public AlertDialog Create()
			{
				var dialog = new AlertDialog(mContext);
				dialog.SetCancelable(mCancelable);
				var root = new LinearLayout(mContext);
				if (mTitle != null) { dialog.SetTitle(mTitle); root.AddView(new TextView(mContext) { Text = mTitle }); }
				if (mMessage != null) { dialog.SetMessage(mMessage); root.AddView(new TextView(mContext) { Text = mMessage }); }
				if (mView != null) root.AddView(mView);
				if (mButtons.Count > 0)
				{
					var bar = new LinearLayout(mContext);
					foreach (var b in mButtons)
					{
						int which = b.Key;
						var handler = b.Value.handler;
						var button = new Button(mContext) { Text = b.Value.text };
						button.Click += (s, e) =>
						{
							handler?.Invoke(dialog, new DialogClickEventArgs(which));
							dialog.Dismiss();
						};
						dialog.mButtons[which] = button;
						bar.AddView(button);
					}
					root.AddView(bar);
				}
				dialog.SetContentView(root);
				return dialog;
			}

			public AlertDialog Show()
			{
				var dialog = Create();
				dialog.Show();
				return dialog;
			}
		}
	}
}
