/*
 * Writes a contract, an estimate or data derived from them to a file the user picks, with each
 * dialog and message box owned by CoreDBUtils.ZENMEDOROverseer.HostingWindow. Most methods build a
 * default file name, show a SaveFileDialog, return without writing anything if the user cancels,
 * write the data and then confirm the destination with a message box. Methods that take
 * ProjectEstimatorSettings open the dialog at LastExportPath and store the chosen folder back, so
 * the next export starts where the last one went. The CSV and Field Manager exports hand off to
 * forms instead of writing a file here.
 */
using System;
using System.IO;
using System.Windows.Forms;
using VELVATEC.ZENMEDOR.Core;
using DALRINOR.Common.PCL;
using DALRINOR.Common.Extensions.PCL;
using DALRINOR.ExceptionHandling.WinForms;
using System.Collections.Generic;
using System.Data;

namespace VELVATEC.ZENMEDOR.ProjectEstimator
{
	internal static class ExportUtils
	{
		/// <summary>
		/// Both numbers are cleaned of invalid path characters before the comparison, so the
		/// project suffix is added only when the cleaned values differ ignoring case; for example,
		/// "C12" and "c12" give "C12", while "C12" and "P7" give "C12 - P7". The DataTable is
		/// disposed as soon as ExportToTextForm.Export returns.
		/// </summary>
		public static void ExportEstimateToCSV(Estimate estimate, string contractNumber, string projectNumber)
		{
			projectNumber = PortableUtils.RemoveInvalidFilePathCharacters(projectNumber);
			string defaultFileName = PortableUtils.RemoveInvalidFilePathCharacters(contractNumber);
			if (defaultFileName.EqualsIgnoreCase(projectNumber) == false)
				defaultFileName += " - " + projectNumber;
            using (DataTable dt = estimate.GetItemsAsDataTable())
            {
                ExportToTextForm.Export(dt, CoreDBUtils.ZENMEDOROverseer.HostingWindow, defaultFileName);
            }

		}
		public static void ExportEstimate(Contract contract, int projectID, int estimateID, string projectNumber, ProjectEstimatorSettings settings)
		{
			projectNumber = PortableUtils.RemoveInvalidFilePathCharacters(projectNumber);
			string filePath = string.Empty;
			string defaultFileName = PortableUtils.RemoveInvalidFilePathCharacters(contract.ContractNumber);
			if (defaultFileName.EqualsIgnoreCase(projectNumber) == false)
				defaultFileName += " - " + projectNumber;
			using (SaveFileDialog sfd = new SaveFileDialog())
			{
				sfd.Filter = "ZENMEDOR Estimate|*" + ZENMEDORFileExtension.ZenmedorEstimate;
                sfd.InitialDirectory = settings.LastExportPath;
				sfd.Title = "Specify ZENMEDOR file for export:";
				sfd.FileName = defaultFileName + ZENMEDORFileExtension.ZenmedorEstimate;
				// Cancelling returns before LastExportPath changes, so only a confirmed choice
				// moves the remembered folder.
				if (sfd.ShowDialog(CoreDBUtils.ZENMEDOROverseer.HostingWindow) == DialogResult.Cancel) return;
				filePath = sfd.FileName;
                settings.LastExportPath = Path.GetDirectoryName(filePath);
			}

			// The write happens after the dialog is disposed; if ExportEstimate throws, the
			// success message is never shown.
			contract.ExportEstimate(filePath, projectID, estimateID);
			MessageBox.Show(CoreDBUtils.ZENMEDOROverseer.HostingWindow,
							"Estimate Exported to: " + Environment.NewLine + filePath,
							"Export Successful", MessageBoxButtons.OK, MessageBoxIcon.Information);
		}

		public static void ExportContract(Contract contract, ProjectEstimatorSettings settings)
		{
			string filePath = string.Empty;
			using (SaveFileDialog sfd = new SaveFileDialog())
			{
                sfd.Filter = "ZENMEDOR Contract|*" + ZENMEDORFileExtension.ZenmedorContract;
                sfd.InitialDirectory = settings.LastExportPath;
                sfd.Title = "Select ZENMEDOR file for export:";
				// Unlike the estimate exports, the suggested name comes from
				// Contract.ExportContractFileName rather than from cleaned contract and project
				// numbers.
				sfd.FileName = Contract.ExportContractFileName(contract.ContractNumber, ZENMEDORFileExtension.ZenmedorContract);
				if (sfd.ShowDialog(CoreDBUtils.ZENMEDOROverseer.HostingWindow) == DialogResult.Cancel) return;
				filePath = sfd.FileName;
                settings.LastExportPath = Path.GetDirectoryName(filePath);
			}

			contract.Export(filePath);

			MessageBox.Show(CoreDBUtils.ZENMEDOROverseer.HostingWindow,
							 "Contract Exported to: " + Environment.NewLine + filePath,
							 "Export Successful", MessageBoxButtons.OK, MessageBoxIcon.Information); 
		}

