using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using VELVATEC.Common.DB;
using static DALRINOR.Common.DB.PCL.DALUtils;

namespace VELVATEC.ZENMEDOR.Core
{
    /// <summary>
    /// A pay estimate of a job: the quantities paid (and withheld) for a period, less the retained
    /// amount.
    /// </summary>
    public class JobPayEstimate : IDisposable
    {
        private readonly List<JobPayEstimateItem> _Items = new List<JobPayEstimateItem>();

        public JobPayEstimate(int id, DateTime dateFrom, DateTime dateTo, bool finalized, decimal retainedAmount)
        {
            ID = id;
            DateFrom = dateFrom;
            DateTo = dateTo;
            Finalized = finalized;
            RetainedAmount = retainedAmount;
        }

        /// <summary>
        /// itemRows hold the job item's ID ("ItemID" or "ID"), QtyPaid and QtyWithheld.
        /// </summary>
        public static JobPayEstimate Load(int id, DateTime dateFrom, DateTime dateTo, bool finalized, decimal retainedAmount, DataRow[] itemRows, List<JobItem> jobItems)
        {
            var estimate = new JobPayEstimate(id, dateFrom, dateTo, finalized, retainedAmount);
            foreach (var row in itemRows)
            {
                int itemID = Convert.ToInt32(row.Table.Columns.Contains("ItemID") ? row["ItemID"] : row["ID"]);
                var jobItem = jobItems.FirstOrDefault(ji => ji.ID == itemID);
                if (jobItem == null)
                {
                    throw new CoreException("Pay estimate " + id + " names job item " + itemID + ", which the job does not have.");
                }
                estimate._Items.Add(new JobPayEstimateItem(jobItem, Convert.ToDecimal(row["QtyPaid"]), Convert.ToDecimal(row["QtyWithheld"])));
            }
            return estimate;
        }

        public int ID { get; set; }

        public DateTime DateFrom { get; set; }

        public DateTime DateTo { get; set; }

        public bool Finalized { get; set; }

        public decimal RetainedAmount { get; set; }

        public bool Imported { get; set; }

        public List<JobPayEstimateItem> Items { get { return _Items; } }

        public void AddEstimateItemAt(int index, JobPayEstimateItem item)
        {
            _Items.Insert(index, item);
        }

        public void RemoveEstimateItem(JobPayEstimateItem item)
        {
            _Items.Remove(item);
        }

        /// <summary>
        /// Writes the estimate and its items (replacing what is stored for it); a new estimate (ID 0)
        /// takes the ID the database gives it.
        /// </summary>
        public void Save(int contractID)
        {
            using (var ltScope = new LocalTransactionScope(CoreDBUtils.DBConnectionProvider))
            {
                ID = Convert.ToInt32(Procs.GetScalar(ltScope, "dbo.JOB_InsertPayEstimate",
                    "@ContractID", contractID, "@PayEstID", ID, "@EstDateFrom", DateFrom, "@EstDateTo", DateTo,
                    "@Finalized", Finalized, "@RetainedAmt", RetainedAmount));
                foreach (var item in _Items)
                {
                    Procs.ExecuteNonQuery(ltScope, "dbo.JOB_InsertPayEstimateItem",
                        "@ContractID", contractID, "@EstimateID", ID, "@ItemID", item.Item.ID,
                        "@QtyPaid", item.QtyPaid, "@QtyWithheld", item.QtyWithheld);
                }
                // As Job.DeletePayEstimate does: the job items' paid and withheld quantities follow.
                Procs.ExecuteNonQuery(ltScope, "dbo.JOB_UpdateJobItemsQtyPaidWithheld", "@ContractID", contractID);
                ltScope.Complete();
            }
            Imported = false;
        }

        /// <summary>
        /// The estimate's PMUEST line and a PMUESTITEM line per item, tab separated.
        /// </summary>
        internal string LegacyExportString()
        {
            var export = new StringBuilder();
            export.AppendLine(string.Format("PMUEST{0}{1}{0}{2}{0}{3}{0}{4}{0}{5}{0}{6}", "\t", ID, 0, DateFrom.ToShortDateString(),
                DateTo.ToShortDateString(), Finalized, RetainedAmount));
            foreach (var item in _Items)
            {
                export.AppendLine(string.Format("PMUESTITEM{0}{1}{0}{2}{0}{3}", "\t", item.Item.ID, item.QtyPaid, item.QtyWithheld));
            }
            return export.ToString();
        }

        public void Dispose()
        {
            _Items.Clear();
        }
    }
}
