// Stand-in for Android.Content.Res (Resources read from the app's Resources folder and its Resource id class, Configuration, ColorStateList).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Android.App;
using Android.Util;

namespace Android.Content.Res
{
	public partial class Resources : Java.Lang.Object
	{
		public sealed partial class NotFoundException : Exception
		{
			public NotFoundException(string message) : base(message) { }
		}

		public sealed partial class Theme : Java.Lang.Object { }

		internal readonly Theme DefaultTheme = new Theme();
		private readonly ResourceTable mTable;

		internal Resources(ResourceTable table) { mTable = table; }

		public DisplayMetrics DisplayMetrics { get; } = new DisplayMetrics();
		public Configuration Configuration { get; } = new Configuration();

		internal ResourceTable Table => mTable;

		public string GetString(int id) { return mTable.String(id); }
		/// <summary>
		/// When the text has no % placeholder, .NET {0} placeholders are filled instead; Android
		/// formats only with Java's % syntax.
		/// </summary>
		public string GetString(int id, params object[] formatArgs) { return ResourceTable.Format(mTable.String(id), formatArgs); }
		public string GetText(int id) { return mTable.String(id); }
		/// <summary>
		/// The zero form is used for a quantity of 0 whenever the resource defines one, unlike
		/// Android, which in English chooses only between one and other.
		/// </summary>
		public string GetQuantityString(int id, int quantity) { return mTable.Plural(id, quantity); }
		public string GetQuantityString(int id, int quantity, params object[] formatArgs) { return ResourceTable.Format(mTable.Plural(id, quantity), formatArgs); }

		/// <summary>
		/// An id with no colour value gives opaque grey here, where Android throws
		/// Resources.NotFoundException.
		/// </summary>
		public Android.Graphics.Color GetColor(int id) { return new Android.Graphics.Color(mTable.Color(id)); }
		/// <summary>
		/// The theme is ignored here, whereas Android uses it to resolve colours that refer to
		/// theme attributes.
		/// </summary>
		public Android.Graphics.Color GetColor(int id, Theme theme) { return GetColor(id); }
		public ColorStateList GetColorStateList(int id) { return new ColorStateList(mTable.Color(id)); }
		public ColorStateList GetColorStateList(int id, Theme theme) { return GetColorStateList(id); }
		/// <summary>
		/// Every id gives a transparent colour drawable in this stub, unlike Android, which loads
		/// the drawable the id names and throws for an unknown id.
		/// </summary>
		public Android.Graphics.Drawables.Drawable GetDrawable(int id) { return new Android.Graphics.Drawables.ColorDrawable(Android.Graphics.Color.Transparent); }
		public Android.Graphics.Drawables.Drawable GetDrawable(int id, Theme theme) { return GetDrawable(id); }
		/// <summary>
		/// An id without a dimension value gives 0 here, where Android throws
		/// Resources.NotFoundException.
		/// </summary>
		public float GetDimension(int id) { return mTable.Dimension(id, DisplayMetrics); }
		public int GetDimensionPixelSize(int id) { return (int)Math.Round(GetDimension(id)); }
		public string GetResourceEntryName(int id) { return mTable.NameOf(id) ?? throw new NotFoundException("Resource ID #0x" + id.ToString("x")); }
	}

	public partial class Configuration : Java.Lang.Object
	{
		public Java.Util.Locale Locale => Java.Util.Locale.Default;
	}

	public partial class ColorStateList : Java.Lang.Object
	{
		internal ColorStateList(int color) { DefaultColor = color; }
		public int DefaultColor { get; }
		public static ColorStateList ValueOf(Android.Graphics.Color color) { return new ColorStateList(color.ToArgb()); }
	}

	/// <summary>
	/// The app's resources: ids from its Resource class (nested Layout, Id, String, ... const ints) and
	/// values from Resources/values/*.xml; layout and menu files are Resources/&lt;kind&gt;/&lt;name&gt;.xml.
	/// </summary>
	internal sealed class ResourceTable
	{
		private static readonly Dictionary<string, string> sKinds = new Dictionary<string, string>
		{
			{ "Layout", "layout" }, { "Id", "id" }, { "String", "string" }, { "Plurals", "plurals" }, { "Color", "color" },
			{ "Dimension", "dimen" }, { "Drawable", "drawable" }, { "Animation", "anim" }, { "Menu", "menu" }, { "Raw", "raw" },
			{ "Boolean", "bool" }, { "Integer", "integer" }, { "Style", "style" }, { "Mipmap", "mipmap" }, { "Xml", "xml" }
		};

