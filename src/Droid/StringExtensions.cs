using System.Text.RegularExpressions;
using Dalvinia.Data;

namespace Dalvinia.Droid
{
	public static class StringExtensions
	{
		/// <summary>
		/// Turns question text into HTML in the given default colour: line breaks become &lt;br/&gt;
		/// and relative src/href references point into the product's unpacked assets. Null stays
		/// null.
		/// </summary>
		public static string ToHtml(this string text, string colour, Product product)
		{
			if (text == null) return null;

			string html = text.Replace("\r\n", "\n").Replace("\n", "<br/>");

			string assetPath = product != null ? product.GetAssetPath() : null;
			if (assetPath != null)
			{
				html = Regex.Replace(html, "(src|href)=\"(?![a-zA-Z][a-zA-Z0-9+.-]*:|/)([^\"]*)\"",
				                     m => m.Groups[1].Value + "=\"file://" + System.IO.Path.Combine(assetPath, m.Groups[2].Value) + "\"");
			}

			return string.Format("<font color=\"{0}\">{1}</font>", colour, html);
		}
	}
}
