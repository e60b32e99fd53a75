using System;
using System.Data;
using System.Linq;
using System.Windows.Forms;

using DALRINOR.Common.DB.PCL;
using DALRINOR.Common.Utils;

namespace VELVATEC.ZENMEDOR.Core.Plugins
{
	/// <summary>
	/// Adds, edits and deletes the user-defined pay item codes (code group, code, description,
	/// units, average unit price, obsolete) in a grid; Save writes the changed rows.
	/// </summary>
	public class UserPayItemForm : ZENMEDORBaseForm
	{
		private DataTable _Table;

		private DataGridView _Grid;
		private Button _AddButton;
		private Button _DeleteButton;
		private Button _SaveButton;
		private Button _CloseButton;

		public UserPayItemForm()
		{
			// No auto-sized columns: the grid's new-row line breaks auto sizing under Mono.
			InitializeComponent();
			Load += Form_Load;
			FormClosing += Form_FormClosing;
		}

		private void Form_Load(object sender, EventArgs e)
		{
			try
			{
				LoadCodes();
			}
			catch (Exception ex)
			{
				CommonUtils.DisplayException(ex, this);
			}
		}

		private void Form_FormClosing(object sender, FormClosingEventArgs e)
		{
			try
			{
				_Grid.EndEdit();
				if (_Table != null && _Table.GetChanges() != null
					&& MessageBox.Show(this, "Discard the unsaved changes?", Text, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
					e.Cancel = true;
			}
			catch (Exception ex)
			{
				CommonUtils.DisplayException(ex, this);
			}
		}

		// Rows are added and deleted here, through the table and its binding, not through the grid's own
		// new-row line: under Mono each entry into that line commits a blank row.
		private void _AddButton_Click(object sender, EventArgs e)
		{
			try
			{
				// Mono's grid opens an edit on Alt+A as on any key; one it cannot store (an empty number) would hold the current cell.
				if (!_Grid.EndEdit())
					_Grid.CancelEdit();
				_Table.Rows.Add();
				_Grid.CurrentCell = _Grid.Rows[_Grid.Rows.Count - 1].Cells["CodeGroup"];
				_Grid.Focus();
			}
			catch (Exception ex)
			{
				CommonUtils.DisplayException(ex, this);
			}
		}

		private void _DeleteButton_Click(object sender, EventArgs e)
		{
			try
			{
				// An edit left open would be stored by row index, so into the row after a deleted one.
				if (!_Grid.EndEdit())
					_Grid.CancelEdit();
				// Under Mono a row header click selects its row without making it the current one.
				var rows = _Grid.SelectedRows.Count > 0 ? _Grid.SelectedRows.Cast<DataGridViewRow>() : new[] { _Grid.CurrentRow }.Where(r => r != null);
				foreach (var view in rows.Select(r => (DataRowView)r.DataBoundItem).ToList())
					view.Delete();
				_Grid.Focus();
			}
			catch (Exception ex)
			{
				CommonUtils.DisplayException(ex, this);
			}
		}

		private void _SaveButton_Click(object sender, EventArgs e)
		{
			try
			{
				_Grid.EndEdit();
				// The current row's edit stays pending in its DataRowView until the row is left.
				_Grid.BindingContext[_Table].EndCurrentEdit();
				// Added rows left blank (but for the ID the table numbers) are dropped; every other new or
				// changed row is checked before any is written.
				foreach (DataRow row in _Table.Select(null, null, DataViewRowState.Added))
					if (row.ItemArray.Skip(1).All(v => v.ToString().Trim().Length == 0))
						row.Delete();
				foreach (DataRow row in _Table.Select(null, null, DataViewRowState.Added | DataViewRowState.ModifiedCurrent))
					if (row["PayItemCode"] == DBNull.Value || row["Units"].ToString().Trim().Length == 0)
						throw new CorePluginsException("Each user-defined pay item code needs a code and units.");
				foreach (DataRow row in _Table.Rows)
				{
					if (row.RowState == DataRowState.Deleted)
					{
						DALUtils.Procs.ExecuteNonQuery(CoreDBUtils.DBConnectionProvider, "dbo.UserPayItemCodes_Delete", "@ID", row["ID", DataRowVersion.Original]);
					}
					else if (row.RowState == DataRowState.Added || row.RowState == DataRowState.Modified)
					{
						DALUtils.Procs.ExecuteNonQuery(CoreDBUtils.DBConnectionProvider, "dbo.UserPayItemCodes_Save",
							"@ID", row.RowState == DataRowState.Added || row["ID"] == DBNull.Value ? 0 : row["ID"],
							"@CodeGroup", row["CodeGroup"].ToString(),
							"@PayItemCode", row["PayItemCode"],
							"@Description", row["Description"].ToString(),
							"@Units", row["Units"].ToString(),
							"@AUP", row["AUP"] == DBNull.Value ? 0m : row["AUP"],
							"@Obsolete", row["Obsolete"] != DBNull.Value && (bool)row["Obsolete"]);
					}
				}
				LoadCodes();
			}
			catch (Exception ex)
			{
				CommonUtils.DisplayException(ex, this);
			}
			// Under Mono, once a button has taken the focus from a cell edit, a click back into the grid does not take it back.
			_Grid.Focus();
		}

		private void LoadCodes()
		{
			_Table = DALUtils.Procs.GetDataTable(CoreDBUtils.DBConnectionProvider, "dbo.UserPayItemCodes_List");
			_Table.AcceptChanges();
			_Grid.DataSource = _Table;
			_Grid.Columns["ID"].Visible = false;
		}

		private void InitializeComponent()
		{
			_Grid = new DataGridView { Dock = DockStyle.Fill, AllowUserToAddRows = false };
			_AddButton = new Button { Text = "&Add", AutoSize = true };
			_DeleteButton = new Button { Text = "&Delete", AutoSize = true };
			_SaveButton = new Button { Text = "&Save", AutoSize = true };
			_CloseButton = new Button { Text = "&Close", AutoSize = true, DialogResult = DialogResult.Cancel };
			_SaveButton.Click += _SaveButton_Click;
			_AddButton.Click += _AddButton_Click;
			_DeleteButton.Click += _DeleteButton_Click;
			var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, AutoSize = true };
			buttons.Controls.Add(_CloseButton);
			buttons.Controls.Add(_SaveButton);
			buttons.Controls.Add(_DeleteButton);
			buttons.Controls.Add(_AddButton);

			SuspendLayout();
			CancelButton = _CloseButton;
			ClientSize = new System.Drawing.Size(800, 500);
			Controls.Add(_Grid);
			Controls.Add(buttons);
			MinimizeBox = false;
			Name = "UserPayItemForm";
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			Text = "User Defined Pay Item Codes";
			ResumeLayout(false);
			PerformLayout();
		}
	}
}
