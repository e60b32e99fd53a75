namespace VELVATEC.Common.DB
{
    partial class DatabaseBackupForm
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
            this.components = new System.ComponentModel.Container();
            this._TableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this._ConnectButton = new System.Windows.Forms.Button();
            this._CreateBackupButton = new System.Windows.Forms.Button();
            this._ProgressSpinner = new DALRINOR.WinForms.Controls.ProgressSpinnerControl(this.components);
            this._DividerPanel = new System.Windows.Forms.Panel();
            this._LabelName = new System.Windows.Forms.Label();
            this._LabelDescription = new System.Windows.Forms.Label();
            this._NameTextBox = new System.Windows.Forms.TextBox();
            this._DescriptionTextBox = new System.Windows.Forms.TextBox();
            this._LabelBackupFile = new System.Windows.Forms.Label();
            this._BackupFileTextBox = new System.Windows.Forms.TextBox();
            this._BackupFileBrowseButton = new System.Windows.Forms.Button();
            this._BackupProgressBar = new System.Windows.Forms.ProgressBar();
            this._LabelServer = new System.Windows.Forms.Label();
            this._LabelDatabase = new System.Windows.Forms.Label();
            this._ServerComboBox = new System.Windows.Forms.ComboBox();
            this._ServerMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
            this._EditServerListMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this._DatabaseComboBox = new System.Windows.Forms.ComboBox();
            this._ToolTip = new System.Windows.Forms.ToolTip(this.components);
            this._TableLayoutPanel.SuspendLayout();
            this._ServerMenuStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // _TableLayoutPanel
            // 
            this._TableLayoutPanel.AutoSize = true;
            this._TableLayoutPanel.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this._TableLayoutPanel.ColumnCount = 4;
            this._TableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this._TableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 49.99999F));
            this._TableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 25F));
            this._TableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this._TableLayoutPanel.Controls.Add(this._ConnectButton, 2, 0);
            this._TableLayoutPanel.Controls.Add(this._CreateBackupButton, 2, 6);
            this._TableLayoutPanel.Controls.Add(this._ProgressSpinner, 0, 6);
            this._TableLayoutPanel.Controls.Add(this._DividerPanel, 0, 5);
            this._TableLayoutPanel.Controls.Add(this._LabelName, 0, 2);
            this._TableLayoutPanel.Controls.Add(this._LabelDescription, 0, 3);
            this._TableLayoutPanel.Controls.Add(this._NameTextBox, 1, 2);
            this._TableLayoutPanel.Controls.Add(this._DescriptionTextBox, 1, 3);
            this._TableLayoutPanel.Controls.Add(this._LabelBackupFile, 0, 4);
            this._TableLayoutPanel.Controls.Add(this._BackupFileTextBox, 1, 4);
            this._TableLayoutPanel.Controls.Add(this._BackupFileBrowseButton, 3, 4);
            this._TableLayoutPanel.Controls.Add(this._BackupProgressBar, 0, 7);
            this._TableLayoutPanel.Controls.Add(this._LabelServer, 0, 0);
            this._TableLayoutPanel.Controls.Add(this._LabelDatabase, 0, 1);
            this._TableLayoutPanel.Controls.Add(this._ServerComboBox, 1, 0);
            this._TableLayoutPanel.Controls.Add(this._DatabaseComboBox, 1, 1);
            this._TableLayoutPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this._TableLayoutPanel.Location = new System.Drawing.Point(0, 0);
            this._TableLayoutPanel.Name = "_TableLayoutPanel";
            this._TableLayoutPanel.RowCount = 8;
            this._TableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this._TableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this._TableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this._TableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this._TableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this._TableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this._TableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this._TableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this._TableLayoutPanel.Size = new System.Drawing.Size(515, 402);
            this._TableLayoutPanel.TabIndex = 0;
            // 
            // _ConnectButton
            // 
            this._ConnectButton.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this._ConnectButton.AutoSize = true;
            this._ConnectButton.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this._ConnectButton.Location = new System.Drawing.Point(350, 3);
            this._ConnectButton.Name = "_ConnectButton";
            this._ConnectButton.Size = new System.Drawing.Size(57, 23);
            this._ConnectButton.TabIndex = 20;
            this._ConnectButton.Text = "Connect";
            this._ConnectButton.UseVisualStyleBackColor = true;
            this._ConnectButton.Visible = false;
            this._ConnectButton.Click += new System.EventHandler(this._ConnectButton_Click);
            // 
            // _CreateBackupButton
            // 
            this._CreateBackupButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this._CreateBackupButton.AutoSize = true;
            this._CreateBackupButton.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this._TableLayoutPanel.SetColumnSpan(this._CreateBackupButton, 2);
            this._CreateBackupButton.Image = global::VELVATEC.Common.DB.Properties.Resources.database_save;
            this._CreateBackupButton.Location = new System.Drawing.Point(408, 355);
            this._CreateBackupButton.Name = "_CreateBackupButton";
            this._CreateBackupButton.Size = new System.Drawing.Size(104, 23);
            this._CreateBackupButton.TabIndex = 3;
            this._CreateBackupButton.Text = "Create Backup";
            this._CreateBackupButton.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this._CreateBackupButton.UseVisualStyleBackColor = true;
            this._CreateBackupButton.Click += new System.EventHandler(this._CreateBackupButton_Click);
            // 
            // _ProgressSpinner
            // 
            this._ProgressSpinner.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this._ProgressSpinner.AnimationSpeed = ((short)(25));
            this._ProgressSpinner.BackColor = System.Drawing.SystemColors.Control;
            this._ProgressSpinner.CirclesColor = System.Drawing.Color.FromArgb(((int)(((byte)(100)))), ((int)(((byte)(149)))), ((int)(((byte)(237)))));
            this._TableLayoutPanel.SetColumnSpan(this._ProgressSpinner, 2);
            this._ProgressSpinner.Enabled = false;
            this._ProgressSpinner.Font = new System.Drawing.Font("Segoe UI", 10F);
            this._ProgressSpinner.IsTransperant = false;
            this._ProgressSpinner.Location = new System.Drawing.Point(3, 355);
            this._ProgressSpinner.Name = "_ProgressSpinner";
            this._ProgressSpinner.Size = new System.Drawing.Size(341, 23);
            this._ProgressSpinner.TabIndex = 0;
            this._ProgressSpinner.Text = "Loading...";
            this._ProgressSpinner.Visible = false;
            // 
            // _DividerPanel
            // 
            this._DividerPanel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this._DividerPanel.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this._TableLayoutPanel.SetColumnSpan(this._DividerPanel, 4);
            this._DividerPanel.Location = new System.Drawing.Point(3, 244);
            this._DividerPanel.Name = "_DividerPanel";
            this._DividerPanel.Size = new System.Drawing.Size(509, 4);
            this._DividerPanel.TabIndex = 7;
            // 
            // _LabelName
            // 
            this._LabelName.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this._LabelName.AutoSize = true;
            this._LabelName.Location = new System.Drawing.Point(35, 62);
            this._LabelName.Name = "_LabelName";
            this._LabelName.Size = new System.Drawing.Size(38, 13);
            this._LabelName.TabIndex = 8;
            this._LabelName.Text = "Name:";
            // 
            // _LabelDescription
            // 
            this._LabelDescription.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this._LabelDescription.AutoSize = true;
            this._LabelDescription.Location = new System.Drawing.Point(10, 88);
            this._LabelDescription.Name = "_LabelDescription";
            this._LabelDescription.Size = new System.Drawing.Size(63, 13);
            this._LabelDescription.TabIndex = 9;
            this._LabelDescription.Text = "Description:";
            // 
            // _NameTextBox
            // 
            this._NameTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this._TableLayoutPanel.SetColumnSpan(this._NameTextBox, 3);
            this._NameTextBox.Location = new System.Drawing.Point(76, 59);
            this._NameTextBox.Margin = new System.Windows.Forms.Padding(0, 3, 9, 3);
            this._NameTextBox.MaxLength = 128;
            this._NameTextBox.Name = "_NameTextBox";
            this._NameTextBox.Size = new System.Drawing.Size(430, 20);
            this._NameTextBox.TabIndex = 0;
            // 
            // _DescriptionTextBox
            // 
            this._DescriptionTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this._TableLayoutPanel.SetColumnSpan(this._DescriptionTextBox, 3);
            this._DescriptionTextBox.Location = new System.Drawing.Point(76, 85);
            this._DescriptionTextBox.Margin = new System.Windows.Forms.Padding(0, 3, 9, 3);
            this._DescriptionTextBox.MaxLength = 255;
            this._DescriptionTextBox.Name = "_DescriptionTextBox";
            this._DescriptionTextBox.Size = new System.Drawing.Size(430, 20);
            this._DescriptionTextBox.TabIndex = 1;
            // 
            // _LabelBackupFile
            // 
            this._LabelBackupFile.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this._LabelBackupFile.AutoSize = true;
            this._LabelBackupFile.Location = new System.Drawing.Point(7, 113);
            this._LabelBackupFile.Margin = new System.Windows.Forms.Padding(3, 5, 3, 0);
            this._LabelBackupFile.Name = "_LabelBackupFile";
            this._LabelBackupFile.Size = new System.Drawing.Size(66, 13);
            this._LabelBackupFile.TabIndex = 12;
            this._LabelBackupFile.Text = "Backup File:";
            // 
            // _BackupFileTextBox
            // 
            this._BackupFileTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this._BackupFileTextBox.BackColor = System.Drawing.SystemColors.ButtonFace;
            this._TableLayoutPanel.SetColumnSpan(this._BackupFileTextBox, 2);
            this._BackupFileTextBox.Location = new System.Drawing.Point(79, 111);
            this._BackupFileTextBox.Multiline = true;
            this._BackupFileTextBox.Name = "_BackupFileTextBox";
            this._BackupFileTextBox.ReadOnly = true;
            this._BackupFileTextBox.Size = new System.Drawing.Size(400, 27);
            this._BackupFileTextBox.TabIndex = 13;
            this._BackupFileTextBox.TabStop = false;
            // 
            // _BackupFileBrowseButton
            // 
            this._BackupFileBrowseButton.AutoSize = true;
            this._BackupFileBrowseButton.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this._BackupFileBrowseButton.Image = global::VELVATEC.Common.DB.Properties.Resources.folder;
            this._BackupFileBrowseButton.Location = new System.Drawing.Point(485, 111);
            this._BackupFileBrowseButton.Name = "_BackupFileBrowseButton";
            this._BackupFileBrowseButton.Padding = new System.Windows.Forms.Padding(2);
            this._BackupFileBrowseButton.Size = new System.Drawing.Size(26, 26);
            this._BackupFileBrowseButton.TabIndex = 2;
            this._ToolTip.SetToolTip(this._BackupFileBrowseButton, "Browse to select backup File/Folder.");
            this._BackupFileBrowseButton.UseVisualStyleBackColor = true;
            this._BackupFileBrowseButton.Click += new System.EventHandler(this._BackupFileBrowseButton_Click);
            // 
            // _BackupProgressBar
            // 
            this._BackupProgressBar.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this._BackupProgressBar.Location = new System.Drawing.Point(3, 384);
            this._BackupProgressBar.Name = "_BackupProgressBar";
            this._BackupProgressBar.Size = new System.Drawing.Size(70, 15);
            this._BackupProgressBar.Style = System.Windows.Forms.ProgressBarStyle.Continuous;
            this._BackupProgressBar.TabIndex = 15;
            this._BackupProgressBar.Visible = false;
            // 
            // _LabelServer
            // 
            this._LabelServer.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this._LabelServer.AutoSize = true;
            this._LabelServer.Location = new System.Drawing.Point(32, 8);
            this._LabelServer.Name = "_LabelServer";
            this._LabelServer.Size = new System.Drawing.Size(41, 13);
            this._LabelServer.TabIndex = 16;
            this._LabelServer.Text = "Server:";
            // 
            // _LabelDatabase
            // 
            this._LabelDatabase.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this._LabelDatabase.AutoSize = true;
            this._LabelDatabase.Location = new System.Drawing.Point(17, 36);
            this._LabelDatabase.Name = "_LabelDatabase";
            this._LabelDatabase.Size = new System.Drawing.Size(56, 13);
            this._LabelDatabase.TabIndex = 17;
            this._LabelDatabase.Text = "Database:";
            // 
            // _ServerComboBox
            // 
            this._ServerComboBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this._ServerComboBox.ContextMenuStrip = this._ServerMenuStrip;
            this._ServerComboBox.FormattingEnabled = true;
            this._ServerComboBox.Location = new System.Drawing.Point(79, 4);
            this._ServerComboBox.Name = "_ServerComboBox";
            this._ServerComboBox.Size = new System.Drawing.Size(265, 21);
            this._ServerComboBox.TabIndex = 18;
            this._ServerComboBox.SelectedIndexChanged += new System.EventHandler(this._ServerComboBox_SelectedIndexChanged);
            this._ServerComboBox.KeyDown += new System.Windows.Forms.KeyEventHandler(this._ServerComboBox_KeyDown);
            this._ServerComboBox.Leave += new System.EventHandler(this._ServerComboBox_Leave);
            // 
            // _ServerMenuStrip
            // 
            this._ServerMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this._EditServerListMenuItem});
            this._ServerMenuStrip.Name = "_ServerMenuStrip";
            this._ServerMenuStrip.Size = new System.Drawing.Size(125, 26);
            // 
            // _EditServerListMenuItem
            // 
            this._EditServerListMenuItem.Name = "_EditServerListMenuItem";
            this._EditServerListMenuItem.Size = new System.Drawing.Size(124, 22);
            this._EditServerListMenuItem.Text = "Edit List...";
            this._EditServerListMenuItem.Click += new System.EventHandler(this._EditServerListMenuItem_Click);
            // 
            // _DatabaseComboBox
            // 
            this._DatabaseComboBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this._DatabaseComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this._DatabaseComboBox.FormattingEnabled = true;
            this._DatabaseComboBox.Location = new System.Drawing.Point(79, 32);
            this._DatabaseComboBox.Name = "_DatabaseComboBox";
            this._DatabaseComboBox.Size = new System.Drawing.Size(265, 21);
            this._DatabaseComboBox.TabIndex = 19;
            this._DatabaseComboBox.SelectedIndexChanged += new System.EventHandler(this._DatabaseComboBox_SelectedIndexChanged);
            // 
            // DatabaseBackupForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = true;
            this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.ClientSize = new System.Drawing.Size(515, 402);
            this.Controls.Add(this._TableLayoutPanel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = global::VELVATEC.Common.DB.Properties.Resources.database_save_icon;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "DatabaseBackupForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Backup Database";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.DatabaseBackupForm_FormClosing);
            this.Load += new System.EventHandler(this.DatabaseBackupForm_Load);
            this.Shown += new System.EventHandler(this.DBBackupForm_Shown);
            this._TableLayoutPanel.ResumeLayout(false);
            this._TableLayoutPanel.PerformLayout();
            this._ServerMenuStrip.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.TableLayoutPanel _TableLayoutPanel;
        private System.Windows.Forms.Button _CreateBackupButton;
        private DALRINOR.WinForms.Controls.ProgressSpinnerControl _ProgressSpinner;
        private System.Windows.Forms.Panel _DividerPanel;
        private System.Windows.Forms.Label _LabelName;
        private System.Windows.Forms.Label _LabelDescription;
        private System.Windows.Forms.TextBox _NameTextBox;
        private System.Windows.Forms.TextBox _DescriptionTextBox;
        private System.Windows.Forms.Label _LabelBackupFile;
        private System.Windows.Forms.TextBox _BackupFileTextBox;
        private System.Windows.Forms.Button _BackupFileBrowseButton;
        private System.Windows.Forms.ToolTip _ToolTip;
        private System.Windows.Forms.ProgressBar _BackupProgressBar;
        private System.Windows.Forms.Label _LabelServer;
        private System.Windows.Forms.Label _LabelDatabase;
        private System.Windows.Forms.ComboBox _ServerComboBox;
        private System.Windows.Forms.ComboBox _DatabaseComboBox;
        private System.Windows.Forms.Button _ConnectButton;
        private System.Windows.Forms.ContextMenuStrip _ServerMenuStrip;
        private System.Windows.Forms.ToolStripMenuItem _EditServerListMenuItem;
    }
}
