using System;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using DALRINOR.Common.Utils;

namespace VELVATEC.ZENMEDOR
{
    /// <summary>
    /// Help / System Info (also a click on the connection label): what technical support asks for - the release,
    /// the database connection, the machine - with the assembly versions here and those the database expects.
    /// </summary>
    internal class SystemInfoForm : Core.ZENMEDORBaseForm
    {
        #region Private Locals

        private TextBox _InfoTextBox;
        private Button _LocalVersionsButton;
        private Button _RequiredVersionsButton;
        private Button _CopyButton;
        private Button _CloseButton;

        #endregion

        public SystemInfoForm()
        {
            this.InitializeComponent();
            // The text is built once when the window opens and is not refreshed.
            this._InfoTextBox.Text = BuildSystemInfo();
        }

        private void InitializeComponent()
        {
            this._InfoTextBox = new TextBox();
            this._LocalVersionsButton = new Button();
            this._RequiredVersionsButton = new Button();
            this._CopyButton = new Button();
            this._CloseButton = new Button();
            this.SuspendLayout();
            // 
            // _InfoTextBox
            // 
            this._InfoTextBox.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this._InfoTextBox.Location = new Point(12, 12);
            this._InfoTextBox.Size = new Size(520, 240);
            this._InfoTextBox.Multiline = true;
            this._InfoTextBox.ReadOnly = true;
            this._InfoTextBox.ScrollBars = ScrollBars.Both;
            this._InfoTextBox.WordWrap = false;
            this._InfoTextBox.Name = "_InfoTextBox";
            // 
            // _LocalVersionsButton
            // 
            this._LocalVersionsButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            this._LocalVersionsButton.Location = new Point(12, 262);
            this._LocalVersionsButton.Size = new Size(130, 23);
            this._LocalVersionsButton.Text = "&Assembly Versions...";
            this._LocalVersionsButton.Click += new EventHandler(this._LocalVersionsButton_Click);
            // 
            // _RequiredVersionsButton
            // 
            this._RequiredVersionsButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            this._RequiredVersionsButton.Location = new Point(148, 262);
            this._RequiredVersionsButton.Size = new Size(130, 23);
            this._RequiredVersionsButton.Text = "&Expected Versions...";
            this._RequiredVersionsButton.Click += new EventHandler(this._RequiredVersionsButton_Click);
            // 
            // _CopyButton
            // 
            this._CopyButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this._CopyButton.Location = new Point(376, 262);
            this._CopyButton.Size = new Size(75, 23);
            this._CopyButton.Text = "&Copy";
            this._CopyButton.Click += new EventHandler(this._CopyButton_Click);
            // 
            // _CloseButton
            // 
            this._CloseButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this._CloseButton.DialogResult = DialogResult.Cancel;
            this._CloseButton.Location = new Point(457, 262);
            this._CloseButton.Size = new Size(75, 23);
            this._CloseButton.Text = "Close";
            // 
            // SystemInfoForm
            // 
            this.CancelButton = this._CloseButton;
            this.ClientSize = new Size(544, 297);
            this.Controls.Add(this._InfoTextBox);
            this.Controls.Add(this._LocalVersionsButton);
            this.Controls.Add(this._RequiredVersionsButton);
            this.Controls.Add(this._CopyButton);
            this.Controls.Add(this._CloseButton);
            this.MinimizeBox = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Icon = Properties.Resources.information_icon;
            this.Name = "SystemInfoForm";
            this.Text = "System Info";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private static string BuildSystemInfo()
        {
            var info = new StringBuilder();
            info.AppendLine("ZENMEDOR Release Version: " + Utils.ReleaseVersionString);
            info.AppendLine("Program Version: " + typeof(SystemInfoForm).Assembly.GetName().Version);
            // Brackets make leading or trailing spaces in the names visible.
            info.AppendLine(string.Format("Database: [{0}] on [{1}]", Utils.ConnectionInfo.Database, Utils.ConnectionInfo.Server));
            info.AppendLine("User: " + Utils.UserInfo.UserName);
            info.AppendLine();
            info.AppendLine("Machine Name: " + Environment.MachineName);
            // OSVersion adds the platform and exact version number beside the friendly name.
            info.AppendLine("Operating System: " + CommonUtils.WindowsInformation.FriendlyWindowsName + " (" + Environment.OSVersion + ")");
            info.AppendLine("Processors: " + CommonUtils.WindowsInformation.NumberOfProcessors);
            info.AppendLine("Total RAM: " + CommonUtils.WindowsInformation.TotalRAM);
            info.AppendLine("Runtime Version: " + Environment.Version);
            info.AppendLine("Program Folder: " + AppDomain.CurrentDomain.BaseDirectory);
            info.AppendLine("Local Data Folder: " + Core.CoreUtils.LocalAppDataPath);
            info.AppendLine();
            info.AppendLine("Technical Support: " + Utils.TechSupportInfo);
            return info.ToString();
        }

        private void _LocalVersionsButton_Click(object sender, EventArgs e)
        {
            try
            {
                Utils.ShowLocalVersionInfoDataTable(this);
            }
            catch (Exception exc)
            {
                exc.DisplayException(this);
            }
        }

        private void _RequiredVersionsButton_Click(object sender, EventArgs e)
        {
            try
            {
                // The expected versions are read from the database through this connection.
                Utils.ShowRequiredVersionInfoDataTable(this, Utils.ConnectionInfo);
            }
            catch (Exception exc)
            {
                exc.DisplayException(this);
            }
        }

        private void _CopyButton_Click(object sender, EventArgs e)
        {
            try
            {
                // SetText throws on an empty string; this text is never empty because the labels
                // are always written. A busy clipboard throws and is shown here.
                Clipboard.SetText(this._InfoTextBox.Text);
            }
            catch (Exception exc)
            {
                exc.DisplayException(this);
            }
        }
    }
}
