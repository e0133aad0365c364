/*
 * Declares callback signatures for activity results, arrow and avatar taps, a country-code
 * location update, progress carrying an int sec, and a timeout.
 */
using Android.App;
using Android.Content;

namespace Dalvinia.Droid
{
	public delegate void ActivityResultDelegate (int requestCode, Result resultCode, Intent data);

	public delegate void ArrowClickDelegate ();

	public delegate void AvatarClickDelegate ();

	public delegate void LocationUpdate (string countryCode);

	public delegate void ProgressDelegate (int sec);

	public delegate void TimeOutDelegate ();
}
