/*
 * Paints a bitmap as a circle. The constructor puts the bitmap in a BitmapShader on an
 * anti-aliased paint, and Draw fills a circle in the drawable's bounds with that paint. Alpha and
 * the colour filter are applied to the same paint, and the intrinsic size is the bitmap's own
 * size.
 */
using System;
using Android.Graphics;
using Android.Graphics.Drawables;

namespace Dalvinia.Droid
{
    /// <summary>
    /// Draws a bitmap clipped to the largest circle centred in its bounds.
    /// </summary>
    public class RoundImageDrawable : Drawable
    {
        private Bitmap mBitmap;
        private Paint mPaint;

        public RoundImageDrawable(Bitmap bitmap)
        {
            mBitmap = bitmap;
            mPaint = new Paint(PaintFlags.AntiAlias);
            // The shader is not scaled, so the bitmap is drawn at its own size in canvas
            // coordinates. Clamp repeats the edge pixels wherever the circle extends past the
            // bitmap.
            mPaint.SetShader(new BitmapShader(bitmap, Shader.TileMode.Clamp, Shader.TileMode.Clamp));
        }

        public override void Draw(Canvas canvas)
        {
            RectF r = new RectF(base.Bounds);
            // The radius is half the shorter side. For example, 200 by 120 bounds give radius 60,
            // centred 100 across and 60 down within the bounds.
            float radius = Math.Min(r.Width(), r.Height()) / 2;
            canvas.DrawCircle(r.CenterX(), r.CenterY(), radius, mPaint);
        }

        public override int IntrinsicWidth
        {
            get { return mBitmap.Width; }
        }

        public override int IntrinsicHeight
        {
            get { return mBitmap.Height; }
        }

        public override void SetAlpha(int alpha)
        {
            mPaint.Alpha = alpha;
        }

        public override void SetColorFilter(ColorFilter cf)
        {
            mPaint.SetColorFilter(cf);
        }

        public override int Opacity
        {
            // Translucent, because the area outside the circle stays transparent.
            get { return (int)Format.Translucent; }
        }
    }
}
