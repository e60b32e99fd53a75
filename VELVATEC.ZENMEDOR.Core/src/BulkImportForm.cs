/*
 * Lets the user choose which contracts from a bulk export or an online backup get loaded into the
 * database. When the form is first shown, it parses the export path on a worker behind a modal
 * status dialog and binds the resulting table to the grid. That table's Import, Exists and Failed
 * columns drive selection, the count label and the result reporting. The load button confirms any
 * overwrite and asks the overseer to close open contracts. It then runs the load on a second
 * worker with the importer created during parsing, so loading depends on a successful parse, which
 * is the only case that enables the button.
 */
using DALRINOR.Common;
using DALRINOR.Common.Extensions;
using DALRINOR.Common.Utils;
using DALRINOR.Common.WinForms;
using DALRINOR.WinForms.Controls;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using VELVATEC.ZENMEDOR.Core.Properties;

namespace VELVATEC.ZENMEDOR.Core
{
	/// <summary>
	/// The two modes differ in icon, title and whether the overwrite choice is shown; in restore
	/// mode overwrite is forced on.
	/// </summary>
	public class BulkImportForm : ZENMEDORBaseForm
	{
		#region Class Locals
		/// <summary>
		/// Bulk Import mode or Backup Restore mode
		/// </summary>
		public enum Mode { BulkImport, RestoreOnlineBackup }

		/// <summary>
		/// Selection options for the mass selection of contracts to load
		/// </summary>
		private enum SelectionOption { All, None, DoesNotExist }
		#endregion

		#region Instance Locals
		/// <summary>
		/// Path to exported contracts
		/// </summary>
		private string _BulkExportPath;

		/// <summary>
		/// Bulk import operations
		/// </summary>
		private ContractBulkImporter _BulkImporter;

		/// <summary>
		/// Contracts table displayed in grid
		/// </summary>
		private DataTable _ContractDataTable;

		/// <summary>
		/// Bulk import or online backup restore?
		/// </summary>
		private Mode _Mode;
		#endregion

		#region Constructors
		/// <summary>
		/// Default constructor
		/// </summary>
		/// <param name="mode">Bulk import</param>
		public BulkImportForm(string bulkExportPath, Mode mode)
			: this(bulkExportPath, mode, String.Empty)
		{
		}
		#endregion

		#region Constructors
		/// <summary>
		/// Constructor 
		/// </summary>
		/// <param name="mode">Current mode</param>
		public BulkImportForm(string bulkExportPath, Mode mode, string backupDate)
		{
			// InitializeComponent must run first, because the lines below use the designer-created
			// controls.
			InitializeComponent();

            _BulkExportPath = bulkExportPath;
			_Mode = mode;

			// With auto-generation off, only the six designer columns appear, each bound to a
			// table column through its DataPropertyName.
			_ContractsGrid.AutoGenerateColumns = false;
			Utilities.SetDataGridViewDefaults(_ContractsGrid);

			if (_Mode == Mode.BulkImport)
			{
				this.Icon = Resources.import_icon;
				this.Text = "Bulk Import ZENMEDOR Contracts";
				_OverwriteCheckBox.Visible = true;
			}
			else
			{
				this.Icon = Resources.cloud_icon;
				this.Text = String.Format("Restore Backed Up ZENMEDOR Contracts [Backup File: {0}]", backupDate);
				_OverwriteCheckBox.Visible = false;
				// The checkbox is hidden but checked, so a restore always overwrites, and the
				// import button always asks for confirmation.
				_OverwriteCheckBox.Checked = true;
			}
		}
		#endregion

