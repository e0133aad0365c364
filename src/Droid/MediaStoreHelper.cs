/*
 * Resolves a content URI to the file path stored in its MediaStore data column. Returns null when
 * there is no cursor, no row or a query error, and closes the cursor in every case.
 */
using System;
using Android.Content;
using Android.Database;
using Android.Net;
using Android.Provider;
using Uri = Android.Net.Uri;

namespace Dalvinia.Droid
{
	public class MediaStoreHelper
	{
		public static string GetImagePath(Context context, Uri uri)
		{
			ICursor cursor = null;
			try
			{
				string[] proj = { MediaStore.Images.Media.InterfaceConsts.Data };
				cursor = context.ContentResolver.Query(uri, proj, null, null, null);
				if (cursor == null) return null;
				if (cursor.MoveToFirst())
					return cursor.GetString(0);
			}
			catch (Exception e)
			{
				Debugger.E("Failed to get image path from MediaStore for URI: " + uri, e);
			}
			finally
			{
				if (cursor != null) cursor.Close();
			}

			return null;
		}
	}
}
