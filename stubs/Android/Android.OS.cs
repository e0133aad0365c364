// Stand-in for Android.OS (the UI looper and its SynchronizationContext, Handler, Bundle, Build, Environment, Vibrator).
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;

namespace Android.OS
{
	/// <summary>
	/// The one UI message queue. The thread that calls Android.App.Host.Prepare (or Start) is the UI
	/// thread; it runs queued work when the host pumps (RunPending, RunFor, RunUntil).
	/// </summary>
	public sealed partial class Looper : Java.Lang.Object
	{
		private sealed class Message
		{
			public long Due, Seq;
			public Handler Owner;
			public Action Action;
		}

		private static readonly Looper sMain = new Looper();
		private static readonly Stopwatch sClock = Stopwatch.StartNew();
		private readonly List<Message> mQueue = new List<Message>();
		private readonly AutoResetEvent mSignal = new AutoResetEvent(false);
		private long mSeq;

		private Looper() { }

		public static Looper MainLooper => sMain;
		public static Looper MyLooper() { return sMain.IsCurrentThread ? sMain : null; }

		public System.Threading.Thread Thread { get; internal set; }

		/// <summary>True on the UI thread, or anywhere while no UI thread has been chosen yet.</summary>
		public bool IsCurrentThread => Thread == null || Thread == System.Threading.Thread.CurrentThread;

		internal static long Now => sClock.ElapsedMilliseconds;

		internal void Enqueue(Handler owner, Action action, long delayMillis)
		{
			lock (mQueue)
				mQueue.Add(new Message { Due = Now + Math.Max(0, delayMillis), Seq = mSeq++, Owner = owner, Action = action });
			mSignal.Set();
		}

		internal void RemoveAll(Handler owner)
		{
			lock (mQueue) mQueue.RemoveAll(m => m.Owner == owner);
		}

		internal void Clear()
		{
			lock (mQueue) mQueue.Clear();
		}

		private Message TakeDue()
		{
			lock (mQueue)
			{
				Message best = null;
				long now = Now;
				foreach (var m in mQueue)
					if (m.Due <= now && (best == null || m.Due < best.Due || (m.Due == best.Due && m.Seq < best.Seq)))
						best = m;
				if (best != null) mQueue.Remove(best);
				return best;
			}
		}

		/// <summary>Milliseconds until the next queued message is due, or -1 when the queue is empty.</summary>
		public long NextDueIn()
		{
			lock (mQueue)
			{
				if (mQueue.Count == 0) return -1;
				long due = long.MaxValue;
				foreach (var m in mQueue) due = Math.Min(due, m.Due);
				return Math.Max(0, due - Now);
			}
		}

		/// <summary>Runs every message that is due now, including ones posted meanwhile. Returns how many ran.</summary>
		public int RunPending()
		{
			int count = 0;
			Message m;
			while ((m = TakeDue()) != null)
			{
				m.Action();
				count++;
			}
			return count;
		}

		/// <summary>Blocks until a message may be due or the time-out passes.</summary>
		public void WaitForWork(int timeoutMillis)
		{
			long next = NextDueIn();
			int wait = next < 0 ? timeoutMillis : (int)Math.Min(next, timeoutMillis);
			if (wait > 0) mSignal.WaitOne(wait);
		}
	}

	/// <summary>Posts continuations of awaited work back to the UI looper.</summary>
	internal sealed class LooperSynchronizationContext : SynchronizationContext
	{
		private readonly Looper mLooper;
		public LooperSynchronizationContext(Looper looper) { mLooper = looper; }
		public override void Post(SendOrPostCallback d, object state) { mLooper.Enqueue(null, () => d(state), 0); }
		public override void Send(SendOrPostCallback d, object state)
		{
			if (mLooper.IsCurrentThread) { d(state); return; }
			using (var done = new ManualResetEventSlim())
			{
				Exception error = null;
				mLooper.Enqueue(null, () => { try { d(state); } catch (Exception e) { error = e; } finally { done.Set(); } }, 0);
				done.Wait();
				if (error != null) throw error;
			}
		}
		public override SynchronizationContext CreateCopy() { return this; }
	}

	public partial class Handler : Java.Lang.Object
	{
		private readonly Looper mLooper;
		public Handler() : this(Looper.MyLooper() ?? Looper.MainLooper) { }
		public Handler(Looper looper) { mLooper = looper; }
		public Looper Looper => mLooper;
		public bool Post(Action action) { mLooper.Enqueue(this, action, 0); return true; }
		public bool PostDelayed(Action action, long delayMillis) { mLooper.Enqueue(this, action, delayMillis); return true; }
		public void RemoveCallbacksAndMessages(Java.Lang.Object token) { mLooper.RemoveAll(this); }
	}

	public sealed partial class Bundle : Java.Lang.Object
	{
		internal readonly Dictionary<string, object> Values = new Dictionary<string, object>();
		public Bundle() { }
		public bool ContainsKey(string key) { return Values.ContainsKey(key); }
		public void PutString(string key, string value) { Values[key] = value; }
		public string GetString(string key) { return Values.TryGetValue(key, out var v) ? v as string : null; }
		public void PutInt(string key, int value) { Values[key] = value; }
		public int GetInt(string key, int defaultValue = 0) { return Values.TryGetValue(key, out var v) && v is int i ? i : defaultValue; }
		public void PutBoolean(string key, bool value) { Values[key] = value; }
		public bool GetBoolean(string key, bool defaultValue = false) { return Values.TryGetValue(key, out var v) && v is bool b ? b : defaultValue; }
		public ICollection<string> KeySet() { return Values.Keys; }
	}

	public enum BuildVersionCodes
	{
		IceCreamSandwich = 14, JellyBean = 16, Kitkat = 19, Lollipop = 21, LollipopMr1 = 22, M = 23, N = 24
	}

	public static partial class Build
	{
		public static string Device => "standin";
		public static string Model => "Android stand-in";
		public static string Manufacturer => "Dalvinia";

		public static partial class VERSION
		{
			public static BuildVersionCodes SdkInt => BuildVersionCodes.M;
			public static string Sdk => ((int)SdkInt).ToString();
			public static string Release => "6.0";
		}
	}

	public static partial class Environment
	{
		public const string DirectoryPictures = "Pictures";

		public static Java.IO.File GetExternalStoragePublicDirectory(string type)
		{
			var dir = System.IO.Path.Combine(Android.App.Host.DataDir, "external", type);
			System.IO.Directory.CreateDirectory(dir);
			return new Java.IO.File(dir);
		}
	}

	public partial class Vibrator : Java.Lang.Object
	{
		/// <summary>Total time vibrated, so a device can tell that it happened.</summary>
		public long VibratedMillis { get; private set; }
		public void Vibrate(long milliseconds) { VibratedMillis += milliseconds; Android.App.Host.Feedback.Add("vibrate " + milliseconds + " ms"); }
	}
}
