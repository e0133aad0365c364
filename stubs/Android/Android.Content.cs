// Stand-in for Android.Content (Context, Intent, receivers, shared preferences, dialog interfaces), Android.Content.PM, Android.Preferences and Android.Resource.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.Json;
using Android.App;
using Android.Content.PM;
using Android.Content.Res;
using Android.OS;

namespace Android.Content
{
	public abstract partial class Context : Java.Lang.Object
	{
		public const string VibratorService = "vibrator";
		public const string LocationService = "location";
		public const string ConnectivityService = "connectivity";
		public const string LayoutInflaterService = "layout_inflater";
		public const string InputMethodService = "input_method";

		private readonly Dictionary<string, Java.Lang.Object> mServices = new Dictionary<string, Java.Lang.Object>();

		public virtual Resources Resources => Host.Resources;
		public virtual Resources.Theme Theme => Resources.DefaultTheme;
		public virtual Context ApplicationContext => (Context)Host.Application ?? this;
		public virtual string PackageName => Host.Package.PackageName;
		public virtual PackageManager PackageManager => Host.Package;
		public virtual ApplicationInfo ApplicationInfo => Host.Package.AppInfo;
		public virtual ContentResolver ContentResolver { get; } = new ContentResolver();
		public virtual Java.IO.File FilesDir => new Java.IO.File(Host.Dir("files"));
		public virtual Java.IO.File CacheDir => new Java.IO.File(Host.Dir("cache"));

		public string GetString(int resId) { return Resources.GetString(resId); }
		public string GetString(int resId, params object[] formatArgs) { return Resources.GetString(resId, formatArgs); }
		public string GetText(int resId) { return Resources.GetText(resId); }

		/// <summary>Services are made once per context; platform services are found by type name.</summary>
		public virtual Java.Lang.Object GetSystemService(string name)
		{
			lock (mServices)
			{
				if (mServices.TryGetValue(name, out var service)) return service;
				switch (name)
				{
					case VibratorService: service = new Vibrator(); break;
					case LayoutInflaterService: service = Android.Views.LayoutInflater.From(this); break;
					case InputMethodService: service = new Android.Views.InputMethods.InputMethodManager(); break;
					case LocationService: service = CreateService("Android.Locations.LocationManager"); break;
					case ConnectivityService: service = CreateService("Android.Net.ConnectivityManager"); break;
				}
				if (service != null) mServices[name] = service;
				return service;
			}
		}

		private Java.Lang.Object CreateService(string typeName)
		{
			var type = typeof(Context).Assembly.GetType(typeName);
			if (type == null) return null;
			const BindingFlags any = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
			var withContext = type.GetConstructor(any, null, new[] { typeof(Context) }, null);
			if (withContext != null) return (Java.Lang.Object)withContext.Invoke(new object[] { this });
			return (Java.Lang.Object)Activator.CreateInstance(type, true);
		}

		public virtual void StartActivity(Intent intent) { Host.StartActivity(this, intent, -1); }
		public void StartActivity(Type activityType) { StartActivity(new Intent(this, activityType)); }

		public ISharedPreferences GetSharedPreferences(string name, FileCreationMode mode) { return SharedPreferences.Get(name); }

		public Intent RegisterReceiver(BroadcastReceiver receiver, IntentFilter filter)
		{
			Host.Receivers.Add(Tuple.Create(receiver, filter));
			// No sticky broadcasts are kept, so this always gives null, whereas Android returns
			// the current sticky intent that matches the filter.
			return null;
		}

		public void UnregisterReceiver(BroadcastReceiver receiver)
		{
			if (Host.Receivers.RemoveAll(r => r.Item1 == receiver) == 0)
				throw new ArgumentException("Receiver not registered: " + receiver);
		}

		public void SendBroadcast(Intent intent) { Host.SendBroadcast(intent); }
	}

	public partial class ContextWrapper : Context
	{
		public ContextWrapper() { }
	}

	public enum FileCreationMode { Private = 0, Append = 32768 }

	[Flags]
	public enum ActivityFlags { NewTask = 0x10000000, ClearTop = 0x4000000, SingleTop = 0x20000000, NoHistory = 0x40000000, ClearTask = 0x8000 }

	public sealed partial class ComponentName : Java.Lang.Object
	{
		public ComponentName(string pkg, string cls) { PackageName = pkg; ClassName = cls; }
		public string PackageName { get; }
		public string ClassName { get; }
		public override string ToString() { return PackageName + "/" + ClassName; }
	}

