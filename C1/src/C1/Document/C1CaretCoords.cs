using System;

namespace C1.Document
{
    /// <summary>
    /// Represents the coordinates of a text caret.
    /// </summary>
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    public struct C1CaretCoords
    {
        /// <summary>
        /// Represents the Zero <see cref="C1CaretCoords"/> value.
        /// </summary>
        public static readonly C1CaretCoords Zero = new C1CaretCoords();

        /// <summary>
        /// Gets or sets the minimum point.
        /// </summary>
        public Interop.Point Min;
        /// <summary>
        /// Gets or sets the maximum point.
        /// </summary>
        public Interop.Point Max;


        /// <summary>
        /// Initializes a new instance of the <see cref="C1CaretCoords"/> structure
        /// with specified coordinates.
        /// </summary>
        public C1CaretCoords(Interop.Point min, Interop.Point max)
        {
            this.Min = min;
            this.Max = max;
        }

        /// <summary>
        /// Displaces caret in the specified directions.
        /// </summary>
        /// <param name="dx">The displaying in the horizontal direction.</param>
        /// <param name="dy">The displaying in the vertical direction.</param>
		public void Offset(double dx, double dy)
		{
			// Both corners move together, so the caret's size is preserved.
			Min.X += dx;
			Min.Y += dy;
			Max.X += dx;
			Max.Y += dy;
		}

        /// <summary>
        /// Gets the rectangle that surrounds the current caret.
        /// </summary>
        /// <returns>The bounding rectangle.</returns>
        public Interop.Rect GetBounds()
        {
            // Built from Left, Top, Right and Bottom, which take min and max, so Width and Height
            // are never negative even when Min and Max are reversed.
            return new Interop.Rect
            {
                X = Left,
                Y = Top,
                Width = Right - Left,
                Height = Bottom - Top
            };
        }

        /// <summary>
        /// Gets the Left coodinate of the caret.
        /// </summary>
		public double Left
		{
			get
			{
				// Min and Max need not be ordered per axis; every edge takes the min or max of
				// both points.
				return Math.Min(Min.X, Max.X);
			}
		}

        /// <summary>
        /// Gets the Top coodinate of the caret.
        /// </summary>
        public double Top
        {
            get
            {
                return Math.Min(Min.Y, Max.Y);
            }
        }

        /// <summary>
        /// Gets the Right coodinate of the caret.
        /// </summary>
        public double Right
        {
            get
            {
                return Math.Max(Min.X, Max.X);
            }
        }

        /// <summary>
        /// Gets the Bottom coodinate of the caret.
        /// </summary>
        public double Bottom
        {
            get
            {
                return Math.Max(Min.Y, Max.Y);
            }
        }

        /// <summary>
        /// Gets the rectagle that surround both specified carets.
        /// </summary>
        /// <param name="c1">The first caret.</param>
        /// <param name="c2">The second caret.</param>
        /// <returns>The bounding rectangle.</returns>
        public static Interop.Rect GetBounds(C1CaretCoords c1, C1CaretCoords c2)
        {
            // The union of both carets, for example (10,5)-(12,20) and (40,30)-(42,45) give X 10,
            // Y 5, width 32, height 40.
            double left = Math.Min(c1.Left, c2.Left);
            double top = Math.Min(c1.Top, c2.Top);
            double right = Math.Max(c1.Right, c2.Right);
            double bottom = Math.Max(c1.Bottom, c2.Bottom);
            return new Interop.Rect(left, top, right - left, bottom - top);
        }
    }
}
