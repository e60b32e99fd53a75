using System.Drawing;
using System.Globalization;

namespace GrapeCity.Documents.Svg
{
    /// <summary>
    /// Stands in for the SVG library's colour type, which is not among these files: C1Colors.ColorToHTML
    /// formats a colour through it. Gives the SVG/CSS colour text: "#RRGGBB" when opaque, else
    /// "rgba(R,G,B,A)" with alpha from 0 to 1.
    /// </summary>
    internal class SvgColor
    {
        readonly Color color;

        public SvgColor(Color color)
        {
            this.color = color;
        }

        public override string ToString()
        {
            if (color.A == 255)
                return string.Format("#{0:X2}{1:X2}{2:X2}", color.R, color.G, color.B);
            return string.Format(CultureInfo.InvariantCulture, "rgba({0},{1},{2},{3:0.###})", color.R, color.G, color.B, color.A / 255.0);
        }
    }
}
