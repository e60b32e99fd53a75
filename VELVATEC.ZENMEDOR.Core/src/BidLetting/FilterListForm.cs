/*
 * Lets the user pick one saved filter row from dbo.BL_Filter in a modal dialog and hands its ID,
 * and sometimes its name, back to the caller. The static entry points build the form in Select or
 * Delete mode and show it. They read SelectedFilterID and SelectedFilterName after ShowDialog
 * returns but before the using block disposes the form. Form_Load loads the table into a DataView
 * bound to the grid, and the search box narrows that view through its RowFilter. OK, or a
 * double-click on the grid, closes the dialog with OK only when a row is current.
 */
namespace VELVATEC.ZENMEDOR.Core.BidLetting
{
    using DALRINOR.Common.DB.PCL;
    using DALRINOR.Common.Extensions.PCL;
    using DALRINOR.Common.Utils;
    using DALRINOR.WinForms.Controls;
    using System;
    using System.Data;
    using System.Text;
    using System.Windows.Forms;

    internal partial class FilterListForm : ZENMEDORBaseForm
    {
        /// <summary>
        /// Select only returns the pick; Delete changes the title and adds a Yes/No confirmation in
        /// _OKButton_Click.
        /// </summary>
        private enum FormMode
        {
            Select,
            Delete
        }

        /// <summary>
        /// Only checked for null in Form_Load; when it is null the grid is never bound.
        /// </summary>
        private Filter _FilterBuilder;
        /// <summary>
        /// View over the loaded table, shared by the grid binding and FilterTheFilterList, which
        /// sets its RowFilter.
        /// </summary>
        private DataView _SavedFilters;
        private FilterListForm.FormMode _FormMode;

        /// <summary>
        /// Returns the ID the user confirmed for deletion, or 0 when cancelled; no row is removed
        /// here, so the caller must carry out the delete.
        /// </summary>
        public static short DeleteFilter(Filter filterBuilder, IWin32Window parentForm)
        {
            using (FilterListForm form = new FilterListForm(filterBuilder, FilterListForm.FormMode.Delete))
            {
                if (form.ShowDialog(parentForm) == DialogResult.Cancel)
                {
                    return 0;
                }
                return form.SelectedFilterID;
            }
        }

        /// <summary>
        /// Select mode; 0 means cancelled, the same 0 that SelectedFilterID reports when no row is
        /// current.
        /// </summary>
        public static short GetFilterID(Filter filterBuilder, IWin32Window parentForm)
        {
            using (FilterListForm form = new FilterListForm(filterBuilder))
            {
                if (form.ShowDialog(parentForm) == DialogResult.Cancel)
                {
                    return 0;
                }
                return form.SelectedFilterID;
            }
        }

        /// <summary>
        /// The outs are preset to -1 and empty so they are assigned even on cancel; the return
        /// value, not the ID, tells whether a filter was chosen.
        /// </summary>
        public static bool GetFilterIDAndName(IWin32Window parentWindow, Filter filterBuilder, out short selectedFilterID, out string selectedFilterName)
        {
            using (FilterListForm form = new FilterListForm(filterBuilder))
            {
                selectedFilterID = -1;
                selectedFilterName = string.Empty;
                if (form.ShowDialog(parentWindow) == DialogResult.Cancel)
                {
                    return false;
                }
                selectedFilterID = form.SelectedFilterID;
                selectedFilterName = form.SelectedFilterName;
                return true;
            }
        }

        /// <summary>
        /// Passes a null owner through to ShowDialog.
        /// </summary>
        public static bool GetFilterIDAndName(Filter filterBuilder, out short selectedFilterID, out string selectedFilterName)
        {
            return GetFilterIDAndName(null, filterBuilder, out selectedFilterID, out selectedFilterName);
        }

        private FilterListForm()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// AutoGenerateColumns is turned off before Load binds the DataView, so only the three
        /// designer columns appear, matched to the data through their DataPropertyName.
        /// </summary>
        private FilterListForm(Filter filterBuilder, FilterListForm.FormMode formMode) : this()
        {
            this._FilterBuilder = filterBuilder;
            this._Grid.AutoGenerateColumns = false;
            this._FormMode = formMode;
            if (this._FormMode == FilterListForm.FormMode.Delete)
            {
                base.Text = "Delete Saved Filter";
            }
        }

        protected FilterListForm(Filter filterBuilder) : this(filterBuilder, FilterListForm.FormMode.Select)
        {
        }

