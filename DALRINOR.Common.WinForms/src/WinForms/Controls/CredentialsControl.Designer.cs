namespace DALRINOR.WinForms.Controls
{
    partial class CredentialsControl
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
            this._tableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this._UserIDTextBox = new System.Windows.Forms.TextBox();
            this._LabelUserID = new System.Windows.Forms.Label();
            this._PasswordTextBox = new System.Windows.Forms.TextBox();
            this._LabelPassword = new System.Windows.Forms.Label();
            this._tableLayoutPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // _tableLayoutPanel
            // 
            this._tableLayoutPanel.AutoSize = true;
            this._tableLayoutPanel.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this._tableLayoutPanel.ColumnCount = 2;
            this._tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this._tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this._tableLayoutPanel.Controls.Add(this._UserIDTextBox, 1, 0);
            this._tableLayoutPanel.Controls.Add(this._LabelUserID, 0, 0);
            this._tableLayoutPanel.Controls.Add(this._PasswordTextBox, 1, 1);
            this._tableLayoutPanel.Controls.Add(this._LabelPassword, 0, 1);
            this._tableLayoutPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this._tableLayoutPanel.Location = new System.Drawing.Point(0, 0);
            this._tableLayoutPanel.Name = "_tableLayoutPanel";
            this._tableLayoutPanel.RowCount = 3;
            this._tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this._tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this._tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this._tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this._tableLayoutPanel.Size = new System.Drawing.Size(133, 52);
            this._tableLayoutPanel.TabIndex = 0;
            // 
            // _UserIDTextBox
            // 
            this._UserIDTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right) 
            | System.Windows.Forms.AnchorStyles.None)));
            this._UserIDTextBox.Location = new System.Drawing.Point(65, 3);
            this._UserIDTextBox.Name = "_UserIDTextBox";
            this._UserIDTextBox.Size = new System.Drawing.Size(65, 20);
            this._UserIDTextBox.TabIndex = 0;
            // 
            // _LabelUserID
            // 
            this._LabelUserID.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this._LabelUserID.AutoSize = true;
            this._LabelUserID.Location = new System.Drawing.Point(13, 6);
            this._LabelUserID.Name = "_LabelUserID";
            this._LabelUserID.Size = new System.Drawing.Size(46, 13);
            this._LabelUserID.TabIndex = 0;
            this._LabelUserID.Text = "User ID:";
            // 
            // _PasswordTextBox
            // 
            this._PasswordTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right) 
            | System.Windows.Forms.AnchorStyles.None)));
            this._PasswordTextBox.Location = new System.Drawing.Point(65, 29);
            this._PasswordTextBox.Name = "_PasswordTextBox";
            this._PasswordTextBox.Size = new System.Drawing.Size(65, 20);
            this._PasswordTextBox.TabIndex = 1;
            this._PasswordTextBox.UseSystemPasswordChar = true;
            // 
            // _LabelPassword
            // 
            this._LabelPassword.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this._LabelPassword.AutoSize = true;
            this._LabelPassword.Location = new System.Drawing.Point(3, 32);
            this._LabelPassword.Name = "_LabelPassword";
            this._LabelPassword.Size = new System.Drawing.Size(56, 13);
            this._LabelPassword.TabIndex = 2;
            this._LabelPassword.Text = "Password:";
            // 
            // CredentialsControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = true;
            this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.Controls.Add(this._tableLayoutPanel);
            this.Name = "CredentialsControl";
            this.Size = new System.Drawing.Size(133, 52);
            this._tableLayoutPanel.ResumeLayout(false);
            this._tableLayoutPanel.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.TableLayoutPanel _tableLayoutPanel;
        private System.Windows.Forms.TextBox _UserIDTextBox;
        private System.Windows.Forms.Label _LabelUserID;
        private System.Windows.Forms.TextBox _PasswordTextBox;
        private System.Windows.Forms.Label _LabelPassword;
    }
}
