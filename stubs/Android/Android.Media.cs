// Stand-in for Android.Media (MediaPlayer, ExifInterface): sound is silent (Start records it in Host.Feedback); EXIF orientation is read from the JPEG.
using System;
using Android.Content;

namespace Android.Media
{
	public partial class MediaPlayer : Java.Lang.Object
	{
		private int mResId;

		public static MediaPlayer Create(Context context, int resid) { return new MediaPlayer { mResId = resid }; }

		public event EventHandler Completion;

		/// <summary>Plays at once; the completion follows on the main looper, as the end of the sound does on Android.</summary>
		public void Start()
		{
			Android.App.Host.Feedback.Add("sound " + Android.App.Host.Resources.Table.NameOf(mResId));
			new Android.OS.Handler(Android.OS.Looper.MainLooper).Post(() => Completion?.Invoke(this, EventArgs.Empty));
		}

		public void Release() { }
	}

	public partial class ExifInterface : Java.Lang.Object
	{
		public const string TagOrientation = "Orientation";
		public const int OrientationNormal = 1;
		public const int OrientationRotate180 = 3;
		public const int OrientationRotate90 = 6;
		public const int OrientationRotate270 = 8;

		private readonly int orientation = -1;

		public ExifInterface(string filename)
		{
			try { orientation = ReadOrientation(System.IO.File.ReadAllBytes(filename)); } catch (Exception) { }
		}

		public int GetAttributeInt(string tag, int defaultValue)
		{
			return tag == TagOrientation && orientation > 0 ? orientation : defaultValue;
		}

		// Tag 0x0112 of IFD0 in the APP1 "Exif" segment.
		private static int ReadOrientation(byte[] d)
		{
			if (d.Length < 4 || d[0] != 0xFF || d[1] != 0xD8) return -1;
			int i = 2;
			while (i + 4 < d.Length && d[i] == 0xFF)
			{
				int len = (d[i + 2] << 8) | d[i + 3];
				if (d[i + 1] == 0xE1 && i + 10 < d.Length && d[i + 4] == 'E' && d[i + 5] == 'x' && d[i + 6] == 'i' && d[i + 7] == 'f')
				{
					int t = i + 10;
					bool le = d[t] == 'I';
					Func<int, int> u16 = p => le ? d[p] | (d[p + 1] << 8) : (d[p] << 8) | d[p + 1];
					Func<int, int> u32 = p => le ? u16(p) | (u16(p + 2) << 16) : (u16(p) << 16) | u16(p + 2);
					int ifd = t + u32(t + 4);
					int n = u16(ifd);
					for (int k = 0; k < n; k++)
					{
						int e = ifd + 2 + k * 12;
						if (u16(e) == 0x0112) return u16(e + 8);
					}
					return -1;
				}
				i += 2 + len;
			}
			return -1;
		}
	}
}
