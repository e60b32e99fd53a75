namespace VELVATEC.Common.DB
{
   partial class DatabaseDiagnosticsForm
   {
      private System.ComponentModel.IContainer components = null;

      protected override void Dispose( bool disposing )
      {
         if ( disposing && ( components != null ) )
         {
            components.Dispose();
         }
         base.Dispose( disposing );
      }

      #region Windows Form Designer generated code

      private void InitializeComponent()
      {
         System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager( typeof( DatabaseDiagnosticsForm ) );
         this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
         this._DiagnosticsDataGridView = new System.Windows.Forms.DataGridView();
         this._UpdateStatsButton = new System.Windows.Forms.Button();
         this._RebuildIndiciesButton = new System.Windows.Forms.Button();
         this._DatabaseComboBox = new System.Windows.Forms.ComboBox();
         this._DiagnosticsProgressBar = new System.Windows.Forms.ProgressBar();
         this._ServerButton = new System.Windows.Forms.Button();
         this._ServerComboBox = new System.Windows.Forms.ComboBox();
         this._ProgressLabel = new System.Windows.Forms.Label();
         this.tableLayoutPanel1.SuspendLayout();
         ( (System.ComponentModel.ISupportInitialize) ( this._DiagnosticsDataGridView ) ).BeginInit();
         this.SuspendLayout();
         // 
         // tableLayoutPanel1
         // 
         this.tableLayoutPanel1.ColumnCount = 5;
         this.tableLayoutPanel1.ColumnStyles.Add( new System.Windows.Forms.ColumnStyle() );
         this.tableLayoutPanel1.ColumnStyles.Add( new System.Windows.Forms.ColumnStyle( System.Windows.Forms.SizeType.Percent, 100F ) );
         this.tableLayoutPanel1.ColumnStyles.Add( new System.Windows.Forms.ColumnStyle() );
         this.tableLayoutPanel1.ColumnStyles.Add( new System.Windows.Forms.ColumnStyle() );
         this.tableLayoutPanel1.ColumnStyles.Add( new System.Windows.Forms.ColumnStyle() );
         this.tableLayoutPanel1.Controls.Add( this._DiagnosticsDataGridView, 0, 1 );
         this.tableLayoutPanel1.Controls.Add( this._UpdateStatsButton, 4, 2 );
         this.tableLayoutPanel1.Controls.Add( this._RebuildIndiciesButton, 3, 2 );
         this.tableLayoutPanel1.Controls.Add( this._DatabaseComboBox, 3, 0 );
         this.tableLayoutPanel1.Controls.Add( this._DiagnosticsProgressBar, 1, 2 );
         this.tableLayoutPanel1.Controls.Add( this._ServerButton, 2, 0 );
         this.tableLayoutPanel1.Controls.Add( this._ServerComboBox, 0, 0 );
         this.tableLayoutPanel1.Controls.Add( this._ProgressLabel, 0, 2 );
         this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
         this.tableLayoutPanel1.Location = new System.Drawing.Point( 0, 0 );
         this.tableLayoutPanel1.Name = "tableLayoutPanel1";
         this.tableLayoutPanel1.RowCount = 3;
         this.tableLayoutPanel1.RowStyles.Add( new System.Windows.Forms.RowStyle() );
         this.tableLayoutPanel1.RowStyles.Add( new System.Windows.Forms.RowStyle( System.Windows.Forms.SizeType.Percent, 100F ) );
         this.tableLayoutPanel1.RowStyles.Add( new System.Windows.Forms.RowStyle() );
         this.tableLayoutPanel1.Size = new System.Drawing.Size( 816, 514 );
         this.tableLayoutPanel1.TabIndex = 0;
         // 
         // _DiagnosticsDataGridView
         // 
         this._DiagnosticsDataGridView.AllowUserToAddRows = false;
         this._DiagnosticsDataGridView.AllowUserToDeleteRows = false;
         this._DiagnosticsDataGridView.AllowUserToResizeRows = false;
         this._DiagnosticsDataGridView.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
         this._DiagnosticsDataGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
         this.tableLayoutPanel1.SetColumnSpan( this._DiagnosticsDataGridView, 5 );
         this._DiagnosticsDataGridView.Dock = System.Windows.Forms.DockStyle.Fill;
         this._DiagnosticsDataGridView.Location = new System.Drawing.Point( 3, 32 );
         this._DiagnosticsDataGridView.Name = "_DiagnosticsDataGridView";
         this._DiagnosticsDataGridView.ReadOnly = true;
         this._DiagnosticsDataGridView.RowHeadersWidthSizeMode = System.Windows.Forms.DataGridViewRowHeadersWidthSizeMode.DisableResizing;
         this._DiagnosticsDataGridView.RowTemplate.Resizable = System.Windows.Forms.DataGridViewTriState.False;
         this._DiagnosticsDataGridView.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
         this._DiagnosticsDataGridView.Size = new System.Drawing.Size( 810, 443 );
         this._DiagnosticsDataGridView.TabIndex = 2;
         this._DiagnosticsDataGridView.CellPainting += new System.Windows.Forms.DataGridViewCellPaintingEventHandler( this._DiagnosticsDataGridView_CellPainting );
         // 
         // _UpdateStatsButton
         // 
         this._UpdateStatsButton.Enabled = false;
         this._UpdateStatsButton.Image = global::VELVATEC.Common.DB.Properties.Resources.database_refresh;
         this._UpdateStatsButton.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
         this._UpdateStatsButton.Location = new System.Drawing.Point( 701, 481 );
         this._UpdateStatsButton.Name = "_UpdateStatsButton";
         this._UpdateStatsButton.Size = new System.Drawing.Size( 112, 30 );
         this._UpdateStatsButton.TabIndex = 0;
         this._UpdateStatsButton.Text = "Update Statistics";
         this._UpdateStatsButton.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
         this._UpdateStatsButton.UseVisualStyleBackColor = true;
         this._UpdateStatsButton.Click += new System.EventHandler( this._UpdateStatsButton_Click );
         // 
         // _RebuildIndiciesButton
         // 
         this._RebuildIndiciesButton.Anchor = ( (System.Windows.Forms.AnchorStyles) ( ( System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right ) ) );
         this._RebuildIndiciesButton.Enabled = false;
         this._RebuildIndiciesButton.Image = global::VELVATEC.Common.DB.Properties.Resources.database_lightning;
         this._RebuildIndiciesButton.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
         this._RebuildIndiciesButton.Location = new System.Drawing.Point( 585, 481 );
         this._RebuildIndiciesButton.Name = "_RebuildIndiciesButton";
         this._RebuildIndiciesButton.Size = new System.Drawing.Size( 110, 30 );
         this._RebuildIndiciesButton.TabIndex = 1;
         this._RebuildIndiciesButton.Text = "Rebuild Indices";
         this._RebuildIndiciesButton.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
         this._RebuildIndiciesButton.UseVisualStyleBackColor = true;
         this._RebuildIndiciesButton.Click += new System.EventHandler( this._RebuildIndiciesButton_Click );
         // 
         // _DatabaseComboBox
         // 
         this._DatabaseComboBox.Anchor = System.Windows.Forms.AnchorStyles.Left;
         this.tableLayoutPanel1.SetColumnSpan( this._DatabaseComboBox, 2 );
         this._DatabaseComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
         this._DatabaseComboBox.FormattingEnabled = true;
         this._DatabaseComboBox.Location = new System.Drawing.Point( 585, 4 );
         this._DatabaseComboBox.Name = "_DatabaseComboBox";
         this._DatabaseComboBox.Size = new System.Drawing.Size( 228, 21 );
         this._DatabaseComboBox.TabIndex = 3;
         this._DatabaseComboBox.SelectedIndexChanged += new System.EventHandler( this._DatabaseComboBox_SelectedIndexChanged );
         // 
         // _DiagnosticsProgressBar
         // 
         this.tableLayoutPanel1.SetColumnSpan( this._DiagnosticsProgressBar, 2 );
         this._DiagnosticsProgressBar.Dock = System.Windows.Forms.DockStyle.Fill;
         this._DiagnosticsProgressBar.Location = new System.Drawing.Point( 52, 481 );
         this._DiagnosticsProgressBar.Maximum = 1000;
         this._DiagnosticsProgressBar.Name = "_DiagnosticsProgressBar";
         this._DiagnosticsProgressBar.Size = new System.Drawing.Size( 527, 30 );
         this._DiagnosticsProgressBar.Step = 1;
         this._DiagnosticsProgressBar.TabIndex = 5;
         this._DiagnosticsProgressBar.Visible = false;
         // 
         // _ServerButton
         // 
         this._ServerButton.Anchor = System.Windows.Forms.AnchorStyles.Left;
         this._ServerButton.Image = global::VELVATEC.Common.DB.Properties.Resources.accept;
         this._ServerButton.Location = new System.Drawing.Point( 556, 3 );
         this._ServerButton.Name = "_ServerButton";
         this._ServerButton.Size = new System.Drawing.Size( 23, 23 );
         this._ServerButton.TabIndex = 6;
         this._ServerButton.UseVisualStyleBackColor = true;
         this._ServerButton.Click += new System.EventHandler( this._Server_ButtonClick );
         // 
         // _ServerComboBox
         // 
         this._ServerComboBox.Anchor = System.Windows.Forms.AnchorStyles.Right;
         this.tableLayoutPanel1.SetColumnSpan( this._ServerComboBox, 2 );
         this._ServerComboBox.FormattingEnabled = true;
         this._ServerComboBox.Location = new System.Drawing.Point( 322, 4 );
         this._ServerComboBox.Name = "_ServerComboBox";
         this._ServerComboBox.Size = new System.Drawing.Size( 228, 21 );
         this._ServerComboBox.TabIndex = 4;
         this._ServerComboBox.SelectedIndexChanged += new System.EventHandler( this._ServerComboBox_SelectedIndexChanged );
         this._ServerComboBox.KeyPress += new System.Windows.Forms.KeyPressEventHandler( this._ServerComboBox_KeyPress );
         // 
         // _ProgressLabel
         // 
         this._ProgressLabel.Anchor = System.Windows.Forms.AnchorStyles.Left;
         this._ProgressLabel.AutoSize = true;
         this._ProgressLabel.Location = new System.Drawing.Point( 3, 489 );
         this._ProgressLabel.Name = "_ProgressLabel";
         this._ProgressLabel.Size = new System.Drawing.Size( 43, 13 );
         this._ProgressLabel.TabIndex = 7;
         this._ProgressLabel.Text = "Table...";
         this._ProgressLabel.Visible = false;
         // 
         // DatabaseDiagnosticsForm
         // 
         this.AutoScaleDimensions = new System.Drawing.SizeF( 6F, 13F );
         this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
         this.ClientSize = new System.Drawing.Size( 816, 514 );
         this.Controls.Add( this.tableLayoutPanel1 );
         this.Icon = ( (System.Drawing.Icon) ( resources.GetObject( "$this.Icon" ) ) );
         this.Name = "DatabaseDiagnosticsForm";
         this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
         this.Text = "Database Diagnostics";
         this.Load += new System.EventHandler( this.Form_Load );
         this.tableLayoutPanel1.ResumeLayout( false );
         this.tableLayoutPanel1.PerformLayout();
         ( (System.ComponentModel.ISupportInitialize) ( this._DiagnosticsDataGridView ) ).EndInit();
         this.ResumeLayout( false );

      }

      #endregion

      private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
      private System.Windows.Forms.Button _RebuildIndiciesButton;
      private System.Windows.Forms.DataGridView _DiagnosticsDataGridView;
      private System.Windows.Forms.Button _UpdateStatsButton;
      private System.Windows.Forms.ComboBox _DatabaseComboBox;
      private System.Windows.Forms.ComboBox _ServerComboBox;
      private System.Windows.Forms.ProgressBar _DiagnosticsProgressBar;
      private System.Windows.Forms.Button _ServerButton;
      private System.Windows.Forms.Label _ProgressLabel;
   }
}
