using System.Windows.Forms;

namespace VELVATEC.ZENMEDOR.Core {
    public partial class BulkImportFailureForm {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            this._ContractsGrid = new System.Windows.Forms.DataGridView();
            this._colFileName = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this._colContractNumber = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this._colFailedReason = new System.Windows.Forms.DataGridViewTextBoxColumn();
            ((System.ComponentModel.ISupportInitialize)(this._ContractsGrid)).BeginInit();
            this.SuspendLayout();
            // 
            // _ContractsGrid
            // 
            this._ContractsGrid.AllowUserToAddRows = false;
            this._ContractsGrid.AllowUserToDeleteRows = false;
            dataGridViewCellStyle1.BackColor = System.Drawing.SystemColors.InactiveCaption;
            dataGridViewCellStyle1.ForeColor = System.Drawing.SystemColors.InactiveCaptionText;
            this._ContractsGrid.AlternatingRowsDefaultCellStyle = dataGridViewCellStyle1;
            this._ContractsGrid.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.DisplayedCells;
            this._ContractsGrid.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this._colFileName,
            this._colContractNumber,
            this._colFailedReason});
            this._ContractsGrid.Dock = System.Windows.Forms.DockStyle.Fill;
            this._ContractsGrid.Location = new System.Drawing.Point(0, 0);
            this._ContractsGrid.Name = "_ContractsGrid";
            this._ContractsGrid.ReadOnly = true;
            this._ContractsGrid.RowHeadersVisible = false;
            this._ContractsGrid.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this._ContractsGrid.Size = new System.Drawing.Size(856, 457);
            this._ContractsGrid.TabIndex = 5;
            this._ContractsGrid.Click += new System.EventHandler(this._ContractsGrid_Click);
            // 
            // _colFileName
            // 
            this._colFileName.DataPropertyName = "FileName";
            this._colFileName.HeaderText = "File Name";
            this._colFileName.Name = "_colFileName";
            this._colFileName.ReadOnly = true;
            this._colFileName.Width = 79;
            // 
            // _colContractNumber
            // 
            this._colContractNumber.DataPropertyName = "ContractNumber";
            this._colContractNumber.HeaderText = "Contract Number";
            this._colContractNumber.Name = "_colContractNumber";
            this._colContractNumber.ReadOnly = true;
            this._colContractNumber.Width = 112;
            // 
            // _colFailedReason
            // 
            this._colFailedReason.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this._colFailedReason.DataPropertyName = "FailedReason";
            this._colFailedReason.HeaderText = "Failure Reason";
            this._colFailedReason.Name = "_colFailedReason";
            this._colFailedReason.ReadOnly = true;
            // 
            // BulkImportFailureForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(856, 457);
            this.Controls.Add(this._ContractsGrid);
            this.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Icon = global::VELVATEC.ZENMEDOR.Core.Properties.Resources.information_icon;
            this.MinimizeBox = false;
            this.Name = "BulkImportFailureForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Contracts that did not load";
            this.Load += new System.EventHandler(this.Form_Load);
            this.Shown += new System.EventHandler(this.Form_Shown);
            ((System.ComponentModel.ISupportInitialize)(this._ContractsGrid)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.DataGridView _ContractsGrid;
        private DataGridViewTextBoxColumn _colFileName;
        private DataGridViewTextBoxColumn _colContractNumber;
        private DataGridViewTextBoxColumn _colFailedReason;
    }
}
