namespace VELVATEC.ZENMEDOR.Core.BidLetting
{
    partial class BidLettingBidForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle4 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle5 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle6 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle7 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle8 = new System.Windows.Forms.DataGridViewCellStyle();
            this._TableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this._PrintButton = new System.Windows.Forms.Button();
            this._TotalLabel = new System.Windows.Forms.Label();
            this._Grid = new System.Windows.Forms.DataGridView();
            this._gColLine = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this._gcolCategory = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this._gcolPayItemCode = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this._gcolDescription = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this._gcolUnits = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this._gcolQuantity = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this._gcolEstPrice = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this._gcolBidPrice = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this._gcolBidTotal = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this._TableLayoutPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this._Grid)).BeginInit();
            this.SuspendLayout();
            // 
            // _TableLayoutPanel
            // 
            this._TableLayoutPanel.ColumnCount = 2;
            this._TableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this._TableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this._TableLayoutPanel.Controls.Add(this._PrintButton, 0, 0);
            this._TableLayoutPanel.Controls.Add(this._TotalLabel, 1, 0);
            this._TableLayoutPanel.Controls.Add(this._Grid, 0, 1);
            this._TableLayoutPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this._TableLayoutPanel.Location = new System.Drawing.Point(0, 0);
            this._TableLayoutPanel.Name = "_TableLayoutPanel";
            this._TableLayoutPanel.RowCount = 2;
            this._TableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this._TableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this._TableLayoutPanel.Size = new System.Drawing.Size(944, 463);
            this._TableLayoutPanel.TabIndex = 0;
            // 
            // _PrintButton
            // 
            this._PrintButton.AutoSize = true;
            this._PrintButton.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this._PrintButton.Image = global::VELVATEC.ZENMEDOR.Core.Properties.Resources.printer;
            this._PrintButton.Location = new System.Drawing.Point(3, 3);
            this._PrintButton.Name = "_PrintButton";
            this._PrintButton.Padding = new System.Windows.Forms.Padding(1);
            this._PrintButton.Size = new System.Drawing.Size(56, 25);
            this._PrintButton.TabIndex = 0;
            this._PrintButton.Text = "Print";
            this._PrintButton.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this._PrintButton.UseVisualStyleBackColor = true;
            this._PrintButton.Click += new System.EventHandler(this._PrintButton_Click);
            // 
            // _TotalLabel
            // 
            this._TotalLabel.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this._TotalLabel.AutoSize = true;
            this._TotalLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._TotalLabel.ForeColor = System.Drawing.Color.Maroon;
            this._TotalLabel.Location = new System.Drawing.Point(787, 7);
            this._TotalLabel.Name = "_TotalLabel";
            this._TotalLabel.Size = new System.Drawing.Size(154, 16);
            this._TotalLabel.TabIndex = 1;
            this._TotalLabel.Text = "Total Bid: $12,345,678.90";
            // 
            // _Grid
            // 
            this._Grid.AllowUserToAddRows = false;
            this._Grid.AllowUserToDeleteRows = false;
            this._Grid.AllowUserToResizeColumns = false;
            this._Grid.AllowUserToResizeRows = false;
            dataGridViewCellStyle4.BackColor = System.Drawing.SystemColors.InactiveCaption;
            dataGridViewCellStyle4.ForeColor = System.Drawing.SystemColors.InactiveCaptionText;
            this._Grid.AlternatingRowsDefaultCellStyle = dataGridViewCellStyle4;
            this._Grid.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.DisplayedCells;
            this._Grid.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this._Grid.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this._gColLine,
            this._gcolCategory,
            this._gcolPayItemCode,
            this._gcolDescription,
            this._gcolUnits,
            this._gcolQuantity,
            this._gcolEstPrice,
            this._gcolBidPrice,
            this._gcolBidTotal});
            this._TableLayoutPanel.SetColumnSpan(this._Grid, 2);
            this._Grid.Dock = System.Windows.Forms.DockStyle.Fill;
            this._Grid.EditMode = System.Windows.Forms.DataGridViewEditMode.EditProgrammatically;
            this._Grid.Location = new System.Drawing.Point(3, 34);
            this._Grid.Name = "_Grid";
            this._Grid.ReadOnly = true;
            this._Grid.RowHeadersVisible = false;
            this._Grid.Size = new System.Drawing.Size(938, 426);
            this._Grid.TabIndex = 2;
            // 
            // _gColLine
            // 
            this._gColLine.DataPropertyName = "LineNumber";
            this._gColLine.HeaderText = "Line";
            this._gColLine.Name = "_gColLine";
            this._gColLine.ReadOnly = true;
            this._gColLine.Width = 52;
            // 
            // _gcolCategory
            // 
            this._gcolCategory.DataPropertyName = "Category";
            this._gcolCategory.HeaderText = "Category";
            this._gcolCategory.Name = "_gcolCategory";
            this._gcolCategory.ReadOnly = true;
            this._gcolCategory.Width = 74;
            // 
            // _gcolPayItemCode
            // 
            this._gcolPayItemCode.DataPropertyName = "PayItemCode";
            this._gcolPayItemCode.HeaderText = "Pay Item";
            this._gcolPayItemCode.Name = "_gcolPayItemCode";
            this._gcolPayItemCode.ReadOnly = true;
            this._gcolPayItemCode.Width = 73;
            // 
            // _gcolDescription
            // 
            this._gcolDescription.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this._gcolDescription.DataPropertyName = "Description";
            this._gcolDescription.HeaderText = "Description";
            this._gcolDescription.Name = "_gcolDescription";
            this._gcolDescription.ReadOnly = true;
            // 
            // _gcolUnits
            // 
            this._gcolUnits.DataPropertyName = "Units";
            this._gcolUnits.HeaderText = "Units";
            this._gcolUnits.Name = "_gcolUnits";
            this._gcolUnits.ReadOnly = true;
            this._gcolUnits.Width = 56;
            // 
            // _gcolQuantity
            // 
            this._gcolQuantity.DataPropertyName = "Quantity";
            dataGridViewCellStyle5.Alignment = System.Windows.Forms.DataGridViewContentAlignment.BottomRight;
            dataGridViewCellStyle5.Format = "N3";
            dataGridViewCellStyle5.NullValue = null;
            this._gcolQuantity.DefaultCellStyle = dataGridViewCellStyle5;
            this._gcolQuantity.HeaderText = "Qty";
            this._gcolQuantity.Name = "_gcolQuantity";
            this._gcolQuantity.ReadOnly = true;
            this._gcolQuantity.Width = 48;
            // 
            // _gcolEstPrice
            // 
            this._gcolEstPrice.DataPropertyName = "EstPrice";
            dataGridViewCellStyle6.Alignment = System.Windows.Forms.DataGridViewContentAlignment.BottomRight;
            dataGridViewCellStyle6.Format = "C2";
            dataGridViewCellStyle6.NullValue = null;
            this._gcolEstPrice.DefaultCellStyle = dataGridViewCellStyle6;
            this._gcolEstPrice.HeaderText = "Estimate";
            this._gcolEstPrice.Name = "_gcolEstPrice";
            this._gcolEstPrice.ReadOnly = true;
            this._gcolEstPrice.Width = 72;
            // 
            // _gcolBidPrice
            // 
            this._gcolBidPrice.DataPropertyName = "UnitPrice";
            dataGridViewCellStyle7.Alignment = System.Windows.Forms.DataGridViewContentAlignment.BottomRight;
            dataGridViewCellStyle7.Format = "C2";
            dataGridViewCellStyle7.NullValue = null;
            this._gcolBidPrice.DefaultCellStyle = dataGridViewCellStyle7;
            this._gcolBidPrice.HeaderText = "Bid";
            this._gcolBidPrice.Name = "_gcolBidPrice";
            this._gcolBidPrice.ReadOnly = true;
            this._gcolBidPrice.Width = 47;
            // 
            // _gcolBidTotal
            // 
            this._gcolBidTotal.DataPropertyName = "Total";
            dataGridViewCellStyle8.Alignment = System.Windows.Forms.DataGridViewContentAlignment.BottomRight;
            dataGridViewCellStyle8.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle8.Format = "C2";
            dataGridViewCellStyle8.NullValue = null;
            this._gcolBidTotal.DefaultCellStyle = dataGridViewCellStyle8;
            this._gcolBidTotal.HeaderText = "Total";
            this._gcolBidTotal.Name = "_gcolBidTotal";
            this._gcolBidTotal.ReadOnly = true;
            this._gcolBidTotal.Width = 56;
            // 
            // BidLettingBidForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(944, 463);
            this.Controls.Add(this._TableLayoutPanel);
            this.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Icon = global::VELVATEC.ZENMEDOR.Core.Properties.Resources.application_form_magnify_icon;
            this.MinimizeBox = false;
            this.Name = "BidLettingBidForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Bid: {VendorID}: {VendorName}";
            this.Load += new System.EventHandler(this.Form_Load);
            this._TableLayoutPanel.ResumeLayout(false);
            this._TableLayoutPanel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this._Grid)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.TableLayoutPanel _TableLayoutPanel;
        private System.Windows.Forms.Button _PrintButton;
        private System.Windows.Forms.Label _TotalLabel;
        private System.Windows.Forms.DataGridView _Grid;
        private System.Windows.Forms.DataGridViewTextBoxColumn _gColLine;
        private System.Windows.Forms.DataGridViewTextBoxColumn _gcolCategory;
        private System.Windows.Forms.DataGridViewTextBoxColumn _gcolPayItemCode;
        private System.Windows.Forms.DataGridViewTextBoxColumn _gcolDescription;
        private System.Windows.Forms.DataGridViewTextBoxColumn _gcolUnits;
        private System.Windows.Forms.DataGridViewTextBoxColumn _gcolQuantity;
        private System.Windows.Forms.DataGridViewTextBoxColumn _gcolEstPrice;
        private System.Windows.Forms.DataGridViewTextBoxColumn _gcolBidPrice;
        private System.Windows.Forms.DataGridViewTextBoxColumn _gcolBidTotal;
    }
}
