using C1.Win.C1SuperTooltip;

namespace VELVATEC.ZENMEDOR.LocalJobManager
{
	partial class NewLocalJobOptionsForm
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		private System.Windows.Forms.TableLayoutPanel _TableLayoutPanel;
		private System.Windows.Forms.Button _OKButton;
		private System.Windows.Forms.Button _CancelButton;
		private C1SuperTooltip _SuperTooltip;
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

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing)
		{
			if(disposing && (components != null))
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
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(NewLocalJobOptionsForm));
			System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle7 = new System.Windows.Forms.DataGridViewCellStyle();
			System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle8 = new System.Windows.Forms.DataGridViewCellStyle();
			this._TableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
			this._OKButton = new System.Windows.Forms.Button();
			this._CancelButton = new System.Windows.Forms.Button();
			this._SuperTooltip = new C1.Win.C1SuperTooltip.C1SuperTooltip(this.components);
			this._TabControl = new System.Windows.Forms.TabControl();
			this._TabPageBidders = new System.Windows.Forms.TabPage();
			this._TabPageProjects = new System.Windows.Forms.TabPage();
			this._BiddersGrid = new System.Windows.Forms.DataGridView();
			this._ProjectsGrid = new System.Windows.Forms.DataGridView();
			this._GridColSelected = new System.Windows.Forms.DataGridViewCheckBoxColumn();
			this.dataGridViewTextBoxColumn1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.dataGridViewTextBoxColumn2 = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.dataGridViewTextBoxColumn3 = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this._GridColBidder = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this._GridColTotal = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this._GridColProject = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this._TableLayoutPanel.SuspendLayout();
			this._TabControl.SuspendLayout();
			this._TabPageBidders.SuspendLayout();
			this._TabPageProjects.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this._BiddersGrid)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this._ProjectsGrid)).BeginInit();
			this.SuspendLayout();
			// 
			// _TableLayoutPanel
			// 
			this._TableLayoutPanel.AutoSize = true;
			this._TableLayoutPanel.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this._TableLayoutPanel.ColumnCount = 2;
			this._TableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
			this._TableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this._TableLayoutPanel.Controls.Add(this._OKButton, 0, 1);
			this._TableLayoutPanel.Controls.Add(this._CancelButton, 1, 1);
			this._TableLayoutPanel.Controls.Add(this._TabControl, 0, 0);
			this._TableLayoutPanel.Dock = System.Windows.Forms.DockStyle.Fill;
			this._TableLayoutPanel.Location = new System.Drawing.Point(0, 0);
			this._TableLayoutPanel.Name = "_TableLayoutPanel";
			this._TableLayoutPanel.RowCount = 2;
			this._TableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
			this._TableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this._TableLayoutPanel.Size = new System.Drawing.Size(509, 350);
			this._TableLayoutPanel.TabIndex = 0;
			// 
			// _OKButton
			// 
			this._OKButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this._OKButton.AutoSize = true;
			this._OKButton.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this._OKButton.Image = global::VELVATEC.ZENMEDOR.LocalJobManager.Properties.Resources.accept;
			this._OKButton.Location = new System.Drawing.Point(364, 322);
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
			this._CancelButton.Image = global::VELVATEC.ZENMEDOR.LocalJobManager.Properties.Resources.cancel;
			this._CancelButton.Location = new System.Drawing.Point(438, 322);
			this._CancelButton.Name = "_CancelButton";
			this._CancelButton.Padding = new System.Windows.Forms.Padding(1);
			this._CancelButton.Size = new System.Drawing.Size(68, 25);
			this._CancelButton.TabIndex = 2;
			this._CancelButton.Text = "Cancel";
			this._CancelButton.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
			this._CancelButton.UseVisualStyleBackColor = true;
			// 
			// _SuperTooltip
			// 
			this._SuperTooltip.Font = new System.Drawing.Font("Tahoma", 8F);
			// 
			// _TabControl
			// 
			this._TableLayoutPanel.SetColumnSpan(this._TabControl, 2);
			this._TabControl.Controls.Add(this._TabPageBidders);
			this._TabControl.Controls.Add(this._TabPageProjects);
			this._TabControl.Location = new System.Drawing.Point(3, 3);
			this._TabControl.Name = "_TabControl";
			this._TabControl.SelectedIndex = 0;
			this._TabControl.Size = new System.Drawing.Size(408, 285);
			this._TabControl.TabIndex = 3;
			// 
			// _TabPageBidders
			// 
			this._TabPageBidders.BackColor = System.Drawing.SystemColors.Control;
			this._TabPageBidders.Controls.Add(this._BiddersGrid);
			this._TabPageBidders.Location = new System.Drawing.Point(4, 22);
			this._TabPageBidders.Name = "_TabPageBidders";
			this._TabPageBidders.Padding = new System.Windows.Forms.Padding(3);
			this._TabPageBidders.Size = new System.Drawing.Size(400, 259);
			this._TabPageBidders.TabIndex = 0;
			this._TabPageBidders.Text = "Select Awarded Bidder";
			// 
			// _TabPageProjects
			// 
			this._TabPageProjects.BackColor = System.Drawing.SystemColors.Control;
			this._TabPageProjects.Controls.Add(this._ProjectsGrid);
			this._TabPageProjects.Location = new System.Drawing.Point(4, 22);
			this._TabPageProjects.Name = "_TabPageProjects";
			this._TabPageProjects.Padding = new System.Windows.Forms.Padding(3);
			this._TabPageProjects.Size = new System.Drawing.Size(400, 259);
			this._TabPageProjects.TabIndex = 1;
			this._TabPageProjects.Text = "Projects to Include";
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
			this._BiddersGrid.EditMode = System.Windows.Forms.DataGridViewEditMode.EditProgrammatically;
			this._BiddersGrid.Location = new System.Drawing.Point(0, 0);
			this._BiddersGrid.Name = "_BiddersGrid";
			this._BiddersGrid.ReadOnly = true;
			this._BiddersGrid.RowHeadersVisible = false;
			this._BiddersGrid.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
			this._BiddersGrid.Size = new System.Drawing.Size(398, 254);
			this._BiddersGrid.TabIndex = 1;
			this._SuperTooltip.SetToolTip(this._BiddersGrid, resources.GetString("_BiddersGrid.ToolTip"));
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
			this._ProjectsGrid.EditMode = System.Windows.Forms.DataGridViewEditMode.EditProgrammatically;
			this._ProjectsGrid.Location = new System.Drawing.Point(1, 2);
			this._ProjectsGrid.Name = "_ProjectsGrid";
			this._ProjectsGrid.ReadOnly = true;
			this._ProjectsGrid.RowHeadersVisible = false;
			this._ProjectsGrid.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
			this._ProjectsGrid.Size = new System.Drawing.Size(398, 254);
			this._ProjectsGrid.TabIndex = 2;
			this._SuperTooltip.SetToolTip(this._ProjectsGrid, resources.GetString("_ProjectsGrid.ToolTip"));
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
			dataGridViewCellStyle7.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleRight;
			dataGridViewCellStyle7.Format = "C2";
			this.dataGridViewTextBoxColumn2.DefaultCellStyle = dataGridViewCellStyle7;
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
			dataGridViewCellStyle8.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleRight;
			dataGridViewCellStyle8.Format = "C2";
			this._GridColTotal.DefaultCellStyle = dataGridViewCellStyle8;
			this._GridColTotal.HeaderText = "Total";
			this._GridColTotal.Name = "_GridColTotal";
			this._GridColTotal.ReadOnly = true;
			this._GridColTotal.Width = 56;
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
			// NewLocalJobOptionsForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.AutoSize = true;
			this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.CancelButton = this._CancelButton;
			this.ClientSize = new System.Drawing.Size(509, 350);
			this.Controls.Add(this._TableLayoutPanel);
			this.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Icon = global::VELVATEC.ZENMEDOR.LocalJobManager.Properties.Resources.book_edit_icon;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "NewLocalJobOptionsForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Create Local Job";
			this.Load += new System.EventHandler(this.Form_Load);
			this._TableLayoutPanel.ResumeLayout(false);
			this._TableLayoutPanel.PerformLayout();
			this._TabControl.ResumeLayout(false);
			this._TabPageBidders.ResumeLayout(false);
			this._TabPageProjects.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this._BiddersGrid)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this._ProjectsGrid)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		#endregion
	}
}
