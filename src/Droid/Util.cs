using System;
using System.Text;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Media;
using Android.Net;
using Android.OS;
using Android.Util;
using Dalvinia.Analytics;
using Java.Util;
using String = System.String;

namespace Dalvinia.Droid
{
    /// <summary>
    /// Utility class.
    /// </summary>
    public class Util
    {
        /// <summary>
        /// Compares the ignore cases.
        /// </summary>
        /// <returns>The ignore cases.</returns>
        /// <param name="left">Left side.</param>
        /// <param name="right">Right side.</param>
        public static int CompareIgnoreCases(String left, String right)
        {
            // Culture-sensitive, case-insensitive comparison; used to sort book titles.
            return String.Compare(left, right, true);
        }

        /// <summary>
        /// Equalses the ignore cases.
        /// </summary>
        /// <returns><c>true</c>, if ignore cases was equalsed, <c>false</c> otherwise.</returns>
        /// <param name="left">Left.</param>
        /// <param name="right">Right.</param>
        public static bool EqualsIgnoreCases(String left, String right)
        {
            // Ordinal comparison, so the result does not depend on the device culture.
            return String.Equals(left, right, System.StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Convert a string to lower case.
        /// </summary>
        /// <returns>The lower.</returns>
        /// <param name="value">Value.</param>
        public static String ToLower(String value)
        {
            // Null and empty input both give null, never an empty string.
            return String.IsNullOrEmpty(value) ? null : value.ToLower();
        }

        /// <summary>
        /// Gets the name of the country from the country id.
        /// </summary>
        /// <returns>The country name.</returns>
        /// <param name="countryId">Country identifier.</param>
        public static String GetCountryName(String countryId)
        {
            // The locale is built with an empty language so only the country part is named, in the
            // device's display language.
            return String.IsNullOrEmpty(countryId) ? null : (new Locale("", countryId)).DisplayCountry;
        }

        /// <summary>
        /// sp值 转 px值，保证文字大小不变
        /// </summary>
        /// <param name="sp"></param>
        /// <param name="res"></param>
        /// <returns></returns>
        public static float SpToPx(int sp, Resources res)
        {
            // The result scales with the user's font size setting as well as density.
            return TypedValue.ApplyDimension(ComplexUnitType.Sp, sp, res.DisplayMetrics);
        }

        /// <summary>
        /// dp值 转 px值，保证尺寸大小不变
        /// </summary>
        /// <param name="dp"></param>
        /// <param name="res"></param>
        /// <returns></returns>
        public static float DpToPx(int dp, Resources res)
        {
            // Example: 16 dp on a density 2.0 screen gives 32 px.
            return TypedValue.ApplyDimension(ComplexUnitType.Dip, dp, res.DisplayMetrics);
        }

        /// <summary>
        /// 将字符串按Base64编码
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public static String Base64Encode(String str)
        {
            // Default flags add line breaks to long output, so the result may span several lines.
            return String.IsNullOrEmpty(str) ? null : Base64.EncodeToString(Encoding.UTF8.GetBytes(str), Base64Flags.Default);
        }

        /// <summary>
        /// Shows the eula.
        /// </summary>
        /// <param name="activity">Activity.</param>
        public static void ShowEula(MainActivity activity)
        {
            ShowWebViewFragment(activity, Resource.String.eula, "http://www.studyapp.example/eula/");
        }

        /// <summary>
        /// Shows the privacy policy.
        /// </summary>
        /// <param name="activity">Activity.</param>
        public static void ShowPrivacyPolicy(MainActivity activity)
        {
            ShowWebViewFragment(activity, Resource.String.privacy_policy, "http://www.studyapp.example/privacy-policy/");
        }

        /// <summary>
        /// Uses the MainActvity's showFragment method to show content in WebView of url.
        /// </summary>
        /// <param name="activity">Activity.</param>
        /// <param name="titleId">Title identifier.</param>
        /// <param name="url">URL.</param>
        public static void ShowWebViewFragment(MainActivity activity, int titleId, String url)
        {
            WebViewFragment fragment = new WebViewFragment();
            // A title id of 0 means no title and gives an empty string rather than a resource
            // lookup.
            fragment.SetTitle(titleId == 0 ? "" : activity.GetString(titleId));
            fragment.ShowUrl(url);
            // The second argument is false here and for the drawer screens alike.
            activity.ShowFragment(fragment, false);
        }

        /// <summary>
        /// Launch the web view activity.
        /// </summary>
        /// <param name="activity">Activity.</param>
        /// <param name="url">URL.</param>
        public static void LaunchWebView(Activity activity, String url)
        {
            // Hands the url to whatever app handles it; this throws if no app can view it.
            Intent intent = new Intent(Intent.ActionView, Android.Net.Uri.Parse(url));
            activity.StartActivity(intent);

            // Track a link opened event.
            DalviniaAnalytics.Track(new LinkOpenedEvent(url));
        }

        /// <summary>
        /// Sends email.
        /// </summary>
        /// <param name="activity">Activity.</param>
        public static void SendEmail(Activity activity)
        {
            String[] emailAccounts = { "support@studyapp.example" };
            // The app version in the subject lets support tell which build sent the mail.
            String subject = "Dalvinia Android " + activity.GetAppVersionName();

            var intent = new Intent(Intent.ActionSendto);
            // The mailto scheme limits the chooser to e-mail apps.
            intent.SetData(Android.Net.Uri.Parse("mailto:"));
            intent.PutExtra(Intent.ExtraEmail, emailAccounts);
            intent.PutExtra(Intent.ExtraSubject, subject);
            // Only starts the intent when some app can take it, so a device without mail does
            // nothing instead of crashing.
            if (intent.ResolveActivity(activity.PackageManager) != null)
                activity.StartActivity(intent);
        }

        public static void Close(Java.IO.ICloseable c)
        {
            try
            {
                // A null closable is ignored and a failing close is logged, never rethrown.
                if (c != null)
                    c.Close();
            }
            catch (System.Exception e)
            {
                Debugger.E("Close closable failed!", e);
            }
        }

        /// <summary>
        /// Gets the color.
        /// </summary>
        /// <returns>The color.</returns>
        /// <param name="context">Context, usually an activity.</param>
        /// <param name="resId">Resource identifier.</param>
        public static Color GetColor(Context context, int resId)
        {
            // The themed overload exists only from API 23; older devices use the unthemed call.
            return Build.VERSION.SdkInt >= BuildVersionCodes.M
                ? context.Resources.GetColor(resId, context.Theme)
                : context.Resources.GetColor(resId);
        }

        /// <summary>
        /// Gets the color state list.
        /// </summary>
        /// <returns>The color state list.</returns>
        /// <param name="context">Context, usually an activity.</param>
        /// <param name="resId">Resource identifier.</param>
        public static ColorStateList GetColorStateList(Context context, int resId)
        {
            // Same API 23 split as GetColor.
            return Build.VERSION.SdkInt >= BuildVersionCodes.M
                    ? context.Resources.GetColorStateList(resId, context.Theme)
                    : context.Resources.GetColorStateList(resId);
        }

        /// <summary>
        /// Gets the drawable.
        /// </summary>
        /// <returns>The drawable.</returns>
        /// <param name="context">Context, usually an activity.</param>
        /// <param name="res">Resource identifier.</param>
        public static Drawable GetDrawable(Context context, int res)
        {
            // The themed drawable overload exists from API 21.
            return Build.VERSION.SdkInt >= BuildVersionCodes.Lollipop
                ? context.Resources.GetDrawable(res, context.Theme)
                : context.Resources.GetDrawable(res);
        }
    }
}
