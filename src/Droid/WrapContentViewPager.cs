/*
 * Makes a ViewPager as tall as its tallest child.
 */
using Android.Content;
using Android.Runtime;
using Android.Support.V4.View;
using Android.Util;
using Android.Views;

namespace Dalvinia.Droid
{
    public class WrapContentViewPager : ViewPager
    {
        /// <summary>
        /// Used by the runtime when wrapping an existing Java instance. The other two constructors
        /// serve code and layout inflation.
        /// </summary>
        public WrapContentViewPager(System.IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public WrapContentViewPager(Context context) : base(context)
        {
        }

        public WrapContentViewPager(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        /// <summary>
        /// Each child is measured with the pager's width spec and an unspecified height, and the
        /// largest height is kept. The pager is then measured with that exact height. For example,
        /// children 120 and 200 pixels tall give a pager height of 200, and with no children the
        /// height is 0.
        /// </summary>
        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            int height = 0;
            int h = MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified);
            for (int i = 0; i < ChildCount; i++)
            {
                View child = GetChildAt(i);
                child.Measure(widthMeasureSpec, h);
                if (child.MeasuredHeight > height)
                    height = child.MeasuredHeight;
            }

            heightMeasureSpec = MeasureSpec.MakeMeasureSpec(height, MeasureSpecMode.Exactly);
            base.OnMeasure(widthMeasureSpec, heightMeasureSpec);
        }
    }
}
