// Stand-in for Android.Database (ICursor, the rows a content query returns).
namespace Android.Database
{
	public partial interface ICursor : Java.IO.ICloseable
	{
		bool MoveToFirst();
		string GetString(int columnIndex);
	}
}
