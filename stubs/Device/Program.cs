// Stand-in for the device (the phone and its user): boots the app on the Android host stand-in, then takes one
// command a line from stdin and prints the screen as text after each. Exit code 1 if the app threw.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;

// --stored-login <email> <password>: leaves the login an earlier version of the app kept (encrypted with the app's
// key, in its preferences), as on a phone updated from it; then exits.
if (args.Length == 3 && args[0] == "--stored-login")
{
	var context = new Application();
	var keys = Dalvinia.Droid.KeyStoreManager.Create(context);
	string email = null;
	for (int i = 0; i < 600 && (email = keys.Encrypt(args[1])) == null; i++) System.Threading.Thread.Sleep(50);
	Dalvinia.Droid.UserExtensions.StoreUserInfo(context, email, keys.Encrypt(args[2]));
	return email == null ? 1 : 0;
}
var screen = Console.Out;
Console.SetOut(Console.Error);
try
{
	var device = Device.Boot();
	screen.WriteLine(device.Output);
	string line;
	while (!device.Finished && (line = Console.ReadLine()) != null && line.Trim() != "quit")
	{
		screen.WriteLine(device.Run(line));
		screen.Flush();
	}
	Host.Terminate();
	return 0;
}
catch (Exception e)
{
	screen.Flush();
	Console.Error.WriteLine("The app threw: " + e);
	return 1;
}

/// <summary>The device's work: boot the app, run a command, print the screen. Each screen ends with a blank line.</summary>
sealed class Device
{
	private int mIntents, mToasts, mFeedback;
	private readonly Dictionary<List<string>, int> mRecorded = new Dictionary<List<string>, int>();

	/// <summary>What boot showed: the launcher activity, then the screen once the start has settled.</summary>
	public string Output { get; private set; }
	public bool Finished => Host.Finished;

	public static Device Boot()
	{
		// The app's own home, as Android gives each app its folder: Personal is $HOME/Documents.
		Directory.CreateDirectory(Path.Combine(Host.DataDir, "Documents"));
		System.Environment.SetEnvironmentVariable("HOME", Host.DataDir);
		// And its own cache folder, which the app reaches as the temp path.
		System.Environment.SetEnvironmentVariable("TMPDIR", Host.Dir("cache"));
		Host.Prepare();
		var device = new Device();
		var boot = new StringBuilder();
		// Runs first among the work the start queues, so it prints the launcher before it hands over.
		new Handler(Looper.MainLooper).Post(() => boot.Append(device.Print()));
		Host.Start(typeof(Dalvinia.Droid.Resource).Assembly);
		Host.RunUntilIdle();
		boot.Append(device.Print());
		device.Output = boot.ToString();
		return device;
	}

	/// <summary>Runs one command, pumps the UI thread until idle, and returns the screen (after a "! " line if the
	/// command could not be done).</summary>
	public string Run(string command)
	{
		var note = Do(command.Trim());
		Host.RunUntilIdle();
		return (note == null ? "" : "! " + note + "\n") + Print();
	}

	private string Do(string command)
	{
		var parts = command.Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
		string verb = parts.Length > 0 ? parts[0] : "screen", arg = parts.Length > 1 ? parts[1].Trim() : "";
		var args = arg.Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
		switch (verb)
		{
			case "screen":
				return null;
			case "tap":
				var view = Host.Find(arg);
				return view == null ? "not on screen: " + arg : Host.TapLink(view, arg) || Host.Tap(view) ? null : "nothing took the tap";
			case "item":
				var list = FirstList();
				return list == null ? "no list on screen" : int.TryParse(arg, out var n) && Host.TapItem(list, n) ? null : "row " + arg + " took no tap";
			case "swipe":
				if (args.Length == 0 || (args[0] != "left" && args[0] != "right")) return "swipe <left|right> [row]";
				var target = args.Length > 1 && int.TryParse(args[1], out var row) ? Host.RowView(FirstList(), row) : Host.Screen;
				return target == null ? "no row " + args[1] : Host.Swipe(target, args[0] == "left") ? null : "nothing took the swipe";
			case "type":
				if (args.Length == 0) return "type <id-name> <text>";
				if (!(Host.Find(args[0]) is TextView field)) return "no text field " + args[0];
				Host.Type(field, args.Length > 1 ? args[1] : "");
				return null;
			case "back":
				Host.Back();
				return null;
			case "menu":
				if (arg.Length == 0) return "menu: " + MenuText();
				int id = arg == "home" ? Android.Resource.Id.Home : Host.IdOf(arg);
				return Host.SelectMenuItem(id) ? null : "menu item not taken: " + arg + " (menu: " + MenuText() + ")";
			case "dialog":
				return Host.PressDialogButton(arg) ? null : "no dialog button " + arg;
			case "wait":
				return Host.RunUntil(() => Host.ScreenText().Contains(arg), 20000) ? null : "timed out waiting for " + arg;
			default:
				return "unknown command: " + verb;
		}
	}

	/// <summary>The list that takes taps: the first shown list with an enabled row, else the first shown list.</summary>
	private static View FirstList()
	{
		var lists = Host.VisibleViews(Host.Screen).Where(v => v is AbsListView || v is RecyclerView).ToList();
		return lists.FirstOrDefault(v => !(v is AbsListView l) || l.Adapter != null && Enumerable.Range(0, l.Count).Any(l.Adapter.IsEnabled)) ?? lists.FirstOrDefault();
	}

