/*
 * View helpers for fading a group's direct children, sliding a view up into place, and attaching
 * click handlers through a small listener that forwards Android clicks to a .NET event handler.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Support.V7.Widget;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using Newtonsoft.Json;
using Android.OS;
using Android.Support.V7.Widget.Helper;
using Android.Support.V4.Content;
using Dalvinia.Data;
using Android.Support.V4.App;
using Android.Views.Animations;
using Android.Support.V4.View;

namespace Dalvinia.Droid
{
  public static class ViewExtensions
  {
    public class ClickListener : Java.Lang.Object, View.IOnClickListener
    {
      public EventHandler Handler { get; set; }
      public void OnClick(View v)
      {
        // The handler gets the clicked view as sender and null event arguments.
        if (Handler != null) Handler(v, null);
      }
    }

    public static void FadeChildren(this View view, float alpha)
    {
      if (view is ViewGroup) {
        var group = view as ViewGroup;
        // Only direct children get the alpha; deeper descendants and views that are not groups are
        // left alone.
        for (int i = 0; i < group.ChildCount; i++) group.GetChildAt(i).Alpha = alpha;
      }
    }

    public static void SlideUp(this View view, long delay, long duration)
    {
      view.Visibility = ViewStates.Visible;
      // Measuring with zero specs, meaning unspecified, gives the view's natural height, so it
      // starts exactly one height below its place.
      view.Measure(0, 0);
      TranslateAnimation animation = new TranslateAnimation(0, 0, view.MeasuredHeight, 0);
      animation.Duration = duration;
      animation.StartOffset = delay;
      // FillAfter keeps the view at its end position after the animation finishes.
      animation.FillAfter = true;
      view.StartAnimation(animation);
    }

    public static void SetClick(this View view, EventHandler handler)
    {
      // Each call replaces any earlier click listener rather than adding another.
      view.SetOnClickListener(new ClickListener() { Handler = handler });
    }
  }
}
