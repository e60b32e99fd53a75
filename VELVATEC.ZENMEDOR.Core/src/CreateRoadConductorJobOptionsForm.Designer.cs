using DALRINOR.Common.Extensions;

namespace VELVATEC.ZENMEDOR.Core
{
    partial class CreateRoadConductorJobOptionsForm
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
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle2 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle3 = new System.Windows.Forms.DataGridViewCellStyle();
            this._TableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this._OKButton = new System.Windows.Forms.Button();
            this._CancelButton = new System.Windows.Forms.Button();
            this._TabControl = new System.Windows.Forms.TabControl();
            this._TabPageBidders = new System.Windows.Forms.TabPage();
            this._BiddersGrid = new System.Windows.Forms.DataGridView();
            this._GridColBidder = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this._GridColTotal = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this._TabPageProjects = new System.Windows.Forms.TabPage();
            this._ProjectsGrid = new System.Windows.Forms.DataGridView();
            this._GridColSelected = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this._GridColProject = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.label1 = new System.Windows.Forms.Label();
            this._StartDateDTP = new System.Windows.Forms.DateTimePicker();
            this.label2 = new System.Windows.Forms.Label();
            this._EndDateDTP = new System.Windows.Forms.DateTimePicker();
            this.dataGridViewTextBoxColumn1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.dataGridViewTextBoxColumn2 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.dataGridViewTextBoxColumn3 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this._TableLayoutPanel.SuspendLayout();
            this._TabControl.SuspendLayout();
            this._TabPageBidders.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this._BiddersGrid)).BeginInit();
            this._TabPageProjects.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this._ProjectsGrid)).BeginInit();
            this.SuspendLayout();
            // 
            // _TableLayoutPanel
            // 
            this._TableLayoutPanel.AutoSize = true;
            this._TableLayoutPanel.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this._TableLayoutPanel.ColumnCount = 2;
            this._TableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this._TableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this._TableLayoutPanel.Controls.Add(this._OKButton, 0, 5);
            this._TableLayoutPanel.Controls.Add(this._CancelButton, 1, 5);
            this._TableLayoutPanel.Controls.Add(this._TabControl, 0, 0);
            this._TableLayoutPanel.Controls.Add(this.label1, 1, 0);
            this._TableLayoutPanel.Controls.Add(this._StartDateDTP, 1, 1);
            this._TableLayoutPanel.Controls.Add(this.label2, 1, 2);
            this._TableLayoutPanel.Controls.Add(this._EndDateDTP, 1, 3);
            this._TableLayoutPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this._TableLayoutPanel.Location = new System.Drawing.Point(0, 0);
            this._TableLayoutPanel.Name = "_TableLayoutPanel";
            this._TableLayoutPanel.RowCount = 6;
            this._TableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this._TableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this._TableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this._TableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this._TableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this._TableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this._TableLayoutPanel.Size = new System.Drawing.Size(459, 350);
            this._TableLayoutPanel.TabIndex = 0;
            // 
            // _OKButton
            // 
            this._OKButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this._OKButton.AutoSize = true;
            this._OKButton.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this._OKButton.Image = global::VELVATEC.ZENMEDOR.Core.Properties.Resources.accept;
            this._OKButton.Location = new System.Drawing.Point(283, 322);
            this._OKButton.MinimumSize = new System.Drawing.Size(68, 25);
            this._OKButton.Name = "_OKButton";
            this._OKButton.Padding = new System.Windows.Forms.Padding(1);
            this._OKButton.Size = new System.Drawing.Size(68, 25);
            this._OKButton.TabIndex = 1;
            this._OKButton.Text = "OK";
            this._OKButton.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this._OKButton.UseVisualStyleBackColor = true;
            this._OKButton.Click += new System.EventHandler(this._OKButton_Click);
            // 
            // _CancelButton
            // 
            this._CancelButton.AutoSize = true;
            this._CancelButton.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this._CancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this._CancelButton.Image = global::VELVATEC.ZENMEDOR.Core.Properties.Resources.cancel;
            this._CancelButton.Location = new System.Drawing.Point(357, 322);
            this._CancelButton.Name = "_CancelButton";
            this._CancelButton.Padding = new System.Windows.Forms.Padding(1);
            this._CancelButton.Size = new System.Drawing.Size(68, 25);
            this._CancelButton.TabIndex = 2;
            this._CancelButton.Text = "Cancel";
            this._CancelButton.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this._CancelButton.UseVisualStyleBackColor = true;
            // 
            // _TabControl
            // 
            this._TabControl.Controls.Add(this._TabPageBidders);
            this._TabControl.Controls.Add(this._TabPageProjects);
            this._TabControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this._TabControl.Location = new System.Drawing.Point(3, 3);
            this._TabControl.Name = "_TabControl";
            this._TableLayoutPanel.SetRowSpan(this._TabControl, 5);
            this._TabControl.SelectedIndex = 0;
            this._TabControl.Size = new System.Drawing.Size(348, 313);
            this._TabControl.TabIndex = 3;
            // 
            // _TabPageBidders
            // 
            this._TabPageBidders.BackColor = System.Drawing.SystemColors.Control;
            this._TabPageBidders.Controls.Add(this._BiddersGrid);
            this._TabPageBidders.Location = new System.Drawing.Point(4, 22);
            this._TabPageBidders.Name = "_TabPageBidders";
            this._TabPageBidders.Padding = new System.Windows.Forms.Padding(3);
            this._TabPageBidders.Size = new System.Drawing.Size(340, 287);
            this._TabPageBidders.TabIndex = 0;
            this._TabPageBidders.Text = "Select Awarded Bidder";
            // 
            // _BiddersGrid
            // 
            this._BiddersGrid.AllowUserToAddRows = false;
            this._BiddersGrid.AllowUserToDeleteRows = false;
            this._BiddersGrid.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.AllCells;
            this._BiddersGrid.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this._BiddersGrid.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this._GridColBidder,
            this._GridColTotal});
            this._BiddersGrid.Dock = System.Windows.Forms.DockStyle.Fill;
            this._BiddersGrid.EditMode = System.Windows.Forms.DataGridViewEditMode.EditProgrammatically;
            this._BiddersGrid.Location = new System.Drawing.Point(3, 3);
            this._BiddersGrid.Name = "_BiddersGrid";
            this._BiddersGrid.ReadOnly = true;
            this._BiddersGrid.RowHeadersVisible = false;
            this._BiddersGrid.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this._BiddersGrid.Size = new System.Drawing.Size(334, 281);
            this._BiddersGrid.TabIndex = 1;
            // 
            // _GridColBidder
            // 
            this._GridColBidder.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this._GridColBidder.DataPropertyName = "Name";
            this._GridColBidder.HeaderText = "Bidder";
            this._GridColBidder.Name = "_GridColBidder";
            this._GridColBidder.ReadOnly = true;
            // 
            // _GridColTotal
            // 
            this._GridColTotal.DataPropertyName = "Total";
            dataGridViewCellStyle2.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleRight;
            dataGridViewCellStyle2.Format = "C2";
            this._GridColTotal.DefaultCellStyle = dataGridViewCellStyle2;
            this._GridColTotal.HeaderText = "Total";
            this._GridColTotal.Name = "_GridColTotal";
            this._GridColTotal.ReadOnly = true;
            this._GridColTotal.Width = 56;
            // 
            // _TabPageProjects
            // 
            this._TabPageProjects.BackColor = System.Drawing.SystemColors.Control;
            this._TabPageProjects.Controls.Add(this._ProjectsGrid);
            this._TabPageProjects.Location = new System.Drawing.Point(4, 22);
            this._TabPageProjects.Name = "_TabPageProjects";
            this._TabPageProjects.Padding = new System.Windows.Forms.Padding(3);
            this._TabPageProjects.Size = new System.Drawing.Size(464, 287);
            this._TabPageProjects.TabIndex = 1;
            this._TabPageProjects.Text = "Projects to Include";
            // 
            // _ProjectsGrid
            // 
            this._ProjectsGrid.AllowUserToAddRows = false;
            this._ProjectsGrid.AllowUserToDeleteRows = false;
            this._ProjectsGrid.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.AllCells;
            this._ProjectsGrid.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this._ProjectsGrid.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this._GridColSelected,
            this._GridColProject});
            this._ProjectsGrid.Dock = System.Windows.Forms.DockStyle.Fill;
            this._ProjectsGrid.EditMode = System.Windows.Forms.DataGridViewEditMode.EditProgrammatically;
            this._ProjectsGrid.Location = new System.Drawing.Point(3, 3);
            this._ProjectsGrid.Name = "_ProjectsGrid";
            this._ProjectsGrid.ReadOnly = true;
            this._ProjectsGrid.RowHeadersVisible = false;
            this._ProjectsGrid.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this._ProjectsGrid.Size = new System.Drawing.Size(458, 281);
            this._ProjectsGrid.TabIndex = 2;
            this._ProjectsGrid.CellClick += new System.Windows.Forms.DataGridViewCellEventHandler(this._ProjectsGrid_CellClick);
            // 
            // _GridColSelected
            // 
            this._GridColSelected.DataPropertyName = "Selected";
            this._GridColSelected.HeaderText = "";
            this._GridColSelected.Name = "_GridColSelected";
            this._GridColSelected.ReadOnly = true;
            this._GridColSelected.Width = 5;
            // 
            // _GridColProject
            // 
            this._GridColProject.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this._GridColProject.DataPropertyName = "ProjectName";
            this._GridColProject.HeaderText = "Project";
            this._GridColProject.Name = "_GridColProject";
            this._GridColProject.ReadOnly = true;
            this._GridColProject.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this._GridColProject.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // label1
            // 
            this.label1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(357, 0);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(58, 13);
            this.label1.TabIndex = 4;
            this.label1.Text = "Start Date:";
            // 
            // _StartDateDTP
            // 
            this._StartDateDTP.Format = System.Windows.Forms.DateTimePickerFormat.Short;
            this._StartDateDTP.Location = new System.Drawing.Point(357, 16);
            this._StartDateDTP.MinDate = new System.DateTime(2020, 1, 1, 0, 0, 0, 0);
            this._StartDateDTP.Name = "_StartDateDTP";
            this._StartDateDTP.Size = new System.Drawing.Size(99, 20);
            this._StartDateDTP.TabIndex = 5;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(357, 39);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(55, 13);
            this.label2.TabIndex = 6;
            this.label2.Text = "End Date:";
            // 
            // _EndDateDTP
            // 
            this._EndDateDTP.Format = System.Windows.Forms.DateTimePickerFormat.Short;
            this._EndDateDTP.Location = new System.Drawing.Point(357, 55);
            this._EndDateDTP.MinDate = new System.DateTime(2020, 1, 1, 0, 0, 0, 0);
            this._EndDateDTP.Name = "_EndDateDTP";
            this._EndDateDTP.Size = new System.Drawing.Size(99, 20);
            this._EndDateDTP.TabIndex = 7;
            // 
            // dataGridViewTextBoxColumn1
            // 
            this.dataGridViewTextBoxColumn1.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.dataGridViewTextBoxColumn1.DataPropertyName = "Name";
            this.dataGridViewTextBoxColumn1.HeaderText = "Bidder";
            this.dataGridViewTextBoxColumn1.Name = "dataGridViewTextBoxColumn1";
            this.dataGridViewTextBoxColumn1.ReadOnly = true;
            // 
            // dataGridViewTextBoxColumn2
            // 
            this.dataGridViewTextBoxColumn2.DataPropertyName = "Total";
            dataGridViewCellStyle3.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleRight;
            dataGridViewCellStyle3.Format = "C2";
            this.dataGridViewTextBoxColumn2.DefaultCellStyle = dataGridViewCellStyle3;
            this.dataGridViewTextBoxColumn2.HeaderText = "Total";
            this.dataGridViewTextBoxColumn2.Name = "dataGridViewTextBoxColumn2";
            this.dataGridViewTextBoxColumn2.ReadOnly = true;
            this.dataGridViewTextBoxColumn2.Width = 56;
            // 
            // dataGridViewTextBoxColumn3
            // 
            this.dataGridViewTextBoxColumn3.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.dataGridViewTextBoxColumn3.DataPropertyName = "ProjectName";
            this.dataGridViewTextBoxColumn3.HeaderText = "Project";
            this.dataGridViewTextBoxColumn3.Name = "dataGridViewTextBoxColumn3";
            this.dataGridViewTextBoxColumn3.ReadOnly = true;
            this.dataGridViewTextBoxColumn3.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this.dataGridViewTextBoxColumn3.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // CreateRoadConductorJobOptionsForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = true;
            this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.CancelButton = this._CancelButton;
            this.ClientSize = new System.Drawing.Size(459, 350);
            this.Controls.Add(this._TableLayoutPanel);
            this.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = global::VELVATEC.ZENMEDOR.Core.Properties.Resources.contract_icon;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "CreateRoadConductorJobOptionsForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Create Road Conductor Job";
            this.Load += new System.EventHandler(this.Form_Load);
            this._TableLayoutPanel.ResumeLayout(false);
            this._TableLayoutPanel.PerformLayout();
            this._TabControl.ResumeLayout(false);
            this._TabPageBidders.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this._BiddersGrid)).EndInit();
            this._TabPageProjects.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this._ProjectsGrid)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.TableLayoutPanel _TableLayoutPanel;
        private System.Windows.Forms.Button _OKButton;
        private System.Windows.Forms.Button _CancelButton;
        private C1.Win.C1SuperTooltip.C1SuperTooltip _SuperTooltip;
        private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn1;
        private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn2;
        private System.Windows.Forms.TabControl _TabControl;
        private System.Windows.Forms.TabPage _TabPageBidders;
        private System.Windows.Forms.DataGridView _BiddersGrid;
        private System.Windows.Forms.DataGridViewTextBoxColumn _GridColBidder;
        private System.Windows.Forms.DataGridViewTextBoxColumn _GridColTotal;
        private System.Windows.Forms.TabPage _TabPageProjects;
        private System.Windows.Forms.DataGridView _ProjectsGrid;
        private System.Windows.Forms.DataGridViewCheckBoxColumn _GridColSelected;
        private System.Windows.Forms.DataGridViewTextBoxColumn _GridColProject;
        private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn3;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.DateTimePicker _StartDateDTP;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.DateTimePicker _EndDateDTP;
    }
}
