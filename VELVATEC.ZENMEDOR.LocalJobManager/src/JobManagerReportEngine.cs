using System;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Windows.Forms;

using VELVATEC.ZENMEDOR.Core;
using VELVATEC.ZENMEDOR.Core.Reports;
using VisualHint.SmartPropertyGrid;
using PropertyGrid = VisualHint.SmartPropertyGrid.PropertyGrid;

namespace VELVATEC.ZENMEDOR.LocalJobManager
{
	/// <summary>
	/// The local job reports: item summary, daily posting, pay estimate, contract modification and
	/// item posting details. Each report's data set is made from the job as loaded (its items,
	/// postings, pay estimates and modifications): table 0 the report's detail rows, table 1 its
	/// header (contract, location, awarded vendor and the report's own fields).
	/// </summary>
	public class JobManagerReportEngine : ReportEngine
	{
		/// <summary>
		/// Which job items the item summary lists.
		/// </summary>
		public enum ItemSummaryFilterOption
		{
			AllItems = 0,
			ItemsWithQuantityPlaced = 1,
			ItemsWithoutQuantityPlaced = 2
		}

		public const string ITEM_SUMMARY = "ItemSummary";
		public const string DAILY_POSTING = "DailyPosting";
		public const string PAY_ESTIMATE = "PayEstimate";
		public const string CONTRACT_MOD = "ContractMod";
		public const string ITEM_POSTING_DETAILS = "ItemPostingDetails";

		private readonly JobManagerSettings _Settings;

		public JobManagerReportEngine(JobManagerSettings settings)
		{
			_Settings = settings;
		}

		public override string ReportFilenameWithoutExtension
		{
			get { return "LocalJobs"; }
		}

		public override string ReportFormTitle
		{
			get { return "Local Job Reports"; }
		}

		#region Report Form

		protected override void PopulateReportInfoList()
		{
			AddReportInfo(ITEM_SUMMARY, "Item Summary", "The job's pay items with the quantities placed, paid and withheld.");
			AddReportInfo(DAILY_POSTING, "Daily Postings", "Every posting of the job with its items and quantities.");
			AddReportInfo(PAY_ESTIMATE, "Pay Estimates", "Every pay estimate of the job with the quantities paid and withheld.");
			AddReportInfo(CONTRACT_MOD, "Contract Modifications", "Every contract modification of the job with its items.");
		}

		protected override void SetupReportOptions(PropertyGrid propertyGrid, PropertyEnumerator rootEnum)
		{
		}

		/// <summary>
		/// Lets the user pick the local job to report on.
		/// </summary>
		public override bool SelectContract(Form parentForm)
		{
			int contractID = OpenJobForm.SelectJob(_Settings.ContractListFormSettings);
			if (contractID == 0)
				return false;

			Contract contract = Contract.Load(contractID);
			if (contract == null || contract.Job == null)
				return false;

			Contract = contract;
			return true;
		}

		/// <summary>
		/// The report form's reports cover the whole job: every posting, estimate or modification.
		/// </summary>
		protected override bool GenerateReportDataSet(SqlConnection connection)
		{
			// Reload so the report shows what is stored now.
			Contract contract = Contract.Load(Contract.ID);
			switch (ReportID)
			{
				case ITEM_SUMMARY:
					return GenerateItemSummaryReportData(contract, ItemSummaryFilterOption.AllItems, ProjectID);
				case DAILY_POSTING:
					return GenerateDailyPostingReportData(contract, 0);
				case PAY_ESTIMATE:
					return GeneratePayEstimateReportData(contract, 0);
				case CONTRACT_MOD:
					return GenerateContractModReportData(contract, 0);
				default:
					return false;
			}
		}

		#endregion

		#region Report Data

		/// <summary>
		/// The job's items (of one project, or all when projectID is 0) that pass the filter.
		/// </summary>
		public bool GenerateItemSummaryReportData(Contract contract, ItemSummaryFilterOption filterOption, int projectID)
		{
			DataTable items = contract.Job.JobItemDataTable();
			foreach (DataRow row in items.Rows.Cast<DataRow>().ToList())
			{
				bool placed = (decimal)row["Placed"] != 0;
				if ((projectID != 0 && (int)row["ProjectID"] != projectID)
					|| (filterOption == ItemSummaryFilterOption.ItemsWithQuantityPlaced && !placed)
					|| (filterOption == ItemSummaryFilterOption.ItemsWithoutQuantityPlaced && placed))
					row.Delete();
			}
			items.AcceptChanges();
			items.TableName = "Items";

			return SetReportData(contract, ITEM_SUMMARY, items, "Filter", filterOption.ToString());
		}

