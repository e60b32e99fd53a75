using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DALRINOR.Common.AzureStorage;
using DALRINOR.Common.Extensions;
using DALRINOR.Common.Utils;
using DALRINOR.Common.WinForms;
using VELVATEC.ZENMEDOR.Core;
using DAL = DALRINOR.Common.DB.PCL.DALUtils;

namespace VELVATEC.ZENMEDOR
{
    /// <summary>
    /// Tools / ZENMEDOR Online Backups (and the backup reminder in the status bar): backs the database's contracts up to
    /// this install's cloud container and restores them from there. A backup is one zip made by ContractBulkExporter,
    /// stored as BACKUP_PREFIX + date + ".zip"; a restore downloads one and loads it through BulkImportForm
    /// (RestoreOnlineBackup mode). Without a ZENMEDOR Cloud Key the window only says how to get one.
    /// </summary>
    internal class OnlineBackupForm : Core.ZENMEDORBaseForm
    {
        /// <summary>
        /// Changing the prefix hides every existing backup from the list and from GetBackupDate.
        /// </summary>
        internal const string BACKUP_PREFIX = "ZENMEDORBackup_";
        /// <summary>
        /// Changing this makes older backups unparseable by GetBackupDate and can break the
        /// newest-first order of the list. It must stay free of characters that are invalid in file
        /// names.
        /// </summary>
        private const string BACKUP_DATE_FORMAT = "yyyy-MM-dd_HH-mm-ss";

        #region Private Locals

        private Label _InfoLabel;
        private ListBox _BackupsListBox;
        private Button _BackupButton;
        private Button _RestoreButton;
        private Button _CloseButton;

        #endregion

        public OnlineBackupForm()
        {
            this.InitializeComponent();
        }

        private void InitializeComponent()
        {
            this._InfoLabel = new Label();
            this._BackupsListBox = new ListBox();
            this._BackupButton = new Button();
            this._RestoreButton = new Button();
            this._CloseButton = new Button();
            this.SuspendLayout();
            // 
            // _InfoLabel
            // 
            this._InfoLabel.Location = new Point(12, 9);
            this._InfoLabel.Size = new Size(440, 45);
            // 
            // _BackupsListBox
            // 
            this._BackupsListBox.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this._BackupsListBox.Location = new Point(12, 58);
            this._BackupsListBox.Size = new Size(440, 220);
            this._BackupsListBox.IntegralHeight = false;
            this._BackupsListBox.Name = "_BackupsListBox";
            // 
            // _BackupButton
            // 
            this._BackupButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            this._BackupButton.Location = new Point(12, 288);
            this._BackupButton.Size = new Size(90, 23);
            this._BackupButton.Text = "&Backup Now";
            this._BackupButton.Click += new EventHandler(this._BackupButton_Click);
            // 
            // _RestoreButton
            // 
            this._RestoreButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            this._RestoreButton.Location = new Point(108, 288);
            this._RestoreButton.Size = new Size(90, 23);
            this._RestoreButton.Text = "&Restore...";
            this._RestoreButton.Click += new EventHandler(this._RestoreButton_Click);
            // 
            // _CloseButton
            // 
            this._CloseButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this._CloseButton.DialogResult = DialogResult.Cancel;
            this._CloseButton.Location = new Point(377, 288);
            this._CloseButton.Size = new Size(75, 23);
            this._CloseButton.Text = "Close";
            // 
            // OnlineBackupForm
            // 
            this.CancelButton = this._CloseButton;
            this.ClientSize = new Size(464, 323);
            this.Controls.Add(this._InfoLabel);
            this.Controls.Add(this._BackupsListBox);
            this.Controls.Add(this._BackupButton);
            this.Controls.Add(this._RestoreButton);
            this.Controls.Add(this._CloseButton);
            this.MinimizeBox = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Icon = Properties.Resources.backup_restore_icon;
            this.Name = "OnlineBackupForm";
            this.Text = "ZENMEDOR Online Backups";
            this.Load += new EventHandler(this.OnlineBackupForm_Load);
            this.ResumeLayout(false);
        }

        private string ContainerKey { get { return Utils.ZENMEDOROverseer.AzureContainerKey; } }

        private AzureStorageHelper CreateHelper()
        {
            return new AzureStorageHelper(ZENMEDOROverseer.AzureConnectionString);
        }

        /// <summary>
        /// This handler is async void, so every exception is caught here and shown. None may
        /// escape.
        /// </summary>
        private async void OnlineBackupForm_Load(object sender, EventArgs e)
        {
            try
            {
                // Without a key, every control except Close is disabled.
                if (string.IsNullOrEmpty(this.ContainerKey))
                {
                    this._InfoLabel.Text = "Online Backups keep a copy of your ZENMEDOR contracts in the cloud. They need a ZENMEDOR Cloud Key: "
                        + "request one, then set it, under Tools / Cloud Management.";
                    this._BackupsListBox.Enabled = false;
                    this._BackupButton.Enabled = false;
                    this._RestoreButton.Enabled = false;
                    return;
                }
                this._InfoLabel.Text = "Backups stored in the cloud, newest first. 'Backup Now' stores every contract of this database; "
                    + "'Restore...' loads the contracts of the selected backup.";
                await this.LoadBackupList();
            }
            catch (Exception exc)
            {
                exc.DisplayException(this);
            }
        }

