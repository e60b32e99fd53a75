using System;
using System.Data;
using System.Windows.Forms;

using DALRINOR.Common.DB.PCL;
using DALRINOR.Common.Utils;
using DALRINOR.WinForms.Controls;

namespace VELVATEC.ZENMEDOR.Core.Plugins
{
	/// <summary>
	/// Lists the supplemental descriptions in use, per pay item code, with how often each is used;
	/// the user types a new text beside the ones to clean up (for example to merge misspellings
	/// into one), and Apply replaces them everywhere.
	/// </summary>
	public class SupplementalDescriptionCleanupForm : ZENMEDORBaseForm
	{
		private DataTable _Table;

		private DataGridView _Grid;
		private Button _ApplyButton;
		private Button _CloseButton;

		public SupplementalDescriptionCleanupForm()
		{
			InitializeComponent();
			_Grid.SetDataGridViewDefaults();
			// This is set after SetDataGridViewDefaults; LoadDescriptions then locks every column
			// but Replace With.
			_Grid.ReadOnly = false;
			Load += Form_Load;
		}

		private void Form_Load(object sender, EventArgs e)
		{
			try
			{
				LoadDescriptions();
			}
			catch (Exception ex)
			{
				CommonUtils.DisplayException(ex, this);
			}
		}

		private void _ApplyButton_Click(object sender, EventArgs e)
		{
			try
			{
				// This commits the cell still being typed, or its text would be missed.
				_Grid.EndEdit();
				int replaced = 0;
				foreach (DataRow row in _Table.Rows)
				{
					string newDescription = row["NewDescription"].ToString().Trim();
					// Blank or unchanged entries are left alone; the trimmed new text is compared
					// with the stored text as is.
					if (newDescription.Length == 0 || newDescription == row["SupplementalDescription"].ToString())
						continue;

					// The replacement is keyed by pay item code and old text, so the same text
					// under another code is not touched.
					DALUtils.Procs.ExecuteNonQuery(CoreDBUtils.DBConnectionProvider, "dbo.SuppDesc_Replace",
						"@PayItemCode", row["PayItemCode"], "@OldDescription", row["SupplementalDescription"].ToString(), "@NewDescription", newDescription);
					replaced++;
				}
				MessageBox.Show(this, replaced + " supplemental description(s) replaced.", Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
				// Reloading shows the merged counts and clears Replace With.
				LoadDescriptions();
			}
			catch (Exception ex)
			{
				CommonUtils.DisplayException(ex, this);
			}
		}

		private void LoadDescriptions()
		{
			_Table = DALUtils.Procs.GetDataTable(CoreDBUtils.DBConnectionProvider, "dbo.SuppDesc_List");
			// This column is added here, not by the procedure, so each load starts it empty.
			_Table.Columns.Add("NewDescription", typeof(string));
			_Grid.DataSource = _Table;
			foreach (DataGridViewColumn column in _Grid.Columns)
				column.ReadOnly = column.DataPropertyName != "NewDescription";
			_Grid.Columns["NewDescription"].HeaderText = "Replace With";
		}

		private void InitializeComponent()
		{
			_Grid = new DataGridView { Dock = DockStyle.Fill, AllowUserToAddRows = false, AllowUserToDeleteRows = false, AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.DisplayedCells };
			_ApplyButton = new Button { Text = "&Apply", AutoSize = true };
			_CloseButton = new Button { Text = "&Close", AutoSize = true, DialogResult = DialogResult.Cancel };
			_ApplyButton.Click += _ApplyButton_Click;
			var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, AutoSize = true };
			buttons.Controls.Add(_CloseButton);
			buttons.Controls.Add(_ApplyButton);

			SuspendLayout();
			CancelButton = _CloseButton;
			ClientSize = new System.Drawing.Size(800, 500);
			Controls.Add(_Grid);
			Controls.Add(buttons);
			MinimizeBox = false;
			Name = "SupplementalDescriptionCleanupForm";
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			Text = "Supplemental Description Cleanup";
			ResumeLayout(false);
			PerformLayout();
		}
	}
}
