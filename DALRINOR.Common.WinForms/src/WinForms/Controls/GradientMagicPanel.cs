using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace DALRINOR.WinForms.Controls
{
    /// <summary>
    /// Panel that paints a vertical gradient from GradientStartColor to GradientEndColor inside a
    /// rounded border, with an optional Image drawn at ImageLocation. The corners use
    /// GradientMagicPanelGraphics.GetRoundPath, whose depth is twice RoundCornerRadius.
    /// </summary>
    [ToolboxBitmap(typeof(Panel))]
    public class GradientMagicPanel : Panel
    {
        /// <summary>
        /// With this default radius, GetRoundPath is given a corner depth of 8.
        /// </summary>
        private const int DEFAULT_ROUND_CORNER_RADIUS = 4;

        private Color _BorderColor = SystemColors.ControlDark;
        private Color _GradientStartColor = SystemColors.Control;
        private Color _GradientEndColor = SystemColors.ControlDark;
        private Image _Image;
        private Point _ImageLocation = new Point(4, 4);
        private int _RoundCornerRadius = DEFAULT_ROUND_CORNER_RADIUS;

        public GradientMagicPanel()
        {
            // UserPaint with AllPaintingInWmPaint sends all drawing through the paint methods.
            // Double buffering keeps the gradient from flickering, and ResizeRedraw repaints the
            // whole panel on resize, since the gradient spans its full height.
            this.SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw | ControlStyles.UserPaint | ControlStyles.SupportsTransparentBackColor, true);
        }

        [Category(GradientMagicPanelGlobals.GradientCategory)]
        [Description("The colour of the rounded border.")]
        public Color BorderColor
        {
            get { return _BorderColor; }
            set
            {
                _BorderColor = value;
                this.Invalidate();
            }
        }

        [Category(GradientMagicPanelGlobals.GradientCategory)]
        [Description("The colour at the top of the gradient.")]
        public Color GradientStartColor
        {
            get { return _GradientStartColor; }
            set
            {
                _GradientStartColor = value;
                this.Invalidate();
            }
        }

        [Category(GradientMagicPanelGlobals.GradientCategory)]
        [Description("The colour at the bottom of the gradient.")]
        public Color GradientEndColor
        {
            get { return _GradientEndColor; }
            set
            {
                _GradientEndColor = value;
                this.Invalidate();
            }
        }

        [Category(GradientMagicPanelGlobals.GradientCategory)]
        [Description("An image drawn over the gradient at ImageLocation; null draws none.")]
        [DefaultValue(null)]
        public Image Image
        {
            get { return _Image; }
            set
            {
                _Image = value;
                this.Invalidate();
            }
        }

        [Category(GradientMagicPanelGlobals.GradientCategory)]
        [Description("The top-left point of the image, in client coordinates.")]
        public Point ImageLocation
        {
            get { return _ImageLocation; }
            set
            {
                _ImageLocation = value;
                this.Invalidate();
            }
        }

        [Category(GradientMagicPanelGlobals.GradientCategory)]
        [Description("The radius of the rounded corners; 0 gives square corners.")]
        [DefaultValue(DEFAULT_ROUND_CORNER_RADIUS)]
        public int RoundCornerRadius
        {
            get { return _RoundCornerRadius; }
            set
            {
                // Negative values are stored as 0, which gives square corners.
                _RoundCornerRadius = value < 0 ? 0 : value;
                this.Invalidate();
            }
        }

        protected override void OnPaintBackground(PaintEventArgs e)
        {
            // The base fills BackColor first, so the area outside the rounded corners shows the
            // background.
            base.OnPaintBackground(e);

            // The border is drawn one pixel inside the client area so its right and bottom edges
            // stay visible.
            Rectangle rect = new Rectangle(0, 0, this.ClientSize.Width - 1, this.ClientSize.Height - 1);
            // A panel one pixel wide or high gives an empty rectangle, and LinearGradientBrush
            // rejects a rectangle with zero width or height.
            if (rect.Width <= 0 || rect.Height <= 0)
            {
                return;
            }

            e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
            // The depth is capped at the shorter side. Example: radius 4 on a 101 by 6 panel gives
            // a 100 by 5 rectangle and a depth of min(8, 5) = 5.
            int depth = System.Math.Min(_RoundCornerRadius * 2, System.Math.Min(rect.Width, rect.Height));
            using (GraphicsPath path = depth > 0 ? GradientMagicPanelGraphics.GetRoundPath(rect, depth) : new GraphicsPath())
            {
                // GetRoundPath is only called for a positive depth, so a depth of zero falls back
                // to a plain rectangle path.
                if (depth == 0)
                {
                    path.AddRectangle(rect);
                }
                using (LinearGradientBrush brush = new LinearGradientBrush(rect, _GradientStartColor, _GradientEndColor, LinearGradientMode.Vertical))
                {
                    e.Graphics.FillPath(brush, path);
                }
                using (Pen pen = new Pen(_BorderColor))
                {
                    e.Graphics.DrawPath(pen, path);
                }
            }

            if (_Image != null)
            {
                // The image is drawn last at its own size, so it sits above the border and is not
                // clipped to the rounded shape.
                e.Graphics.DrawImage(_Image, new Rectangle(_ImageLocation, _Image.Size));
            }
        }
    }
}
