// Stand-in for Android.Util (Log, IAttributeSet, DisplayMetrics, TypedValue, Base64).
using System;
using System.IO;
using System.Text;

namespace Android.Util
{
	public partial interface IAttributeSet
	{
		int AttributeCount { get; }
		string GetAttributeName(int index);
		string GetAttributeValue(int index);
		string GetAttributeValue(string ns, string name);
		bool GetAttributeBooleanValue(string ns, string name, bool defaultValue);
		int GetAttributeIntValue(string ns, string name, int defaultValue);
	}

	public static partial class Log
	{
		/// <summary>Where log lines go; null (the default) drops them.</summary>
		public static TextWriter Writer { get; set; }

		private static int Write(char level, string tag, string message)
		{
			var w = Writer;
			if (w == null) return 0;
			lock (w) w.WriteLine(level + "/" + tag + ": " + message);
			return message.Length;
		}

		private static string Fmt(string format, object[] args) { return args == null || args.Length == 0 ? format : string.Format(format, args); }

		public static int Error(string tag, string msg) { return Write('E', tag, msg); }
		public static int Error(string tag, string format, params object[] args) { return Write('E', tag, Fmt(format, args)); }
		public static int Warn(string tag, string msg) { return Write('W', tag, msg); }
		public static int Warn(string tag, string format, params object[] args) { return Write('W', tag, Fmt(format, args)); }
		public static int Info(string tag, string msg) { return Write('I', tag, msg); }
		public static int Info(string tag, string format, params object[] args) { return Write('I', tag, Fmt(format, args)); }
		public static int Debug(string tag, string msg) { return Write('D', tag, msg); }
		public static int Debug(string tag, string format, params object[] args) { return Write('D', tag, Fmt(format, args)); }
		public static int Verbose(string tag, string msg) { return Write('V', tag, msg); }
		public static int Verbose(string tag, string format, params object[] args) { return Write('V', tag, Fmt(format, args)); }
	}

	public partial class DisplayMetrics : Java.Lang.Object
	{
		/// <summary>
		/// Fixed values for a 1080 by 1920 screen at density 2, whereas Android fills these from
		/// the device's display.
		/// </summary>
		public float Density { get; set; } = 2f;
		public float ScaledDensity { get; set; } = 2f;
		public int DensityDpi { get; set; } = 320;
		public float Xdpi { get; set; } = 320f;
		public float Ydpi { get; set; } = 320f;
		public int WidthPixels { get; set; } = 1080;
		public int HeightPixels { get; set; } = 1920;
	}

	public enum ComplexUnitType { Px = 0, Dip = 1, Sp = 2, Pt = 3, In = 4, Mm = 5 }

	public partial class TypedValue : Java.Lang.Object
	{
		public static float ApplyDimension(ComplexUnitType unit, float value, DisplayMetrics metrics)
		{
			switch (unit)
			{
				case ComplexUnitType.Dip: return value * metrics.Density;
				case ComplexUnitType.Sp: return value * metrics.ScaledDensity;
				case ComplexUnitType.Pt: return value * metrics.Xdpi / 72f;
				case ComplexUnitType.In: return value * metrics.Xdpi;
				case ComplexUnitType.Mm: return value * metrics.Xdpi / 25.4f;
				default: return value;
			}
		}
	}

	[Flags]
	public enum Base64Flags { Default = 0, NoPadding = 1, NoWrap = 2, Crlf = 4, UrlSafe = 8 }

	public static partial class Base64
	{
		/// <summary>Default output is wrapped at 76 characters with a line end after each line, as on Android.</summary>
		public static string EncodeToString(byte[] input, Base64Flags flags)
		{
			var s = Convert.ToBase64String(input);
			if ((flags & Base64Flags.UrlSafe) != 0) s = s.Replace('+', '-').Replace('/', '_');
			if ((flags & Base64Flags.NoPadding) != 0) s = s.TrimEnd('=');
			if ((flags & Base64Flags.NoWrap) != 0) return s;
			string eol = (flags & Base64Flags.Crlf) != 0 ? "\r\n" : "\n";
			var sb = new StringBuilder();
			for (int i = 0; i < s.Length; i += 76) sb.Append(s, i, Math.Min(76, s.Length - i)).Append(eol);
			return sb.ToString();
		}

		public static byte[] Decode(string str, Base64Flags flags)
		{
			var s = new StringBuilder();
			// Flags are ignored, so '-' and '_' are always read as '+' and '/'; Android's decoder
			// accepts them only with UrlSafe.
			foreach (var c in str) if (!char.IsWhiteSpace(c)) s.Append(c == '-' ? '+' : c == '_' ? '/' : c);
			while (s.Length % 4 != 0) s.Append('=');
			return Convert.FromBase64String(s.ToString());
		}
	}
}
