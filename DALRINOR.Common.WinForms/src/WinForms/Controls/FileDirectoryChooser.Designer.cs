namespace DALRINOR.WinForms.Controls
{
    partial class FileDirectoryChooser
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.TableLayoutPanel _ParentTableLayoutPanel;
        private System.Windows.Forms.Label _Label;
        private System.Windows.Forms.TextBox _TextBox;
        private System.Windows.Forms.Button _BrowseButton;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this._ParentTableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this._Label = new System.Windows.Forms.Label();
            this._TextBox = new System.Windows.Forms.TextBox();
            this._BrowseButton = new System.Windows.Forms.Button();
            this._ParentTableLayoutPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // _ParentTableLayoutPanel
            // 
            this._ParentTableLayoutPanel.ColumnCount = 3;
            this._ParentTableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this._ParentTableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this._ParentTableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this._ParentTableLayoutPanel.Controls.Add(this._Label, 0, 0);
            this._ParentTableLayoutPanel.Controls.Add(this._TextBox, 1, 0);
            this._ParentTableLayoutPanel.Controls.Add(this._BrowseButton, 2, 0);
            this._ParentTableLayoutPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this._ParentTableLayoutPanel.Location = new System.Drawing.Point(0, 0);
            this._ParentTableLayoutPanel.Name = "_ParentTableLayoutPanel";
            this._ParentTableLayoutPanel.RowCount = 1;
            this._ParentTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this._ParentTableLayoutPanel.Size = new System.Drawing.Size(500, 32);
            this._ParentTableLayoutPanel.TabIndex = 0;
            // 
            // _Label
            // 
            this._Label.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this._Label.AutoSize = true;
            this._Label.Location = new System.Drawing.Point(3, 9);
            this._Label.Margin = new System.Windows.Forms.Padding(3, 1, 3, 1);
            this._Label.Name = "_Label";
            this._Label.Size = new System.Drawing.Size(36, 13);
            this._Label.TabIndex = 0;
            this._Label.Text = DEFAULTLABELVALUE;
            // 
            // _TextBox
            // 
            this._TextBox.Anchor = System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this._TextBox.Location = new System.Drawing.Point(45, 6);
            this._TextBox.Name = "_TextBox";
            this._TextBox.ReadOnly = true;
            this._TextBox.Size = new System.Drawing.Size(420, 20);
            this._TextBox.TabIndex = 1;
            // 
            // _BrowseButton
            // 
            this._BrowseButton.Anchor = System.Windows.Forms.AnchorStyles.None;
            this._BrowseButton.AutoSize = true;
            this._BrowseButton.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this._BrowseButton.Image = global::DALRINOR.WinForms.Controls.Properties.Resources.folder_go;
            this._BrowseButton.Location = new System.Drawing.Point(471, 4);
            this._BrowseButton.Name = "_BrowseButton";
            this._BrowseButton.Padding = new System.Windows.Forms.Padding(2, 1, 2, 1);
            this._BrowseButton.Size = new System.Drawing.Size(26, 24);
            this._BrowseButton.TabIndex = 2;
            this._BrowseButton.UseVisualStyleBackColor = true;
            this._BrowseButton.Click += new System.EventHandler(this._BrowseButton_Click);
            // 
            // FileDirectoryChooser
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this._ParentTableLayoutPanel);
            this.Name = "FileDirectoryChooser";
            this.Size = new System.Drawing.Size(500, 32);
            this._ParentTableLayoutPanel.ResumeLayout(false);
            this._ParentTableLayoutPanel.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
