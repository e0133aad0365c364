// Part of the Android host stand-in: what the screen shows, as text, for the device (stubs/Device) and tests.
using System.Linq;
using System.Text;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;

namespace Android.App
{
	public static partial class Host
	{
		/// <summary>The activity and its toolbar title, then the shown views in tree order (lists as numbered rows),
		/// then each open dialog.</summary>
		public static string ScreenText()
		{
			var activity = CurrentActivity;
			if (activity == null) return "== (no activity)\n";
			var sb = new StringBuilder("== ").Append(activity.GetType().Name);
			var title = (activity as Android.Support.V7.App.AppCompatActivity)?.SupportActionBar?.Title ?? activity.Title;
			if (!string.IsNullOrEmpty(title)) sb.Append(" \"").Append(title).Append('"');
			sb.AppendLine();
			Describe(activity.Decor, sb, "  ");
			foreach (var dialog in Dialogs)
			{
				sb.AppendLine("-- dialog");
				Describe(dialog.Content, sb, "  ");
			}
			return sb.ToString();
		}

		private static void Describe(View root, StringBuilder sb, string indent)
		{
			foreach (var v in VisibleViews(root))
			{
				if (v != root && InList(v, root)) continue;
				var line = LineOf(v);
				if (line != null) sb.Append(indent).AppendLine(line);
				Rows(v, sb, indent + "  ");
			}
		}

		/// <summary>The rows of a list, each as one line, with the rows of lists inside a row below it.</summary>
		private static void Rows(View v, StringBuilder sb, string indent)
		{
			if (!(v is AbsListView) && !(v is RecyclerView)) return;
			var group = (ViewGroup)v;
			for (int i = 0; i < group.ChildCount; i++)
			{
				var row = group.GetChildAt(i);
				int pos = v is AbsListView list ? list.GetPositionForView(row) : i;
				sb.Append(indent).Append(pos < 0 ? "-- " : "[" + pos + "] ").Append(RowText(row));
				sb.AppendLine(pos >= 0 && v is AbsListView l && !l.Adapter.IsEnabled(pos) ? " (disabled)" : "");
				foreach (var inner in VisibleViews(row).Where(c => c != row && !InList(c, row)))
					Rows(inner, sb, indent + "  ");
			}
		}

		private static bool InList(View view, View root)
		{
			for (var p = view.Parent as View; p != null && p != root; p = p.Parent as View)
				if (p is AbsListView || p is RecyclerView) return true;
			return false;
		}

		private static string RowText(View row)
		{
			return string.Join(" | ", VisibleViews(row).Where(v => v == row || !InList(v, row)).Select(LineOf).Where(l => l != null));
		}

		private static string LineOf(View v)
		{
			string name = v.Id > 0 ? IdName(v.Id) : null;
			string line;
			switch (v)
			{
				case Android.Webkit.WebView web: line = "web: " + web.Url; break;
				case AbsListView list: line = "list " + (name == null ? "" : name + " ") + "(" + list.Count + " rows)"; break;
				case RecyclerView recycler: line = "list " + (name == null ? "" : name + " ") + "(" + (recycler.GetAdapter()?.ItemCount ?? 0) + " rows)"; break;
				case ProgressBar bar: line = bar.Indeterminate || name == null ? "(busy)" : "(" + name + " " + bar.Progress + "/" + bar.Max + ")"; break;
				case EditText field: line = name + ": \"" + Clip(field.Text) + "\"" + (field.Text.Length == 0 && field.Hint != null ? " (" + field.Hint + ")" : ""); break;
				case CompoundButton check: line = (check.Checked ? "[x] " : "[ ] ") + Clip(check.Text); break;
				case Button button: line = "[" + Clip(button.Text) + "]"; break;
				case TextView text: line = text.Text.Length == 0 ? null : Clip(text.Text); break;
				default: line = name != null && v.HasOnClickListeners ? "[" + name + "]" : null; break;
			}
			if (line == null) return null;
			if (v.Selected) line += " *";
			if (!v.Enabled) line += " (disabled)";
			return line;
		}

		private static string Clip(string text)
		{
			text = text.Replace("\r", "").Replace("\n", " / ");
			return text.Length > 300 ? text.Substring(0, 300) + "…" : text;
		}
	}
}
