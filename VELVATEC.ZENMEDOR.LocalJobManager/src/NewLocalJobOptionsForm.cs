using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;

using VELVATEC.ZENMEDOR.Core;

using DALRINOR.Common.Extensions.PCL;
using DALRINOR.Common.Utils;
using DALRINOR.WinForms.Controls;

namespace VELVATEC.ZENMEDOR.LocalJobManager
{
	/// <summary>
	/// This dialog is used to display the bidder selection options
	/// for a local job.
	/// </summary>
	public partial class NewLocalJobOptionsForm : ZENMEDORBaseForm
	{
		#region Private Data Members

		private DataView _DataView;
		private Contract _Contract;
		private DataTable _ProjectsTable;

		private string _SelectedBidderID;
		private string _AwardedVendorID;
		private List<int> _ExcludedProjectIDs;

		#endregion

		#region Public Static Methods

		/// <summary>
		/// Gets the User defined options.
		/// </summary>
		/// <param name="contract">Current contract in context.</param>
		/// <param name="bidderID">Currenty selected bidderID.</param>
		/// <param name="awardedVendorID">Manually selected vendor if no bidder is selected.</param>
		/// <param name="excludedProjectIDs">The list of projects to exclude from the new job.</param>
		/// <returns>True if the job options can be used, false otherwise.</returns>
		public static bool GetOptions(
			Contract contract,
			out string bidderID,
			out string awardedVendorID,
			out List<int> excludedProjectIDs)
		{
			bidderID = string.Empty;
			awardedVendorID = string.Empty;
			excludedProjectIDs = new List<int>();

			using(NewLocalJobOptionsForm form = new NewLocalJobOptionsForm(contract))
			{
				// Closing the window by any route other than OK counts as cancel here. The out
				// values stay empty.
				if(form.ShowDialog() == DialogResult.Cancel)
				{
					return false;
				}

				bidderID = form._SelectedBidderID;
				awardedVendorID = form._AwardedVendorID;
				excludedProjectIDs = form._ExcludedProjectIDs;
			}

			return true;
		}

		#endregion

		#region Constructor

		private NewLocalJobOptionsForm(Contract contract)
		{
			InitializeComponent();

			_Contract = contract;

			_BiddersGrid.AutoGenerateColumns = false;
			_ProjectsGrid.AutoGenerateColumns = false;

			Utilities.SetDataGridViewDefaults(_BiddersGrid);
			Utilities.SetDataGridViewDefaults(_ProjectsGrid);

		}

		#endregion

		#region Private Methods

		#region Event Handlers

		private void Form_Load(object sender, EventArgs e)
		{
			try
			{
				//Populate the grid with the bidders
				PopulateBiddersGrid();

				//Populate the projects grid
				PopulateProjectsGrid();
			}
			catch(Exception ex)
			{
				CommonUtils.DisplayException(ex, this);
				// When loading fails, the dialog can only be cancelled.
				_BiddersGrid.Enabled = false;
				_OKButton.Enabled = false;
			}
		}

		private void _OKButton_Click(object sender, EventArgs e)
		{
			try
			{
				if(ValidateOptions())
				{
					// The dialog stays open when validation fails, so the user can correct the
					// choices.
					DialogResult = DialogResult.OK;
					Close();
				}
			}
			catch(Exception ex)
			{
				CommonUtils.DisplayException(ex, this);
			}
		}

		private void _ProjectsGrid_CellClick(object sender, DataGridViewCellEventArgs e)
		{
			try
			{
				// Clicks on the header row (index -1) and on other columns are ignored.
				if(e.ColumnIndex != _GridColSelected.Index || e.RowIndex < 0)
				{
					return;
				}

				DataRowView rowView = _ProjectsGrid.Rows[e.RowIndex].DataBoundItem as
					DataRowView;

				if(rowView == null)
				{
					return;
				}

				// Here the toggle is written straight to the bound row, because the grid is
				// read-only and only edited from code. It does not go through cell editing.
				rowView["Selected"] = !((bool)rowView["Selected"]);
			}
			catch(Exception ex)
			{
				CommonUtils.DisplayException(ex, this);
			}
		}

		#endregion

