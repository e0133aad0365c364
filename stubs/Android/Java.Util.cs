// Stand-in for Java.Util (Locale, GregorianCalendar, Date) over System.Globalization and DateTime.
using System;
using System.Globalization;

namespace Java.Util
{
	public sealed partial class Locale : Java.Lang.Object
	{
		/// <summary>
		/// Java lowercases the language and throws NullPointerException on null; here the language
		/// stays as given and null becomes empty.
		/// </summary>
		public Locale(string language, string country) { Language = language ?? ""; Country = (country ?? "").ToUpperInvariant(); }

		// From the process culture; the POSIX "C" locale counts as en_US, as on a JVM.
		public static Locale Default
		{
			get
			{
				var c = CultureInfo.CurrentCulture;
				if (string.IsNullOrEmpty(c.Name)) return new Locale("en", "US");
				int dash = c.Name.LastIndexOf('-');
				return new Locale(c.TwoLetterISOLanguageName, dash > 0 ? c.Name.Substring(dash + 1) : "");
			}
		}

		internal string Language { get; private set; }
		public string Country { get; private set; }

		public string DisplayCountry
		{
			get
			{
				if (Country.Length == 0) return "";
				try { return new RegionInfo(Country).DisplayName; } catch (ArgumentException) { return Country; }
			}
		}

		public string DisplayName
		{
			get
			{
				var tag = Country.Length == 0 ? Language : Language + "-" + Country;
				try { return new CultureInfo(tag).DisplayName; } catch (CultureNotFoundException) { return tag; }
			}
		}
	}

	public enum CalendarField { Year = 1 }

	public partial class Date : Java.Lang.Object
	{
		internal readonly DateTime Value;

		internal Date(DateTime value) { Value = value; }
	}

	public partial class GregorianCalendar : Java.Lang.Object
	{
		private DateTime time = DateTime.Now;

		public Date Time { get { return new Date(time); } }

		public void Add(CalendarField field, int amount)
		{
			// Fields other than Year are ignored, unlike Java.
			if (field == CalendarField.Year) time = time.AddYears(amount);
		}
	}
}
