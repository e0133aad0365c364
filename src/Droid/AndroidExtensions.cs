using Android.Support.V4.App;
using Android.Support.V4.View;
using Android.Support.V4.Widget;
using Android.Views;
using Dalvinia.Analytics;
using Dalvinia.Data;
using System;
using Android.Content;
using System.Timers;
using Task = System.Threading.Tasks.Task;
using System.Threading.Tasks;
using Android.Text;
using System.Net.NetworkInformation;
using Android.Util;

namespace Dalvinia.Droid
{
  public static class AndroidExtensions
  {
    /// <summary>
    /// Pops the given number of entries by going back to the entry at the target depth. With
    /// 5 entries and 2 steps it returns to the third entry; when no entry is left above index 0,
    /// everything is popped.
    /// </summary>
    public static void PopBackStackBy(this FragmentManager fm, int steps)
    {
      if (steps > 0) {
        var index = fm.BackStackEntryCount - steps;
        if (index > 0) {
          fm.PopBackStack(fm.GetBackStackEntryAt(index - 1).Id, 0);
        } else {
          fm.PopBackStack(null, FragmentManager.PopBackStackInclusive);
        }
      }
    }

    public static void AddToBackStackEx(this FragmentTransaction trans, FragmentManager fm)
    {
      // Names each entry by its 1-based depth after adding; a pop still pending when the entry is
      // added is not counted, so PopBackStackBy goes by the entry's id instead.
      var index = fm.BackStackEntryCount + 1;
      trans.AddToBackStack("fragment_" + index);
    }

    public static string GetAppVersionName(this Android.Content.Context context)
    {
      try
      {
        var info = context.PackageManager.GetPackageInfo(context.PackageName, 0);
        return info.VersionName;
      }
      catch (Exception ex)
      {
        Debugger.E("GetAppVersionName failed. ", ex);
      }

      // Null when the package info cannot be read.
      return null;
    }

    public static int GetAppBuildNumber(this Android.Content.Context context)
    {
      try
      {
        var info = context.PackageManager.GetPackageInfo(context.PackageName, 0);
        return info.VersionCode;
      }
      catch (Exception ex)
      {
        Debugger.E("GetAppVersionName failed. ", ex);
      }

      // Zero when the package info cannot be read.
      return 0;
    }
  }
}
