namespace VELVATEC.ZENMEDOR.Core
{
	partial class ContractListControl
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ContractListControl));
			this._TableLayoutPanelFilter = new System.Windows.Forms.TableLayoutPanel();
			this._ContractsGridTreeview = new C1.Win.C1FlexGrid.C1FlexGrid();
			this._LabelYear = new System.Windows.Forms.Label();
			this._YearComboBox = new System.Windows.Forms.ComboBox();
			this._SearchTextBox = new DALRINOR.WinForms.Controls.SearchTextBox();
			this._DividerPanel1 = new System.Windows.Forms.Panel();
			this._LabelGroup = new System.Windows.Forms.Label();
			this._GroupComboBox = new System.Windows.Forms.ComboBox();
			this._LabelProjectType = new System.Windows.Forms.Label();
			this._ProjectTypeComboBox = new System.Windows.Forms.ComboBox();
			this._TableLayoutPanelActiveFilter = new System.Windows.Forms.TableLayoutPanel();
			this._ActiveOnlyRadioButton = new System.Windows.Forms.RadioButton();
			this._InactiveOnlyRadioButton = new System.Windows.Forms.RadioButton();
			this._TableLayoutPanelTypeFilter = new System.Windows.Forms.TableLayoutPanel();
			this._BothRadioButton = new System.Windows.Forms.RadioButton();
			this._LocalOnlyRadioButton = new System.Windows.Forms.RadioButton();
			this._JALLETECOnlyRadioButton = new System.Windows.Forms.RadioButton();
			this._TableLayoutPanelCheckedOut = new System.Windows.Forms.TableLayoutPanel();
			this._CheckedOutByComboBox = new System.Windows.Forms.ComboBox();
			this._LabelCheckedOutBy = new System.Windows.Forms.Label();
			this._LabelContractCount = new System.Windows.Forms.Label();
			this._TableLayoutPanelFilter.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this._ContractsGridTreeview)).BeginInit();
			this._TableLayoutPanelActiveFilter.SuspendLayout();
			this._TableLayoutPanelTypeFilter.SuspendLayout();
			this._TableLayoutPanelCheckedOut.SuspendLayout();
			this.SuspendLayout();
			// 
			// _TableLayoutPanelFilter
			// 
			this._TableLayoutPanelFilter.AutoSize = true;
			this._TableLayoutPanelFilter.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this._TableLayoutPanelFilter.BackColor = System.Drawing.SystemColors.Control;
			this._TableLayoutPanelFilter.ColumnCount = 5;
			this._TableLayoutPanelFilter.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this._TableLayoutPanelFilter.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this._TableLayoutPanelFilter.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 20F));
			this._TableLayoutPanelFilter.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this._TableLayoutPanelFilter.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this._TableLayoutPanelFilter.Controls.Add(this._ContractsGridTreeview, 0, 5);
			this._TableLayoutPanelFilter.Controls.Add(this._LabelYear, 0, 0);
			this._TableLayoutPanelFilter.Controls.Add(this._YearComboBox, 1, 0);
			this._TableLayoutPanelFilter.Controls.Add(this._SearchTextBox, 0, 4);
			this._TableLayoutPanelFilter.Controls.Add(this._DividerPanel1, 0, 3);
			this._TableLayoutPanelFilter.Controls.Add(this._LabelGroup, 0, 1);
			this._TableLayoutPanelFilter.Controls.Add(this._GroupComboBox, 1, 1);
			this._TableLayoutPanelFilter.Controls.Add(this._LabelProjectType, 0, 2);
			this._TableLayoutPanelFilter.Controls.Add(this._ProjectTypeComboBox, 1, 2);
			this._TableLayoutPanelFilter.Controls.Add(this._TableLayoutPanelActiveFilter, 3, 2);
			this._TableLayoutPanelFilter.Controls.Add(this._TableLayoutPanelTypeFilter, 3, 1);
			this._TableLayoutPanelFilter.Controls.Add(this._TableLayoutPanelCheckedOut, 3, 0);
			this._TableLayoutPanelFilter.Controls.Add(this._LabelContractCount, 0, 6);
			this._TableLayoutPanelFilter.Dock = System.Windows.Forms.DockStyle.Fill;
			this._TableLayoutPanelFilter.Location = new System.Drawing.Point(0, 0);
			this._TableLayoutPanelFilter.Name = "_TableLayoutPanelFilter";
			this._TableLayoutPanelFilter.RowCount = 7;
			this._TableLayoutPanelFilter.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this._TableLayoutPanelFilter.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this._TableLayoutPanelFilter.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this._TableLayoutPanelFilter.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this._TableLayoutPanelFilter.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this._TableLayoutPanelFilter.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this._TableLayoutPanelFilter.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this._TableLayoutPanelFilter.Size = new System.Drawing.Size(898, 612);
			this._TableLayoutPanelFilter.TabIndex = 4;
			// 
			// _ContractsGridTreeview
			// 
			this._ContractsGridTreeview.AllowDragging = C1.Win.C1FlexGrid.AllowDraggingEnum.None;
			this._ContractsGridTreeview.AllowEditing = false;
			this._ContractsGridTreeview.AllowSorting = C1.Win.C1FlexGrid.AllowSortingEnum.None;
			this._ContractsGridTreeview.ColumnInfo = resources.GetString("_ContractsGridTreeview.ColumnInfo");
			this._TableLayoutPanelFilter.SetColumnSpan(this._ContractsGridTreeview, 5);
			this._ContractsGridTreeview.Dock = System.Windows.Forms.DockStyle.Fill;
			this._ContractsGridTreeview.EditOptions = C1.Win.C1FlexGrid.EditFlags.None;
			this._ContractsGridTreeview.Location = new System.Drawing.Point(3, 142);
			this._ContractsGridTreeview.Name = "_ContractsGridTreeview";
			this._ContractsGridTreeview.Rows.Count = 1;
			this._ContractsGridTreeview.Rows.DefaultSize = 19;
			this._ContractsGridTreeview.SelectionMode = C1.Win.C1FlexGrid.SelectionModeEnum.Row;
			this._ContractsGridTreeview.Size = new System.Drawing.Size(892, 448);
			this._ContractsGridTreeview.TabIndex = 17;
			this._ContractsGridTreeview.Tree.Column = 0;
			this._ContractsGridTreeview.Tree.LineStyle = System.Drawing.Drawing2D.DashStyle.Solid;
			this._ContractsGridTreeview.Tree.Style = C1.Win.C1FlexGrid.TreeStyleFlags.Lines | C1.Win.C1FlexGrid.TreeStyleFlags.Symbols | C1.Win.C1FlexGrid.TreeStyleFlags.Leaf;
			this._ContractsGridTreeview.SelChange += new System.EventHandler(this._ContractsGridTreeview_SelChange);
			this._ContractsGridTreeview.BeforeCollapse += new C1.Win.C1FlexGrid.RowColEventHandler(this._ContractsGridTreeview_BeforeCollapse);
			this._ContractsGridTreeview.DoubleClick += new System.EventHandler(this._ContractsGridTreeview_DoubleClick);
			// 
			// _LabelYear
			// 
			this._LabelYear.Anchor = System.Windows.Forms.AnchorStyles.Right;
			this._LabelYear.AutoSize = true;
			this._LabelYear.Location = new System.Drawing.Point(41, 10);
			this._LabelYear.Name = "_LabelYear";
			this._LabelYear.Size = new System.Drawing.Size(32, 13);
			this._LabelYear.TabIndex = 0;
			this._LabelYear.Text = "Year:";
			// 
			// _YearComboBox
			// 
			this._YearComboBox.Anchor = System.Windows.Forms.AnchorStyles.Left;
			this._YearComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this._YearComboBox.FormattingEnabled = true;
			this._YearComboBox.Location = new System.Drawing.Point(79, 6);
			this._YearComboBox.Name = "_YearComboBox";
			this._YearComboBox.Size = new System.Drawing.Size(78, 21);
			this._YearComboBox.TabIndex = 3;
			this._YearComboBox.SelectedIndexChanged += new System.EventHandler(this._YearComboBox_SelectedIndexChanged);
			// 
			// _SearchTextBox
			// 
			this._SearchTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
			this._TableLayoutPanelFilter.SetColumnSpan(this._SearchTextBox, 3);
			this._SearchTextBox.Location = new System.Drawing.Point(3, 116);
			this._SearchTextBox.Name = "_SearchTextBox";
			this._SearchTextBox.Size = new System.Drawing.Size(314, 20);
			this._SearchTextBox.TabIndex = 5;
			this._SearchTextBox.Search += new System.EventHandler(this._SearchTextBox_Search);
			// 
			// _DividerPanel1
			// 
			this._DividerPanel1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
			this._DividerPanel1.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this._TableLayoutPanelFilter.SetColumnSpan(this._DividerPanel1, 5);
			this._DividerPanel1.Location = new System.Drawing.Point(3, 106);
			this._DividerPanel1.Name = "_DividerPanel1";
			this._DividerPanel1.Size = new System.Drawing.Size(892, 4);
			this._DividerPanel1.TabIndex = 10;
			// 
			// _LabelGroup
			// 
			this._LabelGroup.Anchor = System.Windows.Forms.AnchorStyles.Right;
			this._LabelGroup.AutoSize = true;
			this._LabelGroup.Location = new System.Drawing.Point(34, 44);
			this._LabelGroup.Name = "_LabelGroup";
			this._LabelGroup.Size = new System.Drawing.Size(39, 13);
			this._LabelGroup.TabIndex = 1;
			this._LabelGroup.Text = "Group:";
			// 
			// _GroupComboBox
			// 
			this._GroupComboBox.Anchor = System.Windows.Forms.AnchorStyles.Left;
			this._GroupComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this._GroupComboBox.FormattingEnabled = true;
			this._GroupComboBox.Location = new System.Drawing.Point(79, 40);
			this._GroupComboBox.Name = "_GroupComboBox";
			this._GroupComboBox.Size = new System.Drawing.Size(183, 21);
			this._GroupComboBox.TabIndex = 4;
			this._GroupComboBox.SelectedIndexChanged += new System.EventHandler(this._GroupComboBox_SelectedIndexChanged);
			// 
			// _LabelProjectType
			// 
			this._LabelProjectType.Anchor = System.Windows.Forms.AnchorStyles.Right;
			this._LabelProjectType.AutoSize = true;
			this._LabelProjectType.Location = new System.Drawing.Point(3, 79);
			this._LabelProjectType.Name = "_LabelProjectType";
			this._LabelProjectType.Size = new System.Drawing.Size(70, 13);
			this._LabelProjectType.TabIndex = 6;
			this._LabelProjectType.Text = "Project Type:";
			// 
			// _ProjectTypeComboBox
			// 
			this._ProjectTypeComboBox.Anchor = System.Windows.Forms.AnchorStyles.Left;
			this._ProjectTypeComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this._ProjectTypeComboBox.FormattingEnabled = true;
			this._ProjectTypeComboBox.Location = new System.Drawing.Point(79, 75);
			this._ProjectTypeComboBox.Name = "_ProjectTypeComboBox";
			this._ProjectTypeComboBox.Size = new System.Drawing.Size(218, 21);
			this._ProjectTypeComboBox.TabIndex = 7;
			this._ProjectTypeComboBox.SelectedIndexChanged += new System.EventHandler(this._ProjectTypeComboBox_SelectedIndexChanged);
			// 
			// _TableLayoutPanelActiveFilter
			// 
			this._TableLayoutPanelActiveFilter.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
			this._TableLayoutPanelActiveFilter.AutoSize = true;
			this._TableLayoutPanelActiveFilter.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this._TableLayoutPanelActiveFilter.ColumnCount = 2;
			this._TableLayoutPanelActiveFilter.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
			this._TableLayoutPanelActiveFilter.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this._TableLayoutPanelActiveFilter.Controls.Add(this._ActiveOnlyRadioButton, 0, 0);
			this._TableLayoutPanelActiveFilter.Controls.Add(this._InactiveOnlyRadioButton, 1, 0);
			this._TableLayoutPanelActiveFilter.Location = new System.Drawing.Point(323, 71);
			this._TableLayoutPanelActiveFilter.Name = "_TableLayoutPanelActiveFilter";
			this._TableLayoutPanelActiveFilter.RowCount = 1;
			this._TableLayoutPanelActiveFilter.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this._TableLayoutPanelActiveFilter.Size = new System.Drawing.Size(272, 29);
			this._TableLayoutPanelActiveFilter.TabIndex = 15;
			// 
			// _ActiveOnlyRadioButton
			// 
			this._ActiveOnlyRadioButton.Anchor = System.Windows.Forms.AnchorStyles.Right;
			this._ActiveOnlyRadioButton.Appearance = System.Windows.Forms.Appearance.Button;
			this._ActiveOnlyRadioButton.AutoSize = true;
			this._ActiveOnlyRadioButton.Location = new System.Drawing.Point(113, 3);
			this._ActiveOnlyRadioButton.Name = "_ActiveOnlyRadioButton";
			this._ActiveOnlyRadioButton.Size = new System.Drawing.Size(71, 23);
			this._ActiveOnlyRadioButton.TabIndex = 12;
			this._ActiveOnlyRadioButton.TabStop = true;
			this._ActiveOnlyRadioButton.Text = "Active Only";
			this._ActiveOnlyRadioButton.UseVisualStyleBackColor = true;
			this._ActiveOnlyRadioButton.CheckedChanged += new System.EventHandler(this._ActiveInactiveRadioButton_CheckedChanged);
			// 
			// _InactiveOnlyRadioButton
			// 
			this._InactiveOnlyRadioButton.Anchor = System.Windows.Forms.AnchorStyles.Left;
			this._InactiveOnlyRadioButton.Appearance = System.Windows.Forms.Appearance.Button;
			this._InactiveOnlyRadioButton.AutoSize = true;
			this._InactiveOnlyRadioButton.Location = new System.Drawing.Point(190, 3);
			this._InactiveOnlyRadioButton.Name = "_InactiveOnlyRadioButton";
			this._InactiveOnlyRadioButton.Size = new System.Drawing.Size(79, 23);
			this._InactiveOnlyRadioButton.TabIndex = 11;
			this._InactiveOnlyRadioButton.TabStop = true;
			this._InactiveOnlyRadioButton.Text = "Archived Only";
			this._InactiveOnlyRadioButton.UseVisualStyleBackColor = true;
			this._InactiveOnlyRadioButton.CheckedChanged += new System.EventHandler(this._ActiveInactiveRadioButton_CheckedChanged);
			// 
			// _TableLayoutPanelTypeFilter
			// 
			this._TableLayoutPanelTypeFilter.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
			this._TableLayoutPanelTypeFilter.AutoSize = true;
			this._TableLayoutPanelTypeFilter.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this._TableLayoutPanelTypeFilter.ColumnCount = 3;
			this._TableLayoutPanelTypeFilter.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this._TableLayoutPanelTypeFilter.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this._TableLayoutPanelTypeFilter.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this._TableLayoutPanelTypeFilter.Controls.Add(this._BothRadioButton, 0, 0);
			this._TableLayoutPanelTypeFilter.Controls.Add(this._LocalOnlyRadioButton, 0, 0);
			this._TableLayoutPanelTypeFilter.Controls.Add(this._JALLETECOnlyRadioButton, 0, 0);
			this._TableLayoutPanelTypeFilter.Location = new System.Drawing.Point(323, 36);
			this._TableLayoutPanelTypeFilter.Name = "_TableLayoutPanelTypeFilter";
			this._TableLayoutPanelTypeFilter.RowCount = 1;
			this._TableLayoutPanelTypeFilter.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this._TableLayoutPanelTypeFilter.Size = new System.Drawing.Size(272, 29);
			this._TableLayoutPanelTypeFilter.TabIndex = 16;
			// 
			// _BothRadioButton
			// 
			this._BothRadioButton.Anchor = System.Windows.Forms.AnchorStyles.Right;
			this._BothRadioButton.Appearance = System.Windows.Forms.Appearance.Button;
			this._BothRadioButton.AutoSize = true;
			this._BothRadioButton.Location = new System.Drawing.Point(230, 3);
			this._BothRadioButton.Name = "_BothRadioButton";
			this._BothRadioButton.Size = new System.Drawing.Size(39, 23);
			this._BothRadioButton.TabIndex = 14;
			this._BothRadioButton.TabStop = true;
			this._BothRadioButton.Text = "Both";
			this._BothRadioButton.UseVisualStyleBackColor = true;
			this._BothRadioButton.CheckedChanged += new System.EventHandler(this.ContractTypeRadioButton_CheckChanged);
			// 
			// _LocalOnlyRadioButton
			// 
			this._LocalOnlyRadioButton.Anchor = System.Windows.Forms.AnchorStyles.Left;
			this._LocalOnlyRadioButton.Appearance = System.Windows.Forms.Appearance.Button;
			this._LocalOnlyRadioButton.AutoSize = true;
			this._LocalOnlyRadioButton.Location = new System.Drawing.Point(157, 3);
			this._LocalOnlyRadioButton.Name = "_LocalOnlyRadioButton";
			this._LocalOnlyRadioButton.Size = new System.Drawing.Size(67, 23);
			this._LocalOnlyRadioButton.TabIndex = 13;
			this._LocalOnlyRadioButton.TabStop = true;
			this._LocalOnlyRadioButton.Text = "Local Only";
			this._LocalOnlyRadioButton.UseVisualStyleBackColor = true;
			this._LocalOnlyRadioButton.CheckedChanged += new System.EventHandler(this.ContractTypeRadioButton_CheckChanged);
			// 
			// _JALLETECOnlyRadioButton
			// 
			this._JALLETECOnlyRadioButton.Anchor = System.Windows.Forms.AnchorStyles.Right;
			this._JALLETECOnlyRadioButton.Appearance = System.Windows.Forms.Appearance.Button;
			this._JALLETECOnlyRadioButton.AutoSize = true;
			this._JALLETECOnlyRadioButton.Location = new System.Drawing.Point(78, 3);
			this._JALLETECOnlyRadioButton.Name = "_JALLETECOnlyRadioButton";
			this._JALLETECOnlyRadioButton.Size = new System.Drawing.Size(73, 23);
			this._JALLETECOnlyRadioButton.TabIndex = 12;
			this._JALLETECOnlyRadioButton.TabStop = true;
			this._JALLETECOnlyRadioButton.Text = "JALLETEC Only";
			this._JALLETECOnlyRadioButton.UseVisualStyleBackColor = true;
			this._JALLETECOnlyRadioButton.CheckedChanged += new System.EventHandler(this.ContractTypeRadioButton_CheckChanged);
			// 
			// _TableLayoutPanelCheckedOut
			// 
			this._TableLayoutPanelCheckedOut.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
			this._TableLayoutPanelCheckedOut.AutoSize = true;
			this._TableLayoutPanelCheckedOut.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this._TableLayoutPanelCheckedOut.ColumnCount = 2;
			this._TableLayoutPanelCheckedOut.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this._TableLayoutPanelCheckedOut.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
			this._TableLayoutPanelCheckedOut.Controls.Add(this._CheckedOutByComboBox, 0, 0);
			this._TableLayoutPanelCheckedOut.Controls.Add(this._LabelCheckedOutBy, 0, 0);
			this._TableLayoutPanelCheckedOut.Location = new System.Drawing.Point(323, 3);
			this._TableLayoutPanelCheckedOut.Name = "_TableLayoutPanelCheckedOut";
			this._TableLayoutPanelCheckedOut.RowCount = 1;
			this._TableLayoutPanelCheckedOut.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this._TableLayoutPanelCheckedOut.Size = new System.Drawing.Size(272, 27);
			this._TableLayoutPanelCheckedOut.TabIndex = 18;
			// 
			// _CheckedOutByComboBox
			// 
			this._CheckedOutByComboBox.Anchor = System.Windows.Forms.AnchorStyles.Left;
			this._CheckedOutByComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this._CheckedOutByComboBox.FormattingEnabled = true;
			this._CheckedOutByComboBox.Location = new System.Drawing.Point(97, 3);
			this._CheckedOutByComboBox.Name = "_CheckedOutByComboBox";
			this._CheckedOutByComboBox.Size = new System.Drawing.Size(172, 21);
			this._CheckedOutByComboBox.TabIndex = 8;
			this._CheckedOutByComboBox.SelectedIndexChanged += new System.EventHandler(this._CheckedOutByComboBox_SelectedIndexChanged);
			// 
			// _LabelCheckedOutBy
			// 
			this._LabelCheckedOutBy.Anchor = System.Windows.Forms.AnchorStyles.Right;
			this._LabelCheckedOutBy.AutoSize = true;
			this._LabelCheckedOutBy.Location = new System.Drawing.Point(3, 7);
			this._LabelCheckedOutBy.Name = "_LabelCheckedOutBy";
			this._LabelCheckedOutBy.Size = new System.Drawing.Size(88, 13);
			this._LabelCheckedOutBy.TabIndex = 7;
			this._LabelCheckedOutBy.Text = "Checked Out By:";
			// 
			// _LabelContractCount
			// 
			this._LabelContractCount.AutoSize = true;
			this._TableLayoutPanelFilter.SetColumnSpan(this._LabelContractCount, 5);
			this._LabelContractCount.ForeColor = System.Drawing.Color.FromArgb(0, 0, 192);
			this._LabelContractCount.Location = new System.Drawing.Point(3, 596);
			this._LabelContractCount.Margin = new System.Windows.Forms.Padding(3);
			this._LabelContractCount.Name = "_LabelContractCount";
			this._LabelContractCount.Size = new System.Drawing.Size(0, 13);
			this._LabelContractCount.TabIndex = 19;
			// 
			// ContractListControl
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this._TableLayoutPanelFilter);
			this.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.Name = "ContractListControl";
			this.Size = new System.Drawing.Size(898, 612);
			this._TableLayoutPanelFilter.ResumeLayout(false);
			this._TableLayoutPanelFilter.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this._ContractsGridTreeview)).EndInit();
			this._TableLayoutPanelActiveFilter.ResumeLayout(false);
			this._TableLayoutPanelActiveFilter.PerformLayout();
			this._TableLayoutPanelTypeFilter.ResumeLayout(false);
			this._TableLayoutPanelTypeFilter.PerformLayout();
			this._TableLayoutPanelCheckedOut.ResumeLayout(false);
			this._TableLayoutPanelCheckedOut.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		#endregion

		private System.Windows.Forms.TableLayoutPanel _TableLayoutPanelFilter;
		private System.Windows.Forms.Label _LabelYear;
		private System.Windows.Forms.ComboBox _YearComboBox;
		private DALRINOR.WinForms.Controls.SearchTextBox _SearchTextBox;
		private System.Windows.Forms.Panel _DividerPanel1;
		private System.Windows.Forms.Label _LabelGroup;
		private System.Windows.Forms.ComboBox _GroupComboBox;
		private System.Windows.Forms.Label _LabelProjectType;
		private System.Windows.Forms.ComboBox _ProjectTypeComboBox;
		private System.Windows.Forms.TableLayoutPanel _TableLayoutPanelActiveFilter;
		private System.Windows.Forms.RadioButton _ActiveOnlyRadioButton;
		private System.Windows.Forms.TableLayoutPanel _TableLayoutPanelTypeFilter;
		private System.Windows.Forms.RadioButton _BothRadioButton;
		private System.Windows.Forms.RadioButton _LocalOnlyRadioButton;
		private System.Windows.Forms.RadioButton _JALLETECOnlyRadioButton;
		private C1.Win.C1FlexGrid.C1FlexGrid _ContractsGridTreeview;
		private System.Windows.Forms.TableLayoutPanel _TableLayoutPanelCheckedOut;
		private System.Windows.Forms.ComboBox _CheckedOutByComboBox;
		private System.Windows.Forms.Label _LabelCheckedOutBy;
		private System.Windows.Forms.RadioButton _InactiveOnlyRadioButton;
		private System.Windows.Forms.Label _LabelContractCount;
	}
}
