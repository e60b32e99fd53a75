using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

namespace VELVATEC.ZENMEDOR
{
    /// <summary>
    /// Shows the lookup data updates found (UpdateDate, UpdateFile, Description of each row MainForm built) and asks
    /// whether to load them: OK loads them all, Cancel leaves the database as it is.
    /// </summary>
    internal class LookupUpdatesForm : Core.ZENMEDORBaseForm
    {
        #region Private Locals

        private Label _InfoLabel;
        private DataGridView _UpdatesGrid;
        private Button _LoadButton;
        private Button _CancelButton;

        #endregion

        /// <summary>
        /// Shows the caller's table as it is. Its columns must be the four that
        /// CheckForLookupDataUpdates builds.
        /// </summary>
        public LookupUpdatesForm(DataTable updatesTable)
        {
            // The table is bound straight to the grid and its row count fills the label, so a null
            // table is rejected before any control is built.
            if (updatesTable == null)
            {
                throw new ArgumentNullException("updatesTable", "Parameter 'updatesTable' can not be null.");
            }
            this.InitializeComponent();
            // The grid shows the caller's table itself. This form never disposes it, and the
            // caller still reads it after the dialog closes.
            this._UpdatesGrid.DataSource = updatesTable;
            // For a table of 3 rows this reads "3 Lookup Data Update(s) available. Load them
            // now?".
            this._InfoLabel.Text = string.Format("{0} Lookup Data Update(s) available. Load them now?", updatesTable.Rows.Count);
        }

        private void InitializeComponent()
        {
            this._InfoLabel = new Label();
            this._UpdatesGrid = new DataGridView();
            this._LoadButton = new Button();
            this._CancelButton = new Button();
            ((System.ComponentModel.ISupportInitialize)(this._UpdatesGrid)).BeginInit();
            this.SuspendLayout();
            // 
            // _InfoLabel
            // 
            this._InfoLabel.Location = new Point(12, 9);
            this._InfoLabel.Size = new Size(560, 20);
            // 
            // _UpdatesGrid
            // 
            this._UpdatesGrid.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this._UpdatesGrid.Location = new Point(12, 32);
            this._UpdatesGrid.Size = new Size(560, 230);
            this._UpdatesGrid.ReadOnly = true;
            this._UpdatesGrid.AllowUserToAddRows = false;
            this._UpdatesGrid.AllowUserToDeleteRows = false;
            this._UpdatesGrid.RowHeadersVisible = false;
            this._UpdatesGrid.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            this._UpdatesGrid.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            this._UpdatesGrid.Name = "_UpdatesGrid";
            this._UpdatesGrid.DataBindingComplete += (s, e) =>
            {
                // Where the file comes from is of no use to the user.
                if (this._UpdatesGrid.Columns.Contains("DownloadFile")) { this._UpdatesGrid.Columns["DownloadFile"].Visible = false; }
            };
            // 
            // _LoadButton
            // 
            this._LoadButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this._LoadButton.DialogResult = DialogResult.OK;
            this._LoadButton.Location = new Point(416, 270);
            this._LoadButton.Size = new Size(75, 23);
            this._LoadButton.Text = "&Load";
            // 
            // _CancelButton
            // 
            this._CancelButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this._CancelButton.DialogResult = DialogResult.Cancel;
            this._CancelButton.Location = new Point(497, 270);
            this._CancelButton.Size = new Size(75, 23);
            this._CancelButton.Text = "Cancel";
            // 
            // LookupUpdatesForm
            // 
            this.AcceptButton = this._LoadButton;
            this.CancelButton = this._CancelButton;
            this.ClientSize = new Size(584, 305);
            this.Controls.Add(this._InfoLabel);
            this.Controls.Add(this._UpdatesGrid);
            this.Controls.Add(this._LoadButton);
            this.Controls.Add(this._CancelButton);
            this.MinimizeBox = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Name = "LookupUpdatesForm";
            this.Text = "Lookup Data Updates";
            ((System.ComponentModel.ISupportInitialize)(this._UpdatesGrid)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
