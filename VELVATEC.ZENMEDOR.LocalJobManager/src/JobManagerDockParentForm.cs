using System;
using System.Data;
using System.Linq;
using System.Windows.Forms;

using DALRINOR.Common.Utils;
using DALRINOR.WinForms.Controls;
using VELVATEC.ZENMEDOR.Core;

namespace VELVATEC.ZENMEDOR.LocalJobManager
{
	public delegate void ReportFormRequestedEventHandler(Contract contract);
	public delegate void PayEstimateReportRequestedEventHandler(Contract contract, int estimateID);
	public delegate void DailyPostingReportRequestedEventHandler(Contract contract, int postingID);
	public delegate void ContractModReportRequestedEventHandler(Contract contract, int contModID);
	public delegate void ItemSummaryReportRequestedEventHandler(Contract contract, JobManagerReportEngine.ItemSummaryFilterOption filterOption, int projectID);
	public delegate void ItemPostingDetailsReportRequestedEventHandler(Contract contract, DataTable headerTable, DataTable detailsTable);

	/// <summary>
	/// The window of one local job: its items, postings, pay estimates and contract modifications.
	/// Postings are added, edited and deleted here (through PostingEditForm) while the job is checked
	/// out to the current user; otherwise they can only be viewed. Reports are asked of the plugin
	/// through the events.
	/// </summary>
	public class JobManagerDockParentForm : ZENMEDORBaseForm
	{
		#region Private Data Members

		private readonly JobManagerSettings _Settings;
		private readonly Contract _Contract;
		/// <summary>
		/// Fixed when the window opens; a later check-in or check-out does not change it.
		/// </summary>
		private readonly bool _ReadOnly;

		private Label _HeaderLabel;
		private ToolStrip _ToolStrip;
		private ToolStripComboBox _ProjectComboBox;
		private ToolStripButton _AddPostingButton;
		private ToolStripButton _EditPostingButton;
		private ToolStripButton _DeletePostingButton;
		private ToolStripButton _ReportButton;
		private ToolStripDropDownButton _ReportsDropDown;
		private TabControl _TabControl;
		private DataGridView _SummaryGrid;
		private DataGridView _ItemsGrid;
		private DataGridView _PostingsGrid;
		private DataGridView _EstimatesGrid;
		private DataGridView _ContractModsGrid;

		#endregion

		#region Events

		public event ReportFormRequestedEventHandler ReportFormRequested;
		public event PayEstimateReportRequestedEventHandler PayEstimateReportRequested;
		public event DailyPostingReportRequestedEventHandler DailyPostingReportRequested;
		public event ContractModReportRequestedEventHandler ContractModReportRequested;
		public event ItemSummaryReportRequestedEventHandler ItemSummaryReportRequested;
		public event ItemPostingDetailsReportRequestedEventHandler ItemPostingDetailsReportRequested;

		#endregion

		#region Constructor

		public JobManagerDockParentForm(JobManagerSettings settings, Contract contract)
		{
			_Settings = settings;
			_Contract = contract;
			// Editable only when checked out to the current user. A job checked out by someone
			// else is treated the same as one not checked out.
			_ReadOnly = !contract.Job.CheckedOut || contract.Job.CheckedOutByID != CoreDBUtils.ZENMEDOROverseer.UserInfo.ID;

			InitializeComponent();

			Text = "Local Job - " + contract.ContractNumber;
			_HeaderLabel.Text = string.Format("{0}   {1}   Awarded to: {2}   {3}", contract.ContractNumber, contract.Location,
				contract.Job.AwardedVendor == null ? string.Empty : contract.Job.AwardedVendor.Name,
				_ReadOnly ? (contract.Job.CheckedOut ? "[read-only: checked out by " + contract.Job.CheckedOutBy + "]" : "[read-only: not checked out]") : "[checked out]");

			// ExcludedProjectIDs is a comma-separated list compared as text against each project's
			// ID, and null hides nothing. For example, "12,15" hides projects 12 and 15.
			_ProjectComboBox.ComboBox.DataSource = contract.Projects.Where(p => !(contract.Job.ExcludedProjectIDs ?? string.Empty).Split(',').Contains(p.ID.ToString())).ToList();
			_ProjectComboBox.ComboBox.DisplayMember = "ProjectNumberWithLocation";
			// Only the posting buttons are disabled. In read-only mode a double-click opens the
			// posting for viewing instead of editing.
			_AddPostingButton.Enabled = _EditPostingButton.Enabled = _DeletePostingButton.Enabled = !_ReadOnly;

			foreach (DataGridView grid in new[] { _SummaryGrid, _ItemsGrid, _PostingsGrid, _EstimatesGrid, _ContractModsGrid })
				grid.SetDataGridViewDefaults();

			RefreshGrids();
		}

