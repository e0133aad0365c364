/*
 * Loads, downsamples, orients and saves bitmaps. Each Decode overload first reads only the image
 * bounds, then picks a power-of-two sample size from the requested size and decodes for real. The
 * file-path overload also rotates the result by the EXIF orientation that GetImageRotation reads.
 * Store writes a bitmap as PNG and reports success as a bool, and StoreAvatar uses it to put a
 * fixed-name avatar file in the app's private data directory. Target adapts Picasso's load
 * callbacks to optional delegates.
 */
using System;
using System.IO;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Media;
using Android.Net;
using Android.OS;
using Android.Support.V4.App;
using Android.Views;
using Java.IO;
using Square.Picasso;
using Math = System.Math;
using File = Java.IO.File;
using Uri = Android.Net.Uri;

namespace Dalvinia.Droid
{
	public static class BitmapHelper
	{
		private static readonly string IMAGE_DIRECTORY = "Dalvinia";
		private static readonly string AVATAR_FILE = "avatar.png";

        /// <summary>
        /// Derives from Java.Lang.Object so Picasso, on the Java side, can hold it as an ITarget; a
        /// null Success or Error delegate makes the matching callback do nothing.
        /// </summary>
        public class Target: Java.Lang.Object, ITarget
        {
            public delegate void OnSuccess(Bitmap bmp);
            public delegate void OnError();

            public OnSuccess Success { get; set; }
            public OnError Error { get; set; }

            #region ITarget implementation

            public void OnBitmapFailed(Android.Graphics.Drawables.Drawable p0)
            {
                if(Error != null)
                {
                    Error();
                }
            }

            public void OnBitmapLoaded(Bitmap bmp, Picasso.LoadedFrom p1)
            {
                if(Success != null)
                {
                    Success(bmp);
                }
            }

            public void OnPrepareLoad(Android.Graphics.Drawables.Drawable p0)
            {
            }


            #endregion
        }

		/// <summary>
		/// Returns a "Dalvinia" folder under the public Pictures directory and creates it on first
		/// use; throws if the folder cannot be created.
		/// </summary>
		public static string GetAvatarDir()
		{
			File file = new File(DeviceHelper.GetExternalImageDir(), IMAGE_DIRECTORY);
			if (!file.Exists())
			{
				if (!file.Mkdirs())
				{
					throw new Exception("Failed to create image folder.");
				}
			}
			return file.AbsolutePath;
		}

		/// <summary>
		/// Returns false for a null bitmap, or when opening or writing the file raises an IO or
		/// access error; other exceptions are not caught here.
		/// </summary>
		public static bool Store(Bitmap bitmap, string fileName)
		{
			if (bitmap == null)
			{
				return false;
			}

			try
			{
				using (var imageStream = new FileStream(fileName, FileMode.Create))
				{
					// PNG is lossless, so the quality value 80 has no effect.
					bitmap.Compress(Bitmap.CompressFormat.Png, 80, imageStream);
					imageStream.Close();
				}
				return true;
			}
			catch (Java.IO.IOException e)
			{
				e.PrintStackTrace();
			}
			catch (Exception e) when (e is System.IO.IOException || e is UnauthorizedAccessException)
			{
				Debugger.E("Store failed. ", e);
			}

			return false;
		}

		/// <summary>
		/// Always writes the same file name, so each call replaces the previous avatar; returns the
		/// full path on success and null when Store fails.
		/// </summary>
		public static string StoreAvatar(Context context, Bitmap bmp)
		{
			var appDir = DeviceHelper.GetAppPrivateDir(context);
			var file = new File(appDir, AVATAR_FILE);
			var filename = file.AbsolutePath;
			if (Store(bmp, filename))
			{
				return filename;
			}

			return null;
		}


		#region Decode

		/// <summary>
		/// Decode bitmap by given 
		/// </summary>
		/// <param name="filePath">File path or Http URL</param>
		public static Bitmap Decode(string filePath, int idealWidth = -1, int idealHeight = -1)
		{
			if (string.IsNullOrEmpty(filePath))
				return null;

			try
			{
				BitmapFactory.Options options = new BitmapFactory.Options();
				options.InJustDecodeBounds = true; // at first, we just decode the real size of image
				BitmapFactory.DecodeFile(filePath, options);

				// A size of -1 means the file could not be read as an image.
				if (options.OutWidth == -1 || options.OutHeight == -1)
				{
					return null;
				}

				double idealRatio = 1; // default value indicate the image is smaller or equal than the ideal size

				// Example: a 4000x3000 image with an ideal size of 1000x1000 gives ratios 4 and 3.
				// The smaller one, 3, is used so neither side drops below the ideal, and Max keeps
				// the ratio at least 1 so small images decode at full size.
				if (idealWidth > 0 && idealHeight > 0)
				{
					double wRatio = options.OutWidth / (double)idealWidth;
					double hRatio = options.OutHeight / (double)idealHeight;
					idealRatio = Math.Max(1, Math.Min(wRatio, hRatio));
				}

				options = new BitmapFactory.Options();
				// A ratio of 3 gives a sample size of 2, so the 4000x3000 image decodes at
				// 2000x1500.
				options.InSampleSize = GetPowerOfTwo(idealRatio);
				options.InDither = true;
				options.InPreferredConfig = Bitmap.Config.Argb8888;

				Bitmap bmp = BitmapFactory.DecodeFile(filePath, options);

				// The EXIF rotation is applied after decoding so the returned bitmap is upright;
				// for 90 or 270 its width and height swap.
				int rotation = GetImageRotation(filePath);
				if (rotation != 0)
				{
					bmp = RotateImage(bmp, rotation);
				}

				return bmp;
			}
			catch (Exception e)
			{
				Debugger.E("Failed to decode bitmap: " + filePath, e);
			}

			return null;
		}

