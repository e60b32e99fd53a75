namespace VELVATEC.Common.DB
{
    partial class ScriptTreeView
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
            this._TreeTableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this._VersionsComboBox = new System.Windows.Forms.ComboBox();
            this._ViewModeCombobox = new System.Windows.Forms.ComboBox();
            this._PathTreeView = new DALRINOR.WinForms.Controls.PathTreeView();
            this._TreeTableLayoutPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // _TreeTableLayoutPanel
            // 
            this._TreeTableLayoutPanel.ColumnCount = 1;
            this._TreeTableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this._TreeTableLayoutPanel.Controls.Add(this._VersionsComboBox, 0, 1);
            this._TreeTableLayoutPanel.Controls.Add(this._ViewModeCombobox, 0, 0);
            this._TreeTableLayoutPanel.Controls.Add(this._PathTreeView, 0, 2);
            this._TreeTableLayoutPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this._TreeTableLayoutPanel.Location = new System.Drawing.Point(0, 0);
            this._TreeTableLayoutPanel.Name = "_TreeTableLayoutPanel";
            this._TreeTableLayoutPanel.RowCount = 3;
            this._TreeTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this._TreeTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this._TreeTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this._TreeTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this._TreeTableLayoutPanel.Size = new System.Drawing.Size(205, 281);
            this._TreeTableLayoutPanel.TabIndex = 1;
            // 
            // _VersionsComboBox
            // 
            this._VersionsComboBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this._VersionsComboBox.FormattingEnabled = true;
            this._VersionsComboBox.Location = new System.Drawing.Point(3, 30);
            this._VersionsComboBox.Name = "_VersionsComboBox";
            this._VersionsComboBox.Size = new System.Drawing.Size(199, 21);
            this._VersionsComboBox.TabIndex = 2;
            this._VersionsComboBox.Visible = false;
            this._VersionsComboBox.SelectedIndexChanged += new System.EventHandler(this._VersionsComboBox_SelectedIndexChanged);
            // 
            // _ViewModeCombobox
            // 
            this._ViewModeCombobox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this._ViewModeCombobox.FormattingEnabled = true;
            this._ViewModeCombobox.Location = new System.Drawing.Point(3, 3);
            this._ViewModeCombobox.Name = "_ViewModeCombobox";
            this._ViewModeCombobox.Size = new System.Drawing.Size(199, 21);
            this._ViewModeCombobox.TabIndex = 1;
            this._ViewModeCombobox.Visible = false;
            this._ViewModeCombobox.SelectedIndexChanged += new System.EventHandler(this._ViewModeCombobox_SelectedIndexChanged);
            // 
            // _PathTreeView
            // 
            this._PathTreeView.Dock = System.Windows.Forms.DockStyle.Fill;
            this._PathTreeView.Location = new System.Drawing.Point(3, 57);
            this._PathTreeView.Name = "_PathTreeView";
            this._PathTreeView.PathProvider = null;
            this._PathTreeView.Size = new System.Drawing.Size(199, 221);
            this._PathTreeView.TabIndex = 3;
            // 
            // ScriptTreeView
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this._TreeTableLayoutPanel);
            this.Name = "ScriptTreeView";
            this.Size = new System.Drawing.Size(205, 281);
            this.Load += new System.EventHandler(this.ScriptTreeView_Load);
            this._TreeTableLayoutPanel.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion
    }
}
