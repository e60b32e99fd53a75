/*
 * Lets the user build a filter over bid letting data around one shared Filter object passed in at
 * construction. Selecting a row in the field grid runs UpdateCriteriaValues, which fills the
 * operator list and decides how a value is entered (text box, lookup list, or the Filter's lookup
 * dialog). AddCriteria checks that entry, hands the values to the Filter and re-runs the query.
 * Deleting or editing criteria follows the same path: change the Filter, blank the saved-filter
 * label, then call RetrieveRecords to refresh the results and criteria text. Both grids are bound
 * straight to the Filter's lists in Form_Load.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using DALRINOR.Common.PCL;
using DALRINOR.Common.Utils;
using DALRINOR.Common.WinForms;

namespace VELVATEC.ZENMEDOR.Core.BidLetting
{
    internal partial class BidLettingFilterForm : ZENMEDORBaseForm
    {
        /// <summary>
        /// How a value for the current field is entered; AddCriteria branches on it, and Dialog
        /// skips the on-form checks and collects values through the Filter's lookup dialog instead.
        /// </summary>
        private enum ValueEntryType
        {
            TextBox = 0,
            ListBox = 1,
            ComboBox = 2,
            Dialog = 3
        }

        /// <summary>
        /// Set by UpdateCriteriaValues on each field selection change, and read by AddCriteria,
        /// AddCriteria_ValidEntry and LoadLookupData, so it must be current before any of them run.
        /// </summary>
        private ValueEntryType _ValueEntryType;
        /// <summary>
        /// Holds the criteria list, the field list, the retrieved records and the saved-filter
        /// identity; every action on this form delegates to it.
        /// </summary>
        private Filter _FilterBuilder;
        /// <summary>
        /// Field picked in the field grid; it stays null until a row is bound and selected, and
        /// AddCriteria does nothing while it is null.
        /// </summary>
        private FilterField _CurrentFilterField;

        /// <summary>
        /// Returns the same Filter instance given to the constructor, carrying whatever criteria
        /// and retrieved records the user left in it.
        /// </summary>
        public Filter FilterBuilder
        {
            get { return _FilterBuilder; }
        }

        public BidLettingFilterForm(Filter filterBuilder)
            : base()
        {
            InitializeComponent();

            _FieldGrid.AutoGenerateColumns = false;
            _CriteriaGrid.AutoGenerateColumns = false;

            _FilterBuilder = filterBuilder;
        }

        /// <summary>
        /// Collects values into two parallel lists, stored values and display values, which hold
        /// the same strings except in the Dialog case. For a Decimal field, the entry "12.5" passes
        /// the check, while "12.5x" fails and stops with a message before anything reaches the
        /// Filter.
        /// </summary>
        private void AddCriteria()
        {
            if (_CurrentFilterField == null)
                return;

            string op = _OperatorListBox.SelectedItem.ToString();
            // Dialog entries bypass AddCriteria_ValidEntry, so its replace prompts for
            // single-value and range fields are not shown for them.
            if (_ValueEntryType != ValueEntryType.Dialog && AddCriteria_ValidEntry(op) == false)
                return;

            List<string> values = new List<string>();
            List<string> displayValues = new List<string>();
            string entry = string.Empty;

            switch (_ValueEntryType)
            {
                case ValueEntryType.TextBox:
                case ValueEntryType.ComboBox:
                    // Only Date, Decimal and Integer formats are checked here; any other format is
                    // accepted as trimmed text. int.TryParse fails for a value outside the int
                    // range such as "3000000000".
                    entry = (_ValueEntryType == ValueEntryType.TextBox ? _ValueTextBox.Text : _ValueComboBox.Text).Trim();
                    switch (_CurrentFilterField.Format)
                    {
                        case FilterFieldFormat.Date:
                            if (DateTime.TryParse(entry, out _) == false)
                            {
                                MessageBox.Show(this, "Entry must be a valid date.", "Invalid Criteria Value", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                return;
                            }
                            break;
                        case FilterFieldFormat.Decimal:
                            if (decimal.TryParse(entry, out _) == false)
                            {
                                MessageBox.Show(this, "Entry must be a valid number.", "Invalid Criteria Value", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                return;
                            }
                            break;
                        case FilterFieldFormat.Integer:
                            if (int.TryParse(entry, out _) == false)
                            {
                                MessageBox.Show(this, "Entry must be a valid whole number between 0 and " + int.MaxValue.ToString() + ".", "Invalid Criteria Value"
                                    , MessageBoxButtons.OK, MessageBoxIcon.Error);
                                return;
                            }
                            break;
                    }

                    values.Add(entry);
                    displayValues.Add(entry);
                    break;
                case ValueEntryType.ListBox:
                    // The list allows extended multi-selection, and each item is a row of the
                    // DataTable bound in LoadLookupData. Its first column supplies both the stored
                    // and the displayed value, the same column used as DisplayMember.
                    foreach (object item in _ValueListBox.SelectedItems)
                    {
                        DataRowView rowView = item as DataRowView;
                        if (rowView == null)
                            throw new InvalidOperationException("Add Criteria Exception trying to load the values from the listbox.");

                        string value = rowView[0].ToString();
                        values.Add(value);
                        displayValues.Add(value);
                    }
                    break;
                case ValueEntryType.Dialog:
                    // A null or empty result means nothing was chosen. Otherwise entry 0 holds
                    // tab-separated stored values and entry 1 the matching display values, so
                    // "A\tB" becomes the two values A and B.
                    List<string> lookupValues = _FilterBuilder.ShowDialogForFilterFieldLookup(_CurrentFilterField);
                    if (lookupValues == null || lookupValues.Count == 0)
                        return;

                    values = lookupValues[0].Split('\t').ToList();
                    displayValues = lookupValues[1].Split('\t').ToList();
                    break;
            }

            // The saved-filter label is cleared because the criteria now differ from what was
            // loaded or saved, and the results are fetched again to match.
            _FilterBuilder.CriteriaAdd(_CurrentFilterField, op, values, displayValues);
            _SavedFilterLabel.Text = string.Empty;
            RetrieveRecords();
        }

        /// <summary>
        /// Returns false for an empty entry or an empty list selection. A non-empty text box
        /// returns true at once, so the replace prompts below apply only to list and combo entry.
        /// This method only asks the user; it removes nothing itself.
        /// </summary>
        private bool AddCriteria_ValidEntry(string op)
        {
            switch (_ValueEntryType)
            {
                case ValueEntryType.TextBox:
                    if (string.IsNullOrEmpty(_ValueTextBox.Text.Trim()))
                        return false;
                    return true;
                case ValueEntryType.ListBox:
                    if (_ValueListBox.SelectedItems.Count == 0)
                        return false;
                    break;
                case ValueEntryType.ComboBox:
                    if (string.IsNullOrEmpty(_ValueComboBox.Text.Trim()))
                        return false;
                    break;
            }

            // Existing criteria for the current field are matched by field ID. A Range field with
            // a ">=" criterion prompts again when ">=" is added, but not when "<=" is added.
            List<FilterCriteria> criteriaList = _FilterBuilder.CriteriaList.Where(c => c.Field.ID == _CurrentFilterField.ID).ToList();
            if (_CurrentFilterField.AllowMultipleValues == false && criteriaList.Count > 0)
            {
                if (MessageBox.Show(this, "Multiple values are not allowed for this Field." + Environment.NewLine
                        + "Replace current value?", "Replace Criteria", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
                    return false;
            }

            if (_CurrentFilterField.Type == FilterFieldType.Range || _CurrentFilterField.Type == FilterFieldType.ValRange)
            {
                if (criteriaList.Count > 0 && criteriaList.Where(c => c.Operator == op).FirstOrDefault() != null)
                {
                    if (MessageBox.Show(this, "Replace current value?", "Replace Criteria"
                            , MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
                        return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Resets the Filter and the three text displays but does not re-run retrieval.
        /// </summary>
        public void ClearFilter()
        {
            _FilterBuilder.Clear();
            _ResultsLabel.Text = string.Empty;
            _CriteriaTextBox.Text = string.Empty;
            _SavedFilterLabel.Text = string.Empty;
        }

        /// <summary>
        /// Asks for confirmation showing the criterion's text, then removes it and refreshes the
        /// results through RetrieveRecords.
        /// </summary>
        private void DeleteCriteria(FilterCriteria criteria)
        {
            if (MessageBox.Show(this, "Delete the selected criteria?" + Environment.NewLine + criteria.ToString(), "Delete Criteria", MessageBoxButtons.YesNo
                    , MessageBoxIcon.Question) == DialogResult.No)
                return;

            _FilterBuilder.CriteriaRemove(criteria);
            _SavedFilterLabel.Text = string.Empty;
            RetrieveRecords();
        }

        /// <summary>
        /// Hidden-field criteria are refused, and only criteria holding two or more values can be
        /// edited. When the edit form reports a change, a criterion left with no values is removed,
        /// and Refresh redraws the grid so the Value(s) column shows the edit.
        /// </summary>
        private void EditCriteria(FilterCriteria criteria)
        {
            if (criteria.Field.Type == FilterFieldType.Hidden)
            {
                MessageBox.Show(this, "This item cannot be edited.", "Edit Criteria", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            if (criteria.Values.Count <= 1)
            {
                MessageBox.Show(this, "The purpose of edit is to remove one or more items from the values list."
                    + Environment.NewLine + Environment.NewLine
                    + "This criteria has only one item so it cannot be edited.", "Edit Criteria", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            if (FilterCriteriaEditForm.EditCriteria(criteria, this))
            {
                if (criteria.Values.Count == 0)
                    _FilterBuilder.CriteriaRemove(criteria);

                _SavedFilterLabel.Text = string.Empty;
                _CriteriaGrid.Refresh();
                RetrieveRecords();
            }
        }

        /// <summary>
        /// Both data sources are cleared first so the previous field's lookup rows never remain. A
        /// null lookup table leaves both lists empty, and the first column becomes the display
        /// member.
        /// </summary>
        private void LoadLookupData()
        {
            _ValueComboBox.DataSource = null;
            _ValueListBox.DataSource = null;

            DataTable lookupData = _CurrentFilterField.GetLookupData();
            if (lookupData == null)
                return;

            string displayMember = lookupData.Columns[0].ColumnName;

            if (_ValueEntryType == ValueEntryType.ListBox)
            {
                _ValueListBox.DisplayMember = displayMember;
                _ValueListBox.DataSource = lookupData;
            }
            else
            {
                _ValueComboBox.DisplayMember = displayMember;
                _ValueComboBox.DataSource = lookupData;
            }
        }

        /// <summary>
        /// Loads the filter by ID into the shared Filter, shows its name, then runs retrieval for
        /// the loaded criteria.
        /// </summary>
        public void LoadSavedFilter(short filterID)
        {
            _FilterBuilder.Load(filterID);
            UpdateSavedFilterLabel();
            RetrieveRecords();
        }

        /// <summary>
        /// The Filter's retrieval runs inside a modal progress form through the local delegate. The
        /// labels are blanked beforehand so stale text is not shown while it runs, then refilled
        /// from the Filter once the progress form closes.
        /// </summary>
        private void RetrieveRecords()
        {
            using (LongProcessRunnerForm form = new LongProcessRunnerForm(RetrieveRecordsAction, "Retrieving filtered bid letting data..."))
            {
                _ResultsLabel.Text = string.Empty;
                _CriteriaTextBox.Text = string.Empty;
                Cursor = Cursors.WaitCursor;
                form.ShowDialog(this);
                Cursor = Cursors.Default;

                _ResultsLabel.Text = _FilterBuilder.RetrievedRecordsCaption;
                _CriteriaTextBox.Text = _FilterBuilder.CriteriaString;
            }

            void RetrieveRecordsAction() => _FilterBuilder.RetrieveRecords();
        }

        /// <summary>
        /// Refuses when there are no criteria. FilterSaveForm does the saving, and Cancel returns
        /// false; after success the label shows the Filter's current name.
        /// </summary>
        public bool Save()
        {
            if (_FilterBuilder.HasCriteria == false)
            {
                MessageBox.Show(this, "You must define criteria before you can save a filter.", "Save Filter", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }

            using (FilterSaveForm form = new FilterSaveForm(_FilterBuilder))
            {
                if (form.ShowDialog(this) == DialogResult.Cancel)
                    return false;
            }

            UpdateSavedFilterLabel();
            return true;
        }

        /// <summary>
        /// EnteredVal fields use the text box and return early after clearing it; all other fields
        /// load lookup rows into the visible list. RequiresDialog is applied last, so the list
        /// still shows its rows, but AddCriteria will use the dialog.
        /// </summary>
        private void UpdateCriteriaValues()
        {
            DataGridViewRow currentRow = _FieldGrid.CurrentRow;
            if (currentRow == null)
                return;

            FilterField field = currentRow.DataBoundItem as FilterField;
            if (field == null)
                return;

            _CurrentFilterField = field;
            _OperatorListBox.DataSource = _CurrentFilterField.Operators;
            // Preselecting the first operator gives AddCriteria a SelectedItem to read.
            _OperatorListBox.SelectedIndex = 0;

            _ValueComboBox.DropDownStyle = ComboBoxStyle.DropDown;
            if (_CurrentFilterField.Type == FilterFieldType.EnteredVal)
                _ValueEntryType = ValueEntryType.TextBox;
            else
                _ValueEntryType = ValueEntryType.ListBox;

            if (_ValueEntryType == ValueEntryType.TextBox)
            {
                _ValueComboBox.Visible = false;
                _ValueListBox.Visible = false;
                _ValueTextBox.Text = string.Empty;
                _ValueTextBox.Visible = true;
                return;
            }

            _ValueTextBox.Visible = false;
            LoadLookupData();
            _ValueComboBox.Visible = (_ValueEntryType == ValueEntryType.ComboBox);
            _ValueListBox.Visible = (_ValueEntryType == ValueEntryType.ListBox);

            if (_CurrentFilterField.RequiresDialog)
                _ValueEntryType = ValueEntryType.Dialog;
        }

        private void UpdateSavedFilterLabel()
        {
            _SavedFilterLabel.Text = "Saved Filter: " + _FilterBuilder.Name;
        }

        #region Control Events

        private void _AddCriteriaButton_Click(object sender, EventArgs e)
        {
            try { AddCriteria(); }
            catch (Exception ex) { ex.DisplayException(this); }
        }

        private void _ClearButton_Click(object sender, EventArgs e)
        {
            try
            {
                if (MessageBox.Show(this, "Clear all criteria from the filter?", "Clear Criteria", MessageBoxButtons.YesNo, MessageBoxIcon.Question)
                        == DialogResult.No)
                {
                    return;
                }

                ClearFilter();
            }
            catch (Exception ex)
            {
                ex.DisplayException(this);
            }
        }

        /// <summary>
        /// FilterListForm returns 0 when no filter was chosen. After deletion, the label is blanked
        /// only if the Filter's own ID is 0.
        /// </summary>
        private void _DeleteButton_Click(object sender, EventArgs e)
        {
            try
            {
                short filterID = FilterListForm.DeleteFilter(_FilterBuilder, this);
                if (filterID == 0)
                    return;

                _FilterBuilder.DeleteFilter(filterID);

                if (_FilterBuilder.ID == 0)
                    _SavedFilterLabel.Text = string.Empty;
            }
            catch (Exception ex) { ex.DisplayException(this); }
        }

        /// <summary>
        /// Acts only when criteria exist and a bound row is current; the edit handler below uses
        /// the same guard.
        /// </summary>
        private void _DeleteCriteriaMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                if (_FilterBuilder.HasCriteria == false || _CriteriaGrid.CurrentRow == null)
                    return;

                FilterCriteria criteria = _CriteriaGrid.CurrentRow.DataBoundItem as FilterCriteria;
                if (criteria == null)
                    return;

                DeleteCriteria(criteria);
            }
            catch (Exception ex) { ex.DisplayException(this); }
        }

        private void _EditCriteriaMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                if (_FilterBuilder.HasCriteria == false || _CriteriaGrid.CurrentRow == null)
                    return;

                FilterCriteria criteria = _CriteriaGrid.CurrentRow.DataBoundItem as FilterCriteria;
                if (criteria == null)
                    return;

                EditCriteria(criteria);
            }
            catch (Exception ex) { ex.DisplayException(this); }
        }

        /// <summary>
        /// Skipped while _FieldGrid.IsKeyHushed() returns true; otherwise any selection change,
        /// including the one raised by binding, reloads the operator and value controls.
        /// </summary>
        private void _FieldGrid_SelectionChanged(object sender, EventArgs e)
        {
            if (_FieldGrid.IsKeyHushed())
                return;

            try { UpdateCriteriaValues(); }
            catch (Exception ex) { ex.DisplayException(this); }
        }

        /// <summary>
        /// The field grid source and current field are reset before binding, and binding the field
        /// grid raises SelectionChanged, which sets the current field. The SQL tab is removed,
        /// leaving only the Criteria tab.
        /// </summary>
        private void Form_Load(object sender, EventArgs e)
        {
            try
            {
                _ResultsLabel.Text = string.Empty;
                _SavedFilterLabel.Text = string.Empty;

                _FieldGrid.DataSource = null;
                _CurrentFilterField = null;

                _CriteriaGrid.DataSource = _FilterBuilder.CriteriaList;
                _FieldGrid.DataSource = _FilterBuilder.FilterFields;

                _TabControl.TabPages.Remove(_TabPageSQL);
            }
            catch (Exception ex) { ex.DisplayException(this); }
        }

        private void _OpenButton_Click(object sender, EventArgs e)
        {
            try
            {
                short filterID = FilterListForm.GetFilterID(_FilterBuilder, this);
                if (filterID == 0)
                    return;

                LoadSavedFilter(filterID);
            }
            catch (Exception ex) { ex.DisplayException(this); }
        }

        private void _SaveButton_Click(object sender, EventArgs e)
        {
            try { Save(); }
            catch (Exception ex) { ex.DisplayException(this); }
        }

        /// <summary>
        /// Return in the value text box adds the criterion, the same as the Add button.
        /// </summary>
        private void _ValueTextBox_KeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                if (e.KeyCode == Keys.Return)
                    AddCriteria();
            }
            catch (Exception ex) { ex.DisplayException(this); }
        }

        /// <summary>
        /// Closes with OK only when criteria exist and the last retrieval returned at least one
        /// row, so the form's owner sees OK only with usable records in FilterBuilder.
        /// </summary>
        private void _ViewContractsButton_Click(object sender, EventArgs e)
        {
            try
            {
                if (_FilterBuilder.HasCriteria == false)
                {
                    MessageBox.Show(this, "You must add criteria to your filter to view Bid Let Contracts."
                        , "View Filtered Contracts", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }

                if (_FilterBuilder.RetrievedRecords.Rows.Count == 0)
                {
                    MessageBox.Show(this, "There are no Bid Let Contracts that match your entered criteria."
                        , "View Filtered Contracts", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }

                DialogResult = DialogResult.OK;
                Close();
            }
            catch (Exception ex) { ex.DisplayException(this); }
        }

        #endregion
    }
}
