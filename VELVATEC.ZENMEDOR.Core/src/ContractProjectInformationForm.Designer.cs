using System;
using System.Diagnostics;

namespace VELVATEC.ZENMEDOR.Core
{
	partial class ContractProjectInformationForm
	{
		private System.ComponentModel.IContainer components = null;

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				if (_Contract != null)
				{
					try
					{
						_Contract.PropertyChanged -= _Contract_PropertyChanged;
					}
					catch (Exception ex)
					{
						Trace.WriteLine("Swallowed exception (" + ex.GetType().Name + ") unhooking Contract.PropertyChanged: " + ex.ToString(), typeof(ContractProjectInformationForm).Name);
					}
				}
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this._TableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
			this._ProjectPropertyGrid = new VisualHint.SmartPropertyGrid.PropertyGrid();
			this._LabelCurrentProject = new System.Windows.Forms.Label();
			this._ContractPropertyGrid = new VisualHint.SmartPropertyGrid.PropertyGrid();
			this._DividerPanel = new System.Windows.Forms.Panel();
			this._CurrentProjectComboBox = new System.Windows.Forms.ComboBox();
			this._AddProjectButton = new System.Windows.Forms.Button();
			this._TableLayoutPanelContractTotal = new System.Windows.Forms.TableLayoutPanel();
			this._LabelContractTotal = new System.Windows.Forms.Label();
			this._ContractTotalTextBox = new System.Windows.Forms.TextBox();
			this._SynchronizeInfoCheckBox = new System.Windows.Forms.CheckBox();
			this._C1Tooltip = new C1.Win.C1SuperTooltip.C1SuperTooltip(this.components);
			this._TableLayoutPanel.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this._ProjectPropertyGrid)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this._ContractPropertyGrid)).BeginInit();
			this._TableLayoutPanelContractTotal.SuspendLayout();
			this.SuspendLayout();
			// 
			// _TableLayoutPanel
			// 
			this._TableLayoutPanel.ColumnCount = 2;
			this._TableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this._TableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this._TableLayoutPanel.Controls.Add(this._ProjectPropertyGrid, 0, 5);
			this._TableLayoutPanel.Controls.Add(this._LabelCurrentProject, 0, 3);
			this._TableLayoutPanel.Controls.Add(this._ContractPropertyGrid, 0, 0);
			this._TableLayoutPanel.Controls.Add(this._DividerPanel, 0, 2);
			this._TableLayoutPanel.Controls.Add(this._CurrentProjectComboBox, 0, 4);
			this._TableLayoutPanel.Controls.Add(this._AddProjectButton, 1, 4);
			this._TableLayoutPanel.Controls.Add(this._TableLayoutPanelContractTotal, 0, 1);
			this._TableLayoutPanel.Dock = System.Windows.Forms.DockStyle.Fill;
			this._TableLayoutPanel.Location = new System.Drawing.Point(0, 0);
			this._TableLayoutPanel.Name = "_TableLayoutPanel";
			this._TableLayoutPanel.RowCount = 6;
			this._TableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 45F));
			this._TableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this._TableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this._TableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this._TableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this._TableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 55F));
			this._TableLayoutPanel.Size = new System.Drawing.Size(318, 650);
			this._TableLayoutPanel.TabIndex = 3;
			// 
			// _ProjectPropertyGrid
			// 
			this._ProjectPropertyGrid.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this._TableLayoutPanel.SetColumnSpan(this._ProjectPropertyGrid, 2);
			this._ProjectPropertyGrid.CommentsHeight = 60;
			this._ProjectPropertyGrid.CommentsVisibility = true;
			this._ProjectPropertyGrid.DisabledForeColor = System.Drawing.SystemColors.HotTrack;
			this._ProjectPropertyGrid.DisableModeGrayedOut = false;
			this._ProjectPropertyGrid.Dock = System.Windows.Forms.DockStyle.Fill;
			this._ProjectPropertyGrid.GridColor = System.Drawing.SystemColors.InactiveCaption;
			this._ProjectPropertyGrid.Location = new System.Drawing.Point(3, 358);
			this._ProjectPropertyGrid.Name = "_ProjectPropertyGrid";
			this._ProjectPropertyGrid.NavigationKeyMode = VisualHint.SmartPropertyGrid.PropertyGrid.NavigationKeyModes.ArrowKeys;
			this._ProjectPropertyGrid.PropertyLabelBackColor = System.Drawing.SystemColors.Window;
			this._ProjectPropertyGrid.PropertyValueBackColor = System.Drawing.SystemColors.Window;
			this._ProjectPropertyGrid.ReadOnlyForeColor = System.Drawing.SystemColors.HotTrack;
			this._ProjectPropertyGrid.ReadOnlyVisual = VisualHint.SmartPropertyGrid.PropertyGrid.ReadOnlyVisuals.ReadOnlyFeel;
			this._ProjectPropertyGrid.SelectedNotFocusedBackColor = System.Drawing.SystemColors.InactiveCaption;
			this._ProjectPropertyGrid.Size = new System.Drawing.Size(312, 289);
			this._ProjectPropertyGrid.TabIndex = 9;
			this._ProjectPropertyGrid.TabKeyNavigationMode = VisualHint.SmartPropertyGrid.PropertyGrid.TabKeyNavigationModes.TabKeyWithAutoFocus;
			this._ProjectPropertyGrid.Text = "Contract Info";
			// 
			// _LabelCurrentProject
			// 
			this._LabelCurrentProject.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
			this._LabelCurrentProject.AutoSize = true;
			this._LabelCurrentProject.Location = new System.Drawing.Point(3, 312);
			this._LabelCurrentProject.Margin = new System.Windows.Forms.Padding(3, 3, 3, 0);
			this._LabelCurrentProject.Name = "_LabelCurrentProject";
			this._LabelCurrentProject.Size = new System.Drawing.Size(282, 13);
			this._LabelCurrentProject.TabIndex = 6;
			this._LabelCurrentProject.Text = "Current Project:";
			// 
			// _ContractPropertyGrid
			// 
			this._ContractPropertyGrid.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this._TableLayoutPanel.SetColumnSpan(this._ContractPropertyGrid, 2);
			this._ContractPropertyGrid.CommentsHeight = 60;
			this._ContractPropertyGrid.CommentsVisibility = true;
			this._ContractPropertyGrid.DisabledForeColor = System.Drawing.SystemColors.HotTrack;
			this._ContractPropertyGrid.DisableModeGrayedOut = false;
			this._ContractPropertyGrid.Dock = System.Windows.Forms.DockStyle.Fill;
			this._ContractPropertyGrid.GridColor = System.Drawing.SystemColors.InactiveCaption;
			this._ContractPropertyGrid.Location = new System.Drawing.Point(3, 3);
			this._ContractPropertyGrid.Name = "_ContractPropertyGrid";
			this._ContractPropertyGrid.NavigationKeyMode = VisualHint.SmartPropertyGrid.PropertyGrid.NavigationKeyModes.ArrowKeys;
			this._ContractPropertyGrid.PropertyLabelBackColor = System.Drawing.SystemColors.Window;
			this._ContractPropertyGrid.PropertyValueBackColor = System.Drawing.SystemColors.Window;
			this._ContractPropertyGrid.ReadOnlyForeColor = System.Drawing.SystemColors.HotTrack;
			this._ContractPropertyGrid.ReadOnlyVisual = VisualHint.SmartPropertyGrid.PropertyGrid.ReadOnlyVisuals.ReadOnlyFeel;
			this._ContractPropertyGrid.SelectedNotFocusedBackColor = System.Drawing.SystemColors.InactiveCaption;
			this._ContractPropertyGrid.Size = new System.Drawing.Size(312, 234);
			this._ContractPropertyGrid.TabIndex = 3;
			this._ContractPropertyGrid.TabKeyNavigationMode = VisualHint.SmartPropertyGrid.PropertyGrid.TabKeyNavigationModes.TabKeyWithAutoFocus;
			this._ContractPropertyGrid.Text = "Contract Info";
			// 
			// _DividerPanel
			// 
			this._DividerPanel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
			this._DividerPanel.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this._TableLayoutPanel.SetColumnSpan(this._DividerPanel, 2);
			this._DividerPanel.Location = new System.Drawing.Point(3, 300);
			this._DividerPanel.Margin = new System.Windows.Forms.Padding(3, 5, 3, 5);
			this._DividerPanel.Name = "_DividerPanel";
			this._DividerPanel.Size = new System.Drawing.Size(312, 4);
			this._DividerPanel.TabIndex = 4;
			// 
			// _CurrentProjectComboBox
			// 
			this._CurrentProjectComboBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
			this._CurrentProjectComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this._CurrentProjectComboBox.FormattingEnabled = true;
			this._CurrentProjectComboBox.Location = new System.Drawing.Point(3, 329);
			this._CurrentProjectComboBox.Name = "_CurrentProjectComboBox";
			this._CurrentProjectComboBox.Size = new System.Drawing.Size(282, 21);
			this._CurrentProjectComboBox.TabIndex = 7;
			this._CurrentProjectComboBox.SelectedIndexChanged += new System.EventHandler(this._CurrentProjectComboBox_SelectedIndexChanged);
			// 
			// _AddProjectButton
			// 
			this._AddProjectButton.AutoSize = true;
			this._AddProjectButton.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this._AddProjectButton.Image = global::VELVATEC.ZENMEDOR.Core.Properties.Resources.add;
			this._AddProjectButton.Location = new System.Drawing.Point(291, 328);
			this._AddProjectButton.Name = "_AddProjectButton";
			this._AddProjectButton.Padding = new System.Windows.Forms.Padding(1);
			this._AddProjectButton.Size = new System.Drawing.Size(24, 24);
			this._AddProjectButton.TabIndex = 8;
			this._C1Tooltip.SetToolTip(this._AddProjectButton, "Add a new Project to the current Contract.");
			this._AddProjectButton.UseVisualStyleBackColor = true;
			this._AddProjectButton.Click += new System.EventHandler(this._AddProjectButton_Click);
			// 
			// _TableLayoutPanelContractTotal
			// 
			this._TableLayoutPanelContractTotal.AutoSize = true;
			this._TableLayoutPanelContractTotal.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this._TableLayoutPanelContractTotal.ColumnCount = 2;
			this._TableLayoutPanel.SetColumnSpan(this._TableLayoutPanelContractTotal, 2);
			this._TableLayoutPanelContractTotal.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this._TableLayoutPanelContractTotal.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this._TableLayoutPanelContractTotal.Controls.Add(this._LabelContractTotal, 0, 0);
			this._TableLayoutPanelContractTotal.Controls.Add(this._ContractTotalTextBox, 1, 0);
			this._TableLayoutPanelContractTotal.Controls.Add(this._SynchronizeInfoCheckBox, 0, 1);
			this._TableLayoutPanelContractTotal.Dock = System.Windows.Forms.DockStyle.Fill;
			this._TableLayoutPanelContractTotal.Location = new System.Drawing.Point(3, 243);
			this._TableLayoutPanelContractTotal.Name = "_TableLayoutPanelContractTotal";
			this._TableLayoutPanelContractTotal.RowCount = 2;
			this._TableLayoutPanelContractTotal.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this._TableLayoutPanelContractTotal.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this._TableLayoutPanelContractTotal.Size = new System.Drawing.Size(312, 49);
			this._TableLayoutPanelContractTotal.TabIndex = 10;
			// 
			// _LabelContractTotal
			// 
			this._LabelContractTotal.Anchor = System.Windows.Forms.AnchorStyles.Right;
			this._LabelContractTotal.AutoSize = true;
			this._LabelContractTotal.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this._LabelContractTotal.Location = new System.Drawing.Point(93, 6);
			this._LabelContractTotal.Margin = new System.Windows.Forms.Padding(3, 0, 0, 0);
			this._LabelContractTotal.Name = "_LabelContractTotal";
			this._LabelContractTotal.Size = new System.Drawing.Size(92, 13);
			this._LabelContractTotal.TabIndex = 0;
			this._LabelContractTotal.Text = "Contract Total:";
			// 
			// _ContractTotalTextBox
			// 
			this._ContractTotalTextBox.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this._ContractTotalTextBox.Location = new System.Drawing.Point(186, 3);
			this._ContractTotalTextBox.Margin = new System.Windows.Forms.Padding(1, 3, 3, 3);
			this._ContractTotalTextBox.Name = "_ContractTotalTextBox";
			this._ContractTotalTextBox.ReadOnly = true;
			this._ContractTotalTextBox.Size = new System.Drawing.Size(123, 20);
			this._ContractTotalTextBox.TabIndex = 1;
			this._C1Tooltip.SetToolTip(this._ContractTotalTextBox, "The total price from each of this Contract's Project's Default Estimate.");
			// 
			// _SynchronizeInfoCheckBox
			// 
			this._SynchronizeInfoCheckBox.Anchor = System.Windows.Forms.AnchorStyles.Left;
			this._SynchronizeInfoCheckBox.AutoSize = true;
			this._TableLayoutPanelContractTotal.SetColumnSpan(this._SynchronizeInfoCheckBox, 2);
			this._SynchronizeInfoCheckBox.Location = new System.Drawing.Point(3, 29);
			this._SynchronizeInfoCheckBox.Name = "_SynchronizeInfoCheckBox";
			this._SynchronizeInfoCheckBox.Size = new System.Drawing.Size(186, 17);
			this._SynchronizeInfoCheckBox.TabIndex = 2;
			this._SynchronizeInfoCheckBox.Text = "Synchronize Contract/Project Info";
			this._C1Tooltip.SetToolTip(this._SynchronizeInfoCheckBox, "Ensure that Contract Number, Location, and description are copied to Project info.");
			this._SynchronizeInfoCheckBox.UseVisualStyleBackColor = true;
			this._SynchronizeInfoCheckBox.CheckedChanged += new System.EventHandler(this._SynchronizeInfoCheckBox_CheckedChanged);
			// 
			// _C1Tooltip
			// 
			this._C1Tooltip.Font = new System.Drawing.Font("Tahoma", 8F);
			this._C1Tooltip.RoundedCorners = true;
			// 
			// ContractProjectInformationForm
			// 
			this.AutoHidePortion = 0.33D;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(318, 650);
			this.CloseButton = false;
			this.CloseButtonVisible = false;
			this.Controls.Add(this._TableLayoutPanel);
			this.DockAreas = ((WeifenLuo.WinFormsUI.Docking.DockAreas)(((WeifenLuo.WinFormsUI.Docking.DockAreas.Float | WeifenLuo.WinFormsUI.Docking.DockAreas.DockLeft) | WeifenLuo.WinFormsUI.Docking.DockAreas.DockRight)));
			this.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.Icon = global::VELVATEC.ZENMEDOR.Core.Properties.Resources.contract_icon;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ContractProjectInformationForm";
			this.ShowHint = WeifenLuo.WinFormsUI.Docking.DockState.DockLeft;
			this.Text = "Contract/Project Information";
			this.DockStateChanged += new System.EventHandler(this.Form_DockStateChanged);
			this.Shown += new System.EventHandler(this.Form_Shown);
			this._TableLayoutPanel.ResumeLayout(false);
			this._TableLayoutPanel.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this._ProjectPropertyGrid)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this._ContractPropertyGrid)).EndInit();
			this._TableLayoutPanelContractTotal.ResumeLayout(false);
			this._TableLayoutPanelContractTotal.PerformLayout();
			this.ResumeLayout(false);
		}

		private System.Windows.Forms.TableLayoutPanel _TableLayoutPanel;
		private VisualHint.SmartPropertyGrid.PropertyGrid _ContractPropertyGrid;
		private System.Windows.Forms.Panel _DividerPanel;
		private System.Windows.Forms.Label _LabelCurrentProject;
		private System.Windows.Forms.ComboBox _CurrentProjectComboBox;
		private System.Windows.Forms.Button _AddProjectButton;
		private VisualHint.SmartPropertyGrid.PropertyGrid _ProjectPropertyGrid;
		private C1.Win.C1SuperTooltip.C1SuperTooltip _C1Tooltip;
		private System.Windows.Forms.TableLayoutPanel _TableLayoutPanelContractTotal;
		private System.Windows.Forms.Label _LabelContractTotal;
		private System.Windows.Forms.TextBox _ContractTotalTextBox;
		private System.Windows.Forms.CheckBox _SynchronizeInfoCheckBox;
	}
}