		#region Form Events
		/// <summary>
		/// Shown processing
		/// </summary>
		private void Form_Shown(object sender, EventArgs e)
		{
			try
			{
				// The worker sets this flag, and it is read only after ShowDialog returns. A parse
				// exception is shown inside the worker and leaves it false.
				bool allGood = false;
				LongProcessStatusForm statusForm = null;
				string status = "Parsing backup file...";
				if (_Mode == Mode.BulkImport)
					status = "Parsing bulk export data...";

				ThreadStart worker = new ThreadStart(() =>
				{
					try
					{
						// The importer is created here and kept in a field, because the load
						// button reuses this same instance.
						_BulkImporter = new ContractBulkImporter(CoreDBUtils.ZENMEDOROverseer.UserInfo);
						_BulkImporter.ProgressChanged += (s, ea) => { statusForm.UpdateProgress(ea.ProgressPercentage); statusForm.SetSubStatus(ea.UserState.ToString()); };

						// The worker runs off the UI thread, so the dialog caption is set through
						// DoOnUIThread.
						this.DoOnUIThread(() => { statusForm.Text = "Status: " + status; });
						_ContractDataTable = _BulkImporter.ParseBulkContracts(_BulkExportPath);
						allGood = true;
					}
					catch (Exception ex)
					{
						CommonUtils.DisplayException(ex, this);
					}
				});
				statusForm = new LongProcessStatusForm(worker, status);
				Cursor = Cursors.WaitCursor;
				statusForm.ShowDialog(this);
				// Disposed, so the importer's progress handler that holds it drops its updates.
				statusForm.Dispose();
				Cursor = Cursors.Default;

				// After a failed parse the grid and load button stay disabled, so the other
				// handlers never see a missing table through the button.
				_ContractsGrid.Enabled = allGood;
				_ImportButton.Enabled = allGood;

				if (allGood)
				{
					_ContractsGrid.DataSource = _ContractDataTable;

				// Hooked only after a successful bind, so ticking an Import cell in the grid
				// refreshes the count label.
				_ContractDataTable.ColumnChanged += (s, ea) => { UpdateCountLabel(); };
					UpdateCountLabel();
				}
			}
			catch (Exception ex)
			{
				CommonUtils.DisplayException(ex, this);
			}
		}
		#endregion

		#region Controls Events
		/// <summary>
		/// Load seleted contracts event
		/// </summary>
		private void _ImportButton_Click(object sender, EventArgs e)
		{
			try
			{
				// Snapshot of rows marked as already in the database, taken before loading. After
				// the load it is compared with a fresh count to tell whether anything new arrived.
				int existsCount = _ContractDataTable.AsEnumerable().Count(r => (bool)r["Exists"]);
				if (_ContractDataTable.AsEnumerable().Count(r => (bool)r["Import"]) == 0)
				{
					SuperTooltip.Show("One or more files must be selected to load.", _ImportButton, 3000);
					return;
				}

				// Confirmation is asked whenever overwrite applies: always in restore mode, and in
				// import mode only when the checkbox is ticked.
				if (_Mode == Mode.RestoreOnlineBackup || (_Mode == Mode.BulkImport && _OverwriteCheckBox.Checked))
				{
					if (MessageBox.Show(this, "Selected contracts will overwrite any existing duplicate contract (marked as 'In DB'). This cannot be undone."
						+ Environment.NewLine + Environment.NewLine + "Continue?", "Load Selected Contracts",
						MessageBoxButtons.OKCancel, MessageBoxIcon.Question) == DialogResult.Cancel)
					{
						return;
					}
				}

				// The overseer can veto closing the open contracts by setting Cancel, in which
				// case nothing is loaded.
				CancelEventArgs cancelArgs = new CancelEventArgs();
				CoreDBUtils.ZENMEDOROverseer.RequestCloseAllContracts(cancelArgs);
				if (cancelArgs.Cancel)
					return;

				bool allGood = false;
				LongProcessStatusForm statusForm = null;
				ThreadStart worker = new ThreadStart(() =>
				{
					try
					{
						_BulkImporter.ProgressChanged += (s, ea) => { statusForm.UpdateProgress(ea.ProgressPercentage); statusForm.SetSubStatus(ea.UserState.ToString()); };

						this.DoOnUIThread(() => { statusForm.Text = "Status: Loading Selected Contracts"; });
						// The group text comes from a panel the designer leaves hidden, so it
						// normally stays as its initial text.
						_BulkImporter.LoadSelectedContracts(_GroupTextBox.Text, _OverwriteCheckBox.Checked);
						allGood = true;

						// Stored only after a load finishes without an exception. It holds the
						// folder of the export path rather than the path itself.
						CoreUtils.Settings.LastBulkImportPath = Path.GetDirectoryName(_BulkExportPath);
					}
					catch (Exception ex)
					{
						CommonUtils.DisplayException(ex, this);
					}
				});
				statusForm = new LongProcessStatusForm(worker, "Loading Selected Contracts...");
				Cursor = Cursors.WaitCursor;
				statusForm.ShowDialog(this);
				// Disposed, so the importer's progress handler that holds it drops its updates.
				statusForm.Dispose();
				Cursor = Cursors.Default;

				if (allGood)
				{
					// Rows the importer marked Failed are counted first. Any failure replaces the
					// summary message with the failure dialog.
					int failureCount = _ContractDataTable.AsEnumerable().Count(r => (bool)r["Failed"]);
					string title = "Restore Complete";
					if (_Mode == Mode.BulkImport)
						title = "Bulk Import Complete";

					if (failureCount > 0)
					{
						// present list of contracts that failed with reasons

						using (DataView view = new DataView(_ContractDataTable))
						{
							// Boolean column compared with true selects the failed rows. ToTable
							// hands the failure dialog a separate copy of them.
							view.RowFilter = "Failed=true";
							using (BulkImportFailureForm form = new BulkImportFailureForm(view.ToTable()))
								form.ShowDialog(this);
						}
					}
					else if (_ContractDataTable.AsEnumerable().Count(r => (bool)r["Exists"]) > existsCount || _OverwriteCheckBox.Checked == true)		// make sure new contract was loaded
					{
						MessageBox.Show(this, "All selected contracts were loaded.", title, MessageBoxButtons.OK, MessageBoxIcon.Information);
					}
					else
					{
						SuperTooltip.Show("No new contracts were loaded.", _ImportButton, 3000);
					}
				}
			}
			catch (Exception ex)
			{
				CommonUtils.DisplayException(ex, this);
			}
		}