	private static string MenuText()
	{
		var menu = Host.OptionsMenu();
		return string.Join(", ", Enumerable.Range(0, menu.Size()).Select(menu.GetItem).Where(i => i.IsVisible)
			.Select(i => Host.IdName(i.ItemId) + " \"" + i.TitleFormatted + "\""));
	}

	/// <summary>The screen, then the intents that left the app, toasts, feedback and analytics recorded since the last print.</summary>
	private string Print()
	{
		var sb = new StringBuilder(Host.ScreenText());
		for (; mIntents < Host.SentIntents.Count; mIntents++) sb.Append("intent> ").AppendLine(IntentText(Host.SentIntents[mIntents]));
		for (; mToasts < Host.Toasts.Count; mToasts++) sb.Append("toast> ").AppendLine(Host.Toasts[mToasts]);
		for (; mFeedback < Host.Feedback.Count; mFeedback++) sb.Append("feedback> ").AppendLine(Host.Feedback[mFeedback]);
		Recorded(sb, "Localytics", Com.Localytics.Android.Localytics.Received);
		Recorded(sb, "Adobe", Com.Adobe.Mobile.Analytics.Received);
		Recorded(sb, "AppsFlyer", Com.Appsflyer.AppsFlyerLib.Instance.Received);
		if (Host.Finished) sb.AppendLine("(the app has finished)");
		return sb.ToString();
	}

	private void Recorded(StringBuilder sb, string sdk, List<string> record)
	{
		lock (record)
		{
			mRecorded.TryGetValue(record, out var seen);
			for (; seen < record.Count; seen++) sb.Append("analytics> ").Append(sdk).Append(' ').AppendLine(record[seen]);
			mRecorded[record] = seen;
		}
	}

	private static string IntentText(Intent intent)
	{
		var sb = new StringBuilder(intent.Action ?? intent.Component?.ToString() ?? "intent");
		if (intent.Data != null) sb.Append(' ').Append(intent.Data);
		if (intent.Type != null) sb.Append(" type=").Append(intent.Type);
		foreach (var extra in intent.Extras)
			sb.Append(' ').Append(extra.Key).Append('=').Append(extra.Value switch
			{
				Intent inner => "(" + IntentText(inner) + ")",
				string[] values => string.Join(",", values),
				var value => Convert.ToString(value)
			});
		return sb.ToString();
	}
}

/// <summary>For tests: the device program in a process of its own, so each start is a new app process, pointed at
/// the server at apiUrl (DALVINIA_API_URL) and keeping the app's files in dataDir.</summary>
public sealed class DeviceProcess : IDisposable
{
	private readonly Process mProcess;
	private readonly StringBuilder mLog = new StringBuilder();

	private DeviceProcess(string dataDir, string apiUrl)
	{
		var start = new ProcessStartInfo("dotnet") { RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true };
		start.ArgumentList.Add(typeof(DeviceProcess).Assembly.Location);
		start.Environment["ANDROID_STANDIN_DATA"] = dataDir;
		start.Environment["DALVINIA_API_URL"] = apiUrl;
		mProcess = Process.Start(start);
		mProcess.ErrorDataReceived += (s, e) => { lock (mLog) mLog.AppendLine(e.Data); };
		mProcess.BeginErrorReadLine();
		Output = ReadScreen();
	}

	/// <summary>What the start showed: the launcher, then the screen once the start has settled.</summary>
	public string Output { get; }

	public static DeviceProcess Start(string dataDir, string apiUrl) { return new DeviceProcess(dataDir, apiUrl); }

	/// <summary>Leaves in dataDir the login an earlier version of the app kept (the --stored-login run).</summary>
	public static void StoreLogin(string dataDir, string email, string password)
	{
		var start = new ProcessStartInfo("dotnet") { RedirectStandardOutput = true, RedirectStandardError = true };
		foreach (var arg in new[] { typeof(DeviceProcess).Assembly.Location, "--stored-login", email, password }) start.ArgumentList.Add(arg);
		start.Environment["ANDROID_STANDIN_DATA"] = dataDir;
		using (var p = Process.Start(start))
		{
			var log = p.StandardError.ReadToEndAsync();
			p.WaitForExit();
			if (p.ExitCode != 0) throw new InvalidOperationException("--stored-login failed\n" + log.Result);
		}
	}

	/// <summary>Runs one device command and returns the screen it printed.</summary>
	public string Run(string command)
	{
		mProcess.StandardInput.WriteLine(command);
		mProcess.StandardInput.Flush();
		return ReadScreen();
	}

	private string ReadScreen()
	{
		var sb = new StringBuilder();
		string line;
		while ((line = mProcess.StandardOutput.ReadLine()) != null && line.Length > 0) sb.AppendLine(line);
		if (line != null) return sb.ToString();
		mProcess.WaitForExit();
		lock (mLog) throw new InvalidOperationException("The device stopped (exit code " + mProcess.ExitCode + ")\n" + sb + mLog);
	}

	public void Dispose()
	{
		mProcess.StandardInput.Close();
		if (!mProcess.WaitForExit(10000)) mProcess.Kill(true);
		mProcess.Dispose();
	}
}
