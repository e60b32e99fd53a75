using System.ComponentModel;
using System.Windows.Forms;
using DALRINOR.WinForms.Controls;

namespace VELVATEC.ZENMEDOR.Core.BidLetting
{
    internal partial class FilterListForm
    {
        private IContainer components;

        private TableLayoutPanel _TableLayoutPanel;

        private SearchTextBox _SearchTextBox;

        private DataGridView _Grid;

        private Panel _DividerPanel;

        private Button _OKButton;

        private Button _CancelButton;

        private DataGridViewTextBoxColumn FilterName;

        private DataGridViewTextBoxColumn _colDescription;

        private DataGridViewTextBoxColumn _colEmpty;

        protected override void Dispose(bool disposing)
        {
            if (disposing && this.components != null)
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this._TableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this._SearchTextBox = new DALRINOR.WinForms.Controls.SearchTextBox();
            this._Grid = new System.Windows.Forms.DataGridView();
            this._DividerPanel = new System.Windows.Forms.Panel();
            this._OKButton = new System.Windows.Forms.Button();
            this._CancelButton = new System.Windows.Forms.Button();
            this.FilterName = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this._colDescription = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this._colEmpty = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this._TableLayoutPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this._Grid)).BeginInit();
            this.SuspendLayout();
            // 
            // _TableLayoutPanel
            // 
            this._TableLayoutPanel.ColumnCount = 2;
            this._TableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this._TableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this._TableLayoutPanel.Controls.Add(this._SearchTextBox, 0, 0);
            this._TableLayoutPanel.Controls.Add(this._Grid, 0, 1);
            this._TableLayoutPanel.Controls.Add(this._DividerPanel, 0, 2);
            this._TableLayoutPanel.Controls.Add(this._OKButton, 0, 3);
            this._TableLayoutPanel.Controls.Add(this._CancelButton, 1, 3);
            this._TableLayoutPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this._TableLayoutPanel.Location = new System.Drawing.Point(0, 0);
            this._TableLayoutPanel.Name = "_TableLayoutPanel";
            this._TableLayoutPanel.RowCount = 4;
            this._TableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this._TableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 13.33333F));
            this._TableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this._TableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this._TableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this._TableLayoutPanel.Size = new System.Drawing.Size(614, 387);
            this._TableLayoutPanel.TabIndex = 0;
            // 
            // _SearchTextBox
            // 
            this._SearchTextBox.Anchor = (System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right));
            this._TableLayoutPanel.SetColumnSpan(this._SearchTextBox, 2);
            this._SearchTextBox.Location = new System.Drawing.Point(3, 3);
            this._SearchTextBox.Name = "_SearchTextBox";
            this._SearchTextBox.SearchPrompt = "Search for Filter Name...";
            this._SearchTextBox.Size = new System.Drawing.Size(608, 20);
            this._SearchTextBox.TabIndex = 0;
            this._SearchTextBox.Search += new System.EventHandler(this._SearchTextBox_Search);
            // 
            // _Grid
            // 
            this._Grid.AllowUserToAddRows = false;
            this._Grid.AllowUserToDeleteRows = false;
            this._Grid.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.DisplayedCells;
            this._Grid.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this._Grid.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] { this.FilterName, this._colDescription, this._colEmpty });
            this._TableLayoutPanel.SetColumnSpan(this._Grid, 2);
            this._Grid.Dock = System.Windows.Forms.DockStyle.Fill;
            this._Grid.EditMode = System.Windows.Forms.DataGridViewEditMode.EditProgrammatically;
            this._Grid.Location = new System.Drawing.Point(3, 29);
            this._Grid.Name = "_Grid";
            this._Grid.ReadOnly = true;
            this._Grid.RowHeadersVisible = false;
            this._Grid.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this._Grid.Size = new System.Drawing.Size(608, 312);
            this._Grid.TabIndex = 1;
            this._Grid.DoubleClick += new System.EventHandler(this._OKButton_Click);
            // 
            // _DividerPanel
            // 
            this._DividerPanel.Anchor = (System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right));
            this._DividerPanel.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this._TableLayoutPanel.SetColumnSpan(this._DividerPanel, 2);
            this._DividerPanel.Location = new System.Drawing.Point(3, 347);
            this._DividerPanel.Name = "_DividerPanel";
            this._DividerPanel.Size = new System.Drawing.Size(608, 4);
            this._DividerPanel.TabIndex = 2;
            // 
            // _OKButton
            // 
            this._OKButton.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this._OKButton.Image = global::VELVATEC.ZENMEDOR.Core.Properties.Resources.accept;
            this._OKButton.Location = new System.Drawing.Point(465, 357);
            this._OKButton.Name = "_OKButton";
            this._OKButton.Padding = new System.Windows.Forms.Padding(2);
            this._OKButton.Size = new System.Drawing.Size(70, 27);
            this._OKButton.TabIndex = 3;
            this._OKButton.Text = "OK";
            this._OKButton.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this._OKButton.UseVisualStyleBackColor = true;
            this._OKButton.Click += new System.EventHandler(this._OKButton_Click);
            // 
            // _CancelButton
            // 
            this._CancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this._CancelButton.Image = global::VELVATEC.ZENMEDOR.Core.Properties.Resources.cancel;
            this._CancelButton.Location = new System.Drawing.Point(541, 357);
            this._CancelButton.Name = "_CancelButton";
            this._CancelButton.Padding = new System.Windows.Forms.Padding(2);
            this._CancelButton.Size = new System.Drawing.Size(70, 27);
            this._CancelButton.TabIndex = 4;
            this._CancelButton.Text = "&Cancel";
            this._CancelButton.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this._CancelButton.UseVisualStyleBackColor = true;
            // 
            // FilterName
            // 
            this.FilterName.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
            this.FilterName.DataPropertyName = "Name";
            this.FilterName.HeaderText = "Name";
            this.FilterName.Name = "FilterName";
            this.FilterName.ReadOnly = true;
            this.FilterName.Width = 60;
            // 
            // _colDescription
            // 
            this._colDescription.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
            this._colDescription.DataPropertyName = "Description";
            this._colDescription.HeaderText = "Description";
            this._colDescription.Name = "_colDescription";
            this._colDescription.ReadOnly = true;
            this._colDescription.Width = 85;
            // 
            // _colEmpty
            // 
            this._colEmpty.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this._colEmpty.HeaderText = "";
            this._colEmpty.Name = "_colEmpty";
            this._colEmpty.ReadOnly = true;
            // 
            // FilterListForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this._CancelButton;
            this.ClientSize = new System.Drawing.Size(614, 387);
            this.Controls.Add(this._TableLayoutPanel);
            this.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Icon = global::VELVATEC.ZENMEDOR.Core.Properties.Resources.filter_icon;
            this.MinimizeBox = false;
            this.Name = "FilterListForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Load Saved Filter";
            this.Load += new System.EventHandler(this.Form_Load);
            this._TableLayoutPanel.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this._Grid)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
