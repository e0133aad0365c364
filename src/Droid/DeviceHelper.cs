/*
 * Static wrappers for device queries and feedback: camera support, the public Pictures directory,
 * the app's private data directory, a fixed-length vibration and one-shot sound playback.
 */
using System;
using System.IO;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.OS;
using Android.Support.V4.Content;
using Android.Support.V7.App;
using Android.Media;
using Android.Support.V4.App;

namespace Dalvinia.Droid
{
    public class DeviceHelper
	{
		public static bool SupportCamera(Context context)
		{
			return context.PackageManager.HasSystemFeature(Android.Content.PM.PackageManager.FeatureCamera);
		}

		public static Java.IO.File GetExternalImageDir()
		{
			return Android.OS.Environment.GetExternalStoragePublicDirectory(Android.OS.Environment.DirectoryPictures);
		}

		public static string GetAppPrivateDir(Context context)
		{
			return context.ApplicationInfo.DataDir;
		}

		public static void Vibrate(Context context)
		{
            Vibrator vibrator = (Vibrator)context.GetSystemService( Context.VibratorService );
            // Vibrates for 500 milliseconds.
            vibrator.Vibrate( 500 );
        }

		public static void PlaySound(Context context, int res)
		{
            try
            {
                // Each call creates its own player, which releases itself when playback finishes;
                // if Create returns null, the exception that follows is caught and logged.
                var player = MediaPlayer.Create(context, res);
                player.Completion += delegate { player.Release(); };
                player.Start();
            }
            catch(Exception ex)
            {
                Debugger.E("Play sound failed!", ex);
            }
		}
	}
}
