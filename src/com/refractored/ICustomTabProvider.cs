/*
 * Supplies a custom view for the tab at a given position inside its parent.
 */
using Android.Views;

namespace com.refractored
{
	public interface ICustomTabProvider
	{
		View GetCustomTabView(ViewGroup parent, int position);
	}
}
