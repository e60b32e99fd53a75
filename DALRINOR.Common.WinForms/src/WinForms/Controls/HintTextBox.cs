/*
 * A text box that draws grey hint text over itself whenever it is empty, has no focus and has a
 * non-empty hint.
 */
using System.Drawing;
using System.Drawing.Design;
using System.ComponentModel;
using System.Windows.Forms;

namespace DALRINOR.WinForms.Controls
{
    public class HintTextBox : TextBox
    {
        private string _HintText;

        [Description("Hint text to display when empty")]
        [Category("Appearance")]
        [Browsable(true)]
        public string Hint
        {
            get { return this._HintText; }
            set
            {
                // Invalidating forces a repaint so a new hint shows at once.
                this._HintText = value;
                this.Invalidate();
            }
        }

        protected override void WndProc(ref System.Windows.Forms.Message m)
        {
            // The base paint runs first, so the hint is drawn on top of the empty box rather than
            // erased by it.
            base.WndProc(ref m);

            //WM_PAINT
            //we actually check for 0xF -> decimal 15
            if (m.Msg == 15 && !this.Focused && string.IsNullOrEmpty(this.Text) && !string.IsNullOrEmpty(this.Hint))
            {
                // The Graphics is disposed after each paint because it is created fresh every
                // time.
                using (System.Drawing.Graphics g = this.CreateGraphics())
                {
                    TextRenderer.DrawText(g, this.Hint, this.Font, this.ClientRectangle, SystemColors.GrayText, this.BackColor, TextFormatFlags.Default);
                }
            }
        }
    }
}
