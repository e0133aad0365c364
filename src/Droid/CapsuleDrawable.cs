/*
 * Draws a pill-shaped background that fills its bounds, with an optional border in a separate
 * colour, reusing one anti-aliased Paint for the fill and border passes.
 */
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;

namespace Dalvinia.Droid
{
	public class CapsuleDrawable : Drawable
	{
		private Paint mPaint;
		private Color mFillColor;
		private Color mBorderColor;
		private int mBorderSize;

		public CapsuleDrawable(Color fillColor, Color borderColor, int borderSize = 0)
		{
			mFillColor = fillColor;
			mBorderColor = borderColor;
			mBorderSize = borderSize;
			mPaint = new Paint(PaintFlags.AntiAlias);
		}

		public override void Draw(Canvas canvas)
		{
			RectF r = new RectF(base.Bounds);
			// Using half the height as the corner radius makes the short ends fully round.
			float radius = r.Height() / 2;
			mPaint.SetStyle(Paint.Style.Fill);

			// fill background
			mPaint.Color = mFillColor;
			canvas.DrawRoundRect(r, radius, radius, mPaint);

			// Example: bounds 40 high with a border of 4 give a radius of 20 and a rect inset by 2
			// on each side, so the stroke stays inside the bounds.
			if (mBorderSize > 0)
			{
				// draw border
				float halfBorderSize = mBorderSize / 2.0f;
				r.Inset(halfBorderSize, halfBorderSize);
				mPaint.StrokeWidth = mBorderSize;
				mPaint.SetStyle(Paint.Style.Stroke);
				mPaint.Color = mBorderColor;
				canvas.DrawRoundRect(r, radius, radius, mPaint);
			}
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
			get { return (int)Format.Translucent; }
		}
	}
}
