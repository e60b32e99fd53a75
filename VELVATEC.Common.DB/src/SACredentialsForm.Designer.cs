namespace VELVATEC.Common.DB
{
    partial class SACredentialsForm
    {
        private DALRINOR.WinForms.Controls.CredentialsControl _CredentialsControl;

        private System.Windows.Forms.TableLayoutPanel _ButtonsTableLayoutPanel;

        private System.Windows.Forms.Button _CancelButton;
        private System.Windows.Forms.Button _OKButton;

        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.Label _InfoLabel;
        private System.Windows.Forms.Button _TryVELVATECPasswordsButton;

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this._ButtonsTableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this._CancelButton = new System.Windows.Forms.Button();
            this._OKButton = new System.Windows.Forms.Button();
            this.panel1 = new System.Windows.Forms.Panel();
            this._TryVELVATECPasswordsButton = new System.Windows.Forms.Button();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this._CredentialsControl = new DALRINOR.WinForms.Controls.CredentialsControl();
            this._InfoLabel = new System.Windows.Forms.Label();
            this._ButtonsTableLayoutPanel.SuspendLayout();
            this.tableLayoutPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // _ButtonsTableLayoutPanel
            // 
            this._ButtonsTableLayoutPanel.AutoSize = true;
            this._ButtonsTableLayoutPanel.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this._ButtonsTableLayoutPanel.ColumnCount = 3;
            this._ButtonsTableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this._ButtonsTableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this._ButtonsTableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this._ButtonsTableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this._ButtonsTableLayoutPanel.Controls.Add(this._CancelButton, 2, 1);
            this._ButtonsTableLayoutPanel.Controls.Add(this._OKButton, 1, 1);
            this._ButtonsTableLayoutPanel.Controls.Add(this.panel1, 0, 0);
            this._ButtonsTableLayoutPanel.Controls.Add(this._TryVELVATECPasswordsButton, 0, 1);
            this._ButtonsTableLayoutPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this._ButtonsTableLayoutPanel.Location = new System.Drawing.Point(0, 85);
            this._ButtonsTableLayoutPanel.Margin = new System.Windows.Forms.Padding(0);
            this._ButtonsTableLayoutPanel.Name = "_ButtonsTableLayoutPanel";
            this._ButtonsTableLayoutPanel.RowCount = 2;
            this._ButtonsTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this._ButtonsTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this._ButtonsTableLayoutPanel.Size = new System.Drawing.Size(370, 73);
            this._ButtonsTableLayoutPanel.TabIndex = 1;
            // 
            // _CancelButton
            // 
            this._CancelButton.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
            this._CancelButton.AutoSize = true;
            this._CancelButton.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this._CancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this._CancelButton.Image = global::VELVATEC.Common.DB.Properties.Resources.cancel;
            this._CancelButton.Location = new System.Drawing.Point(299, 45);
            this._CancelButton.Name = "_CancelButton";
            this._CancelButton.Padding = new System.Windows.Forms.Padding(1);
            this._CancelButton.Size = new System.Drawing.Size(68, 25);
            this._CancelButton.TabIndex = 3;
            this._CancelButton.Text = "Cancel";
            this._CancelButton.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this._CancelButton.UseVisualStyleBackColor = true;
            // 
            // _OKButton
            // 
            this._OKButton.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
            this._OKButton.AutoSize = true;
            this._OKButton.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this._OKButton.Image = global::VELVATEC.Common.DB.Properties.Resources.accept;
            this._OKButton.Location = new System.Drawing.Point(225, 45);
            this._OKButton.MinimumSize = new System.Drawing.Size(68, 25);
            this._OKButton.Name = "_OKButton";
            this._OKButton.Padding = new System.Windows.Forms.Padding(1);
            this._OKButton.Size = new System.Drawing.Size(68, 25);
            this._OKButton.TabIndex = 2;
            this._OKButton.Text = "&OK";
            this._OKButton.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this._OKButton.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this._OKButton.UseVisualStyleBackColor = true;
            this._OKButton.Click += new System.EventHandler(this._OKButton_Click);
            // 
            // panel1
            // 
            this.panel1.AutoSize = true;
            this.panel1.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.panel1.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this._ButtonsTableLayoutPanel.SetColumnSpan(this.panel1, 3);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel1.Location = new System.Drawing.Point(3, 10);
            this.panel1.Margin = new System.Windows.Forms.Padding(3, 10, 3, 3);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(364, 4);
            this.panel1.TabIndex = 0;
            // 
            // _TryVELVATECPasswordsButton
            // 
            this._TryVELVATECPasswordsButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this._TryVELVATECPasswordsButton.AutoSize = true;
            this._TryVELVATECPasswordsButton.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this._TryVELVATECPasswordsButton.Location = new System.Drawing.Point(3, 45);
            this._TryVELVATECPasswordsButton.Name = "_TryVELVATECPasswordsButton";
            this._TryVELVATECPasswordsButton.Padding = new System.Windows.Forms.Padding(1);
            this._TryVELVATECPasswordsButton.Size = new System.Drawing.Size(140, 25);
            this._TryVELVATECPasswordsButton.TabIndex = 1;
            this._TryVELVATECPasswordsButton.Text = "Try VELVATEC/DALRINOR Passwords";
            this._TryVELVATECPasswordsButton.UseVisualStyleBackColor = true;
            this._TryVELVATECPasswordsButton.Click += new System.EventHandler(this._TryVELVATECPasswordsButton_Click);
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.AutoSize = true;
            this.tableLayoutPanel1.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.tableLayoutPanel1.ColumnCount = 1;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel1.Controls.Add(this._ButtonsTableLayoutPanel, 0, 2);
            this.tableLayoutPanel1.Controls.Add(this._CredentialsControl, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this._InfoLabel, 0, 0);
            this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 3;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.Size = new System.Drawing.Size(316, 158);
            this.tableLayoutPanel1.TabIndex = 0;
            // 
            // _CredentialsControl
            // 
            this._CredentialsControl.AutoSize = true;
            this._CredentialsControl.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this._CredentialsControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this._CredentialsControl.Font = new System.Drawing.Font("Segoe UI", 10F);
            this._CredentialsControl.Location = new System.Drawing.Point(3, 16);
            this._CredentialsControl.Name = "_CredentialsControl";
            this._CredentialsControl.Size = new System.Drawing.Size(364, 66);
            this._CredentialsControl.TabIndex = 0;
            // 
            // _InfoLabel
            // 
            this._InfoLabel.AutoSize = true;
            this._InfoLabel.Location = new System.Drawing.Point(3, 0);
            this._InfoLabel.Name = "_InfoLabel";
            this._InfoLabel.Size = new System.Drawing.Size(82, 13);
            this._InfoLabel.TabIndex = 0;
            this._InfoLabel.Text = "[Your Info Here]";
            // 
            // SACredentialsForm
            // 
            this.AcceptButton = this._OKButton;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = true;
            this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.CancelButton = this._CancelButton;
            this.ClientSize = new System.Drawing.Size(316, 158);
            this.ControlBox = false;
            this.Controls.Add(this.tableLayoutPanel1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Name = "SACredentialsForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Credentials:";
            this.Load += new System.EventHandler(this.SACredentialsForm_Load);
            this.Shown += new System.EventHandler(this.SACredentialsForm_Shown);
            this._ButtonsTableLayoutPanel.ResumeLayout(false);
            this._ButtonsTableLayoutPanel.PerformLayout();
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion Windows Form Designer generated code
    }
}
