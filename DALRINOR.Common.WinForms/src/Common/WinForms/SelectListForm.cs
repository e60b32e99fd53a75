using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.Diagnostics;
using System.Windows.Forms;

using DALRINOR.Common.PCL;
using DALRINOR.Common.Extensions.PCL;
using DALRINOR.WinForms.Controls;
using System.Linq;

namespace DALRINOR.Common.WinForms
{
    /// <summary>
    /// A class to display a list of items to the user and allow him or her to select an item from that list
    /// </summary>
    public partial class SelectListForm : DALRINORBaseForm
    {
        /// <summary>
        /// Holds the table only from construction until OnShown binds it to the grid.
        /// </summary>
        private DataTable _DataTable;
        private bool _MultiSelect;
        private bool _Editable;

        /// <summary>
        /// Get the user's selection from the specified datatable
        /// </summary>
        /// <param name="table">A datatable containing items for selection</param>
        /// <param name="ownerForm">The owning form (for parenting of this displayed form)</param>
        /// <param name="caption">The caption of the displayed form</param>
        /// <param name="prompt">The user prompt to display</param>
        /// <returns>A datarow containing the user's selection</returns>
        public static DataRow GetUserSelection(DataTable table, Form ownerForm, string caption, string prompt)
        {
            // No gridSetup events specified
            return GetUserSelection(table, ownerForm, caption, prompt, null);
        }