		/// <summary>
		/// Select all contracts click event
		/// </summary>
		private void _MenuStripSelectAll_Click(object sender, EventArgs e)
		{
			ToggleSelection(SelectionOption.All);
		}

		/// <summary>
		/// Select contracts that don't exist click event
		/// </summary>
		private void _MenuStripSelectNotExists_Click(object sender, EventArgs e)
		{
			ToggleSelection(SelectionOption.DoesNotExist);
		}

		/// <summary>
		/// Deselect al contracts click event
		/// </summary>
		private void _MenuStripSelectNone_Click(object sender, EventArgs e)
		{
			ToggleSelection(SelectionOption.None);
		}

		/// <summary>
		/// Search for file event
		/// </summary>
		private void _SearchTextBox_Search(object sender, EventArgs e)
		{
			try
			{
				string search = _SearchTextBox.Text;
				// An empty search changes nothing, including when ToggleSelection calls this with
				// a null sender.
				if (String.IsNullOrEmpty(search))
					return;

				int index = -1;
				foreach (DataGridViewRow row in _ContractsGrid.Rows)
				{
					// Cells[2] is the third grid column, bound to ContractNumber. Matching is a
					// case-insensitive substring test, and only the first matching row is used.
					if (row.Cells[2].Value.ToString().ToLower().Contains(search.ToLower()))
					{
						index = row.Index;
						break;
					}
				}

				if (index >= 0)
				{
					// The current row is deselected before the match is selected, so the match
					// becomes the highlighted row.
					if (_ContractsGrid.CurrentRow != null)
						_ContractsGrid.CurrentRow.Selected = false;

					_ContractsGrid.Rows[index].Selected = true;
					// Scrolls so the selected row is the first visible row.
					_ContractsGrid.FirstDisplayedScrollingRowIndex = _ContractsGrid.SelectedRows[0].Index;
				}
			}
			catch (Exception ex)
			{
				CommonUtils.DisplayException(ex, this);
			}
		}
		#endregion

