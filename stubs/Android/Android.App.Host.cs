// Stand-in for the Android system around the app: the process start, the activity stack, the UI looper pump,
// and what a device (stubs/Device, tests) drives: taps, list items, swipes, back, menus, dialogs, sent intents.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.OS;
using Android.Support.V4.View;
using Android.Support.V4.Widget;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;

namespace Android.App
{
	public static partial class Host
	{
		private static Resources sResources;
		private static PackageManager sPackage;
		private static bool sStarted;

		/// <summary>The app's files: $ANDROID_STANDIN_DATA, else a folder in the temp directory.</summary>
		public static string DataDir =>
			System.Environment.GetEnvironmentVariable("ANDROID_STANDIN_DATA") is string d && d.Length > 0
				? d : Path.Combine(Path.GetTempPath(), "android-standin");

		/// <summary>The app's Resources folder: $ANDROID_STANDIN_RESOURCES, else Resources beside the app.</summary>
		public static string ResourcesDir
		{
			get
			{
				if (System.Environment.GetEnvironmentVariable("ANDROID_STANDIN_RESOURCES") is string r && r.Length > 0) return r;
				var beside = Path.Combine(AppContext.BaseDirectory, "Resources");
				if (Directory.Exists(beside) || AppAssembly == null) return beside;
				return Path.Combine(Path.GetDirectoryName(AppAssembly.Location) ?? "", "Resources");
			}
		}

		public static string Dir(string sub)
		{
			var dir = Path.Combine(DataDir, sub);
			Directory.CreateDirectory(dir);
			return dir;
		}

		public static Assembly AppAssembly { get; private set; }
		public static Application Application { get; private set; }
		public static Resources Resources => sResources ?? (sResources = new Resources(new ResourceTable(ResourceTable.FindResourceClass(AppAssembly), ResourcesDir)));
		internal static PackageManager Package
		{
			get
			{
				if (sPackage == null) { var p = new PackageManager(); p.Load(AppAssembly ?? Assembly.GetEntryAssembly()); sPackage = p; }
				return sPackage;
			}
		}

		/// <summary>The activity stack, bottom first.</summary>
		public static readonly List<Activity> Activities = new List<Activity>();
		public static Activity CurrentActivity => Activities.Count > 0 ? Activities[Activities.Count - 1] : null;
		/// <summary>True once the app was started and its last activity has finished.</summary>
		public static bool Finished => sStarted && Activities.Count == 0;

		/// <summary>Intents that left the app (view, send, mail, choosers, settings screens).</summary>
		public static readonly List<Intent> SentIntents = new List<Intent>();
		public static readonly List<string> Toasts = new List<string>();
		/// <summary>What the user heard or felt: sounds played and vibrations.</summary>
		public static readonly List<string> Feedback = new List<string>();
		internal static readonly List<Dialog> Dialogs = new List<Dialog>();
		public static IReadOnlyList<Dialog> OpenDialogs => Dialogs;
		public static Dialog TopDialog => Dialogs.Count > 0 ? Dialogs[Dialogs.Count - 1] : null;
		internal static readonly List<Tuple<BroadcastReceiver, IntentFilter>> Receivers = new List<Tuple<BroadcastReceiver, IntentFilter>>();

		/// <summary>Makes the calling thread the UI thread, with a SynchronizationContext that posts to its looper.</summary>
		public static void Prepare()
		{
			Looper.MainLooper.Thread = Thread.CurrentThread;
			SynchronizationContext.SetSynchronizationContext(new LooperSynchronizationContext(Looper.MainLooper));
		}

