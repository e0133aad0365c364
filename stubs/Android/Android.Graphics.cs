// Stand-in for Android.Graphics (Color, Paint, Canvas, Rect, Bitmap, BitmapFactory, Matrix) and Drawables: drawing is inert, sizes are real.
using System;
using System.IO;

namespace Android.Graphics
{
	public partial struct Color
	{
		private readonly int argb;

		public Color(int argb) { this.argb = argb; }

		public static Color Transparent { get { return new Color(0); } }

		public int ToArgb() { return argb; }

		public override string ToString() { return "#" + argb.ToString("X8"); }
	}

	[Flags]
	public enum PaintFlags { AntiAlias = 1 }

	public enum Format { Opaque = -1, Transparent = -2, Translucent = -3 }

	public partial class Shader : Java.Lang.Object
	{
		public enum TileMode { Clamp }
	}

	public partial class BitmapShader : Shader
	{
		public BitmapShader(Bitmap bitmap, TileMode tileX, TileMode tileY) { }
	}

	public partial class ColorFilter : Java.Lang.Object
	{
	}

	public partial class Paint : Java.Lang.Object
	{
		public enum Style { Fill, Stroke }
		public enum Align { Left, Center }

		public partial class FontMetricsInt : Java.Lang.Object
		{
		}

		private Style style = Style.Fill;
		private ColorFilter colorFilter;
		private Shader shader;

		public Paint() { }
		public Paint(PaintFlags flags) { }

		public Color Color { get; set; } = new Color(unchecked((int)0xFF000000));
		public float StrokeWidth { get; set; }
		public Align TextAlign { get; set; }
		public float TextSize { get; set; } = 12;

		public int Alpha
		{
			get { return (Color.ToArgb() >> 24) & 0xFF; }
			set { Color = new Color((value << 24) | (Color.ToArgb() & 0xFFFFFF)); }
		}

		public void SetStyle(Style value) { style = value; }
		public Style GetStyle() { return style; }
		public ColorFilter SetColorFilter(ColorFilter filter) { colorFilter = filter; return filter; }
		public Shader SetShader(Shader value) { shader = value; return value; }

		// Metrics of a typical sans-serif face, scaled by the text size.
		public float MeasureText(string text, int start, int end) { return (end - start) * TextSize * 0.55f; }
		public float Ascent() { return -0.93f * TextSize; }
		public float Descent() { return 0.24f * TextSize; }
		public int GetFontMetricsInt(FontMetricsInt fmi) { return (int)Math.Ceiling(1.17f * TextSize); }
	}

	public partial class Canvas : Java.Lang.Object
	{
		/// <summary>
		/// Drawing calls do nothing in this stub, unlike Android, where they paint onto the canvas.
		/// </summary>
		public void DrawCircle(float cx, float cy, float radius, Paint paint) { }
		public void DrawRoundRect(RectF rect, float rx, float ry, Paint paint) { }
		public void DrawText(string text, int start, int end, float x, float y, Paint paint) { }
	}

	public partial class Rect : Java.Lang.Object
	{
		public int Left, Top, Right, Bottom;

		public Rect() { }
		public Rect(int left, int top, int right, int bottom) { Left = left; Top = top; Right = right; Bottom = bottom; }

		public int CenterX() { return (Left + Right) >> 1; }
		public int CenterY() { return (Top + Bottom) >> 1; }
	}

	public partial class RectF : Java.Lang.Object
	{
		public float Left, Top, Right, Bottom;

		public RectF(float left, float top, float right, float bottom) { Left = left; Top = top; Right = right; Bottom = bottom; }
		public RectF(Rect r) : this(r.Left, r.Top, r.Right, r.Bottom) { }

		public float Width() { return Right - Left; }
		public float Height() { return Bottom - Top; }
		public float CenterX() { return (Left + Right) * 0.5f; }
		public float CenterY() { return (Top + Bottom) * 0.5f; }
		public void Inset(float dx, float dy) { Left += dx; Top += dy; Right -= dx; Bottom -= dy; }
	}

	public partial class Matrix : Java.Lang.Object
	{
		internal float Rotation;

		/// <summary>
		/// Only the angle is summed here; Android's PostRotate concatenates a full rotation matrix
		/// about the origin.
		/// </summary>
		public bool PostRotate(float degrees) { Rotation += degrees; return true; }
	}

	public sealed partial class Bitmap : Java.Lang.Object
	{
		public enum CompressFormat { Png }
		public enum Config { Argb8888 }

		// The encoded image it was decoded from; written back by Compress.
		private readonly byte[] source;

		internal Bitmap(int width, int height, byte[] source) { Width = width; Height = height; this.source = source; }

