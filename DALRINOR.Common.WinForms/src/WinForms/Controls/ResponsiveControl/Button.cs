/*
 * A button that grows and shrinks to fit its content and docks to fill its container.
 */
using DALRINOR.WinForms.Controls.Properties;
using System.Windows.Forms;

namespace DALRINOR.WinForms.Controls.ResponsiveControl
{
    public class Button : System.Windows.Forms.Button
    {
        public Button() : base()
        {
            AutoSizeMode = AutoSizeMode.GrowAndShrink;
            AutoSize = true;
            Dock = DockStyle.Fill;
        }
    }
}
