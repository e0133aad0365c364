using Android.App;
using Android.Views;
using Android.Widget;
using Android.Content;

namespace Dalvinia.Droid
{
	/// <summary>
	/// Receives the id of the drawer item that was tapped.
	/// </summary>
	public delegate void ItemClickDelegate (long itemId);

	public enum DrawerItemIds
	{
		HOME, SETTINGS, INFO
	}
}
