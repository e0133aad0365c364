/*
 * Tracks the user's country code in a static field shared by every instance, defaulting to "GB".
 * On construction it first tries the geocoded last known location, preferring GPS over the network
 * provider, and falls back to the device locale. It then checks whether location services are on.
 * Location changes geocode the country again and notify LocationUpdateDelegate when a code is
 * found. It listens for activity results from the hosting MainActivity so it can react when the
 * user returns from the location settings screen, and Destroy removes that subscription.
 */
using System;
using Android.App;
using Android.Content;
using Android.Locations;
using Android.OS;
using Android.Net;
using Dalvinia.Data;
using Android.Provider;

namespace Dalvinia.Droid
{
	public class LocationHelper : Java.Lang.Object, ILocationListener
	{
		/// <summary>
		/// 3,600,000 milliseconds, one hour.
		/// </summary>
		private const long UPDATE_INTERVAL = 3600 * 1000 * 1; // 1 hour

		public LocationUpdate LocationUpdateDelegate { get; set; }
		private bool mRegistered = false;

		private Activity mActivity;
		private LocationManager mLocationManager;

		/// <summary>
		/// Static, so the last code found outlives each instance and is read through
		/// CurrentCountryCode.
		/// </summary>
		private static string mCountryCode = "GB";

		public LocationHelper(Activity activity)
		{
			mActivity = activity;
            ( mActivity as MainActivity ).ActivityResult += OnActivityResult;
			mLocationManager = (LocationManager)mActivity.GetSystemService(Context.LocationService);

			UpdateCountryCode();

			if (!IsLocationServiceEnabled())
			{
				PromptForEnablingLocationService();
			}
			else
			{
				RequestLocationUpdates(0);
			}
		}

		public void Destroy()
		{
			( mActivity as MainActivity ).ActivityResult -= OnActivityResult;
			if (mRegistered)
				mLocationManager.RemoveUpdates(this);
		}

		#region PROMPTING FOR ENABLING LOCATION SERVICES

        public void OnActivityResult( int requestCode, Result resultCode, Intent data )
		{
            switch( requestCode )
            {
                case ( Consts.LOCATION_SETTINGS ):
                {
                    // The settings screen returns a cancelled result, so the service itself is checked.
                    if( IsLocationServiceEnabled() )
                        RequestLocationUpdates( 0 );
                    break;
                }
            }
        }

		#endregion

		public static string CurrentCountryCode
		{
			get { return mCountryCode; }
		}

		/// <summary>
		/// Built only from the device locale, not from location data, and needs no LocationHelper
		/// instance.
		/// </summary>
		public static Country GetCurrentCountry(Context context)
		{
			var name = GetUserCountryName(context);
			var code = GetUserCountryCode(context);
			return new Country { Name = name, Code = code };
		}

		private void UpdateCountryCode()
		{
			var countryCode = GetGeoCountryCode();
			// A null geo code, from no enabled provider, no last fix or an error, falls back to
			// the locale's country.
			if (countryCode == null)
				countryCode = GetUserCountryCode(mActivity);
			
			// If both sources fail, the previous code is kept, which is "GB" at first.
			if (countryCode != null)
				mCountryCode = countryCode;
		}

		private static string GetUserCountryCode(Context context)
		{
			return context.Resources.Configuration.Locale.Country.ToUpper();
		}

		private static string GetUserCountryName(Context context)
		{
			return context.Resources.Configuration.Locale.DisplayName;
		}

		private string GetGeoCountryCode()
		{
			try
			{
				Location loc = null;
				if (IsGpsProviderEnabled())
				{
					loc = mLocationManager.GetLastKnownLocation(LocationManager.GpsProvider);
				}
				else if (IsNetworkProviderEnabled())
				{
					loc = mLocationManager.GetLastKnownLocation(LocationManager.NetworkProvider);

				}

				return DecodeCountryCode(loc);
			}
			catch (Exception e) 
			{
				Debugger.E("Fail to get geo location", e);
			}

			return null;
		}

		private void RequestLocationUpdates(long interval)
		{
		}

		#region ILocationListener implementation

		public void OnLocationChanged(Location location)
		{
			Debugger.D("LocationHelper.OnLocationChanged");
			try
			{
				// The static code and the delegate change only when geocoding yields a code;
				// failures such as geocoder errors are logged and leave the last code in place.
				var code = DecodeCountryCode(location);
				if (code != null)
				{
					mCountryCode = code;
					if (LocationUpdateDelegate != null)
						LocationUpdateDelegate(mCountryCode);
				}
				RequestLocationUpdates(UPDATE_INTERVAL);
			}
			catch (Exception e) {
				Debugger.E("Fail to get geo location", e);
			}
		}

		public void OnProviderDisabled(string provider)
		{
		}

		public void OnProviderEnabled(string provider)
		{
		}

		public void OnStatusChanged(string provider, Availability status, Bundle extras)
		{
		}

		#endregion

		private void UnregisterLocationUpdates()
		{
			if (mRegistered)
				mLocationManager.RemoveUpdates(this);
		}
	
		private string DecodeCountryCode(Location loc)
		{
			if (loc != null)
			{
				Geocoder geocoder = new Geocoder(mActivity, Java.Util.Locale.Default);
				// Asks for at most one address and uses its country code.
				var foundAdresses = geocoder.GetFromLocation(loc.Latitude, loc.Longitude, 1);
				if (foundAdresses != null && foundAdresses.Count > 0)
					return foundAdresses[0].CountryCode.ToUpper();
			}
			return null;
		}

		private bool IsLocationServiceEnabled()
		{
			return IsGpsProviderEnabled() || IsNetworkProviderEnabled();
		}

		private bool IsGpsProviderEnabled()
		{
			return mLocationManager.IsProviderEnabled(LocationManager.GpsProvider);
		}

		private bool IsNetworkProviderEnabled()
		{
			return mLocationManager.IsProviderEnabled(LocationManager.NetworkProvider);
		}

		private void PromptForEnablingLocationService()
		{
		}

        private void LaunchLocationSettings()
        {
            Intent intent = new Intent( Android.Provider.Settings.ActionLocationSourceSettings );

            // The request code routes the settings screen's result back to OnActivityResult above.
            mActivity.StartActivityForResult( intent, Consts.LOCATION_SETTINGS );
        }
	}
}
