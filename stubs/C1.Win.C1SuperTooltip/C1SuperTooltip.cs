// Stand-in for C1.Win.C1SuperTooltip's C1SuperTooltip: a component that keeps a tip per control
// (shown on hover) and shows a tip on demand beside a control or a menu item, on a plain WinForms
// ToolTip. Tips may carry simple HTML markup: <br> and </tr> break lines, other tags are dropped.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Net;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace C1.Win.C1SuperTooltip
{
    public class C1SuperTooltip : Component
    {
        private readonly ToolTip _HoverTips = new ToolTip();
        private readonly ToolTip _ShownTips = new ToolTip();

        public C1SuperTooltip()
        {
        }

        public C1SuperTooltip(IContainer container) : this()
        {
            container?.Add(this);
        }

        public Font Font { get; set; } = SystemFonts.DefaultFont;

        public RightToLeft RightToLeft { get; set; }

        public bool IsBalloon
        {
            get { return _ShownTips.IsBalloon; }
            set { _HoverTips.IsBalloon = value; _ShownTips.IsBalloon = value; }
        }

        public bool RoundedCorners { get; set; }

        public void SetToolTip(Control control, string text)
        {
            _HoverTips.SetToolTip(control, ToPlainText(text));
        }

        public void Show(string text, Control control, int duration)
        {
            Show(text, control, 0, control.Height, duration);
        }

        public void Show(string text, Control control, Point location, int duration)
        {
            Show(text, control, location.X, location.Y, duration);
        }

        public void Show(string text, Control control, int x, int y, int duration)
        {
            var plain = ToPlainText(text);
            if (duration > 0)
                _ShownTips.Show(plain, control, x, y, duration);
            else
                _ShownTips.Show(plain, control, x, y);
        }

        /// <summary>Shows the tip under a menu or tool strip item, on the strip that holds it.</summary>
        public void Show(string text, ToolStripItem item, int duration)
        {
            var owner = item.Owner ?? item.GetCurrentParent();
            if (owner == null)
                return;
            Show(text, owner, item.Bounds.Left, item.Bounds.Bottom, duration);
        }

        private static string ToPlainText(string text)
        {
            if (string.IsNullOrEmpty(text))
                return string.Empty;
            var broken = Regex.Replace(text, @"<\s*br\s*/?\s*>|<\s*/\s*tr\s*>|<\s*parm\s+line\s*=\s*'yes'\s*/\s*>", "\n", RegexOptions.IgnoreCase);
            var stripped = Regex.Replace(broken, "<[^>]*>", string.Empty);
            var lines = WebUtility.HtmlDecode(stripped).Replace("\r", string.Empty).Split('\n');
            for (int i = 0; i < lines.Length; i++)
                lines[i] = lines[i].Trim();
            return string.Join(Environment.NewLine, lines).Trim();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _HoverTips.Dispose();
                _ShownTips.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
