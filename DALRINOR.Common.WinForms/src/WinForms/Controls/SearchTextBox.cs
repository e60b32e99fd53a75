/*
 * Builds a rounded search box from a borderless inner TextBox placed between an icon label and a
 * clear label, with a watermark label shown over the box while it is empty. Typing is debounced
 * through DelayedEventHandler under one key, so Search follows SearchDelay milliseconds after a
 * change. Enter and the clear label raise Search at once. The inner box's key, focus and text
 * events are re-raised as the UserControl's own. OnLayout sizes the children and OnPaintBackground
 * draws the rounded frame.
 */
using DALRINOR.Common;
using DALRINOR.Common.Extensions.PCL;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Threading;
using System.Windows.Forms;

namespace DALRINOR.WinForms.Controls
{
  [ToolboxBitmap(typeof(TextBox))]
  [DefaultEvent("Search")]
  public class SearchTextBox : UserControl
  {
    private int _SearchDelay = 500;
    private System.ComponentModel.IContainer components;
    private Label _IconLabel;
    private Label _ClearLabel;
    private Label _WatermarkLabel;
    private TextBox _SearchTextBox;

    public SearchTextBox()
    {
      InitializeComponent();
    }

    private void _SearchTextBox_Enter(object sender, EventArgs e)
    {
      _WatermarkLabel.Visible = false;
      _SearchTextBox.SelectAll();
      this.OnEnter(e);
    }

    private void _SearchTextBox_KeyUp(object sender, KeyEventArgs e)
    {
      if (e.KeyCode == Keys.Return)
      {
        this.OnSearch(EventArgs.Empty);
      }
      this.OnKeyUp(e);
    }

    private void _SearchTextBox_Leave(object sender, EventArgs e)
    {
      _WatermarkLabel.Visible = (_SearchTextBox.Text.Length == 0);
      this.OnLeave(e);
    }

    private void _SearchTextBox_KeyPress(object sender, KeyPressEventArgs e)
    {
      // Escape clears the text, which raises TextChanged and so queues a search, and then moves
      // focus to the parent; the key press is not re-raised.
      if (e.KeyChar == 27)
      {
        _SearchTextBox.Text = "";
        if (this.Parent != null)
        {
          this.Parent.Focus();
        }
      }
      else
      {
        this.OnKeyPress(e);
      }
    }

    private void _SearchTextBox_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
    {
      if (e.KeyCode == Keys.Escape)
      {
        // Escape is marked as an input key, so the text box receives it instead of
        // dialog-key processing such as a form's CancelButton.
        e.IsInputKey = true;
      }
      else if (e.KeyCode == Keys.Tab)
      {
        // Tab is kept out of input processing so that it still moves focus to the next control.
        e.IsInputKey = false;
      }
      this.OnPreviewKeyDown(e);
    }

    private void _SearchTextBox_TextChanged(object sender, EventArgs e)
    {
      _ClearLabel.Visible = (_SearchTextBox.Text.Length > 0);

      string Key = "SearchTextChanged";

      // Both calls pass this control and the same key. Only when the first returns false is a new
      // delayed call registered, carrying the current SynchronizationContext, SearchDelay and a
      // callback that raises Search.
      if (!DelayedEventHandler.DelayedEvent(this, Key, true))
      {
        DelayedEventHandler.DelayedEvent(this, Key, SynchronizationContext.Current, _SearchDelay,
        delegate
        {
          this.OnSearch(EventArgs.Empty);
        },
        true);
      }

      this.OnTextChanged(e);
    }

    private void _ClearLabel_Click(object sender, EventArgs e)
    {
      _SearchTextBox.Text = string.Empty;
      // Search is raised here at once; when the text was not already empty, the resulting
      // TextChanged also queues a delayed search.
      this.OnSearch(EventArgs.Empty);
    }

    private void _WatermarkLabel_Click(object sender, EventArgs e)
    {
      _SearchTextBox.Focus();
    }

    [Browsable(true)]
    [Category("Behavior"), DefaultValue(500)]
    [Description("The delay (in milliseconds) before the control raises the Search event after the text has changed.")]
    [DisplayName("Search Delay")]
    public int SearchDelay
    {
      [DebuggerStepThrough]
      get
      {
        return _SearchDelay;
      }

      [DebuggerStepThrough]
      set
      {
        if (value != _SearchDelay)
        {
          _SearchDelay = value;
        }
      }
    }

