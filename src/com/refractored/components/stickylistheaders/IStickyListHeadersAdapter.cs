/*
 * Extends a standard list adapter with a header view and a header id for each item position, so
 * items with the same id can share one header.
 */
using Android.OS;
using Android.Views;
using Android.Widget;
using Android.Database;
using Java.Lang;
using Android.Runtime;

namespace com.refractored.components.stickylistheaders
{
	public interface IStickyListHeadersAdapter : IListAdapter
	{
		View GetHeaderView(int position, View convertView, ViewGroup parent);

		long GetHeaderId(int position);
	}
}
