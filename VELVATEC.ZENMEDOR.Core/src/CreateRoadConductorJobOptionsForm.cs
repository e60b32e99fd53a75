/*
 * Runs a modal dialog where the user picks an awarded bidder from the contract's bidder ranking,
 * chooses which of the contract's projects to include, and sets start and end dates. GetOptions
 * creates the form, shows it, and copies the fields that ValidateOptions filled into its out
 * parameters. Form_Load fills both grids and sets the dates. The projects tab is removed when the
 * contract has one project or none. Pressing OK runs ValidateOptions, which closes the dialog only
 * when every check passes. A bidder row with an empty ID stands for the engineer's estimate, and
 * choosing it makes the user pick a vendor by hand.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;

using DALRINOR.Common.Extensions;
using DALRINOR.Common.Extensions.PCL;
using DALRINOR.Common.Utils;

using C1.Win.C1SuperTooltip;
using DALRINOR.WinForms.Controls;

namespace VELVATEC.ZENMEDOR.Core
{
    /// <summary>
    /// Form to select options to pass to the creation of a new Road Conductor job.
    /// </summary>
    public partial class CreateRoadConductorJobOptionsForm : ZENMEDORBaseForm
    {
        /// <summary>
        /// Sorted view of the bidder ranking table that is bound to the bidders grid.
        /// </summary>
        private DataView _DataView;
        private Contract _Contract;
        /// <summary>
        /// Created only when the contract has more than one project and stays null otherwise;
        /// ValidateOptions reads it only under that same condition.
        /// </summary>
        private DataTable _ProjectsTable;

        /// <summary>
        /// These result fields are written by ValidateOptions and read back by GetOptions once the
        /// dialog returns OK.
        /// </summary>
        private string _SelectedBidderID;
        private string _PrimeContractor;

        /// <summary>
        /// IDs of project rows whose Selected box is unchecked; the list is empty when there is
        /// only one project.
        /// </summary>
        private List<Int32> _ExcludedProjectIDs;

        /// <summary>
        /// Set to true only when the estimate row was chosen and a vendor was then picked by hand.
        /// </summary>
        private bool _FromEstimate;

        #region Constructors

        /// <summary>
        /// Shows the form and returns the options selected by the user.
        /// </summary>
        /// <returns>True if the user confirmed the options; False if cancelled.</returns>
        public static Boolean GetOptions(Contract contract,
            out Boolean fromEstimate,
            out String bidderID, out String primeContractor,
            out List<Int32> excludedProjectIDs,
            out DateTime startDate, out DateTime endDate)
        {
            // The out values get defaults first, so a cancelled dialog returns false with empty
            // values.
            bidderID = String.Empty;
            primeContractor = String.Empty;
            excludedProjectIDs = new List<int>();
            fromEstimate = false;

            startDate = DateTime.MinValue;
            endDate = DateTime.MinValue;

            using (var form = new CreateRoadConductorJobOptionsForm(contract))
            {
                // Only the OK handler sets DialogResult to OK, and closing the window or pressing
                // Cancel gives Cancel.
                if (form.ShowDialog() == DialogResult.Cancel)
                {
                    return false;
                }

                // The fields are read inside the using block, before the form is disposed.
                bidderID = form._SelectedBidderID;
                primeContractor = form._PrimeContractor;
                excludedProjectIDs = form._ExcludedProjectIDs;
                fromEstimate = form._FromEstimate;
                // Taking .Date drops the time of day, since Form_Load sets both pickers to
                // DateTime.Now.
                startDate = form._StartDateDTP.Value.Date;
                endDate = form._EndDateDTP.Value.Date;
            }

            return true;
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        private CreateRoadConductorJobOptionsForm(Contract contract)
        {
            InitializeComponent();

            _Contract = contract;

            // With column generation off, only the designer columns bound by DataPropertyName are
            // shown, so the hidden ID column never appears.
            _BiddersGrid.AutoGenerateColumns = false;
            _ProjectsGrid.AutoGenerateColumns = false;

            _BiddersGrid.SetDataGridViewDefaults();
            _ProjectsGrid.SetDataGridViewDefaults();
        }

        #endregion

        #region Event Handlers

        private void Form_Load(object sender, EventArgs e)
        {
            try
            {
                // If either call throws, the bidder grid and the OK button are disabled, so the
                // user can only cancel. A failure in the bidders grid also skips filling the
                // projects grid.
                PopulateBiddersGrid();
                PopulateProjectsGrid();

                _StartDateDTP.Value = DateTime.Now;
                _EndDateDTP.Value = DateTime.Now;
            }
            catch (Exception ex)
            {
                CommonUtils.DisplayException(ex, this);

                _BiddersGrid.Enabled = false;
                _OKButton.Enabled = false;
            }
        }

        private void _OKButton_Click(object sender, EventArgs e)
        {
            try
            {
                // When validation fails, the dialog stays open so the user can correct the
                // choices.
                if (ValidateOptions())
                {
                    DialogResult = DialogResult.OK;
                    Close();
                }
            }
            catch (Exception ex)
            {
                CommonUtils.DisplayException(ex, this);
            }
        }

        private void _ProjectsGrid_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            try
            {
                // The grid is read-only and edited only in code, so a click on the checkbox column
                // is the only way a project's selection changes.
                if (e.ColumnIndex != _GridColSelected.Index)
                {
                    return;
                }

                DataRowView view = _ProjectsGrid.Rows[e.RowIndex].DataBoundItem as DataRowView;
                if (view == null)
                {
                    return;
                }

                // Flips the Selected value in the bound DataTable, which is where ValidateOptions
                // later reads the exclusions.
                view["Selected"] = !((Boolean)view["Selected"]);
            }
            catch (Exception ex)
            {
                CommonUtils.DisplayException(ex, this);
            }
        }

        #endregion

        #region Helper Methods

        private void PopulateBiddersGrid()
        {
            try
            {
                // The comparer sorts rows with an empty ID (the estimate row) last and the rest by
                // ascending Total. For example, totals 120 and 100 plus an estimate row sort as
                // 100, 120, estimate.
                _DataView = _Contract.GetBidderRankingTable().ApplyCustomSort((row1, row2) =>
                    {
                        if (String.IsNullOrEmpty(row1["ID"].ToSafeString()))
                        {
                            return 1;
                        }

                        if (String.IsNullOrEmpty(row2["ID"].ToSafeString()))
                        {
                            return -1;
                        }

                        return ((Decimal)row1["Total"]).CompareTo((Decimal)row2["Total"]);
                    });

                _BiddersGrid.DataSource = _DataView;
            }
            catch (Exception ex)
            {
                throw new CoreException("Exception populating bidders grid.", ex);
            }
        }

        private void PopulateProjectsGrid()
        {
            try
            {
                //  If we have only one project, remove this tab.
                //
                if (_Contract.Projects.Count <= 1)
                {
                    // Returning here leaves _ProjectsTable null, and ValidateOptions then reports
                    // no exclusions.
                    _TabControl.TabPages.Remove(_TabPageProjects);
                    return;
                }

                //  Create a table and populate the project grid.
                //
                _ProjectsTable = new DataTable();
                _ProjectsTable.Columns.Add(new DataColumn("Selected", typeof(Boolean)));
                _ProjectsTable.Columns.Add(new DataColumn("ProjectName", typeof(String)));
                // ID is not shown in the grid but is read when the list of excluded projects is
                // built.
                _ProjectsTable.Columns.Add(new DataColumn("ID", typeof(Int32)));

                // Rows are listed in ProjectNumber order.
                foreach (Project project in _Contract.Projects
                                                       .Select(p => p)
                                                       .OrderBy(p => p.ProjectNumber))
                {
                    DataRow row = _ProjectsTable.NewRow();
                    // Every project starts checked, so nothing is excluded unless the user
                    // unchecks it.
                    row["Selected"] = true;
                    row["ProjectName"] = project.ProjectNumberWithLocation;
                    row["ID"] = project.ID;

                    _ProjectsTable.Rows.Add(row);
                }

                _ProjectsGrid.DataSource = _ProjectsTable;
            }
            catch (Exception ex)
            {
                throw new CoreException("Exception populating projects grid.", ex);
            }
        }

        /// <summary>
        /// Validates the options selected on the form.
        /// </summary>
        /// <returns>True if all options are valid; False otherwise.</returns>
        private Boolean ValidateOptions()
        {
            //  default out variables
            //
            _SelectedBidderID = String.Empty;
            // These are reset on each OK click so a rejected earlier attempt leaves no stale
            // bidder or estimate flag.
            _PrimeContractor = String.Empty;
            _FromEstimate = false;

            //  make sure someone has been selected
            //
            if (_BiddersGrid.CurrentRow == null)
            {
                // With no current row, the method returns false without showing a message.
                return false;
            }

            DataRowView bidderRow = _BiddersGrid.CurrentRow.DataBoundItem as DataRowView;
            if (bidderRow == null)
            {
                return false;
            }

            //  Check that start date is not after the end date.
            //
            if (_StartDateDTP.Value.Date > _EndDateDTP.Value.Date)
            {
                MessageBox.Show(this, "End date cannot be prior to the job start date.", "Invalid Dates",
                    MessageBoxButtons.OK, MessageBoxIcon.Stop);
                return false;
            }

            //  Empty ID means "engineers's estimate"
            //
            String id = bidderRow["ID"].ToSafeString();
            // An empty ID marks the estimate row, which the sort placed last.
            if (String.IsNullOrEmpty(id))
            {
                if (MessageBox.Show(this, "Since you are using the Engineer's Estimate prices" + Environment.NewLine +
                        "for this job, you must select the Primary Contractor manually.",
                        "Select Primary Contractor", MessageBoxButtons.OKCancel,
                        MessageBoxIcon.Information) == DialogResult.Cancel)
                {
                    // Choosing Cancel at this prompt keeps the options dialog open rather than
                    // cancelling it.
                    return false;
                }
                else
                {
                    //  Note that we're using E. Estimates and
                    //    ask the user to select a Vendor.
                    //
                    Vendor vendor = VendorListForm.Select(this);
                    if (vendor == null)
                    {
                        // If no vendor is chosen, validation fails and the dialog stays open.
                        return false;
                    }
                    _SelectedBidderID = vendor.ID;
                    _PrimeContractor = vendor.Name;

                    _FromEstimate = true;
                }
            }
            else
            {
                _SelectedBidderID = id;
                // For a real bidder, the prime contractor is the Name from the ranking row.
                _PrimeContractor = bidderRow["Name"].ToString();

            }

            //  Check the Projects to see if we have any excluded ones.
            //
            if (_Contract.Projects.Count > 1)
            {
                // This uses the same count condition as PopulateProjectsGrid, so the table exists
                // here.
                _ExcludedProjectIDs = _ProjectsTable.AsEnumerable()
                    .Where(r => !(Boolean)r["Selected"])
                    .Select(r => (Int32)r["ID"])
                    .ToList<Int32>();

                // When every project is unchecked, for example 3 unchecked out of 3, the check
                // rejects the options and switches to the projects tab.
                if (_ExcludedProjectIDs.Count == _Contract.Projects.Count)
                {
                    _TabControl.SelectTab(_TabPageProjects);

                    MessageBox.Show(this, "You must select at least one Project for the Job.", "Projects to Include",
                        MessageBoxButtons.OK, MessageBoxIcon.Stop);

                    return false;
                }
            }
            else
            {
                _ExcludedProjectIDs = new List<int>();
            }
         
            return true;
        }

        #endregion
    }
}
