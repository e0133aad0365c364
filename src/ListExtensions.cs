/*
 * Adds two List helpers: an in-place random shuffle and an add that skips items already present.
 */
using System.Collections.Generic;

namespace Dalvinia
{
	public static class ListExtensions
	{
		/// <summary>
		/// Shuffles the list in place (Fisher-Yates).
		/// </summary>
		public static void Random<T>(this List<T> list)
		{
			for (int i = list.Count - 1; i > 0; i--)
			{
				// The bound is exclusive, so j spans 0 to i and an item may stay put.
				int j = System.Random.Shared.Next(i + 1);
				T item = list[i];
				list[i] = list[j];
				list[j] = item;
			}
		}

		public static void AddIfNotIn<T>(this List<T> list, T item)
		{
			if (!list.Contains(item))
				list.Add(item);
		}
	}
}
