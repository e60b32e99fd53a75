using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;

using DALRINOR.Common.PCL;
using DALRINOR.Common.Utils;
using VELVATEC.ZENMEDOR.Core;

namespace VELVATEC.ZENMEDOR.ProjectEstimator
{
	/// <summary>
	/// Exports the contract's projects to Field Manager: the checked projects' default estimates as
	/// one comma-separated file, a line per item (project, line, item code, spec year, description,
	/// supplemental description, units, quantity, unit price, total).
	/// </summary>
	internal class ExportToFieldManagerForm : ZENMEDORBaseForm
	{
		private readonly Contract _Contract;
		private readonly ProjectEstimatorSettings _Settings;

		private CheckedListBox _ProjectsListBox;
		private Button _ExportButton;
		private Button _CancelButton;

		public ExportToFieldManagerForm(Contract contract, ProjectEstimatorSettings settings)
		{
			_Contract = contract;
			_Settings = settings;
			InitializeComponent();

			Text = "Export to Field Manager - " + contract.ContractNumber;
			foreach (Project project in contract.Projects)
				_ProjectsListBox.Items.Add(project, true);
		}

		/// <summary>
		/// Writes the file for the given projects.
		/// </summary>
		public static void WriteFile(Contract contract, System.Collections.Generic.IEnumerable<Project> projects, string filePath)
		{
			var text = new StringBuilder();
			text.AppendLine("ContractNumber,ProjectNumber,Line,PayItemCode,SpecYear,Description,SupplementalDescription,Units,Quantity,UnitPrice,TotalPrice");
			foreach (Project project in projects)
			{
				Estimate estimate = project.DefaultEstimate;
				// A project with no default estimate adds no lines. If every checked project lacks
				// one, the file holds only the header.
				if (estimate == null)
					continue;

				// Line numbers restart at 1 for each project.
				int line = 0;
				foreach (EstimateItem item in estimate.Items)
				{
					line++;
					// Numbers use the invariant culture so the decimal separator is always a
					// period, e.g. 1234.5 rather than 1234,5, which would split into two fields.
					text.AppendLine(string.Join(",", new[]
					{
						CoreUtils.FixStringForCSVExport(contract.ContractNumber), CoreUtils.FixStringForCSVExport(project.ProjectNumber), line.ToString(),
						item.PayItem.PayItemCode.ToString(), CoreUtils.FixStringForCSVExport(item.PayItem.SpecYear), CoreUtils.FixStringForCSVExport(item.PayItem.Description),
						CoreUtils.FixStringForCSVExport(item.PayItem.SupplementalDescription), CoreUtils.FixStringForCSVExport(item.PayItem.Units),
						item.Quantity.ToString(System.Globalization.CultureInfo.InvariantCulture), item.UnitPrice.ToString(System.Globalization.CultureInfo.InvariantCulture),
						item.TotalPrice.ToString(System.Globalization.CultureInfo.InvariantCulture)
					}));
				}
			}
			// Replaces any existing file at the path.
			File.WriteAllText(filePath, text.ToString());
		}

		private void _ExportButton_Click(object sender, EventArgs e)
		{
			try
			{
				// The items were added as Project objects, so the checked ones cast back directly.
				var projects = _ProjectsListBox.CheckedItems.Cast<Project>().ToList();
				if (projects.Count == 0)
				{
					MessageBox.Show(this, "Select at least one Project to export.", Text, MessageBoxButtons.OK, MessageBoxIcon.Hand);
					return;
				}

				string filePath;
				using (SaveFileDialog sfd = new SaveFileDialog())
				{
					sfd.Filter = "Field Manager Import File|*.csv";
					sfd.InitialDirectory = _Settings.LastExportPath;
					sfd.Title = "Select File for export:";
					// Characters not allowed in file names are removed from the contract number
					// before it is offered as the default name.
					sfd.FileName = PortableUtils.RemoveInvalidFilePathCharacters(_Contract.ContractNumber) + ".csv";
					if (sfd.ShowDialog(this) == DialogResult.Cancel) return;
					filePath = sfd.FileName;
					// The folder is saved as soon as a file is chosen, before the write, so it is
					// kept even if the write fails.
					_Settings.LastExportPath = Path.GetDirectoryName(filePath);
				}

				WriteFile(_Contract, projects, filePath);
				MessageBox.Show(this, "Field Manager file exported to: " + Environment.NewLine + filePath,
					"Export Successful", MessageBoxButtons.OK, MessageBoxIcon.Information);
				// The form closes only after a successful write; on an error it stays open for
				// another try.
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
			_ProjectsListBox = new CheckedListBox { Dock = DockStyle.Fill, CheckOnClick = true, DisplayMember = "ProjectNumberWithLocation" };
			_ExportButton = new Button { Text = "&Export...", AutoSize = true };
			_CancelButton = new Button { Text = "Cancel", AutoSize = true, DialogResult = DialogResult.Cancel };
			_ExportButton.Click += _ExportButton_Click;
			var label = new Label { Dock = DockStyle.Top, Height = 20, Text = "Projects to export (their default estimates):" };
			var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, AutoSize = true };
			buttons.Controls.Add(_CancelButton);
			buttons.Controls.Add(_ExportButton);

			SuspendLayout();
			AcceptButton = _ExportButton;
			CancelButton = _CancelButton;
			ClientSize = new System.Drawing.Size(480, 320);
			Controls.Add(_ProjectsListBox);
			Controls.Add(label);
			Controls.Add(buttons);
			MinimizeBox = false;
			Name = "ExportToFieldManagerForm";
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			ResumeLayout(false);
			PerformLayout();
		}
	}
}
