using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using DALRINOR.Common.Utils;
using DAL = DALRINOR.Common.DB.PCL.DALUtils;

namespace VELVATEC.ZENMEDOR
{
    /// <summary>
    /// Help / Update History: the updates loaded into this database, newest first, from the ledger the lookup data
    /// updates write (dbo.Updates_LookupData, one row per update file with the date it was published).
    /// </summary>
    internal class UpdateHistoryForm : Core.ZENMEDORBaseForm
    {
        #region Private Locals

        private DataGridView _HistoryGrid;
        private Button _CloseButton;
        private DataTable _HistoryTable;

        #endregion

        public UpdateHistoryForm()
        {
            this.InitializeComponent();
        }

        private void InitializeComponent()
        {
            this._HistoryGrid = new DataGridView();
            this._CloseButton = new Button();
            ((System.ComponentModel.ISupportInitialize)(this._HistoryGrid)).BeginInit();
            this.SuspendLayout();
            // 
            // _HistoryGrid
            // 
            this._HistoryGrid.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this._HistoryGrid.Location = new Point(12, 12);
            this._HistoryGrid.Size = new Size(460, 280);
            this._HistoryGrid.ReadOnly = true;
            this._HistoryGrid.AllowUserToAddRows = false;
            this._HistoryGrid.AllowUserToDeleteRows = false;
            this._HistoryGrid.RowHeadersVisible = false;
            this._HistoryGrid.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            this._HistoryGrid.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            this._HistoryGrid.Name = "_HistoryGrid";
            // 
            // _CloseButton
            // 
            this._CloseButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this._CloseButton.DialogResult = DialogResult.Cancel;
            this._CloseButton.Location = new Point(397, 300);
            this._CloseButton.Size = new Size(75, 23);
            this._CloseButton.Text = "Close";
            // 
            // UpdateHistoryForm
            // 
            this.CancelButton = this._CloseButton;
            this.ClientSize = new Size(484, 335);
            this.Controls.Add(this._HistoryGrid);
            this.Controls.Add(this._CloseButton);
            this.MinimizeBox = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Icon = Properties.Resources.book_open_icon;
            this.Name = "UpdateHistoryForm";
            this.Text = "Update History";
            this.Load += new EventHandler(this.UpdateHistoryForm_Load);
            ((System.ComponentModel.ISupportInitialize)(this._HistoryGrid)).EndInit();
            this.ResumeLayout(false);
        }

        private void UpdateHistoryForm_Load(object sender, EventArgs e)
        {
            try
            {
                // Rows with the same date are ordered by file name. The query runs on Load, so an
                // error shows with this window as owner.
                this._HistoryTable = DAL.Inline.GetDataTable(Core.CoreDBUtils.DBConnectionProvider, "SELECT UpdateDate, UpdateFile FROM dbo.Updates_LookupData ORDER BY UpdateDate DESC, UpdateFile");
                this._HistoryGrid.DataSource = this._HistoryTable;
            }
            catch (Exception exc)
            {
                exc.DisplayException(this);
            }
        }

        protected override void Dispose(bool disposing)
        {
            // The grid does not dispose its data source, so the form disposes the table it owns.
            if (disposing && this._HistoryTable != null)
            {
                this._HistoryTable.Dispose();
                this._HistoryTable = null;
            }
            base.Dispose(disposing);
        }
    }
}
