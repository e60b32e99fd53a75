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
    /// A contract modification of a job: changed or new items; once approved, a balancing mod
    /// changes the job items' quantities, any other mod adds its items to the job.
    /// </summary>
    public class JobContractMod : IDisposable
    {
        private readonly List<JobContractModItem> _Items = new List<JobContractModItem>();

        /// <summary>
        /// itemRows hold ItemID, Reason, PayItemCode, SpecYear, SupplementalDescription, Quantity,
        /// Price (and Description and Units when the row has them).
        /// </summary>
        public JobContractMod(int id, int projectID, DateTime modDate, string shortDescription, string longDescription, bool approved, DataRow[] itemRows)
        {
            ID = id;
            ProjectID = projectID;
            ModDate = modDate;
            ShortDescription = shortDescription;
            LongDescription = longDescription;
            Approved = approved;
            foreach (var row in itemRows)
            {
                var columns = row.Table.Columns;
                var payItem = columns.Contains("Description") && row["Description"] != DBNull.Value && row["Description"].ToString().Length > 0
                    ? new PayItem(row["SpecYear"].ToString(), Convert.ToInt32(row["PayItemCode"]), row["Description"].ToString(), row["Units"].ToString(), false, false, row["SupplementalDescription"].ToString())
                    : new PayItem(row["SpecYear"].ToString(), Convert.ToInt32(row["PayItemCode"]), row["SupplementalDescription"].ToString());
                var item = new JobItem(Convert.ToInt32(row["ItemID"]), projectID, payItem, Convert.ToDecimal(row["Quantity"]), Convert.ToDecimal(row["Price"]), 0m, 0m, 0m);
                _Items.Add(new JobContractModItem(item, row["Reason"].ToString()));
            }
        }

        public int ID { get; set; }

        public int ProjectID { get; set; }

        public DateTime ModDate { get; set; }

        public string ShortDescription { get; set; }

        public string LongDescription { get; set; }

        public bool Approved { get; set; }

        /// <summary>
        /// True when the mod balances quantities of existing job items rather than adding items.
        /// </summary>
        public bool BalancingMod { get; set; }

        public bool Imported { get; set; }

        public List<JobContractModItem> Items { get { return _Items; } }

        /// <summary>
        /// The sum of quantity times price over the mod's items.
        /// </summary>
        public decimal Total
        {
            get { return _Items.Sum(i => i.Item.Quantity * i.Item.Price); }
        }

        public void AddItem(JobContractModItem item)
        {
            _Items.Add(item);
        }

        public void RemoveItem(JobContractModItem item)
        {
            _Items.Remove(item);
        }

        /// <summary>
        /// Writes the mod and its items (replacing what is stored for it); a new mod (ID 0) takes
        /// the ID the database gives it.
        /// </summary>
        public void Save(int contractID)
        {
            using (var ltScope = new LocalTransactionScope(CoreDBUtils.DBConnectionProvider))
            {
                ID = Convert.ToInt32(Procs.GetScalar(ltScope, "dbo.JOB_InsertContractMod",
                    "@ContractID", contractID, "@ID", ID, "@ProjectID", ProjectID, "@ContModDate", ModDate,
                    "@ShortDescription", ShortDescription ?? string.Empty, "@LongDescription", LongDescription ?? string.Empty,
                    "@Approved", Approved, "@BalancingMod", BalancingMod));
                foreach (var item in _Items)
                {
                    Procs.ExecuteNonQuery(ltScope, "dbo.JOB_InsertContractModItem",
                        "@ContractID", contractID, "@ContModID", ID, "@ItemID", item.Item.ID, "@Reason", item.Reason ?? string.Empty,
                        "@PayItemCode", item.Item.PayItem.PayItemCode, "@SpecYear", item.Item.PayItem.SpecYear,
                        "@SupplementalDescription", item.Item.PayItem.SupplementalDescription ?? string.Empty,
                        "@Quantity", item.Item.Quantity, "@Price", item.Item.Price);
                }
                ltScope.Complete();
            }
            Imported = false;
        }

        /// <summary>
        /// Records the approval (or its withdrawal) and applies it to the job's items in the
        /// database.
        /// </summary>
        public void Approve(int contractID)
        {
            Procs.ExecuteNonQuery(CoreDBUtils.DBConnectionProvider, "dbo.JOB_ApproveContractMod",
                "@ContractID", contractID, "@ContModID", ID, "@Approved", Approved);
        }

        /// <summary>
        /// The mod's PMUMOD line and a PMUMODITEM line per item, tab separated.
        /// </summary>
        internal string LegacyExportString()
        {
            var export = new StringBuilder();
            export.AppendLine(string.Format("PMUMOD{0}{1}{0}{2}{0}{3}{0}{4}{0}{5}{0}{6}", "\t", ID, ProjectID, ModDate.ToShortDateString(),
                ShortDescription, (LongDescription ?? string.Empty).Replace(Environment.NewLine, "¶"), Approved));
            foreach (var item in _Items)
            {
                export.AppendLine(string.Format("PMUMODITEM{0}{1}{0}{2}{0}{3}{0}{4}{0}{5}{0}{6}{0}{7}", "\t", item.Item.ID,
                    item.Item.PayItem.PayItemCode, item.Item.PayItem.SpecYear,
                    (item.Item.PayItem.SupplementalDescription ?? string.Empty).Replace(Environment.NewLine, "¶"),
                    item.Item.Quantity, item.Item.Price, item.Reason));
            }
            return export.ToString();
        }

        public void Dispose()
        {
            _Items.Clear();
        }
    }
}
