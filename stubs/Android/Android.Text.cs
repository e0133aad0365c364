// Stand-in for Android.Text (Html.FromHtml as plain text, ISpanned, TextUtils, text change events).
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace Android.Text
{
	public partial class TextChangedEventArgs : EventArgs
	{
		public TextChangedEventArgs(IEnumerable<char> text, int start, int beforeCount, int afterCount)
		{
			Text = text; Start = start; BeforeCount = beforeCount; AfterCount = afterCount;
		}
		public IEnumerable<char> Text { get; }
		public int Start { get; }
		public int BeforeCount { get; }
		public int AfterCount { get; }
	}

	public partial interface ISpanned : Java.Lang.ICharSequence { }

	internal sealed class Spanned : Java.Lang.Object, ISpanned
	{
		private readonly string mText;
		public Spanned(string text) { mText = text; }
		public int Length() { return mText.Length; }
		public char CharAt(int index) { return mText[index]; }
		public override string ToString() { return mText; }
	}

	/// <summary>FromHtml keeps the text: tags dropped, line breaks and paragraphs kept, entities decoded.</summary>
	public static partial class Html
	{
		public static ISpanned FromHtml(string source)
		{
			var s = Regex.Replace(source ?? "", @"\s+", " ");
			s = Regex.Replace(s, @"<br\s*/?>", "\n", RegexOptions.IgnoreCase);
			s = Regex.Replace(s, @"</p>|</div>|</li>", "\n", RegexOptions.IgnoreCase);
			s = Regex.Replace(s, @"<[^>]*>", "");
			return new Spanned(System.Net.WebUtility.HtmlDecode(s).Trim());
		}
	}

	public static partial class TextUtils
	{
		public static bool IsEmpty(string str) { return string.IsNullOrEmpty(str); }
	}
}