		public static void ExportRoadConductorJob(Contract contract, ProjectEstimatorSettings settings)
		{
			string defaultJobName = string.Empty;
			string defaultJobDescription = string.Empty;
			bool isTracking = false;
			List<int> projectIDs = new List<int>();
			DateTime earliestBeginDate = DateTime.MinValue;
			DateTime latestEndDate = DateTime.MinValue;
			// A false result from the options form ends the export before any job data is built.
			if (!CreateRoadConductorJobOptionsForm.GetOptions(contract, out isTracking, out defaultJobName, out defaultJobDescription, out projectIDs, out earliestBeginDate, out latestEndDate))
				return;

			// The job data is built before the save dialog, so cancelling the dialog discards it;
			// a null result ends the export without any message.
			DataSet dsRoadConductor = Contract.CreateRoadConductorJob(contract.ID, projectIDs, isTracking, defaultJobName, defaultJobDescription, earliestBeginDate, latestEndDate);
			if (dsRoadConductor == null) return;

            string filePath = string.Empty;
			using (SaveFileDialog sfd = new SaveFileDialog())
			{
				sfd.Filter = "Road Conductor Job|*" + ZENMEDORFileExtension.RoadConductorJob;
                sfd.InitialDirectory = settings.LastExportPath;
                sfd.Title = "Select File for export:";
				sfd.FileName = Contract.ExportContractFileName(contract.ContractNumber, ZENMEDORFileExtension.RoadConductorJob);
				if (sfd.ShowDialog(CoreDBUtils.ZENMEDOROverseer.HostingWindow) == DialogResult.Cancel) return;
				filePath = sfd.FileName;
                settings.LastExportPath = Path.GetDirectoryName(filePath);
			}

			// WriteSchema embeds the table schema in the XML, so the file can be read back into a
			// DataSet with the same tables and column types.
			dsRoadConductor.WriteXml(filePath, XmlWriteMode.WriteSchema);

			MessageBox.Show(CoreDBUtils.ZENMEDOROverseer.HostingWindow,
							 "Road Conductor Job exported to: " + Environment.NewLine + filePath,
							 "Export Successful", MessageBoxButtons.OK, MessageBoxIcon.Information); 
		}

		public static void ExportToFieldManager(Contract contract, ProjectEstimatorSettings settings)
		{
			int specYear = contract.GetPayItemSpecYear();
			// GetPayItemSpecYear returns the MIXED_SPEC_YEAR value when the pay items disagree,
			// and the export stops before the Field Manager form is created.
			if (specYear == Contract.MIXED_SPEC_YEAR)
			{
				MessageBox.Show(CoreDBUtils.ZENMEDOROverseer.HostingWindow,
					"The Contract you have selected contains one or more items with mixed spec years." +
					"All pay items must have the same spec year to export to Field Manager.", "Cannot Export to Field Manager",
					MessageBoxButtons.OK, MessageBoxIcon.Stop);
				return;
			}

            // The form receives the settings and is disposed once its modal dialog closes.
            using (ExportToFieldManagerForm efmf = new ExportToFieldManagerForm(contract, settings))
            {
                efmf.ShowDialog(CoreDBUtils.ZENMEDOROverseer.HostingWindow);
            }
		}
		
