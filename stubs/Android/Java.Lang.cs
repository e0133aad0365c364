// Stand-in for Java.Lang (Mono.Android's Java.Lang.Object, Thread, IRunnable, boxed values).
using System;
using Android.Runtime;

namespace Java.Lang
{
	public partial class Object : IDisposable
	{
		public Object() { }
		public Object(IntPtr handle, JniHandleOwnership transfer) { Handle = handle; }
		public IntPtr Handle { get; protected set; }
		public void Dispose() { Dispose(true); }
		protected virtual void Dispose(bool disposing) { }
	}

	public partial interface ICharSequence
	{
		int Length();
		char CharAt(int index);
	}

	public partial interface IRunnable
	{
		void Run();
	}

	public partial class Runnable : Object, IRunnable
	{
		private readonly Action mAction;
		public Runnable() { }
		public Runnable(Action action) { mAction = action; }
		public virtual void Run() { mAction?.Invoke(); }
	}

	public partial class Thread : Object, IRunnable
	{
		private readonly Action mAction;
		private System.Threading.Thread mThread;
		public Thread() { }
		public Thread(Action action) { mAction = action; }
		public Thread(IRunnable runnable) { mAction = runnable.Run; }
		public virtual void Run() { mAction?.Invoke(); }
		public void Start()
		{
			// This runs as a background thread that does not keep the process alive, unlike a Java
			// thread, which is non-daemon by default.
			mThread = new System.Threading.Thread(Run) { IsBackground = true };
			mThread.Start();
		}
		public static void Sleep(long millis) { System.Threading.Thread.Sleep((int)millis); }
	}

	public sealed partial class String : Object, ICharSequence
	{
		private readonly string mValue;
		public String(string value) { mValue = value ?? ""; }
		public int Length() { return mValue.Length; }
		public char CharAt(int index) { return mValue[index]; }
		public override string ToString() { return mValue; }
		public override bool Equals(object obj) { return obj is String s && s.mValue == mValue; }
		public override int GetHashCode() { return mValue.GetHashCode(); }
	}

	public sealed partial class Integer : Object
	{
		private readonly int mValue;
		public Integer(int value) { mValue = value; }
		public static Integer ValueOf(int value) { return new Integer(value); }
		public int IntValue() { return mValue; }
		public static string ToHexString(int value) { return ((uint)value).ToString("x"); }
		public static int HighestOneBit(int value) { return value == 0 ? 0 : unchecked((int)(0x80000000u >> System.Numerics.BitOperations.LeadingZeroCount((uint)value))); }
		public override string ToString() { return mValue.ToString(); }
		public override bool Equals(object obj) { return obj is Integer i && i.mValue == mValue; }
		public override int GetHashCode() { return mValue; }
	}
}

namespace Android.Runtime
{
	public enum JniHandleOwnership { DoNotTransfer = 0, TransferLocalRef = 1, TransferGlobalRef = 2 }

	[AttributeUsage(AttributeTargets.All, AllowMultiple = false)]
	public sealed partial class RegisterAttribute : Attribute
	{
		public RegisterAttribute(string name) { Name = name; }
		public string Name { get; }
	}
}
