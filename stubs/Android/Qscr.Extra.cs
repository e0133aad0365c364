// Stand-in for Android.Text spans (SpannableStringBuilder, URLSpan, ClickableSpan), LinkMovementMethod and Java.Lang.Class, as the quiz screens call them; a device's tap on a link.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Views;

namespace Java.Lang
{
	public sealed partial class Class : Object
	{
		private Class(Type type) { Type = type; }
		public Type Type { get; }
		public static Class FromType(Type type) { return new Class(type); }
	}
}

namespace Android.Text
{
	public enum SpanTypes { ExclusiveExclusive = 33, ExclusiveInclusive = 34, InclusiveExclusive = 17, InclusiveInclusive = 18 }

	/// <summary>Text with spans over ranges of it; copying one keeps its spans.</summary>
	public partial class SpannableStringBuilder : Java.Lang.Object, ISpanned
	{
		private sealed class Span { public Java.Lang.Object What; public int Start, End; public SpanTypes Flags; }

		private readonly string mText;
		private readonly List<Span> mSpans = new List<Span>();

		public SpannableStringBuilder(Java.Lang.ICharSequence text)
		{
			mText = text?.ToString() ?? "";
			if (text is SpannableStringBuilder source)
				mSpans.AddRange(source.mSpans.Select(s => new Span { What = s.What, Start = s.Start, End = s.End, Flags = s.Flags }));
		}

		public SpannableStringBuilder(string text) { mText = text ?? ""; }

		public int Length() { return mText.Length; }
		public char CharAt(int index) { return mText[index]; }
		public override string ToString() { return mText; }

		public void SetSpan(Java.Lang.Object what, int start, int end, SpanTypes flags)
		{
			RemoveSpan(what);
			mSpans.Add(new Span { What = what, Start = start, End = end, Flags = flags });
		}

		public void RemoveSpan(Java.Lang.Object what) { mSpans.RemoveAll(s => s.What == what); }

		public Java.Lang.Object[] GetSpans(int start, int end, Java.Lang.Class type)
		{
			return mSpans.Where(s => s.Start <= end && s.End >= start && type.Type.IsInstanceOfType(s.What)).Select(s => s.What).ToArray();
		}

		public int GetSpanStart(Java.Lang.Object what) { return Find(what)?.Start ?? -1; }
		public int GetSpanEnd(Java.Lang.Object what) { return Find(what)?.End ?? -1; }
		public SpanTypes GetSpanFlags(Java.Lang.Object what) { return Find(what)?.Flags ?? 0; }

		private Span Find(Java.Lang.Object what) { return mSpans.FirstOrDefault(s => s.What == what); }
	}
}

namespace Android.Text.Style
{
	public abstract partial class ClickableSpan : Java.Lang.Object
	{
		public abstract void OnClick(View widget);
	}

	/// <summary>A link; clicked, it opens its URL with a view intent.</summary>
	public partial class URLSpan : ClickableSpan
	{
		public URLSpan(string url) { URL = url; }
		public string URL { get; }
		public override void OnClick(View widget) { widget.Context.StartActivity(new Intent(Intent.ActionView, Android.Net.Uri.Parse(URL))); }
	}
}

namespace Android.Text.Method
{
	public partial interface IMovementMethod { }

	/// <summary>Lets a text view's ClickableSpans take taps.</summary>
	public partial class LinkMovementMethod : Java.Lang.Object, IMovementMethod
	{
		public static IMovementMethod Instance { get; } = new LinkMovementMethod();
	}
}

namespace Android.Widget
{
	public partial class TextView
	{
		private Android.Text.Method.IMovementMethod mMovementMethod;

		/// <summary>As on Android, a text view with a movement method is clickable: it takes the taps on it.</summary>
		public Android.Text.Method.IMovementMethod MovementMethod
		{
			get => mMovementMethod;
			set { mMovementMethod = value; Clickable = value != null; }
		}
	}
}

namespace Android.App
{
	public static partial class Host
	{
		/// <summary>A tap on the text of a ClickableSpan in a text view with a movement method: the span's OnClick.</summary>
		public static bool TapLink(View view, string text)
		{
			if (!(view is Android.Widget.TextView tv) || tv.MovementMethod == null || !(tv.TextFormatted is Android.Text.SpannableStringBuilder spans)) return false;
			var all = spans.ToString();
			foreach (Android.Text.Style.ClickableSpan span in spans.GetSpans(0, spans.Length(), Java.Lang.Class.FromType(typeof(Android.Text.Style.ClickableSpan))))
			{
				int start = spans.GetSpanStart(span), end = spans.GetSpanEnd(span);
				if (all.Substring(start, end - start).Contains(text)) { span.OnClick(tv); return true; }
			}
			return false;
		}
	}
}