		private readonly Dictionary<int, (string kind, string name)> mById = new Dictionary<int, (string, string)>();
		private readonly Dictionary<(string, string), int> mByName = new Dictionary<(string, string), int>();
		private readonly Dictionary<string, string> mStrings = new Dictionary<string, string>();
		private readonly Dictionary<string, Dictionary<string, string>> mPlurals = new Dictionary<string, Dictionary<string, string>>();
		private readonly Dictionary<string, string> mColors = new Dictionary<string, string>();
		private readonly Dictionary<string, string> mDimens = new Dictionary<string, string>();
		public readonly string Dir;

		public ResourceTable(Type resourceClass, string dir)
		{
			Dir = dir;
			Add(typeof(Android.Resource));
			if (resourceClass != null) Add(resourceClass);
			mStrings["android:Ok"] = "OK";
			mStrings["android:Cancel"] = "Cancel";
			var values = Path.Combine(dir ?? "", "values");
			if (!Directory.Exists(values)) return;
			foreach (var file in Directory.GetFiles(values, "*.xml"))
				foreach (var e in XElement.Load(file).Elements())
				{
					var name = (string)e.Attribute("name");
					if (name == null) continue;
					switch (e.Name.LocalName)
					{
						case "string": mStrings[name] = Unescape(e.Value); break;
						case "color": mColors[name] = e.Value.Trim(); break;
						case "dimen": mDimens[name] = e.Value.Trim(); break;
						case "plurals":
							mPlurals[name] = e.Elements("item").ToDictionary(i => (string)i.Attribute("quantity"), i => Unescape(i.Value));
							break;
					}
				}
		}

		private void Add(Type resourceClass)
		{
			bool framework = resourceClass == typeof(Android.Resource);
			foreach (var nested in resourceClass.GetNestedTypes())
			{
				if (!sKinds.TryGetValue(nested.Name, out var kind)) continue;
				foreach (var f in nested.GetFields(BindingFlags.Public | BindingFlags.Static))
				{
					if (f.FieldType != typeof(int)) continue;
					int id = (int)f.GetValue(null);
					string name = framework ? "android:" + f.Name : f.Name;
					mById[id] = (kind, name);
					mByName[(kind, name)] = id;
				}
			}
		}

		/// <summary>Finds the app's Resource class: a class named Resource with a nested Layout or String class.</summary>
		public static Type FindResourceClass(Assembly preferred)
		{
			var assemblies = new List<Assembly>();
			if (preferred != null) assemblies.Add(preferred);
			assemblies.AddRange(AppDomain.CurrentDomain.GetAssemblies().Where(a => a != typeof(ResourceTable).Assembly && !a.IsDynamic));
			foreach (var a in assemblies)
			{
				Type[] types;
				try { types = a.GetTypes(); } catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
				var found = types.FirstOrDefault(t => t.Name == "Resource" && t.DeclaringType == null && t.GetNestedType("Layout") != null);
				if (found != null) return found;
			}
			return null;
		}

		public string NameOf(int id) { return mById.TryGetValue(id, out var e) ? e.name : null; }
		public string KindOf(int id) { return mById.TryGetValue(id, out var e) ? e.kind : null; }
		public int IdOf(string kind, string name) { return mByName.TryGetValue((kind, name), out var id) ? id : 0; }

		private string Name(int id, string kind)
		{
			if (mById.TryGetValue(id, out var e) && e.kind == kind) return e.name;
			throw new Resources.NotFoundException(kind + " resource ID #0x" + id.ToString("x"));
		}

		public string File(int id, string kind) { return Path.Combine(Dir, kind, Name(id, kind) + ".xml"); }

		public string String(int id) { return StringNamed(Name(id, "string")); }

		public string StringNamed(string name)
		{
			if (mStrings.TryGetValue(name, out var s)) return Resolve(s);
			throw new Resources.NotFoundException("string/" + name);
		}