		#region Implementation
		/// <summary>
		/// Toggle selections for contracts
		/// </summary>
		/// <param name="option">Selection option to set (All, None, DoesNotExist)</param>
		private void ToggleSelection(SelectionOption option)
		{
			try
			{
				// The finally block still runs on this early return, rebinding the grid and
				// rerunning the search.
				if (_ContractDataTable == null || _ContractDataTable.Rows.Count == 0)
					return;

				// The grid is unbound while every row's Import value is rewritten, and rebound in
				// the finally block.
				_ContractsGrid.DataSource = null;
				Cursor = Cursors.WaitCursor;

				foreach (DataRow row in _ContractDataTable.Rows)
				{
					bool selected = false;
					// None matches no case, so selected stays false. DoesNotExist ticks only rows
					// whose Exists is false.
					switch (option)
					{
						case SelectionOption.All:
							selected = true;
							break;
						case SelectionOption.DoesNotExist:
							selected = !(bool)row["Exists"];
							break;
					}

					row["Import"] = selected;
				}
				// The ColumnChanged handler also fires for each row set above, so this final call
				// just guarantees the label is current.
				UpdateCountLabel();
			}
			catch (Exception ex)
			{
				CommonUtils.DisplayException(ex, this);
			}
			finally
			{
				Cursor = Cursors.Default;
				_ContractsGrid.DataSource = _ContractDataTable;

				// update select row
				_SearchTextBox_Search(null, EventArgs.Empty);
			}
		}

		/// <summary>
		/// Update count label
		/// </summary>
		private void UpdateCountLabel()
		{
			// Counts rows whose Import value is true. Each cast expects a non-null boolean in that
			// column.
			int checkedCount = _ContractDataTable.AsEnumerable().Count(r => (bool)r["Import"]);
			_CountLabel.Text = String.Format("{0} files to be loaded", checkedCount);
		}
		#endregion