        /// <summary>
        /// Runs once when the dialog is shown; if loading fails, the error is displayed and OK is
        /// disabled, leaving Cancel as the only way out.
        /// </summary>
        private void Form_Load(object sender, EventArgs e)
        {
            try
            {
                if (this._FilterBuilder != null)
                {
                    this._SavedFilters = new DataView(DALUtils.Inline.GetDataTable(CoreDBUtils.DBConnectionProvider, "SELECT ID, Name, Description FROM dbo.BL_Filter ORDER BY Name", null));
                    this._Grid.DataSource = this._SavedFilters;
                }
            }
            catch (Exception exception)
            {
                CommonUtils.DisplayException(exception, this);
                this._OKButton.Enabled = false;
            }
        }

        /// <summary>
        /// Also wired to the grid's DoubleClick. With no current row the ID is 0, nothing happens
        /// and the dialog stays open; in Delete mode, answering No also keeps it open.
        /// </summary>
        private void _OKButton_Click(object sender, EventArgs e)
        {
            try
            {
                if (this.SelectedFilterID != 0)
                {
                    if ((this._FormMode != FilterListForm.FormMode.Delete) || (MessageBox.Show(this, "Delete the selected filter:" + Environment.NewLine + Environment.NewLine + this.SelectedFilterName, "Delete Filter", MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.No))
                    {
                        base.DialogResult = DialogResult.OK;
                        base.Close();
                    }
                }
            }
            catch (Exception exception)
            {
                CommonUtils.DisplayException(exception, this);
            }
        }

        private void _SearchTextBox_Search(object sender, EventArgs e)
        {
            try
            {
                this.FilterTheFilterList();
            }
            catch (Exception exception)
            {
                CommonUtils.DisplayException(exception, this);
            }
        }

        /// <summary>
        /// Builds a case of DataView RowFilter syntax from the search text, matching the text
        /// anywhere inside Name.
        /// </summary>
        private void FilterTheFilterList()
        {
            string searchText = this._SearchTextBox.Text;
            string str2 = string.Empty;
            if (!searchText.IsNullOrEmpty())
            {
                StringBuilder escaped = new StringBuilder();
                foreach (char ch in searchText)
                {
                    // In a RowFilter LIKE pattern * and % are wildcards and brackets mark escapes,
                    // so each is wrapped in brackets to match literally; for example 50% becomes
                    // Name LIKE '%50[%]%'.
                    if ((ch == '*') || (ch == '%') || (ch == '[') || (ch == ']'))
                    {
                        escaped.Append('[').Append(ch).Append(']');
                    }
                    else if (ch == '\'')
                    {
                        // A single quote would end the string literal, so it is doubled: O'Neil
                        // gives Name LIKE '%O''Neil%'.
                        escaped.Append("''");
                    }
                    else
                    {
                        escaped.Append(ch);
                    }
                }
                str2 = $"Name LIKE '%{escaped}%'";
            }
            // An empty string clears the filter and shows every loaded row again.
            this._SavedFilters.RowFilter = str2;
        }

        protected DataGridView Grid
        {
            get
            {
                return this._Grid;
            }
            set
            {
                this._Grid = value;
            }
        }

        protected SearchTextBox SearchTextBox
        {
            get
            {
                return this._SearchTextBox;
            }
            set
            {
                this._SearchTextBox = value;
            }
        }

        protected DataView SavedFilters
        {
            get
            {
                return this._SavedFilters;
            }
            set
            {
                this._SavedFilters = value;
            }
        }

        /// <summary>
        /// Reads the ID from the row behind the grid's current row. The cast unboxes, so the column
        /// must arrive as a 16-bit integer or an InvalidCastException is thrown.
        /// </summary>
        protected short SelectedFilterID
        {
            get
            {
                short id = 0;
                if (this._Grid.CurrentRow != null)
                {
                    DataRowView dataBoundItem = this._Grid.CurrentRow.DataBoundItem as DataRowView;
                    if (dataBoundItem != null)
                    {
                        id = (short) dataBoundItem["ID"];
                    }
                }
                return id;
            }
        }

        /// <summary>
        /// Mirrors SelectedFilterID, giving an empty string when no row is current.
        /// </summary>
        private string SelectedFilterName
        {
            get
            {
                string str = string.Empty;
                if (this._Grid.CurrentRow != null)
                {
                    DataRowView dataBoundItem = this._Grid.CurrentRow.DataBoundItem as DataRowView;
                    if (dataBoundItem != null)
                    {
                        str = dataBoundItem["Name"].ToSafeString();
                    }
                }
                return str;
            }
        }
    }
}