		/// <summary>
		/// The items of one posting (or of every posting when postingID is 0).
		/// </summary>
		public bool GenerateDailyPostingReportData(Contract contract, int postingID)
		{
			DataTable table = NewItemTable("Postings", "PostingID", "PostingDate", "FieldBookNumber", "Notes");
			foreach (JobPosting posting in contract.Job.PostingList.Where(p => postingID == 0 || p.ID == postingID))
			{
				foreach (JobPostingItem item in posting.Items)
					AddItemRow(table, item.Item, item.Quantity, posting.ID, posting.PostingDate, posting.FieldBookNumber, posting.Notes);
			}
			return SetReportData(contract, DAILY_POSTING, table, "PostingID", postingID.ToString());
		}

		/// <summary>
		/// The items of one pay estimate (or of every estimate when estimateID is 0), quantity being
		/// the quantity paid.
		/// </summary>
		public bool GeneratePayEstimateReportData(Contract contract, int estimateID)
		{
			DataTable table = NewItemTable("PayEstimates", "EstimateID", "DateFrom", "DateTo", "QtyWithheld");
			foreach (JobPayEstimate estimate in contract.Job.EstimateList.Where(p => estimateID == 0 || p.ID == estimateID))
			{
				foreach (JobPayEstimateItem item in estimate.Items)
					AddItemRow(table, item.Item, item.QtyPaid, estimate.ID, estimate.DateFrom, estimate.DateTo, item.QtyWithheld);
			}
			return SetReportData(contract, PAY_ESTIMATE, table, "EstimateID", estimateID.ToString());
		}

		/// <summary>
		/// The items of one contract modification (or of every one when contModID is 0).
		/// </summary>
		public bool GenerateContractModReportData(Contract contract, int contModID)
		{
			DataTable table = NewItemTable("ContractMods", "ModID", "ModDate", "ShortDescription", "Reason");
			foreach (JobContractMod mod in contract.Job.ContractModList.Where(m => contModID == 0 || m.ID == contModID))
			{
				foreach (JobContractModItem item in mod.Items)
					AddItemRow(table, item.Item, item.Item.Quantity, mod.ID, mod.ModDate, mod.ShortDescription, item.Reason);
			}
			return SetReportData(contract, CONTRACT_MOD, table, "ModID", contModID.ToString());
		}

		/// <summary>
		/// The posting history of one item, as the job window made it: details first, then its header.
		/// </summary>
		public void PopulateItemPostingDetailsReportData(Contract contract, DataTable headerTable, DataTable detailsTable)
		{
			ReportID = ITEM_POSTING_DETAILS;
			Contract = contract;
			ReportDataSet = new DataSet();
			ReportDataSet.Tables.Add(detailsTable.Copy());
			ReportDataSet.Tables.Add(headerTable.Copy());
		}

		#endregion

		#region Private Methods

		private static DataTable NewItemTable(string name, string idColumn, string column1, string column2, string column3)
		{
			var table = new DataTable(name);
			table.Columns.Add(idColumn, typeof(int));
			table.Columns.Add(column1, typeof(object));
			table.Columns.Add(column2, typeof(object));
			table.Columns.Add(column3, typeof(object));
			table.Columns.Add("PayItemCode", typeof(int));
			table.Columns.Add("PayItemDescription", typeof(string));
			table.Columns.Add("PayItemUnits", typeof(string));
			table.Columns.Add("Price", typeof(decimal));
			table.Columns.Add("Quantity", typeof(decimal));
			table.Columns.Add("Total", typeof(decimal));
			return table;
		}

		private static void AddItemRow(DataTable table, JobItem item, decimal quantity, int id, object value1, object value2, object value3)
		{
			table.Rows.Add(id, value1, value2, value3, item.PayItemCode, item.PayItemDescription, item.PayItemUnits, item.Price, quantity, item.Price * quantity);
		}

		/// <summary>
		/// Makes the report's data set: the detail table, then a one-row header; true when there are
		/// detail rows.
		/// </summary>
		private bool SetReportData(Contract contract, string reportID, DataTable details, string fieldName, string fieldValue)
		{
			ReportID = reportID;
			Contract = contract;

			var header = new DataTable("Header");
			header.Columns.Add("ContractNumber", typeof(string));
			header.Columns.Add("Location", typeof(string));
			header.Columns.Add("AwardedVendor", typeof(string));
			header.Columns.Add(fieldName, typeof(string));
			header.Rows.Add(contract.ContractNumber, contract.Location,
				contract.Job.AwardedVendor == null ? string.Empty : contract.Job.AwardedVendor.Name, fieldValue);

			ReportDataSet = new DataSet();
			ReportDataSet.Tables.Add(details);
			ReportDataSet.Tables.Add(header);
			return details.Rows.Count > 0;
		}

		#endregion
	}
}
