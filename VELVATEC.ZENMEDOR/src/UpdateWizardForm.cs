using System;
using System.Drawing;
using System.Windows.Forms;
using DALRINOR.Common.Extensions;
using DALRINOR.Common.Utils;
using DALRINOR.Common.WinForms;
using VELVATEC.Common;

namespace VELVATEC.ZENMEDOR
{
    /// <summary>
    /// Shows an available program update (its version and description) and, when the user chooses to install it,
    /// downloads its installer. ShowUpdate returns the installer's path, or null when cancelled or not downloaded;
    /// MainForm then runs it.
    /// </summary>
    internal class UpdateWizardForm : Core.ZENMEDORBaseForm
    {
        #region Private Locals

        private readonly UpdateWizard _UpdateWizard;
        private string _UpdateFile;
        private Label _VersionLabel;
        private TextBox _DescriptionTextBox;
        private Button _InstallButton;
        private Button _CancelButton;

        #endregion

        private UpdateWizardForm(UpdateWizard updateWizard)
        {
            this._UpdateWizard = updateWizard;
            this.InitializeComponent();
            this._VersionLabel.Text = string.Format("ZENMEDOR {0} is available (this is {1}).", updateWizard.UpdateVersion, updateWizard.CurrentVersion);
            this._DescriptionTextBox.Text = updateWizard.UpdateDescription;
        }

        internal static string ShowUpdate(UpdateWizard updateWizard, IWin32Window owner)
        {
            if (updateWizard == null)
            {
                throw new ArgumentNullException("updateWizard", "Parameter 'updateWizard' can not be null.");
            }
            // No dialog is shown, and null is returned, unless the check found an update.
            if (updateWizard.CheckForUpdateResult != UpdateWizardResult.UpdateAvailable) { return null; }
            using (var form = new UpdateWizardForm(updateWizard))
            {
                return form.ShowDialog(owner) == DialogResult.OK ? form._UpdateFile : null;
            }
        }

        private void InitializeComponent()
        {
            this._VersionLabel = new Label();
            this._DescriptionTextBox = new TextBox();
            this._InstallButton = new Button();
            this._CancelButton = new Button();
            this.SuspendLayout();
            // 
            // _VersionLabel
            // 
            this._VersionLabel.Location = new Point(12, 9);
            this._VersionLabel.Size = new Size(440, 20);
            // 
            // _DescriptionTextBox
            // 
            this._DescriptionTextBox.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this._DescriptionTextBox.Location = new Point(12, 32);
            this._DescriptionTextBox.Size = new Size(440, 180);
            this._DescriptionTextBox.Multiline = true;
            this._DescriptionTextBox.ReadOnly = true;
            this._DescriptionTextBox.ScrollBars = ScrollBars.Vertical;
            // 
            // _InstallButton
            // 
            this._InstallButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this._InstallButton.Location = new Point(266, 220);
            this._InstallButton.Size = new Size(105, 23);
            this._InstallButton.Text = "&Download && Install";
            this._InstallButton.Click += new EventHandler(this._InstallButton_Click);
            // 
            // _CancelButton
            // 
            this._CancelButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this._CancelButton.DialogResult = DialogResult.Cancel;
            this._CancelButton.Location = new Point(377, 220);
            this._CancelButton.Size = new Size(75, 23);
            this._CancelButton.Text = "Cancel";
            // 
            // UpdateWizardForm
            // 
            this.AcceptButton = this._InstallButton;
            this.CancelButton = this._CancelButton;
            this.ClientSize = new Size(464, 255);
            this.Controls.Add(this._VersionLabel);
            this.Controls.Add(this._DescriptionTextBox);
            this.Controls.Add(this._InstallButton);
            this.Controls.Add(this._CancelButton);
            this.MinimizeBox = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Name = "UpdateWizardForm";
            this.Text = "ZENMEDOR Update";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private void _InstallButton_Click(object sender, EventArgs e)
        {
            // The outer catch covers failures building or showing the progress form itself.
            try
            {
                string updateFile = null;
                using (var lprForm = new LongProcessRunnerForm(() =>
                    {
                        try
                        {
                            // Result rethrows a download failure wrapped in AggregateException,
                            // and that wrapper is what gets displayed.
                            updateFile = this._UpdateWizard.DownloadUpdateAsync().Result;
                        }
                        catch (Exception exc)
                        {
                            // The error is shown on the form's thread and swallowed, leaving
                            // updateFile null.
                            this.DoOnUIThread(new MethodInvoker(() => { exc.DisplayException(this); }));
                        }
                    }, "Downloading Update..."))
                {
                    lprForm.ShowDialog(this);
                }
                // A failed download leaves the dialog open, so the user can retry or cancel.
                if (string.IsNullOrEmpty(updateFile)) { return; }
                this._UpdateFile = updateFile;
                // Setting DialogResult closes the modal dialog; ShowUpdate then returns
                // _UpdateFile.
                this.DialogResult = DialogResult.OK;
            }
            catch (Exception exc)
            {
                exc.DisplayException(this);
            }
        }
    }
}