		/// <summary>
		/// Starts the app as Android does: creates its [Application] class and calls OnCreate, then launches the
		/// [Activity(MainLauncher = true)] activity, and runs the work that is due. Returns the current activity.
		/// </summary>
		public static Activity Start(Assembly app)
		{
			Prepare();
			if (app != AppAssembly) { sResources = null; sPackage = null; }
			AppAssembly = app;
			sStarted = true;
			var types = app.GetTypes();
			var appType = types.FirstOrDefault(t => typeof(Application).IsAssignableFrom(t) && t.GetCustomAttribute<ApplicationAttribute>() != null) ?? typeof(Application);
			var ctor = appType.GetConstructor(new[] { typeof(IntPtr), typeof(Android.Runtime.JniHandleOwnership) });
			Application = ctor != null ? (Application)ctor.Invoke(new object[] { IntPtr.Zero, Android.Runtime.JniHandleOwnership.DoNotTransfer })
				: (Application)Activator.CreateInstance(appType);
			Application.OnCreate();
			var main = types.FirstOrDefault(t => typeof(Activity).IsAssignableFrom(t) && t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
			if (main != null) Launch(new Intent(Application, main).SetAction(Intent.ActionMain), null, -1);
			RunPending();
			return CurrentActivity;
		}

		/// <summary>The app's process ends on the device (its last activity finished, the user quit, or the input ended):
		/// the Application's OnTerminate, as Android calls it in an emulated process.</summary>
		public static void Terminate() { Application?.OnTerminate(); }

		/// <summary>Ends the process: activities, dialogs, records and loaded preferences are dropped (files stay).</summary>
		public static void Reset()
		{
			Activities.Clear();
			Dialogs.Clear();
			SentIntents.Clear();
			Toasts.Clear();
			Feedback.Clear();
			Receivers.Clear();
			Application = null;
			sStarted = false;
			Looper.MainLooper.Clear();
			SharedPreferences.Reset();
		}

		#region The UI looper

		public static int RunPending() { return Looper.MainLooper.RunPending(); }

		/// <summary>Pumps the UI looper for the given time.</summary>
		public static void RunFor(int millis)
		{
			var end = DateTime.UtcNow.AddMilliseconds(millis);
			for (var left = millis; left > 0; left = (int)(end - DateTime.UtcNow).TotalMilliseconds)
			{
				RunPending();
				Looper.MainLooper.WaitForWork(Math.Min(left, 50));
			}
			RunPending();
		}

		/// <summary>Pumps until the condition holds (checked after each pass) or the time-out; returns the condition.</summary>
		public static bool RunUntil(Func<bool> condition, int timeoutMillis)
		{
			var end = DateTime.UtcNow.AddMilliseconds(timeoutMillis);
			while (true)
			{
				RunPending();
				if (condition()) return true;
				if (DateTime.UtcNow >= end) return false;
				Looper.MainLooper.WaitForWork(20);
			}
		}

		/// <summary>Pumps until nothing has run for quietMillis (work still waiting on the network counts as
		/// busy only when it posts back), or the time-out.</summary>
		public static void RunUntilIdle(int quietMillis = 300, int timeoutMillis = 15000)
		{
			var end = DateTime.UtcNow.AddMilliseconds(timeoutMillis);
			var quietSince = DateTime.UtcNow;
			while (DateTime.UtcNow < end)
			{
				if (RunPending() > 0) quietSince = DateTime.UtcNow;
				else if ((DateTime.UtcNow - quietSince).TotalMilliseconds >= quietMillis) return;
				Looper.MainLooper.WaitForWork(20);
			}
		}

		#endregion

		#region Activities and intents

		internal static void StartActivity(Context from, Intent intent, int requestCode)
		{
			if (intent.ComponentType != null && typeof(Activity).IsAssignableFrom(intent.ComponentType))
			{
				var caller = from as Activity ?? CurrentActivity;
				Looper.MainLooper.Enqueue(null, () => Launch(intent, caller, requestCode), 0);
			}
			else
			{
				SentIntents.Add(intent);
			}
		}

		private static void Launch(Intent intent, Activity caller, int requestCode)
		{
			var prev = CurrentActivity;
			var activity = (Activity)Activator.CreateInstance(intent.ComponentType);
			activity.Intent = intent;
			activity.Caller = caller;
			activity.RequestCode = requestCode;
			if (prev != null && prev.LifeState == 3) prev.PerformPause();
			Activities.Add(activity);
			activity.PerformCreate();
			activity.PerformStart(false);
			activity.PerformResume();
			if (prev != null && !prev.IsFinishing && prev.LifeState == 2) prev.PerformStop();
		}

		internal static void FinishActivity(Activity activity)
		{
			Looper.MainLooper.Enqueue(null, () =>
			{
				bool wasTop = activity == CurrentActivity;
				if (activity.LifeState == 3) activity.PerformPause();
				Activities.Remove(activity);
				var next = CurrentActivity;
				if (wasTop && next != null)
				{
					if (activity.RequestCode >= 0 && activity.Caller == next)
						next.PerformActivityResult(activity.RequestCode, activity.ResultCode, activity.ResultData);
					if (next.LifeState < 2) next.PerformStart(true);
					if (next.LifeState < 3) next.PerformResume();
				}
				if (activity.LifeState == 2) activity.PerformStop();
				if (activity.LifeState == 1) activity.PerformDestroy();
			}, 0);
		}

		public static void SendBroadcast(Intent intent)
		{
			foreach (var r in Receivers.ToList())
				if (r.Item2.HasAction(intent.Action)) r.Item1.OnReceive(Application, intent);
		}

		#endregion

		#region What a device does

		/// <summary>The root of what is on screen: the top dialog, else the current activity's content.</summary>
		public static View Screen => (View)TopDialog?.Content ?? CurrentActivity?.Decor;

		/// <summary>Views that are shown, in tree order: visible ones, only the current page of a ViewPager, only
		/// the open drawer of a DrawerLayout (its content while closed), and in a FrameLayout only the last child
		/// group with shown content and what lies over it (a page stacked over another covers it).</summary>
		public static IEnumerable<View> VisibleViews(View root)
		{
			if (root == null || root.Visibility != ViewStates.Visible) yield break;
			yield return root;
			if (!(root is ViewGroup group)) yield break;
			IEnumerable<View> children;
			if (group is ViewPager pager) children = pager.CurrentPageView is View page ? new[] { page } : new View[0];
			else if (group is DrawerLayout drawer) children = drawer.ShownChildren();
			else children = Enumerable.Range(0, group.ChildCount).Select(group.GetChildAt).ToList();
			if (group.GetType() == typeof(FrameLayout))
			{
				var list = children.ToList();
				int top = list.FindLastIndex(c => c is ViewGroup g && g.Visibility == ViewStates.Visible
					&& Enumerable.Range(0, g.ChildCount).Any(i => g.GetChildAt(i).Visibility == ViewStates.Visible));
				children = top > 0 ? list.Skip(top) : list;
			}
			foreach (var child in children)
				foreach (var v in VisibleViews(child))
					yield return v;
		}

		public static int IdOf(string idName) { return Resources.Table.IdOf("id", idName); }
		public static string IdName(int id) { return Resources.Table.KindOf(id) == "id" ? Resources.Table.NameOf(id) : null; }

		/// <summary>The first shown view with that id name, or the first shown TextView whose text is that text
		/// (exactly, else containing it).</summary>
		public static View Find(string idNameOrText)
		{
			var views = VisibleViews(Screen).ToList();
			int id = IdOf(idNameOrText);
			return views.FirstOrDefault(v => id != 0 && v.Id == id)
				?? views.OfType<TextView>().FirstOrDefault(t => t.Text == idNameOrText)
				?? views.OfType<TextView>().FirstOrDefault(t => t.Text.Contains(idNameOrText));
		}

		/// <summary>A tap: the nearest clickable view from here up is clicked; reaching a list row first gives the
		/// list's item click (only for enabled rows). Returns whether anything took the tap.</summary>
		public static bool Tap(View view)
		{
			for (View v = view; v != null; v = v.Parent as View)
			{
				if (v.Clickable || v.HasOnClickListeners)
				{
					if (v.Enabled) v.PerformClick();
					return true;
				}
				if (v.Parent is AbsListView list) return TapItem(list, list.GetPositionForView(v));
			}
			return false;
		}

		/// <summary>Taps row n of a list (ListView and its kin: the row if it is clickable, else the list's item
		/// click for enabled rows) or of a RecyclerView (the row's first shown clickable view).</summary>
		public static bool TapItem(View list, int position)
		{
			if (list is RecyclerView recycler)
			{
				var item = recycler.GetRowView(position);
				return item != null && Tap(VisibleViews(item).FirstOrDefault(v => v.Clickable || v.HasOnClickListeners) ?? item);
			}
			var abs = (AbsListView)list;
			var adapter = abs.Adapter;
			if (adapter == null || position < 0 || position >= adapter.Count) return false;
			var row = abs.GetRowView(position);
			if (row != null && (row.Clickable || row.HasOnClickListeners))
			{
				if (row.Enabled) row.PerformClick();
				return true;
			}
			if (!adapter.IsEnabled(position)) return false;
			return abs.PerformItemClick(row, position, adapter.GetItemId(position));
		}

		/// <summary>The view of row n of a list or RecyclerView.</summary>
		public static View RowView(View list, int position)
		{
			return list is RecyclerView r ? r.GetRowView(position) : (list as AbsListView)?.GetRowView(position);
		}

		/// <summary>A horizontal swipe (left = finger moves left): a shown ViewPager in or above the view turns the
		/// page (if it takes the touch); otherwise the touch events go to the nearest view from the first shown view
		/// with a touch listener (or the view itself) up that takes them.</summary>
		public static bool Swipe(View view, bool left)
		{
			long t = SystemClock.UptimeMillis;
			float from = left ? 900 : 100, to = left ? 100 : 900;
			var down = MotionEvent.Obtain(t, t, MotionEventActions.Down, from, 500, 0);
			var move = MotionEvent.Obtain(t, t + 50, MotionEventActions.Move, (from + to) / 2, 500, 0);
			var up = MotionEvent.Obtain(t, t + 100, MotionEventActions.Up, to, 500, 0);
			var pager = FirstPager(view);
			for (View v = pager ?? view; v != null; v = v.Parent as View)
			{
				if (v is ViewPager p && p.Adapter != null && p.OnInterceptTouchEvent(move))
				{
					p.SetCurrentItem(p.CurrentItem + (left ? 1 : -1), true);
					return true;
				}
			}
			var start = VisibleViews(view).FirstOrDefault(v => v.HasTouchListener) ?? view;
			for (View v = start; v != null; v = v.Parent as View)
			{
				if (v.DispatchTouchEvent(down))
				{
					v.DispatchTouchEvent(move);
					v.DispatchTouchEvent(up);
					return true;
				}
			}
			return false;
		}

		private static ViewPager FirstPager(View view) { return VisibleViews(view).OfType<ViewPager>().FirstOrDefault(); }

		/// <summary>Types text into a text field as the keyboard would.</summary>
		public static void Type(TextView field, string text) { field.Text = text; }

		/// <summary>The back key: cancels the top dialog if it allows, else goes to the current activity.</summary>
		public static void Back()
		{
			var dialog = TopDialog;
			if (dialog != null)
			{
				if (dialog.Cancelable) dialog.Cancel();
				return;
			}
			CurrentActivity?.OnBackPressed();
		}

		/// <summary>The options menu as it is built now: the activity's items, then its fragments'.</summary>
		public static IMenu OptionsMenu()
		{
			var activity = CurrentActivity;
			var menu = new Views.Menu(activity);
			activity?.CreateOptionsMenu(menu);
			return menu;
		}

		/// <summary>Selects an options menu item by id (android:id/home is the toolbar's home button).</summary>
		public static bool SelectMenuItem(int itemId)
		{
			var activity = CurrentActivity;
			if (activity == null) return false;
			var item = OptionsMenu().FindItem(itemId) ?? new Views.MenuItem(activity, 0, itemId, 0, null);
			if (!item.IsVisible || !item.IsEnabled) return false;
			return activity.PerformOptionsItemSelected(item);
		}

		/// <summary>Presses the button of the top dialog that has this text.</summary>
		public static bool PressDialogButton(string text)
		{
			var dialog = TopDialog;
			var button = dialog == null ? null : VisibleViews(dialog.Content).OfType<Button>().FirstOrDefault(b => b.Text == text);
			if (button == null) return false;
			return Tap(button);
		}

		#endregion
	}
}

namespace Android.OS
{
	public static partial class SystemClock
	{
		public static long UptimeMillis => Looper.Now;
		public static long ElapsedRealtime() { return Looper.Now; }
	}
}
