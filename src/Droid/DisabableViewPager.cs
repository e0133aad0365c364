/*
 * A ViewPager whose paging can be switched off through its Enabled flag. While it is disabled it
 * neither takes touches away from its children nor handles touches itself, so swipes no longer
 * change pages.
 */
using System.Runtime;
using Android.Runtime;
using System;
using Android.Content;
using Android.Support.V4.Widget;
using Android.Util;
using Android.Views;
using Android.OS;
using Dalvinia.Data;
using Android.Support.V4.View;

namespace Dalvinia.Droid
{
  public class DisabableViewPager : ViewPager
  {
    public DisabableViewPager(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
    {
    }

    public DisabableViewPager(Context context) : base(context)
    {
    }

    public DisabableViewPager(Context context, IAttributeSet attrs) : base(context, attrs)
    {
    }

    public override bool OnInterceptTouchEvent(MotionEvent ev)
    {
      // Returning false while disabled lets child views keep every touch instead of the pager
      // taking it over for a swipe.
      return this.Enabled && base.OnInterceptTouchEvent(ev);
    }

    public override bool OnTouchEvent(MotionEvent e)
    {
      // Nor does it page on touches its children leave to it.
      return this.Enabled && base.OnTouchEvent(e);
    }
  }
}