		public int Width { get; private set; }
		public int Height { get; private set; }

		/// <summary>
		/// Writes back the original encoded bytes whatever the format and quality, where Android
		/// re-encodes the pixels.
		/// </summary>
		public bool Compress(CompressFormat format, int quality, Stream stream)
		{
			if (source != null)
				stream.Write(source, 0, source.Length);
			return true;
		}

		/// <summary>
		/// Unlike Android, no pixels are cropped or rotated and x and y are ignored: the result
		/// shares the source's encoded bytes, and only an angle such as 90 or -270 swaps width and
		/// height, while 45 degrees keeps them where Android would enlarge the bounds.
		/// </summary>
		public static Bitmap CreateBitmap(Bitmap source, int x, int y, int width, int height, Matrix m, bool filter)
		{
			bool turned = m != null && Math.Abs(m.Rotation % 180) == 90;
			return turned ? new Bitmap(height, width, source.source) : new Bitmap(width, height, source.source);
		}
	}

	public partial class BitmapFactory : Java.Lang.Object
	{
		public partial class Options : Java.Lang.Object
		{
			public bool InJustDecodeBounds { get; set; }
			public int InSampleSize { get; set; }
			public bool InDither { get; set; }
			public Bitmap.Config InPreferredConfig { get; set; }
			public int OutWidth { get; set; }
			public int OutHeight { get; set; }
		}

		public static Bitmap DecodeFile(string pathName, Options opts)
		{
			byte[] data = null;
			try { data = System.IO.File.ReadAllBytes(pathName); } catch (Exception) { }
			return Decode(data, opts);
		}

		public static Bitmap DecodeStream(Stream stream, Rect outPadding, Options opts)
		{
			var ms = new MemoryStream();
			stream.CopyTo(ms);
			return Decode(ms.ToArray(), opts);
		}

		private static Bitmap Decode(byte[] data, Options opts)
		{
			int w, h;
			bool ok = ReadSize(data, out w, out h);
			if (opts != null)
			{
				opts.OutWidth = ok ? w : -1;
				opts.OutHeight = ok ? h : -1;
				if (opts.InJustDecodeBounds)
					return null;
			}
			if (!ok)
				return null;
			// Any sample above 1 divides as given, so 3 turns 300 into 100, where Android rounds
			// it down to a power of two.
			int sample = opts != null && opts.InSampleSize > 1 ? opts.InSampleSize : 1;
			return new Bitmap(Math.Max(1, w / sample), Math.Max(1, h / sample), data);
		}

		// Width and height from a PNG IHDR chunk or a JPEG start-of-frame segment.
		internal static bool ReadSize(byte[] d, out int w, out int h)
		{
			w = h = -1;
			if (d == null || d.Length < 24)
				return false;
			if (d[0] == 0x89 && d[1] == 'P' && d[2] == 'N' && d[3] == 'G')
			{
				w = (d[16] << 24) | (d[17] << 16) | (d[18] << 8) | d[19];
				h = (d[20] << 24) | (d[21] << 16) | (d[22] << 8) | d[23];
				return w > 0 && h > 0;
			}
			if (d[0] != 0xFF || d[1] != 0xD8)
				return false;
			int i = 2;
			while (i + 9 < d.Length && d[i] == 0xFF)
			{
				int marker = d[i + 1];
				int len = (d[i + 2] << 8) | d[i + 3];
				if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
				{
					h = (d[i + 5] << 8) | d[i + 6];
					w = (d[i + 7] << 8) | d[i + 8];
					return w > 0 && h > 0;
				}
				i += 2 + len;
			}
			return false;
		}
	}
}

namespace Android.Graphics.Drawables
{
	public abstract partial class Drawable : Java.Lang.Object
	{
		public Rect Bounds { get; set; } = new Rect();

		public virtual int IntrinsicWidth { get { return -1; } }
		public virtual int IntrinsicHeight { get { return -1; } }
		public abstract int Opacity { get; }

		public abstract void Draw(Canvas canvas);
		public abstract void SetAlpha(int alpha);
		public abstract void SetColorFilter(ColorFilter colorFilter);
	}

	public partial class ColorDrawable : Drawable
	{
		private Color color;

		public ColorDrawable(Color color) { this.color = color; }

		public override int Opacity
		{
			get { int a = (color.ToArgb() >> 24) & 0xFF; return (int)(a == 255 ? Format.Opaque : a == 0 ? Format.Transparent : Format.Translucent); }
		}

		public override void Draw(Canvas canvas) { }
		public override void SetAlpha(int alpha) { color = new Color((alpha << 24) | (color.ToArgb() & 0xFFFFFF)); }
		public override void SetColorFilter(ColorFilter colorFilter) { }
	}
}