		#endregion

		#region Properties

		public Contract CurrentContract
		{
			get { return _Contract; }
		}

		private Job Job
		{
			get { return _Contract.Job; }
		}

		#endregion

		#region Event Handlers

		private void _AddPostingButton_Click(object sender, EventArgs e)
		{
			try
			{
				Project project = _ProjectComboBox.ComboBox.SelectedItem as Project;
				if (project == null)
					return;

				// A null result leaves the job unchanged.
				JobPosting posting = PostingEditForm.AddPosting(Job, _Settings, project.ID);
				if (posting == null)
					return;

				// The job is changed first and the grids are rebuilt from it afterwards, so the
				// grids never show an unsaved posting.
				Job.AddPosting(posting, _Contract.ID);
				RefreshGrids();
			}
			catch (Exception ex)
			{
				CommonUtils.DisplayException(ex, this);
			}
		}

		private void _EditPostingButton_Click(object sender, EventArgs e)
		{
			try
			{
				JobPosting posting = SelectedPosting;
				if (posting == null)
					return;

				JobPosting edited = PostingEditForm.EditPosting(Job, posting, _Settings);
				if (edited == null)
					return;

				Job.EditPosting(edited, _Contract.ID);
				RefreshGrids();
			}
			catch (Exception ex)
			{
				CommonUtils.DisplayException(ex, this);
			}
		}

		private void _DeletePostingButton_Click(object sender, EventArgs e)
		{
			try
			{
				JobPosting posting = SelectedPosting;
				if (posting == null)
					return;

				if (MessageBox.Show(this, "Delete the posting of " + posting.PostingDate.ToShortDateString() + "?", "Delete Posting",
						MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) != DialogResult.Yes)
					return;

				Job.DeletePosting(posting, _Contract.ID);
				RefreshGrids();
			}
			catch (Exception ex)
			{
				CommonUtils.DisplayException(ex, this);
			}
		}

		private void _PostingsGrid_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
		{
			try
			{
				// RowIndex is -1 for the column header row.
				if (e.RowIndex < 0 || SelectedPosting == null)
					return;

				if (_ReadOnly)
					PostingEditForm.ViewPosting(Job, SelectedPosting, _Settings);
				else
					_EditPostingButton_Click(sender, e);
			}
			catch (Exception ex)
			{
				CommonUtils.DisplayException(ex, this);
			}
		}

		/// <summary>
		/// Reports on the selected posting, pay estimate or contract modification of the open tab,
		/// or the item summary on the summary and items tabs.
		/// </summary>
		private void _ReportButton_Click(object sender, EventArgs e)
		{
			try
			{
				// These indices follow the order NewGrid adds the pages: 0 Summary, 1 Items, 2
				// Postings, 3 Pay Estimates, 4 Contract Modifications. Reordering the pages means
				// changing these numbers. When an event has no subscriber, nothing happens.
				if (_TabControl.SelectedIndex <= 1)
					RequestItemSummary(JobManagerReportEngine.ItemSummaryFilterOption.AllItems);
				else if (_TabControl.SelectedIndex == 2 && SelectedPosting != null && DailyPostingReportRequested != null)
					DailyPostingReportRequested(_Contract, SelectedPosting.ID);
				else if (_TabControl.SelectedIndex == 3 && SelectedID(_EstimatesGrid) != 0 && PayEstimateReportRequested != null)
					PayEstimateReportRequested(_Contract, SelectedID(_EstimatesGrid));
				else if (_TabControl.SelectedIndex == 4 && SelectedID(_ContractModsGrid) != 0 && ContractModReportRequested != null)
					ContractModReportRequested(_Contract, SelectedID(_ContractModsGrid));
			}
			catch (Exception ex)
			{
				CommonUtils.DisplayException(ex, this);
			}
		}

