namespace VELVATEC.ZENMEDOR.DBManager
{
    partial class DatabaseUpgradeForm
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

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this._TableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this._DatabaseComboBox = new System.Windows.Forms.ComboBox();
            this._LabelDatabase = new System.Windows.Forms.Label();
            this._ServerComboBox = new System.Windows.Forms.ComboBox();
            this._LabelServer = new System.Windows.Forms.Label();
            this._ProgressSpinner = new DALRINOR.WinForms.Controls.ProgressSpinnerControl(this.components);
            this._UpgradeDatabaseButton = new System.Windows.Forms.Button();
            this._ConnectButton = new System.Windows.Forms.Button();
            this._DividerPanel = new System.Windows.Forms.Panel();
            this._TableLayoutPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // _TableLayoutPanel
            // 
            this._TableLayoutPanel.AutoSize = true;
            this._TableLayoutPanel.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this._TableLayoutPanel.ColumnCount = 4;
            this._TableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this._TableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 25F));
            this._TableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this._TableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this._TableLayoutPanel.Controls.Add(this._DatabaseComboBox, 1, 1);
            this._TableLayoutPanel.Controls.Add(this._LabelDatabase, 0, 1);
            this._TableLayoutPanel.Controls.Add(this._ServerComboBox, 1, 0);
            this._TableLayoutPanel.Controls.Add(this._LabelServer, 0, 0);
            this._TableLayoutPanel.Controls.Add(this._ProgressSpinner, 0, 3);
            this._TableLayoutPanel.Controls.Add(this._UpgradeDatabaseButton, 2, 3);
            this._TableLayoutPanel.Controls.Add(this._ConnectButton, 3, 0);
            this._TableLayoutPanel.Controls.Add(this._DividerPanel, 0, 2);
            this._TableLayoutPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this._TableLayoutPanel.Location = new System.Drawing.Point(0, 0);
            this._TableLayoutPanel.Name = "_TableLayoutPanel";
            this._TableLayoutPanel.RowCount = 4;
            this._TableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this._TableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this._TableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this._TableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this._TableLayoutPanel.Size = new System.Drawing.Size(443, 334);
            this._TableLayoutPanel.TabIndex = 0;
            // 
            // _DatabaseComboBox
            // 
            this._DatabaseComboBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this._TableLayoutPanel.SetColumnSpan(this._DatabaseComboBox, 2);
            this._DatabaseComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this._DatabaseComboBox.FormattingEnabled = true;
            this._DatabaseComboBox.Location = new System.Drawing.Point(65, 32);
            this._DatabaseComboBox.Name = "_DatabaseComboBox";
            this._DatabaseComboBox.Size = new System.Drawing.Size(312, 21);
            this._DatabaseComboBox.TabIndex = 4;
            this._DatabaseComboBox.SelectedIndexChanged += new System.EventHandler(this._DatabaseComboBox_SelectedIndexChanged);
            // 
            // _LabelDatabase
            // 
            this._LabelDatabase.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this._LabelDatabase.AutoSize = true;
            this._LabelDatabase.Location = new System.Drawing.Point(3, 36);
            this._LabelDatabase.Name = "_LabelDatabase";
            this._LabelDatabase.Size = new System.Drawing.Size(56, 13);
            this._LabelDatabase.TabIndex = 3;
            this._LabelDatabase.Text = "Database:";
            // 
            // _ServerComboBox
            // 
            this._ServerComboBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this._TableLayoutPanel.SetColumnSpan(this._ServerComboBox, 2);
            this._ServerComboBox.FormattingEnabled = true;
            this._ServerComboBox.Location = new System.Drawing.Point(65, 4);
            this._ServerComboBox.Name = "_ServerComboBox";
            this._ServerComboBox.Size = new System.Drawing.Size(312, 21);
            this._ServerComboBox.TabIndex = 1;
            this._ServerComboBox.SelectedIndexChanged += new System.EventHandler(this._ServerComboBox_SelectedIndexChanged);
            this._ServerComboBox.KeyDown += new System.Windows.Forms.KeyEventHandler(this._ServerComboBox_KeyDown);
            this._ServerComboBox.Leave += new System.EventHandler(this._ServerComboBox_Leave);
            // 
            // _LabelServer
            // 
            this._LabelServer.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this._LabelServer.AutoSize = true;
            this._LabelServer.Location = new System.Drawing.Point(18, 8);
            this._LabelServer.Name = "_LabelServer";
            this._LabelServer.Size = new System.Drawing.Size(41, 13);
            this._LabelServer.TabIndex = 0;
            this._LabelServer.Text = "Server:";
            // 
            // _ProgressSpinner
            // 
            this._ProgressSpinner.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right))));
            this._ProgressSpinner.AnimationSpeed = ((short)(25));
            this._ProgressSpinner.BackColor = System.Drawing.SystemColors.Control;
            this._ProgressSpinner.CirclesColor = System.Drawing.Color.FromArgb(((int)(((byte)(100)))), ((int)(((byte)(149)))), ((int)(((byte)(237)))));
            this._TableLayoutPanel.SetColumnSpan(this._ProgressSpinner, 2);
            this._ProgressSpinner.Enabled = false;
            this._ProgressSpinner.IsTransperant = false;
            this._ProgressSpinner.Location = new System.Drawing.Point(3, 308);
            this._ProgressSpinner.Name = "_ProgressSpinner";
            this._ProgressSpinner.Size = new System.Drawing.Size(302, 23);
            this._ProgressSpinner.TabIndex = 18;
            this._ProgressSpinner.Text = "Loading...";
            this._ProgressSpinner.Visible = false;
            // 
            // _UpgradeDatabaseButton
            // 
            this._UpgradeDatabaseButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this._UpgradeDatabaseButton.AutoSize = true;
            this._UpgradeDatabaseButton.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this._TableLayoutPanel.SetColumnSpan(this._UpgradeDatabaseButton, 2);
            this._UpgradeDatabaseButton.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this._UpgradeDatabaseButton.Image = global::VELVATEC.ZENMEDOR.DBManager.Properties.Resources.database_go;
            this._UpgradeDatabaseButton.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this._UpgradeDatabaseButton.Location = new System.Drawing.Point(311, 302);
            this._UpgradeDatabaseButton.Name = "_UpgradeDatabaseButton";
            this._UpgradeDatabaseButton.Padding = new System.Windows.Forms.Padding(3);
            this._UpgradeDatabaseButton.Size = new System.Drawing.Size(129, 29);
            this._UpgradeDatabaseButton.TabIndex = 17;
            this._UpgradeDatabaseButton.Text = "Upgrade Database";
            this._UpgradeDatabaseButton.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this._UpgradeDatabaseButton.UseVisualStyleBackColor = true;
            this._UpgradeDatabaseButton.Click += new System.EventHandler(this._UpgradeDatabaseButton_Click);
            // 
            // _ConnectButton
            // 
            this._ConnectButton.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this._ConnectButton.AutoSize = true;
            this._ConnectButton.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this._ConnectButton.Location = new System.Drawing.Point(383, 3);
            this._ConnectButton.Name = "_ConnectButton";
            this._ConnectButton.Size = new System.Drawing.Size(57, 23);
            this._ConnectButton.TabIndex = 2;
            this._ConnectButton.Text = "Connect";
            this._ConnectButton.UseVisualStyleBackColor = true;
            this._ConnectButton.Visible = false;
            this._ConnectButton.Click += new System.EventHandler(this._ConnectButton_Click);
            // 
            // _DividerPanel
            // 
            this._DividerPanel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this._DividerPanel.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this._TableLayoutPanel.SetColumnSpan(this._DividerPanel, 4);
            this._DividerPanel.Location = new System.Drawing.Point(3, 59);
            this._DividerPanel.Name = "_DividerPanel";
            this._DividerPanel.Size = new System.Drawing.Size(437, 4);
            this._DividerPanel.TabIndex = 16;
            // 
            // DatabaseUpgradeForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = true;
            this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.ClientSize = new System.Drawing.Size(443, 334);
            this.Controls.Add(this._TableLayoutPanel);
            this.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = global::VELVATEC.ZENMEDOR.DBManager.Properties.Resources.database_go_icon;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "DatabaseUpgradeForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Upgrade ZENMEDOR Database";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.DatabaseDeleteForm_FormClosing);
            this.Load += new System.EventHandler(this.DatabaseDeleteForm_Load);
            this.Shown += new System.EventHandler(this.DatabaseDeleteForm_Shown);
            this._TableLayoutPanel.ResumeLayout(false);
            this._TableLayoutPanel.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.TableLayoutPanel _TableLayoutPanel;
        private System.Windows.Forms.Panel _DividerPanel;
        private System.Windows.Forms.Button _UpgradeDatabaseButton;
        private DALRINOR.WinForms.Controls.ProgressSpinnerControl _ProgressSpinner;
        private System.Windows.Forms.Label _LabelServer;
        private System.Windows.Forms.Label _LabelDatabase;
        private System.Windows.Forms.ComboBox _DatabaseComboBox;
        private System.Windows.Forms.Button _ConnectButton;
        private System.Windows.Forms.ComboBox _ServerComboBox;

    }
}