		#region Windows Form Designer generated code
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		private System.Windows.Forms.TableLayoutPanel _TableLayoutPanel;
		private System.Windows.Forms.DataGridView _ContractsGrid;
		private System.Windows.Forms.TableLayoutPanel _TableLayoutPanelGroup;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.TextBox _GroupTextBox;
		private System.Windows.Forms.Button _ImportButton;
		/// <summary>
		/// Shows the short timed hints for an empty selection or when no new contracts were loaded,
		/// plus the hover help on the load button and the overwrite checkbox.
		/// </summary>
		private C1.Win.C1SuperTooltip.C1SuperTooltip SuperTooltip;
		private System.Windows.Forms.ContextMenuStrip _GridMenu;
		private System.Windows.Forms.ToolStripMenuItem _MenuStripSelectAll;
		private System.Windows.Forms.ToolStripMenuItem _MenuStripSelectNone;
		private System.Windows.Forms.ToolStripMenuItem _MenuStripSelectNotExists;
		private DALRINOR.WinForms.Controls.SearchTextBox _SearchTextBox;
		private System.Windows.Forms.Label _CountLabel;
		private System.Windows.Forms.CheckBox _OverwriteCheckBox;
		/// <summary>
		/// The only editable grid column. Its edits raise the table's ColumnChanged event, which
		/// updates the count label.
		/// </summary>
		private System.Windows.Forms.DataGridViewCheckBoxColumn _colImport;
		private System.Windows.Forms.DataGridViewCheckBoxColumn _colExists;
		private System.Windows.Forms.DataGridViewTextBoxColumn _colContractNumber;
		private System.Windows.Forms.DataGridViewTextBoxColumn _colYear;
		private System.Windows.Forms.DataGridViewTextBoxColumn _colGroup;
		private System.Windows.Forms.DataGridViewTextBoxColumn _colLocation;

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Required method for Designer support
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
			this._TableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
			this._TableLayoutPanelGroup = new System.Windows.Forms.TableLayoutPanel();
			this.label1 = new System.Windows.Forms.Label();
			this._GroupTextBox = new System.Windows.Forms.TextBox();
			this._ContractsGrid = new System.Windows.Forms.DataGridView();
			this._GridMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
			this._MenuStripSelectAll = new System.Windows.Forms.ToolStripMenuItem();
			this._MenuStripSelectNone = new System.Windows.Forms.ToolStripMenuItem();
			this._MenuStripSelectNotExists = new System.Windows.Forms.ToolStripMenuItem();
			this._ImportButton = new System.Windows.Forms.Button();
			this._SearchTextBox = new DALRINOR.WinForms.Controls.SearchTextBox();
			this._CountLabel = new System.Windows.Forms.Label();
			this._OverwriteCheckBox = new System.Windows.Forms.CheckBox();
			this.SuperTooltip = new C1.Win.C1SuperTooltip.C1SuperTooltip(this.components);
			this._colImport = new System.Windows.Forms.DataGridViewCheckBoxColumn();
			this._colExists = new System.Windows.Forms.DataGridViewCheckBoxColumn();
			this._colContractNumber = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this._colYear = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this._colGroup = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this._colLocation = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this._TableLayoutPanel.SuspendLayout();
			this._TableLayoutPanelGroup.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this._ContractsGrid)).BeginInit();
			this._GridMenu.SuspendLayout();
			this.SuspendLayout();
			// 
			// _TableLayoutPanel
			// 
			this._TableLayoutPanel.ColumnCount = 4;
			this._TableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this._TableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this._TableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this._TableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this._TableLayoutPanel.Controls.Add(this._TableLayoutPanelGroup, 1, 2);
			this._TableLayoutPanel.Controls.Add(this._ContractsGrid, 0, 1);
			this._TableLayoutPanel.Controls.Add(this._ImportButton, 3, 2);
			this._TableLayoutPanel.Controls.Add(this._SearchTextBox, 0, 0);
			this._TableLayoutPanel.Controls.Add(this._CountLabel, 0, 2);
			this._TableLayoutPanel.Controls.Add(this._OverwriteCheckBox, 2, 2);
			this._TableLayoutPanel.Dock = System.Windows.Forms.DockStyle.Fill;
			this._TableLayoutPanel.Location = new System.Drawing.Point(0, 0);
			this._TableLayoutPanel.Name = "_TableLayoutPanel";
			this._TableLayoutPanel.RowCount = 4;
			this._TableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this._TableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this._TableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this._TableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 17F));
			this._TableLayoutPanel.Size = new System.Drawing.Size(934, 547);
			this._TableLayoutPanel.TabIndex = 0;
			// 
			// _TableLayoutPanelGroup
			// 
			this._TableLayoutPanelGroup.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this._TableLayoutPanelGroup.AutoSize = true;
			this._TableLayoutPanelGroup.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this._TableLayoutPanelGroup.ColumnCount = 2;
			this._TableLayoutPanelGroup.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this._TableLayoutPanelGroup.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this._TableLayoutPanelGroup.Controls.Add(this.label1, 0, 0);
			this._TableLayoutPanelGroup.Controls.Add(this._GroupTextBox, 1, 0);
			this._TableLayoutPanelGroup.Location = new System.Drawing.Point(486, 500);
			this._TableLayoutPanelGroup.Name = "_TableLayoutPanelGroup";
			this._TableLayoutPanelGroup.RowCount = 1;
			this._TableLayoutPanelGroup.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this._TableLayoutPanelGroup.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 25F));
			this._TableLayoutPanelGroup.Size = new System.Drawing.Size(262, 26);
			this._TableLayoutPanelGroup.TabIndex = 7;
			this._TableLayoutPanelGroup.Visible = false;
			// 
			// label1
			// 
			this.label1.Anchor = System.Windows.Forms.AnchorStyles.Right;
			this.label1.AutoSize = true;
			this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.label1.ForeColor = System.Drawing.Color.Red;
			this.label1.Location = new System.Drawing.Point(3, 6);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(119, 13);
			this.label1.TabIndex = 0;
			this.label1.Text = "Group (debug only):";
			// 
			// _GroupTextBox
			// 
			this._GroupTextBox.Anchor = System.Windows.Forms.AnchorStyles.Left;
			this._GroupTextBox.Location = new System.Drawing.Point(128, 3);
			this._GroupTextBox.Name = "_GroupTextBox";
			this._GroupTextBox.Size = new System.Drawing.Size(131, 20);
			this._GroupTextBox.TabIndex = 1;
			// 
			// _ContractsGrid
			// 
			this._ContractsGrid.AllowUserToAddRows = false;
			this._ContractsGrid.AllowUserToDeleteRows = false;
			this._ContractsGrid.AllowUserToResizeRows = false;
			dataGridViewCellStyle1.BackColor = System.Drawing.SystemColors.InactiveCaption;
			dataGridViewCellStyle1.ForeColor = System.Drawing.SystemColors.InactiveCaptionText;
			this._ContractsGrid.AlternatingRowsDefaultCellStyle = dataGridViewCellStyle1;
			this._ContractsGrid.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.DisplayedCells;
			this._ContractsGrid.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
			this._colImport,
			this._colExists,
			this._colContractNumber,
			this._colYear,
			this._colGroup,
			this._colLocation});
			this._TableLayoutPanel.SetColumnSpan(this._ContractsGrid, 4);
			this._ContractsGrid.ContextMenuStrip = this._GridMenu;
			this._ContractsGrid.Dock = System.Windows.Forms.DockStyle.Fill;
			this._ContractsGrid.Location = new System.Drawing.Point(3, 29);
			this._ContractsGrid.Name = "_ContractsGrid";
			this._ContractsGrid.RowHeadersVisible = false;
			this._ContractsGrid.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
			this._ContractsGrid.Size = new System.Drawing.Size(928, 465);
			this._ContractsGrid.TabIndex = 4;
			// 
			// _GridMenu
			// 
			this._GridMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this._MenuStripSelectAll,
			this._MenuStripSelectNone,
			this._MenuStripSelectNotExists});
			this._GridMenu.Name = "_GridMenu";
			this._GridMenu.Size = new System.Drawing.Size(214, 70);
			// 
			// _MenuStripSelectAll
			// 
			this._MenuStripSelectAll.Name = "_MenuStripSelectAll";
			this._MenuStripSelectAll.Size = new System.Drawing.Size(213, 22);
			this._MenuStripSelectAll.Text = "Select all";
			this._MenuStripSelectAll.Click += new System.EventHandler(this._MenuStripSelectAll_Click);
			// 
			// _MenuStripSelectNone
			// 
			this._MenuStripSelectNone.Name = "_MenuStripSelectNone";
			this._MenuStripSelectNone.Size = new System.Drawing.Size(213, 22);
			this._MenuStripSelectNone.Text = "Select none";
			this._MenuStripSelectNone.Click += new System.EventHandler(this._MenuStripSelectNone_Click);
			// 
			// _MenuStripSelectNotExists
			// 
			this._MenuStripSelectNotExists.Name = "_MenuStripSelectNotExists";
			this._MenuStripSelectNotExists.Size = new System.Drawing.Size(213, 22);
			this._MenuStripSelectNotExists.Text = "Select files not in database";
			this._MenuStripSelectNotExists.Click += new System.EventHandler(this._MenuStripSelectNotExists_Click);
			// 
			// _ImportButton
			// 
			this._ImportButton.AutoSize = true;
			this._ImportButton.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this._ImportButton.Image = global::VELVATEC.ZENMEDOR.Core.Properties.Resources.Import;
			this._ImportButton.Location = new System.Drawing.Point(870, 500);
			this._ImportButton.Name = "_ImportButton";
			this._ImportButton.Padding = new System.Windows.Forms.Padding(2);
			this._ImportButton.Size = new System.Drawing.Size(61, 27);
			this._ImportButton.TabIndex = 8;
			this._ImportButton.Text = "&Load";
			this._ImportButton.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
			this.SuperTooltip.SetToolTip(this._ImportButton, "Load contracts that are checked<br>(any that are 'In DB' will be overwritten)");
			this._ImportButton.UseVisualStyleBackColor = true;
			this._ImportButton.Click += new System.EventHandler(this._ImportButton_Click);
			// 
			// _SearchTextBox
			// 
			this._TableLayoutPanel.SetColumnSpan(this._SearchTextBox, 4);
			this._SearchTextBox.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this._SearchTextBox.Location = new System.Drawing.Point(3, 3);
			this._SearchTextBox.Name = "_SearchTextBox";
			this._SearchTextBox.SearchPrompt = "Search for filename";
			this._SearchTextBox.Size = new System.Drawing.Size(261, 20);
			this._SearchTextBox.TabIndex = 10;
			this._SearchTextBox.Search += new System.EventHandler(this._SearchTextBox_Search);
			// 
			// _CountLabel
			// 
			this._CountLabel.Anchor = System.Windows.Forms.AnchorStyles.Left;
			this._CountLabel.AutoSize = true;
			this._CountLabel.Location = new System.Drawing.Point(3, 507);
			this._CountLabel.Name = "_CountLabel";
			this._CountLabel.Size = new System.Drawing.Size(0, 13);
			this._CountLabel.TabIndex = 11;
			// 
			// _OverwriteCheckBox
			// 
			this._OverwriteCheckBox.Anchor = System.Windows.Forms.AnchorStyles.Left;
			this._OverwriteCheckBox.AutoSize = true;
			this._OverwriteCheckBox.Location = new System.Drawing.Point(754, 505);
			this._OverwriteCheckBox.Name = "_OverwriteCheckBox";
			this._OverwriteCheckBox.Size = new System.Drawing.Size(110, 17);
			this._OverwriteCheckBox.TabIndex = 12;
			this._OverwriteCheckBox.Text = "Overwrite Existing";
			this.SuperTooltip.SetToolTip(this._OverwriteCheckBox, "If checked, loaded Contracts will overwrite any existing duplicated Contract in the database.");
			this._OverwriteCheckBox.UseVisualStyleBackColor = true;
			// 
			// SuperTooltip
			// 
			this.SuperTooltip.Font = new System.Drawing.Font("Tahoma", 8F);
			this.SuperTooltip.RightToLeft = System.Windows.Forms.RightToLeft.Inherit;
			// 
			// _colImport
			// 
			this._colImport.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.ColumnHeader;
			this._colImport.DataPropertyName = "Import";
			this._colImport.HeaderText = "Load";
			this._colImport.Name = "_colImport";
			this._colImport.ToolTipText = "If checked, file will be loaded into the database.";
			this._colImport.Width = 37;
			// 
			// _colExists
			// 
			this._colExists.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.ColumnHeader;
			this._colExists.DataPropertyName = "Exists";
			this._colExists.HeaderText = "In DB";
			this._colExists.Name = "_colExists";
			this._colExists.ReadOnly = true;
			this._colExists.Resizable = System.Windows.Forms.DataGridViewTriState.True;
			this._colExists.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Automatic;
			this._colExists.ToolTipText = "Whether the file to be imported already exists in the database.";
			this._colExists.Width = 59;
			// 
			// _colContractNumber
			// 
			this._colContractNumber.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.DisplayedCells;
			this._colContractNumber.DataPropertyName = "ContractNumber";
			this._colContractNumber.HeaderText = "Contract Number";
			this._colContractNumber.Name = "_colContractNumber";
			this._colContractNumber.ReadOnly = true;
			this._colContractNumber.Width = 112;
			// 
			// _colYear
			// 
			this._colYear.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.DisplayedCells;
			this._colYear.DataPropertyName = "Year";
			this._colYear.HeaderText = "Year";
			this._colYear.Name = "_colYear";
			this._colYear.ReadOnly = true;
			this._colYear.Width = 54;
			// 
			// _colGroup
			// 
			this._colGroup.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.DisplayedCells;
			this._colGroup.DataPropertyName = "Group";
			this._colGroup.HeaderText = "Group";
			this._colGroup.Name = "_colGroup";
			this._colGroup.Visible = false;
			this._colGroup.Width = 61;
			// 
			// _colLocation
			// 
			this._colLocation.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
			this._colLocation.DataPropertyName = "Location";
			this._colLocation.HeaderText = "Location";
			this._colLocation.Name = "_colLocation";
			this._colLocation.ReadOnly = true;
			// 
			// BulkImportForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(934, 547);
			this.Controls.Add(this._TableLayoutPanel);
			this.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.MinimizeBox = false;
			this.Name = "BulkImportForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Backup Restore";
			this.Shown += new System.EventHandler(this.Form_Shown);
			this._TableLayoutPanel.ResumeLayout(false);
			this._TableLayoutPanel.PerformLayout();
			this._TableLayoutPanelGroup.ResumeLayout(false);
			this._TableLayoutPanelGroup.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this._ContractsGrid)).EndInit();
			this._GridMenu.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		#endregion
	}
}
