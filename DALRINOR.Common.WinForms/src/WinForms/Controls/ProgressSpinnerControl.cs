/*
 * Draws a loading indicator: concentric open arcs that rotate at different speeds and directions,
 * with the control's Text drawn to their right. A Windows Forms timer created in
 * InitializeComponent advances a shared angle on each tick and invalidates the control. The Paint
 * handler turns that angle into each arc's start position. ToggleAnimate decides whether the timer
 * runs, and keeps it off in the designer unless AnimateInDesignMode is set. The control owns the
 * pen used for the arcs and replaces it whenever CirclesColor changes.
 */
using DALRINOR.Common;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace DALRINOR.WinForms.Controls
{
  [ToolboxBitmap(typeof(ProgressBar))]
  public class ProgressSpinnerControl : Control
  {
    private const int DEFAULT_ARGB_COLOR = -10185235;
    private const bool DEFAULT_ANIMATE_IN_DESIGN = false;
    private const int DEFAULT_NUM_CIRCLES = 5;
    private const int DEFAULT_ANIMATE_SPEED = 25;
    private const int SideMargin = 2;

    private bool _AnimateInDesignMode;
    private int _Angle;
    private Pen _CirclesPen;
    private IContainer components;
    private Timer drawTimer;

    public ProgressSpinnerControl()
      : this(null)
    {
    }

    private short _AnimationSpeed = DEFAULT_ANIMATE_SPEED;
    private Color _CirclesColor = Color.FromArgb(DEFAULT_ARGB_COLOR);
    private int _NumOfCircles = DEFAULT_NUM_CIRCLES;

    public ProgressSpinnerControl(IContainer container)
    {
      if (container != null)
      {
        container.Add(this);
      }

      // InitializeComponent must run first because it creates drawTimer, which ToggleAnimate and
      // the AnimationSpeed setter both use.
      InitializeComponent();
      SetStyles();
      base.Text = "Loading...";
      _CirclesPen = new Pen(_CirclesColor);
      ToggleAnimate();
    }

    [Browsable(true)]
    [DefaultValue(DEFAULT_ANIMATE_IN_DESIGN)]
    [Description("Whether this Progress Spinner will animate in design mode.")]
    [DisplayName("Animate In Design Mode")]
    public bool AnimateInDesignMode
    {
      get
      {
        return _AnimateInDesignMode;
      }
      set
      {
        if (_AnimateInDesignMode != value)
        {
          _AnimateInDesignMode = value;
          ToggleAnimate();
          this.Invalidate();
        }
      }
    }

    [Browsable(true)]
    [DefaultValue(DEFAULT_ANIMATE_SPEED)]
    [Description("How many milliseconds ellapse between paints - 25 to 1000 are valid.")]
    [DisplayName("Animate Interval (ms)")]
    public short AnimationSpeed
    {
      get
      {
        return _AnimationSpeed;
      }
      set
      {
        // Out-of-range values are clamped, not rejected: 10 becomes 25 and 5000 becomes 1000.
        if (value < DEFAULT_ANIMATE_SPEED)
        {
          value = DEFAULT_ANIMATE_SPEED;
        }
        if (value > 1000)
        {
          value = 1000;
        }

        _AnimationSpeed = value;
        drawTimer.Interval = _AnimationSpeed;

        this.Invalidate();
      }
    }

    [Browsable(true)]
    [DefaultValue(DEFAULT_ARGB_COLOR)]
    [DisplayName("Circles Color")]
    public Color CirclesColor
    {
      get
      {
        return _CirclesColor;
      }
      set
      {
        if (_CirclesColor != value)
        {
          // The old pen is disposed before its replacement is built, so the control holds one pen
          // at a time.
          if (_CirclesPen != null)
          {
            _CirclesPen.Dispose();
          }
          _CirclesColor = value;
          _CirclesPen = new Pen(_CirclesColor);
          this.Invalidate();
        }
      }
    }

    [Browsable(true)]
    [DefaultValue(true)]
    public bool IsTransperant
    {
      get
      {
        return this.BackColor == Color.Transparent;
      }
      set
      {
        // Transparent is accepted here only because SetStyles enabled
        // SupportsTransparentBackColor; false restores SystemColors.Control.
        if (value)
        {
          this.BackColor = Color.Transparent;
        }
        else
        {
          this.BackColor = SystemColors.Control;
        }
      }
    }

    [Browsable(true)]
    [DefaultValue(DEFAULT_NUM_CIRCLES)]
    [DisplayName("Number of Circles")]
    public int NoOfCircles
    {
      get
      {
        return _NumOfCircles;
      }
      set
      {
        _NumOfCircles = value;
        this.Invalidate();
      }
    }

    private void ProgressSpinnerControl_Paint(object sender, PaintEventArgs e)
    {
      // Example at 100x40: the smaller side is 40, so mindim is 36 and center is 20 (integer
      // division). With five circles the radii run 3.6, 7.2 and so on up to 18, filling 2..38.
      float mindim = Math.Min(this.Height, this.Width) - ProgressSpinnerControl.SideMargin * 2;
      float center = Math.Min(this.Height, this.Width) / 2;

      e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;

      for (int i = 1; i <= _NumOfCircles; i++)
      {
        float offset = mindim / _NumOfCircles * i / 2;
        RectangleF rec = new RectangleF((center - offset), (center - offset), offset * 2, offset * 2);
        // Each circle turns at one to four times the base angle (i=1 gives 2x, i=4 gives 1x), and
        // even circles turn the other way, so neighbouring arcs counter-rotate.
        int Angle = _Angle * (i % 4 + 1);

        if (i % 2 == 0)
        {
          Angle = -1 * Angle;
        }

        // The 300-degree sweep leaves a 60-degree gap, which makes the rotation visible.
        e.Graphics.DrawArc(_CirclesPen, rec, Angle, 300);
      }

      //
      // Draw text to the right of the circles.
      //

      SizeF sz = e.Graphics.MeasureString(this.Text, this.Font);
      // The text starts SideMargin*3 past the circle area, at x=42 in the 100x40 example, and is
      // centred vertically.
      e.Graphics.DrawString(this.Text, this.Font, new SolidBrush(this.ForeColor), mindim + ProgressSpinnerControl.SideMargin * 3, (this.Height - sz.Height) / 2);
    }

    private void drawTimer_Tick(object sender, EventArgs e)
    {
      // At the default 25 ms interval, 5 degrees per tick gives one base revolution every 72
      // ticks, about 1.8 seconds.
      _Angle = (_Angle + 5) % 360;
      this.Invalidate();

      // Re-evaluating on each tick stops the timer in the designer once AnimateInDesignMode is
      // false.
      ToggleAnimate();
    }

    private void SetStyles()
    {
      this.SetStyle(ControlStyles.DoubleBuffer, true);
      this.SetStyle(ControlStyles.AllPaintingInWmPaint, true);
      this.SetStyle(ControlStyles.ResizeRedraw, true);
      // Double buffering with all painting in WM_PAINT avoids flicker on each tick. ResizeRedraw
      // recentres the circles after a resize.
      this.SetStyle(ControlStyles.SupportsTransparentBackColor, true);
    }

    private void ToggleAnimate()
    {
      if (this.DesignMode)
      {
        drawTimer.Enabled = _AnimateInDesignMode;
      }
      else
      {
        drawTimer.Enabled = true;
      }
    }

    protected override void OnFontChanged(EventArgs e)
    {
      base.OnFontChanged(e);
      Utilities.SetFontForAllControls(this, this.Font);
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        if (components != null)
        {
          components.Dispose();
        }

        if (_CirclesPen != null)
        {
          _CirclesPen.Dispose();
        }

        _CirclesPen = null;

        base.Dispose(disposing);
      }
    }

    private void InitializeComponent()
    {
      components = new System.ComponentModel.Container();
      drawTimer = new Timer(components);
      SuspendLayout();
      //
      // drawTimer
      //
      drawTimer.Enabled = true;
      drawTimer.Interval = DEFAULT_ANIMATE_SPEED;
      drawTimer.Tick += drawTimer_Tick;
      //
      // ProgressSpinnerControl
      //
      Paint += ProgressSpinnerControl_Paint;
      ResumeLayout(false);
    }
  }
}
