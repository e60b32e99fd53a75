namespace VELVATEC.ZENMEDOR.Core
{
  partial class ExportToTextForm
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
      System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
      System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle2 = new System.Windows.Forms.DataGridViewCellStyle();
      System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle3 = new System.Windows.Forms.DataGridViewCellStyle();
      this._TableLayoutPanelMain = new System.Windows.Forms.TableLayoutPanel();
      this._ItemsGrid = new System.Windows.Forms.DataGridView();
      this._SaveButton = new System.Windows.Forms.Button();
      this._FieldsCheckedListBox = new System.Windows.Forms.CheckedListBox();
      this._DelimiterComboBox = new System.Windows.Forms.ComboBox();
      this._IncludeHeadersCheckBox = new System.Windows.Forms.CheckBox();
      this._ToolTip = new System.Windows.Forms.ToolTip(this.components);
      this._TableLayoutPanelMain.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this._ItemsGrid)).BeginInit();
      this.SuspendLayout();
      // 
      // _TableLayoutPanelMain
      // 
      this._TableLayoutPanelMain.ColumnCount = 3;
      this._TableLayoutPanelMain.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
      this._TableLayoutPanelMain.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
      this._TableLayoutPanelMain.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
      this._TableLayoutPanelMain.Controls.Add(this._ItemsGrid, 0, 0);
      this._TableLayoutPanelMain.Controls.Add(this._SaveButton, 2, 1);
      this._TableLayoutPanelMain.Controls.Add(this._FieldsCheckedListBox, 2, 0);
      this._TableLayoutPanelMain.Controls.Add(this._DelimiterComboBox, 0, 1);
      this._TableLayoutPanelMain.Controls.Add(this._IncludeHeadersCheckBox, 1, 1);
      this._TableLayoutPanelMain.Dock = System.Windows.Forms.DockStyle.Fill;
      this._TableLayoutPanelMain.Location = new System.Drawing.Point(0, 0);
      this._TableLayoutPanelMain.Name = "_TableLayoutPanelMain";
      this._TableLayoutPanelMain.RowCount = 2;
      this._TableLayoutPanelMain.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
      this._TableLayoutPanelMain.RowStyles.Add(new System.Windows.Forms.RowStyle());
      this._TableLayoutPanelMain.Size = new System.Drawing.Size(871, 620);
      this._TableLayoutPanelMain.TabIndex = 1;
      // 
      // _ItemsGrid
      // 
      this._ItemsGrid.AllowUserToAddRows = false;
      this._ItemsGrid.AllowUserToDeleteRows = false;
      dataGridViewCellStyle1.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
      this._ItemsGrid.AlternatingRowsDefaultCellStyle = dataGridViewCellStyle1;
      this._ItemsGrid.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.AllCells;
      dataGridViewCellStyle2.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
      dataGridViewCellStyle2.BackColor = System.Drawing.SystemColors.Control;
      dataGridViewCellStyle2.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
      dataGridViewCellStyle2.ForeColor = System.Drawing.SystemColors.WindowText;
      dataGridViewCellStyle2.SelectionBackColor = System.Drawing.SystemColors.Highlight;
      dataGridViewCellStyle2.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
      dataGridViewCellStyle2.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
      this._ItemsGrid.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle2;
      this._ItemsGrid.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
      this._TableLayoutPanelMain.SetColumnSpan(this._ItemsGrid, 2);
      this._ItemsGrid.Dock = System.Windows.Forms.DockStyle.Fill;
      this._ItemsGrid.EditMode = System.Windows.Forms.DataGridViewEditMode.EditProgrammatically;
      this._ItemsGrid.Location = new System.Drawing.Point(3, 3);
      this._ItemsGrid.Name = "_ItemsGrid";
      this._ItemsGrid.ReadOnly = true;
      dataGridViewCellStyle3.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
      dataGridViewCellStyle3.BackColor = System.Drawing.SystemColors.Control;
      dataGridViewCellStyle3.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
      dataGridViewCellStyle3.ForeColor = System.Drawing.SystemColors.WindowText;
      dataGridViewCellStyle3.Format = "N0";
      dataGridViewCellStyle3.NullValue = null;
      dataGridViewCellStyle3.SelectionBackColor = System.Drawing.SystemColors.Highlight;
      dataGridViewCellStyle3.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
      dataGridViewCellStyle3.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
      this._ItemsGrid.RowHeadersDefaultCellStyle = dataGridViewCellStyle3;
      this._ItemsGrid.RowHeadersVisible = false;
      this._ItemsGrid.RowTemplate.Resizable = System.Windows.Forms.DataGridViewTriState.True;
      this._ItemsGrid.Size = new System.Drawing.Size(659, 579);
      this._ItemsGrid.TabIndex = 4;
      // 
      // _SaveButton
      // 
      this._SaveButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
      this._SaveButton.AutoSize = true;
      this._SaveButton.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
      this._SaveButton.Image = global::VELVATEC.ZENMEDOR.Core.Properties.Resources.Export;
      this._SaveButton.ImageAlign = System.Drawing.ContentAlignment.MiddleRight;
      this._SaveButton.Location = new System.Drawing.Point(804, 588);
      this._SaveButton.Name = "_SaveButton";
      this._SaveButton.Padding = new System.Windows.Forms.Padding(3);
      this._SaveButton.Size = new System.Drawing.Size(64, 29);
      this._SaveButton.TabIndex = 0;
      this._SaveButton.Text = "&Save";
      this._SaveButton.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
      this._SaveButton.UseVisualStyleBackColor = true;
      this._SaveButton.Click += new System.EventHandler(this._SaveButton_Click);
      // 
      // _FieldsCheckedListBox
      // 
      this._FieldsCheckedListBox.CheckOnClick = true;
      this._FieldsCheckedListBox.Dock = System.Windows.Forms.DockStyle.Fill;
      this._FieldsCheckedListBox.FormattingEnabled = true;
      this._FieldsCheckedListBox.Location = new System.Drawing.Point(668, 3);
      this._FieldsCheckedListBox.Name = "_FieldsCheckedListBox";
      this._FieldsCheckedListBox.Size = new System.Drawing.Size(200, 579);
      this._FieldsCheckedListBox.TabIndex = 5;
      this._ToolTip.SetToolTip(this._FieldsCheckedListBox, "Uncheck fields to exclude from the copy.");
      this._FieldsCheckedListBox.ItemCheck += new System.Windows.Forms.ItemCheckEventHandler(this._FieldsCheckedListBox_ItemCheck);
      // 
      // _DelimiterComboBox
      // 
      this._DelimiterComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this._DelimiterComboBox.FormattingEnabled = true;
      this._DelimiterComboBox.Location = new System.Drawing.Point(3, 588);
      this._DelimiterComboBox.Name = "_DelimiterComboBox";
      this._DelimiterComboBox.Size = new System.Drawing.Size(115, 21);
      this._DelimiterComboBox.TabIndex = 6;
      // 
      // _IncludeHeadersCheckBox
      // 
      this._IncludeHeadersCheckBox.AutoSize = true;
      this._IncludeHeadersCheckBox.Location = new System.Drawing.Point(124, 588);
      this._IncludeHeadersCheckBox.Name = "_IncludeHeadersCheckBox";
      this._IncludeHeadersCheckBox.Size = new System.Drawing.Size(142, 17);
      this._IncludeHeadersCheckBox.TabIndex = 7;
      this._IncludeHeadersCheckBox.Text = "Include Column Headers";
      this._IncludeHeadersCheckBox.UseVisualStyleBackColor = true;
      // 
      // ExportToTextForm
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.ClientSize = new System.Drawing.Size(871, 620);
      this.Controls.Add(this._TableLayoutPanelMain);
      this.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
      this.Icon = global::VELVATEC.ZENMEDOR.Core.Properties.Resources.export_icon;
      this.MinimizeBox = false;
      this.Name = "ExportToTextForm";
      this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
      this.Text = "Export to Text/CSV File";
      this.Load += new System.EventHandler(this.Form_Load);
      this.Shown += new System.EventHandler(this.Form_Shown);
      this._TableLayoutPanelMain.ResumeLayout(false);
      this._TableLayoutPanelMain.PerformLayout();
      ((System.ComponentModel.ISupportInitialize)(this._ItemsGrid)).EndInit();
      this.ResumeLayout(false);

    }

    #endregion

    private System.Windows.Forms.TableLayoutPanel _TableLayoutPanelMain;
    private System.Windows.Forms.DataGridView _ItemsGrid;
    private System.Windows.Forms.Button _SaveButton;
    private System.Windows.Forms.CheckedListBox _FieldsCheckedListBox;
    private System.Windows.Forms.ComboBox _DelimiterComboBox;
    private System.Windows.Forms.CheckBox _IncludeHeadersCheckBox;
    private System.Windows.Forms.ToolTip _ToolTip;
  }
}