		/// <summary>
		/// Populates the grid with the bidders and their totals.
		/// </summary>
		private void PopulateBiddersGrid()
		{
			try
			{
				// Sort order: bidders with an empty ID (the Engineer's Estimate row) always go
				// last, and the rest run cheapest first. So for totals 120, 95 and EE, the order
				// is 95, 120, EE. If two rows both have an empty ID, the comparer returns 1
				// whichever way round they are passed.
				_DataView = _Contract.GetBidderRankingTable().ApplyCustomSort((row1, row2) =>
					{
						// Put EE always at the end
						if(row1["ID"].ToSafeString().IsNullOrEmpty())
						{
							return 1;
						}

						if(row2["ID"].ToSafeString().IsNullOrEmpty())
						{
							return -1;
						}

						// Both the unboxing casts throw if Total is DBNull or is not a decimal.
						// Form_Load then disables the grid and the OK button.
						return ((decimal)row1["Total"]).CompareTo((decimal)row2["Total"]);
					});

				_BiddersGrid.DataSource = _DataView;
			}
			catch(Exception ex)
			{
				throw new CoreException("Exception populating bidders grid.", ex);
			}
		}

		/// <summary>
		/// Populates the projects grid.
		/// </summary>
		private void PopulateProjectsGrid()
		{
			try
			{
				// If there is only one project in the contract, no need to
				// display the project selection options.
				if(_Contract.Projects.Count <= 1)
				{
					// With a single project there is nothing to choose from. ValidateOptions then
					// returns an empty exclusion list.
					_TabControl.TabPages.Remove( _TabPageProjects );
					return;
				}

				_ProjectsTable = new DataTable();
				_ProjectsTable.Columns.Add(new DataColumn("Selected", typeof(bool)));
				_ProjectsTable.Columns.Add(new DataColumn("ProjectName", typeof(string)));
				_ProjectsTable.Columns.Add(new DataColumn("ID", typeof(int)));

				// Projects are listed in project-number order, and all start out included.
				foreach(var project in _Contract.Projects.Select(p => p).OrderBy(p => p.ProjectNumber))
				{
					var newRow = _ProjectsTable.NewRow();
					newRow["Selected"] = true;
					newRow["ProjectName"] = project.ProjectNumberWithLocation;
					newRow["ID"] = project.ID;

					_ProjectsTable.Rows.Add(newRow);
				}

				_ProjectsGrid.DataSource = _ProjectsTable;


			}
			catch(Exception ex)
			{
				throw new CoreException("Exception populating projects grid.", ex);
			}
		}

		/// <summary>
		/// Validates the currently selected options.
		/// </summary>
		private bool ValidateOptions()
		{
			// These are cleared on every attempt so that a value picked earlier, and then
			// cancelled or switched, never leaks into the result. Only one of the two ends up set
			// when the method returns true.
			_SelectedBidderID = string.Empty;
			_AwardedVendorID = string.Empty;

			if(_BiddersGrid.CurrentRow == null)
			{
				return false;
			}

			DataRowView rowView = _BiddersGrid.CurrentRow.DataBoundItem as DataRowView;

			if(rowView == null)
			{
				return false;
			}

			// An empty ID marks the Engineer's Estimate row. A non-empty ID is a real bidder and
			// goes straight to _SelectedBidderID.
			string id = rowView["ID"].ToSafeString();

			if(id.IsNullOrEmpty())
			{
				if(MessageBox.Show(
					this,
					"Since you are using the Engineer's Estimate prices" + Environment.NewLine +
					"for this job, you must select the Primary Contractor manually.",
					"Select Primary Contractor",
					MessageBoxButtons.OKCancel,
					MessageBoxIcon.Information) == DialogResult.Cancel)
				{
					return false;
				}

				// Invoke the vendor selection dialog to pick the awarded vendor since no bidder
				// was selected.
				Vendor vendor = VendorListForm.Select(this);

				if(vendor == null)
				{
					// User cancelled.
					return false;
				}

				_AwardedVendorID = vendor.ID;
			}
			else
			{
				_SelectedBidderID = id;
			}

			// If there is only one project in the contract, no need to
			// display the project selection options.
			if(_Contract.Projects.Count > 1)
			{
				// _ProjectsTable exists only when the contract has more than one project, and that
				// matches this branch's check. Rows are read as the user toggled them, and
				// unchecked rows become the exclusions.
				_ExcludedProjectIDs = _ProjectsTable.AsEnumerable().Where(
					r => !((bool)r["Selected"])).Select(r => (int)r["ID"]).ToList();

				// If every project were excluded, the job would have no projects. The tab is
				// brought forward so the user can see what to fix.
				if(_ExcludedProjectIDs.Count == _Contract.Projects.Count)
				{
					_TabControl.SelectTab(_TabPageProjects);
					MessageBox.Show(
						this,
						"You must select at least one Project for the Job.",
						"Projects to Include",
						MessageBoxButtons.OK,
						MessageBoxIcon.Stop);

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
