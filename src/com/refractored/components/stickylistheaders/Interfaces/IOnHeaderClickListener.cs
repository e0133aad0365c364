/*
 * Declares two header-click callbacks. The adapter-level one passes the header, item position and
 * header id. The list-level one also passes the list and whether the header is currently sticky.
 */
using Android.Views;

namespace com.refractored.components.stickylistheaders.Interfaces
{
	public interface IOnHeaderAdapterClickListener
	{
		void OnHeaderClick(View header, int itemPosition, long headerId);
	}

	public interface IOnHeaderListClickListener
	{
		void OnHeaderClick(StickyListHeadersListView listView, View header, int itemPosition, long headerId, bool currentlySticky);
	}
}
