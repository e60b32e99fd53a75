/*
 * Builds a rounded-rectangle outline for a gradient panel's shape.
 */
using System.Drawing.Drawing2D;

namespace DALRINOR.WinForms.Controls
{
	internal class GradientMagicPanelGraphics
	{
        /// <summary>
        /// Adds four quarter arcs, each in a depth-by-depth box at a corner, traced clockwise from
        /// the top-left; GraphicsPath joins consecutive arcs with straight edges. For
        /// r=(0,0,100,50) and depth 20 the boxes sit at (0,0), (80,0), (80,30) and (0,30).
        /// </summary>
        public static GraphicsPath GetRoundPath(System.Drawing.Rectangle r, int depth)
        {
            GraphicsPath gp = new GraphicsPath();
            gp.AddArc(r.X, r.Y, depth, depth, 180, 90);
            gp.AddArc(r.X + r.Width - depth, r.Y, depth, depth, 270, 90);
            gp.AddArc(r.X + r.Width - depth, r.Y + r.Height - depth, depth, depth, 0, 90);
            gp.AddArc(r.X, r.Y + r.Height - depth, depth, depth, 90, 90);
            gp.AddLine(r.X, r.Y + r.Height - depth, r.X, r.Y + depth / 2);
            return gp;
        }
    }
}
