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
    /// A daily posting of a job: the quantities placed on one day, noted in a field book.
    /// </summary>
    public class JobPosting : IDisposable
    {
        /// <summary>
        /// The ID of a posting not yet saved; Save gives it one.
        /// </summary>
        public const int NEWPOSTINGID = 0;

        private readonly List<JobPostingItem> _Items = new List<JobPostingItem>();

        public JobPosting(int id, int projectID, DateTime postingDate, string fieldBookNumber, string notes)
        {
            ID = id;
            ProjectID = projectID;
            PostingDate = postingDate;
            FieldBookNumber = fieldBookNumber;
            Notes = notes;
        }

        /// <summary>
        /// itemRows hold the job item's ID ("ItemID" or "ID") and the quantity ("Qty" or "Quantity").
        /// </summary>
        public JobPosting(int id, int projectID, DateTime postingDate, string fieldBookNumber, string notes, DataRow[] itemRows, List<JobItem> jobItems)
            : this(id, projectID, postingDate, fieldBookNumber, notes)
        {
            foreach (var row in itemRows)
            {
                int itemID = Convert.ToInt32(row.Table.Columns.Contains("ItemID") ? row["ItemID"] : row["ID"]);
                decimal quantity = Convert.ToDecimal(row.Table.Columns.Contains("Qty") ? row["Qty"] : row["Quantity"]);
                var jobItem = jobItems.FirstOrDefault(ji => ji.ID == itemID);
                if (jobItem == null)
                {
                    throw new CoreException("Posting " + id + " names job item " + itemID + ", which the job does not have.");
                }
                _Items.Add(new JobPostingItem(jobItem, quantity));
            }
        }

        public int ID { get; set; }

        public int ProjectID { get; set; }

        public DateTime PostingDate { get; set; }

        public string FieldBookNumber { get; set; }

        public string Notes { get; set; }

        public bool Imported { get; set; }

        public List<JobPostingItem> Items { get { return _Items; } }

        public void AddItem(JobPostingItem item)
        {
            _Items.Add(item);
        }

        public void RemoveItem(JobPostingItem item)
        {
            _Items.Remove(item);
        }

        public void RemoveItem(int index)
        {
            _Items.RemoveAt(index);
        }

        /// <summary>
        /// The sum of price times quantity placed over the items.
        /// </summary>
        public decimal Total
        {
            get { return _Items.Sum(i => i.Item.Price * i.Quantity); }
        }

        /// <summary>
        /// One row per item: Index (1-based), ItemID, PayItemCode, PayItemDescription, PayItemUnits,
        /// Quantity, Price and TotalPrice.
        /// </summary>
        public DataTable ItemDataTable()
        {
            var table = new DataTable("JobPostingItems");
            table.Columns.Add("Index", typeof(int));
            table.Columns.Add("ItemID", typeof(int));
            table.Columns.Add("PayItemCode", typeof(int));
            table.Columns.Add("PayItemDescription", typeof(string));
            table.Columns.Add("PayItemUnits", typeof(string));
            table.Columns.Add("Quantity", typeof(decimal));
            table.Columns.Add("Price", typeof(decimal));
            table.Columns.Add("TotalPrice", typeof(decimal));
            for (int i = 0; i < _Items.Count; i++)
            {
                var item = _Items[i];
                table.Rows.Add(i + 1, item.Item.ID, item.Item.PayItemCode, item.Item.PayItemDescription, item.Item.PayItemUnits,
                    item.Quantity, item.Item.Price, item.Item.Price * item.Quantity);
            }
            return table;
        }

        /// <summary>
        /// Writes the posting and its items (replacing what is stored for it); a new posting (ID 0)
        /// takes the ID the database gives it.
        /// </summary>
        public void Save(int contractID)
        {
            using (var ltScope = new LocalTransactionScope(CoreDBUtils.DBConnectionProvider))
            {
                ID = Convert.ToInt32(Procs.GetScalar(ltScope, "dbo.JOB_InsertPosting",
                    "@ContractID", contractID, "@PostingID", ID, "@ProjectID", ProjectID,
                    "@PostingDate", PostingDate, "@FBNo", FieldBookNumber ?? string.Empty, "@Notes", Notes ?? string.Empty));
                foreach (var item in _Items)
                {
                    Procs.ExecuteNonQuery(ltScope, "dbo.JOB_InsertPostingItem",
                        "@ContractID", contractID, "@PostingID", ID, "@ItemID", item.Item.ID, "@Qty", item.Quantity);
                }
                // As Job.DeletePosting does: the job items' placed quantities follow their postings.
                Procs.ExecuteNonQuery(ltScope, "dbo.JOB_UpdateJobItemsQtyPlaced", "@ContractID", contractID);
                ltScope.Complete();
            }
            Imported = false;
        }

        /// <summary>
        /// The posting's PMUPOST line and a PMUPOSTITEM line per item, tab separated.
        /// </summary>
        internal string LegacyExportString()
        {
            var export = new StringBuilder();
            export.AppendLine(string.Format("PMUPOST{0}{1}{0}{2}{0}{3}{0}{4}{0}{5}", "\t", ID, ProjectID, PostingDate.ToShortDateString(),
                FieldBookNumber, (Notes ?? string.Empty).Replace(Environment.NewLine, "¶")));
            foreach (var item in _Items)
            {
                export.AppendLine(string.Format("PMUPOSTITEM{0}{1}{0}{2}", "\t", item.Item.ID, item.Quantity));
            }
            return export.ToString();
        }

        public void Dispose()
        {
            _Items.Clear();
        }
    }
}
