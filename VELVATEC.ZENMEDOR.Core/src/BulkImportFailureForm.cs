/*
 * Shows a table of contracts that failed to load in a read-only grid and puts the same rows on the
 * clipboard as tab-separated text. The table is bound and copied in Load, a message telling the
 * user about the copy appears once the form is Shown, and each click on the grid copies it again.
 */
using DALRINOR.WinForms.Controls;
using System;
using System.Data;
using System.Text;
using System.Windows.Forms;

namespace VELVATEC.ZENMEDOR.Core {
    public partial class BulkImportFailureForm : ZENMEDORBaseForm {
        private DataTable _FailedTable;

        public BulkImportFailureForm(DataTable failedTable) {
            InitializeComponent();
            // With auto-generation off, only the three designer columns appear, and they bind to
            // the table's FileName, ContractNumber and FailedReason columns by name.
            _ContractsGrid.AutoGenerateColumns = false;
            _ContractsGrid.SetDataGridViewDefaults();
            _FailedTable = failedTable;
        }

        private void _ContractsGrid_Click(object sender, EventArgs e) {
            CopyDataToClipboard();
        }

        private void Form_Load(object sender, EventArgs e) {
            _ContractsGrid.DataSource = _FailedTable;
            CopyDataToClipboard();
        }

        private void Form_Shown(object sender, EventArgs e) {
            MessageBox.Show(this, "The listed files failed to load. This data has been copied to the clipboard.", "Contract Load Failure",
                MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        /// <summary>
        /// Writes one line per table row with the three fields separated by tabs; an empty table
        /// puts an empty string on the clipboard.
        /// </summary>
        private void CopyDataToClipboard() {
            var sb = new StringBuilder();
            foreach (DataRow row in _FailedTable.Rows) {
                var txt = String.Format("{0}\t{1}\t{2}", row["FileName"].ToString(), row["ContractNumber"].ToString(), row["FailedReason"].ToString());
                sb.AppendLine(txt);
            }
            Clipboard.SetText(sb.ToString());
        }
    }
}
