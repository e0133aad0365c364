/*
 * Turns a dictionary of sequences into a JSON-like string, e.g. key a with values 1,2 gives {"a":
 * [1,2]}.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Dalvinia
{
	public static class DictionaryExtensions
	{
		public static string ToJsonString<Tk, Tv>(this Dictionary<Tk, Tv> dict) where Tv : IEnumerable
		{
			// Keys are quoted but elements are joined by their ToString forms, so string elements
			// come out unquoted.
			IEnumerable<string> items =
				dict.Select(d => string.Format("\"{0}\": [{1}]",
				                               d.Key, 
				                               string.Join(",", d.Value.Cast<object>())));
			return "{" + string.Join(",", items) + "}";
		}
	}
}