    [Browsable(true)]
    [Category("Appearance"), DefaultValue("Search")]
    [Description("The watermark prompt that displays in the control when there is no value entered.")]
    [DisplayName("Search Prompt")]
    public string SearchPrompt
    {
      [DebuggerStepThrough]
      get
      {
        return _WatermarkLabel.Text;
      }

      [DebuggerStepThrough]
      set
      {
        if (value != _WatermarkLabel.Text)
        {
          // Empty or whitespace-only prompts fall back to "Search", so "   " shows "Search".
          if (string.IsNullOrEmpty(value.Trim()))
          {
            _WatermarkLabel.Text = "Search";
          }
          else
          {
            _WatermarkLabel.Text = value;
          }
        }
      }
    }

    public override string Text
    {
      [DebuggerStepThrough]
      get
      {
        return _SearchTextBox.Text;
      }
      [DebuggerStepThrough]
      set
      {
        _SearchTextBox.Text = value;
        // Setting Text from code also updates the watermark, which the Leave handler would
        // otherwise do only when focus is lost.
        _WatermarkLabel.Visible = (value.Length == 0);
      }
    }

    [Category("Action")]
    [Description("Occurs after the specified delay to perform a search.")]
    public event EventHandler Search;

    protected virtual void OnSearch(EventArgs e)
    {
      // Focus is captured before the handlers run and restored afterwards, so a handler that moves
      // focus does not pull the user out of the box.
      bool IsFocused = _SearchTextBox.Focused;

      EventHandler handler = Search;
      if (handler != null)
      {
        handler(this, e);
      }

      if (IsFocused)
      {
        _SearchTextBox.Focus();
      }
    }

    protected override void OnFontChanged(EventArgs e)
    {
      base.OnFontChanged(e);
      Utilities.SetFontForAllControls(this, this.Font);
    }

    protected override void OnLayout(LayoutEventArgs e)
    {
      base.OnLayout(e);

      int iHeight = this.ClientSize.Height;
      // With the default 128-pixel width and the 24-pixel icon and 20-pixel clear labels, the text
      // area is 84 pixels wide and starts at x=24.
      int iWidth = this.ClientSize.Width - _IconLabel.Width - _ClearLabel.Width;

      _WatermarkLabel.Bounds = new Rectangle(_IconLabel.Width,
        (iHeight - _WatermarkLabel.Height) / 2,
        iWidth,
        _WatermarkLabel.Height);

      // The box is centred vertically plus one pixel: with height 24 and a 13-pixel box, y =
      // (24-13)/2+1 = 6.
      _SearchTextBox.Bounds = new Rectangle(_IconLabel.Width,
        (iHeight - _SearchTextBox.Height) / 2 + 1,
        iWidth,
        _SearchTextBox.Height);
    }

    protected override void OnPaintBackground(PaintEventArgs e)
    {
      base.OnPaintBackground(e);

      Rectangle FillRect = this.ClientRectangle;
      // Shrinking by one pixel on each side keeps the outline pen inside the client area.
      FillRect.Inflate(-1, -1);
      e.Graphics.SmoothingMode = SmoothingMode.HighQuality;
      DrawRoundRect(e.Graphics, SystemPens.ControlDark, SystemBrushes.Window, FillRect);
    }

    private void DrawRoundRect(Graphics g, Pen p, Brush b, Rectangle rc)
    {
      Rectangle arc = rc;
      // The end caps are ellipses rc.Height tall and at most a third of the width wide; for a
      // 126x22 rectangle, arc.Width is min(22, 42) = 22. A collapsed rectangle draws nothing.
      arc.Width = Math.Min(rc.Height, rc.Width / 3);
      if (arc.Width <= 0 || arc.Height <= 0)
      {
        return;
      }

      Rectangle arc2 = arc;
      arc2.X = rc.Right - arc.Width;

      // The straight edges run between the caps and are shortened by rc.Height at each end.
      rc.X += rc.Height;
      rc.Width -= 2 * rc.Height;

      using (GraphicsPath gp = new GraphicsPath())
      {
        // The path runs clockwise: the top edge, the right cap from 270 degrees through 180, the
        // bottom edge back, then the left cap from 90, and closes.
        gp.AddLine(rc.X, rc.Y, rc.Right, rc.Y);
        gp.AddArc(arc2, 270, 180);
        gp.AddLine(rc.Right, rc.Bottom, rc.X, rc.Bottom);
        gp.AddArc(arc, 90, 180);
        gp.CloseFigure();

        if (b != null)
        {
          g.FillPath(b, gp);
        }
        if (p != null)
        {
          g.DrawPath(p, gp);
        }
      }
    }

