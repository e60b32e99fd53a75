// Stand-in for the Skybound.VisualTips library: a tip (title, title image, text, font) and the
// provider that keeps tips per component and shows one beside a control.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Skybound.VisualTips.Rendering;

namespace Skybound.VisualTips
{
    public class VisualTip
    {
        public string Title { get; set; }

        public Image TitleImage { get; set; }

        public string Text { get; set; }

        /// <summary>
        /// Kept but never applied to the shown tip, unlike VisualTips, which draws the tip in this
        /// font.
        /// </summary>
        public Font Font { get; set; } = SystemFonts.DefaultFont;
    }

    public enum VisualTipDisplayMode
    {
        /// <summary>Tips show only when the program calls ShowTip.</summary>
        ShowCustom,
    }

    [Flags]
    public enum VisualTipDisplayOptions
    {
        RelativeCenter = 1,
        RelativeVerticalAlignTop = 2,
        RelativeHorizontalAlignCenter = 4,
    }

    public class VisualTipProvider
    {
        private readonly Dictionary<object, VisualTip> _Tips = new Dictionary<object, VisualTip>();
        private ToolTip _ToolTip;
        private Control _ShownOn;
        private DateTime _ShownUntil;
        private const int ShowMilliseconds = 5000;

        public VisualTipRenderer Renderer { get; set; }

        public VisualTipDisplayMode DisplayMode { get; set; }

        public bool IsTipDisplayed => _ShownOn != null && !_ShownOn.IsDisposed && DateTime.Now < _ShownUntil;

        public void SetVisualTip(object component, VisualTip tip)
        {
            if (tip == null)
                _Tips.Remove(component);
            else
                _Tips[component] = tip;
        }

        /// <summary>Shows the tip for the area (screen coordinates) of the control, until the control is left.</summary>
        public void ShowTip(VisualTip tip, Rectangle area, Control control, VisualTipDisplayOptions options)
        {
            HideTip();
            _ToolTip = new ToolTip { ToolTipTitle = tip.Title ?? string.Empty, IsBalloon = false };
            // Any title image shows as the standard error icon, not the image itself as in
            // VisualTips.
            if (tip.TitleImage != null)
                _ToolTip.ToolTipIcon = ToolTipIcon.Error;
            if (Renderer != null)
                _ToolTip.BackColor = Renderer.BackColor;
            var client = control.RectangleToClient(area);
            var x = (options & VisualTipDisplayOptions.RelativeHorizontalAlignCenter) != 0 ? client.Left + client.Width / 2 : client.Left;
            var y = (options & VisualTipDisplayOptions.RelativeVerticalAlignTop) != 0 ? client.Top - control.Height - 8 : client.Bottom;
            _ShownOn = control;
            _ShownUntil = DateTime.Now.AddMilliseconds(ShowMilliseconds);
            _ToolTip.Show(tip.Text ?? string.Empty, control, x, y, ShowMilliseconds);
            control.Leave += Control_Leave;
        }

        private void Control_Leave(object sender, EventArgs e)
        {
            HideTip();
        }

        private void HideTip()
        {
            if (_ShownOn != null)
            {
                _ShownOn.Leave -= Control_Leave;
                if (!_ShownOn.IsDisposed)
                    _ToolTip?.Hide(_ShownOn);
            }
            _ToolTip?.Dispose();
            _ToolTip = null;
            _ShownOn = null;
        }
    }
}