        /// <summary>
        /// Get the user's selection from the specified datatable
        /// </summary>
        /// <param name="table">A datatable containing items for selection</param>
        /// <param name="ownerForm">The owning form (for parenting of this displayed form)</param>
        /// <param name="caption">The caption of the displayed form</param>
        /// <param name="prompt">The user prompt to display</param>
        /// <param name="gridSetup">A grid setup callback method</param>
        /// <returns>A datarow containing the user's selection</returns>
        public static DataRow GetUserSelection(DataTable table, Form ownerForm, string caption, string prompt, GridFormInitializeEventHandler gridSetup)
        {
            // Checked here because the table is stored now but only bound later in OnShown.
            if (table == null) throw new ArgumentNullException("table");

            using (SelectListForm informationForm = new SelectListForm(table, caption, prompt))
            {
                // Attach optional initialization event handler...
                if (gridSetup != null) informationForm.GridInitialize += gridSetup;

                // Any result other than Cancel is read as acceptance.
                if (informationForm.ShowDialog(ownerForm) != DialogResult.Cancel)
                {
                    DataGridViewSelectedRowCollection rows = informationForm._Grid.SelectedRows;

                    // A non-Cancel result does not by itself mean a row is selected; with none,
                    // null is returned.
                    if (rows.Count > 0)
                    {
                        // The grid is bound to a DataTable, so each bound item is a DataRowView
                        // over the caller's row.
                        return ((DataRowView)rows[0].DataBoundItem).Row;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Get the user's selections from the specified datatable
        /// </summary>
        /// <param name="table">A datatable containing items for selection</param>
        /// <param name="ownerForm">The owning form (for parenting of this displayed form)</param>
        /// <param name="caption">The caption of the displayed form</param>
        /// <param name="prompt">The user prompt to display</param>
        /// <returns>A datarow containing the user's selections, or null if no selection.</returns>
        public static DataRow[] GetUserSelections(DataTable table, Form ownerForm, string caption, string prompt)
        {
            // No gridSetup events specified
            return GetUserSelections(table, ownerForm, caption, prompt, null);
        }

        /// <summary>
        /// Get the user's selections from the specified datatable
        /// </summary>
        /// <param name="table">A datatable containing items for selection</param>
        /// <param name="ownerForm">The owning form (for parenting of this displayed form)</param>
        /// <param name="caption">The caption of the displayed form</param>
        /// <param name="prompt">The user prompt to display</param>
        /// <param name="gridSetup">A grid setup callback method</param>
        /// <returns>A datarow containing the user's selections, or null if no selection.</returns>
        public static DataRow[] GetUserSelections(DataTable table, Form ownerForm, string caption, string prompt, GridFormInitializeEventHandler gridSetup)
        {
            if (table == null) throw new ArgumentNullException("table");

            // Multiselect on, edit mode off: the context menu changes row highlighting.
            using (SelectListForm informationForm = new SelectListForm(table, caption, prompt, true))
            {
                // Attach a context menu to simplify mass selections
                informationForm._Grid.ContextMenuStrip = informationForm._SelectContextMenuStrip;

                // Attach optional initialization event handler...
                if (gridSetup != null) informationForm.GridInitialize += gridSetup;

                if (informationForm.ShowDialog(ownerForm) != DialogResult.Cancel)
                {
                    DataGridViewSelectedRowCollection rows = informationForm._Grid.SelectedRows;

                    if (rows.Count > 0)
                    {
                        List<DataRow> list = new List<DataRow>();
                        // Rows are collected in SelectedRows order.
                        foreach (DataGridViewRow dataGridViewRow in rows)
                        {
                            list.Add(((DataRowView)dataGridViewRow.DataBoundItem).Row);
                        }

                        return list.ToArray();
                    }
                }
            }

            // Cancel and an empty selection both give null, never an empty array.
            return null;
        }

        /// <summary>
        /// A tweak to allow the user to edit true/false values in a grid...
        /// </summary>
        /// <param name="table">The data</param>
        /// <param name="ownerForm">Owner form (for modality)</param>
        /// <param name="caption">Caption of the form</param>
        /// <param name="prompt">Prompt string to display</param>
        /// <returns></returns>
        public static DialogResult ShowEditableGrid(DataTable table, IWin32Window ownerForm, string caption, string prompt)
        {
            return ShowEditableGrid(table, ownerForm, caption, prompt, false, null);
        }

        /// <summary>
        /// A tweak to allow the user to edit true/false values in a grid...
        /// </summary>
        /// <param name="table">The data</param>
        /// <param name="ownerForm">Owner form (for modality)</param>
        /// <param name="caption">Caption of the form</param>
        /// <param name="prompt">Prompt string to display</param>
        /// <param name="gridSetup">A grid initialize event handler</param>
        /// <returns></returns>
        public static DialogResult ShowEditableGrid(DataTable table, IWin32Window ownerForm, string caption, string prompt, GridFormInitializeEventHandler gridSetup)
        {
            return ShowEditableGrid(table, ownerForm, caption, prompt, false, gridSetup);
        }

        /// <summary>
        /// A tweak to allow the user to edit true/false values in a grid...
        /// </summary>
        /// <param name="table">The data</param>
        /// <param name="ownerForm">Owner form (for modality)</param>
        /// <param name="caption">Caption of the form</param>
        /// <param name="prompt">Prompt string to display</param>
        /// <param name="multiselect">Allow multiselect</param>
        /// <param name="gridSetup">A grid initialize event handler</param>
        public static DialogResult ShowEditableGrid(DataTable table, IWin32Window ownerForm, string caption, string prompt, bool multiselect, GridFormInitializeEventHandler gridSetup)
        {
            return ShowEditableGrid(table, ownerForm, caption, prompt, multiselect, gridSetup, false);
        }

        /// <summary>
        /// A tweak to allow the user to edit true/false values in a grid...
        /// </summary>
        /// <param name="table">The data</param>
        /// <param name="ownerForm">Owner form (for modality)</param>
        /// <param name="caption">Caption of the form</param>
        /// <param name="prompt">Prompt string to display</param>
        /// <param name="multiselect">Allow multiselect</param>
        /// <param name="gridSetup">A grid initialize event handler</param>
        /// <param name="noCancelButton">True for no cancel button</param>
        public static DialogResult ShowEditableGrid(DataTable table, IWin32Window ownerForm, string caption, string prompt, bool multiselect, GridFormInitializeEventHandler gridSetup, bool noCancelButton)
        {
            if (table == null) throw new ArgumentNullException("table", "Parameter 'table' can not be null.");

            // Edit mode makes the select and invert menu items set boolean cells instead of
            // highlighting rows.
            using (SelectListForm informationForm = new SelectListForm(table, caption, prompt, multiselect, true))
            {
                // Attach a context menu to simplify mass selections
                informationForm._Grid.ContextMenuStrip = informationForm._SelectContextMenuStrip;

                // Attach optional initialization event handler...
                if (gridSetup != null) informationForm.GridInitialize += gridSetup;

                // With the Cancel button hidden, Escape is routed to the OK button, relabelled
                // Close.
                informationForm._CancelButton.Visible = !noCancelButton;
                if (noCancelButton)
                {
                    informationForm._OKButton.Text = "&Close";
                    informationForm.CancelButton = informationForm._OKButton;
                }

                // Edits land directly in the caller's table; a Cancel result does not undo them.
                return informationForm.ShowDialog(ownerForm);
            }
        }

        /// <summary>
        /// Show a list of strings in a grid
        /// </summary>
        /// <param name="singleColumnList"></param>
        /// <param name="ownerForm"></param>
        /// <param name="caption"></param>
        /// <param name="prompt"></param>
        public static void ShowReadOnlyGrid(List<string> singleColumnList, IWin32Window ownerForm, string caption, string prompt, int formheight)
        {
            // ShowDialog blocks until the form closes, so the table is no longer displayed when it
            // is disposed.
            using (DataTable table = new DataTable())
            {
                // A single column named "Info" makes the read-only form drop headers and hide
                // selection colours.
                table.Columns.Add("Info", typeof(string));
                // A null list throws here; an empty list shows an empty grid.
                foreach (string s in singleColumnList)
                {
                    DataRow r = table.NewRow();
                    r[0] = s;
                    table.Rows.Add(r);
                }

                ShowReadOnlyGrid(table, ownerForm, caption, prompt, formheight);
            }
        }

        /// <summary>
        /// Get a read-only grid (for controls)
        /// </summary>
        /// <param name="table"></param>
        /// <param name="caption"></param>
        /// <param name="prompt"></param>
        /// <returns></returns>
        public static SelectListForm GetReadOnlyGrid(DataTable table, string caption, string prompt)
        {
            // The caller owns and must dispose the returned form. The table must be non-null with
            // at least one column, since Columns[0] is read below.
            SelectListForm slf = new SelectListForm(table, caption, prompt, false, false);

            // Attach a context menu to simplify mass selections
            slf._Grid.ContextMenuStrip = slf._SelectContextMenuStrip;
            slf._OKButton.Visible = false;
            slf._CancelButton.Text = "&Close";
            // With OK hidden, Enter and Escape both map to Close.
            slf.AcceptButton = slf._CancelButton;

            // No select all/none/invert options...
            slf._SelectAllMenuItem.Visible = false;
            slf._SelectNoneMenuItem.Visible = false;
            slf._InvertSelectionMenuItem.Visible = false;
            slf.toolStripSeparator1.Visible = false;
            slf.toolStripSeparator2.Visible = false;

            // Special case, just a listbox with no columns...
            if (table.Columns[0].ColumnName == "Info")
            {
                // No column needed, no selection, just text.
                slf._Grid.ColumnHeadersVisible = false;
                // Selection colours match the normal colours so the preselected first row does not
                // look highlighted.
                slf._Grid.DefaultCellStyle.SelectionBackColor = SystemColors.Window;
                slf._Grid.DefaultCellStyle.SelectionForeColor = SystemColors.ControlText;
            }

            return slf;
        }

        /// <summary>
        /// Show a read-only grid
        /// </summary>
        public static void ShowReadOnlyGrid(DataTable table, IWin32Window ownerForm, string caption, string prompt, int formheight)
        {
            if (table == null) throw new ArgumentNullException("table", "Parameter 'table' can not be null.");

            using (SelectListForm informationForm = GetReadOnlyGrid(table, caption, prompt))
            {
                // Attach a context menu to simplify mass selections
                informationForm._Grid.ContextMenuStrip = informationForm._SelectContextMenuStrip;
                informationForm._OKButton.Visible = false;
                informationForm._CancelButton.Text = "&Close";
                informationForm.AcceptButton = informationForm._CancelButton;

                // No select all/none/invert options...
                informationForm._SelectAllMenuItem.Visible = false;
                informationForm._SelectNoneMenuItem.Visible = false;
                informationForm._InvertSelectionMenuItem.Visible = false;
                informationForm.toolStripSeparator1.Visible = false;
                informationForm.toolStripSeparator2.Visible = false;

                // Zero or negative keeps the designer height; the short overload passes -1.
                if (formheight > 0) informationForm.Height = formheight;

                // Special case, just a listbox with no columns...
                if (table.Columns[0].ColumnName == "Info")
                {
                    // No column needed, no selection, just text.
                    informationForm._Grid.ColumnHeadersVisible = false;
                    informationForm._Grid.DefaultCellStyle.SelectionBackColor = SystemColors.Window;
                    informationForm._Grid.DefaultCellStyle.SelectionForeColor = SystemColors.ControlText;
                }

                informationForm.ShowDialog(ownerForm);
            }
        }

        /// <summary>
        /// Show a read-only grid
        /// </summary>
        public static void ShowReadOnlyGrid(DataTable table, IWin32Window ownerForm, string caption, string prompt)
        {
            ShowReadOnlyGrid(table, ownerForm, caption, prompt, -1);
        }

        public event GridFormInitializeEventHandler GridInitialize;

        /// <summary>
        /// Returns the handlers' Handled flag; false when nobody subscribed. The delegate is copied
        /// first so the null check and the call use the same value.
        /// </summary>
        private bool OnGridInitialize(bool gridIsBound)
        {
            GridFormInitializeEventHandler eventHandler = GridInitialize;
            if (eventHandler != null)
            {
                // gridIsBound is false on the call before binding and true on the call after it.
                GridFormInitializeEventArgs args = new GridFormInitializeEventArgs(this, _Grid, gridIsBound);
                eventHandler(args);
                return args.Handled;
            }

            return false;
        }

        /// <summary>
        /// All constructors are private, so instances come only from the static Get and Show
        /// methods.
        /// </summary>
        private SelectListForm()
        {
            this.InitializeComponent();
            // Images are scaled after InitializeComponent, once the controls exist.
            DALRINOR.WinForms.Controls.Utilities.ScaleFormControlImages(this);
        }

        private SelectListForm(DataTable table, string caption, string prompt)
            : this(table, caption, prompt, false)
        {
        }

        private SelectListForm(DataTable table, string caption, string prompt, bool multiSelect)
            : this(table, caption, prompt, multiSelect, false)
        {
        }

        private SelectListForm(DataTable table, string caption, string prompt, bool multiSelect, bool editable) : this()
        {
            this.Text = caption; // Dialog box title
            this._PromptLabel.Text = prompt;
            this._DataTable = table;
            // The wanted mode is also kept in _MultiSelect, because OnShown re-applies it after
            // the grid-initialize handlers, which may change _Grid.MultiSelect.
            this._Grid.MultiSelect = multiSelect;
            this._MultiSelect = multiSelect;
            this._Editable = editable;
        }

        private void _CancelButton_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }

        private void _CopyToClipboardMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                this.CopyGridToClipboard();
            }
            catch (Exception exception)
            {
                PortableUtils.DisplayException(exception, this);
            }
        }

        /// <summary>
        /// DataGridView moves to the next row on Enter by default; marking the key handled stops
        /// that and treats Enter as OK.
        /// </summary>
        private void _Grid_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Return)
            {
                e.Handled = true;
                this._OKButton_Click(this, EventArgs.Empty);
            }
        }

