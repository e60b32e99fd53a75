/*
 * Shows a DataTable in a read-only grid and lets the user pick which columns to write out as
 * comma- or tab-delimited text. The constructor stores the table. Load fills the delimiter
 * choices. Shown binds the grid and then lists every column, checked, in the field list. Checking
 * or unchecking a field shows or hides the grid column at the same index. Save builds the whole
 * file in memory from the checked fields of every row, then asks where to write it.
 */
using System;
using System.Data;
using System.IO;
using System.Text;
using System.Windows.Forms;
using DALRINOR.Common.Extensions.PCL;
using DALRINOR.Common.PCL;
using DALRINOR.WinForms.Controls;

namespace DALRINOR.Common.WinForms
{
    public class ExportDataTableToTextForm : DALRINORBaseForm
    {
        /// <summary>
        /// The table that is displayed and exported; the constructor rejects null, so later code
        /// uses it without checks.
        /// </summary>
        private DataTable _Data;
        /// <summary>
        /// Base file name without an extension; the save dialog appends ".csv" or ".txt", so an
        /// empty name suggests just the extension.
        /// </summary>
        private string _DefaultFileName;
        private System.ComponentModel.IContainer components;
        private TableLayoutPanel _TableLayoutPanelMain;
        private DataGridView _ItemsGrid;
        private Button _SaveButton;
        private CheckedListBox _FieldsCheckedListBox;
        private ComboBox _DelimiterComboBox;
        private CheckBox _IncludeHeadersCheckBox;
        private ToolTip _ToolTip;
        private ContextMenuStrip _ContextMenuStrip;
        private ToolStripMenuItem _CheckAllToolStripMenuItem;
        private ToolStripMenuItem _UncheckAllToolStripMenuItem;
        
        public ExportDataTableToTextForm(DataTable data, string defaultFileName)
        {
            if (data == null)
            {
                throw new ArgumentNullException("data", "Parameter 'data' can not be null.");
            }

            InitializeComponent();

            _Data = data;
            _DefaultFileName = defaultFileName;
        }

        public ExportDataTableToTextForm(DataTable data) : this(data, string.Empty)
        {
        }

        private void _CheckUncheckAllMenuItem_Click(object sender, EventArgs e)
        {
            // Both menu items share this handler, and the sender decides the direction; each
            // SetItemChecked raises ItemCheck, so the grid columns follow the list.
            var check = sender == _CheckAllToolStripMenuItem;

            for (var index = 0; index < _FieldsCheckedListBox.Items.Count; index++)
            {
                _FieldsCheckedListBox.SetItemChecked(index, check);
            }
        }

        /// <summary>
        /// Uses e.NewValue because the item's checked state has not changed yet when ItemCheck
        /// fires; e.Index is used as a grid column index, matching how LoadFieldsList adds one item
        /// per table column in order.
        /// </summary>
        private void _FieldsCheckedListBox_ItemCheck(object sender, ItemCheckEventArgs e)
        {
            // If the list is currently hushed then do nothing.
            if (HushHelper.IsKeyHushed(_FieldsCheckedListBox))
            {
                return;
            }

            try
            {
                // Show or hide the grid column corresponding
                // to the item that was just checked or unchecked.
                _ItemsGrid.Columns[e.Index].Visible = e.NewValue == CheckState.Checked;
            }
            catch (Exception ex)
            {
                ex.DisplayException(this);
            }
        }

        private void Form_Load(object sender, EventArgs e)
        {
            try
            {
                global::DALRINOR.WinForms.Controls.Utilities.ScaleFormControlImages(this);

                _DelimiterComboBox.Items.Add("Comma-Delimited");
                _DelimiterComboBox.Items.Add("Tab-Delimited");
                // The order matters: index 0 means comma and index 1 means tab, which is what the
                // save code tests for.
                _DelimiterComboBox.SelectedIndex = 0;
            }
            catch (Exception ex)
            {
                ex.DisplayException(this);
                // A failure while preparing the form closes it rather than leaving it half set up.
                Close();
            }
        }

        private void Form_Shown(object sender, EventArgs e)
        {
            try
            {
                // The grid is bound before the field list is filled, so grid columns exist when
                // ItemCheck later maps list indexes to them.
                _ItemsGrid.DataSource = _Data;

                LoadFieldsList();
            }
            catch (Exception ex)
            {
                ex.DisplayException(this);
            }
        }

