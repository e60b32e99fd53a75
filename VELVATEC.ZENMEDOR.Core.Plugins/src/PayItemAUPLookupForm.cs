using System;
using System.Data;
using System.Windows.Forms;

using DALRINOR.Common.DB.PCL;
using DALRINOR.Common.Utils;
using DALRINOR.WinForms.Controls;

namespace VELVATEC.ZENMEDOR.Core.Plugins
{
	/// <summary>
	/// The pay item code list (spec year, code, description, units and average unit price); with
	/// aupOnly, only the items that have an average unit price. Typing in the search box filters the
	/// list by code or description.
	/// </summary>
	public class PayItemAUPLookupForm : ZENMEDORBaseForm
	{
		private readonly bool _AUPOnly;
		private DataView _DataView;

		private TextBox _SearchTextBox;
		private DataGridView _Grid;
		private Label _CountLabel;

		public PayItemAUPLookupForm()
			: this(false)
		{
		}

		public PayItemAUPLookupForm(bool aupOnly)
		{
			_AUPOnly = aupOnly;
			InitializeComponent();
			Text = aupOnly ? "Average Unit Price Item List" : "Pay Item Code List";
			_Grid.SetDataGridViewDefaults();
			Load += Form_Load;
		}

		private void Form_Load(object sender, EventArgs e)
		{
			try
			{
				DataTable table = DALUtils.Procs.GetDataTable(CoreDBUtils.DBConnectionProvider, "dbo.PayItem_ListPayItemCodes", "@AUPOnly", _AUPOnly);
				_DataView = new DataView(table);
				_Grid.DataSource = _DataView;
				UpdateCount();
			}
			catch (Exception ex)
			{
				CommonUtils.DisplayException(ex, this);
			}
		}

		private void _SearchTextBox_TextChanged(object sender, EventArgs e)
		{
			try
			{
				// Typing can come before Form_Load has built the view, or after its query failed;
				// filtering waits for the view.
				if (_DataView == null)
					return;
				// This makes the text literal for a RowFilter LIKE: quotes are doubled, and [, %
				// and * are bracketed. '[' goes first, or it would catch the brackets added for %
				// and *; "5%" becomes "5[%]".
				string text = _SearchTextBox.Text.Trim().Replace("'", "''").Replace("[", "[[]").Replace("%", "[%]").Replace("*", "[*]");
				// Codes match from the start and descriptions anywhere; Convert lets LIKE work on
				// a code column that is not text. Empty text shows every row.
				_DataView.RowFilter = text.Length == 0 ? string.Empty
					: string.Format("Convert(PayItemCode, 'System.String') LIKE '{0}%' OR Description LIKE '%{0}%'", text);
				UpdateCount();
			}
			catch (Exception ex)
			{
				CommonUtils.DisplayException(ex, this);
			}
		}

		private void UpdateCount()
		{
			_CountLabel.Text = string.Format("{0} item(s)", _DataView.Count);
		}

		private void InitializeComponent()
		{
			_SearchTextBox = new TextBox { Dock = DockStyle.Top };
			_Grid = new DataGridView { Dock = DockStyle.Fill, ReadOnly = true, AllowUserToAddRows = false, AllowUserToDeleteRows = false, AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.DisplayedCells };
			_CountLabel = new Label { Dock = DockStyle.Bottom, Height = 20 };
			var searchLabel = new Label { Dock = DockStyle.Top, Height = 18, Text = "Search (code or description):" };
			_SearchTextBox.TextChanged += _SearchTextBox_TextChanged;

			SuspendLayout();
			ClientSize = new System.Drawing.Size(800, 550);
			Controls.Add(_Grid);
			Controls.Add(_SearchTextBox);
			Controls.Add(searchLabel);
			Controls.Add(_CountLabel);
			MinimizeBox = false;
			Name = "PayItemAUPLookupForm";
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			ResumeLayout(false);
			PerformLayout();
		}
	}
}
