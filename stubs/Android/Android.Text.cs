// Stand-in for Android.Text (Html.FromHtml as text with link spans, ISpanned, TextUtils, text change events).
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

	/// <summary>FromHtml keeps the text: tags dropped, line breaks and paragraphs kept, entities decoded; each
	/// &lt;a href&gt; becomes a URLSpan over its text.</summary>
	public static partial class Html
	{
		public static ISpanned FromHtml(string source)
		{
			var s = Regex.Replace(source ?? "", @"\s+", " ");
			s = Regex.Replace(s, @"<br\s*/?>", "\n", RegexOptions.IgnoreCase);
			s = Regex.Replace(s, @"</p>|</div>|</li>", "\n", RegexOptions.IgnoreCase);
			// Links become marks (U+E000 url U+E001 text U+E002) that outlive the other tags and the entity decoding.
			s = Regex.Replace(s, @"<a\s[^>]*?href\s*=\s*[""']([^""']*)[""'][^>]*>", m => "\uE000" + m.Groups[1].Value + "\uE001", RegexOptions.IgnoreCase);
			s = Regex.Replace(s, @"</a\s*>", "\uE002", RegexOptions.IgnoreCase);
			s = System.Net.WebUtility.HtmlDecode(Regex.Replace(s, @"<[^>]*>", ""));
			var links = new List<Tuple<string, int, int>>();
			var text = new System.Text.StringBuilder();
			foreach (Match m in Regex.Matches(s, "\uE000([^\uE001]*)\uE001([^\uE002]*)\uE002|[^\uE000]+|\uE000"))
			{
				if (!m.Groups[1].Success) { text.Append(m.Value.Replace("\uE000", "").Replace("\uE001", "").Replace("\uE002", "")); continue; }
				links.Add(Tuple.Create(m.Groups[1].Value, text.Length, text.Length + m.Groups[2].Length));
				text.Append(m.Groups[2].Value);
			}
			var all = text.ToString();
			int lead = all.Length - all.TrimStart().Length;
			var result = new SpannableStringBuilder(all.Trim());
			foreach (var link in links)
				result.SetSpan(new Android.Text.Style.URLSpan(link.Item1), Math.Max(0, link.Item2 - lead), Math.Min(result.Length(), link.Item3 - lead), SpanTypes.ExclusiveExclusive);
			return result;
		}
	}

	public static partial class TextUtils
	{
		public static bool IsEmpty(string str) { return string.IsNullOrEmpty(str); }
	}
}
