using System;

namespace C1.Interop
{
    /// <summary>
    /// Double-precision rectangle, as C1CaretCoords builds it from X, Y, Width and Height.
    /// Only the members the built files use.
    /// </summary>
    public struct Rect
    {
        /// <summary>
        /// The fields back the properties directly. No setter validates or normalises its value.
        /// </summary>
        double xValue;

        double yValue;

        double widthValue;

        double heightValue;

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

        public double Width
        {
            get
            {
                return this.widthValue;
            }
            set
            {
                this.widthValue = value;
            }
        }

        public double Height
        {
            get
            {
                return this.heightValue;
            }
            set
            {
                this.heightValue = value;
            }
        }

        /// <summary>
        /// Nothing is checked here, so negative or NaN width and height are kept as given. A
        /// default Rect has all four values zero.
        /// </summary>
        public Rect(double x, double y, double width, double height)
        {
            this.xValue = x;
            this.yValue = y;
            this.widthValue = width;
            this.heightValue = height;
        }
    }
}
