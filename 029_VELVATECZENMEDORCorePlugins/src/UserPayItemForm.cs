using System;
using System.Data;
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

		private void _SaveButton_Click(object sender, EventArgs e)
		{
			try
			{
				_Grid.EndEdit();
				// The current row's edit stays pending in its DataRowView until the row is left.
				_Grid.BindingContext[_Table].EndCurrentEdit();
				foreach (DataRow row in _Table.Rows)
				{
					if (row.RowState == DataRowState.Deleted)
					{
						DALUtils.Procs.ExecuteNonQuery(CoreDBUtils.DBConnectionProvider, "dbo.UserPayItemCodes_Delete", "@ID", row["ID", DataRowVersion.Original]);
					}
					else if (row.RowState == DataRowState.Added || row.RowState == DataRowState.Modified)
					{
						if (row["PayItemCode"] == DBNull.Value || row["Units"].ToString().Trim().Length == 0)
							throw new CorePluginsException("Each user-defined pay item code needs a code and units.");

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
			_Grid = new DataGridView { Dock = DockStyle.Fill };
			_SaveButton = new Button { Text = "&Save", AutoSize = true };
			_CloseButton = new Button { Text = "&Close", AutoSize = true, DialogResult = DialogResult.Cancel };
			_SaveButton.Click += _SaveButton_Click;
			var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, AutoSize = true };
			buttons.Controls.Add(_CloseButton);
			buttons.Controls.Add(_SaveButton);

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
