using System;
using System.Data;
using System.Linq;
using System.Windows.Forms;

using DALRINOR.Common.Utils;
using DALRINOR.WinForms.Controls;
using VELVATEC.ZENMEDOR.Core;

namespace VELVATEC.ZENMEDOR.LocalJobManager
{
	/// <summary>
	/// Lists the job items of a posting's project with the quantity placed in the posting; the user
	/// enters the quantities, and the items with a quantity are handed back.
	/// </summary>
	public class PostingPayItemsListForm : ZENMEDORBaseForm
	{
		private DataTable _ItemsTable;
		private DataGridView _Grid;
		private Button _OKButton;
		private Button _CancelButton;

		private PostingPayItemsListForm(Job job, JobPosting posting)
		{
			InitializeComponent();

			// The job's items of the posting's project, with the posting's quantities.
			_ItemsTable = job.JobItemDataTable();
			_ItemsTable.Columns.Add("Qty", typeof(decimal));
			// ToList copies the rows first, because deleting rows while enumerating the Rows
			// collection itself would change it mid-loop. The continue skips reading a row once it
			// is deleted.
			foreach (DataRow row in _ItemsTable.Rows.Cast<DataRow>().ToList())
			{
				if ((int)row["ProjectID"] != posting.ProjectID)
				{
					row.Delete();
					continue;
				}
				JobPostingItem postingItem = posting.Items.FirstOrDefault(pi => pi.Item.ID == (int)row["ID"]);
				// Items not yet in the posting start at zero.
				row["Qty"] = postingItem == null ? 0m : postingItem.Quantity;
			}
			// Drops the deleted rows for good. Otherwise they stay in Rows, and reading "Qty" from
			// them later would throw.
			_ItemsTable.AcceptChanges();

			_Grid.SetDataGridViewDefaults();
			_Grid.DataSource = _ItemsTable;
			// The grid's columns exist only once binding completes, so read-only and hidden
			// settings are applied here.
			_Grid.DataBindingComplete += (s, e) =>
			{
				foreach (DataGridViewColumn column in _Grid.Columns)
					column.ReadOnly = column.DataPropertyName != "Qty";
				_Grid.Columns["ID"].Visible = false;
				_Grid.Columns["ProjectID"].Visible = false;
			};
		}

		/// <summary>
		/// Returns the rows (ID, Qty) of the items given a quantity, or null when cancelled.
		/// </summary>
		public static DataRow[] AddPayItemQuantitiesToPosting(JobManagerSettings settings, Job job, JobPosting posting)
		{
			using (var frm = new PostingPayItemsListForm(job, posting))
			{
				if (frm.ShowDialog() != DialogResult.OK)
					return null;
				// A cleared cell leaves DBNull; it is excluded the same way as zero.
				return frm._ItemsTable.AsEnumerable().Where(r => r["Qty"] != DBNull.Value && (decimal)r["Qty"] != 0).ToArray();
			}
		}

		private void _OKButton_Click(object sender, EventArgs e)
		{
			try
			{
				// Commits a cell still being edited, so its value is in the table before the rows
				// are read.
				_Grid.EndEdit();
				DialogResult = DialogResult.OK;
				Close();
			}
			catch (Exception ex)
			{
				CommonUtils.DisplayException(ex, this);
			}
		}

		private void InitializeComponent()
		{
			_Grid = new DataGridView { Dock = DockStyle.Fill, AllowUserToAddRows = false, AllowUserToDeleteRows = false, AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.DisplayedCells };
			_OKButton = new Button { Text = "OK", Image = Properties.Resources.accept, TextImageRelation = TextImageRelation.ImageBeforeText, AutoSize = true };
			_CancelButton = new Button { Text = "Cancel", Image = Properties.Resources.cancel, TextImageRelation = TextImageRelation.ImageBeforeText, AutoSize = true, DialogResult = DialogResult.Cancel };
			_OKButton.Click += _OKButton_Click;
			var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, AutoSize = true };
			buttons.Controls.Add(_CancelButton);
			buttons.Controls.Add(_OKButton);

			SuspendLayout();
			AcceptButton = _OKButton;
			CancelButton = _CancelButton;
			ClientSize = new System.Drawing.Size(700, 450);
			Controls.Add(_Grid);
			Controls.Add(buttons);
			MinimizeBox = false;
			Name = "PostingPayItemsListForm";
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			Text = "Pay Item Quantities";
			ResumeLayout(false);
			PerformLayout();
		}
	}
}
