namespace DALRINOR.Common.WinForms
{
    partial class AboutForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        private System.Windows.Forms.Label _AssemblyProductLabel;
        private System.Windows.Forms.Button _OKButton;
        private System.Windows.Forms.Button _SystemInfoButton;
        private System.Windows.Forms.TableLayoutPanel _AboutTabelLayoutPanel;
        private System.Windows.Forms.Label _ReferencedAssembliesLabel;
        private System.Windows.Forms.ListView _ReferencedAssembliesListView;
        private System.Windows.Forms.ColumnHeader _AssemblyNameColumn;
        private System.Windows.Forms.ColumnHeader _AssemblyVersionColumn;
        private System.Windows.Forms.PictureBox _LogoPicturebox;
        private System.Windows.Forms.TableLayoutPanel _RootTableLayoutPanel;
        private System.Windows.Forms.TableLayoutPanel _LogoTableLayoutPanel;
        private System.Windows.Forms.TableLayoutPanel _AssemblyInfoTableLayoutPanel;
        private System.Windows.Forms.Label _AssemblyTitleLabel;
        private System.Windows.Forms.Label _AssemblyCultureLabel;
        private System.Windows.Forms.Label _AssemblyTrademarkLabel;
        private System.Windows.Forms.Label _AssemblyCopyrightLabel;
        private System.Windows.Forms.Label _AssemblyCompanyLabel;
        private System.Windows.Forms.Label _AssemblyDescriptionLabel;
        private System.Windows.Forms.Label _AssemblyVersionLabel;
        private System.Windows.Forms.Label _AssemblyFileVersionLabel;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.ColumnHeader _FileVersionColumn;
        private System.Windows.Forms.Label _AdditionalTextLabel;

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this._AssemblyProductLabel = new System.Windows.Forms.Label();
            this._OKButton = new System.Windows.Forms.Button();
            this._SystemInfoButton = new System.Windows.Forms.Button();
            this._ReferencedAssembliesLabel = new System.Windows.Forms.Label();
            this._AboutTabelLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this._ReferencedAssembliesListView = new System.Windows.Forms.ListView();
            this._AssemblyNameColumn = new System.Windows.Forms.ColumnHeader();
            this._AssemblyVersionColumn = new System.Windows.Forms.ColumnHeader();
            this._FileVersionColumn = new System.Windows.Forms.ColumnHeader();
            this._LogoPicturebox = new System.Windows.Forms.PictureBox();
            this._RootTableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this._LogoTableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this._AssemblyInfoTableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this._AdditionalTextLabel = new System.Windows.Forms.Label();
            this._AssemblyFileVersionLabel = new System.Windows.Forms.Label();
            this._AssemblyCultureLabel = new System.Windows.Forms.Label();
            this._AssemblyTrademarkLabel = new System.Windows.Forms.Label();
            this._AssemblyCopyrightLabel = new System.Windows.Forms.Label();
            this._AssemblyCompanyLabel = new System.Windows.Forms.Label();
            this._AssemblyDescriptionLabel = new System.Windows.Forms.Label();
            this._AssemblyTitleLabel = new System.Windows.Forms.Label();
            this._AssemblyVersionLabel = new System.Windows.Forms.Label();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this._AboutTabelLayoutPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this._LogoPicturebox)).BeginInit();
            this._RootTableLayoutPanel.SuspendLayout();
            this._LogoTableLayoutPanel.SuspendLayout();
            this._AssemblyInfoTableLayoutPanel.SuspendLayout();
            this.tableLayoutPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // _AssemblyProductLabel
            // 
            this._AssemblyProductLabel.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this._AssemblyProductLabel.AutoSize = true;
            this._AssemblyProductLabel.Location = new System.Drawing.Point(3, 2);
            this._AssemblyProductLabel.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this._AssemblyProductLabel.Name = "_AssemblyProductLabel";
            this._AssemblyProductLabel.Size = new System.Drawing.Size(94, 13);
            this._AssemblyProductLabel.TabIndex = 0;
            this._AssemblyProductLabel.Text = "[AssemblyProduct]";
            // 
            // _OKButton
            // 
            this._OKButton.Anchor = System.Windows.Forms.AnchorStyles.None;
            this._OKButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this._OKButton.Location = new System.Drawing.Point(3, 3);
            this._OKButton.Name = "_OKButton";
            this._OKButton.Size = new System.Drawing.Size(100, 23);
            this._OKButton.TabIndex = 5;
            this._OKButton.Text = "OK";
            this._OKButton.UseVisualStyleBackColor = true;
            // 
            // _SystemInfoButton
            // 
            this._SystemInfoButton.Anchor = System.Windows.Forms.AnchorStyles.None;
            this._SystemInfoButton.Location = new System.Drawing.Point(3, 32);
            this._SystemInfoButton.Name = "_SystemInfoButton";
            this._SystemInfoButton.Size = new System.Drawing.Size(100, 23);
            this._SystemInfoButton.TabIndex = 6;
            this._SystemInfoButton.Text = "System Info...";
            this._SystemInfoButton.UseVisualStyleBackColor = true;
            this._SystemInfoButton.Click += new System.EventHandler(this._SystemInfoButton_Click);
            // 
            // _ReferencedAssembliesLabel
            // 
            this._ReferencedAssembliesLabel.AutoSize = true;
            this._ReferencedAssembliesLabel.Location = new System.Drawing.Point(3, 0);
            this._ReferencedAssembliesLabel.Name = "_ReferencedAssembliesLabel";
            this._ReferencedAssembliesLabel.Size = new System.Drawing.Size(121, 13);
            this._ReferencedAssembliesLabel.TabIndex = 8;
            this._ReferencedAssembliesLabel.Text = "Referenced Assemblies:";
            // 
            // _AboutTabelLayoutPanel
            // 
            this._AboutTabelLayoutPanel.ColumnCount = 1;
            this._AboutTabelLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this._AboutTabelLayoutPanel.Controls.Add(this._ReferencedAssembliesListView, 0, 1);
            this._AboutTabelLayoutPanel.Controls.Add(this._ReferencedAssembliesLabel, 0, 0);
            this._AboutTabelLayoutPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this._AboutTabelLayoutPanel.Location = new System.Drawing.Point(3, 211);
            this._AboutTabelLayoutPanel.Name = "_AboutTabelLayoutPanel";
            this._AboutTabelLayoutPanel.RowCount = 2;
            this._AboutTabelLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this._AboutTabelLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this._AboutTabelLayoutPanel.Size = new System.Drawing.Size(493, 287);
            this._AboutTabelLayoutPanel.TabIndex = 9;
            // 
            // _ReferencedAssembliesListView
            // 
            this._ReferencedAssembliesListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this._AssemblyNameColumn,
            this._AssemblyVersionColumn,
            this._FileVersionColumn});
            this._ReferencedAssembliesListView.Dock = System.Windows.Forms.DockStyle.Fill;
            this._ReferencedAssembliesListView.HideSelection = false;
            this._ReferencedAssembliesListView.Location = new System.Drawing.Point(3, 14);
            this._ReferencedAssembliesListView.Margin = new System.Windows.Forms.Padding(3, 1, 3, 3);
            this._ReferencedAssembliesListView.Name = "_ReferencedAssembliesListView";
            this._ReferencedAssembliesListView.Size = new System.Drawing.Size(487, 270);
            this._ReferencedAssembliesListView.TabIndex = 9;
            this._ReferencedAssembliesListView.UseCompatibleStateImageBehavior = false;
            this._ReferencedAssembliesListView.View = System.Windows.Forms.View.Details;
            // 
            // _AssemblyNameColumn
            // 
            this._AssemblyNameColumn.Text = "Assembly";
            this._AssemblyNameColumn.Width = 172;
            // 
            // _AssemblyVersionColumn
            // 
            this._AssemblyVersionColumn.Text = "Assembly Version";
            this._AssemblyVersionColumn.Width = 196;
            // 
            // _FileVersionColumn
            // 
            this._FileVersionColumn.Text = "File Version";
            this._FileVersionColumn.Width = 175;
            // 
            // _LogoPicturebox
            // 
            this._LogoPicturebox.Location = new System.Drawing.Point(3, 3);
            this._LogoPicturebox.Name = "_LogoPicturebox";
            this._LogoPicturebox.Size = new System.Drawing.Size(32, 32);
            this._LogoPicturebox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this._LogoPicturebox.TabIndex = 10;
            this._LogoPicturebox.TabStop = false;
            // 
            // _RootTableLayoutPanel
            // 
            this._RootTableLayoutPanel.ColumnCount = 2;
            this._RootTableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this._RootTableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this._RootTableLayoutPanel.Controls.Add(this._LogoTableLayoutPanel, 0, 0);
            this._RootTableLayoutPanel.Controls.Add(this._AssemblyInfoTableLayoutPanel, 0, 1);
            this._RootTableLayoutPanel.Controls.Add(this._AboutTabelLayoutPanel, 0, 2);
            this._RootTableLayoutPanel.Controls.Add(this.tableLayoutPanel1, 1, 2);
            this._RootTableLayoutPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this._RootTableLayoutPanel.Location = new System.Drawing.Point(0, 0);
            this._RootTableLayoutPanel.Name = "_RootTableLayoutPanel";
            this._RootTableLayoutPanel.RowCount = 3;
            this._RootTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this._RootTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this._RootTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this._RootTableLayoutPanel.Size = new System.Drawing.Size(611, 501);
            this._RootTableLayoutPanel.TabIndex = 10;
            // 
            // _LogoTableLayoutPanel
            // 
            this._LogoTableLayoutPanel.AutoSize = true;
            this._LogoTableLayoutPanel.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this._LogoTableLayoutPanel.ColumnCount = 2;
            this._RootTableLayoutPanel.SetColumnSpan(this._LogoTableLayoutPanel, 2);
            this._LogoTableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this._LogoTableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this._LogoTableLayoutPanel.Controls.Add(this._LogoPicturebox, 0, 0);
            this._LogoTableLayoutPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this._LogoTableLayoutPanel.Location = new System.Drawing.Point(0, 0);
            this._LogoTableLayoutPanel.Margin = new System.Windows.Forms.Padding(0);
            this._LogoTableLayoutPanel.Name = "_LogoTableLayoutPanel";
            this._LogoTableLayoutPanel.RowCount = 1;
            this._LogoTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this._LogoTableLayoutPanel.Size = new System.Drawing.Size(611, 38);
            this._LogoTableLayoutPanel.TabIndex = 0;
            // 
            // _AssemblyInfoTableLayoutPanel
            // 
            this._AssemblyInfoTableLayoutPanel.AutoSize = true;
            this._AssemblyInfoTableLayoutPanel.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this._AssemblyInfoTableLayoutPanel.ColumnCount = 1;
            this._AssemblyInfoTableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this._AssemblyInfoTableLayoutPanel.Controls.Add(this._AdditionalTextLabel, 0, 9);
            this._AssemblyInfoTableLayoutPanel.Controls.Add(this._AssemblyFileVersionLabel, 0, 8);
            this._AssemblyInfoTableLayoutPanel.Controls.Add(this._AssemblyCultureLabel, 0, 6);
            this._AssemblyInfoTableLayoutPanel.Controls.Add(this._AssemblyTrademarkLabel, 0, 5);
            this._AssemblyInfoTableLayoutPanel.Controls.Add(this._AssemblyCopyrightLabel, 0, 4);
            this._AssemblyInfoTableLayoutPanel.Controls.Add(this._AssemblyCompanyLabel, 0, 3);
            this._AssemblyInfoTableLayoutPanel.Controls.Add(this._AssemblyDescriptionLabel, 0, 2);
            this._AssemblyInfoTableLayoutPanel.Controls.Add(this._AssemblyTitleLabel, 0, 1);
            this._AssemblyInfoTableLayoutPanel.Controls.Add(this._AssemblyProductLabel, 0, 0);
            this._AssemblyInfoTableLayoutPanel.Controls.Add(this._AssemblyVersionLabel, 0, 7);
            this._AssemblyInfoTableLayoutPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this._AssemblyInfoTableLayoutPanel.Location = new System.Drawing.Point(0, 38);
            this._AssemblyInfoTableLayoutPanel.Margin = new System.Windows.Forms.Padding(0);
            this._AssemblyInfoTableLayoutPanel.Name = "_AssemblyInfoTableLayoutPanel";
            this._AssemblyInfoTableLayoutPanel.RowCount = 10;
            this._AssemblyInfoTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this._AssemblyInfoTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this._AssemblyInfoTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this._AssemblyInfoTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this._AssemblyInfoTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this._AssemblyInfoTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this._AssemblyInfoTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this._AssemblyInfoTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this._AssemblyInfoTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this._AssemblyInfoTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this._AssemblyInfoTableLayoutPanel.Size = new System.Drawing.Size(499, 170);
            this._AssemblyInfoTableLayoutPanel.TabIndex = 11;
            // 
            // _AdditionalTextLabel
            // 
            this._AdditionalTextLabel.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this._AdditionalTextLabel.AutoSize = true;
            this._AdditionalTextLabel.Location = new System.Drawing.Point(3, 155);
            this._AdditionalTextLabel.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this._AdditionalTextLabel.Name = "_AdditionalTextLabel";
            this._AdditionalTextLabel.Size = new System.Drawing.Size(80, 13);
            this._AdditionalTextLabel.TabIndex = 9;
            this._AdditionalTextLabel.Text = "[AdditionalText]";
            // 
            // _AssemblyFileVersionLabel
            // 
            this._AssemblyFileVersionLabel.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this._AssemblyFileVersionLabel.AutoSize = true;
            this._AssemblyFileVersionLabel.Location = new System.Drawing.Point(3, 138);
            this._AssemblyFileVersionLabel.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this._AssemblyFileVersionLabel.Name = "_AssemblyFileVersionLabel";
            this._AssemblyFileVersionLabel.Size = new System.Drawing.Size(108, 13);
            this._AssemblyFileVersionLabel.TabIndex = 8;
            this._AssemblyFileVersionLabel.Text = "[AssemblyFileVersion]";
            // 
            // _AssemblyCultureLabel
            // 
            this._AssemblyCultureLabel.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this._AssemblyCultureLabel.AutoSize = true;
            this._AssemblyCultureLabel.Location = new System.Drawing.Point(3, 104);
            this._AssemblyCultureLabel.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this._AssemblyCultureLabel.Name = "_AssemblyCultureLabel";
            this._AssemblyCultureLabel.Size = new System.Drawing.Size(90, 13);
            this._AssemblyCultureLabel.TabIndex = 6;
            this._AssemblyCultureLabel.Text = "[AssemblyCulture]";
            // 
            // _AssemblyTrademarkLabel
            // 
            this._AssemblyTrademarkLabel.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this._AssemblyTrademarkLabel.AutoSize = true;
            this._AssemblyTrademarkLabel.Location = new System.Drawing.Point(3, 87);
            this._AssemblyTrademarkLabel.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this._AssemblyTrademarkLabel.Name = "_AssemblyTrademarkLabel";
            this._AssemblyTrademarkLabel.Size = new System.Drawing.Size(108, 13);
            this._AssemblyTrademarkLabel.TabIndex = 5;
            this._AssemblyTrademarkLabel.Text = "[AssemblyTrademark]";
            // 
            // _AssemblyCopyrightLabel
            // 
            this._AssemblyCopyrightLabel.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this._AssemblyCopyrightLabel.AutoSize = true;
            this._AssemblyCopyrightLabel.Location = new System.Drawing.Point(3, 70);
            this._AssemblyCopyrightLabel.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this._AssemblyCopyrightLabel.Name = "_AssemblyCopyrightLabel";
            this._AssemblyCopyrightLabel.Size = new System.Drawing.Size(101, 13);
            this._AssemblyCopyrightLabel.TabIndex = 4;
            this._AssemblyCopyrightLabel.Text = "[AssemblyCopyright]";
            // 
            // _AssemblyCompanyLabel
            // 
            this._AssemblyCompanyLabel.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this._AssemblyCompanyLabel.AutoSize = true;
            this._AssemblyCompanyLabel.Location = new System.Drawing.Point(3, 53);
            this._AssemblyCompanyLabel.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this._AssemblyCompanyLabel.Name = "_AssemblyCompanyLabel";
            this._AssemblyCompanyLabel.Size = new System.Drawing.Size(101, 13);
            this._AssemblyCompanyLabel.TabIndex = 3;
            this._AssemblyCompanyLabel.Text = "[AssemblyCompany]";
            // 
            // _AssemblyDescriptionLabel
            // 
            this._AssemblyDescriptionLabel.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this._AssemblyDescriptionLabel.AutoSize = true;
            this._AssemblyDescriptionLabel.Location = new System.Drawing.Point(3, 36);
            this._AssemblyDescriptionLabel.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this._AssemblyDescriptionLabel.Name = "_AssemblyDescriptionLabel";
            this._AssemblyDescriptionLabel.Size = new System.Drawing.Size(110, 13);
            this._AssemblyDescriptionLabel.TabIndex = 2;
            this._AssemblyDescriptionLabel.Text = "[AssemblyDescription]";
            // 
            // _AssemblyTitleLabel
            // 
            this._AssemblyTitleLabel.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this._AssemblyTitleLabel.AutoSize = true;
            this._AssemblyTitleLabel.Location = new System.Drawing.Point(3, 19);
            this._AssemblyTitleLabel.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this._AssemblyTitleLabel.Name = "_AssemblyTitleLabel";
            this._AssemblyTitleLabel.Size = new System.Drawing.Size(239, 13);
            this._AssemblyTitleLabel.TabIndex = 1;
            this._AssemblyTitleLabel.Text = "[AssemblyTitle] (if different from AssemblyProduct)";
            // 
            // _AssemblyVersionLabel
            // 
            this._AssemblyVersionLabel.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this._AssemblyVersionLabel.AutoSize = true;
            this._AssemblyVersionLabel.Location = new System.Drawing.Point(3, 121);
            this._AssemblyVersionLabel.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this._AssemblyVersionLabel.Name = "_AssemblyVersionLabel";
            this._AssemblyVersionLabel.Size = new System.Drawing.Size(92, 13);
            this._AssemblyVersionLabel.TabIndex = 7;
            this._AssemblyVersionLabel.Text = "[AssemblyVersion]";
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.tableLayoutPanel1.AutoSize = true;
            this.tableLayoutPanel1.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.tableLayoutPanel1.ColumnCount = 1;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel1.Controls.Add(this._SystemInfoButton, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this._OKButton, 0, 0);
            this.tableLayoutPanel1.Location = new System.Drawing.Point(502, 440);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 2;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.Size = new System.Drawing.Size(106, 58);
            this.tableLayoutPanel1.TabIndex = 10;
            // 
            // AboutForm
            // 
            this.AcceptButton = this._OKButton;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this._OKButton;
            this.ClientSize = new System.Drawing.Size(611, 501);
            this.ControlBox = false;
            this.Controls.Add(this._RootTableLayoutPanel);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "AboutForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "About [Assembly Product]";
            this.TopMost = true;
            this.Load += new System.EventHandler(this.AboutForm_Load);
            this._AboutTabelLayoutPanel.ResumeLayout(false);
            this._AboutTabelLayoutPanel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this._LogoPicturebox)).EndInit();
            this._RootTableLayoutPanel.ResumeLayout(false);
            this._RootTableLayoutPanel.PerformLayout();
            this._LogoTableLayoutPanel.ResumeLayout(false);
            this._LogoTableLayoutPanel.PerformLayout();
            this._AssemblyInfoTableLayoutPanel.ResumeLayout(false);
            this._AssemblyInfoTableLayoutPanel.PerformLayout();
            this.tableLayoutPanel1.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion
    }
}