		/// <summary>
		/// Uses the same two-pass sizing as the path overload, but opens the content URI stream
		/// twice because the bounds pass consumes it; no EXIF rotation is applied here.
		/// </summary>
		public static Bitmap Decode(Context context, Uri uri, int idealWidth, int idealHeight)
		{
			if (uri == null)
				return null;

			System.IO.Stream inputStream = null;
			try
			{
				BitmapFactory.Options options = new BitmapFactory.Options();
				options.InJustDecodeBounds = true; // at first, we just decode the real size of image

				inputStream = context.ContentResolver.OpenInputStream(uri);
				BitmapFactory.DecodeStream(inputStream, null, options);
				inputStream.Close();
				// Setting the closed first stream to null stops the finally block from closing it
				// again, so finally closes only the second stream, after decoding has read it.
				inputStream = null;

				if (options.OutWidth == -1 || options.OutHeight == -1)
				{
					return null;
				}

				double idealRatio = 1; // default value indicate the image is smaller or equal than the ideal size

				if (idealWidth > 0 && idealHeight > 0)
				{
					double wRatio = options.OutWidth / (double)idealWidth;
					double hRatio = options.OutHeight / (double)idealHeight;
					idealRatio = Math.Max(1, Math.Min(wRatio, hRatio));
				}

				options = new BitmapFactory.Options();
				options.InSampleSize = GetPowerOfTwo(idealRatio);
				options.InDither = true;
				options.InPreferredConfig = Bitmap.Config.Argb8888;

				inputStream = context.ContentResolver.OpenInputStream(uri);
				return BitmapFactory.DecodeStream(inputStream, null, options);
			}
			catch (Exception e)
			{
				Debugger.E("Failed to decode bitmap: " + uri, e);
			}
			finally
			{
				if (inputStream != null)
				{
					inputStream.Close();
				}
			}


			return null;
		}

		public static RoundImageDrawable RoundDrawable(this Bitmap bmp)
		{
            return new RoundImageDrawable(bmp);
		}

		/// <summary>
		/// Floor followed by highest one bit rounds down to a power of two: 3.7 becomes 3 and then
		/// 2, and 8.2 becomes 8; Max guards against a result of 0.
		/// </summary>
		private static int GetPowerOfTwo(double ratio)
		{
			int powerOfTwo = Math.Max(1, Java.Lang.Integer.HighestOneBit((int)Math.Floor(ratio)));

			return powerOfTwo;
		}

		#endregion

		#region Rotate image

		/// <summary>
		/// Maps the EXIF orientation to clockwise degrees; normal, mirrored or unknown values and
		/// read errors all give 0.
		/// </summary>
		public static int GetImageRotation(string imagePath)
		{
			int rotate = 0;
			try
			{
				File imageFile = new File(imagePath);
				ExifInterface exif = new ExifInterface(imageFile.AbsolutePath);

				int orientation = exif.GetAttributeInt(ExifInterface.TagOrientation, ExifInterface.OrientationNormal);

				switch (orientation)
				{
					case ExifInterface.OrientationRotate270:
						rotate = 270;
						break;
					case ExifInterface.OrientationRotate180:
						rotate = 180;
						break;
					case ExifInterface.OrientationRotate90:
						rotate = 90;
						break;
				}
			}
			catch (Exception e)
			{
				Debugger.E("Failed to read image rotation.", e);
			}

			return rotate;
		}

		//some images taken on some platform/os have wrong orientation. Need to retate back by using the following method
		private static Bitmap RotateImage(Bitmap source, float angle)
		{
			Matrix matrix = new Matrix();
			matrix.PostRotate(angle);
			// Builds a new, filtered bitmap of the rotated pixels and leaves the source bitmap as
			// it was.
			return Bitmap.CreateBitmap(source, 0, 0, source.Width, source.Height, matrix, true);
		}

		#endregion
	}
}
