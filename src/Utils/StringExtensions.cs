using System;

namespace Dalvinia.Utils
{
	public static class StringExtensions
	{
		/// <summary>
		/// A 32-digit UUID gets the hyphens of the long form that entity ids use; any other string is
		/// returned as it is.
		/// </summary>
		public static string ToLongUUID(this string uuid)
		{
			Guid guid;
			if (Guid.TryParseExact(uuid, "N", out guid))
				return uuid.Insert(20, "-").Insert(16, "-").Insert(12, "-").Insert(8, "-");

			return uuid;
		}
	}
}
