using System;
using System.Drawing;
using System.Windows.Forms;
using DALRINOR.Common.Utils;

namespace VELVATEC.ZENMEDOR
{
    /// <summary>
    /// Tools / Cloud Management / View ZENMEDOR Cloud Key: shows the stored cloud key (read only) so it can be
    /// copied to another install or the mobile app. MainForm opens it only when a key is stored.
    /// </summary>
    internal class ViewCloudKeyForm : Core.ZENMEDORBaseForm
    {
        #region Private Locals

        private Label _InfoLabel;
        private TextBox _KeyTextBox;
        private Button _CopyButton;
        private Button _CloseButton;

        #endregion

        public ViewCloudKeyForm()
        {
            this.InitializeComponent();
            // Read once, when the form is built.
            this._KeyTextBox.Text = Utils.ZENMEDOROverseer.AzureContainerKey;
        }

        private void InitializeComponent()
        {
            this._InfoLabel = new Label();
            this._KeyTextBox = new TextBox();
            this._CopyButton = new Button();
            this._CloseButton = new Button();
            this.SuspendLayout();
            // 
            // _InfoLabel
            // 
            this._InfoLabel.Location = new Point(12, 9);
            this._InfoLabel.Size = new Size(420, 32);
            this._InfoLabel.Text = "ZENMEDOR Cloud Key can be used for Online Backups, Local Job Manager Export to Cloud, and Local Job Manager Mobile.";
            // 
            // _KeyTextBox
            // 
            this._KeyTextBox.Location = new Point(12, 46);
            this._KeyTextBox.Size = new Size(420, 20);
            this._KeyTextBox.ReadOnly = true;
            this._KeyTextBox.Name = "_KeyTextBox";
            // 
            // _CopyButton
            // 
            this._CopyButton.Location = new Point(276, 78);
            this._CopyButton.Size = new Size(75, 23);
            this._CopyButton.Text = "&Copy";
            this._CopyButton.Click += new EventHandler(this._CopyButton_Click);
            // 
            // _CloseButton
            // 
            this._CloseButton.DialogResult = DialogResult.Cancel;
            this._CloseButton.Location = new Point(357, 78);
            this._CloseButton.Size = new Size(75, 23);
            this._CloseButton.Text = "Close";
            // 
            // ViewCloudKeyForm
            // 
            this.CancelButton = this._CloseButton;
            this.ClientSize = new Size(444, 112);
            this.Controls.Add(this._InfoLabel);
            this.Controls.Add(this._KeyTextBox);
            this.Controls.Add(this._CopyButton);
            this.Controls.Add(this._CloseButton);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Icon = Properties.Resources.application_key_icon;
            this.Name = "ViewCloudKeyForm";
            this.Text = "View ZENMEDOR Cloud Key";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private void _CopyButton_Click(object sender, EventArgs e)
        {
            try
            {
                // Clipboard.SetText throws ArgumentNullException for null or empty text, and
                // ExternalException when another process holds the clipboard.
                Clipboard.SetText(this._KeyTextBox.Text);
            }
            catch (Exception exc)
            {
                // Failures are shown to the user, and the dialog stays open.
                exc.DisplayException(this);
            }
        }
    }
}
