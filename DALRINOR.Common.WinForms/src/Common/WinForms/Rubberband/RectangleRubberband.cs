/*
 * Shows a dashed rectangle rubberband as a reversible frame drawn on the screen. The rectangle
 * spans StartPoint and EndPoint, ordered so its width and height are never negative. When the
 * mouse button is released during a rubberband drag, it keeps the final rectangle in client
 * coordinates for callers to read through LastRectangle.
 */
namespace DALRINOR.Common.WinForms.Rubberband
{
    using System;
    using System.Windows.Forms;
    using System.Drawing;

    public class RectangleRubberband : Rubberband
    {
        #region Constructors

        public RectangleRubberband(Control control)
            : this(control, MouseButtons.Left)
        {
        }

        public RectangleRubberband(Control control, MouseButtons mouseButton)
            : base(control, mouseButton)
        {
            _LastRectangle = Rectangle.Empty;
        }

        #endregion Constructors

        #region Methods

        /// <summary>
        /// The rectangle is captured before the base handler runs. If no end point was recorded,
        /// EndPoint still equals EmptyPoint and StartPoint stands in for it, so the result is a
        /// zero-size rectangle at the start point.
        /// </summary>
        protected override void BoundControl_MouseUp(object sender, MouseEventArgs e)
        {
            if (!IsDisposed && this.DoRubberband)
            {
                if (this.EndPoint.Equals(Rubberband.EmptyPoint))
                {
                    this.EndPoint = this.StartPoint;
                }

                _LastRectangle = this.MakeRectangle(false);
            }

            base.BoundControl_MouseUp(sender, e);
        }

        #endregion Methods

        #region Properties

/// <summary>
/// Stays Rectangle.Empty until a mouse-up happens while DoRubberband is set.
/// </summary>
public Rectangle LastRectangle {[System.Diagnostics.DebuggerStepThrough] get {return _LastRectangle;} }
        #endregion Properties

        Rectangle _LastRectangle;

        #region Methods

        /// <summary>
        /// Works in screen coordinates because DrawReversibleFrame takes screen coordinates.
        /// Drawing the same frame a second time restores the pixels underneath it.
        /// </summary>
        protected override void DrawRubberband()
        {
            Rectangle rect = this.MakeRectangle(true);

            // Draw reversible frame
            ControlPaint.DrawReversibleFrame(rect, Color.White, FrameStyle.Dashed);
        }

        /// <summary>
        /// Uses the smaller coordinate as the origin on each axis. For example, start (30,40) and
        /// end (10,50) give X 10, width 20, Y 40, height 10. Equal coordinates give a zero width or
        /// height.
        /// </summary>
        protected Rectangle MakeRectangle(bool inScreenCoordinates)
        {
            Point startPoint = this.StartPoint;
            Point endPoint = this.EndPoint;
            if (inScreenCoordinates)
            {
                startPoint = this.BoundControl.PointToScreen(startPoint);
                endPoint = this.BoundControl.PointToScreen(endPoint);
            }

            Rectangle rectangle = new Rectangle();
            if (startPoint.X < endPoint.X)
            {
                rectangle.X = startPoint.X;
                rectangle.Width = endPoint.X - startPoint.X;
            }
            else
            {
                rectangle.X = endPoint.X;
                rectangle.Width = startPoint.X - endPoint.X;
            }

            if (startPoint.Y < endPoint.Y)
            {
                rectangle.Y = startPoint.Y;
                rectangle.Height = endPoint.Y - startPoint.Y; ;
            }
            else
            {
                rectangle.Y = endPoint.Y;
                rectangle.Height = startPoint.Y - endPoint.Y; ;
            }

            return rectangle;
        }

        #endregion Methods
    }
}
