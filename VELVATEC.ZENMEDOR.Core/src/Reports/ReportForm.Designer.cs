using System;
using DALRINOR.Common.Extensions.PCL;

namespace VELVATEC.ZENMEDOR.Core.Reports {
    partial class ReportForm {
        // Private Class Variable(s)
        private System.ComponentModel.IContainer components = null;

        // Private Form Control Variable(s)
        // ReSharper disable InconsistentNaming
        private System.Windows.Forms.TableLayoutPanel _TableLayoutPanel;
        private VisualHint.SmartPropertyGrid.PropertyGrid _OptionsGrid;
        private System.Windows.Forms.Label _LabelContract;
        private System.Windows.Forms.TextBox _ContractTextBox;
        private System.Windows.Forms.Button _LoadContractButton;
        private System.Windows.Forms.Label _LabelProject;
        private System.Windows.Forms.ComboBox _ProjectComboBox;
        private System.Windows.Forms.Label _LabelEstimate;
        private System.Windows.Forms.ComboBox _EstimateComboBox;
        private System.Windows.Forms.Label _LabelReport;
        private System.Windows.Forms.ListBox _ReportListBox;
        private System.Windows.Forms.TextBox _ReportTextBox;
        private System.Windows.Forms.Button _PreviewButton;
        private DALRINOR.WinForms.Controls.ProgressSpinnerControl _ProgressSpinner;
        private C1.Win.C1SuperTooltip.C1SuperTooltip _C1SuperTooltip;
        // ReSharper restore InconsistentNaming


        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing) {
            // Standard dispose behavior; dispose IContainer object
            if (disposing) {
                if (components != null) {
                    components.Dispose();
                }

                // clear the cache to free resources
                try {
                    if (_ReportEngine != null) {
                        _ReportEngine.ClearLookupCache();
                    }
                } catch (Exception ex) {
                    System.Diagnostics.Trace.WriteLine(string.Format(@"Swallowed exception ({0}) ReportEngine.ClearLookupCache(): {1}", ex.GetType().Name, ex.ToHumanReadableString()),
                        typeof(ReportForm).Name);
                }
            }

            // Do whatever the base form disposer does...
            base.Dispose(disposing);
        }


        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources =
                new System.ComponentModel.ComponentResourceManager(typeof(ReportForm));
            this._TableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this._OptionsGrid = new VisualHint.SmartPropertyGrid.PropertyGrid();
            this._LabelContract = new System.Windows.Forms.Label();
            this._ContractTextBox = new System.Windows.Forms.TextBox();
            this._LoadContractButton = new System.Windows.Forms.Button();
            this._LabelProject = new System.Windows.Forms.Label();
            this._ProjectComboBox = new System.Windows.Forms.ComboBox();
            this._LabelEstimate = new System.Windows.Forms.Label();
            this._EstimateComboBox = new System.Windows.Forms.ComboBox();
            this._LabelReport = new System.Windows.Forms.Label();
            this._ReportListBox = new System.Windows.Forms.ListBox();
            this._ReportTextBox = new System.Windows.Forms.TextBox();
            this._PreviewButton = new System.Windows.Forms.Button();
            this._ProgressSpinner = new DALRINOR.WinForms.Controls.ProgressSpinnerControl(this.components);
            this._C1SuperTooltip = new C1.Win.C1SuperTooltip.C1SuperTooltip(this.components);
            this._TableLayoutPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this._OptionsGrid)).BeginInit();
            this.SuspendLayout();
            // 
            // _TableLayoutPanel
            // 
            this._TableLayoutPanel.AutoSize = true;
            this._TableLayoutPanel.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this._TableLayoutPanel.ColumnCount = 3;
            this._TableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this._TableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this._TableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this._TableLayoutPanel.Controls.Add(this._OptionsGrid, 1, 8);
            this._TableLayoutPanel.Controls.Add(this._LabelContract, 0, 0);
            this._TableLayoutPanel.Controls.Add(this._ContractTextBox, 0, 1);
            this._TableLayoutPanel.Controls.Add(this._LoadContractButton, 2, 1);
            this._TableLayoutPanel.Controls.Add(this._LabelProject, 0, 2);
            this._TableLayoutPanel.Controls.Add(this._ProjectComboBox, 0, 3);
            this._TableLayoutPanel.Controls.Add(this._LabelEstimate, 0, 4);
            this._TableLayoutPanel.Controls.Add(this._EstimateComboBox, 0, 5);
            this._TableLayoutPanel.Controls.Add(this._LabelReport, 0, 6);
            this._TableLayoutPanel.Controls.Add(this._ReportListBox, 0, 7);
            this._TableLayoutPanel.Controls.Add(this._ReportTextBox, 0, 8);
            this._TableLayoutPanel.Controls.Add(this._PreviewButton, 1, 10);
            this._TableLayoutPanel.Controls.Add(this._ProgressSpinner, 0, 10);
            this._TableLayoutPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this._TableLayoutPanel.Location = new System.Drawing.Point(0, 0);
            this._TableLayoutPanel.Name = "_TableLayoutPanel";
            this._TableLayoutPanel.RowCount = 11;
            this._TableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this._TableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this._TableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this._TableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this._TableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this._TableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this._TableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this._TableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this._TableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this._TableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 70F));
            this._TableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this._TableLayoutPanel.Size = new System.Drawing.Size(409, 510);
            this._TableLayoutPanel.TabIndex = 1;
            // 
            // _OptionsGrid
            // 
            this._OptionsGrid.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this._TableLayoutPanel.SetColumnSpan(this._OptionsGrid, 3);
            this._OptionsGrid.CommentsHeight = 60;
            this._OptionsGrid.CommentsVisibility = true;
            this._OptionsGrid.Dock = System.Windows.Forms.DockStyle.Fill;
            this._OptionsGrid.Location = new System.Drawing.Point(3, 266);
            this._OptionsGrid.Name = "_OptionsGrid";
            this._OptionsGrid.Size = new System.Drawing.Size(403, 206);
            this._OptionsGrid.TabIndex = 12;
            this._OptionsGrid.Text = "propertyGrid1";
            this._OptionsGrid.PropertySelected += new VisualHint.SmartPropertyGrid.PropertyGrid.PropertySelectedEventHandler(this._OptionsGrid_PropertySelected);
            this._OptionsGrid.HyperLinkPropertyClicked += new VisualHint.SmartPropertyGrid.PropertyGrid.HyperLinkPropertyClickedEventHandler(this._OptionsGrid_HyperLinkPropertyClicked);
            // 
            // _LabelContract
            // 
            this._LabelContract.AutoSize = true;
            this._TableLayoutPanel.SetColumnSpan(this._LabelContract, 2);
            this._LabelContract.Location = new System.Drawing.Point(3, 0);
            this._LabelContract.Name = "_LabelContract";
            this._LabelContract.Size = new System.Drawing.Size(50, 13);
            this._LabelContract.TabIndex = 0;
            this._LabelContract.Text = "Contract:";
            // 
            // _ContractTextBox
            // 
            this._ContractTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this._TableLayoutPanel.SetColumnSpan(this._ContractTextBox, 2);
            this._ContractTextBox.Location = new System.Drawing.Point(3, 18);
            this._ContractTextBox.Name = "_ContractTextBox";
            this._ContractTextBox.ReadOnly = true;
            this._ContractTextBox.Size = new System.Drawing.Size(373, 20);
            this._ContractTextBox.TabIndex = 1;
            // 
            // _LoadContractButton
            // 
            this._LoadContractButton.AutoSize = true;
            this._LoadContractButton.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this._LoadContractButton.Image = ((System.Drawing.Image)(resources.GetObject("_LoadContractButton.Image")));
            this._LoadContractButton.Location = new System.Drawing.Point(382, 16);
            this._LoadContractButton.Name = "_LoadContractButton";
            this._LoadContractButton.Padding = new System.Windows.Forms.Padding(1);
            this._LoadContractButton.Size = new System.Drawing.Size(24, 24);
            this._LoadContractButton.TabIndex = 2;
            this._LoadContractButton.UseVisualStyleBackColor = true;
            this._LoadContractButton.Click += new System.EventHandler(this._LoadContractButton_Click);
            // 
            // _LabelProject
            // 
            this._LabelProject.AutoSize = true;
            this._TableLayoutPanel.SetColumnSpan(this._LabelProject, 2);
            this._LabelProject.Location = new System.Drawing.Point(3, 43);
            this._LabelProject.Name = "_LabelProject";
            this._LabelProject.Size = new System.Drawing.Size(43, 13);
            this._LabelProject.TabIndex = 3;
            this._LabelProject.Text = "Project:";
            // 
            // _ProjectComboBox
            // 
            this._ProjectComboBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this._TableLayoutPanel.SetColumnSpan(this._ProjectComboBox, 2);
            this._ProjectComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this._ProjectComboBox.Enabled = false;
            this._ProjectComboBox.FormattingEnabled = true;
            this._ProjectComboBox.Location = new System.Drawing.Point(3, 59);
            this._ProjectComboBox.Name = "_ProjectComboBox";
            this._ProjectComboBox.Size = new System.Drawing.Size(373, 21);
            this._ProjectComboBox.TabIndex = 4;
            this._ProjectComboBox.SelectedIndexChanged += new System.EventHandler(this._ProjectComboBox_SelectedIndexChanged);
            // 
            // _LabelEstimate
            // 
            this._LabelEstimate.AutoSize = true;
            this._TableLayoutPanel.SetColumnSpan(this._LabelEstimate, 2);
            this._LabelEstimate.Location = new System.Drawing.Point(3, 83);
            this._LabelEstimate.Name = "_LabelEstimate";
            this._LabelEstimate.Size = new System.Drawing.Size(50, 13);
            this._LabelEstimate.TabIndex = 5;
            this._LabelEstimate.Text = "Estimate:";
            // 
            // _EstimateComboBox
            // 
            this._EstimateComboBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this._TableLayoutPanel.SetColumnSpan(this._EstimateComboBox, 2);
            this._EstimateComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this._EstimateComboBox.Enabled = false;
            this._EstimateComboBox.FormattingEnabled = true;
            this._EstimateComboBox.Location = new System.Drawing.Point(3, 99);
            this._EstimateComboBox.Name = "_EstimateComboBox";
            this._EstimateComboBox.Size = new System.Drawing.Size(373, 21);
            this._EstimateComboBox.TabIndex = 6;
            this._EstimateComboBox.SelectedIndexChanged += new System.EventHandler(this._EstimateComboBox_SelectedIndexChanged);
            // 
            // _LabelReport
            // 
            this._LabelReport.AutoSize = true;
            this._TableLayoutPanel.SetColumnSpan(this._LabelReport, 2);
            this._LabelReport.Location = new System.Drawing.Point(3, 123);
            this._LabelReport.Name = "_LabelReport";
            this._LabelReport.Size = new System.Drawing.Size(42, 13);
            this._LabelReport.TabIndex = 7;
            this._LabelReport.Text = "Report:";
            // 
            // _ReportListBox
            // 
            this._TableLayoutPanel.SetColumnSpan(this._ReportListBox, 3);
            this._ReportListBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this._ReportListBox.FormattingEnabled = true;
            this._ReportListBox.Location = new System.Drawing.Point(3, 139);
            this._ReportListBox.Name = "_ReportListBox";
            this._ReportListBox.Size = new System.Drawing.Size(403, 82);
            this._ReportListBox.TabIndex = 8;
            this._ReportListBox.SelectedIndexChanged += new System.EventHandler(this._ReportListBox_SelectedIndexChanged);
            // 
            // _ReportTextBox
            // 
            this._ReportTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this._ReportTextBox.BackColor = System.Drawing.SystemColors.Info;
            this._TableLayoutPanel.SetColumnSpan(this._ReportTextBox, 3);
            this._ReportTextBox.ForeColor = System.Drawing.SystemColors.InfoText;
            this._ReportTextBox.Location = new System.Drawing.Point(3, 227);
            this._ReportTextBox.Multiline = true;
            this._ReportTextBox.Name = "_ReportTextBox";
            this._ReportTextBox.ReadOnly = true;
            this._ReportTextBox.Size = new System.Drawing.Size(403, 33);
            this._ReportTextBox.TabIndex = 9;
            // 
            // _PreviewButton
            // 
            this._PreviewButton.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this._PreviewButton.AutoSize = true;
            this._PreviewButton.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this._TableLayoutPanel.SetColumnSpan(this._PreviewButton, 2);
            this._PreviewButton.Location = new System.Drawing.Point(310, 478);
            this._PreviewButton.Name = "_PreviewButton";
            this._PreviewButton.Padding = new System.Windows.Forms.Padding(3);
            this._PreviewButton.Size = new System.Drawing.Size(96, 29);
            this._PreviewButton.TabIndex = 11;
            this._PreviewButton.Text = "&Preview Report";
            this._PreviewButton.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this._PreviewButton.UseVisualStyleBackColor = true;
            this._PreviewButton.Click += new System.EventHandler(this._PreviewButton_Click);
            // 
            // _ProgressSpinner
            // 
            this._ProgressSpinner.AnimationSpeed = ((short)(25));
            this._ProgressSpinner.BackColor = System.Drawing.SystemColors.Control;
            this._ProgressSpinner.CirclesColor = System.Drawing.Color.FromArgb(((int)(((byte)(100)))), ((int)(((byte)(149)))), ((int)(((byte)(237)))));
            this._ProgressSpinner.IsTransperant = false;
            this._ProgressSpinner.Location = new System.Drawing.Point(3, 478);
            this._ProgressSpinner.Name = "_ProgressSpinner";
            this._ProgressSpinner.Size = new System.Drawing.Size(284, 29);
            this._ProgressSpinner.TabIndex = 13;
            this._ProgressSpinner.Text = "Loading Report Data...";
            this._ProgressSpinner.Visible = false;
            // 
            // _C1SuperTooltip
            // 
            this._C1SuperTooltip.Font = new System.Drawing.Font("Tahoma", 8F);
            this._C1SuperTooltip.IsBalloon = true;
            this._C1SuperTooltip.RightToLeft = System.Windows.Forms.RightToLeft.Inherit;
            // 
            // ReportForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(409, 510);
            this.Controls.Add(this._TableLayoutPanel);
            this.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ReportForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "ReportForm";
            this.Load += new System.EventHandler(this.Form_Load);
            this.Shown += new System.EventHandler(this.Form_Shown);
            this._TableLayoutPanel.ResumeLayout(false);
            this._TableLayoutPanel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this._OptionsGrid)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion
    }
}