        private void _SaveButton_Click(object sender, EventArgs e)
        {
            try
            {
                // Nothing is exported, and no dialog is shown, unless at least one field is
                // checked.
                if (_FieldsCheckedListBox.CheckedItems.Count == 0)
                {
                    MessageBox.Show(this, "You must check at least one field to export.", "Export to CSV", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }

                var csv = new StringBuilder();

                var delimiter = ",";
                if (_DelimiterComboBox.SelectedIndex == 1)
                {
                    delimiter = "\t";
                }

                if (_IncludeHeadersCheckBox.Checked)
                {
                    var headersLine = string.Empty;

                    for (var fieldIndex = 0; fieldIndex < _FieldsCheckedListBox.CheckedItems.Count; fieldIndex++)
                    {
                        if (!headersLine.IsNullOrEmpty())
                        {
                            headersLine += delimiter;
                        }

                        headersLine += _FieldsCheckedListBox.CheckedItems[fieldIndex].ToString();
                    }

                    csv.AppendLine(headersLine);
                }

                foreach (DataRow row in _Data.Rows)
                {
                    var line = string.Empty;

                    for (var fieldIndex = 0; fieldIndex < _FieldsCheckedListBox.CheckedItems.Count; fieldIndex++)
                    {
                        if (fieldIndex > 0)
                        {
                            line += delimiter;
                        }

                        // Cells are looked up by column name, taken from the checked item's text.
                        // For example, checked fields Name and City with a row ("Smith, J",
                        // "Oslo") give the line "Smith, J",Oslo in comma mode.
                        var val = row[_FieldsCheckedListBox.CheckedItems[fieldIndex].ToString()].ToSafeString();

                        // Tab mode skips quoting, so values are written as-is apart from the
                        // line-break replacement below.
                        if (delimiter == ",")
                        {
                            // Format value to safely handle cells which contain commas.
                            val = FixStringForCSVExport(val);
                        }

                        // Replace the line breaks in this string with spaces
                        // so the data isn't split up when it's imported into Excel.
                        line += val.Replace(Environment.NewLine, " ");
                    }

                    csv.AppendLine(line);
                }

                // The text is already built at this point; cancelling the dialog discards it and
                // writes nothing.
                var fileName = _DefaultFileName;

                using (var saveFileDialog = new SaveFileDialog())
                {
                    saveFileDialog.Filter = "CSV File|*.csv";
                    saveFileDialog.FileName = fileName + ".csv";
                    saveFileDialog.Title = "Save file to CSV File:";

                    // Tab mode overrides all three dialog settings set just above.
                    if (_DelimiterComboBox.SelectedIndex == 1)
                    {
                        saveFileDialog.Filter = "Text File|*.txt";
                        saveFileDialog.FileName = fileName + ".txt";
                        saveFileDialog.Title = "Save file to Tab-Delimited Text File:";
                    }

                    if (saveFileDialog.ShowDialog(this) == DialogResult.Cancel)
                    {
                        return;
                    }

                    fileName = saveFileDialog.FileName;
                }

                // File.WriteAllText replaces any existing file at the chosen path.
                File.WriteAllText(fileName, csv.ToString());

                MessageBox.Show(this, "Data exported to: " + Environment.NewLine + fileName, "Data Exported", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            catch (Exception ex)
            {
                ex.DisplayException(this);
            }
        }
        
        /// <summary>
        /// Items are added inside a HushHelper scope on _FieldsCheckedListBox, the same key the
        /// ItemCheck handler tests before it touches grid columns; every column starts checked.
        /// </summary>
        private void LoadFieldsList()
        {
            try
            {
                using (new HushHelper(_FieldsCheckedListBox))
                {
                    foreach (DataColumn column in _Data.Columns)
                    {
                        _FieldsCheckedListBox.Items.Add(column.ColumnName, true);
                    }
                }
            }
            catch (Exception ex)
            {
                ex.DisplayException(this);
            }
        }

        /// <summary>
        /// Prepares this string to be output to a CSV (comma-delimited) file by fixing double-quotes (").
        /// </summary>
        /// <param name="val">The string to fix.</param>
        public static string FixStringForCSVExport(string val)
        {
            // Remove any double-quotes.
            var fixedVal = val.Replace("\"", string.Empty).Replace(Environment.NewLine, " ");
            // Quotes are removed first, so wrapping needs no escaping. Example: He said "hi", ok
            // becomes He said hi, ok and then "He said hi, ok".
            if (fixedVal.Contains(","))
            {
                // Surround this in double-quotes because it contains a comma
                // and we don't want that field split across columns.
                fixedVal = "\"" + fixedVal + "\"";
            }

            return fixedVal;
        }

        /// <inheritdoc />
        protected override void Dispose(bool disposing)
        {
            // components owns the context menu and tooltip created in InitializeComponent.
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Lays out a 3-by-2 table: the grid spans the first two columns of the top row, and the
        /// field list sits at top right. The bottom row holds the delimiter box, the headers
        /// checkbox and Save. This method also wires the Load, Shown, Click and ItemCheck handlers
        /// used above.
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
            this._ContextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
            this._CheckAllToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this._UncheckAllToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this._DelimiterComboBox = new System.Windows.Forms.ComboBox();
            this._IncludeHeadersCheckBox = new System.Windows.Forms.CheckBox();
            this._ToolTip = new System.Windows.Forms.ToolTip(this.components);
            this._TableLayoutPanelMain.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this._ItemsGrid)).BeginInit();
            this._ContextMenuStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // _TableLayoutPanelMain
            // 
            this._TableLayoutPanelMain.ColumnCount = 3;
            this._TableLayoutPanelMain.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this._TableLayoutPanelMain.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 70F));
            this._TableLayoutPanelMain.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 30F));
            this._TableLayoutPanelMain.Controls.Add(this._ItemsGrid, 0, 0);
            this._TableLayoutPanelMain.Controls.Add(this._SaveButton, 2, 1);
            this._TableLayoutPanelMain.Controls.Add(this._FieldsCheckedListBox, 2, 0);
            this._TableLayoutPanelMain.Controls.Add(this._DelimiterComboBox, 0, 1);
            this._TableLayoutPanelMain.Controls.Add(this._IncludeHeadersCheckBox, 1, 1);
            this._TableLayoutPanelMain.Dock = System.Windows.Forms.DockStyle.Fill;
            this._TableLayoutPanelMain.Location = new System.Drawing.Point(0, 0);
            this._TableLayoutPanelMain.Margin = new System.Windows.Forms.Padding(9, 10, 9, 10);
            this._TableLayoutPanelMain.Name = "_TableLayoutPanelMain";
            this._TableLayoutPanelMain.RowCount = 2;
            this._TableLayoutPanelMain.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this._TableLayoutPanelMain.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this._TableLayoutPanelMain.Size = new System.Drawing.Size(1136, 491);
            this._TableLayoutPanelMain.TabIndex = 1;
            // 
            // _ItemsGrid
            // 
            this._ItemsGrid.AllowUserToAddRows = false;
            this._ItemsGrid.AllowUserToDeleteRows = false;
            this._ItemsGrid.AllowUserToResizeRows = false;
            dataGridViewCellStyle1.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
            this._ItemsGrid.AlternatingRowsDefaultCellStyle = dataGridViewCellStyle1;
            this._ItemsGrid.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.DisplayedCells;
            this._ItemsGrid.AutoSizeRowsMode = System.Windows.Forms.DataGridViewAutoSizeRowsMode.DisplayedCells;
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
            this._ItemsGrid.Location = new System.Drawing.Point(9, 10);
            this._ItemsGrid.Margin = new System.Windows.Forms.Padding(9, 10, 9, 10);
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
            this._ItemsGrid.RowHeadersWidth = 102;
            this._ItemsGrid.RowTemplate.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this._ItemsGrid.Size = new System.Drawing.Size(883, 430);
            this._ItemsGrid.TabIndex = 4;
            // 
            // _SaveButton
            // 
            this._SaveButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this._SaveButton.AutoSize = true;
            this._SaveButton.Image = global::DALRINOR.WinForms.Controls.Properties.Resources.table_save;
            this._SaveButton.ImageAlign = System.Drawing.ContentAlignment.MiddleRight;
            this._SaveButton.Location = new System.Drawing.Point(1064, 452);
            this._SaveButton.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
            this._SaveButton.Name = "_SaveButton";
            this._SaveButton.Padding = new System.Windows.Forms.Padding(2, 2, 2, 2);
            this._SaveButton.Size = new System.Drawing.Size(70, 29);
            this._SaveButton.TabIndex = 0;
            this._SaveButton.Text = "&Save";
            this._SaveButton.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this._SaveButton.UseVisualStyleBackColor = true;
            this._SaveButton.Click += new System.EventHandler(this._SaveButton_Click);
            // 
            // _FieldsCheckedListBox
            // 
            this._FieldsCheckedListBox.CheckOnClick = true;
            this._FieldsCheckedListBox.ContextMenuStrip = this._ContextMenuStrip;
            this._FieldsCheckedListBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this._FieldsCheckedListBox.FormattingEnabled = true;
            this._FieldsCheckedListBox.Location = new System.Drawing.Point(910, 10);
            this._FieldsCheckedListBox.Margin = new System.Windows.Forms.Padding(9, 10, 9, 10);
            this._FieldsCheckedListBox.Name = "_FieldsCheckedListBox";
            this._FieldsCheckedListBox.Size = new System.Drawing.Size(217, 430);
            this._FieldsCheckedListBox.TabIndex = 5;
            this._ToolTip.SetToolTip(this._FieldsCheckedListBox, "Uncheck fields to exclude from the copy.");
            this._FieldsCheckedListBox.ItemCheck += new System.Windows.Forms.ItemCheckEventHandler(this._FieldsCheckedListBox_ItemCheck);
            // 
            // _ContextMenuStrip
            // 
            this._ContextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this._CheckAllToolStripMenuItem,
            this._UncheckAllToolStripMenuItem});
            this._ContextMenuStrip.Name = "_ContextMenuStrip";
            this._ContextMenuStrip.Size = new System.Drawing.Size(138, 48);
            // 
            // _CheckAllToolStripMenuItem
            // 
            this._CheckAllToolStripMenuItem.Image = global::DALRINOR.WinForms.Controls.Properties.Resources.check;
            this._CheckAllToolStripMenuItem.Name = "_CheckAllToolStripMenuItem";
            this._CheckAllToolStripMenuItem.Size = new System.Drawing.Size(137, 22);
            this._CheckAllToolStripMenuItem.Text = "Check All";
            this._CheckAllToolStripMenuItem.Click += new System.EventHandler(this._CheckUncheckAllMenuItem_Click);
            // 
            // _UncheckAllToolStripMenuItem
            // 
            this._UncheckAllToolStripMenuItem.Image = global::DALRINOR.WinForms.Controls.Properties.Resources.uncheck;
            this._UncheckAllToolStripMenuItem.Name = "_UncheckAllToolStripMenuItem";
            this._UncheckAllToolStripMenuItem.Size = new System.Drawing.Size(137, 22);
            this._UncheckAllToolStripMenuItem.Text = "Uncheck All";
            this._UncheckAllToolStripMenuItem.Click += new System.EventHandler(this._CheckUncheckAllMenuItem_Click);
            // 
            // _DelimiterComboBox
            // 
            this._DelimiterComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this._DelimiterComboBox.FormattingEnabled = true;
            this._DelimiterComboBox.Location = new System.Drawing.Point(9, 460);
            this._DelimiterComboBox.Margin = new System.Windows.Forms.Padding(9, 10, 9, 10);
            this._DelimiterComboBox.Name = "_DelimiterComboBox";
            this._DelimiterComboBox.Size = new System.Drawing.Size(337, 21);
            this._DelimiterComboBox.TabIndex = 6;
            // 
            // _IncludeHeadersCheckBox
            // 
            this._IncludeHeadersCheckBox.AutoSize = true;
            this._IncludeHeadersCheckBox.Location = new System.Drawing.Point(364, 460);
            this._IncludeHeadersCheckBox.Margin = new System.Windows.Forms.Padding(9, 10, 9, 10);
            this._IncludeHeadersCheckBox.Name = "_IncludeHeadersCheckBox";
            this._IncludeHeadersCheckBox.Size = new System.Drawing.Size(142, 17);
            this._IncludeHeadersCheckBox.TabIndex = 7;
            this._IncludeHeadersCheckBox.Text = "Include Column Headers";
            this._IncludeHeadersCheckBox.UseVisualStyleBackColor = true;
            // 
            // ExportDataTableToTextForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1136, 491);
            this.Controls.Add(this._TableLayoutPanelMain);
            this.Icon = global::DALRINOR.WinForms.Controls.Properties.Resources.page_excel_icon;
            this.Margin = new System.Windows.Forms.Padding(9, 10, 9, 10);
            this.MinimizeBox = false;
            this.Name = "ExportDataTableToTextForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Export to Text/CSV File";
            this.Load += new System.EventHandler(this.Form_Load);
            this.Shown += new System.EventHandler(this.Form_Shown);
            this._TableLayoutPanelMain.ResumeLayout(false);
            this._TableLayoutPanelMain.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this._ItemsGrid)).EndInit();
            this._ContextMenuStrip.ResumeLayout(false);
            this.ResumeLayout(false);

        }
    }
}
