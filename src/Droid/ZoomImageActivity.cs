/*
 * Shows one image file full-screen until the user taps Done. The caller puts the file path in the
 * intent under IMAGE_PATH. OnCreate loads that file with Picasso into the Image view and gives the
 * Done view a text drawable from GenerateDoneTextDrawable; its click handler finishes the
 * activity.
 */
using System;
using Android.App;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Support.V7.App;
using Android.Views;
using Android.Widget;
using Java.IO;
using Square.Picasso;

namespace Dalvinia.Droid
{
    [Activity(Label = "@string/app_name",
        MainLauncher = false,
        Icon = "@drawable/ic_app",
        Theme = "@style/AppTheme.FullScreen",
        ScreenOrientation = ScreenOrientation.Portrait,
        WindowSoftInputMode = SoftInput.AdjustResize)]
    public class ZoomImageActivity : AppCompatActivity
    {
        /// <summary>
        /// Intent extra key under which the caller supplies the image file path.
        /// </summary>
        public static readonly string IMAGE_PATH = "image_path";

        private static readonly int MAX_IMAGE_SIZE = 2000;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.ZoomImage);


            var image = FindViewById<ImageView>(Resource.Id.Image);
            string path = Intent.GetStringExtra(IMAGE_PATH);
            // CenterInside keeps the aspect ratio within the 2000x2000 box and OnlyScaleDown never
            // enlarges, so 4000x3000 becomes 2000x1500 while 800x600 stays as is.
            Picasso.With(this).Load(new File(path)).Resize(MAX_IMAGE_SIZE, MAX_IMAGE_SIZE).CenterInside().OnlyScaleDown().Into(image);

            var buttonDone = FindViewById<ImageView>(Resource.Id.Done);
            buttonDone.SetImageDrawable(GenerateDoneTextDrawable());

            buttonDone.SetClick((s, e) =>
            {
                Finish();
            });
        }

        /// <summary>
        /// Renders the localized Done label in white, sized by the large drawable-text height
        /// dimension.
        /// </summary>
        private TextDrawable GenerateDoneTextDrawable()
        {
            string done = GetString(Resource.String.profile_done);

            var desiredColor = Util.GetColor(this, Resource.Color.color_text_white);
            var size = Resources.GetDimensionPixelSize(Resource.Dimension.drawable_text_large_height);
            int padding = Resources.GetDimensionPixelSize(Resource.Dimension.drawable_text_large_width);
            return new TextDrawable(Resources, done, desiredColor, size, padding);
        }
    }
}