	public partial class Intent : Java.Lang.Object
	{
		public const string ActionMain = "android.intent.action.MAIN";
		public const string ActionView = "android.intent.action.VIEW";
		public const string ActionSend = "android.intent.action.SEND";
		public const string ActionSendto = "android.intent.action.SENDTO";
		public const string ActionChooser = "android.intent.action.CHOOSER";
		public const string ExtraText = "android.intent.extra.TEXT";
		public const string ExtraSubject = "android.intent.extra.SUBJECT";
		public const string ExtraEmail = "android.intent.extra.EMAIL";
		public const string ExtraIntent = "android.intent.extra.INTENT";
		public const string ExtraTitle = "android.intent.extra.TITLE";

		private readonly Dictionary<string, object> mExtras = new Dictionary<string, object>();

		public Intent() { }
		public Intent(string action) { Action = action; }
		public Intent(string action, Android.Net.Uri uri) { Action = action; Data = uri; }
		public Intent(Context packageContext, Type type) { ComponentType = type; Component = new ComponentName(Host.Package.PackageName, type.FullName); }

		public string Action { get; set; }
		public Android.Net.Uri Data { get; set; }
		public string Type { get; set; }
		public ActivityFlags Flags { get; set; }
		public ComponentName Component { get; private set; }
		/// <summary>The app class named by this intent; null for intents that leave the app.</summary>
		public Type ComponentType { get; private set; }
		public IDictionary<string, object> Extras => mExtras;

		public Intent SetAction(string action) { Action = action; return this; }
		public Intent SetData(Android.Net.Uri data) { Data = data; return this; }
		public Intent SetType(string type) { Type = type; return this; }
		public Intent SetFlags(ActivityFlags flags) { Flags = flags; return this; }
		public Intent AddFlags(ActivityFlags flags) { Flags |= flags; return this; }

		public Intent PutExtra(string name, string value) { mExtras[name] = value; return this; }
		public Intent PutExtra(string name, string[] value) { mExtras[name] = value; return this; }
		public Intent PutExtra(string name, int value) { mExtras[name] = value; return this; }
		public Intent PutExtra(string name, long value) { mExtras[name] = value; return this; }
		public Intent PutExtra(string name, bool value) { mExtras[name] = value; return this; }
		public Intent PutExtra(string name, Intent value) { mExtras[name] = value; return this; }

		public bool HasExtra(string name) { return mExtras.ContainsKey(name); }
		public string GetStringExtra(string name) { return mExtras.TryGetValue(name, out var v) ? v as string : null; }
		public string[] GetStringArrayExtra(string name) { return mExtras.TryGetValue(name, out var v) ? v as string[] : null; }
		public int GetIntExtra(string name, int defaultValue) { return mExtras.TryGetValue(name, out var v) && v is int i ? i : defaultValue; }
		public long GetLongExtra(string name, long defaultValue) { return mExtras.TryGetValue(name, out var v) && v is long l ? l : defaultValue; }
		public bool GetBooleanExtra(string name, bool defaultValue) { return mExtras.TryGetValue(name, out var v) && v is bool b ? b : defaultValue; }

		public static Intent CreateChooser(Intent target, string title)
		{
			var chooser = new Intent(ActionChooser);
			chooser.PutExtra(ExtraIntent, target);
			if (title != null) chooser.PutExtra(ExtraTitle, title);
			return chooser;
		}

		/// <summary>The stand-in device has a browser, a mail app and a share target for every action.</summary>
		public ComponentName ResolveActivity(PackageManager pm)
		{
			if (ComponentType != null) return Component;
			return Action != null ? new ComponentName("android", Action) : null;
		}

		public override string ToString()
		{
			var sb = new StringBuilder("Intent {");
			if (Action != null) sb.Append(" act=").Append(Action);
			if (Data != null) sb.Append(" dat=").Append(Data);
			if (Type != null) sb.Append(" typ=").Append(Type);
			if (Component != null) sb.Append(" cmp=").Append(Component);
			foreach (var e in mExtras)
				sb.Append(' ').Append(e.Key).Append('=').Append(e.Value is string[] a ? "[" + string.Join(", ", a) + "]" : e.Value);
			return sb.Append(" }").ToString();
		}
	}

	public partial class IntentFilter : Java.Lang.Object
	{
		internal readonly List<string> Actions = new List<string>();
		public IntentFilter() { }
		public IntentFilter(string action) { AddAction(action); }
		public void AddAction(string action) { Actions.Add(action); }
		public bool HasAction(string action) { return Actions.Contains(action); }
	}

	public abstract partial class BroadcastReceiver : Java.Lang.Object
	{
		public abstract void OnReceive(Context context, Intent intent);
	}

	/// <summary>No content providers are installed: queries find nothing; file URIs open the file.</summary>
	public partial class ContentResolver : Java.Lang.Object
	{
		public Android.Database.ICursor Query(Android.Net.Uri uri, string[] projection, string selection, string[] selectionArgs, string sortOrder)
		{
			return null;
		}

