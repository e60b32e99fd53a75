using System.ComponentModel;

namespace C1.Document.Util
{
    /// <summary>
    /// This class is for internal using.
    /// Represents a pen style used to draw.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public struct PenStyle
    {
        /// <summary>
        /// Specifies one of the <see cref="CapStyle"/> enumeration values.
        /// </summary>
        public CapStyle StartCap;
        /// <summary>
        /// Specifies one of the <see cref="CapStyle"/> enumeration values.
        /// </summary>
        public CapStyle EndCap;
        /// <summary>
        /// Specifies one of the <see cref="CapStyle"/> enumeration values.
        /// </summary>
        public CapStyle DashCap;
        /// <summary>
        /// Specifies one of the <see cref="LineJoin"/> enumeration values.
        /// </summary>
        public LineJoin LineJoin;

        /// <summary>
        /// Sets the limit to the miter length.
        /// </summary>
        public float MiterLimit;

        /// <summary>
        /// The dash style of the pen.
        /// </summary>
        public DashStyle DashStyle;

        /// <summary>
        /// The distance into the dash pattern at which to start the dash.
        /// </summary>
        public float DashOffset;

        /// <summary>
        /// Specifies an array of user-defined dashes for a Pen.
        /// </summary>
        public float[] DashPattern;

        /// <summary>
        /// Initializes a new instance of the <see cref="PenStyle"/> using specific <see cref="DashStyle"/>.
        /// </summary>
        /// <param name="dashStyle">The dash style of the pen.</param>
        public PenStyle(DashStyle dashStyle)
        {
            // Default stroke: flat ends, square dash caps, miter joins with a limit of 10, and no
            // offset.
            StartCap = CapStyle.Flat;
            EndCap = CapStyle.Flat;
            DashCap = CapStyle.Square;
            LineJoin = LineJoin.Miter;
            MiterLimit = 10.0F;
            DashStyle = dashStyle;
            DashOffset = 0.0f;
            DashPattern = null;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PenStyle"/> using specific dash pattern.
        /// </summary>
        /// <param name="dashPattern">The user-defined dashes of the pen.</param>
        public PenStyle(float[] dashPattern)
        {
            StartCap = CapStyle.Flat;
            EndCap = CapStyle.Flat;
            DashCap = CapStyle.Square;
            LineJoin = LineJoin.Miter;
            MiterLimit = 10.0F;
            DashOffset = 0f;
            // A null or empty pattern means a solid line. Otherwise DashStyle is set to None,
            // which the PDF drawing code accepts only because it checks DashPattern first.
            if (dashPattern == null || dashPattern.Length == 0)
            {
                DashStyle = DashStyle.Solid;
                DashPattern = null;
            }
            else
            {
                DashStyle = DashStyle.None;
                // The caller's array is kept by reference, so changes to it later will alter this
                // pen.
                DashPattern = dashPattern;
            }
        }
    }
}
