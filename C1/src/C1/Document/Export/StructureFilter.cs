/*
 * Provides shared helpers for structure-based export filters. One helper rasterizes a render
 * fragment into a transparent bitmap whose pixel size comes from converting its bounds out of
 * document units at the given resolution. Others map a document text style to a font and measure
 * text with a 96 DPI layout. The rest classify colors and reduce any brush to one representative
 * color.
 */
using System;
using System.Drawing;
using C1.Document.Util;
using GrapeCity.Documents.Drawing;
using GrapeCity.Documents.Text;
using Color = System.Drawing.Color;
using Point = C1.Interop.Point;
using Rect = C1.Interop.Rect;
using Font = C1.Util.Font;
using FontStyle = C1.Util.FontStyle;

namespace C1.Document.Export
{
	public abstract class StructureFilter : ExportFilter
	{
		internal const string MismatchMessage = "Mismatch objects.";

		internal IImage RenderToImage(RenderFragment fragment, Point pixelsPerInch)
		{
			var bounds = fragment.Bounds;

			// avoid the crash of GcBitmapGraphics
			if (bounds.Width == 0 || bounds.Height == 0)
				return null;

			// The bitmap size is the fragment's bounds converted from the document's measurement
			// units to pixels, using the per-axis resolution.
			var bounds1 = new Rect(0, 0, 
				Unit.Convert(bounds.Width, Document.MeasurementUnits, pixelsPerInch.X),
				Unit.Convert(bounds.Height, Document.MeasurementUnits, pixelsPerInch.Y));
			// Shape fragments are drawn inset by one pixel on each side, so a 10×6 bitmap gets a
			// draw rectangle of (1,1,8,4); Math.Max keeps sizes under 2 pixels from going
			// negative.
			var bounds2 = fragment is RenderShapeFragment
				? new Rect(1, 1, Math.Max(0, bounds1.Width - 2), Math.Max(0, bounds1.Height - 2))
				: new Rect(0, 0, bounds1.Width, bounds1.Height);// subtract left and top lines

			// The int casts truncate, so a width of 10.9 pixels gives a 10-pixel bitmap.
			var bitmap = new GrapeCity.Documents.Imaging.GcBitmap(
				(int)bounds1.Width, (int)bounds1.Height, false,
				(float)pixelsPerInch.X, (float)pixelsPerInch.Y);

			using (var gcGraphics = bitmap.CreateGraphics())
			using (var graphics = new C1ExportGraphics(gcGraphics))
			{
				// Clearing to alpha 0 leaves every pixel the fragment does not paint transparent.
				bitmap.Clear(0x00FFFFFF);
				fragment.Draw(graphics, bounds2);
			}

			return bitmap;
		}

		internal static Font CreateFont(Style textStyle)
		{
			var style = FontStyle.Regular;
			var weight = textStyle.FontWeight;
			// Only these three weights map to bold; every other weight stays regular.
			if (weight == C1FontWeight.Bold || weight == C1FontWeight.ExtraBold || weight == C1FontWeight.DemiBold) style |= FontStyle.Bold;
			if (textStyle.FontStyle == C1FontStyle.Italic) style |= FontStyle.Italic;
			C1TextDecoration decoration = textStyle.TextDecoration;
			if ((decoration & C1TextDecoration.Strikeout) != 0) style |= FontStyle.Strikeout;
			if ((decoration & C1TextDecoration.Underline) != 0) style |= FontStyle.Underline;
			return new Font(textStyle.FontName, textStyle.FontSize, style);
		}

		internal static SizeF MeasureText(string s, Font font)
		{
			var layout = new TextLayout(96);
			var format = new TextFormat
			{
				FontName = font.Name,
				FontSize = font.Size,
				FontBold = font.Bold,
				FontItalic = font.Italic,
				Underline = font.Underline,
				Strikethrough = font.Strikeout,
				LineGap = 0 // for consistent result with Font.MeasureString()
			};
			layout.Append(s, format);
			layout.PerformLayout(false);
			return new SizeF(
				layout.ContentWidthIncludingTrailingWhitespace,
				layout.ContentHeightIncludingTrailingWhitespace);
		}

		internal static bool IsTransparent(Color color)
		{
			return color.A == 0;
		}

		internal static bool IsTransparentBlack(Color color)
		{
			return color.A == 0 && color.R == 0 && color.G == 0 && color.B == 0;
		}

		internal static bool IsOpaqueBlack(Color color)
		{
			return color.A == 255 && color.R == 0 && color.G == 0 && color.B == 0;
		}

		internal static bool IsOpaqueWhite(Color color)
		{
			return color.A == 255 && color.R == 255 && color.G == 255 && color.B == 255;
		}

		internal static Color GetBrushColor(C1Brush brush)
		{
			if (brush is C1SolidBrush) return ((C1SolidBrush)brush).Color;
			// Gradient and linear brushes are approximated by the average of their two colors.
			if (brush is C1GradientBrush) return BlendColors(((C1GradientBrush)brush).Color1, ((C1GradientBrush)brush).Color2);
			if (brush is C1LinearBrush) return BlendColors(((C1LinearBrush)brush).Color1, ((C1LinearBrush)brush).Color2);
			// Any other brush type falls back to opaque white.
			return Color.FromArgb(255, 255, 255, 255);
		}

		internal static Color BlendColors(Color first, Color second)
		{
			// Integer division truncates, so R values of 255 and 0 give 127; a sum is at most 510,
			// so each half fits in a byte.
			return Color.FromArgb((byte) ((first.A + second.A) / 2), (byte) ((first.R + second.R) / 2), (byte) ((first.G + second.G) / 2), (byte) ((first.B + second.B) / 2));
		}
	}
}
