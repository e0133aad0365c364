// Stand-in for Android.Provider (MediaStore column names, Settings actions).
namespace Android.Provider
{
	public sealed partial class MediaStore : Java.Lang.Object
	{
		public sealed partial class Images : Java.Lang.Object
		{
			public sealed partial class Media : Java.Lang.Object
			{
				public static partial class InterfaceConsts
				{
					public const string Data = "_data";
				}
			}
		}
	}

	public sealed partial class Settings : Java.Lang.Object
	{
		public const string ActionLocationSourceSettings = "android.settings.LOCATION_SOURCE_SETTINGS";
	}
}
