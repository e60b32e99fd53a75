/*
 * Double-precision geometry and color helpers in C1.Interop. Matrix is an affine 2-D transform
 * that maps the Point struct. C1Colors converts System.Drawing colors to and from packed integers,
 * hex text and color names. Point bridges the System.Drawing point types and a Size type. The only
 * shared state is the set of read-only color fields and the name table, which the static
 * constructor of C1Colors fills once before first use. Matrix.Transform returns Point values, and
 * Point converts implicitly from the System.Drawing point types, so callers can pass either.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Reflection;

namespace C1.Interop
{
    /// <summary>
    /// Affine transform in row-vector form: a point (x, y) maps to (x*M11 + y*M21 + OffsetX, x*M12
    /// + y*M22 + OffsetY). For example, Identity with OffsetX = 5 maps (1, 2) to (6, 2).
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public struct Matrix
    {
        public static readonly Matrix Identity = new Matrix(1.0, 0.0, 0.0, 1.0, 0.0, 0.0);

        public double M11;

        public double M12;

        public double M21;

        public double M22;

        public double OffsetX;

        public double OffsetY;

        /// <summary>
        /// Uses the struct's default field-by-field Equals, so the test is exact: a matrix whose
        /// M11 is 1.0000001 is not the identity.
        /// </summary>
        public bool IsIdentity
        {
            get
            {
                return this.Equals(Identity);
            }
        }

        public Matrix(double M11, double M12, double M21, double M22, double offsetX, double offsetY)
        {
            this.M11 = M11;
            this.M12 = M12;
            this.M21 = M21;
            this.M22 = M22;
            this.OffsetX = offsetX;
            this.OffsetY = offsetY;
        }

        /// <summary>
        /// Formats the six values in M11, M12, M21, M22, OffsetX, OffsetY order with the current
        /// culture, so the decimal separator can vary between machines.
        /// </summary>
        public override string ToString()
        {
            return string.Format("{0}; {1}; {2}; {3}; {4}; {5}", M11, M12, M21, M22, OffsetX, OffsetY);
        }

        public Point Transform(Point point)
        {
            return Transform(point.X, point.Y);
        }

        public Point Transform(double x, double y)
        {
            return new Point(x * M11 + y * M21 + OffsetX, x * M12 + y * M22 + OffsetY);
        }

        /// <summary>
        /// Composes this matrix with right so the result transforms a point as this matrix first
        /// and right second. This matrix's offsets are passed through right's linear part before
        /// right's offsets are added. Example: a translation by (5, 0) times a scale by 2 gives
        /// OffsetX = 10, so (1, 0) maps to (12, 0), the same as (6, 0) scaled.
        /// </summary>
        public void Multiply(ref Matrix right, out Matrix result)
        {
            result = default(Matrix);
            result.M11 = M11 * right.M11 + M12 * right.M21;
            result.M12 = M11 * right.M12 + M12 * right.M22;
            result.M21 = M21 * right.M11 + M22 * right.M21;
            result.M22 = M21 * right.M12 + M22 * right.M22;
            result.OffsetX = OffsetX * right.M11 + OffsetY * right.M21 + right.OffsetX;
            result.OffsetY = OffsetX * right.M12 + OffsetY * right.M22 + right.OffsetY;
        }

        /// <summary>
        /// Copies right into a parameter local so the ref/out overload can be used, and returns the
        /// product as a new value.
        /// </summary>
        public Matrix Multiply(Matrix right)
        {
            Matrix result;
            Multiply(ref right, out result);
            return result;
        }
    }



    /// <summary>
    /// Color helpers over System.Drawing.Color. Argb methods use the packed form 0xAARRGGBB, and
    /// Ole methods use 0x00BBGGRR, with red in the low byte. Hex strings are eight uppercase digits
    /// in A, R, G, B order.
    /// </summary>
    public static class C1Colors
    {
        public static readonly Color Transparent;

        public static readonly Color Black;

        public static readonly Color Magenta;

        public static readonly Color Blue;

        public static readonly Color White;

        public static readonly Color Red;

        public static readonly Color Orange;

        public static readonly Color Green;

        /// <summary>
        /// Case-insensitive map from the name of every readable public static Color property on
        /// System.Drawing.Color to its value; filled once in the static constructor and only read
        /// afterwards.
        /// </summary>
        static Dictionary<string, Color> namedColors;
        static C1Colors()
        {
            Transparent = Color.Transparent;
            Black = Color.Black;
            Magenta = Color.Magenta;
            Blue = Color.Blue;
            White = Color.White;
            Red = Color.Red;
            Orange = Color.Orange;
            Green = Color.Green;
            // Reflection collects the predefined named colors, so TryGetColorByName accepts "red",
            // "Red" or "RED" alike; a null name makes the dictionary lookup throw.
            var colorProperties = typeof(Color).GetProperties(BindingFlags.Public | BindingFlags.Static);
            namedColors = new Dictionary<string, Color>(StringComparer.OrdinalIgnoreCase);
            foreach (var pi in colorProperties)
            {
                if (pi.CanRead && pi.PropertyType == typeof(Color))
                    namedColors.Add(pi.Name, (Color)pi.GetValue(null, null));
            }
        }

        /// <summary>
        /// A color counts as visible only when it is set and has nonzero alpha; both Color.Empty
        /// and any fully transparent color are invisible.
        /// </summary>
        public static bool IsVisible(Color value)
        {
            return !value.IsEmpty && value.A > 0;
        }

        /// <summary>
        /// Writes alpha first: opaque red gives "FFFF0000". TryColorFromString reads this form
        /// back.
        /// </summary>
        public static string ColorToString(Color v)
        {
            return String.Format("{0:X2}{1:X2}{2:X2}{3:X2}", v.A, v.R, v.G, v.B);
        }

        /// <summary>
        /// Accepts exactly eight hex digits as AARRGGBB; for example, "80FF0000" gives alpha 128
        /// and red 255. On any failure it returns false and leaves c as Transparent, never as a
        /// partly parsed color.
        /// </summary>
        public static bool TryColorFromString(string v, out Color c)
        {
            c = Transparent;
            if (string.IsNullOrEmpty(v) || v.Length != 8)
                return false;
            byte a, r, g, b;
            if (!byte.TryParse(v.Substring(0, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out a))
                return false;
            if (!byte.TryParse(v.Substring(2, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out r))
                return false;
            if (!byte.TryParse(v.Substring(4, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out g))
                return false;
            if (!byte.TryParse(v.Substring(6, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out b))
                return false;
            c = FromArgb(a, r, g, b);
            return true;
        }

        /// <summary>
        /// Compares channels rather than using ==, so a named color and one built from the same
        /// ARGB values are equal. Color.Empty equals only another empty color, even though its
        /// packed value is zero.
        /// </summary>
        public static bool AreColorsEqual(Color v1, Color v2)
        {
            if (v1.IsEmpty && v2.IsEmpty)
                return true;
            if (v1.IsEmpty || v2.IsEmpty)
                return false;
            return v1.ToArgb() == v2.ToArgb();
        }

        /// <summary>
        /// IsOpaque and IsTransparent look only at alpha (255 and 0); colors with alpha in between
        /// are neither.
        /// </summary>
        public static bool IsOpaque(Color value)
        {
            return value.A == 255;
        }

        public static bool IsTransparent(Color value)
        {
            return value.A == 0;
        }

        /// <summary>
        /// Reads the low 24 bits as 0xRRGGBB, ignores the top byte and forces alpha to 255; for
        /// example, 0x123456 gives R 0x12, G 0x34, B 0x56.
        /// </summary>
        public static Color FromRgb(int v)
        {
            return Color.FromArgb(255, (byte)((v >> 16) & 255), (byte)((v >> 8) & 255), (byte)((v) & 255));
        }

        public static Color FromRgb(byte r, byte g, byte b)
        {
            return Color.FromArgb(255, r, g, b);
        }

        /// <summary>
        /// Unpacks 0xAARRGGBB; a negative v works because each byte is masked after the shift.
        /// </summary>
        public static Color FromArgb(int v)
        {
            return Color.FromArgb((byte)((v >> 24) & 255), (byte)((v >> 16) & 255), (byte)((v >> 8) & 255), (byte)((v) & 255));
        }

        public static Color FromArgb(byte a, byte r, byte g, byte b)
        {
            return Color.FromArgb(a, r, g, b);
        }

        public static bool TryGetColorByName(string name, out Color v)
        {
            return namedColors.TryGetValue(name, out v);
        }

        /// <summary>
        /// Only Color.Empty becomes "none"; every other color, including fully transparent ones, is
        /// formatted by the SVG color type.
        /// </summary>
        public static string ColorToHTML(Color v)
        {
            if (v == Color.Empty)
                return "none";
            var svgColor = new GrapeCity.Documents.Svg.SvgColor(v);
            return svgColor.ToString();
        }

        public static void FromArgb(int v, out byte a, out byte r, out byte g, out byte b)
        {
            a = (byte)((v >> 24) & 255);
            r = (byte)((v >> 16) & 255);
            g = (byte)((v >> 8) & 255);
            b = (byte)((v) & 255);
        }

        /// <summary>
        /// Packs as 0xAARRGGBB in a signed int, so any alpha of 128 or more yields a negative
        /// number; opaque white gives -1.
        /// </summary>
        public static int ToArgb(Color c)
        {
            return (c.A << 24) | (c.R << 16) | (c.G << 8) | c.B;
        }

        public static int ToArgb(byte a, byte r, byte g, byte b)
        {
            return (a << 24) | (r << 16) | (g << 8) | b;
        }

        /// <summary>
        /// Reads red from the low byte and blue from bits 16 to 23 and returns an opaque color, so
        /// 0x0000FF is red. FromOleAlpha uses the same layout but takes alpha from the top byte.
        /// </summary>
        public static Color FromOle(int v)
        {
            return FromRgb((byte)((v) & 255), (byte)((v >> 8) & 255), (byte)((v >> 16) & 255));
        }

        public static Color FromOleAlpha(int v)
        {
            return FromArgb((byte)((v >> 24) & 255), (byte)((v) & 255), (byte)((v >> 8) & 255), (byte)((v >> 16) & 255));
        }

        /// <summary>
        /// Drops alpha, so ToOle followed by FromOle returns an opaque color.
        /// </summary>
        public static int ToOle(Color v)
        {
            return (v.B << 16) | (v.G << 8) | v.R;
        }

        public static int ToOle(byte r, byte g, byte b)
        {
            return (b << 16) | (g << 8) | r;
        }
    }

    /// <summary>
    /// Mutable double-precision point with implicit conversions from the System.Drawing integer and
    /// float points, and helpers that convert back to integer points. Its default value, which
    /// Empty also returns, is (0, 0).
    /// </summary>
    public struct Point
    {
        static Point empty;

        double xValue;

        double yValue;

        public double X
        {
            get
            {
                return this.xValue;
            }
            set
            {
                this.xValue = value;
            }
        }

        public double Y
        {
            get
            {
                return this.yValue;
            }
            set
            {
                this.yValue = value;
            }
        }

        /// <summary>
        /// True exactly for (0, 0), the value Empty returns, so a real point at the origin cannot
        /// be told apart from an empty one.
        /// </summary>
        [Browsable(false)]
        public bool IsEmpty
        {
            get
            {
                return this.xValue == 0.0 && this.yValue == 0.0;
            }
        }

        public static Point Empty
        {
            get
            {
                return empty;
            }
        }

        public Point(double x, double y)
        {
            this.xValue = x;
            this.yValue = y;
        }

        public override bool Equals(object obj)
        {
            if (!(obj is Point)) return false;
            var pt = (Point)obj;
            return (this.xValue == pt.xValue && this.yValue == pt.yValue);
        }

        /// <summary>
        /// Truncates each coordinate to int before combining, so points that differ only in their
        /// fractions, such as (1.2, 3) and (1.7, 3), share a hash; Equals still tells them apart.
        /// </summary>
        public override int GetHashCode()
        {
            return (int)this.xValue ^ (int)this.yValue;
        }

        public override string ToString()
        {
            return string.Format("{{X={0}, Y={1}}}", this.xValue, this.yValue);
        }

        /// <summary>
        /// Ceiling rounds each coordinate up, and Truncate drops the fraction toward zero: (1.5,
        /// -1.5) gives (2, -1) from Ceiling and (1, -1) from Truncate.
        /// </summary>
        public System.Drawing.Point Ceiling()
        {
            return new System.Drawing.Point((int)Math.Ceiling(this.xValue), (int)Math.Ceiling(this.yValue));
        }

        public System.Drawing.Point Truncate()
        {
            return new System.Drawing.Point((int)this.xValue, (int)this.yValue);
        }

        /// <summary>
        /// Changes this instance in place; when it is called on a copy, such as one read from a
        /// property, the original is left unchanged.
        /// </summary>
        public void Offset(double dx, double dy)
        {
            this.xValue += dx;
            this.yValue += dy;
        }

        /// <summary>
        /// Narrows to float, so large or very precise coordinates lose digits.
        /// </summary>
        public PointF ToPointF()
        {
            return new PointF((float)this.xValue, (float)this.yValue);
        }

        public static Point Add(Point pt, Size sz)
        {
            return new Point(pt.X + sz.Width, pt.Y + sz.Height);
        }

        public static Point Substract(Point pt, Size sz)
        {
            return new Point(pt.X - sz.Width, pt.Y - sz.Height);
        }

        public static implicit operator Point(System.Drawing.Point value)
        {
            return new Point((double)value.X, (double)value.Y);
        }

        public static implicit operator Point(PointF value)
        {
            return new Point((double)value.X, (double)value.Y);
        }

        public static explicit operator Size(Point value)
        {
            return new Size(value.X, value.Y);
        }

		public static Point operator +(Point pt, Size sz)
		{
            return Add(pt, sz);
        }

		public static Point operator -(Point pt, Size sz)
		{
            return Substract(pt, sz);
		}

        /// <summary>
        /// Exact comparison of both coordinates, matching Equals and the == operator below.
        /// </summary>
        public static bool operator !=(Point x, Point y)
        {
            return x.xValue != y.xValue || !(x.yValue == y.yValue);
        }
        public static bool operator ==(Point x, Point y)
        {
            return x.xValue == y.xValue && x.yValue == y.yValue;
        }
    }
}