    [Flags]
    public enum CSHARP_FILTER_FORMAT
    {
      NONE = 0,
      ESCAPE_APOSTROPHES = 1,
    }
    public string GetFormattedText(CSHARP_FILTER_FORMAT filterFormat)
    {
      string strResult = this._SearchTextBox.Text;

      if (filterFormat.HasFlag(CSHARP_FILTER_FORMAT.ESCAPE_APOSTROPHES))
      {
        // Each apostrophe is doubled, so it's becomes it''s.
        strResult = strResult.Replace("'", "''");
      }

      return strResult;
    }

    public void SelectAll()
    {
      _SearchTextBox.SelectAll();
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing && components != null)
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
      ComponentResourceManager resources = new ComponentResourceManager(typeof(SearchTextBox));
      _IconLabel = new Label();
      _ClearLabel = new Label();
      _WatermarkLabel = new Label();
      _SearchTextBox = new TextBox();
      this.SuspendLayout();
      //
      // _IconLabel
      //
      _IconLabel.BackColor = Color.Transparent;
      _IconLabel.Dock = DockStyle.Left;
      _IconLabel.Image = (Image)resources.GetObject("_IconLabel.Image");
      _IconLabel.ImageAlign = ContentAlignment.MiddleLeft;
      _IconLabel.Location = new Point(0, 0);
      _IconLabel.Name = "_IconLabel";
      _IconLabel.Padding = new Padding(6, 0, 0, 0);
      _IconLabel.Size = new Size(24, 24);
      _IconLabel.TabIndex = 5;
      //
      // _ClearLabel
      //
      _ClearLabel.BackColor = Color.Transparent;
      _ClearLabel.Dock = DockStyle.Right;
      _ClearLabel.Image = (Image)resources.GetObject("_ClearLabel.Image");
      _ClearLabel.ImageAlign = ContentAlignment.MiddleRight;
      _ClearLabel.Location = new Point(108, 0);
      _ClearLabel.Name = "_ClearLabel";
      _ClearLabel.Size = new Size(20, 24);
      _ClearLabel.TabIndex = 6;
      _ClearLabel.Click += _ClearLabel_Click;
      //
      // _WatermarkLabel
      //
      _WatermarkLabel.Anchor = AnchorStyles.None;
      _WatermarkLabel.AutoSize = true;
      _WatermarkLabel.BackColor = Color.Transparent;
      _WatermarkLabel.ForeColor = SystemColors.ControlDark;
      _WatermarkLabel.Location = new Point(18, 1);
      _WatermarkLabel.Name = "_WatermarkLabel";
      _WatermarkLabel.Size = new Size(41, 13);
      _WatermarkLabel.TabIndex = 7;
      _WatermarkLabel.Text = "Search";
      _WatermarkLabel.TextAlign = ContentAlignment.MiddleLeft;
      _WatermarkLabel.Click += _WatermarkLabel_Click;
      //
      // _SearchTextBox
      //
      _SearchTextBox.Anchor = AnchorStyles.None;
      _SearchTextBox.BackColor = SystemColors.Window;
      _SearchTextBox.BorderStyle = BorderStyle.None;
      _SearchTextBox.Location = new Point(24, 5);
      _SearchTextBox.Margin = new Padding(0);
      _SearchTextBox.Name = "_SearchTextBox";
      _SearchTextBox.Size = new Size(86, 13);
      _SearchTextBox.TabIndex = 4;
      _SearchTextBox.TextChanged += _SearchTextBox_TextChanged;
      _SearchTextBox.Enter += _SearchTextBox_Enter;
      _SearchTextBox.KeyPress += _SearchTextBox_KeyPress;
      _SearchTextBox.KeyUp += _SearchTextBox_KeyUp;
      _SearchTextBox.Leave += _SearchTextBox_Leave;
      _SearchTextBox.PreviewKeyDown += _SearchTextBox_PreviewKeyDown;
      //
      // SearchTextBox
      //
      this.AutoScaleDimensions = new SizeF(96F, 96F);
      this.AutoScaleMode = AutoScaleMode.Dpi;
      this.Controls.Add(_WatermarkLabel);
      this.Controls.Add(_SearchTextBox);
      this.Controls.Add(_IconLabel);
      this.Controls.Add(_ClearLabel);
      this.Name = "SearchTextBox";
      this.Size = new Size(128, 24);
      this.ResumeLayout(false);
      this.PerformLayout();
    }
  }
}