        private async System.Threading.Tasks.Task LoadBackupList()
        {
            var backups = await this.CreateHelper().GetBlobList(this.ContainerKey, "zip");
            this._BackupsListBox.Items.Clear();
            // Newest first works because the date part is fixed-width and runs from year down to
            // second, so plain string order equals time order. The case-insensitive prefix filter
            // leaves out any other zip in the container.
            foreach (var backup in backups.Where(b => b.StartsWith(BACKUP_PREFIX, StringComparison.OrdinalIgnoreCase)).OrderByDescending(b => b))
            {
                this._BackupsListBox.Items.Add(backup);
            }
            // Preselecting the top item lets Restore work at once. With an empty list nothing is
            // selected, and Restore returns without doing anything.
            if (this._BackupsListBox.Items.Count > 0) { this._BackupsListBox.SelectedIndex = 0; }
        }

        /// <summary>
        /// The date a backup was made, from its name; null for a name not made by this form.
        /// </summary>
        internal static DateTime? GetBackupDate(string backupFile)
        {
            var name = Path.GetFileNameWithoutExtension(backupFile);
            if (name == null || !name.StartsWith(BACKUP_PREFIX, StringComparison.OrdinalIgnoreCase)) { return null; }
            DateTime date;
            // The name must match exactly; any extra text after the seconds returns null. The
            // prefix is 15 characters and the date 19, so a well-formed name is 38 characters
            // including ".zip".
            if (!DateTime.TryParseExact(name.Substring(BACKUP_PREFIX.Length), BACKUP_DATE_FORMAT, CultureInfo.InvariantCulture, DateTimeStyles.None, out date)) { return null; }
            return date;
        }

        private async void _BackupButton_Click(object sender, EventArgs e)
        {
            try
            {
                // Every contract of the database: the root rows of the contract list.
                List<int> contractIDs;
                using (var contracts = DAL.Procs.GetDataTable(CoreDBUtils.DBConnectionProvider, "dbo.ContractList_EstimatorContracts"))
                {
                    // Ids that are zero or less are dropped, and repeated rows count once, so the
                    // count shown at the end is of distinct contracts.
                    contractIDs = contracts.AsEnumerable().Select(r => Convert.ToInt32(r["ContractID"])).Where(id => id > 0).Distinct().ToList();
                }
                if (contractIDs.Count == 0)
                {
                    MessageBox.Show(this, "There are no contracts to back up.", "Online Backup", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    return;
                }

                // Invariant culture keeps the separators fixed, so GetBackupDate can parse the
                // name back.
                var backupFile = Path.Combine(Path.GetTempPath(), BACKUP_PREFIX + DateTime.Now.ToString(BACKUP_DATE_FORMAT, CultureInfo.InvariantCulture) + ".zip");
                // Set only when Export finishes without throwing. A failed export is shown through
                // DoOnUIThread and stops the upload.
                bool exported = false;
                using (var lprForm = new LongProcessRunnerForm(() =>
                    {
                        try
                        {
                            new ContractBulkExporter(contractIDs, backupFile, ZENMEDORFileExtension.ZenmedorWebContract).Export();
                            exported = true;
                        }
                        catch (Exception exc)
                        {
                            this.DoOnUIThread(new MethodInvoker(() => { exc.DisplayException(this); }));
                        }
                    }, "Backing up contracts..."))
                {
                    lprForm.ShowDialog(this);
                }
                if (!exported) { return; }

                try
                {
                    this.Cursor = Cursors.WaitCursor;
                    await this.CreateHelper().UploadFileToContainer(this.ContainerKey, backupFile);
                }
                finally
                {
                    this.Cursor = Cursors.Default;
                    // The temporary zip is removed whether or not the upload succeeded.
                    File.Delete(backupFile);
                }
                await this.LoadBackupList();
                MessageBox.Show(this, string.Format("{0} contract(s) backed up.", contractIDs.Count), "Online Backup", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            catch (Exception exc)
            {
                exc.DisplayException(this);
            }
        }

        private async void _RestoreButton_Click(object sender, EventArgs e)
        {
            try
            {
                var backup = this._BackupsListBox.SelectedItem as string;
                if (backup == null) { return; }
                var tmpPath = Path.Combine(Path.GetTempPath(), "ZENMEDORRestore");
                this.Cursor = Cursors.WaitCursor;
                try
                {
                    var helper = this.CreateHelper();
                    await helper.GetBlobList(this.ContainerKey, "zip");
                    await helper.DownloadFileFromContainer(this.ContainerKey, backup, tmpPath);
                }
                finally
                {
                    this.Cursor = Cursors.Default;
                }
                var backupFile = Path.Combine(tmpPath, backup);
                var backupDate = GetBackupDate(backup);
                try
                {
                    // The caption is the backup time in the current culture's short general
                    // format, or the raw blob name when GetBackupDate gives null.
                    using (var restoreForm = new BulkImportForm(backupFile, BulkImportForm.Mode.RestoreOnlineBackup, backupDate.HasValue ? backupDate.Value.ToString("g") : backup))
                    {
                        restoreForm.ShowDialog(this);
                    }
                }
                finally
                {
                    // The downloaded zip is deleted once the import dialog closes, whatever its
                    // outcome.
                    File.Delete(backupFile);
                }
            }
            catch (Exception exc)
            {
                exc.DisplayException(this);
            }
        }
    }
}
