using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DALRINOR.Common.AzureStorage;
using DALRINOR.Common.Utils;

namespace VELVATEC.ZENMEDOR
{
    /// <summary>
    /// Tools / Cloud Management / Cloud File Storage Cleanup: lists the files stored in this install's cloud container
    /// (the one the ZENMEDOR Cloud Key names) and deletes the ones the user ticks.
    /// </summary>
    internal class CloudFileManagementForm : Core.ZENMEDORBaseForm
    {
        #region Private Locals

        private Label _InfoLabel;
        private CheckedListBox _FilesListBox;
        private Button _RefreshButton;
        private Button _DeleteButton;
        private Button _CloseButton;

        #endregion

        public CloudFileManagementForm()
        {
            this.InitializeComponent();
        }

        private void InitializeComponent()
        {
            this._InfoLabel = new Label();
            this._FilesListBox = new CheckedListBox();
            this._RefreshButton = new Button();
            this._DeleteButton = new Button();
            this._CloseButton = new Button();
            this.SuspendLayout();
            // 
            // _InfoLabel
            // 
            this._InfoLabel.Location = new Point(12, 9);
            this._InfoLabel.Size = new Size(440, 20);
            this._InfoLabel.Text = "Files stored in the cloud. Tick the ones to delete.";
            // 
            // _FilesListBox
            // 
            this._FilesListBox.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this._FilesListBox.Location = new Point(12, 32);
            this._FilesListBox.Size = new Size(440, 260);
            this._FilesListBox.CheckOnClick = true;
            this._FilesListBox.IntegralHeight = false;
            this._FilesListBox.Name = "_FilesListBox";
            // 
            // _RefreshButton
            // 
            this._RefreshButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            this._RefreshButton.Location = new Point(12, 300);
            this._RefreshButton.Size = new Size(75, 23);
            this._RefreshButton.Text = "&Refresh";
            this._RefreshButton.Click += new EventHandler(this._RefreshButton_Click);
            // 
            // _DeleteButton
            // 
            this._DeleteButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this._DeleteButton.Location = new Point(286, 300);
            this._DeleteButton.Size = new Size(85, 23);
            this._DeleteButton.Text = "&Delete Ticked";
            this._DeleteButton.Click += new EventHandler(this._DeleteButton_Click);
            // 
            // _CloseButton
            // 
            this._CloseButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this._CloseButton.DialogResult = DialogResult.Cancel;
            this._CloseButton.Location = new Point(377, 300);
            this._CloseButton.Size = new Size(75, 23);
            this._CloseButton.Text = "Close";
            // 
            // CloudFileManagementForm
            // 
            this.CancelButton = this._CloseButton;
            this.ClientSize = new Size(464, 335);
            this.Controls.Add(this._InfoLabel);
            this.Controls.Add(this._FilesListBox);
            this.Controls.Add(this._RefreshButton);
            this.Controls.Add(this._DeleteButton);
            this.Controls.Add(this._CloseButton);
            this.MinimizeBox = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Icon = Properties.Resources.cloud_icon;
            this.Name = "CloudFileManagementForm";
            this.Text = "Cloud File Storage Cleanup";
            this.Load += new EventHandler(this._RefreshButton_Click);
            this.ResumeLayout(false);
        }

        private AzureStorageHelper CreateHelper()
        {
            return new AzureStorageHelper(Core.ZENMEDOROverseer.AzureConnectionString);
        }

        /// <summary>
        /// An async void handler. Every exception is caught here, since one escaping it could not
        /// be caught by a caller.
        /// </summary>
        private async void _RefreshButton_Click(object sender, EventArgs e)
        {
            try
            {
                this.Cursor = Cursors.WaitCursor;
                List<string> files = await this.CreateHelper().GetBlobList(Utils.ZENMEDOROverseer.AzureContainerKey);
                // Cleared only after the list arrives, so a failed fetch leaves the previous list
                // showing.
                this._FilesListBox.Items.Clear();
                foreach (var file in files.OrderBy(f => f))
                {
                    this._FilesListBox.Items.Add(file, false);
                }
            }
            catch (Exception exc)
            {
                exc.DisplayException(this);
            }
            finally
            {
                this.Cursor = Cursors.Default;
            }
        }

        private async void _DeleteButton_Click(object sender, EventArgs e)
        {
            try
            {
                // Copied first because removing items changes CheckedItems during the loop.
                var toDelete = this._FilesListBox.CheckedItems.Cast<string>().ToList();
                // Nothing ticked: no prompt and no call.
                if (toDelete.Count == 0) { return; }
                var message = string.Format("Delete {0} file(s) from the cloud? This can not be undone.", toDelete.Count);
                if (MessageBox.Show(this, message, "Delete Cloud Files", MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes) { return; }
                this.Cursor = Cursors.WaitCursor;
                var helper = this.CreateHelper();
                foreach (var file in toDelete)
                {
                    // Deletes run one at a time. The first failure stops the loop.
                    await helper.DeleteFileFromContainer(Utils.ZENMEDOROverseer.AzureContainerKey, file);
                    // Each file leaves the list only after its delete succeeds, so after a failure
                    // the files not yet deleted stay listed and ticked.
                    this._FilesListBox.Items.Remove(file);
                }
            }
            catch (Exception exc)
            {
                exc.DisplayException(this);
            }
            finally
            {
                this.Cursor = Cursors.Default;
            }
        }
    }
}