		public static void ExportTrnsPortXML(int projectID, int estimateID, Contract contract)
		{
			// The checks run in a fixed order and each failure shows one message and returns, so
			// the user sees only the first problem found. The description is trimmed first, so a
			// description of only spaces counts as empty.
			Project project = contract.ProjectByID(projectID);
			Estimate estimate = project.EstimateByID(estimateID);
			if (project.Description.Trim().IsNullOrEmpty())
			{
				MessageBox.Show(CoreDBUtils.ZENMEDOROverseer.HostingWindow,
								 "Project description cannot be empty.",
								 "Project Description Empty", MessageBoxButtons.OK, MessageBoxIcon.Stop);
				return;
			}

			// Only the count of each returned collection is used here; the offending items
			// themselves are not shown.
			if (estimate.ValidateItems_MissingSuppDesc().Count > 0)
			{
				MessageBox.Show(CoreDBUtils.ZENMEDOROverseer.HostingWindow,
								"One or more items that require Supplemental Description is blank. " +
								"\r\n\r\nRun Estimate Validation to correct.",
								"Missing Supplemental Description(s)", MessageBoxButtons.OK, MessageBoxIcon.Stop);
				return;
			}

			if (estimate.ValidateItems_MissingCategory().Count > 0)
			{
				MessageBox.Show(CoreDBUtils.ZENMEDOROverseer.HostingWindow,
								"One or more items has no category. " +
								"\r\n\r\nRun Estimate Validation to correct.",
								"Missing Category", MessageBoxButtons.OK, MessageBoxIcon.Stop);
				return;
			}

			if (estimate.ValidateItems_JALLETECLumpSumWholeQuantities().Count > 0)
			{
				MessageBox.Show(CoreDBUtils.ZENMEDOROverseer.HostingWindow,
								"One or more Lump Sum items has a total quantity that is greater than 1. " +
								"\r\n\r\nRun Estimate Validation to correct.",
								"Invalid Qty for Lump Sum", MessageBoxButtons.OK, MessageBoxIcon.Stop);
				return;
			}

			if (estimate.ValidateItems_MismatchedPrices().Count > 0)
			{
				MessageBox.Show(CoreDBUtils.ZENMEDOROverseer.HostingWindow,
								"One or more items has mismatched prices across categories/breakdown id. " +
								"\r\n\r\nRun Estimate Validation to correct.",
								"Mismatched Price(s)", MessageBoxButtons.OK, MessageBoxIcon.Stop);
				return;
			}
			
			// The name is composed the same way as in the other exports: contract number, plus " -
			// " and the project number when the cleaned values differ.
			string defaultFileName = PortableUtils.RemoveInvalidFilePathCharacters(project.ProjectNumber);

			string defaultContractNumber = PortableUtils.RemoveInvalidFilePathCharacters(contract.ContractNumber);
			if (defaultContractNumber.EqualsIgnoreCase(defaultFileName) == false)
				defaultContractNumber += " - " + defaultFileName;
			
			using (SaveFileDialog sfd = new SaveFileDialog())
			{
				// This dialog neither starts at nor updates LastExportPath. DefaultExt adds ".xml"
				// when the user types a name without an extension, and defaultContractNumber is
				// reused to hold the chosen full path.
				sfd.DefaultExt = "xml";
				sfd.FileName = defaultContractNumber;
				sfd.Filter = "Trns*Port XML File|*.xml";
				sfd.OverwritePrompt = true;
				sfd.Title = "Save Trns*Port XML File";
				if (sfd.ShowDialog(CoreDBUtils.ZENMEDOROverseer.HostingWindow) == DialogResult.Cancel) return;
				defaultContractNumber = sfd.FileName;
			}

			// The XML is generated from the IDs only after a path is chosen, so cancelling avoids
			// building it.
			string xmlData = Estimate.ExportToTrnsPortXML(contract.ID, projectID, estimateID);

			// File.Delete does nothing when the file does not exist, so saving to a new path needs
			// no extra check.
			File.Delete(defaultContractNumber);
			File.WriteAllText(defaultContractNumber, xmlData);
			
			MessageBox.Show(CoreDBUtils.ZENMEDOROverseer.HostingWindow,
							 "Trns*Port XML data exported to: " + Environment.NewLine + defaultContractNumber,
							 "Export Trns*Port XML",
							 MessageBoxButtons.OK, MessageBoxIcon.Information);
		}

		/// <summary>
		/// The XML text is written unchanged, and fileName is suggested exactly as passed, without
		/// the path-character cleaning the other exports apply.
		/// </summary>
		public static void ExportWebContract(string xmlContract, string fileName, ProjectEstimatorSettings settings)
		{
			string filePath = string.Empty;
			using (SaveFileDialog sfd = new SaveFileDialog())
			{
                sfd.Filter = "ZENMEDOR Web Contract|*" + ZENMEDORFileExtension.ZenmedorWebContract;
                sfd.InitialDirectory = settings.LastExportPath;
                sfd.Title = "Select ZENMEDOR file for export:";
				sfd.FileName = fileName;
				if (sfd.ShowDialog(CoreDBUtils.ZENMEDOROverseer.HostingWindow) == DialogResult.Cancel) return;
				filePath = sfd.FileName;
                settings.LastExportPath = Path.GetDirectoryName(filePath);
			}

			// WriteAllText creates the file or replaces an existing one with the given text.
			File.WriteAllText(filePath, xmlContract);

			MessageBox.Show(CoreDBUtils.ZENMEDOROverseer.HostingWindow,
				"Contract Exported to: " + Environment.NewLine + filePath,
				"Export Successful", MessageBoxButtons.OK, MessageBoxIcon.Information); 
		}
	}
}
