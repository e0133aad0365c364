// Stand-in for Android.Net (Uri, ConnectivityManager, NetworkInfo): connectivity is the host's.
using System;
using System.Net.NetworkInformation;

namespace Android.Net
{
	public partial class Uri : Java.Lang.Object
	{
		private readonly string uriString;

		private Uri(string uriString) { this.uriString = uriString; }

		public static Uri Parse(string uriString) { return new Uri(uriString); }

		public static Uri FromFile(Java.IO.File file) { return new Uri(new System.Uri(file.AbsolutePath).AbsoluteUri); }

		public override string ToString() { return uriString; }
	}

	public partial class ConnectivityManager : Java.Lang.Object
	{
		public NetworkInfo ActiveNetworkInfo
		{
			get { return NetworkInterface.GetIsNetworkAvailable() ? new NetworkInfo() : null; }
		}
	}

	public partial class NetworkInfo : Java.Lang.Object
	{
		/// <summary>
		/// Always true here; Android reports whether this network is actually connected.
		/// </summary>
		public bool IsConnectedOrConnecting { get { return true; } }
	}
}
