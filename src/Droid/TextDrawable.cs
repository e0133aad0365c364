/*
 * Draws text centred inside a pill-shaped outline sized to fit it. The constructor converts the dp
 * constants to pixels, measures the text and fixes the intrinsic size. Draw strokes the outline
 * from that size and draws the text at the centre of the bounds, restoring the paint's stroke
 * settings between the two passes.
 */
using System;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Views;
using Android.Widget;

namespace Dalvinia.Droid
{
	public class TextDrawable : Drawable
	{
		private const int BORDER_WIDTH_IN_DB = 1;
		private const int MARGIN_TOP_BOTTOM_IN_DB = 2;
		private const int MARGIN_LEFT_RIGHT_IN_DB = 10;

		private Paint mPaint;
		private string mText;
		private float mIntrinsicWidth;
		private float mIntrinsicHeight;

		private float mBorderSize;
		private float mHalfBorderSize;
		private float mMarginTopBottom;
		private float mMarginLeftRight;
		private int mMinWidth;

		public TextDrawable(Resources res, string text, Color color, int textSizeInPx, int minWidthInPx)
		{
			mText = text;
			mMinWidth = minWidthInPx;

			mPaint = new Paint(PaintFlags.AntiAlias);
			mPaint.Color = color;
			mPaint.TextAlign = Paint.Align.Center;
			mPaint.TextSize = textSizeInPx;

			mBorderSize = Util.DpToPx(BORDER_WIDTH_IN_DB, res);
			mHalfBorderSize = mBorderSize / 2.0f;

			mMarginTopBottom = Util.DpToPx(MARGIN_TOP_BOTTOM_IN_DB, res);
			mMarginLeftRight = Util.DpToPx(MARGIN_LEFT_RIGHT_IN_DB, res);

			// Example: 50 px of text with a 2 px border and 20 px side margins gives 50 + 2 × 22 =
			// 94, which is then raised to the minimum width if that is larger, such as 120.
			mIntrinsicWidth = mPaint.MeasureText(mText, 0, mText.Length) + 2 * (mBorderSize + mMarginLeftRight);
			mIntrinsicWidth = Math.Max(mIntrinsicWidth, mMinWidth);
			// GetFontMetricsInt(null) returns the font's line spacing, and the border and margin
			// on both sides are added to it to form the height.
			mIntrinsicHeight = mPaint.GetFontMetricsInt(null) + 2 * (mBorderSize + mMarginTopBottom);
		}

		public override void Draw(Canvas canvas)
		{
			// draw border
			float w = mPaint.StrokeWidth;
			Paint.Style style = mPaint.GetStyle();

			// The stroke width and style were saved just above so the text pass can use the
			// paint's original settings.
			mPaint.StrokeWidth = mBorderSize;
			mPaint.SetStyle(Paint.Style.Stroke);

			// Insetting by half the stroke keeps the border inside the intrinsic size.
			RectF oval = new RectF(mHalfBorderSize, mHalfBorderSize, mIntrinsicWidth - mHalfBorderSize, mIntrinsicHeight - mHalfBorderSize);

			float hr = mIntrinsicHeight / 2.0f - mHalfBorderSize;
			canvas.DrawRoundRect(oval, hr, hr, mPaint);

			// restore
			mPaint.StrokeWidth = w;
			mPaint.SetStyle(style);

			// draw text
			float x = base.Bounds.CenterX();
			// Ascent is negative, so subtracting half of descent plus ascent moves the baseline
			// down until the glyphs sit centred vertically.
			float y = base.Bounds.CenterY() - (mPaint.Descent() + mPaint.Ascent()) / 2;
			canvas.DrawText(mText, 0, mText.Length, x, y, mPaint);
		}

		public override int IntrinsicWidth
		{
			// Adding 0.5 before the cast rounds to the nearest pixel.
			get { return (int)(mIntrinsicWidth + 0.5); }
		}

		public override int IntrinsicHeight
		{
			get { return (int)(mIntrinsicHeight + 0.5); }
		}

		public override void SetAlpha(int alpha)
		{
			mPaint.Alpha = alpha;
		}

		public override void SetColorFilter(ColorFilter filter)
		{
			mPaint.SetColorFilter(filter);
		}

		public override int Opacity
		{
			get { return (int)Format.Translucent; }
		}
	}
}
