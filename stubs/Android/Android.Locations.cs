// Stand-in for Android.Locations (LocationManager, Geocoder): this host has no location providers and no geocoder.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.OS;

namespace Android.Locations
{
	public enum Availability { OutOfService = 0, TemporarilyUnavailable = 1, Available = 2 }

	public partial interface ILocationListener
	{
		void OnLocationChanged(Location location);
		void OnProviderDisabled(string provider);
		void OnProviderEnabled(string provider);
		void OnStatusChanged(string provider, Availability status, Bundle extras);
	}

	public partial class Location : Java.Lang.Object
	{
		public double Latitude { get; set; }
		public double Longitude { get; set; }
	}

	public partial class LocationManager : Java.Lang.Object
	{
		public const string GpsProvider = "gps";
		public const string NetworkProvider = "network";

		/// <summary>
		/// Every provider reads as disabled and GetLastKnownLocation gives null, unlike a device
		/// with GPS or network location.
		/// </summary>
		public bool IsProviderEnabled(string provider) { return false; }
		public Location GetLastKnownLocation(string provider) { return null; }
		public void RemoveUpdates(ILocationListener listener) { }
	}

	public partial class Address : Java.Lang.Object
	{
		public string CountryCode { get; set; }
	}

	public sealed partial class Geocoder : Java.Lang.Object
	{
		public Geocoder(Context context, Java.Util.Locale locale) { }

		public IList<Address> GetFromLocation(double latitude, double longitude, int maxResults) { return new List<Address>(); }
	}
}
