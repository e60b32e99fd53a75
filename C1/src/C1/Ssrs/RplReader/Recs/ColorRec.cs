/*
 * Turns a color string from the reader into a Color, and falls back to transparent whenever the
 * text can't be used.
 */
using System;
using System.Drawing;
using System.Globalization;
using C1.Interop;

namespace C1.Ssrs.RplReader.Recs
{
    public class ColorRec : RplValueRec<Color>
    {
        protected override void Read(RplReader rr)
        {
            string value = rr.m_a();
            // Null or empty text maps to transparent instead of failing.
            if (string.IsNullOrEmpty(value))
            {
                this.Value = C1Colors.Transparent;
                return;
            }
            // Hex form: '#' plus six digits gives RGB, and '#' plus eight gives RGB followed by
            // alpha; for example "#FF8000" yields r=255, g=128, b=0.
            if (value.StartsWith("#") == true)
            {
                if (value.Length == 7)
                {
                    byte r, g, b;
                    // Each pair is parsed on its own as invariant hex, so a single bad pair, as in
                    // "#GG0000", falls through to transparent.
                    if (byte.TryParse(value.Substring(1, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out r) &&
                        byte.TryParse(value.Substring(3, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out g) &&
                        byte.TryParse(value.Substring(5, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out b))
                    {
                        this.Value = C1Colors.FromRgb(r, g, b);
                        return;
                    }
                    this.Value = C1Colors.Transparent;
                    return;
                }
                if (value.Length == 9)
                {
                    byte a, r, g, b;
                    // In the eight-digit form the pair at index 7 is read as alpha, so "#FF000080"
                    // gives red with alpha 128.
                    if (byte.TryParse(value.Substring(1, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out r) &&
                        byte.TryParse(value.Substring(3, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out g) &&
                        byte.TryParse(value.Substring(5, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out b) &&
                        byte.TryParse(value.Substring(7, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out a))
                    {
                        this.Value = C1Colors.FromArgb(r, g, b, a);
                        return;
                    }
                    this.Value = C1Colors.Transparent;
                    return;
                }
                // Any other length after '#', such as "#FFF", is not expanded and maps to
                // transparent.
                this.Value = C1Colors.Transparent;
                return;
            }
            // Text without '#' is looked up as a color name, and an unknown name maps to
            // transparent.
            Color c;
            if (C1Colors.TryGetColorByName(value, out c) == true)
            {
                this.Value = c;
            }
            else
            {
                this.Value = C1Colors.Transparent;
                return;
            }
        }
    }
}
