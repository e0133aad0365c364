/*
 * A progress bar that counts down in milliseconds: Max is the total time and Progress the time
 * left. Each start spawns a background thread that subtracts the real elapsed time from Progress
 * about every 25 ms. It posts a whole-seconds update to the view's handler when the second changes
 * and posts the timeout callback once Progress reaches zero. Stop sets a flag and drops pending
 * posts. The posted callbacks recheck that flag before calling out, so late runs do nothing.
 */
using Android.Widget;
using Android.Content;
using Android.Util;
using Android.OS;
using Java.Lang;
using System;
using Thread = System.Threading.Thread;

namespace Dalvinia.Droid
{
    public class TimerProgressBar : ProgressBar
    {
        private Handler mHandler = new Handler();
		private volatile bool mStopped;
		private volatile int mRun;

		public TimeOutDelegate TimeOutDelegate { get; set; }
		public ProgressDelegate ProgressDelegate { get; set; }

		public TimerProgressBar(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) {}

        public TimerProgressBar(Context context) : base(context) {}

        public TimerProgressBar(Context context, IAttributeSet attrs) : base(context, attrs) {}

        public TimerProgressBar(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) {}

        public int TotalTimeInSec
        {
			// Integer division drops the remainder, so a Max of 90500 reads back as 90.
			get { return Max / 1000; }
			set { Max = value * 1000; }
        }

		public void Start(TimeOutDelegate timeoutDelegate, ProgressDelegate timerDelegate)
		{
			StartFrom(Max, timeoutDelegate, timerDelegate);
		}

		public void StartFrom(int progress, TimeOutDelegate timeoutDelegate, ProgressDelegate timerDelegate)
		{
			ProgressDelegate = timerDelegate;
			TimeOutDelegate = timeoutDelegate;
			Progress = progress;
			mStopped = false;
			// A thread from an earlier start ends at its next tick, even if it never saw mStopped.
			int run = ++mRun;

			new Java.Lang.Thread(() =>
			{
				// Starts from the initial whole second, so the first update is posted when the
				// count drops below it.
				int prevSecsLeft = Progress / 1000;
				DateTime prevTimeStamp = DateTime.Now;
                while (!mStopped && run == mRun)
				{
					DateTime curTimeStamp = DateTime.Now;
					// Measures real elapsed time instead of assuming 25 ms, so a sleep that
					// overshoots does not slow the countdown.
					int delta = (int) (curTimeStamp.Subtract(prevTimeStamp)).TotalMilliseconds;
					prevTimeStamp = curTimeStamp;

					Progress -= delta;
					if (ProgressDelegate != null)
					{
						int secLeft = Progress / 1000;
						if (prevSecsLeft != secLeft)
						{
							mHandler.Post(() => UpdateProgress(secLeft));
							prevSecsLeft = secLeft;
						}
					}

					if (Progress <= 0)
					{
						if (TimeOutDelegate != null)
							mHandler.Post(() => OnComplete());
						// The thread ends here after posting once, so the timeout callback is not
						// posted twice.
						break;
					}

					Thread.Sleep(25);
				}
			}).Start();
		}

        public void Stop()
        {
            mStopped = true;
            // Drops updates and the timeout already posted but not yet run.
            mHandler.RemoveCallbacksAndMessages(null);
        }

		private void UpdateProgress(int secLeft)
		{
            // Rechecked on the UI thread because a post can be queued just before Stop sets the
            // flag.
            if (!mStopped)
			{
				if (ProgressDelegate != null)
                	ProgressDelegate(secLeft);
			}
        }

		private void OnComplete()
        {
            if (!mStopped)
			{
				if (TimeOutDelegate != null)
                	TimeOutDelegate();
			}
        }
    }
}
