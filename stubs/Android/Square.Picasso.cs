// Stand-in for Square.Picasso (image loading): decodes the local file and sets it on the ImageView when it is an image.
using System;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Widget;

namespace Square.Picasso
{
	public partial interface ITarget
	{
		void OnBitmapFailed(Drawable errorDrawable);
		void OnBitmapLoaded(Bitmap bitmap, Picasso.LoadedFrom from);
		void OnPrepareLoad(Drawable placeHolderDrawable);
	}

	public partial class Picasso : Java.Lang.Object
	{
		public enum LoadedFrom { Memory, Disk, Network }

		private static readonly Picasso sSingleton = new Picasso();

		public static Picasso With(Context context) { return sSingleton; }

		public RequestCreator Load(Java.IO.File file) { return new RequestCreator(file); }

		/// <summary>Loads here finish within Into, so no request is left to cancel.</summary>
		public void CancelRequest(ImageView view) { }
	}

	public partial class RequestCreator : Java.Lang.Object
	{
		private readonly Java.IO.File file;
		private int targetWidth, targetHeight;
		private bool centerInside, onlyScaleDown;

		internal RequestCreator(Java.IO.File file) { this.file = file; }

		public RequestCreator Resize(int targetWidth, int targetHeight) { this.targetWidth = targetWidth; this.targetHeight = targetHeight; return this; }
		public RequestCreator CenterInside() { centerInside = true; return this; }
		public RequestCreator OnlyScaleDown() { onlyScaleDown = true; return this; }

		public void Into(ImageView target)
		{
			// Decodes at once on the calling thread; Picasso loads in the background and sets the
			// image later.
			var bmp = BitmapFactory.DecodeFile(file.AbsolutePath, null);
			if (bmp == null)
				return;
			int w = bmp.Width, h = bmp.Height;
			if (targetWidth > 0 && targetHeight > 0)
			{
				double sx = targetWidth / (double)w, sy = targetHeight / (double)h;
				if (centerInside) sx = sy = Math.Min(sx, sy);
				if (!onlyScaleDown || sx < 1 || sy < 1)
				{
					w = (int)Math.Round(w * sx);
					h = (int)Math.Round(h * sy);
				}
			}
			// The drawable draws nothing and only reports the scaled size, where Picasso shows the
			// decoded bitmap.
			target.SetImageDrawable(new PicassoDrawable(w, h));
		}

		private sealed class PicassoDrawable : Drawable
		{
			private readonly int width, height;
			public PicassoDrawable(int width, int height) { this.width = width; this.height = height; }
			public override int IntrinsicWidth { get { return width; } }
			public override int IntrinsicHeight { get { return height; } }
			public override int Opacity { get { return -1; } }
			public override void Draw(Canvas canvas) { }
			public override void SetAlpha(int alpha) { }
			public override void SetColorFilter(ColorFilter colorFilter) { }
		}
	}
}
