namespace VELVATEC.Common.DB
{
    partial class ScriptEngineOptionsControl
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        private System.Windows.Forms.TableLayoutPanel _TableLayoutPanelMain;
        private System.Windows.Forms.TableLayoutPanel _ButtonsTableLayoutPanel;
        private System.Windows.Forms.Button _CancelButton;
        private System.Windows.Forms.Button _SkipButton;
        private System.Windows.Forms.Button _RunButton;
        private System.Windows.Forms.Button _DetailsButton;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Button _BackupButton;
        private DALRINOR.WinForms.Controls.GradientMagicPanel _GradientMagicPanel;
        private System.Windows.Forms.TextBox _StatusLabel;
        private System.Windows.Forms.ToolTip _ToolTip;
        private VisualHint.SmartPropertyGrid.PropertyGrid _ScriptPropertyGrid;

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

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this._TableLayoutPanelMain = new System.Windows.Forms.TableLayoutPanel();
            this._ButtonsTableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this._CancelButton = new System.Windows.Forms.Button();
            this._SkipButton = new System.Windows.Forms.Button();
            this._RunButton = new System.Windows.Forms.Button();
            this._DetailsButton = new System.Windows.Forms.Button();
            this.panel1 = new System.Windows.Forms.Panel();
            this._BackupButton = new System.Windows.Forms.Button();
            this._ToolTip = new System.Windows.Forms.ToolTip(this.components);
            this._ScriptPropertyGrid = new VisualHint.SmartPropertyGrid.PropertyGrid();
            this._GradientMagicPanel = new DALRINOR.WinForms.Controls.GradientMagicPanel();
            this._StatusLabel = new System.Windows.Forms.TextBox();
            this._TableLayoutPanelMain.SuspendLayout();
            this._ButtonsTableLayoutPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this._ScriptPropertyGrid)).BeginInit();
            this._GradientMagicPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // _TableLayoutPanelMain
            // 
            this._TableLayoutPanelMain.AutoSize = true;
            this._TableLayoutPanelMain.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this._TableLayoutPanelMain.ColumnCount = 1;
            this._TableLayoutPanelMain.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this._TableLayoutPanelMain.Controls.Add(this._ButtonsTableLayoutPanel, 0, 1);
            this._TableLayoutPanelMain.Controls.Add(this._GradientMagicPanel, 0, 0);
            this._TableLayoutPanelMain.Controls.Add(this._ScriptPropertyGrid, 0, 2);
            this._TableLayoutPanelMain.Dock = System.Windows.Forms.DockStyle.Fill;
            this._TableLayoutPanelMain.Location = new System.Drawing.Point(0, 0);
            this._TableLayoutPanelMain.Name = "_TableLayoutPanelMain";
            this._TableLayoutPanelMain.RowCount = 3;
            this._TableLayoutPanelMain.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this._TableLayoutPanelMain.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this._TableLayoutPanelMain.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this._TableLayoutPanelMain.Size = new System.Drawing.Size(552, 393);
            this._TableLayoutPanelMain.TabIndex = 0;
            // 
            // _ButtonsTableLayoutPanel
            // 
            this._ButtonsTableLayoutPanel.AutoSize = true;
            this._ButtonsTableLayoutPanel.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this._ButtonsTableLayoutPanel.ColumnCount = 5;
            this._ButtonsTableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this._ButtonsTableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this._ButtonsTableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this._ButtonsTableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this._ButtonsTableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this._ButtonsTableLayoutPanel.Controls.Add(this._CancelButton, 4, 1);
            this._ButtonsTableLayoutPanel.Controls.Add(this._SkipButton, 2, 1);
            this._ButtonsTableLayoutPanel.Controls.Add(this._RunButton, 3, 1);
            this._ButtonsTableLayoutPanel.Controls.Add(this._DetailsButton, 0, 1);
            this._ButtonsTableLayoutPanel.Controls.Add(this.panel1, 0, 0);
            this._ButtonsTableLayoutPanel.Controls.Add(this._BackupButton, 1, 1);
            this._ButtonsTableLayoutPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this._ButtonsTableLayoutPanel.Location = new System.Drawing.Point(0, 34);
            this._ButtonsTableLayoutPanel.Margin = new System.Windows.Forms.Padding(0);
            this._ButtonsTableLayoutPanel.Name = "_ButtonsTableLayoutPanel";
            this._ButtonsTableLayoutPanel.RowCount = 2;
            this._ButtonsTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this._ButtonsTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this._ButtonsTableLayoutPanel.Size = new System.Drawing.Size(552, 50);
            this._ButtonsTableLayoutPanel.TabIndex = 16;
            // 
            // _CancelButton
            // 
            this._CancelButton.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
            this._CancelButton.AutoSize = true;
            this._CancelButton.Image = global::VELVATEC.Common.DB.Properties.Resources.cancel;
            this._CancelButton.Location = new System.Drawing.Point(479, 20);
            this._CancelButton.Name = "_CancelButton";
            this._CancelButton.Padding = new System.Windows.Forms.Padding(2);
            this._CancelButton.Size = new System.Drawing.Size(70, 27);
            this._CancelButton.TabIndex = 2;
            this._CancelButton.Text = "&Cancel";
            this._CancelButton.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this._CancelButton.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this._CancelButton.UseVisualStyleBackColor = true;
            this._CancelButton.Click += new System.EventHandler(this._CancelButton_Click);
            // 
            // _SkipButton
            // 
            this._SkipButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this._SkipButton.AutoSize = true;
            this._SkipButton.Image = global::VELVATEC.Common.DB.Properties.Resources.database_error;
            this._SkipButton.Location = new System.Drawing.Point(309, 20);
            this._SkipButton.Name = "_SkipButton";
            this._SkipButton.Padding = new System.Windows.Forms.Padding(2);
            this._SkipButton.Size = new System.Drawing.Size(75, 27);
            this._SkipButton.TabIndex = 3;
            this._SkipButton.Text = "&Skip";
            this._SkipButton.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this._SkipButton.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this._ToolTip.SetToolTip(this._SkipButton, "*** DEV ONLY *** Skip running scripts for now (use at your own risk)");
            this._SkipButton.UseVisualStyleBackColor = true;
            this._SkipButton.Visible = false;
            this._SkipButton.Click += new System.EventHandler(this._SkipButton_Click);
            // 
            // _RunButton
            // 
            this._RunButton.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
            this._RunButton.AutoSize = true;
            this._RunButton.Image = global::VELVATEC.Common.DB.Properties.Resources.database_add;
            this._RunButton.Location = new System.Drawing.Point(390, 20);
            this._RunButton.Name = "_RunButton";
            this._RunButton.Padding = new System.Windows.Forms.Padding(2);
            this._RunButton.Size = new System.Drawing.Size(83, 27);
            this._RunButton.TabIndex = 5;
            this._RunButton.Text = "&Run";
            this._RunButton.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this._RunButton.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this._ToolTip.SetToolTip(this._RunButton, "Run scripts to update the database");
            this._RunButton.UseVisualStyleBackColor = true;
            this._RunButton.Click += new System.EventHandler(this._RunButton_Click);
            // 
            // _DetailsButton
            // 
            this._DetailsButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this._DetailsButton.Image = global::VELVATEC.Common.DB.Properties.Resources.bullet_arrow_down;
            this._DetailsButton.Location = new System.Drawing.Point(3, 20);
            this._DetailsButton.Name = "_DetailsButton";
            this._DetailsButton.Size = new System.Drawing.Size(74, 27);
            this._DetailsButton.TabIndex = 1;
            this._DetailsButton.Text = "&Details";
            this._DetailsButton.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this._DetailsButton.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this._ToolTip.SetToolTip(this._DetailsButton, "Drop down to show what scripts need to be run");
            this._DetailsButton.UseVisualStyleBackColor = true;
            this._DetailsButton.Click += new System.EventHandler(this._DetailsButton_Click);
            // 
            // panel1
            // 
            this.panel1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.panel1.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this._ButtonsTableLayoutPanel.SetColumnSpan(this.panel1, 5);
            this.panel1.Location = new System.Drawing.Point(3, 10);
            this.panel1.Margin = new System.Windows.Forms.Padding(3, 10, 3, 3);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(546, 4);
            this.panel1.TabIndex = 0;
            // 
            // _BackupButton
            // 
            this._BackupButton.AutoSize = true;
            this._BackupButton.Image = global::VELVATEC.Common.DB.Properties.Resources.database_save;
            this._BackupButton.Location = new System.Drawing.Point(83, 20);
            this._BackupButton.Name = "_BackupButton";
            this._BackupButton.Size = new System.Drawing.Size(70, 27);
            this._BackupButton.TabIndex = 4;
            this._BackupButton.Text = "Backup";
            this._BackupButton.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this._BackupButton.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this._ToolTip.SetToolTip(this._BackupButton, "Make a backup of the currently connected database");
            this._BackupButton.UseVisualStyleBackColor = true;
            this._BackupButton.Click += new System.EventHandler(this._BackupButton_Click);
            // 
            // _ScriptPropertyGrid
            // 
            this._ScriptPropertyGrid.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this._ScriptPropertyGrid.Dock = System.Windows.Forms.DockStyle.Fill;
            this._ScriptPropertyGrid.Location = new System.Drawing.Point(3, 87);
            this._ScriptPropertyGrid.Name = "_ScriptPropertyGrid";
            this._ScriptPropertyGrid.Size = new System.Drawing.Size(546, 303);
            this._ScriptPropertyGrid.TabIndex = 18;
            this._ScriptPropertyGrid.Visible = false;
            // 
            // _GradientMagicPanel
            // 
            this._GradientMagicPanel.BackColor = System.Drawing.Color.DarkKhaki;
            this._GradientMagicPanel.BorderColor = System.Drawing.SystemColors.ControlDark;
            this._GradientMagicPanel.Controls.Add(this._StatusLabel);
            this._GradientMagicPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this._GradientMagicPanel.GradientEndColor = System.Drawing.SystemColors.ControlDarkDark;
            this._GradientMagicPanel.GradientStartColor = System.Drawing.SystemColors.Control;
            this._GradientMagicPanel.Image = null;
            this._GradientMagicPanel.ImageLocation = new System.Drawing.Point(4, 4);
            this._GradientMagicPanel.Location = new System.Drawing.Point(5, 0);
            this._GradientMagicPanel.Margin = new System.Windows.Forms.Padding(5, 0, 0, 0);
            this._GradientMagicPanel.Name = "_GradientMagicPanel";
            this._GradientMagicPanel.RoundCornerRadius = 8;
            this._GradientMagicPanel.Size = new System.Drawing.Size(547, 34);
            this._GradientMagicPanel.TabIndex = 14;
            // 
            // _StatusLabel
            // 
            this._StatusLabel.BackColor = System.Drawing.SystemColors.Info;
            this._StatusLabel.Dock = System.Windows.Forms.DockStyle.Fill;
            this._StatusLabel.Location = new System.Drawing.Point(0, 0);
            this._StatusLabel.Margin = new System.Windows.Forms.Padding(0);
            this._StatusLabel.Multiline = true;
            this._StatusLabel.Name = "_StatusLabel";
            this._StatusLabel.ReadOnly = true;
            this._StatusLabel.Size = new System.Drawing.Size(542, 29);
            this._StatusLabel.TabIndex = 0;
            this._StatusLabel.Text = "There are n scripts that need to be run.";
            // 
            // ScriptEngineOptionsControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this._TableLayoutPanelMain);
            this.Name = "ScriptEngineOptionsControl";
            this.Size = new System.Drawing.Size(552, 393);
            this._TableLayoutPanelMain.ResumeLayout(false);
            this._TableLayoutPanelMain.PerformLayout();
            this._ButtonsTableLayoutPanel.ResumeLayout(false);
            this._ButtonsTableLayoutPanel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this._ScriptPropertyGrid)).EndInit();
            this._GradientMagicPanel.ResumeLayout(false);
            this._GradientMagicPanel.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

    }
}
