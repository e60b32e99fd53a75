/*
 * Shows the contracts loaded from dbo.BL_Contract in a read-only grid and narrows them with year
 * and month combos, a Contract ID prefix search and an optional criteria filter. Each chosen
 * contract opens as a docked form in the lower dock panel. Load fills the year and month lists
 * while the year combo is hushed, because the grid view does not exist yet; Shown then loads the
 * contracts and applies whatever filter was saved. Two filter layers stack: ApplyFilter rebuilds
 * _DataView from the rows the criteria filter retrieved, and UpdateGridFilter sets a RowFilter on
 * that view for year, month and search text. Year, month and criteria are written to settings when
 * the user changes them, so the next open restores them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using DALRINOR.Common;
using static DALRINOR.Common.DB.PCL.DALUtils;
using DALRINOR.Common.Extensions;
using DALRINOR.Common.Extensions.PCL;
using DALRINOR.Common.PCL;
using DALRINOR.Common.Utils;
using DALRINOR.Common.WinForms;
using VELVATEC.ZENMEDOR.Core.BidLetting;
using DataTableExtensions = System.Data.DataTableExtensions;


namespace VELVATEC.ZENMEDOR.Core.BidLetting {
    
    /// <summary>
    /// Form that hosts the Contract Forms and allows filtering contracts
    /// </summary>
    public class BidLettingDockParentForm : ZENMEDORBaseForm {
        /// <summary>
        /// Full contract table from the last load in SetupFilterBuilder. ApplyFilter and Clear
        /// Filter both build their views from it, and it is never filtered itself.
        /// </summary>
        private DataTable _ContractsTable;
        /// <summary>
        /// View currently bound to the grid. It wraps _ContractsTable when no criteria filter is
        /// active, or a copy holding only the criteria matches after ApplyFilter. UpdateGridFilter
        /// sets its RowFilter, so it must be non-null before that method runs.
        /// </summary>
        private DataView _DataView;
        /// <summary>
        /// Contract forms currently open. Each form removes itself on close, which lets Open reuse
        /// a live form for the same ContractID and create a new one otherwise.
        /// </summary>
        private List<BidLettingContractForm> _Forms;
        
        /// <summary>
        /// Year combo items: ALL first, then each distinct letting year, newest first.
        /// </summary>
        private List<string> _YearList;
        /// <summary>
        /// Month items keyed by year. Each list begins with ALL and holds two-digit months, newest
        /// first; the ALL key maps to a list holding only ALL.
        /// </summary>
        private Dictionary<string, List<string>> _MonthList;
        /// <summary>
        /// Criteria filter. It stays null until the builder button is used or saved criteria exist,
        /// so callers check for null or run only after it is set.
        /// </summary>
        private Filter _FilterBuilder;
        
        /// <summary>
        /// Sentinel shown in both combos meaning no year or month restriction; UpdateGridFilter
        /// adds no clause for it.
        /// </summary>
        private const string ALL = "All";
        
        /// <summary>
        /// Form constructor
        /// </summary>
        public BidLettingDockParentForm() {
            InitializeComponent();
            DALRINOR.DockPanelSuite.ThemeUtils.ApplyTheme(_DockPanel);
            // Only the designer columns show, bound by DataPropertyName. LettingYear and
            // LettingMonth from the contract query stay hidden and are used only by RowFilter.
            _ContractsGrid.AutoGenerateColumns = false;

            // Resizes columns after scrolling rather than on every scroll event. A delayed resize
            // is registered only when the two-argument DelayedEvent call for the Grid_Scroll name
            // returns false. The callback, handed the current SynchronizationContext and a delay
            // of 500, fits the columns to the cells now displayed.
            _ContractsGrid.Scroll += (s, sea) =>
                {
                    const string timerName = "Grid_Scroll";
                    if (!DelayedEventHandler.DelayedEvent(this, timerName)) {
                        DelayedEventHandler.DelayedEvent(this, timerName, SynchronizationContext.Current, 500, () => {
                                                                                                                   _ContractsGrid.AutoResizeColumns(
                                                                                                                       DataGridViewAutoSizeColumnsMode.
                                                                                                                           DisplayedCells);
                                                                                                               });
                    }
                };

            _Forms = new List<BidLettingContractForm>();

            // Binds the saved window state here; Form_Load applies it, so this binding must come
            // first.
            CoreUtils.Settings.BidLettingDockParentFormSettings.LastFormState.BindTo(this);
        }

        /// <summary>
        /// Runs the data update check, then rebuilds the year and month lists and reloads the
        /// contracts so new letting dates show. The lists are refilled first because
        /// SetupFilterBuilder may call UpdateGridFilter, which reads the combo selections.
        /// </summary>
        private void _CheckForUpdatesLinkLabel_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e) {
            try {
                Utils.CheckForBidLettingDataUpdates(this, CoreUtils.ReleaseVersionString);

                //Refresh the labels with the latest max dates
                SetupFilterFields();
                //Reload the Contracts with the latest dates
                SetupFilterBuilder();
            } catch (Exception ex) {
                CommonUtils.DisplayException(ex, this);
            }
        }


        /// <summary>
        /// Drops the criteria filter but keeps year, month and search text. A fresh view over the
        /// full table is bound, the builder is cleared, and UpdateGridFilter reapplies the combo
        /// and search restrictions.
        /// </summary>
        private void _ClearFilterButton_Click(object sender, EventArgs e) {
            try {
                _ContractsGrid.DataSource = null;

                //Create a fresh DataView from the main datatable
                _DataView = new DataView(_ContractsTable);

                _ContractsGrid.DataSource = _DataView;

                //Clear the filter and reset the criteria textbox
                if (_FilterBuilder != null) _FilterBuilder.Clear();
                // Runs after the new view is bound and the builder cleared, so the label can
                // switch back to Total when year, month and search are also empty and the builder
                // reports no criteria.
                UpdateGridFilter();
                // An empty list, not null, is saved below. On the next load SetupFilterBuilder
                // still creates a Filter from it, just with no criteria.
                _CriteriaTextBox.Text = string.Empty;
                _CriteriaTextBox.Visible = false;

                //save the filter in settings so it loads next time
                CoreUtils.Settings.BidLettingDockParentFormSettings.CriteriaList = new List<FilterCriteria>();
            } catch (Exception ex) {
                CommonUtils.DisplayException(ex, this);
            }
        }

        /// <summary>
        /// Creates the builder on first use and edits it in a modal dialog. Only an OK result
        /// applies the filter to the grid and saves a copy of its criteria list.
        /// </summary>
        private void _FilterBuilderButton_Click(object sender, EventArgs e) {
            try {
                if (_FilterBuilder == null) _FilterBuilder = new Filter();

                using (var frm = new BidLettingFilterForm(_FilterBuilder)) {
                    if (frm.ShowDialog(this) == DialogResult.OK) {
                        ApplyFilter();

                        //save the filter in settings so it loads next time
                        CoreUtils.Settings.BidLettingDockParentFormSettings.CriteriaList = _FilterBuilder.CriteriaList.ToList();
                    }
                }
            } catch (Exception ex) {
                CommonUtils.DisplayException(ex, this);
            }
        }

        /// <summary>
        /// Restores the window state and fills the filter combos. A failure to restore the state is
        /// only traced, but a failure loading the year and month lists disables the open button,
        /// the grid and the filter panel.
        /// </summary>
        private void Form_Load(object sender, EventArgs e) {
            try {
                //Apply last Form State
                CoreUtils.Settings.BidLettingDockParentFormSettings.LastFormState.Apply();
            } catch (Exception ex) {
                Trace.WriteLine("Swallowed exception (" + ex.GetType().Name + ") Applying saved form state: " + ex.ToHumanReadableString(), typeof(BidLettingDockParentForm).Name);
            }

            try {
                //filter controls
                SetupFilterFields();
            } catch (Exception ex) {
                CommonUtils.DisplayException(ex, this);

                //If no data came back we will disable controls since nothing can be done on this form
                _OpenButton.Enabled = false;
                _ContractsGrid.Enabled = false;
                _TableLayoutPanelFilter.Enabled = false;
            }
        }


        /// <summary>
        /// Contracts load here rather than in Load, so the form is already on screen behind the
        /// progress dialog and the combos restored in Load are ready for the first
        /// UpdateGridFilter.
        /// </summary>
        private void Form_Shown(object sender, EventArgs e) {
            //open filter builder
            SetupFilterBuilder();
        }

        /// <summary>
        /// Refilters for the chosen month and saves it. A non-numeric choice, that is ALL, is saved
        /// as empty, so nothing is restored next time.
        /// </summary>
        private void _MonthComboBox_SelectedIndexChanged(object sender, EventArgs e) {
            // The year handler hushes the year combo's key while it swaps month lists, and
            // SetupFilterFields hushes it while restoring. Checking that key here keeps those
            // programmatic changes from filtering or saving.
            if ((HushHelper.IsKeyHushed(_YearComboBox) == true)) return;

            try {
                UpdateGridFilter();
                //save the month in settings so it loads next time
                var month = _MonthComboBox.SelectedItem.ToString();
                if (month.IsNumeric<int>()) {
                    CoreUtils.Settings.BidLettingDockParentFormSettings.Month = month;
                } else {
                    CoreUtils.Settings.BidLettingDockParentFormSettings.Month = String.Empty;
                }
            } catch (Exception ex) {
                CommonUtils.DisplayException(ex, this);
            }            
        }

        /// <summary>
        /// Opens the contract for the current grid row in the dock panel, or calls Show on a form
        /// already open for that ContractID. Grid double-clicks also run this handler.
        /// </summary>
        private void _OpenButton_Click(object sender, EventArgs e) {
            try {
                // DataBoundItem is not a DataRowView when the current row has no bound data row,
                // and the method then does nothing.
                var row = _ContractsGrid.CurrentRow.DataBoundItem as DataRowView;//row can be null if selection is not valid
                if (row == null) return;

                var contractID = row["ContractID"].ToString();
                var existingForm = _Forms.Where(f => f.ContractID == contractID).FirstOrDefault();
                if (existingForm == null) {
                    
                    //If the form does not exist create one
                    var contractForm = new BidLettingContractForm(contractID);
                    // Removing the form on close keeps only live forms in _Forms, so reopening a
                    // closed contract creates a new form and Dispose does not close it again.
                    contractForm.FormClosed += (f, fcea) => { _Forms.Remove(contractForm); };
                    _Forms.Add(contractForm);
                    //Since Internal forms are swtiched to DockContent, they need to be shown in the dock panel
                    contractForm.Show(_DockPanel);
                } else {
                    //Since Internal forms are swtiched to DockContent, they need to be shown in the dock panel
                    existingForm.Show();
                }
            } catch (Exception ex) {
                CommonUtils.DisplayException(ex, this);
            }
        }


        private void _SearchTextBox_Search(object sender, EventArgs e) {
            try {
                //jsut call the grid filter,  the contractid in the filter will use the searchtextbox criteria
                UpdateGridFilter();
            } catch (Exception ex) {
                CommonUtils.DisplayException(ex, this);
            }
        }

        /// <summary>
        /// Toggles the filter area and swaps the button icon to match the new visibility.
        /// </summary>
        private void _ShowHideFilterButton_Click(object sender, EventArgs e) {
            try {
                _TableLayoutPanelFilterMain.Visible = !_TableLayoutPanelFilterMain.Visible;
                _ShowHideFilterButton.Image = _TableLayoutPanelFilterMain.Visible ? Properties.Resources.application_get : Properties.Resources.application_put;
            } catch (Exception ex) {
                CommonUtils.DisplayException(ex, this);
            }
        }

        /// <summary>
        /// Hides or shows the grid, the open button and the count label together.
        /// </summary>
        private void _ShowHideListButton_Click(object sender, EventArgs e) {
            try {
                _ContractsGrid.Visible = !_ContractsGrid.Visible;
                _OpenButton.Visible = !_OpenButton.Visible;
                _FilteredContractsLabel.Visible = !_FilteredContractsLabel.Visible;
                _ShowHideListButton.Image = _ContractsGrid.Visible ? Properties.Resources.application_get : Properties.Resources.application_put;

                //Collapse the list rows when the list is hidden so the dock panel takes the space
                if (_ContractsGrid.Visible) {
                    // Row 3 is the 30 percent row where the grid ends, and row 4 is the 20 pixel
                    // row holding the count label. Setting them back to Percent and Absolute
                    // restores those sizes. AutoSize with their controls hidden lets row 5, the
                    // dock panel, take the freed height.
                    _TableLayoutPanel.RowStyles[3].SizeType = SizeType.Percent;
                    _TableLayoutPanel.RowStyles[4].SizeType = SizeType.Absolute;
                } else {
                    _TableLayoutPanel.RowStyles[3].SizeType = SizeType.AutoSize;
                    _TableLayoutPanel.RowStyles[4].SizeType = SizeType.AutoSize;
                }
            } catch (Exception ex) {
                CommonUtils.DisplayException(ex, this);
            }
        }

        /// <summary>
        /// A hushed change comes from SetupFilterFields and only swaps the month list. A user
        /// change also refilters once and saves the year.
        /// </summary>
        private void _YearComboBox_SelectedIndexChanged(object sender, EventArgs e) {
            try {
                // A null selection, as when DataSource is set to null, has no month list to load.
                if (_YearComboBox.SelectedItem == null) return;
                var year = _YearComboBox.SelectedItem.ToString();
                //Do not update form filters if the loading is taking place
                //The form needs to populate only on user action.  
                //When form loads the controls are hushed
                if (!HushHelper.IsKeyHushed(_YearComboBox)) {
                    //Update the month combo box with the selected year's month List. At the same time hush out the Month's selection change event as to avoid multiple query calls
                    using (new HushHelper(_YearComboBox))
                        _MonthComboBox.DataSource = _MonthList[year];
                    // Refilters once for the new year and its new month list, since the month
                    // change event was suppressed above.
                    UpdateGridFilter();
                    //save the year in settings so it loads next time
                    if (year.IsNumeric<int>()) {
                        CoreUtils.Settings.BidLettingDockParentFormSettings.Year = year;
                    } else {
                        CoreUtils.Settings.BidLettingDockParentFormSettings.Year = String.Empty;
                    }
                } else {
                    // _MonthList has a key for every item in _YearList, so this lookup succeeds
                    // for any year the combo offers.
                    _MonthComboBox.DataSource = _MonthList[year];
                }
            } catch (Exception ex) {
                CommonUtils.DisplayException(ex, this);
            }            
        }

        #region Filtering Methods
        
        /// <summary>
        /// Joins the full table to the criteria filter's retrieved records on ContractID and keeps
        /// the full-table row of each pair. The grid therefore gets all display columns and the
        /// hidden year/month columns, even if the retrieved records carry fewer. Each matching pair
        /// yields a row, so a ContractID repeated in the retrieved records is imported once per
        /// repeat. The year, month and search RowFilter is then layered on the new view, and the
        /// criteria text is shown.
        /// </summary>
        private void ApplyFilter() {
            //Retrieve a datatable containing only records that passed the filters in the RetrieveRecords method
            //Join them with the original table and thus all the columns can be retrieved
            var results =
                _ContractsTable.AsEnumerable().Join(_FilterBuilder.RetrievedRecords.AsEnumerable(), //From our entire data set join our retrieved records
                    retrieved => retrieved["ContractID"], //I want all the columns that come from the entire data set
                    filtered => filtered["ContractID"], //This matches the join type within the FilterBuilder.SQL
                    (retrieved, filtered) => retrieved); //This is joining the filtered data to the entire dataset, but we only want the full dataset columns


            //Turn off the controls until the dataview is created
            _ContractsGrid.DataSource = null;

            //Clone the contratcs table to make a new table
            using (var newTable = _ContractsTable.Clone()) {
                // ImportRow copies each row into the clone, leaving _ContractsTable unchanged so
                // Clear Filter can rebuild from it.
                foreach (var r in results) {
                    //Since we cloned the tables schema, new table has same column names so then ImportRow is okay to use
                    newTable.ImportRow(r);
                }

                _DataView = new DataView(newTable);
            }

            //Switch control onto resulting dataview
            _ContractsGrid.DataSource = _DataView;

            UpdateGridFilter();
            _CriteriaTextBox.Text = _FilterBuilder.CriteriaString;
            _CriteriaTextBox.Visible = true;
        }

        /// <summary>
        /// Loads every contract, newest letting date first, inside a progress dialog, and rebuilds
        /// the criteria filter from saved settings, retrieving its records in the same step. After
        /// the dialog closes, the grid is bound and one of three views is chosen. Saved criteria
        /// apply the full filter, a year other than ALL applies the combo filter, and otherwise the
        /// label shows the total.
        /// </summary>
        private void SetupFilterBuilder() {
            using (
                var frm = new LongProcessRunnerForm(() => {
                                                        try {
                                                            // LettingYear and LettingMonth are computed here so
                                                            // UpdateGridFilter's RowFilter can compare them
                                                            // without parsing dates.
                                                            const string sql = "SELECT ContractID, Description, Location, ProjectNumberAll, LettingDate, YEAR(LettingDate) AS LettingYear, MONTH(LettingDate) AS LettingMonth FROM dbo.BL_Contract ORDER BY LettingDate DESC, ContractID";

                                                            //Get the contrats
                                                            _ContractsTable = sql.GetDataTable(CoreDBUtils.DBConnectionProvider);
                                                            _DataView = new DataView(_ContractsTable); //Not filtered

                                                            //Setup filterbuilder
                                                            //  Only if user saved build criteria
                                                            if (CoreUtils.Settings.BidLettingDockParentFormSettings.CriteriaList != null) {
                                                                _FilterBuilder = new Filter();
                                                                foreach (var c in CoreUtils.Settings.BidLettingDockParentFormSettings.CriteriaList) {
                                                                    _FilterBuilder.CriteriaList.Add(c.Clone());
                                                                }

                                                                //populate it with retrieved records if necessary
                                                                _FilterBuilder.RetrieveRecords();
                                                            }
                                                        } catch (Exception ex) {
                                                            CommonUtils.DisplayException(ex, this);

                                                            // Control changes here go through DoOnUIThread and
                                                            // leave the form read-only when the load fails.
                                                            this.DoOnUIThread(
                                                                () => {
                                                                    //If no data came back we will disable controls since nothing can be done on this form
                                                                    _OpenButton.Enabled = false;
                                                                    _ContractsGrid.Enabled = false;
                                                                    _TableLayoutPanelFilter.Enabled = false;
                                                                });
                                                        } 
                                                    }, "Loading Contracts...")
                ) {
                this.Cursor = Cursors.WaitCursor;
                frm.ShowDialog(this);

                // _DataView is null only when no load has yet succeeded; the grid then stays
                // unbound.
                if (_DataView != null) {
                    //Put the data into the grid
                    _ContractsGrid.DataSource = _DataView;

                    // Index 0 of the year combo is ALL, so SelectedIndex > 0 means a restored
                    // year.
                    if ((_FilterBuilder != null) && (_FilterBuilder.HasCriteria)) {
                        //If loaded criteria is available, apply the filter
                        ApplyFilter();
                    } else if(_YearComboBox.SelectedIndex > 0){
                        //No criteria, but year selected, so update it to match year
                        UpdateGridFilter();
                    } else {
                        _FilteredContractsLabel.Text = $"Total Contracts: {_DataView.Count}";
                    }
                }
                this.Cursor = Cursors.Default;
            }
        }
        
        /// <summary>
        /// Rebuilds the year list and the per-year month lists from the distinct letting year/month
        /// pairs. The year combo stays hushed so that rebinding and restoring the saved year and
        /// month neither refilter nor overwrite settings. Rows come sorted by year, then month,
        /// both descending, so each year forms one run. For example, rows (2016,5), (2016,2),
        /// (2015,11) give years All, 2016, 2015, with months All, 05, 02 for 2016 and All, 11 for
        /// 2015.
        /// </summary>
        private void SetupFilterFields() {
            using (new HushHelper(_YearComboBox)) {
                _YearComboBox.DataSource = null;

                //Initialize the year and month lists
                _YearList = new List<string>();
                _YearList.Add(ALL);
                _MonthList = new Dictionary<string, List<string>>();
                _MonthList.Add(ALL, new List<string>() { ALL });

                const string sql = "SELECT DISTINCT YEAR(LettingDate) AS Yr, MONTH(LettingDate) AS Mo FROM dbo.BL_Contract ORDER BY YEAR(LettingDate) DESC, MONTH(LettingDate) DESC";

                using (var qTbl = sql.GetDataTable(CoreDBUtils.DBConnectionProvider)) {
                    //Populate the year and month lists
                    var prevYear = string.Empty;
                    List<string> months = null;
                    foreach (DataRow row in qTbl.Rows) {
                        var year = row["Yr"].ToString();

                        // A year change closes the previous run: its month list is stored and a
                        // new one is started with ALL. The sort keeps each year to a single run,
                        // so Dictionary.Add does not meet a duplicate key.
                        if (year != prevYear) {
                            //Add previous month list
                            if (months != null) _MonthList.Add(prevYear, months);

                            //New year, so add it to the _yearList, initialize the month list
                            _YearList.Add(year);
                            months = new List<string>();
                            months.Add(ALL);
                            prevYear = year;
                        }
                        months.Add(int.Parse(row["Mo"].ToString()).ToString("00")); //Formats month nicely: 1 to 01
                    }
                    // The loop stores a year's months only when the next year begins, so the last
                    // run is stored here. With no rows, months stays null and only the ALL entries
                    // exist.
                    if (months != null) _MonthList.Add(prevYear, months);//Add Last month list

                    // An empty table turns the link into a prompt to download data instead of a
                    // prompt to check for updates.
                    if (qTbl.Rows.Count == 0) {
                        _CheckForUpdatesLinkLabel.Text = "No Bid Let Data present. Click here to download.";
                    } else {
                        _CheckForUpdatesLinkLabel.Text = "Check for Bid Let Data Updates";
                    }
                }

                // Binding raises the year handler, which under the hush only loads the month list
                // of the selected year.
                _YearComboBox.DataSource = _YearList;

                //set the last selected year and month
                var lastYear = CoreUtils.Settings.BidLettingDockParentFormSettings.Year;
                // The year is restored before the month because selecting it rebinds the month
                // combo to that year's list.
                if (!lastYear.IsNullOrEmpty()) {
                    _YearComboBox.SelectedItem = lastYear;
                    var lastMonth = CoreUtils.Settings.BidLettingDockParentFormSettings.Month;
                    if (!lastMonth.IsNullOrEmpty()) {
                        _MonthComboBox.SelectedItem = lastMonth;
                    }
                }
            }
        }

        /// <summary>
        /// Builds a DataView RowFilter from the year, month and search text, applies it to the
        /// current view, then updates the count label. For year 2015, month 03 and search text 12,
        /// it yields LettingYear=2015 AND LettingMonth=03 AND ContractID LIKE '12%'. The month
        /// counts only when a year is chosen. Both combos must have a selection, and _DataView must
        /// exist.
        /// </summary>
        private void UpdateGridFilter() {
            //filter the grid
            var criteria = string.Empty;
            var year = _YearComboBox.SelectedItem.ToString();
            var month = _MonthComboBox.SelectedItem.ToString();
            if (year != ALL) {
                criteria = string.Format("LettingYear={0}", year);
                if (month != ALL) {
                    criteria += string.Format(" AND LettingMonth={0}", month);
                }
            }
            var contractIDPrefix = _SearchTextBox.Text.Trim();
            if (!contractIDPrefix.IsNullOrEmpty()) {
                if (!criteria.IsNullOrEmpty()) criteria += " AND ";
                //Escape quotes and LIKE wildcards so the typed text is matched literally
                var escapedPrefix = new StringBuilder();
                // Doubling a single quote keeps it inside the literal, and bracketing [, ], * and
                // % makes the LIKE pattern match them as plain characters. For example, A'1*
                // becomes A''1[*], giving ContractID LIKE 'A''1[*]%'.
                foreach (var ch in contractIDPrefix) {
                    if (ch == '\'') escapedPrefix.Append("''");
                    else if (ch == '[' || ch == ']' || ch == '*' || ch == '%') escapedPrefix.Append('[').Append(ch).Append(']');
                    else escapedPrefix.Append(ch);
                }
                // The trailing % makes this a prefix match on ContractID.
                criteria += string.Format("ContractID LIKE '{0}%'", escapedPrefix);
            }

            // An empty string clears any previous RowFilter and shows every row of the current
            // view.
            _DataView.RowFilter = criteria;

            // Total is shown only when neither the RowFilter nor the criteria filter narrows the
            // rows; the count is the view's row count after filtering.
            if (criteria.IsNullOrEmpty() && (_FilterBuilder == null || !_FilterBuilder.HasCriteria)) {
                _FilteredContractsLabel.Text = $"Total Contracts: {_DataView.Count}";
            } else {
                _FilteredContractsLabel.Text = $"Filtered Contracts: {_DataView.Count}";
            }
        }
        #endregion
        
        #region Dispose
        /// <summary>
        /// Dispose pattern
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing) {
            if (disposing) {
                try {
                    if (_Forms != null) {
                        // Counts down because each Close raises FormClosed, whose handler removes
                        // that form from _Forms while the loop runs.
                        for (int i = _Forms.Count - 1; i >= 0; i--) {
                            _Forms[i].Close();
                        }
                    }
                } catch (Exception ex) {
                    Trace.WriteLine("Swallowed exception (" + ex.GetType().Name + ") unloading forms: " + ex.ToString(), typeof(BidLettingDockParentForm).Name);
                }

                try {
                    // Each cleanup step has its own catch, so a failure while closing forms still
                    // lets the builder and the components be disposed.
                    if (_FilterBuilder != null) _FilterBuilder.Dispose();
                } catch (Exception ex) {
                    Trace.WriteLine("Swallowed exception (" + ex.GetType().Name + ") disposing of Filterbuilder: " + ex.ToString(), typeof(BidLettingFilterForm).Name);
                }
                
                if (components != null) components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion
        
        #region Designer

        private IContainer components;
        private TableLayoutPanel _TableLayoutPanel;
        private DataGridView _ContractsGrid;
        private DataGridViewTextBoxColumn _colContractID;
        private DataGridViewTextBoxColumn _colDescription;
        private DataGridViewTextBoxColumn _colLocation;
        private DataGridViewTextBoxColumn _colProjectNumber;
        private DataGridViewTextBoxColumn _colLettingDate;
        private Button _OpenButton;
        private WeifenLuo.WinFormsUI.Docking.DockPanel _DockPanel;
        private TableLayoutPanel _TableLayoutPanelFilterMain;
        private Label _LabelFilter;
        private TableLayoutPanel _TableLayoutPanelFilter;
        private Label _LabelYear;
        private ComboBox _YearComboBox;
        private Button _FilterBuilderButton;
        private Button _ClearFilterButton;
        private Label _LabelMonth;
        private ComboBox _MonthComboBox;
        private TextBox _CriteriaTextBox;
        private Panel _DividerPanel;
        private DALRINOR.WinForms.Controls.SearchTextBox _SearchTextBox;
        private LinkLabel _CheckForUpdatesLinkLabel;
        private Label _FilteredContractsLabel;
        private Button _ShowHideFilterButton;
        private Button _ShowHideListButton;
        private ToolTip _ToolTip;

        /// <summary>
        /// Lays the form out in one table. Row 0 holds the filter area, rows 1 to 3 the contract
        /// grid with the open and show/hide buttons beside it in column 1, row 4 the count label,
        /// and row 5 the dock panel spanning both columns. Double-clicking the grid runs the same
        /// handler as the open button. Both combos use DropDownList, so only listed items can be
        /// chosen.
        /// </summary>
        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            WeifenLuo.WinFormsUI.Docking.DockPanelSkin dockPanelSkin1 = new WeifenLuo.WinFormsUI.Docking.DockPanelSkin();
            WeifenLuo.WinFormsUI.Docking.AutoHideStripSkin autoHideStripSkin1 = new WeifenLuo.WinFormsUI.Docking.AutoHideStripSkin();
            WeifenLuo.WinFormsUI.Docking.DockPanelGradient dockPanelGradient1 = new WeifenLuo.WinFormsUI.Docking.DockPanelGradient();
            WeifenLuo.WinFormsUI.Docking.TabGradient tabGradient1 = new WeifenLuo.WinFormsUI.Docking.TabGradient();
            WeifenLuo.WinFormsUI.Docking.DockPaneStripSkin dockPaneStripSkin1 = new WeifenLuo.WinFormsUI.Docking.DockPaneStripSkin();
            WeifenLuo.WinFormsUI.Docking.DockPaneStripGradient dockPaneStripGradient1 = new WeifenLuo.WinFormsUI.Docking.DockPaneStripGradient();
            WeifenLuo.WinFormsUI.Docking.TabGradient tabGradient2 = new WeifenLuo.WinFormsUI.Docking.TabGradient();
            WeifenLuo.WinFormsUI.Docking.DockPanelGradient dockPanelGradient5 = new WeifenLuo.WinFormsUI.Docking.DockPanelGradient();
            WeifenLuo.WinFormsUI.Docking.TabGradient tabGradient3 = new WeifenLuo.WinFormsUI.Docking.TabGradient();
            WeifenLuo.WinFormsUI.Docking.DockPaneStripToolWindowGradient dockPaneStripToolWindowGradient1 = new WeifenLuo.WinFormsUI.Docking.DockPaneStripToolWindowGradient();
            WeifenLuo.WinFormsUI.Docking.TabGradient tabGradient4 = new WeifenLuo.WinFormsUI.Docking.TabGradient();
            WeifenLuo.WinFormsUI.Docking.TabGradient tabGradient5 = new WeifenLuo.WinFormsUI.Docking.TabGradient();
            WeifenLuo.WinFormsUI.Docking.DockPanelGradient dockPanelGradient6 = new WeifenLuo.WinFormsUI.Docking.DockPanelGradient();
            WeifenLuo.WinFormsUI.Docking.TabGradient tabGradient6 = new WeifenLuo.WinFormsUI.Docking.TabGradient();
            WeifenLuo.WinFormsUI.Docking.TabGradient tabGradient7 = new WeifenLuo.WinFormsUI.Docking.TabGradient();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            this._TableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this._DockPanel = new WeifenLuo.WinFormsUI.Docking.DockPanel();
            this._ContractsGrid = new System.Windows.Forms.DataGridView();
            this._colContractID = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this._colDescription = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this._colLocation = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this._colProjectNumber = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this._colLettingDate = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this._OpenButton = new System.Windows.Forms.Button();
            this._TableLayoutPanelFilterMain = new System.Windows.Forms.TableLayoutPanel();
            this._LabelFilter = new System.Windows.Forms.Label();
            this._TableLayoutPanelFilter = new System.Windows.Forms.TableLayoutPanel();
            this._LabelYear = new System.Windows.Forms.Label();
            this._YearComboBox = new System.Windows.Forms.ComboBox();
            this._FilterBuilderButton = new System.Windows.Forms.Button();
            this._ClearFilterButton = new System.Windows.Forms.Button();
            this._LabelMonth = new System.Windows.Forms.Label();
            this._MonthComboBox = new System.Windows.Forms.ComboBox();
            this._CriteriaTextBox = new System.Windows.Forms.TextBox();
            this._DividerPanel = new System.Windows.Forms.Panel();
            this._SearchTextBox = new DALRINOR.WinForms.Controls.SearchTextBox();
            this._CheckForUpdatesLinkLabel = new System.Windows.Forms.LinkLabel();
            this._ShowHideFilterButton = new System.Windows.Forms.Button();
            this._FilteredContractsLabel = new System.Windows.Forms.Label();
            this._ShowHideListButton = new System.Windows.Forms.Button();
            this._ToolTip = new System.Windows.Forms.ToolTip(this.components);
            this._TableLayoutPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this._ContractsGrid)).BeginInit();
            this._TableLayoutPanelFilterMain.SuspendLayout();
            this._TableLayoutPanelFilter.SuspendLayout();
            this.SuspendLayout();
            // 
            // _TableLayoutPanel
            // 
            this._TableLayoutPanel.ColumnCount = 2;
            this._TableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this._TableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this._TableLayoutPanel.Controls.Add(this._DockPanel, 0, 5);
            this._TableLayoutPanel.Controls.Add(this._ContractsGrid, 0, 1);
            this._TableLayoutPanel.Controls.Add(this._ShowHideFilterButton, 1, 0);
            this._TableLayoutPanel.Controls.Add(this._OpenButton, 1, 1);
            this._TableLayoutPanel.Controls.Add(this._TableLayoutPanelFilterMain, 0, 0);
            this._TableLayoutPanel.Controls.Add(this._FilteredContractsLabel, 0, 4);
            this._TableLayoutPanel.Controls.Add(this._ShowHideListButton, 1, 2);
            this._TableLayoutPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this._TableLayoutPanel.Location = new System.Drawing.Point(0, 0);
            this._TableLayoutPanel.Name = "_TableLayoutPanel";
            this._TableLayoutPanel.RowCount = 6;
            this._TableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this._TableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this._TableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this._TableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 30F));
            this._TableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this._TableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 70F));
            this._TableLayoutPanel.Size = new System.Drawing.Size(1099, 747);
            this._TableLayoutPanel.TabIndex = 0;
            // 
            // _DockPanel
            // 
            this._TableLayoutPanel.SetColumnSpan(this._DockPanel, 2);
            this._DockPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this._DockPanel.DockBackColor = System.Drawing.SystemColors.ControlDarkDark;
            this._DockPanel.DockLeftPortion = 0.5D;
            this._DockPanel.DockRightPortion = 0.5D;
            this._DockPanel.DocumentStyle = WeifenLuo.WinFormsUI.Docking.DocumentStyle.DockingWindow;
            this._DockPanel.Location = new System.Drawing.Point(3, 432);
            this._DockPanel.Name = "_DockPanel";
            this._DockPanel.ShowDocumentIcon = true;
            this._DockPanel.Size = new System.Drawing.Size(1093, 312);
            dockPanelGradient1.EndColor = System.Drawing.SystemColors.ControlLight;
            dockPanelGradient1.StartColor = System.Drawing.SystemColors.ControlLight;
            autoHideStripSkin1.DockStripGradient = dockPanelGradient1;
            tabGradient1.EndColor = System.Drawing.SystemColors.Control;
            tabGradient1.StartColor = System.Drawing.SystemColors.Control;
            tabGradient1.TextColor = System.Drawing.SystemColors.ControlDarkDark;
            autoHideStripSkin1.TabGradient = tabGradient1;
            autoHideStripSkin1.TextFont = new System.Drawing.Font("Segoe UI", 9F);
            dockPanelSkin1.AutoHideStripSkin = autoHideStripSkin1;
            tabGradient2.EndColor = System.Drawing.SystemColors.ControlLightLight;
            tabGradient2.StartColor = System.Drawing.SystemColors.ControlLightLight;
            tabGradient2.TextColor = System.Drawing.SystemColors.ControlText;
            dockPaneStripGradient1.ActiveTabGradient = tabGradient2;
            dockPanelGradient5.EndColor = System.Drawing.SystemColors.Control;
            dockPanelGradient5.StartColor = System.Drawing.SystemColors.Control;
            dockPaneStripGradient1.DockStripGradient = dockPanelGradient5;
            tabGradient3.EndColor = System.Drawing.SystemColors.ControlLight;
            tabGradient3.StartColor = System.Drawing.SystemColors.ControlLight;
            tabGradient3.TextColor = System.Drawing.SystemColors.ControlText;
            dockPaneStripGradient1.InactiveTabGradient = tabGradient3;
            dockPaneStripSkin1.DocumentGradient = dockPaneStripGradient1;
            dockPaneStripSkin1.TextFont = new System.Drawing.Font("Segoe UI", 9F);
            tabGradient4.EndColor = System.Drawing.SystemColors.ActiveCaption;
            tabGradient4.LinearGradientMode = System.Drawing.Drawing2D.LinearGradientMode.Vertical;
            tabGradient4.StartColor = System.Drawing.SystemColors.GradientActiveCaption;
            tabGradient4.TextColor = System.Drawing.SystemColors.ActiveCaptionText;
            dockPaneStripToolWindowGradient1.ActiveCaptionGradient = tabGradient4;
            tabGradient5.EndColor = System.Drawing.SystemColors.Control;
            tabGradient5.StartColor = System.Drawing.SystemColors.Control;
            tabGradient5.TextColor = System.Drawing.SystemColors.ControlText;
            dockPaneStripToolWindowGradient1.ActiveTabGradient = tabGradient5;
            dockPanelGradient6.EndColor = System.Drawing.SystemColors.ControlLight;
            dockPanelGradient6.StartColor = System.Drawing.SystemColors.ControlLight;
            dockPaneStripToolWindowGradient1.DockStripGradient = dockPanelGradient6;
            tabGradient6.EndColor = System.Drawing.SystemColors.GradientInactiveCaption;
            tabGradient6.LinearGradientMode = System.Drawing.Drawing2D.LinearGradientMode.Vertical;
            tabGradient6.StartColor = System.Drawing.SystemColors.GradientInactiveCaption;
            tabGradient6.TextColor = System.Drawing.SystemColors.ControlText;
            dockPaneStripToolWindowGradient1.InactiveCaptionGradient = tabGradient6;
            tabGradient7.EndColor = System.Drawing.Color.Transparent;
            tabGradient7.StartColor = System.Drawing.Color.Transparent;
            tabGradient7.TextColor = System.Drawing.SystemColors.ControlDarkDark;
            dockPaneStripToolWindowGradient1.InactiveTabGradient = tabGradient7;
            dockPaneStripSkin1.ToolWindowGradient = dockPaneStripToolWindowGradient1;
            dockPanelSkin1.DockPaneStripSkin = dockPaneStripSkin1;
            this._DockPanel.TabIndex = 6;
            // 
            // _ContractsGrid
            // 
            this._ContractsGrid.AllowUserToAddRows = false;
            this._ContractsGrid.AllowUserToDeleteRows = false;
            this._ContractsGrid.AllowUserToResizeRows = false;
            this._ContractsGrid.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.DisplayedCells;
            this._ContractsGrid.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            this._ContractsGrid.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this._colContractID,
            this._colDescription,
            this._colLocation,
            this._colProjectNumber,
            this._colLettingDate});
            this._ContractsGrid.Dock = System.Windows.Forms.DockStyle.Fill;
            this._ContractsGrid.EditMode = System.Windows.Forms.DataGridViewEditMode.EditProgrammatically;
            this._ContractsGrid.Location = new System.Drawing.Point(3, 216);
            this._ContractsGrid.Name = "_ContractsGrid";
            this._ContractsGrid.ReadOnly = true;
            this._ContractsGrid.RowHeadersVisible = false;
            this._TableLayoutPanel.SetRowSpan(this._ContractsGrid, 3);
            this._ContractsGrid.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this._ContractsGrid.Size = new System.Drawing.Size(1063, 190);
            this._ContractsGrid.TabIndex = 0;
            this._ContractsGrid.DoubleClick += new System.EventHandler(this._OpenButton_Click);
            // 
            // _colContractID
            // 
            this._colContractID.DataPropertyName = "ContractID";
            this._colContractID.HeaderText = "Contract ID";
            this._colContractID.Name = "_colContractID";
            this._colContractID.ReadOnly = true;
            this._colContractID.Width = 86;
            // 
            // _colDescription
            // 
            this._colDescription.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this._colDescription.DataPropertyName = "Description";
            this._colDescription.HeaderText = "Description";
            this._colDescription.Name = "_colDescription";
            this._colDescription.ReadOnly = true;
            // 
            // _colLocation
            // 
            this._colLocation.DataPropertyName = "Location";
            this._colLocation.HeaderText = "Location";
            this._colLocation.Name = "_colLocation";
            this._colLocation.ReadOnly = true;
            this._colLocation.Width = 73;
            // 
            // _colProjectNumber
            // 
            this._colProjectNumber.DataPropertyName = "ProjectNumberAll";
            this._colProjectNumber.HeaderText = "Project Number(s)";
            this._colProjectNumber.Name = "_colProjectNumber";
            this._colProjectNumber.ReadOnly = true;
            this._colProjectNumber.Width = 116;
            // 
            // _colLettingDate
            // 
            this._colLettingDate.DataPropertyName = "LettingDate";
            dataGridViewCellStyle1.Format = "d";
            dataGridViewCellStyle1.NullValue = null;
            this._colLettingDate.DefaultCellStyle = dataGridViewCellStyle1;
            this._colLettingDate.HeaderText = "Letting Date";
            this._colLettingDate.Name = "_colLettingDate";
            this._colLettingDate.ReadOnly = true;
            this._colLettingDate.Width = 90;
            // 
            // _OpenButton
            // 
            this._OpenButton.AutoSize = true;
            this._OpenButton.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this._OpenButton.Image = global::VELVATEC.ZENMEDOR.Core.Properties.Resources.openfolderHS;
            this._OpenButton.Location = new System.Drawing.Point(1072, 216);
            this._OpenButton.Name = "_OpenButton";
            this._OpenButton.Padding = new System.Windows.Forms.Padding(1);
            this._OpenButton.Size = new System.Drawing.Size(24, 24);
            this._OpenButton.TabIndex = 1;
            this._OpenButton.UseVisualStyleBackColor = true;
            this._OpenButton.Click += new System.EventHandler(this._OpenButton_Click);
            // 
            // _TableLayoutPanelFilterMain
            // 
            this._TableLayoutPanelFilterMain.AutoSize = true;
            this._TableLayoutPanelFilterMain.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this._TableLayoutPanelFilterMain.BackColor = System.Drawing.SystemColors.ActiveCaption;
            this._TableLayoutPanelFilterMain.ColumnCount = 1;
            this._TableLayoutPanelFilterMain.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 66.66666F));
            this._TableLayoutPanelFilterMain.Controls.Add(this._LabelFilter, 0, 0);
            this._TableLayoutPanelFilterMain.Controls.Add(this._TableLayoutPanelFilter, 0, 1);
            this._TableLayoutPanelFilterMain.Dock = System.Windows.Forms.DockStyle.Fill;
            this._TableLayoutPanelFilterMain.Location = new System.Drawing.Point(3, 3);
            this._TableLayoutPanelFilterMain.Name = "_TableLayoutPanelFilterMain";
            this._TableLayoutPanelFilterMain.RowCount = 2;
            this._TableLayoutPanelFilterMain.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this._TableLayoutPanelFilterMain.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this._TableLayoutPanelFilterMain.Size = new System.Drawing.Size(1063, 207);
            this._TableLayoutPanelFilterMain.TabIndex = 7;
            // 
            // _LabelFilter
            // 
            this._LabelFilter.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this._LabelFilter.AutoSize = true;
            this._LabelFilter.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._LabelFilter.ForeColor = System.Drawing.SystemColors.ActiveCaptionText;
            this._LabelFilter.Location = new System.Drawing.Point(3, 0);
            this._LabelFilter.Name = "_LabelFilter";
            this._LabelFilter.Size = new System.Drawing.Size(39, 13);
            this._LabelFilter.TabIndex = 0;
            this._LabelFilter.Text = "Filter:";
            // 
            // _TableLayoutPanelFilter
            // 
            this._TableLayoutPanelFilter.AutoSize = true;
            this._TableLayoutPanelFilter.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this._TableLayoutPanelFilter.BackColor = System.Drawing.SystemColors.Control;
            this._TableLayoutPanelFilter.ColumnCount = 5;
            this._TableLayoutPanelFilter.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this._TableLayoutPanelFilter.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this._TableLayoutPanelFilter.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this._TableLayoutPanelFilter.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this._TableLayoutPanelFilter.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 16.66667F));
            this._TableLayoutPanelFilter.Controls.Add(this._LabelYear, 0, 0);
            this._TableLayoutPanelFilter.Controls.Add(this._YearComboBox, 1, 0);
            this._TableLayoutPanelFilter.Controls.Add(this._FilterBuilderButton, 2, 0);
            this._TableLayoutPanelFilter.Controls.Add(this._ClearFilterButton, 3, 0);
            this._TableLayoutPanelFilter.Controls.Add(this._LabelMonth, 0, 1);
            this._TableLayoutPanelFilter.Controls.Add(this._MonthComboBox, 1, 1);
            this._TableLayoutPanelFilter.Controls.Add(this._CriteriaTextBox, 2, 1);
            this._TableLayoutPanelFilter.Controls.Add(this._DividerPanel, 0, 2);
            this._TableLayoutPanelFilter.Controls.Add(this._SearchTextBox, 0, 3);
            this._TableLayoutPanelFilter.Controls.Add(this._CheckForUpdatesLinkLabel, 4, 0);
            this._TableLayoutPanelFilter.Dock = System.Windows.Forms.DockStyle.Fill;
            this._TableLayoutPanelFilter.Location = new System.Drawing.Point(3, 16);
            this._TableLayoutPanelFilter.Name = "_TableLayoutPanelFilter";
            this._TableLayoutPanelFilter.RowCount = 4;
            this._TableLayoutPanelFilter.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this._TableLayoutPanelFilter.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this._TableLayoutPanelFilter.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this._TableLayoutPanelFilter.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this._TableLayoutPanelFilter.Size = new System.Drawing.Size(1057, 188);
            this._TableLayoutPanelFilter.TabIndex = 1;
            // 
            // _LabelYear
            // 
            this._LabelYear.AutoSize = true;
            this._LabelYear.Location = new System.Drawing.Point(3, 0);
            this._LabelYear.Name = "_LabelYear";
            this._LabelYear.Size = new System.Drawing.Size(32, 13);
            this._LabelYear.TabIndex = 0;
            this._LabelYear.Text = "Year:";
            // 
            // _YearComboBox
            // 
            this._YearComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this._YearComboBox.FormattingEnabled = true;
            this._YearComboBox.Location = new System.Drawing.Point(41, 3);
            this._YearComboBox.Name = "_YearComboBox";
            this._YearComboBox.Size = new System.Drawing.Size(73, 21);
            this._YearComboBox.TabIndex = 1;
            this._YearComboBox.SelectedIndexChanged += new System.EventHandler(this._YearComboBox_SelectedIndexChanged);
            // 
            // _FilterBuilderButton
            // 
            this._FilterBuilderButton.AutoSize = true;
            this._FilterBuilderButton.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this._FilterBuilderButton.Image = global::VELVATEC.ZENMEDOR.Core.Properties.Resources.filter;
            this._FilterBuilderButton.Location = new System.Drawing.Point(173, 3);
            this._FilterBuilderButton.Name = "_FilterBuilderButton";
            this._FilterBuilderButton.Size = new System.Drawing.Size(120, 23);
            this._FilterBuilderButton.TabIndex = 2;
            this._FilterBuilderButton.Text = "Open/Create Filter";
            this._FilterBuilderButton.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this._FilterBuilderButton.UseVisualStyleBackColor = true;
            this._FilterBuilderButton.Click += new System.EventHandler(this._FilterBuilderButton_Click);
            // 
            // _ClearFilterButton
            // 
            this._ClearFilterButton.AutoSize = true;
            this._ClearFilterButton.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this._ClearFilterButton.Image = global::VELVATEC.ZENMEDOR.Core.Properties.Resources.clear;
            this._ClearFilterButton.Location = new System.Drawing.Point(299, 3);
            this._ClearFilterButton.Name = "_ClearFilterButton";
            this._ClearFilterButton.Size = new System.Drawing.Size(82, 23);
            this._ClearFilterButton.TabIndex = 3;
            this._ClearFilterButton.Text = "Clear Filter";
            this._ClearFilterButton.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this._ClearFilterButton.UseVisualStyleBackColor = true;
            this._ClearFilterButton.Click += new System.EventHandler(this._ClearFilterButton_Click);
            // 
            // _LabelMonth
            // 
            this._LabelMonth.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this._LabelMonth.AutoSize = true;
            this._LabelMonth.Location = new System.Drawing.Point(10, 29);
            this._LabelMonth.Name = "_LabelMonth";
            this._LabelMonth.Size = new System.Drawing.Size(25, 13);
            this._LabelMonth.TabIndex = 4;
            this._LabelMonth.Text = "Mo:";
            // 
            // _MonthComboBox
            // 
            this._MonthComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this._MonthComboBox.FormattingEnabled = true;
            this._MonthComboBox.Location = new System.Drawing.Point(41, 32);
            this._MonthComboBox.Name = "_MonthComboBox";
            this._MonthComboBox.Size = new System.Drawing.Size(55, 21);
            this._MonthComboBox.TabIndex = 5;
            this._MonthComboBox.SelectedIndexChanged += new System.EventHandler(this._MonthComboBox_SelectedIndexChanged);
            // 
            // _CriteriaTextBox
            // 
            this._TableLayoutPanelFilter.SetColumnSpan(this._CriteriaTextBox, 2);
            this._CriteriaTextBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this._CriteriaTextBox.Location = new System.Drawing.Point(173, 32);
            this._CriteriaTextBox.Multiline = true;
            this._CriteriaTextBox.Name = "_CriteriaTextBox";
            this._CriteriaTextBox.ReadOnly = true;
            this._CriteriaTextBox.Size = new System.Drawing.Size(410, 117);
            this._CriteriaTextBox.TabIndex = 6;
            this._CriteriaTextBox.Visible = false;
            // 
            // _DividerPanel
            // 
            this._DividerPanel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this._DividerPanel.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this._TableLayoutPanelFilter.SetColumnSpan(this._DividerPanel, 5);
            this._DividerPanel.Location = new System.Drawing.Point(3, 155);
            this._DividerPanel.Name = "_DividerPanel";
            this._DividerPanel.Size = new System.Drawing.Size(1051, 4);
            this._DividerPanel.TabIndex = 7;
            // 
            // _SearchTextBox
            // 
            this._TableLayoutPanelFilter.SetColumnSpan(this._SearchTextBox, 2);
            this._SearchTextBox.Location = new System.Drawing.Point(3, 165);
            this._SearchTextBox.Name = "_SearchTextBox";
            this._SearchTextBox.SearchPrompt = "Find Contract ID";
            this._SearchTextBox.Size = new System.Drawing.Size(164, 20);
            this._SearchTextBox.TabIndex = 8;
            this._SearchTextBox.Search += new System.EventHandler(this._SearchTextBox_Search);
            // 
            // _CheckForUpdatesLinkLabel
            // 
            this._CheckForUpdatesLinkLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Left));
            this._CheckForUpdatesLinkLabel.AutoSize = true;
            this._CheckForUpdatesLinkLabel.Location = new System.Drawing.Point(589, 8);
            this._CheckForUpdatesLinkLabel.Name = "_CheckForUpdatesLinkLabel";
            this._CheckForUpdatesLinkLabel.Size = new System.Drawing.Size(158, 13);
            this._CheckForUpdatesLinkLabel.TabIndex = 9;
            this._CheckForUpdatesLinkLabel.TabStop = true;
            this._CheckForUpdatesLinkLabel.Text = "Check for Bid Let Data Updates";
            this._CheckForUpdatesLinkLabel.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this._CheckForUpdatesLinkLabel_LinkClicked);
            // 
            // _ShowHideFilterButton
            // 
            this._ShowHideFilterButton.AutoSize = true;
            this._ShowHideFilterButton.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this._ShowHideFilterButton.Image = global::VELVATEC.ZENMEDOR.Core.Properties.Resources.application_get;
            this._ShowHideFilterButton.Location = new System.Drawing.Point(1072, 3);
            this._ShowHideFilterButton.Name = "_ShowHideFilterButton";
            this._ShowHideFilterButton.Size = new System.Drawing.Size(22, 22);
            this._ShowHideFilterButton.TabIndex = 2;
            this._ToolTip.SetToolTip(this._ShowHideFilterButton, "Click to show or hide the Filter box.");
            this._ShowHideFilterButton.UseVisualStyleBackColor = true;
            this._ShowHideFilterButton.Click += new System.EventHandler(this._ShowHideFilterButton_Click);
            // 
            // _FilteredContractsLabel
            // 
            this._FilteredContractsLabel.AutoSize = true;
            this._FilteredContractsLabel.Location = new System.Drawing.Point(3, 409);
            this._FilteredContractsLabel.Name = "_FilteredContractsLabel";
            this._FilteredContractsLabel.Size = new System.Drawing.Size(95, 13);
            this._FilteredContractsLabel.TabIndex = 8;
            this._FilteredContractsLabel.Text = "Filtered Contracts: ";
            // 
            // _ShowHideListButton
            // 
            this._ShowHideListButton.AutoSize = true;
            this._ShowHideListButton.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this._ShowHideListButton.Image = global::VELVATEC.ZENMEDOR.Core.Properties.Resources.application_get;
            this._ShowHideListButton.Location = new System.Drawing.Point(1072, 246);
            this._ShowHideListButton.Name = "_ShowHideListButton";
            this._ShowHideListButton.Padding = new System.Windows.Forms.Padding(1);
            this._ShowHideListButton.Size = new System.Drawing.Size(24, 24);
            this._ShowHideListButton.TabIndex = 9;
            this._ToolTip.SetToolTip(this._ShowHideListButton, "Click to show or hide the list of Contracts.");
            this._ShowHideListButton.UseVisualStyleBackColor = true;
            this._ShowHideListButton.Click += new System.EventHandler(this._ShowHideListButton_Click);
            // 
            // BidLettingDockParentForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1099, 747);
            this.Controls.Add(this._TableLayoutPanel);
            this.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Icon = global::VELVATEC.ZENMEDOR.Core.Properties.Resources.application_view_detail_icon;
            this.MinimizeBox = false;
            this.Name = "BidLettingDockParentForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Filtered JALLETEC Bid Let Contracts";
            this.Load += new System.EventHandler(this.Form_Load);
            this.Shown += new System.EventHandler(this.Form_Shown);
            this._TableLayoutPanel.ResumeLayout(false);
            this._TableLayoutPanel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this._ContractsGrid)).EndInit();
            this._TableLayoutPanelFilterMain.ResumeLayout(false);
            this._TableLayoutPanelFilterMain.PerformLayout();
            this._TableLayoutPanelFilter.ResumeLayout(false);
            this._TableLayoutPanelFilter.PerformLayout();
            this.ResumeLayout(false);

        }
        #endregion

    }
}
