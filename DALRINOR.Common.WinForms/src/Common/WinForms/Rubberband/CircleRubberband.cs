/*
 * Draws a circle rubberband on the bound control: the start point is the centre, and the radius is
 * the distance from the start point to the end point. DrawRubberband only invalidates the control.
 * The Paint handler attached in the constructor then draws the circle with the current StartPoint
 * and EndPoint. MakeRasterCircle fills _PointsCache with a closed polygon around the same circle
 * in screen coordinates. It uses the tangent table built once per instance in the constructor.
 */
namespace DALRINOR.Common.WinForms.Rubberband
{
    using System;
    using System.Drawing;
    using System.Windows.Forms;

    public class CircleRubberband : Rubberband
    {
        #region Constructors

        public CircleRubberband(Control control)
            : this(control, MouseButtons.Left)
        {
        }

        /// <summary>
        /// Builds POINTSPERQUADRANT - 1 tangents, one per angle step, starting one step above zero.
        /// With 3 points per quadrant the step is π/6, so the table holds tan 30° and tan 60°.
        /// _AngleStep is a field initializer, so it is already set when this body runs.
        /// </summary>
        public CircleRubberband(Control control, MouseButtons mouseButton)
            : base(control, mouseButton)
        {
            _Tans = new double[CircleRubberband.POINTSPERQUADRANT - 1];
            double angle = 0.0;
            for (var i = 0; i < POINTSPERQUADRANT - 1; i++)
            {
                angle += _AngleStep;
                _Tans[i] = Math.Tan(angle);
            }
            control.Paint += this.BoundControl_Paint;
        }

        #endregion Constructors

        #region Event Handlers

        /// <summary>
        /// Runs on every repaint of the control and draws in client coordinates. The radius is the
        /// Euclidean distance truncated to int. For example, start (50,50) and end (53,54) give
        /// radius 5 and a bounding square of (45,45,10,10).
        /// </summary>
        protected virtual void BoundControl_Paint(object sender, PaintEventArgs e)
        {
            Point currentPoint = this.StartPoint;
            Point endPoint = this.EndPoint;
            int dx = endPoint.X - currentPoint.X;
            int dy = endPoint.Y - currentPoint.Y;
            int absDx = Math.Abs(dx);
            dy = Math.Abs(dy);
            int radius = (int)Math.Sqrt(absDx * absDx + dy * dy); // now we have radius

            Graphics currentGraphics = e.Graphics;
            Rectangle bounds = new Rectangle();
            bounds.X = currentPoint.X - radius;
            bounds.Y = currentPoint.Y - radius;

            bounds.Width = radius * 2;
            bounds.Height = radius * 2;
            currentGraphics.DrawEllipse(Pens.Black, bounds);
        }

        const int POINTSPERQUADRANT = 3;
        double[] _Tans;

        #endregion Event Handlers


        #region Methods

        /// <summary>
        /// Nothing is drawn here directly; the invalidation makes the control repaint, and
        /// BoundControl_Paint draws the circle.
        /// </summary>
        protected override void DrawRubberband()
        {
            this.BoundControl.Invalidate();
        }

        /// <summary>
        /// Holds 4 × POINTSPERQUADRANT + 1 points (13 with the current constant). Slots 0 and 12
        /// are both east, so the sequence ends where it starts; slots 3, 6 and 9 are north, west
        /// and south.
        /// </summary>
        protected Point[] _PointsCache = new Point[POINTSPERQUADRANT * 4 + 1];
        double _AngleStep = Math.PI / (POINTSPERQUADRANT * 2);

        /// <summary>
        /// Point order runs east, north, west, south, back to east. The centre and the radius come
        /// from StartPoint and EndPoint after both are mapped to screen coordinates.
        /// </summary>
        protected void MakeRasterCircle()
        {
            Point startPoint = this.BoundControl.PointToScreen(this.StartPoint);
            Point endPoint = this.BoundControl.PointToScreen(this.EndPoint);

            int centerX = startPoint.X;
            int centerY = startPoint.Y; // Start with form point
            int dx = endPoint.X - startPoint.X;
            int dy = endPoint.Y - startPoint.Y;
            int absDx = Math.Abs(dx);
            dy = Math.Abs(dy);
            double radius = Math.Sqrt(absDx * absDx + dy * dy); // now we have radius
            double r2 = radius * radius;
            double r = radius * radius;
            double r3 = radius * radius;

            // Cardinal points first;
            _PointsCache[0] = new Point((int)(centerX + radius), centerY); // east
            _PointsCache[(4 * POINTSPERQUADRANT)] = new Point((int)(centerX + radius), centerY); // east again, to complete the circle
            _PointsCache[POINTSPERQUADRANT] = new Point(centerX, (int)(centerY - radius)); // north
            _PointsCache[2 * POINTSPERQUADRANT] = new Point((int)(centerX - radius), centerY); // west
            _PointsCache[3 * POINTSPERQUADRANT] = new Point(centerX, (int)(centerY + radius)); // south

            int xCircumference, xNegative, yMinus, yPlus;

            for (var pointIndex = 1; pointIndex < POINTSPERQUADRANT; pointIndex++)
            {
                // Principal angle
                double tangent = _Tans[pointIndex - 1];
                // The three squared values are equal, so the denominator is r·√(1+tan²) = r / cos.
                // That makes the x offset r·cos and the y offset r·sin, plus 0.5 so the later int
                // cast rounds. For radius 10 at 30°: denominator ≈ 11.55, x offset ≈ 8.66, y
                // offset ≈ 5.5, which gives the point (cx+8, cy−5).
                double denominator = Math.Sqrt(tangent * tangent * r + r3);
                double xCircumferenceOffset = r2 / denominator;
                double yCircumferenceOffset = xCircumferenceOffset * tangent + 0.5;

                xCircumference = (int)(centerX + xCircumferenceOffset);
                xNegative = (int)(centerX - xCircumferenceOffset);
                yPlus = (int)(centerY + yCircumferenceOffset);
                yMinus = (int)(centerY - yCircumferenceOffset);

                // One angle fills four slots by mirroring its offsets into each quadrant. Index i
                // in the first quadrant pairs with 2Q−i, 2Q+i and 4Q−i, where Q is
                // POINTSPERQUADRANT.
                _PointsCache[pointIndex] = new Point(xCircumference, yMinus);
                _PointsCache[(2 * POINTSPERQUADRANT) - pointIndex] = new Point(xNegative, yMinus);
                _PointsCache[(2 * POINTSPERQUADRANT) + pointIndex] = new Point(xNegative, yPlus);
                _PointsCache[(4 * POINTSPERQUADRANT) - pointIndex] = new Point(xCircumference, yPlus);
            }
        }
        #endregion Methods
    }
}