		/// <summary>Values of the form @string/x, @color/x, @dimen/x are followed to their target.</summary>
		public string Resolve(string value)
		{
			if (value != null && value.StartsWith("@string/")) return StringNamed(value.Substring(8));
			return value;
		}

		public string Plural(int id, int quantity)
		{
			var name = Name(id, "plurals");
			if (!mPlurals.TryGetValue(name, out var forms)) throw new Resources.NotFoundException("plurals/" + name);
			string key = quantity == 0 && forms.ContainsKey("zero") ? "zero" : quantity == 1 && forms.ContainsKey("one") ? "one" : "other";
			return forms.TryGetValue(key, out var s) ? s : forms.Values.First();
		}

		/// <summary>An opaque colour; ids without a value give grey.</summary>
		public int Color(int id)
		{
			var name = NameOf(id);
			for (int depth = 0; name != null && depth < 8 && mColors.TryGetValue(name, out var v); depth++)
			{
				if (v.StartsWith("@color/")) { name = v.Substring(7); continue; }
				return ParseColor(v);
			}
			return unchecked((int)0xFF808080);
		}

		public static int ParseColor(string v)
		{
			var hex = v.TrimStart('#');
			if (hex.Length == 3 || hex.Length == 4) hex = string.Concat(hex.Select(c => new string(c, 2)));
			if (hex.Length == 6) hex = "FF" + hex;
			return int.TryParse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out var argb) ? argb : unchecked((int)0xFF808080);
		}

		public float Dimension(int id, DisplayMetrics metrics)
		{
			var name = NameOf(id);
			if (name == null || !mDimens.TryGetValue(name, out var v)) return 0;
			var m = Regex.Match(v, @"^(-?[\d.]+)\s*(dp|dip|sp|px|pt|in|mm)?$");
			if (!m.Success) return 0;
			float value = float.Parse(m.Groups[1].Value, CultureInfo.InvariantCulture);
			switch (m.Groups[2].Value)
			{
				case "px": return value;
				case "sp": return TypedValue.ApplyDimension(ComplexUnitType.Sp, value, metrics);
				case "pt": return TypedValue.ApplyDimension(ComplexUnitType.Pt, value, metrics);
				case "in": return TypedValue.ApplyDimension(ComplexUnitType.In, value, metrics);
				case "mm": return TypedValue.ApplyDimension(ComplexUnitType.Mm, value, metrics);
				default: return TypedValue.ApplyDimension(ComplexUnitType.Dip, value, metrics);
			}
		}

		private static string Unescape(string s)
		{
			s = s.Trim();
			if (s.Length >= 2 && s[0] == '"' && s[s.Length - 1] == '"') s = s.Substring(1, s.Length - 2);
			return Regex.Replace(s, @"\\(u[0-9a-fA-F]{4}|.)", m =>
			{
				var c = m.Groups[1].Value;
				if (c.Length == 5) return ((char)Convert.ToInt32(c.Substring(1), 16)).ToString();
				return c == "n" ? "\n" : c == "t" ? "\t" : c;
			});
		}

		private static readonly Regex sJavaFormat = new Regex(@"%(?:(\d+)\$)?([-#+ 0,(]*)(\d*)(?:\.(\d+))?([sdfxXc%])");

		/// <summary>Formats with Android's %s/%1$d/%.1f placeholders, or .NET's {0} when the text has no % placeholder.</summary>
		public static string Format(string format, object[] args)
		{
			if (args == null || args.Length == 0) return format;
			if (!sJavaFormat.IsMatch(format)) return string.Format(format, args);
			int next = 0;
			var escaped = format.Replace("{", "{{").Replace("}", "}}");
			var net = sJavaFormat.Replace(escaped, m =>
			{
				if (m.Groups[5].Value == "%") return "%";
				int index = m.Groups[1].Success ? int.Parse(m.Groups[1].Value) - 1 : next++;
				string spec = m.Groups[5].Value == "f" ? ":F" + (m.Groups[4].Success ? m.Groups[4].Value : "6")
					: m.Groups[5].Value == "x" ? ":x" : m.Groups[5].Value == "X" ? ":X" : "";
				return "{" + index + spec + "}";
			});
			return string.Format(CultureInfo.InvariantCulture, net, args);
		}
	}
}