		public Stream OpenInputStream(Android.Net.Uri uri)
		{
			var parsed = new System.Uri(uri.ToString());
			if (parsed.IsFile) return File.OpenRead(parsed.LocalPath);
			throw new FileNotFoundException("No content provider: " + uri);
		}
	}

	public partial interface IDialogInterface
	{
		void Cancel();
		void Dismiss();
	}

	public partial class DialogClickEventArgs : EventArgs
	{
		public DialogClickEventArgs(int which) { Which = which; }
		public int Which { get; }
	}

	public partial interface ISharedPreferences
	{
		IDictionary<string, object> All { get; }
		bool Contains(string key);
		ISharedPreferencesEditor Edit();
		bool GetBoolean(string key, bool defValue);
		float GetFloat(string key, float defValue);
		int GetInt(string key, int defValue);
		long GetLong(string key, long defValue);
		string GetString(string key, string defValue);
	}

	public partial interface ISharedPreferencesEditor
	{
		void Apply();
		ISharedPreferencesEditor Clear();
		bool Commit();
		ISharedPreferencesEditor PutBoolean(string key, bool value);
		ISharedPreferencesEditor PutFloat(string key, float value);
		ISharedPreferencesEditor PutInt(string key, int value);
		ISharedPreferencesEditor PutLong(string key, long value);
		ISharedPreferencesEditor PutString(string key, string value);
		ISharedPreferencesEditor Remove(string key);
	}

	/// <summary>One instance per name, kept as JSON in the host's shared_prefs folder.</summary>
	internal sealed class SharedPreferences : Java.Lang.Object, ISharedPreferences
	{
		private static readonly Dictionary<string, SharedPreferences> sAll = new Dictionary<string, SharedPreferences>();
		private readonly string mFile;
		private readonly Dictionary<string, object> mValues = new Dictionary<string, object>();

		internal static SharedPreferences Get(string name)
		{
			lock (sAll)
			{
				if (!sAll.TryGetValue(name, out var prefs))
					sAll[name] = prefs = new SharedPreferences(Path.Combine(Host.Dir("shared_prefs"), name + ".json"));
				return prefs;
			}
		}

		/// <summary>Forgets the loaded instances so the next Get reads the files again (a new process).</summary>
		internal static void Reset() { lock (sAll) sAll.Clear(); }

		private SharedPreferences(string file)
		{
			mFile = file;
			if (!File.Exists(file)) return;
			using (var doc = JsonDocument.Parse(File.ReadAllText(file)))
				foreach (var p in doc.RootElement.EnumerateObject())
				{
					var v = p.Value.GetProperty("v");
					switch (p.Value.GetProperty("t").GetString())
					{
						case "s": mValues[p.Name] = v.GetString(); break;
						case "i": mValues[p.Name] = v.GetInt32(); break;
						case "l": mValues[p.Name] = v.GetInt64(); break;
						case "f": mValues[p.Name] = v.GetSingle(); break;
						case "b": mValues[p.Name] = v.GetBoolean(); break;
					}
				}
		}

		private T Read<T>(string key, T defValue)
		{
			lock (mValues) return mValues.TryGetValue(key, out var v) ? (T)v : defValue;
		}

		public IDictionary<string, object> All { get { lock (mValues) return new Dictionary<string, object>(mValues); } }
		public bool Contains(string key) { lock (mValues) return mValues.ContainsKey(key); }
		public bool GetBoolean(string key, bool defValue) { return Read(key, defValue); }
		public float GetFloat(string key, float defValue) { return Read(key, defValue); }
		public int GetInt(string key, int defValue) { return Read(key, defValue); }
		public long GetLong(string key, long defValue) { return Read(key, defValue); }
		public string GetString(string key, string defValue) { return Read(key, defValue); }
		public ISharedPreferencesEditor Edit() { return new Editor(this); }

		private void Write(Dictionary<string, object> changes, bool clear)
		{
			lock (mValues)
			{
				if (clear) mValues.Clear();
				foreach (var c in changes)
					if (c.Value == null) mValues.Remove(c.Key);
					else mValues[c.Key] = c.Value;
				var json = new Dictionary<string, object>();
				foreach (var v in mValues)
				{
					string t = v.Value is string ? "s" : v.Value is int ? "i" : v.Value is long ? "l" : v.Value is float ? "f" : "b";
					json[v.Key] = new Dictionary<string, object> { { "t", t }, { "v", v.Value } };
				}
				File.WriteAllText(mFile, JsonSerializer.Serialize(json));
			}
		}