		private void _ReportFormMenuItem_Click(object sender, EventArgs e)
		{
			try
			{
				if (ReportFormRequested != null)
					ReportFormRequested(_Contract);
			}
			catch (Exception ex)
			{
				CommonUtils.DisplayException(ex, this);
			}
		}

		private void _ItemSummaryMenuItem_Click(object sender, EventArgs e)
		{
			try
			{
				// Tag holds the filter option set when the menu item was created in
				// InitializeComponent.
				RequestItemSummary((JobManagerReportEngine.ItemSummaryFilterOption)((ToolStripItem)sender).Tag);
			}
			catch (Exception ex)
			{
				CommonUtils.DisplayException(ex, this);
			}
		}

		private void _ItemPostingDetailsMenuItem_Click(object sender, EventArgs e)
		{
			try
			{
				int itemID = SelectedID(_ItemsGrid);
				if (itemID == 0 || ItemPostingDetailsReportRequested == null)
					return;

				JobItem item = Job.JobItems[itemID];
				var header = new DataTable("Header");
				header.Columns.Add("ContractNumber", typeof(string));
				header.Columns.Add("Location", typeof(string));
				header.Columns.Add("PayItemCode", typeof(int));
				header.Columns.Add("PayItemDescription", typeof(string));
				header.Rows.Add(_Contract.ContractNumber, _Contract.Location, item.PayItemCode, item.PayItemDescription);

				ItemPostingDetailsReportRequested(_Contract, header, Job.PostingHistoryForJobItem(itemID));
			}
			catch (Exception ex)
			{
				CommonUtils.DisplayException(ex, this);
			}
		}

		#endregion

		#region Private Methods

		private JobPosting SelectedPosting
		{
			get
			{
				int id = SelectedID(_PostingsGrid);
				// Null when no row is current or the ID is not in the job's posting list.
				return Job.PostingList.FirstOrDefault(p => p.ID == id);
			}
		}

		private static int SelectedID(DataGridView grid)
		{
			if (grid.CurrentRow == null)
				return 0;
			DataRowView row = grid.CurrentRow.DataBoundItem as DataRowView;
			// The grids passed here are bound to tables with an int "ID" column. A row not bound
			// to a DataRowView gives 0, the same as no selection.
			return row == null ? 0 : (int)row["ID"];
		}

		private void RequestItemSummary(JobManagerReportEngine.ItemSummaryFilterOption filterOption)
		{
			if (ItemSummaryReportRequested == null)
				return;
			Project project = _ProjectComboBox.ComboBox.SelectedItem as Project;
			// 0 is passed when no project is selected.
			ItemSummaryReportRequested(_Contract, filterOption, project == null ? 0 : project.ID);
		}

		private void RefreshGrids()
		{
			// The job keeps its summary (contract total, placed, paid, withheld, retained) current
			// as postings and estimates change.
			_SummaryGrid.DataSource = Job.Summary.SummaryTable;
			_ItemsGrid.DataSource = Job.JobItemDataTable();

			// Each call builds new tables, so the grids rebind to fresh data rather than editing
			// rows in place.
			var postings = new DataTable();
			postings.Columns.Add("ID", typeof(int));
			postings.Columns.Add("Date", typeof(DateTime));
			postings.Columns.Add("Field Book No.", typeof(string));
			postings.Columns.Add("Items", typeof(int));
			postings.Columns.Add("Notes", typeof(string));
			foreach (JobPosting p in Job.PostingList)
				postings.Rows.Add(p.ID, p.PostingDate, p.FieldBookNumber, p.Items.Count, p.Notes);
			_PostingsGrid.DataSource = postings;

			var estimates = new DataTable();
			estimates.Columns.Add("ID", typeof(int));
			estimates.Columns.Add("From", typeof(DateTime));
			estimates.Columns.Add("To", typeof(DateTime));
			estimates.Columns.Add("Finalized", typeof(bool));
			estimates.Columns.Add("Retained", typeof(decimal));
			foreach (JobPayEstimate p in Job.EstimateList)
				estimates.Rows.Add(p.ID, p.DateFrom, p.DateTo, p.Finalized, p.RetainedAmount);
			_EstimatesGrid.DataSource = estimates;

			var mods = new DataTable();
			mods.Columns.Add("ID", typeof(int));
			mods.Columns.Add("Date", typeof(DateTime));
			mods.Columns.Add("Description", typeof(string));
			mods.Columns.Add("Approved", typeof(bool));
			mods.Columns.Add("Total", typeof(decimal));
			foreach (JobContractMod m in Job.ContractModList)
				mods.Rows.Add(m.ID, m.ModDate, m.ShortDescription, m.Approved, m.Total);
			_ContractModsGrid.DataSource = mods;
		}

