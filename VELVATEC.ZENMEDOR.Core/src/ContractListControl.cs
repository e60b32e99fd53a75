/*
 * A Windows Forms user control that shows contracts in a C1FlexGrid tree and narrows them by year,
 * group, project type, checked-out user, active or archived state, contract type and search text.
 * Initialize stores the engine and settings, fills and binds the filter combos while the grid key
 * is hushed, and then loads the DataView on a background delegate whose callback applies the
 * filter on the UI thread. Filtering builds a DataView RowFilter string and rebuilds only the root
 * contract rows, each with a "..." placeholder child. Projects and estimates are inserted later,
 * either when a node is expanded or by ExpandTreeviewForCheckout. OnWaitStarted and
 * OnWaitCompleted disable and re-enable the filter controls and set _Bizzy, which stops lazy
 * loading while other work runs.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Linq;
using System.Windows.Forms;

using C1.Win.C1FlexGrid;

using DALRINOR.Common.Extensions;
using DALRINOR.Common.Extensions.PCL;
using DALRINOR.Common.PCL;
using DALRINOR.Common.Utils;
using DALRINOR.WinForms.Controls;

using VELVATEC.ZENMEDOR.Core.Properties;

namespace VELVATEC.ZENMEDOR.Core
{
	public partial class ContractListControl : UserControl
	{
		#region Member Variables

		/// <summary>
		/// Holds the filter choices. The radio handlers write to it directly, and the Year, Group,
		/// Project Type and Checked Out By combos write to it through Text data bindings added in
		/// Initialize.
		/// </summary>
		private ContractListFormSettings _ContractListFormSettings;
		/// <summary>
		/// Supplies the combo contents, the contract DataView, column visibility and the
		/// ShowExpandedTreeview flag; it is set once by Initialize.
		/// </summary>
		private ContractListEngine _ListEngine;
		/// <summary>
		/// One view holds contract, project and estimate rows together. Contract rows have
		/// ProjectID 0, project rows have ProjectID &gt; 0 and EstimateID 0, and estimate rows have
		/// EstimateID &gt; 0. LoadContractListDataView replaces the view, and
		/// ApplyContractListFilter sets its RowFilter and Sort.
		/// </summary>
		private DataView _ContractListDataView;

		/// <summary>
		/// Set by Initialize; it is 0 when the two-argument overload is used.
		/// </summary>
		private int _CurrentUserID;
		/// <summary>
		/// True while ToggleControls has the filter controls disabled;
		/// _ContractsGridTreeview_BeforeCollapse returns at once while it is set.
		/// </summary>
		private bool _Bizzy;

		/// <summary>
		/// Text written into placeholder child rows so that a node shows an expand symbol before
		/// its children are loaded; the expand code compares cell text against it to find nodes not
		/// loaded yet.
		/// </summary>
		private const string TREEVIEW_PLACEHOLDER = "...";

		#endregion

		#region Properties

		public int CheckedOutByID
		{
			get
			{
				var id = 0;
				// TryParse leaves id at 0 when the cell is empty or not numeric, for example on a
				// placeholder row.
				int.TryParse(_ContractsGridTreeview[_ContractsGridTreeview.Row, ContractListControl.GridColumns.CheckedOutByID].ToSafeString(), out id);
				return id;
			}
		}

		public bool ContractCheckedOut
		{
			// A direct cast: every loader writes a bool into this column for contract, project and
			// estimate rows.
			get { return (bool)_ContractsGridTreeview[_ContractsGridTreeview.Row, ContractListControl.GridColumns.ContractCheckedOut]; }
		}

		/// <summary>
		/// Gets a new DataTable created from the filtered contents of the contract list.
		/// </summary>
		/// <remarks>The DataTable is new and useful for sorting, filtering, and displaying, for example, as in a Gantt chart.</remarks>
		public DataTable ContractListTable
		{
			[DebuggerStepThrough]
			get
			{
				// ToTable copies only the rows that pass the current RowFilter, in the current
				// Sort order, so each read builds a new table.
				var dataTable = _ContractListDataView.ToTable();
				return dataTable;
			}
		}

		public List<int> FilteredContractIDs
		{
			get
			{
				var filteredContractIDs = new List<int>();
				// The Select runs on a fresh filtered copy, so only contracts that pass the
				// current filters are returned.
				var filteredDataRows = this.ContractListTable.Select(filterExpression: "ContractID>0 AND ProjectID=0"); // Subset of filtered contracts (at root level[first column])

				foreach (DataRow dr in filteredDataRows)
				{
					// The cast expects the ContractID column of the view to hold int values.
					filteredContractIDs.Add((int)dr[ContractListControl.GridColumns.ContractID]);
				}

				return filteredContractIDs;
			}
		}

		/// <summary>
		/// Determine if the Contract list control selected row is a new (unsaved) contract.
		/// </summary>
		public bool NewContract
		{
			// Contract rows take the parsed value from the view, while project and estimate rows
			// are always given false by their loaders.
			get { return (bool)_ContractsGridTreeview[_ContractsGridTreeview.Row, ContractListControl.GridColumns.NewContract]; }
		}

		/// <summary>
		/// Determine if the selected row (project) is checked out by the current user.
		/// </summary>
		public bool ProjectCheckedOut
		{
			get { return (bool)_ContractsGridTreeview[_ContractsGridTreeview.Row, ContractListControl.GridColumns.ProjectCheckedOut]; }
		}

		[Browsable(false)]
		public int SelectedContractID
		{
			// The designer sets Rows.Count to 1, which is the header row. With no data rows the
			// method returns 0 without reading any cell, and it also returns 0 on placeholder
			// rows, which carry no IDs.
			get
			{
				var id = 0;

				if (_ContractsGridTreeview.Rows.Count > 1) // header + rest
				{
					var idStr = _ContractsGridTreeview[_ContractsGridTreeview.Row, ContractListControl.GridColumns.ContractID].ToSafeString();

					int.TryParse(idStr, out id);
				}

				return id;
			}
		}

		[Browsable(false)]
		public int SelectedEstimateID
		{
			get
			{
				var id = 0;

				if (_ContractsGridTreeview.Rows.Count > 1) // header + rest
				{
					// A contract or project row has EstimateID 0, so a value above 0 means an
					// estimate row is selected.
					var idStr = _ContractsGridTreeview[_ContractsGridTreeview.Row, ContractListControl.GridColumns.EstimateID].ToSafeString();

					int.TryParse(idStr, out id);
				}

				return id;
			}
		}

		[Browsable(false)]
		public int SelectedProjectID
		{
			get
			{
				var id = 0;

				if (_ContractsGridTreeview.Rows.Count > 1) // header + rest
				{
					// A contract row has ProjectID 0, while project and estimate rows carry the
					// project they belong to.
					var idStr = _ContractsGridTreeview[_ContractsGridTreeview.Row, ContractListControl.GridColumns.ProjectID].ToSafeString();

					int.TryParse(idStr, out id);
				}

				return id;
			}
		}

		#endregion

		#region Events

		public event EventHandler SelectionChanged;
		/// <summary>
		/// Raised for every SelChange of the grid, including the selection moves caused by
		/// rebuilding rows.
		/// </summary>
		private void OnSelectionChanged() 
		{
			if (this.SelectionChanged != null)
			{
				this.SelectionChanged(this, EventArgs.Empty);
			}
		}

		public event EventHandler WaitStarted;
		private void OnWaitStarted()
		{
			// Copying the delegate first means a subscriber that is removed between the null check
			// and the call cannot cause a null call.
			var started = this.WaitStarted;

			// The controls are disabled before subscribers are told, so handlers of WaitStarted
			// already see them disabled.
			ToggleControls(enabled: false);

			if (started != null)
			{
				started(this, EventArgs.Empty);
			}
		}

		public event EventHandler WaitCompleted;
		private void OnWaitCompleted()
		{
			var completed = this.WaitCompleted;

			// Re-enables the filter controls and clears _Bizzy before WaitCompleted subscribers
			// run.
			ToggleControls(enabled: true);

			if (completed != null)
			{
				completed(this, EventArgs.Empty);
			}
		}

		#endregion


		/// <summary>
		/// Initializes a new instance of the <see cref="ContractListControl"/> class.
		/// </summary>
		public ContractListControl()
		{
			InitializeComponent();
		}


		#region Event Handlers (Controls)

		private void _ActiveInactiveRadioButton_CheckedChanged(object sender, EventArgs e)
		{
			// The key is hushed while Initialize sets the radio buttons and while the combos
			// reload below, so this handler only acts on user changes. Both buttons raise
			// CheckedChanged on a switch, once for the button being unchecked and once for the
			// button being checked, so this handler runs twice, and both runs see the same final
			// state.
			if (HushHelper.IsKeyHushed(_ContractsGridTreeview)) return;

			_ContractListFormSettings.ActiveContractsOnly = _ActiveOnlyRadioButton.Checked;

			// Setting a combo's DataSource raises its SelectedIndexChanged. The hush makes those
			// handlers return early, so the filter is applied only once, after the block. The
			// loaders read _InactiveOnlyRadioButton, so the options switch to the archived or the
			// active set.
			using (new HushHelper(_ContractsGridTreeview))
			{
				LoadYearCombo();
				LoadGroupCombo();
				LoadProjectTypeCombo();
				LoadCheckedOutByCombo();
			}

			ApplyContractListFilter();
		}

		/// <summary>
		/// Handles the SelectedIndexChanged event of the _CheckedOutByComboBox control.
		/// </summary>
		private void _CheckedOutByComboBox_SelectedIndexChanged(object sender, EventArgs e)
		{
			// Don't fire when the form is loading since the LoadFilterSettings process will call this
			if (HushHelper.IsKeyHushed(_ContractsGridTreeview)) return;

			// Don't fire if the text hasn't changed. Note: Had to do this because of combo style
			// change from DropDown to DropDownList
			if (_CheckedOutByComboBox.Tag != null && _CheckedOutByComboBox.Tag.ToString() == _CheckedOutByComboBox.Text)
			{
				return;
			}

			// Storing the text now means a repeat event for the same entry, for example after a
			// DataSource reload, is ignored.
			_CheckedOutByComboBox.Tag = _CheckedOutByComboBox.Text;

			_SearchTextBox.Focus();
			ApplyContractListFilter();
		}

		/// <summary>
		/// Handles the DoubleClick event of the _ContractsGridTreeview control.
		/// </summary>
		private void _ContractsGridTreeview_DoubleClick(object sender, EventArgs e)
		{
			// A double-click on a placeholder row or with no data rows gives ID 0. Only rows with
			// a contract ID re-raise DoubleClick as the control's own event.
			if (this.SelectedContractID != 0)
			{
				OnDoubleClick(e);
			}
		}

		/// <summary>
		/// Handles the SelChange event of the _ContractsGridTreeview control.
		/// </summary>
		private void _ContractsGridTreeview_SelChange(object sender, EventArgs e)
		{
			// Passes the grid's selection change on to users of the control.
			OnSelectionChanged();
		}

		/// <summary>
		/// All three type buttons share this handler, so it runs for the button being unchecked and
		/// for the button being checked. The first checked button found decides the setting, and
		/// the filter is applied on each run.
		/// </summary>
		private void ContractTypeRadioButton_CheckChanged(object sender, EventArgs e)
		{
			if (HushHelper.IsKeyHushed(_ContractsGridTreeview)) return;

			// Which was changed?
			if (_JALLETECOnlyRadioButton.Checked)
			{
				_ContractListFormSettings.ContractTypeFilter = ContractListFormSettings.ContractType.JALLETECOnly;
			}
			else if (_LocalOnlyRadioButton.Checked)
			{
				_ContractListFormSettings.ContractTypeFilter = ContractListFormSettings.ContractType.LocalOnly;
			}
			else if (_BothRadioButton.Checked)
			{
				_ContractListFormSettings.ContractTypeFilter = ContractListFormSettings.ContractType.Both;
			}

			ApplyContractListFilter();
		}

		private void _GroupComboBox_SelectedIndexChanged(object sender, EventArgs e)
		{
			// Don't fire when the form is loading since the LoadFilterSettings process will call this
			if (HushHelper.IsKeyHushed(_ContractsGridTreeview)) return;

			// Don't fire if the text hasn't changed. Note: Had to do this because of combo style
			// change from DropDown to DropDownList
			if (_GroupComboBox.Tag != null && _GroupComboBox.Tag.ToString() == _GroupComboBox.Text)
			{
				return;
			}
			// The combo's Text is data-bound to the settings, and Tag keeps the last text that was
			// handled, for the compare above.
			_GroupComboBox.Tag = _GroupComboBox.Text;

			// Focus on text filter so when user starts typing change the master filter text box instead of whatever else has focus
			_SearchTextBox.Focus();
			ApplyContractListFilter();
		}

		/// <summary>
		/// Handles the SelectedIndexChanged event of the _ProjectTypeComboBox control.
		/// </summary>
		private void _ProjectTypeComboBox_SelectedIndexChanged(object sender, EventArgs e)
		{
			// Don't fire when the form is loading since the LoadFilterSettings process will call this
			if (HushHelper.IsKeyHushed(_ContractsGridTreeview)) return;

			// Don't fire if the text hasn't changed. Note: Had to do this because of combo style
			// change from DropDown to DropDownList
			if (_ProjectTypeComboBox.Tag != null && _ProjectTypeComboBox.Tag.ToString() == _ProjectTypeComboBox.Text)
			{
				return;
			}
			_ProjectTypeComboBox.Tag = _ProjectTypeComboBox.Text;

			// Focus on text filter so when user starts typing change the master filter text box instead of whatever else has focus
			_SearchTextBox.Focus();
			ApplyContractListFilter();
		}

		private void _SearchTextBox_Search(object sender, EventArgs e)
		{
			// Raised by the SearchTextBox; there is no hush check, so each search applies the
			// filter again.
			ApplyContractListFilter();
		}

		/// <summary>
		/// Handles the SelectedIndexChanged event of the _YearComboBox control.
		/// </summary>
		private void _YearComboBox_SelectedIndexChanged(object sender, EventArgs e)
		{
			// Don't fire when the form is loading since the LoadFilterSettings process will call this
			if (HushHelper.IsKeyHushed(_ContractsGridTreeview)) return;

			// Don't fire if the text hasn't changed. Note: Had to do this because of combo style
			// change from DropDown to DropDownList
			if (_YearComboBox.Tag != null && _YearComboBox.Tag.ToString() == _YearComboBox.Text)
			{
				return;
			}
			_YearComboBox.Tag = _YearComboBox.Text;

			// Focus on text filter so when user starts typing change the master filter text box instead of whatever else has focus
			_SearchTextBox.Focus();
			ApplyContractListFilter();
		}

		#endregion

		#region Control Load

		private void ApplyContractListFilter()
		{
			// The body runs through DoOnUIThread. It expects the DataView to be loaded and every
			// combo to have a selected item.
			this.DoOnUIThread(() => 
			{
				OnWaitStarted();

				// The ToString values of the combo items are compared with the engine's ALL_* and
				// NO_USERS constants to decide whether a clause is left out.
				var selectedYear = _YearComboBox.SelectedItem.ToString();
				var selectedType = _ProjectTypeComboBox.SelectedItem.ToString();
				var selectedGroup = _GroupComboBox.SelectedItem.ToString();
				var selectedCheckedOutBy = _CheckedOutByComboBox.SelectedItem.ToString().Trim();

				var activeOnly = _ActiveOnlyRadioButton.Checked;
				// Apostrophes are escaped because DataView filter literals are enclosed in single
				// quotes; the combo values below are escaped the same way with Replace.
				var searchText = _SearchTextBox.GetFormattedText(SearchTextBox.CSHARP_FILTER_FORMAT.ESCAPE_APOSTROPHES).Trim();

				var jalletecOnly = _JALLETECOnlyRadioButton.Checked;
				var localOnly = _LocalOnlyRadioButton.Checked;

				try
				{
					string rowFilter = string.Empty;

					// Active field is in the view since it is a calculated field, so the filter goes right on the view
					if (activeOnly)
					{
						// The active or archived clause is always present, so every later clause
						// can start with " AND ". For example, Active Only with group A'B gives
						// "Inactive=0 AND Grp='A''B'".
						rowFilter = "Inactive=0"; // Contract
					}
					else
					{
						rowFilter = "Inactive=1"; // Contract
					}

					if (selectedYear != ContractListEngine.ALL_YEARS)
					{
						// The year is placed unquoted, so ContractYear is compared as a number.
						rowFilter += string.Format(" AND ContractYear={0}", selectedYear); // Contract
					}

					if (selectedType != ContractListEngine.ALL_TYPES)
					{
						rowFilter += string.Format(" AND ContractProjectType='{0}'", selectedType.Replace("'", "''")); // Contract
					}

					if (selectedGroup != ContractListEngine.ALL_GROUPS)
					{
						rowFilter += string.Format(" AND Grp='{0}'", selectedGroup.Replace("'", "''")); // Contract
					}

					// The blank entry adds no checkout clause. ALL_USERS keeps rows that have any
					// checkout user, NO_USERS keeps rows with a null or empty user, and any other
					// entry matches that user's name exactly.
					if (!selectedCheckedOutBy.IsNullOrEmpty())
					{
						if (selectedCheckedOutBy == ContractListEngine.ALL_USERS)
						{
							rowFilter += " AND CheckedOutBy IS NOT NULL AND CheckedOutBy<>''"; // Estimate
						}
						else if (selectedCheckedOutBy == ContractListEngine.NO_USERS)
						{
							rowFilter += " AND (CheckedOutBy IS NULL OR CheckedOutBy='')"; // Estimate
						}
						else
						{
							rowFilter += string.Format(" AND CheckedOutBy='{0}'", selectedCheckedOutBy.Replace("'", "''")); // Estimate
						}
					}

					if (!searchText.IsNullOrEmpty())
					{
						// The % on each side matches the text anywhere in ContractDesc.
						rowFilter += string.Format(" AND ContractDesc LIKE '%{0}%'", searchText); // Contract
					}

					// Only one type button can be checked, so at most one JALLETEC clause is
					// added, and Both adds none.
					if (jalletecOnly)
					{
						rowFilter += " AND JALLETEC=1"; // Contract
					}

					if (localOnly)
					{
						rowFilter += " AND JALLETEC=0"; // Contract
					}

					_ContractListDataView.RowFilter = rowFilter;
					// The grid is rebuilt from this view in this order, so the sort sets the
					// display order of contracts and of the projects and estimates inserted under
					// them.
					_ContractListDataView.Sort = "ContractDesc, ContractID, ProjectID, EstimateID";

					// The Year, Project Type and Group columns are shown only when their filter is
					// set to all values, because a single chosen value would be the same on every
					// row.
					_ContractsGridTreeview.Cols[ContractListControl.GridColumns.Year].Visible = (selectedYear == ContractListEngine.ALL_YEARS);
					_ContractsGridTreeview.Cols[ContractListControl.GridColumns.ProjectType].Visible = (selectedType == ContractListEngine.ALL_TYPES);
					_ContractsGridTreeview.Cols[ContractListControl.GridColumns.Group].Visible = (selectedGroup == ContractListEngine.ALL_GROUPS);

					GridTreeview_LoadContracts();

					// The more specific criteria a user entered the more we want to expand the projects and estimate trees
					if (_ListEngine.ShowExpandedTreeview)
					{
						// Runs while _Bizzy is true, so the node expansions it makes do not also
						// start lazy loading in BeforeCollapse.
						ExpandTreeviewForCheckout();
					}

					this.DoOnUIThread(() =>
					{
						UpdateContractCountLabel();
					});

					_SearchTextBox.Focus();
				}
				catch (Exception ex)
				{
					// Errors are shown to the user and not rethrown; the finally block still
					// re-enables the controls.
					CommonUtils.DisplayException(ex, this.ParentForm);
				}
				finally
				{
					this.DoOnUIThread(() => { OnWaitCompleted(); });
				}
			});
		}

		private void _ContractsGridTreeview_BeforeCollapse(object sender, C1.Win.C1FlexGrid.RowColEventArgs e)
		{
			// This handler also does lazy loading on expand. It is skipped during filtering and
			// loading, when ExpandTreeviewForCheckout removes placeholders itself.
			if (_Bizzy) return;

			try
			{
				// We only need to undo our placeholders if we're expanding the tree node
				if (!_ContractsGridTreeview.Rows[e.Row].Node.Collapsed) return;

				var contractID = 0;
				var projectID = 0;

				int.TryParse(_ContractsGridTreeview[e.Row, ContractListControl.GridColumns.ContractID].ToSafeString(), out contractID);
				int.TryParse(_ContractsGridTreeview[e.Row, ContractListControl.GridColumns.ProjectID].ToSafeString(), out projectID);

				// The row after the node holds the placeholder only if the node's children were
				// never loaded. Estimate rows and already loaded nodes return here.
				var nextRow = _ContractsGridTreeview[e.Row + 1, 0].ToSafeString();

				// Check if it's our placeholder
				if (nextRow != ContractListControl.TREEVIEW_PLACEHOLDER) return;

				// The placeholder is removed first, so that the children are inserted directly at
				// e.Row + 1.
				_ContractsGridTreeview.RemoveItem(e.Row + 1);

				this.OnWaitStarted();

				// ProjectID 0 marks a contract row, which needs its projects. Any other row that
				// reaches here is a project row, which needs its estimates.
				if (projectID == 0)
				{
					GridTreeview_LoadProjects(parentRow: e.Row, contractID: contractID);
				}
				else
				{
					GridTreeview_LoadEstimates(parentRow: e.Row, contractID: contractID, projectID: projectID);
				}
			}
			catch (Exception ex)
			{
				CommonUtils.DisplayException(ex, this.ParentForm);
			}
			finally
			{
				// The early returns are inside the try, so this runs for every handled event,
				// collapses included, and re-enables the controls each time.
				this.OnWaitCompleted();
			}
		}

		/// <summary>
		/// Expands the rows that have no checkout user, in two passes. The first pass loads
		/// projects under contract rows, and the second loads estimates under the project rows that
		/// now exist. Going from the last row upward means inserted children never shift the rows
		/// still to visit. For example, with rows [header, C1, ..., C2, ...], row 4 is skipped, C2
		/// at row 3 gets projects at rows 4 and after, and C1 at row 1 keeps its index.
		/// </summary>
		private void  ExpandTreeviewForCheckout()
		{
			// Process in reverse order since we could be adding rows as we go
			for (int row = _ContractsGridTreeview.Rows.Count - 1; row >= 0;  row--)
			{
				var gridRow = _ContractsGridTreeview.Rows[row];

				// Placeholder rows are skipped; only real rows are checked.
				if (_ContractsGridTreeview[gridRow.Index, ContractListControl.GridColumns.Description].ToSafeString() != ContractListControl.TREEVIEW_PLACEHOLDER)
				{
					var projectID = 0;
					int.TryParse(gridRow[ContractListControl.GridColumns.ProjectID].ToSafeString(), out projectID);

					if (gridRow[ContractListControl.GridColumns.CheckedOutBy].ToSafeString().IsNullOrEmpty() && projectID == 0)
					{
						gridRow.Node.Expanded = true;

						// Remove placeholder
						_ContractsGridTreeview.RemoveItem(gridRow.Index + 1);

						GridTreeview_LoadProjects(parentRow: gridRow.Index, contractID: (int)gridRow[ContractListControl.GridColumns.ContractID]);
					}
				}
			}

			// Process in reverse order since we could be adding rows as we go
			for (int row = _ContractsGridTreeview.Rows.Count - 1; row >= 0; row--)
			{
				var gridRow = _ContractsGridTreeview.Rows[row];

				if (_ContractsGridTreeview[gridRow.Index, ContractListControl.GridColumns.Description].ToSafeString() != ContractListControl.TREEVIEW_PLACEHOLDER)
				{
					var projectID = 0;
					var estimateID = 0;
					int.TryParse(gridRow[ContractListControl.GridColumns.ProjectID].ToSafeString(), out projectID);
					int.TryParse(gridRow[ContractListControl.GridColumns.EstimateID].ToSafeString(), out estimateID);

					// Project rows are those with ProjectID > 0 and EstimateID 0; estimate rows
					// have no placeholder to remove.
					if (gridRow[ContractListControl.GridColumns.CheckedOutBy].ToSafeString().IsNullOrEmpty() && projectID > 0 && estimateID == 0)
					{
						gridRow.Node.Expanded = true;

						// Remove placeholder
						_ContractsGridTreeview.RemoveItem(gridRow.Index + 1);

						GridTreeview_LoadEstimates(parentRow: gridRow.Index, contractID: (int)gridRow[ContractListControl.GridColumns.ContractID], projectID: projectID);
					}
				}
			}
		}

		/// <summary>
		/// Rebuilds the grid with one level-0 node for each filtered view row whose ProjectID is 0,
		/// each followed by a collapsed level-1 placeholder. Errors are wrapped in CoreException,
		/// and EndUpdate in finally restores repainting even when loading fails.
		/// </summary>
		private void GridTreeview_LoadContracts()
		{
			try
			{
				// suspend layout logic ..
				_ContractsGridTreeview.BeginUpdate();

				// Removes every row but the header at index 0. With only the header present, the
				// count is 0 and nothing is removed.
				_ContractsGridTreeview.Rows.RemoveRange(1, _ContractsGridTreeview.Rows.Count - 1);

				var contractCount = _ContractListDataView.Count;

				for (int c = 0; c < contractCount; c++)
				{
					var drv = _ContractListDataView[c];
					// Rows with a ProjectID other than 0 are project or estimate rows; they are
					// loaded only under an expanded parent.
					var projectID = (int)drv[ContractListControl.GridColumns.ProjectID];

					if (projectID == 0)
					{
						var hasBids = false;
						// bool.TryParse accepts only "True" or "False" in any case; any other text
						// leaves the flag false and no check image is set.
						bool.TryParse(drv["HasBids"].ToSafeString(), out hasBids);

						var hasJob = false;
						bool.TryParse(drv["HasJob"].ToSafeString(), out hasJob);

						var row = _ContractsGridTreeview.AddItem(string.Empty);

						row[ContractListControl.GridColumns.Description] = drv[ContractListControl.GridColumns.Description].ToSafeString();
						row[ContractListControl.GridColumns.Year] = drv[ContractListControl.GridColumns.Year].ToSafeString();
						row[ContractListControl.GridColumns.Group] = drv[ContractListControl.GridColumns.Group].ToSafeString();
						row[ContractListControl.GridColumns.ProjectType] = drv[ContractListControl.GridColumns.ProjectType].ToSafeString();
						row[ContractListControl.GridColumns.ContractType] = drv[ContractListControl.GridColumns.ContractType].ToSafeString();
						row[ContractListControl.GridColumns.CheckedOutBy] = drv[ContractListControl.GridColumns.CheckedOutBy].ToSafeString();

						var propValue = 0;

						int.TryParse(drv[ContractListControl.GridColumns.ContractID].ToSafeString(), out propValue);
						// IDs are stored as parsed ints, with 0 for null or non-numeric values,
						// which the Selected* properties and the expand code rely on.
						row[ContractListControl.GridColumns.ContractID] = propValue;

						propValue = 0;
						int.TryParse(drv[ContractListControl.GridColumns.ProjectID].ToSafeString(), out propValue);
						row[ContractListControl.GridColumns.ProjectID] = propValue;

						propValue = 0;
						int.TryParse(drv[ContractListControl.GridColumns.EstimateID].ToSafeString(), out propValue);
						row[ContractListControl.GridColumns.EstimateID] = propValue;

						propValue = 0;
						int.TryParse(drv[ContractListControl.GridColumns.CheckedOutByID].ToSafeString(), out propValue);
						row[ContractListControl.GridColumns.CheckedOutByID] = propValue;

						var boolValue = false;

						bool.TryParse(drv[ContractListControl.GridColumns.ContractCheckedOut].ToSafeString(), out boolValue);
						row[ContractListControl.GridColumns.ContractCheckedOut] = boolValue;

						boolValue = false;
						bool.TryParse(drv[ContractListControl.GridColumns.ProjectCheckedOut].ToSafeString(), out boolValue);
						row[ContractListControl.GridColumns.ProjectCheckedOut] = boolValue;

						boolValue = false;
						bool.TryParse(drv[ContractListControl.GridColumns.NewContract].ToSafeString(), out boolValue);
						row[ContractListControl.GridColumns.NewContract] = boolValue;

						if (hasBids)
						{
							_ContractsGridTreeview.SetCellImage(row.Index, _ContractsGridTreeview.Cols[ContractListControl.GridColumns.Bids].Index, Resources.check);
						}

						if (hasJob)
						{
							_ContractsGridTreeview.SetCellImage(row.Index, _ContractsGridTreeview.Cols[ContractListControl.GridColumns.Job].Index, Resources.check);
						}

						_ContractsGridTreeview.SetCellImage(row.Index, 0, Resources.contract);

						// The column's visibility comes from the engine's ShowHideGridColumns call
						// in Initialize.
						if (_ContractsGridTreeview.Cols[ContractListControl.GridColumns.BidsGroupedBy].Visible)
						{
							row[ContractListControl.GridColumns.BidsGroupedBy] = drv[ContractListControl.GridColumns.BidsGroupedBy].ToSafeString();
						}

						row.IsNode = true;
						row.Node.Level = 0;

						// The placeholder makes the contract node expandable before its projects
						// are loaded; it carries no IDs.
						row = _ContractsGridTreeview.AddItem(TREEVIEW_PLACEHOLDER);

						row.IsNode = true;
						row.Node.Level = 1;
						row.Node.Collapsed = true;

						// Row.Index - 1 is the contract row just added, and collapsing it hides
						// the placeholder.
						_ContractsGridTreeview.Rows[row.Index - 1].Node.Collapsed = true;
					}
				}

				// Auto-sizes the columns from Year to CheckedOutBy, with 5 extra pixels of space.
				_ContractsGridTreeview.AutoSizeCols(_ContractsGridTreeview.Cols[ContractListControl.GridColumns.Year].Index, _ContractsGridTreeview.Cols[ContractListControl.GridColumns.CheckedOutBy].Index, 5);
				_ContractsGridTreeview.AutoSizeRows();
			}
			catch (Exception ex)
			{
				throw new CoreException("Exception thrown trying to load Contracts into the Grid.", ex);
			}
			finally
			{
				// resume layout logic .. 
				_ContractsGridTreeview.EndUpdate();
			}
		}

		/// <summary>
		/// Inserts each estimate of the given contract and project as a level-2 row below
		/// parentRow. Estimates get no placeholder, so they are leaves.
		/// </summary>
		private void GridTreeview_LoadEstimates(int parentRow, int contractID, int projectID)
		{
			try
			{
				// suspend layout logic ..
				_ContractsGridTreeview.BeginUpdate();

				var contractCount = _ContractListDataView.Count;

				for (int c = 0; c < contractCount; c++)
				{
					var drv = _ContractListDataView[c];

					var currentContractID = (int)drv[ContractListControl.GridColumns.ContractID];
					var currentProjectID = (int)drv[ContractListControl.GridColumns.ProjectID];
					var estimateID = (int)drv[ContractListControl.GridColumns.EstimateID];

					// Scans the whole filtered view, so only estimates that pass the current
					// RowFilter are shown.
					if (currentContractID == contractID && currentProjectID == projectID && estimateID > 0)
					{
						// AddItem with an index inserts at that row instead of appending.
						var row = _ContractsGridTreeview.AddItem(string.Empty, parentRow + 1);

						row[ContractListControl.GridColumns.Description] = drv[ContractListControl.GridColumns.Description].ToSafeString();
						row[ContractListControl.GridColumns.CheckedOutBy] = drv[ContractListControl.GridColumns.CheckedOutBy].ToSafeString();

						var propValue = 0;

						int.TryParse(drv[ContractListControl.GridColumns.ContractID].ToSafeString(), out propValue);
						row[ContractListControl.GridColumns.ContractID] = propValue;

						propValue = 0;
						int.TryParse(drv[ContractListControl.GridColumns.ProjectID].ToSafeString(), out propValue);
						row[ContractListControl.GridColumns.ProjectID] = propValue;

						propValue = 0;
						int.TryParse(drv[ContractListControl.GridColumns.EstimateID].ToSafeString(), out propValue);
						row[ContractListControl.GridColumns.EstimateID] = propValue;

						propValue = 0;
						int.TryParse(drv[ContractListControl.GridColumns.CheckedOutByID].ToSafeString(), out propValue);
						row[ContractListControl.GridColumns.CheckedOutByID] = propValue;

						var boolValue = false;
						bool.TryParse(drv[ContractListControl.GridColumns.ContractCheckedOut].ToSafeString(), out boolValue);
						row[ContractListControl.GridColumns.ContractCheckedOut] = boolValue;

						boolValue = false;
						bool.TryParse(drv[ContractListControl.GridColumns.ProjectCheckedOut].ToSafeString(), out boolValue);
						row[ContractListControl.GridColumns.ProjectCheckedOut] = boolValue;

						row[ContractListControl.GridColumns.NewContract] = false;

						_ContractsGridTreeview.SetCellImage(row.Index, 0, Resources.estimate);

						row.IsNode = true;
						row.Node.Level = 2;

						// Fix hierarchy ordering
						parentRow++;
					}
				}

				_ContractsGridTreeview.AutoSizeRows();
			}
			catch (Exception ex)
			{
				throw new CoreException("Exception thrown trying to load Estimates into the Grid.", ex);
			}
			finally
			{
				// resume layout logic ..
				_ContractsGridTreeview.EndUpdate();
			}
		}

		/// <summary>
		/// Inserts each filtered project of the contract as a level-1 row under parentRow, followed
		/// by its own level-2 placeholder, so that its estimates load later.
		/// </summary>
		private void GridTreeview_LoadProjects(int parentRow, int contractID)
		{
			try
			{
				// suspend layout logic ..
				_ContractsGridTreeview.BeginUpdate();

				var contractCount = _ContractListDataView.Count;

				for (int c = 0; c < contractCount; c++)
				{
					var drv = _ContractListDataView[c];

					var currentContractID = (int)drv[ContractListControl.GridColumns.ContractID];
					var projectID = (int)drv[ContractListControl.GridColumns.ProjectID];
					var estimateID = (int)drv[ContractListControl.GridColumns.EstimateID];

					if (currentContractID == contractID && projectID > 0 && estimateID == 0)
					{
						// For example, with the contract at row 3 and projects P1 and P2, P1 goes
						// to row 4 with its placeholder at row 5, and P2 goes to row 6 with its
						// placeholder at row 7.
						var row = _ContractsGridTreeview.AddItem(string.Empty, parentRow + 1);

						row[ContractListControl.GridColumns.Description] = drv[ContractListControl.GridColumns.Description].ToSafeString();
						row[ContractListControl.GridColumns.ProjectType] = drv[ContractListControl.GridColumns.ProjectType].ToSafeString();
						row[ContractListControl.GridColumns.CheckedOutBy] = drv[ContractListControl.GridColumns.CheckedOutBy].ToSafeString();

						var propValue = 0;

						int.TryParse(drv[ContractListControl.GridColumns.ContractID].ToSafeString(), out propValue);
						row[ContractListControl.GridColumns.ContractID] = propValue;

						propValue = 0;
						int.TryParse(drv[ContractListControl.GridColumns.ProjectID].ToSafeString(), out propValue);
						row[ContractListControl.GridColumns.ProjectID] = propValue;

						propValue = 0;
						int.TryParse(drv[ContractListControl.GridColumns.EstimateID].ToSafeString(), out propValue);
						row[ContractListControl.GridColumns.EstimateID] = propValue;

						propValue = 0;
						int.TryParse(drv[ContractListControl.GridColumns.CheckedOutByID].ToSafeString(), out propValue);
						row[ContractListControl.GridColumns.CheckedOutByID] = propValue;

						var boolValue = false;
						bool.TryParse(drv[ContractListControl.GridColumns.ContractCheckedOut].ToSafeString(), out boolValue);
						row[ContractListControl.GridColumns.ContractCheckedOut] = boolValue;

						boolValue = false;
						bool.TryParse(drv[ContractListControl.GridColumns.ProjectCheckedOut].ToSafeString(), out boolValue);
						row[ContractListControl.GridColumns.ProjectCheckedOut] = boolValue;

						row[ContractListControl.GridColumns.NewContract] = false;

						_ContractsGridTreeview.SetCellImage(row.Index, 0, Resources.project);

						row.IsNode = true;
						row.Node.Level = 1;

						row = _ContractsGridTreeview.AddItem(TREEVIEW_PLACEHOLDER, parentRow + 2);

						row.IsNode = true;
						row.Node.Level = 2;
						row.Node.Collapsed = true;

						// Fix hierarchy ordering
						parentRow += 2;

						// Row.Index - 1 is the project row just inserted; collapsing it hides its
						// placeholder.
						_ContractsGridTreeview.Rows[row.Index - 1].Node.Collapsed = true;
					}
				}

				_ContractsGridTreeview.AutoSizeRows();
			}
			catch (Exception ex)
			{
				throw new CoreException("Exception thrown trying to load Projects into the Grid.", ex);
			}
			finally
			{
				// resume layout logic ..
				_ContractsGridTreeview.EndUpdate();
			}
		}

		#endregion

		#region Helper Methods (Control)

		/// <summary>
		/// Populate the contract list control
		/// </summary>
		public void Initialize(ContractListEngine engine, int currentUserID, ContractListFormSettings settings)
		{
			// Set for later use
			_ListEngine = engine;
			// Order matters in Initialize. The engine must be set before the combos load, and the
			// active radio must be set first because the combo loaders read
			// _InactiveOnlyRadioButton. The bindings are added after the DataSources so that the
			// saved setting selects an existing item. The hush keeps the handlers quiet while
			// these values change.
			_CurrentUserID = currentUserID;
			_ContractListFormSettings = settings;

			// Suspend filter queries from the combo box while loading
			using (new HushHelper(_ContractsGridTreeview))
			{
				try
				{
					OnWaitStarted();

					// Adjust which columns are shown
					_ListEngine.ShowHideGridColumns(gridControl: _ContractsGridTreeview);

					if (_ContractListFormSettings.ActiveContractsOnly)
					{
						_ActiveOnlyRadioButton.Checked = true;
					}
					else
					{
						_InactiveOnlyRadioButton.Checked = true;
					}

					// Fill Year combo box
					LoadYearCombo();

					// Fill Group combo box
					LoadGroupCombo();

					// Fill Project Type combo box
					LoadProjectTypeCombo();

					// Fill Checked Out By combo box
					LoadCheckedOutByCombo();

					switch (_ContractListFormSettings.ContractTypeFilter)
					{
						case ContractListFormSettings.ContractType.Both:
							_BothRadioButton.Checked = true;
							break;
						case ContractListFormSettings.ContractType.JALLETECOnly:
							_JALLETECOnlyRadioButton.Checked = true;
							break;
						case ContractListFormSettings.ContractType.LocalOnly:
							_LocalOnlyRadioButton.Checked = true;
							break;
					}

					_GroupComboBox.DataBindings.Add(propertyName: "Text", dataSource: _ContractListFormSettings, dataMember: "ContractGroup");
					// Tag records the bound text, so a later SelectedIndexChanged with the same
					// text is ignored by the handler.
					_GroupComboBox.Tag = _GroupComboBox.Text;

					_ProjectTypeComboBox.DataBindings.Add(propertyName: "Text", dataSource: _ContractListFormSettings, dataMember: "ProjectType");
					_ProjectTypeComboBox.Tag = _ProjectTypeComboBox.Text;

					_YearComboBox.DataBindings.Add(propertyName: "Text", dataSource: _ContractListFormSettings, dataMember: "ContractYear");
					_YearComboBox.Tag = _YearComboBox.Text;

					// A CheckoutUser never saved is null, and Mono's binding pushes that null as Text,
					// which leaves no item selected: it takes the selected (blank) entry instead.
					if (_ContractListFormSettings.CheckoutUser == null) _ContractListFormSettings.CheckoutUser = _CheckedOutByComboBox.Text;
					_CheckedOutByComboBox.DataBindings.Add(propertyName: "Text", dataSource: _ContractListFormSettings, dataMember: "CheckoutUser");
					_CheckedOutByComboBox.Tag = _CheckedOutByComboBox.Text;
				}
				catch (Exception ex)
				{
					// On failure the controls are enabled again before the wrapped exception is
					// thrown, and the data view is not loaded.
					OnWaitCompleted();
					throw new CoreException("Exception thrown initializing the Contract List Control.", ex);
				}

				// LoadContractListDataView returns at once. The filter is applied in its
				// completion callback on the UI thread, which then re-enables the controls.
				LoadContractListDataView();
			}
		}

		public void Initialize(ContractListEngine engine, ContractListFormSettings settings )
		{
			// Uses 0 as the current user ID.
			Initialize(engine, 0, settings);
		}

		private void LoadCheckedOutByCombo()
		{
			try
			{
				_CheckedOutByComboBox.DataSource = _ListEngine.GetCheckedOutByData(_InactiveOnlyRadioButton.Checked);
				// Setting DataSource can change Text, so Tag is refreshed to the new text to keep
				// the handler's comparison current.
				_CheckedOutByComboBox.Tag = _CheckedOutByComboBox.Text;
			}
			catch (Exception ex)
			{
				throw new CoreException("Exception loading Checked Out By Combo.", ex);
			}
		}

		private void LoadContractListDataView()
		{
			// Runs on a thread-pool thread through BeginInvoke, so the engine query does not block
			// the UI. It replaces _ContractListDataView and makes it read-only.
			MethodInvoker loadIt = delegate
			{
				try
				{
					_ContractListDataView = _ListEngine.GetContractListDataView();

					_ContractListDataView.AllowDelete = false;
					_ContractListDataView.AllowEdit = false;
					_ContractListDataView.AllowNew = false;
				}
				catch (Exception ex)
				{
					throw new CoreException("Exception loading Contract List data view.", ex);
				}
			};

			var completed = new AsyncCallback(ar => 
			{
				try
				{
					// EndInvoke rethrows any exception raised inside loadIt, so the catch below
					// shows it on the UI thread.
					loadIt.EndInvoke(ar);

					this.DoOnUIThread(() => 
					{
						// Applies the filter, which rebuilds the grid, and then balances the
						// OnWaitStarted calls made by Initialize and by this method.
						ApplyContractListFilter();
						OnWaitCompleted();
					});
				}
				catch (Exception ex)
				{
					this.DoOnUIThread(() =>
					{ 
						CommonUtils.DisplayException(ex, this.ParentForm);
						OnWaitCompleted();
					});
				}
			});

			// Controls are disabled before the background load starts, so no filter change can use
			// the view while it is being replaced.
			OnWaitStarted();

			loadIt.BeginInvoke(completed, null);
		}

		private void LoadGroupCombo()
		{
			try
			{
				_GroupComboBox.DataSource = _ListEngine.GetGroupData(_InactiveOnlyRadioButton.Checked);
				_GroupComboBox.Tag = _GroupComboBox.Text;
			}
			catch (Exception ex)
			{
				throw new CoreException("Exception loading Contract Group Combo.", ex);
			}
		}

		private void LoadProjectTypeCombo()
		{
			try
			{
				_ProjectTypeComboBox.DataSource = _ListEngine.GetProjectTypeData(_InactiveOnlyRadioButton.Checked);
				_ProjectTypeComboBox.Tag = _ProjectTypeComboBox.Text;
			}
			catch (Exception ex)
			{
				throw new CoreException("Exception loading Project Types Combo.", ex);
			}
		}

		private void LoadYearCombo()
		{
			try
			{
				_YearComboBox.DataSource = _ListEngine.GetContractYearData(_InactiveOnlyRadioButton.Checked);
				_YearComboBox.Tag = _YearComboBox.Text;
			}
			catch (Exception ex)
			{
				throw new CoreException("Exception loading Contract Year Combo.", ex);
			}
		}

		/// <summary>
		/// Reloads the contract list data.
		/// </summary>
		public void Reload()
		{
			// Reloads the data view in the background and applies the current filters again when
			// it finishes.
			LoadContractListDataView();
		}

		public void ShowContractSummary()
		{
			try
			{
				int contractID = this.SelectedContractID;

				// 0 means there are no data rows or a placeholder is selected, so no form is
				// shown.
				if (contractID == 0) return;

				// Both the loaded Contract and the dialog are disposed by the using blocks after
				// the modal dialog closes.
				using (Contract contract = Contract.Load(contractID))
				using (var f = new ContractSummaryForm(contract))
				{
					f.ShowDialog(this);
				}
			}
			catch (Exception ex)
			{
				CommonUtils.DisplayException(ex, this.ParentForm);
			}
		}

		public void ToggleControls(bool enabled)
		{
			// Only the filter controls are switched; the grid stays enabled, and _Bizzy stops lazy
			// loading instead.
			_Bizzy = !enabled;

			_YearComboBox.Enabled = enabled;
			_GroupComboBox.Enabled = enabled;
			_ProjectTypeComboBox.Enabled = enabled;
			_CheckedOutByComboBox.Enabled = enabled;

			_ActiveOnlyRadioButton.Enabled = enabled;
			_InactiveOnlyRadioButton.Enabled = enabled;

			_JALLETECOnlyRadioButton.Enabled = enabled;
			_LocalOnlyRadioButton.Enabled = enabled;
			_BothRadioButton.Enabled = enabled;

			_SearchTextBox.Enabled = enabled;

			// Refresh repaints at once, so the disabled state shows before any long work on the UI
			// thread.
			this.Refresh();
		}

		private void UpdateContractCountLabel()
		{
			// Update footer count
			try
			{
				// Total counts contract rows, those with ProjectID 0, in the whole table, ignoring
				// the filter; filteredTotal counts them in a filtered copy. For example, 120
				// contracts with 30 passing gives "30 filtered contracts of 120 total".
				int total = _ContractListDataView.Table.AsEnumerable().Where(r => (int)r["ProjectID"] == 0).Count();
				int filteredTotal = _ContractListDataView.ToTable().AsEnumerable().Where(r => (int)r["ProjectID"] == 0).Count();

				string labelText = string.Empty;

				if (total == filteredTotal)
				{
					labelText = string.Format("{0} total contracts", total);
				}
				else
				{
					labelText = string.Format("{0} filtered contracts of {1} total", filteredTotal, total);
				}

				_LabelContractCount.Text = labelText;
			}
			catch (Exception ex)
			{
				// Any error clears the label and is only traced, so a count failure never
				// interrupts filtering.
				_LabelContractCount.Text = string.Empty;

				Trace.WriteLine("Swallowed exception (" + ex.GetType().Name + ") Updating Contract Count Label: " + ex.ToHumanReadableString(), typeof(ContractListControl).Name);
			}
		}

		#endregion

		protected override void OnFontChanged(EventArgs e)
		{
			base.OnFontChanged(e);
			// Passes the control's font down to all child controls after the base handler runs.
			Utilities.SetFontForAllControls(this, this.Font);
		}

		/// <summary>
		/// Each name is used both as a grid column key and as a DataView column name, because the
		/// loaders index both with the same string. Year maps to ContractYear, Group maps to Grp,
		/// and BidsGroupedBy maps to GroupBy.
		/// </summary>
		public static class GridColumns
		{
			public static string Description = "Description";
			public static string Year = "ContractYear";
			public static string Group = "Grp";
			public static string ProjectType = "ProjectType";
			public static string ContractType = "ContractType";
			public static string Bids = "Bids";
			public static string Job = "Job";
			public static string CheckedOutBy = "CheckedOutBy";
			public static string ContractID = "ContractID";
			public static string ProjectID = "ProjectID";
			public static string EstimateID = "EstimateID";
			public static string CheckedOutByID = "CheckedOutByID";
			public static string ContractCheckedOut = "ContractCheckedOut";
			public static string ProjectCheckedOut = "ProjectCheckedOut";
			public static string NewContract = "NewContract";
			public static string BidsGroupedBy = "GroupBy";
		}
	}
}