		private sealed class Editor : Java.Lang.Object, ISharedPreferencesEditor
		{
			private readonly SharedPreferences mPrefs;
			private readonly Dictionary<string, object> mChanges = new Dictionary<string, object>();
			private bool mClear;
			public Editor(SharedPreferences prefs) { mPrefs = prefs; }
			private ISharedPreferencesEditor Put(string key, object value) { mChanges[key] = value; return this; }
			public ISharedPreferencesEditor PutBoolean(string key, bool value) { return Put(key, value); }
			public ISharedPreferencesEditor PutFloat(string key, float value) { return Put(key, value); }
			public ISharedPreferencesEditor PutInt(string key, int value) { return Put(key, value); }
			public ISharedPreferencesEditor PutLong(string key, long value) { return Put(key, value); }
			public ISharedPreferencesEditor PutString(string key, string value) { return Put(key, value); }
			public ISharedPreferencesEditor Remove(string key) { return Put(key, null); }
			public ISharedPreferencesEditor Clear() { mClear = true; return this; }
			/// <summary>
			/// Always reports true; a failed file write throws out of Write instead of giving false
			/// as Android's commit does.
			/// </summary>
			public bool Commit() { mPrefs.Write(mChanges, mClear); return true; }
			/// <summary>
			/// Writes the file before returning, just as Commit does, unlike Android, where apply
			/// updates memory at once and writes to disk in the background.
			/// </summary>
			public void Apply() { Commit(); }
		}
	}
}

namespace Android.Preferences
{
	public static partial class PreferenceManager
	{
		public static Android.Content.ISharedPreferences GetDefaultSharedPreferences(Android.Content.Context context)
		{
			return Android.Content.SharedPreferences.Get(context.PackageName + "_preferences");
		}
	}
}

namespace Android.Content.PM
{
	public enum ScreenOrientation { Unspecified = -1, Landscape = 0, Portrait = 1, Sensor = 4 }

	[Flags]
	public enum PackageInfoFlags { Activities = 1, MetaData = 128 }

	public partial class ApplicationInfo : Java.Lang.Object
	{
		public string DataDir { get; internal set; }
		public string PackageName { get; internal set; }
	}

	public partial class PackageInfo : Java.Lang.Object
	{
		public string PackageName { get; internal set; }
		public string VersionName { get; internal set; }
		public int VersionCode { get; internal set; }
	}

	/// <summary>Knows the one installed app: its package name and version come from AndroidManifest.xml
	/// beside the app (or in Properties/ or Resources/ there), else from the app assembly.</summary>
	public partial class PackageManager : Java.Lang.Object
	{
		public const string FeatureCamera = "android.hardware.camera";

		public sealed partial class NameNotFoundException : Exception
		{
			public NameNotFoundException(string name) : base(name) { }
		}

		internal string PackageName = "app";
		internal PackageInfo Info = new PackageInfo();
		internal ApplicationInfo AppInfo = new ApplicationInfo();

		internal void Load(Assembly app)
		{
			var name = app?.GetName();
			PackageName = name?.Name?.ToLowerInvariant() ?? "app";
			string versionName = name?.Version?.ToString(2) ?? "1.0";
			int versionCode = 1;
			foreach (var dir in new[] { AppContext.BaseDirectory, Path.Combine(AppContext.BaseDirectory, "Properties"), Host.ResourcesDir })
			{
				var file = Path.Combine(dir ?? "", "AndroidManifest.xml");
				if (!File.Exists(file)) continue;
				var root = System.Xml.Linq.XElement.Load(file);
				System.Xml.Linq.XNamespace android = "http://schemas.android.com/apk/res/android";
				PackageName = (string)root.Attribute("package") ?? PackageName;
				versionName = (string)root.Attribute(android + "versionName") ?? versionName;
				int.TryParse((string)root.Attribute(android + "versionCode"), out versionCode);
				break;
			}
			Info = new PackageInfo { PackageName = PackageName, VersionName = versionName, VersionCode = versionCode };
			AppInfo = new ApplicationInfo { PackageName = PackageName, DataDir = Host.Dir("") };
		}

		public PackageInfo GetPackageInfo(string packageName, PackageInfoFlags flags)
		{
			if (packageName != PackageName) throw new NameNotFoundException(packageName);
			return Info;
		}

		/// <summary>The stand-in device has no camera.</summary>
		public bool HasSystemFeature(string name) { return false; }
	}
}

namespace Android
{
	/// <summary>Framework resource ids.</summary>
	public sealed partial class Resource
	{
		public sealed partial class String
		{
			public const int Cancel = 17039360;
			public const int Ok = 17039370;
		}

		public sealed partial class Id
		{
			public const int Content = 16908290;
			public const int Home = 16908332;
		}
	}
}