		#endregion

		#region Designer

		/// <summary>
		/// Each call appends a tab page, so the call order sets the tab indices used by the report
		/// button.
		/// </summary>
		private static DataGridView NewGrid(TabControl tabs, string title)
		{
			var grid = new DataGridView
			{
				Dock = DockStyle.Fill,
				ReadOnly = true,
				AllowUserToAddRows = false,
				AllowUserToDeleteRows = false,
				SelectionMode = DataGridViewSelectionMode.FullRowSelect,
				MultiSelect = false,
				AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.DisplayedCells
			};
			var page = new TabPage(title);
			page.Controls.Add(grid);
			tabs.TabPages.Add(page);
			return grid;
		}

		private void InitializeComponent()
		{
			_HeaderLabel = new Label { Dock = DockStyle.Top, Height = 24, TextAlign = System.Drawing.ContentAlignment.MiddleLeft };
			_ToolStrip = new ToolStrip { GripStyle = ToolStripGripStyle.Hidden };
			_ProjectComboBox = new ToolStripComboBox { DropDownStyle = ComboBoxStyle.DropDownList, AutoSize = false, Width = 220, ToolTipText = "Project" };
			_AddPostingButton = new ToolStripButton("Add Posting", Properties.Resources.add, _AddPostingButton_Click);
			_EditPostingButton = new ToolStripButton("Edit Posting", Properties.Resources.book_edit, _EditPostingButton_Click);
			_DeletePostingButton = new ToolStripButton("Delete Posting", Properties.Resources.Delete, _DeletePostingButton_Click);
			_ReportButton = new ToolStripButton("Report Selected", Properties.Resources.printer, _ReportButton_Click);
			_ReportsDropDown = new ToolStripDropDownButton("Reports", Properties.Resources.printer);
			_ReportsDropDown.DropDownItems.Add(new ToolStripMenuItem("Local Job Reports...", null, _ReportFormMenuItem_Click));
			foreach (JobManagerReportEngine.ItemSummaryFilterOption option in Enum.GetValues(typeof(JobManagerReportEngine.ItemSummaryFilterOption)))
				_ReportsDropDown.DropDownItems.Add(new ToolStripMenuItem("Item Summary (" + option + ")", null, _ItemSummaryMenuItem_Click) { Tag = option });
			_ReportsDropDown.DropDownItems.Add(new ToolStripMenuItem("Posting Details of Selected Item", null, _ItemPostingDetailsMenuItem_Click));
			_ToolStrip.Items.AddRange(new ToolStripItem[] { _ProjectComboBox, new ToolStripSeparator(), _AddPostingButton, _EditPostingButton, _DeletePostingButton,
				new ToolStripSeparator(), _ReportButton, _ReportsDropDown });

			_TabControl = new TabControl { Dock = DockStyle.Fill };
			_SummaryGrid = NewGrid(_TabControl, "Summary");
			_ItemsGrid = NewGrid(_TabControl, "Items");
			_PostingsGrid = NewGrid(_TabControl, "Postings");
			_EstimatesGrid = NewGrid(_TabControl, "Pay Estimates");
			_ContractModsGrid = NewGrid(_TabControl, "Contract Modifications");
			_PostingsGrid.CellDoubleClick += _PostingsGrid_CellDoubleClick;

			SuspendLayout();
			ClientSize = new System.Drawing.Size(900, 600);
			Controls.Add(_TabControl);
			Controls.Add(_ToolStrip);
			Controls.Add(_HeaderLabel);
			Icon = Properties.Resources.book_edit_icon;
			Name = "JobManagerDockParentForm";
			ResumeLayout(false);
			PerformLayout();
		}

		#endregion
	}
}
