/*
 * Saves, reads and clears two strings, the email and the password, in the app's default
 * SharedPreferences under the keys "email" and "password". Values are stored exactly as passed in.
 * LoadStoredUserInfo yields null for a key that was never written or has been cleared.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Widget;
using Dalvinia.Data;
using Java.Security;
using Java.Security.Spec;
using Object = Java.Lang.Object;

namespace Dalvinia.Droid
{
    public static class UserExtensions
    {
        public static void LoadStoredUserInfo(Context context, out string encryptedEmail, out string encryptedPassword)
        {
            ISharedPreferences prefs = Android.Preferences.PreferenceManager.GetDefaultSharedPreferences(context);
            encryptedEmail = prefs.GetString("email", null);
            encryptedPassword = prefs.GetString("password", null);
        }

        public static void StoreUserInfo(Context context, string encryptedEmail, string encryptedPassword)
        {
            ISharedPreferences prefs = Android.Preferences.PreferenceManager.GetDefaultSharedPreferences(context);
            ISharedPreferencesEditor edit = prefs.Edit();
            edit.PutString("email", encryptedEmail);
            edit.PutString("password", encryptedPassword);
            // Apply updates the in-memory preferences immediately and writes to disk in the
            // background, so a read straight afterwards already sees the new values.
            edit.Apply();
        }

        public static void ClearUserInfo(Context context)
        {
            ISharedPreferences prefs = Android.Preferences.PreferenceManager.GetDefaultSharedPreferences(context);
            ISharedPreferencesEditor edit = prefs.Edit();
            // Putting null removes the key, so a later LoadStoredUserInfo returns null for both
            // values.
            edit.PutString("email", null);
            edit.PutString("password", null);
            edit.Apply();
        }
    }
}