        private void _InvertSelectionMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                // Commit any pending cell edit first so it is not written back over the values
                // changed below.
                _Grid.EndEdit();
                
                if (this._Editable)
                {
                    using (DataTable dataTable = (DataTable)this._Grid.DataSource)
                    {
                        // We're in edit mode, so we won't highlight any rows.
                        foreach (DataGridViewColumn column in this._Grid.Columns)
                        {
                            // Only boolean columns that are not read-only are toggled; other
                            // columns keep their values.
                            if (column.ValueType == typeof(Boolean) && !column.ReadOnly)
                            {
                                foreach (DataRow row in dataTable.Rows)
                                {
                                    // The grid column's DataPropertyName indexes the DataRow, so
                                    // the two may differ in name. A DBNull cell throws
                                    // InvalidCastException, which is shown through
                                    // DisplayException and leaves later rows untouched.
                                    row[column.DataPropertyName] = !((bool)row[column.DataPropertyName]);
                                }
                            }
                        }
                    }
                }
                else
                {
                    // Invert selection
                    foreach (DataGridViewRow dataRow in this._Grid.Rows)
                    {
                        // Outside edit mode, inversion acts on row highlighting only, not on data.
                        dataRow.Selected = !dataRow.Selected;
                    }
                }
            }
            catch (Exception exception)
            {
                PortableUtils.DisplayException(exception, this);
            }
        }

        private void _OKButton_Click(object sender, EventArgs e)
        {
            // With no selected row, Enter and double-click leave the dialog open.
            if (this._Grid.SelectedRows.Count == 0)
            {
                return; // Nothing selected... just return
            }
            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        private void _SelectMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                bool selectAll = sender == this._SelectAllMenuItem;
                if (this._Editable)
                {
                    using (DataTable dataTable = (DataTable)this._Grid.DataSource)
                    {
                        // We're in edit mode, so we won't highlight any rows.
                        foreach (DataGridViewColumn column in this._Grid.Columns)
                        {
                            if (column.ValueType == typeof(Boolean) && !column.ReadOnly)
                            {
                                foreach (DataRow row in dataTable.Rows)
                                {
                                    row[column.DataPropertyName] = selectAll;
                                }
                            }
                        }
                    }
                }
                else
                {
                    foreach (DataGridViewRow dataRow in _Grid.Rows)
                    {
                        dataRow.Selected = selectAll;
                    }
                }
            }
            catch (Exception exception)
            {
                PortableUtils.DisplayException(exception, this);
            }
        }

        protected override void OnShown(EventArgs e)
        {
            // Attach a DataSource to the grid once the form is shown,
            // with initialization callbacks before and after binding.
            OnGridInitialize(false); // Pre-bind init

            // Binding waits until the form is shown so the pre-bind handler always runs against an
            // unbound grid.
            this._Grid.DataSource = this._DataTable;
            // The grid's DataSource still refers to the table for as long as the form lives.
            this._DataTable = null; // Allows this datatable to be garbage-collected!

            // A handler that sets Handled on the post-bind call skips the default ID hiding and
            // last-column fill sizing.
            if (!OnGridInitialize(true)) // Post-bind init
            {
                // No ID column by default (designed for a GridLibrary source)
                const String ID = "ID";
                if (_Grid.Columns.Contains(ID))
                {
                    // A hidden ID column is still copied to the clipboard, since
                    // CopyGridToClipboard reads every cell regardless of visibility.
                    _Grid.Columns[ID].Visible = false;
                }

                // Move column widths so they're all displayed...
                this._Grid.Columns[this._Grid.Columns.Count - 1].AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            }

            // Engage single-selection in request...
            if (this._Grid.Rows.Count > 0)
            {
                // The first row is preselected so OK or Enter returns it at once; an empty table
                // leaves nothing selected.
                this._Grid.Rows[0].Selected = true;
            }

            // Tweak multiselect
            if (this._Grid.MultiSelect != this._MultiSelect)
            {
                this._Grid.MultiSelect = this._MultiSelect;
            }

            // Shown subscribers run only after binding, preselection and the multiselect mode are
            // in place.
            base.OnShown(e);

            // Given bound datatable, copy grid data to the clipboard...
            this.CopyGridToClipboard();
        }

        private void CopyGridToClipboard()
        {
            try
            {
                String clipboardData = String.Empty;
                const String DELIMITER = "\t";
                foreach (DataGridViewRow dataGridViewRow in this._Grid.Rows)
                {
                    String row = String.Empty;
                    for (int i = 0; i < dataGridViewRow.Cells.Count; i++)
                    {
                        if (i > 0) { row += DELIMITER; };
                        row += dataGridViewRow.Cells[i].Value.ToSafeString();
                    }
                    // Each row, including the last, ends with Environment.NewLine.
                    clipboardData += row + Environment.NewLine;
                }

                // Build the header text...
                String header = String.Empty;
                for (int i = 0; i < this._Grid.Columns.Count; i++)
                {
                    if (!header.IsNullOrEmpty()) { header += DELIMITER; };
                    header += this._Grid.Columns[i].HeaderText;
                }

                // Column headers are added before row values
                clipboardData = header + Environment.NewLine + clipboardData;

                // clipboardData always holds at least the header line's Environment.NewLine, so
                // SetText never gets an empty string.
                Clipboard.Clear();
                Clipboard.SetText(clipboardData);
            }
            catch (Exception exc)
            {
                // Every failure here is only traced, so the menu handler's DisplayException never
                // sees a clipboard error.
                Trace.WriteLine("Swallowed exception (" + exc.GetType().Name + ") copying grid data to clipboard: " + exc.ToString(), "SelectListForm");
            }
        }
    }
}
