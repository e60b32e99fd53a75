// Stand-in for ExceptionMessageBox (Microsoft.SqlServer.MessageBox), which no package registry
// serves: a plain WinForms dialog that shows the exception's message (and the messages of its
// inner exceptions), or a given text, with the buttons asked for and an optional check box.
using System;
using System.Drawing;
using System.Text;
using System.Windows.Forms;

namespace Microsoft.SqlServer.MessageBox
{
    public enum ExceptionMessageBoxButtons
    {
        OK,
        YesNo
    }

    public enum ExceptionMessageBoxSymbol
    {
        Error,
        Asterisk
    }

    public class ExceptionMessageBox
    {
        readonly string _Text;
        readonly string _Caption;
        readonly ExceptionMessageBoxButtons _Buttons;
        readonly ExceptionMessageBoxSymbol _Symbol;

        public ExceptionMessageBox(Exception exception)
        {
            var text = new StringBuilder();
            for (var ex = exception; ex != null; ex = ex.InnerException)
            {
                if (text.Length > 0)
                {
                    text.AppendLine().AppendLine();
                }
                text.Append(ex.Message);
            }
            _Text = text.ToString();
            _Caption = exception?.GetType().Name ?? "Error";
            _Buttons = ExceptionMessageBoxButtons.OK;
            _Symbol = ExceptionMessageBoxSymbol.Error;
        }

        public ExceptionMessageBox(string text, string caption, ExceptionMessageBoxButtons buttons, ExceptionMessageBoxSymbol symbol)
        {
            _Text = text;
            _Caption = caption;
            _Buttons = buttons;
            _Symbol = symbol;
        }

        /// <summary>
        /// Kept but never used: no tool bar is shown, unlike ExceptionMessageBox, whose tool bar
        /// offers copying the message.
        /// </summary>
        public bool ShowToolBar { get; set; } = true;
        public bool ShowCheckBox { get; set; }
        public string CheckBoxText { get; set; } = "";
        public bool IsCheckBoxChecked { get; set; }

        public DialogResult Show(IWin32Window owner)
        {
            using (var form = new Form())
            {
                form.Text = _Caption;
                form.FormBorderStyle = FormBorderStyle.FixedDialog;
                form.StartPosition = owner == null ? FormStartPosition.CenterScreen : FormStartPosition.CenterParent;
                form.MinimizeBox = false;
                form.MaximizeBox = false;
                form.ShowInTaskbar = owner == null;
                form.ClientSize = new Size(460, 220);

                var icon = new PictureBox
                {
                    Image = (_Symbol == ExceptionMessageBoxSymbol.Error ? SystemIcons.Error : SystemIcons.Asterisk).ToBitmap(),
                    SizeMode = PictureBoxSizeMode.AutoSize,
                    Location = new Point(12, 12)
                };
                var message = new TextBox
                {
                    Text = (_Text ?? "").Replace("\r\n", "\n").Replace("\n", Environment.NewLine),
                    Multiline = true,
                    ReadOnly = true,
                    BorderStyle = BorderStyle.None,
                    ScrollBars = ScrollBars.Vertical,
                    BackColor = form.BackColor,
                    Location = new Point(60, 12),
                    Size = new Size(388, 130),
                    Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Bottom
                };
                var checkBox = new CheckBox
                {
                    Text = CheckBoxText,
                    Checked = IsCheckBoxChecked,
                    Visible = ShowCheckBox,
                    AutoSize = true,
                    Location = new Point(60, 150)
                };
                form.Controls.Add(icon);
                form.Controls.Add(message);
                form.Controls.Add(checkBox);

                var buttons = _Buttons == ExceptionMessageBoxButtons.YesNo
                    ? new[] { DialogResult.Yes, DialogResult.No }
                    : new[] { DialogResult.OK };
                var x = form.ClientSize.Width - 12;
                for (int i = buttons.Length - 1; i >= 0; i--)
                {
                    var button = new Button
                    {
                        Text = buttons[i].ToString(),
                        DialogResult = buttons[i],
                        Size = new Size(80, 26),
                        Anchor = AnchorStyles.Bottom | AnchorStyles.Right
                    };
                    x -= button.Width;
                    button.Location = new Point(x, form.ClientSize.Height - 38);
                    x -= 8;
                    form.Controls.Add(button);
                    if (i == 0)
                    {
                        form.AcceptButton = button;
                    }
                }

                var result = owner == null ? form.ShowDialog() : form.ShowDialog(owner);
                IsCheckBoxChecked = checkBox.Checked;
                return result;
            }
        }
    }
}
