/*
 * Shows a modal dialog that lists a filter criteria's display values with check boxes and, on OK,
 * removes every unchecked value from the criteria. EditCriteria builds the form around the
 * caller's criteria and blocks in ShowDialog. The Load handler fills a two-column table, one
 * checked row per display value, and binds it to the grid. Cell clicks toggle the check boxes. The
 * OK handler then walks the table and deletes unchecked entries by position from both of the
 * criteria's lists, so the table rows must stay in the same order as those lists.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DALRINOR.Common;
using DALRINOR.Common.Utils;

namespace VELVATEC.ZENMEDOR.Core.BidLetting
{
    /// <summary>
    /// Form that allows editing the values in a filter criteria.  User can remove some of the values in the criteria rather than editing the criteria.
    /// </summary>
    internal class FilterCriteriaEditForm : ZENMEDORBaseForm
    {
        /// <summary>
        /// Criteria supplied by the caller; the OK handler edits its lists directly, so the caller
        /// sees the removals after the dialog closes.
        /// </summary>
        private FilterCriteria _Criteria;
        /// <summary>
        /// Built in Form_Load with one row per display value, in list order; a row's index doubles
        /// as the position in the criteria's lists.
        /// </summary>
        private DataTable _ValuesTable;

        private IContainer components;
        private TableLayoutPanel _TableLayoutPanel;
        private DataGridView _ValuesGrid;
        private Panel _DividerPanel;
        private Button _OKButton;
        private Button _CancelButton;
        private Label _LabelCaption;
        private DataGridViewCheckBoxColumn _Include;
        private DataGridViewTextBoxColumn _Value;
        private DataGridViewTextBoxColumn dataGridViewTextBoxColumn1;

        /// <summary>
        /// Displays the criteria-editing form; only returns when the user has dismissed the dialog either Accepting or Canceling.
        /// </summary>
        /// <param name="criteria">Filter criteria to edit.</param>
        /// <param name="dialogOwner">Form that serves as parent/owner of the dialog.</param>
        /// <returns>True if the user accepted; false if the user canceled.</returns>
        public static bool EditCriteria(FilterCriteria criteria, IWin32Window dialogOwner)
        {
            using (FilterCriteriaEditForm form = new FilterCriteriaEditForm(criteria))
            {
                // Only a Cancel result returns false, and the criteria is then left unchanged; any
                // other result counts as accepted.
                if (form.ShowDialog(dialogOwner) == DialogResult.Cancel)
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FilterCriteriaEditForm"/> class.
        /// </summary>
        private FilterCriteriaEditForm(FilterCriteria criteria)
        {
            InitializeComponent();
            //Disable auto-column creation in grid
            _ValuesGrid.AutoGenerateColumns = false;
            _Criteria = criteria;
        }

        /// <summary>
        /// Handles the Load event of the Form control.
        /// </summary>
        private void Form_Load(object sender, EventArgs e)
        {
            try
            {
                _ValuesTable = new DataTable();
                _ValuesTable.Columns.Add(new DataColumn("Include", typeof(bool)));
                _ValuesTable.Columns.Add(new DataColumn("Value", typeof(string)));

                // Every row starts checked, so pressing OK without changes removes nothing.
                foreach (string criteriaString in _Criteria.DisplayValues)
                {
                    DataRow newRow = _ValuesTable.NewRow();
                    newRow["Include"] = true;
                    newRow["Value"] = criteriaString;

                    _ValuesTable.Rows.Add(newRow);
                }
                _ValuesGrid.DataSource = _ValuesTable;
            }
            catch (Exception ex)
            {
                CommonUtils.DisplayException(ex, this);
                // If the table cannot be built, OK and the grid are disabled so the criteria
                // cannot be changed; Cancel still closes the dialog.
                _OKButton.Enabled = false;
                _ValuesGrid.Enabled = false;
            }
        }

        /// <summary>
        /// Handles the click event of the OKButton control.  Updates the filter criteria to only include checked values.
        /// </summary>
        private void _OKButton_Click(object sender, EventArgs e)
        {
            try
            {
                //Enumerate in reverse order because the unchecked values are removed from the criteria as we go...
                for (int i = _ValuesTable.Rows.Count - 1; i >= 0; i--)
                {
                    if (!(bool)_ValuesTable.Rows[i]["Include"])
                    {
                        // Row i maps to item i of both lists. For example, with values A, B, C and
                        // B unchecked, index 1 is removed from Values and DisplayValues, leaving A
                        // and C.
                        _Criteria.Values.RemoveAt(i);
                        _Criteria.DisplayValues.RemoveAt(i);
                    }
                }

                // The result is set only after all removals succeed; if one throws, the exception
                // is shown and the dialog stays open.
                DialogResult = DialogResult.OK;
                Close();
            }
            catch (Exception ex)
            {
                CommonUtils.DisplayException(ex, this);
            }
        }

        /// <summary>
        /// Handles the CellClick event of the _ValuesGrid control.  Toggles the row's Include cell.
        /// </summary>
        private void _ValuesGrid_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            try
            {
                // Column 0 is the Include check box column, and a RowIndex of -1 is a header
                // click, which is ignored.
                if (e.ColumnIndex == 0 && e.RowIndex >= 0)
                {
                    DataRowView rowView = (_ValuesGrid.Rows[e.RowIndex].DataBoundItem as DataRowView);
                    if (rowView != null)
                    {
                        // The grid's EditMode is EditProgrammatically, so clicks do not change the
                        // check box themselves; this toggle on the bound row is the only way
                        // Include changes.
                        rowView["Include"] = !((bool)rowView["Include"]);
                    }
                }
            }
            catch (Exception ex)
            {
                CommonUtils.DisplayException(ex, this);
            }
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Lays out a caption, the grid, a divider and the OK/Cancel buttons in a four-row table.
        /// The grid holds the Include and Value columns, bound by property name to the table's
        /// columns. The Cancel button is the form's CancelButton, so Escape also cancels.
        /// </summary>
        private void InitializeComponent()
        {
            _TableLayoutPanel = new TableLayoutPanel();
            _ValuesGrid = new DataGridView();
            _DividerPanel = new Panel();
            _OKButton = new Button();
            _CancelButton = new Button();
            _LabelCaption = new Label();
            dataGridViewTextBoxColumn1 = new DataGridViewTextBoxColumn();
            _Include = new DataGridViewCheckBoxColumn();
            _Value = new DataGridViewTextBoxColumn();
            _TableLayoutPanel.SuspendLayout();
            ((ISupportInitialize)_ValuesGrid).BeginInit();
            SuspendLayout();

            // _TableLayoutPanel
            _TableLayoutPanel.ColumnCount = 2;
            _TableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
            _TableLayoutPanel.ColumnStyles.Add(new ColumnStyle());
            _TableLayoutPanel.Controls.Add(_ValuesGrid, 0, 1);
            _TableLayoutPanel.Controls.Add(_DividerPanel, 0, 2);
            _TableLayoutPanel.Controls.Add(_OKButton, 0, 3);
            _TableLayoutPanel.Controls.Add(_CancelButton, 1, 3);
            _TableLayoutPanel.Controls.Add(_LabelCaption, 0, 0);
            _TableLayoutPanel.Dock = DockStyle.Fill;
            _TableLayoutPanel.Location = new Point(0, 0);
            _TableLayoutPanel.Name = "_TableLayoutPanel";
            _TableLayoutPanel.RowCount = 4;
            _TableLayoutPanel.RowStyles.Add(new RowStyle());
            _TableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Percent, 25F));
            _TableLayoutPanel.RowStyles.Add(new RowStyle());
            _TableLayoutPanel.RowStyles.Add(new RowStyle());
            _TableLayoutPanel.Size = new Size(384, 272);
            _TableLayoutPanel.TabIndex = 0;

            // _ValuesGrid
            _ValuesGrid.AllowUserToAddRows = false;
            _ValuesGrid.AllowUserToDeleteRows = false;
            _ValuesGrid.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.DisplayedCells;
            _ValuesGrid.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            _ValuesGrid.Columns.AddRange(new DataGridViewColumn[] { _Include, _Value });
            _TableLayoutPanel.SetColumnSpan(_ValuesGrid, 2);
            _ValuesGrid.Dock = DockStyle.Fill;
            _ValuesGrid.EditMode = DataGridViewEditMode.EditProgrammatically;
            _ValuesGrid.Location = new Point(3, 19);
            _ValuesGrid.Name = "_ValuesGrid";
            _ValuesGrid.RowHeadersVisible = false;
            _ValuesGrid.Size = new Size(378, 207);
            _ValuesGrid.TabIndex = 1;
            _ValuesGrid.CellClick += new DataGridViewCellEventHandler(_ValuesGrid_CellClick);

            // _DividerPanel
            _DividerPanel.Anchor = AnchorStyles.Left | AnchorStyles.Right;
            _DividerPanel.BorderStyle = BorderStyle.Fixed3D;
            _TableLayoutPanel.SetColumnSpan(_DividerPanel, 2);
            _DividerPanel.Location = new Point(3, 232);
            _DividerPanel.Name = "_DividerPanel";
            _DividerPanel.Size = new Size(378, 4);
            _DividerPanel.TabIndex = 2;

            // _OKButton
            _OKButton.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            _OKButton.AutoSize = true;
            _OKButton.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            _OKButton.Image = Properties.Resources.accept;
            _OKButton.Location = new Point(235, 242);
            _OKButton.MinimumSize = new Size(70, 27);
            _OKButton.Name = "_OKButton";
            _OKButton.Padding = new Padding(2);
            _OKButton.Size = new Size(70, 27);
            _OKButton.TabIndex = 3;
            _OKButton.Text = "OK";
            _OKButton.TextImageRelation = TextImageRelation.ImageBeforeText;
            _OKButton.UseVisualStyleBackColor = true;
            _OKButton.Click += new EventHandler(_OKButton_Click);

            // _CancelButton
            _CancelButton.AutoSize = true;
            _CancelButton.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            _CancelButton.DialogResult = DialogResult.Cancel;
            _CancelButton.Image = Properties.Resources.cancel;
            _CancelButton.Location = new Point(311, 242);
            _CancelButton.Name = "_CancelButton";
            _CancelButton.Padding = new Padding(2);
            _CancelButton.Size = new Size(70, 27);
            _CancelButton.TabIndex = 4;
            _CancelButton.Text = "Cancel";
            _CancelButton.TextImageRelation = TextImageRelation.ImageBeforeText;
            _CancelButton.UseVisualStyleBackColor = true;

            // _LabelCaption
            _LabelCaption.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            _LabelCaption.AutoSize = true;
            _TableLayoutPanel.SetColumnSpan(_LabelCaption, 2);
            _LabelCaption.Location = new Point(3, 3);
            _LabelCaption.Margin = new Padding(3, 3, 3, 0);
            _LabelCaption.Name = "_LabelCaption";
            _LabelCaption.Size = new Size(378, 13);
            _LabelCaption.TabIndex = 5;
            _LabelCaption.Text = "Uncheck value(s) to remove from criteria:";

            // dataGridViewTextBoxColumn1
            dataGridViewTextBoxColumn1.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            dataGridViewTextBoxColumn1.HeaderText = "Value";
            dataGridViewTextBoxColumn1.Name = "dataGridViewTextBoxColumn1";
            dataGridViewTextBoxColumn1.ReadOnly = true;

            // _Include
            _Include.DataPropertyName = "Include";
            _Include.HeaderText = "Include";
            _Include.Name = "_Include";
            _Include.Width = 48;

            // _Value
            _Value.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            _Value.DataPropertyName = "Value";
            _Value.HeaderText = "Value";
            _Value.Name = "_Value";
            _Value.ReadOnly = true;

            // FilterCriteriaEditForm
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            CancelButton = _CancelButton;
            ClientSize = new Size(384, 272);
            Controls.Add(_TableLayoutPanel);
            Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
            Icon = Properties.Resources.dataedit_icon;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "CriteriaEditForm";
            StartPosition = FormStartPosition.CenterParent;
            Text = "Edit Filter Criteria Values";
            Load += new EventHandler(Form_Load);
            _TableLayoutPanel.ResumeLayout(false);
            _TableLayoutPanel.PerformLayout();
            ((ISupportInitialize)_ValuesGrid).EndInit();
            ResumeLayout(false);
        }
    }
}
