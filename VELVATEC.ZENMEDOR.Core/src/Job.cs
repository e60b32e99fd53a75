/*
 * Holds one contract's job in memory: its awarded vendor, its job items keyed by ID, and its
 * postings, pay estimates and contract mods. It also keeps each job item's placed, paid and
 * withheld quantities in step with those records. A Job is built in one of three ways: by
 * CreateJob from a stored procedure, by the public constructor from a job row plus a DataSet of
 * named tables, or by ParseLegacyExportData from tab-separated lines. In every path job items are
 * loaded before postings and estimates, because those take JobItemList to resolve their items. The
 * Add, Edit and Delete methods write each change to the database at once and then call
 * RefreshJobItemsAndSummary, which recomputes quantities from the full record lists and updates a
 * lazily built JobSummary. Save instead writes the header and whole collections, guided by change
 * flags that OnPropertyChanged and the Imported setter raise and that Save clears.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Diagnostics;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;
using static DALRINOR.Common.DB.PCL.DALUtils;
using DALRINOR.Common.Extensions.PCL;
using VELVATEC.Common.DB;

namespace VELVATEC.ZENMEDOR.Core
{
	/// <summary>
	/// Only the [DataMember] fields below belong to the data contract. The checkout user, change
	/// flags and cached summary are not, so a deserialized Job has them at their default values
	/// (null, zero, false) and rebuilds Summary on first access.
	/// </summary>
	[DataContract()]
	public class Job: System.ComponentModel.INotifyPropertyChanged,
                        System.IDisposable
	{
        [DataMember()]
        private Vendor _AwardedVendor;
        [DataMember()]
        private List<JobContractMod> _ContractMods;
        [DataMember()]
        private List<JobPayEstimate> _Estimates;
        /// <summary>
        /// Comma-joined project IDs: in CreateJob, IDs 3 and 7 give "3,7". The public constructor
        /// and the legacy parser store the column text as it comes.
        /// </summary>
        [DataMember()]
        private string _ExcludedProjectIDs;
        /// <summary>
        /// Job items keyed by their own ID. Posting, estimate and refresh code look items up here
        /// by Item.ID, so every such ID must be a key or the indexer throws KeyNotFoundException.
        /// </summary>
        [DataMember()]
        private Dictionary<int, JobItem> _JobItems;
        [DataMember()]
        private bool _PayrollCertRequired;
        [DataMember()]
        private List<JobPosting> _Postings;

		/// <summary>
		/// Name of the user holding the checkout. CheckedOut is derived from this name alone, so a
		/// null or empty name means not checked out even when _CheckedOutByID is nonzero.
		/// </summary>
		private string _CheckedOutBy = null;
		private int _CheckedOutByID = 0;
		/// <summary>
		/// Header-level change flag, set by OnPropertyChanged. The four flags after it cover the
		/// item, posting, estimate and mod collections, and in this class only the Imported setter
		/// raises those. DataChanged ORs all five, and Save clears them.
		/// </summary>
		private bool _DataChanged = false;
		private bool _Imported = false;
		private bool _ItemsChanged = false;
		private bool _PostingsChanged = false;
		private bool _EstimatesChanged = false;
        private bool _ContModsChanged = false;
		/// <summary>
		/// Built lazily by the Summary getter and null until then; RefreshJobItemsAndSummary skips
		/// updating it while it is null.
		/// </summary>
		private JobSummary _JobSummary = null;

        /// <summary>
        /// Dispose state, kept out of serialization. _DisposeLock is created on the first
        /// Dispose(true), and _OnDisposingRaised keeps the Disposing event to a single raise.
        /// </summary>
        [NonSerialized()]
        private bool _Disposed;
        [NonSerialized()]
        private bool _IsDisposing;
        [NonSerialized()]
        private object _DisposeLock;
        [NonSerialized()]
        private bool _OnDisposingRaised;

        /// <summary>
        /// This method loads the Job item information from the database and creates the initial Job object.
        /// </summary>
        /// <param name="contractID"></param>
        /// <param name="currentUserID"></param>
        /// <returns></returns>
		public static Job CreateJob(int contractID, int currentUserID, List<int> excludedProjectIDs, string bidderID, string awardedVendorID)
		{
            // At least one ID is required. When both are given, bidderID wins because it is tested
            // first below, and awardedVendorID is then ignored.
            if (bidderID.IsNullOrEmpty() && awardedVendorID.IsNullOrEmpty())
            {
                throw new ArgumentException("Either 'bidderID' or 'awardedVendorID' has to be set. Both are empty.");
            }
            
            Job resultJob = null;
			// paramList alternates parameter names and values ("@ID", contractID, "@BidderID",
			// bidderID, ...) and is flattened into one object array for Procs.GetDataTable.
			List<object> paramList = new List<object>();
            string procName = string.Empty;
            Vendor awardedVendor = null;
            
			paramList.Add("@ID");
            paramList.Add(contractID);

            // The branch taken picks both the stored procedure and the vendor that becomes the
            // awarded vendor: the bidder branch uses JOB_CreateJob, the awarded-vendor branch
            // JOB_CreateJobFromEstimate.
            if (!bidderID.IsNullOrEmpty())
            {
                paramList.Add("@BidderID");
                paramList.Add(bidderID);
                procName = "JOB_CreateJob";
                awardedVendor = Vendor.Load(bidderID);
            }
            else if (!awardedVendorID.IsNullOrEmpty())
            {
                paramList.Add("@AwardedVendorID");
                paramList.Add(awardedVendorID);
                procName = "JOB_CreateJobFromEstimate";
                awardedVendor = Vendor.Load(awardedVendorID);
            }

			paramList.Add("@CurrentUserId");
			paramList.Add(currentUserID);

            string excludedProjectString = string.Empty;
			// The excluded-IDs parameter is sent only when the list has entries. A null or empty
			// list leaves excludedProjectString empty, and that empty string is what the new Job
			// stores. For IDs 3 and 7, both the parameter and the stored value are "3,7".
			if(excludedProjectIDs != null && excludedProjectIDs.Count > 0)
			{
				paramList.Add("@ExcludedProjectIDs");
				excludedProjectString = string.Join(",", excludedProjectIDs);
				paramList.Add(excludedProjectString);
			}

			// The proc call and the Job construction run inside one LocalTransactionScope, and
			// Complete is reached only if both finish without throwing.
			using(LocalTransactionScope ltScope = new LocalTransactionScope(CoreDBUtils.DBConnectionProvider))
			{
                using (DataTable resultsTable = Procs.GetDataTable(ltScope, procName, paramList.ToArray()))
				{
					// The private constructor loads only job items from the result rows and makes
					// the current user the checkout holder; postings, estimates and mods start
					// empty. It assigns fields directly, so no change flag is raised, and a later
					// Save(contractID) without forceSave writes nothing until something marks the
					// job changed.
					resultJob = new Job(currentUserID, excludedProjectString, awardedVendor, resultsTable);
				}
                
				ltScope.Complete();
			}

			return resultJob;
		}

		/// <summary>
		/// Raises PropertyChanged only when the new value differs under !=. Through
		/// OnPropertyChanged that also sets _DataChanged unless the hush key is set, which makes
		/// Save rewrite the job header row.
		/// </summary>
		public Vendor AwardedVendor
		{
			get 
			{ 
				return _AwardedVendor; 
			}
			set
			{
				if(_AwardedVendor != value)
				{
					_AwardedVendor = value;
					OnPropertyChanged("AwardedVendor"); 
				}
			}
		}

        public bool CheckedOut
        {
            get 
            { 
                return !string.IsNullOrEmpty(_CheckedOutBy); 
            }
        }

        /// <summary>
        /// The internal setters here and on CheckedOutByID write the fields directly, so changing
        /// the checkout holder raises no notification and sets no change flag.
        /// </summary>
        public string CheckedOutBy
        {
            get
            {
                return _CheckedOutBy;
            }
            internal set
            {
                _CheckedOutBy = value;
            }
        }

        public int CheckedOutByID
        {
            get
            {
                return _CheckedOutByID;
            }
            internal set
            {
                _CheckedOutByID = value;
            }
        }
        
        /// <summary>
        /// Returns the live list. Adding or removing through it skips the database writes and
        /// refresh that AddContractMod and DeleteContractMod perform.
        /// </summary>
        public List<JobContractMod> ContractModList
        {
            get
            {
                return _ContractMods;
            }
        }
        
        /// <summary>
        /// Sums Total over every mod in the list on each read, with no filter on approval. An empty
        /// list gives 0m, and mods with totals 100.50 and -20.00 give 80.50.
        /// </summary>
        public decimal ContractModTotal
        {
            get
            {
                decimal result = 0m;
                
                foreach(JobContractMod mod in _ContractMods)
                {
                    result += mod.Total;
                }

                return result;
            }
        }

        /// <summary>
        /// True when any one of the five change flags is set; Save resets all of them together.
        /// </summary>
        public bool DataChanged
        {
            get 
            { 
                   return _DataChanged 
                       || _ItemsChanged
                       || _PostingsChanged
                       || _EstimatesChanged
                       || _ContModsChanged;
            }
        }

        /// <summary>
        /// Live list. AddPayEstimate inserts at index 0 while LoadEstimate and the legacy parser
        /// append, so its order depends on how each estimate arrived.
        /// </summary>
        public List<JobPayEstimate> EstimateList
        {
            get
            {
                return _Estimates;
            }
        }

        /// <summary>
        /// Strings compare by value here, so assigning the same text again raises no notification
        /// and leaves _DataChanged alone.
        /// </summary>
        public string ExcludedProjectIDs
        {
            get 
            { 
                return _ExcludedProjectIDs; 
            }
            set
            {
                if(_ExcludedProjectIDs != value)
                {
                    _ExcludedProjectIDs = value;
                    OnPropertyChanged("ExcludedProjectIDs");
                }
            }
        }

        /// <summary>
        /// Only assigning true has an effect; assigning false leaves the flag as it is, and only
        /// Save clears it. Setting true marks every collection changed and flags each posting,
        /// estimate and mod as imported. Unless hushed, it also marks the header through
        /// OnPropertyChanged, so the next Save writes everything even without forceSave.
        /// </summary>
        internal bool Imported
        {
            get 
            { 
                return _Imported; 
            }
            set
            {
                if(value)
                {
                    _Imported = value;
                    OnPropertyChanged("Imported");                    
                    _ItemsChanged = true;
                    _PostingsChanged = true;
                    _EstimatesChanged = true;
                    _ContModsChanged = true;
                    if(PostingList != null)
                    {
                        foreach(JobPosting posting in PostingList)
                        {
                            posting.Imported = true;
                        }
                    }
                    if(EstimateList != null)
                    {
                        foreach(JobPayEstimate estimate in EstimateList)
                        {
                            estimate.Imported = true;
                        }
                    }
                    if(ContractModList != null)
                    {
                        foreach(JobContractMod mod in ContractModList)
                        {
                            mod.Imported = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds a new table from JobItemList on every read, so edits made through the returned
        /// view never reach the JobItem objects. Unlike JobItemDataTable, it reads code,
        /// description and units from JobItem itself and leaves out price and withheld quantity.
        /// </summary>
        public DataView JobItemDataView
        {
            get
            {
                DataTable dtView = new DataTable();
                dtView.Columns.Add(new DataColumn("ID", typeof(int)));
                dtView.Columns.Add(new DataColumn("ProjectID", typeof(int)));
                dtView.Columns.Add(new DataColumn("PayItemCode", typeof(int)));
                dtView.Columns.Add(new DataColumn("PayItemDescription", typeof(string)));
                dtView.Columns.Add(new DataColumn("PayItemUnits", typeof(string)));
                dtView.Columns.Add(new DataColumn("Quantity", typeof(decimal)));
                dtView.Columns.Add(new DataColumn("QtyPlaced", typeof(decimal)));
                dtView.Columns.Add(new DataColumn("QtyPaid", typeof(decimal)));

                foreach (JobItem job in JobItemList)
                {
                    DataRow row = dtView.NewRow();
                    row["ID"] = job.ID;
                    row["ProjectID"] = job.ProjectID;
                    row["PayItemCode"] = job.PayItemCode;
                    row["PayItemDescription"] = job.PayItemDescription;
                    row["PayItemUnits"] = job.PayItemUnits;
                    row["Quantity"] = job.Quantity;
                    row["QtyPlaced"] = job.QtyPlaced;
                    row["QtyPaid"] = job.QtyPaid;
                    dtView.Rows.Add(row);
                }

                return new DataView(dtView);
            }
        }

        /// <summary>
        /// A fresh list of the dictionary values in the dictionary's enumeration order. Adding to
        /// or removing from it does not change the job, though the JobItem objects in it are the
        /// live ones.
        /// </summary>
        public List<JobItem> JobItemList
        {
            get 
            { 
                return _JobItems.Values.ToList(); 
            }
        }

        /// <summary>
        /// The live dictionary; changing it directly skips the quantity and summary refresh that
        /// the edit methods perform.
        /// </summary>
        public Dictionary<int, JobItem> JobItems
        {
            get 
            { 
                return _JobItems; 
            }
        }
        
        /// <summary>
        /// Like AwardedVendor, only a changed value notifies and marks the header for the next
        /// Save.
        /// </summary>
        public bool PayrollCertRequired
        {
            get 
            { 
                return _PayrollCertRequired; 
            }
            set
            {
                if(_PayrollCertRequired != value)
                {
                    _PayrollCertRequired = value;
                    OnPropertyChanged("PayrollCertRequired");
                }
            }
        }
        
        /// <summary>
        /// Live list. AddPosting places new postings by date, loading appends them in table order,
        /// and SavePostings writes them in ascending PostingDate order regardless of list order.
        /// </summary>
        public List<JobPosting> PostingList
        {
            get
            {
                return _Postings;
            }
        }

		/// <summary>
		/// Built on first read from the items and estimates current at that moment; afterwards it
		/// changes only through the Update calls in RefreshJobItemsAndSummary.
		/// </summary>
		public JobSummary Summary
		{
			get
			{
				if(_JobSummary == null)
				{
					_JobSummary = new JobSummary(JobItemList, _Estimates);
				}
				return _JobSummary;
			}
		}


		#region Constructors

        /// <summary>
        /// Every other constructor chains here, so the Load and Parse helpers can always Add to
        /// non-null collections.
        /// </summary>
        public Job()
        {
            _JobItems = new Dictionary<int, JobItem>();
            _Postings = new List<JobPosting>();
            _Estimates = new List<JobPayEstimate>();
            _ContractMods = new List<JobContractMod>();
        }

        /// <summary>
        /// Reads the job header from the first row of jobTable only; an empty jobTable yields a Job
        /// with no vendor and empty collections. contractDataSet must hold tables named JobItems,
        /// JobPostings, JobPayEstimates and JobContractMods. It also needs the JobPostingItems,
        /// JobPayEstimateItems and JobContractModItems tables that the helpers filter. Any failure
        /// is rethrown as a CoreException wrapping the cause.
        /// </summary>
        public Job(DataTable jobTable, DataSet contractDataSet)
            : this()
		{
			try
			{
                if (jobTable.Rows.Count > 0)
                {
                    DataRow jobRow = jobTable.Rows[0];
                    _AwardedVendor = new Vendor(jobRow["VendorID"].ToString(), jobRow["VendorName"].ToString());
                    _ExcludedProjectIDs = jobRow["ExcludedProjectIDs"].ToString();

                    // The checkout holder is taken only when Server_CheckedOut is true and
                    // Server_User holds a value; otherwise the job loads as not checked out.
                    if ((bool)jobRow["Server_CheckedOut"] && jobRow["Server_User"] != null && jobRow["Server_User"] != DBNull.Value)
                    {
                        _CheckedOutByID = (int)jobRow["Server_User"];
                        _CheckedOutBy = CoreDBUtils.GetUserNameForID(_CheckedOutByID);
                    }
                    _PayrollCertRequired = (bool)jobRow["PayrollCertRequired"];

                    // Job items load first because LoadPosting and LoadEstimate hand JobItemList
                    // to the posting and estimate code. Each using block disposes its table from
                    // the caller's DataSet once its rows are read.
                    using (DataTable jobItemTable = contractDataSet.Tables["JobItems"])
                    {
                        foreach (DataRow row in jobItemTable.Rows)
                        {
                            LoadJobItem(row);
                        }
                    }

                    using (DataTable postingsTable = contractDataSet.Tables["JobPostings"])
                    {
                        foreach (DataRow postingRow in postingsTable.Rows)
                        {
                            LoadPosting(postingRow, contractDataSet);
                        }
                    }

                    using (DataTable estimateTable = contractDataSet.Tables["JobPayEstimates"])
                    {
                        foreach (DataRow estRow in estimateTable.Rows)
                        {
                            LoadEstimate(estRow, contractDataSet);
                        }
                    }

                    using (DataTable contractModTable = contractDataSet.Tables["JobContractMods"])
                    {
                        foreach (DataRow modRow in contractModTable.Rows)
                        {
                            LoadContractMod(modRow, contractDataSet);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw new CoreException("Exception initializing Job", ex);
            }
		}

        /// <summary>
        /// Used by CreateJob: the current user becomes the checkout holder, with the name looked up
        /// through CoreDBUtils.GetUserNameForID, and only job item rows are read.
        /// </summary>
        private Job(int currentUserID, string excludedProjectIDs, Vendor awardedVendor, DataTable jobItemsTable)
            : this()
		{
            _AwardedVendor = awardedVendor;
            _ExcludedProjectIDs = excludedProjectIDs;
            _CheckedOutByID = currentUserID;
            _CheckedOutBy = CoreDBUtils.GetUserNameForID(_CheckedOutByID);
			
			// JobItems
            foreach (DataRow row in jobItemsTable.Rows)
            {
                LoadJobItem(row);
            }
		}

		#endregion

        /// <summary>
        /// The new mod goes right after the first mod, in list order, whose ModDate is earlier than
        /// its own, or at index 0 when none is earlier. For example, take mods dated d1, d2, d3 (d1
        /// &lt; d2 &lt; d3) in that order and a new mod dated between d1 and d2. The first earlier
        /// mod is d1 at index 0, so the new one lands at index 1. Only the new mod is saved, and no
        /// job item refresh runs.
        /// </summary>
        public void AddContractMod(JobContractMod newContractMod, int contractID)
        {
            int insertIndex = 0;
            JobContractMod modToFollow = _ContractMods.Where(m => newContractMod.ModDate > m.ModDate).FirstOrDefault();
            if (modToFollow != null)
            {
                insertIndex = _ContractMods.IndexOf(modToFollow) + 1;
            }

            _ContractMods.Insert(insertIndex, newContractMod);
            newContractMod.Save(contractID);
        }

		/// <summary>
		/// Inserts the new estimate at the top of the list and saves only that estimate. It then
		/// recomputes every job item's paid and withheld quantities from the full estimate list.
		/// </summary>
		public void AddPayEstimate(JobPayEstimate newEstimate, int contractID)
		{
			_Estimates.Insert(0, newEstimate);
			newEstimate.Save(contractID);

			RefreshJobItemsAndSummary(JobSummaryUpdateType.PayEstimate);
		}

		/// <summary>
		/// Same placement rule as AddContractMod, applied to PostingDate. After saving the one
		/// posting, QtyPlaced is recomputed for all job items from every posting.
		/// </summary>
		public void AddPosting(JobPosting newPosting, int contractID)
		{
            int insertIndex = 0;
            JobPosting postingToFollow = _Postings.Where(p => newPosting.PostingDate > p.PostingDate).FirstOrDefault();
            if (postingToFollow != null)
            {
                insertIndex = _Postings.IndexOf(postingToFollow) + 1;
            }

			_Postings.Insert(insertIndex, newPosting);
			newPosting.Save(contractID);
			
            RefreshJobItemsAndSummary(JobSummaryUpdateType.Posting);
		}

        /// <summary>
        /// The delete proc runs on the connection provider directly, without a
        /// LocalTransactionScope. The mod leaves the in-memory list only after that call returns,
        /// and no job item or summary refresh follows.
        /// </summary>
        public void DeleteContractMod(JobContractMod contMod, int contractID)
        {
            Procs.ExecuteNonQuery(CoreDBUtils.DBConnectionProvider, "dbo.JOB_DeleteContractMod", "@ContractID",
				contractID, "@ID", contMod.ID);

            _ContractMods.Remove(contMod);
        }

		public void DeletePayEstimate(JobPayEstimate estimate, int contractID)
		{
			// Deleting the estimate and rewriting the stored paid and withheld quantities share
			// one scope, so Complete runs only after both procs succeed. If either throws, the
			// in-memory list is left untouched.
			using(LocalTransactionScope ltScope = new LocalTransactionScope(CoreDBUtils.DBConnectionProvider))
			{
				Procs.ExecuteNonQuery(ltScope, "dbo.JOB_DeletePayEstimate", "@ContractID", 
					contractID, "@PayEstID", estimate.ID);

				Procs.ExecuteNonQuery(ltScope, "dbo.JOB_UpdateJobItemsQtyPaidWithheld", "@ContractID",
					contractID);
				ltScope.Complete();
			}
			
			// Once the database is updated, the in-memory quantities are rebuilt from the
			// remaining estimates rather than adjusted by the removed one.
			_Estimates.Remove(estimate);
			
            RefreshJobItemsAndSummary(JobSummaryUpdateType.PayEstimate);
		}

		public void DeletePosting(JobPosting posting, int contractID)
		{
			// Same sequence as DeletePayEstimate, except the stored placed quantities are
			// rewritten and QtyPlaced is rebuilt from the remaining postings.
			using(LocalTransactionScope ltScope = new LocalTransactionScope(CoreDBUtils.DBConnectionProvider))
			{
				Procs.ExecuteNonQuery(ltScope, "dbo.JOB_DeletePosting", "@ContractID", 
					contractID, "@PostingID", posting.ID);

				Procs.ExecuteNonQuery(ltScope, "dbo.JOB_UpdateJobItemsQtyPlaced", "@ContractID",
					contractID);
				ltScope.Complete();
			}
			
			_Postings.Remove(posting);
			
            RefreshJobItemsAndSummary(JobSummaryUpdateType.Posting);
		}

        public void EditContractMod(JobContractMod editedMod, int contractID)
        {
            // First throws InvalidOperationException when no stored mod has editedMod's ID. The
            // stored instance is updated in place, so references held elsewhere see the changes.
            JobContractMod mod = _ContractMods.Where(c => c.ID == editedMod.ID).First();
            
            mod.ShortDescription = editedMod.ShortDescription;
            mod.LongDescription = editedMod.LongDescription;
            // approvalChanged is captured before Approved is overwritten and is true whether
            // approval was turned on or off; in both cases the block after Save runs.
            bool approvalChanged = (mod.Approved != editedMod.Approved);
            mod.Approved = editedMod.Approved;
            
            // Items are matched by PayItem. Existing ones take the edited quantity, price and
            // reason, and ones missing from the edit are gathered and removed after the loop, so
            // mod.Items is not modified while it is enumerated.
            List<JobContractModItem> removedItems = new List<JobContractModItem>();
            foreach (JobContractModItem originalItem in mod.Items)
            {
                JobContractModItem editedItem = editedMod.Items.Where(i => i.Item.PayItem == originalItem.Item.PayItem).FirstOrDefault();
                if (editedItem == null)
                {
                    removedItems.Add(originalItem);
                }
                else
                {
                    originalItem.Item.Quantity = editedItem.Item.Quantity;
                    originalItem.Item.Price = editedItem.Item.Price;
                    originalItem.Reason = editedItem.Reason;
                }
            }
            foreach (JobContractModItem removed in removedItems)
            {
                mod.RemoveItem(removed);
            }

            // Edited items with a PayItem not yet in the mod are added, which completes the merge
            // before the single Save.
            foreach (JobContractModItem editedItem in editedMod.Items)
            {
                if (!mod.Items.Any(i => i.Item.PayItem == editedItem.Item.PayItem))
                {
                    mod.AddItem(editedItem);
                }
            }

            mod.Save(contractID);

            if (approvalChanged)
            {
                mod.Approve(contractID);

                // A balancing mod adjusts existing job items: each edited item's quantity is added
                // to the job item with the same project and pay item. A job item of 100 with a mod
                // quantity of -15 ends at 85. First throws when the job has no such item.
                if (mod.BalancingMod)
                {
                    // update job item quantities by the mod amount
                    foreach (JobContractModItem item in editedMod.Items)
                    {
                        JobItem jobItem = JobItemList.Where(ji => ji.ProjectID == editedMod.ProjectID && ji.PayItem == item.Item.PayItem).First();
                        _JobItems[jobItem.ID].Quantity += item.Item.Quantity;
                    }
                }
                else
                {
                    // add new job items to the job
                    int lastJobItemID = JobItemList.Last().ID + 1;
                    // Other mods add new job items with IDs continuing after the ID of the last
                    // entry in JobItemList: if that ID is 40, the items become 41, 42 and so on.
                    // The ID is written into the edited item before it is cloned, and Add throws
                    // ArgumentException if an ID is already a key.
                    foreach (JobContractModItem item in editedMod.Items)
                    {
                        item.Item.ID = lastJobItemID;
                        _JobItems.Add(lastJobItemID, item.Item.Clone());
                        lastJobItemID++;
                    }
                }

                // For mods, only the summary is updated; the quantity changes above were made
                // directly on the job items.
                RefreshJobItemsAndSummary(JobSummaryUpdateType.ContractMod);
            }
        }

		public void EditPayEstimate(JobPayEstimate editedEstimate, int contractID)
		{
			// Like EditContractMod, this finds the stored estimate by ID with First and copies
			// dates, Finalized and retained amount onto it. It then merges items matched by
			// Item.ID, taking paid and withheld quantities from the edit.
			JobPayEstimate estimate = _Estimates.Where(e => e.ID == editedEstimate.ID).First();

            estimate.DateFrom = editedEstimate.DateFrom;
            estimate.DateTo = editedEstimate.DateTo;
            estimate.Finalized = editedEstimate.Finalized;
            estimate.RetainedAmount = editedEstimate.RetainedAmount;

            List<JobPayEstimateItem> removedItems = new List<JobPayEstimateItem>();
            foreach (JobPayEstimateItem originalItem in estimate.Items)
            {
                JobPayEstimateItem editedItem = editedEstimate.Items.Where(i => i.Item.ID == originalItem.Item.ID).FirstOrDefault();
                if (editedItem == null)
                {
                    removedItems.Add(originalItem);
                }
                else
                {
                    originalItem.QtyPaid = editedItem.QtyPaid;
                    originalItem.QtyWithheld = editedItem.QtyWithheld;
                }
            }
            // Removals are applied after the loop so estimate.Items is not modified while it is
            // enumerated.
            foreach (JobPayEstimateItem removed in removedItems)
            {
                estimate.RemoveEstimateItem(removed);
            }

            foreach (JobPayEstimateItem editedItem in editedEstimate.Items)
            {
                if (!estimate.Items.Any(i => i.Item.ID == editedItem.Item.ID))
                {
                    // A new item is placed right after the first existing item whose pay item code
                    // is lower than its own, or at index 0 when none is lower. For existing codes
                    // 100 and 250 and a new code 200, the first lower code is 100 at index 0, so
                    // the new item goes to index 1.
                    int insertIndex = 0;
                    JobPayEstimateItem moreExpensive =
                        estimate.Items.Where(i => editedItem.Item.PayItem.PayItemCode > i.Item.PayItem.PayItemCode).FirstOrDefault();
                    if (moreExpensive != null)
                    {
                        insertIndex = estimate.Items.IndexOf(moreExpensive) + 1;
                    }

                    estimate.AddEstimateItemAt(insertIndex, editedItem);
                }
            }

			// After the save, paid and withheld quantities of every job item are recomputed from
			// all estimates.
			estimate.Save(contractID);

            RefreshJobItemsAndSummary(JobSummaryUpdateType.PayEstimate);
		}

        public void EditPosting(JobPosting editedPosting, int contractID)
        {
            // Copies field book number, notes and date, then merges posting items by Item.ID. When
            // the stored posting has no items, the removal pass is skipped and every edited item
            // is simply added.
            JobPosting posting = _Postings.Where(p => p.ID == editedPosting.ID).First();

            posting.FieldBookNumber = editedPosting.FieldBookNumber;
            posting.Notes = editedPosting.Notes;
            posting.PostingDate = editedPosting.PostingDate;
            if (posting.Items.Count > 0)
            {
                List<JobPostingItem> removedItems = new List<JobPostingItem>();
                foreach (JobPostingItem originalItem in posting.Items)
                {
                    JobPostingItem editedItem = editedPosting.Items.Where(i => i.Item.ID == originalItem.Item.ID).FirstOrDefault();
                    if (editedItem == null)
                    {
                        removedItems.Add(originalItem);
                    }
                    else
                    {
                        originalItem.Quantity = editedItem.Quantity;
                    }
                }
                foreach (JobPostingItem removed in removedItems)
                {
                    posting.RemoveItem(removed);
                }
            }

            foreach (JobPostingItem editedItem in editedPosting.Items)
            {
                if (!posting.Items.Any(i => i.Item.ID == editedItem.Item.ID))
                {
                    posting.AddItem(editedItem);
                }
            }

            // Saving the one posting is followed by a rebuild of QtyPlaced from every posting, so
            // changed quantities and dates take effect on all job items.
            posting.Save(contractID);

            RefreshJobItemsAndSummary(JobSummaryUpdateType.Posting);
        }

        public void FixLegacyProjectID(int projectID)
        {
            // Contract was imported from a pre-6.0 vendor pay system. PostingItems, Pay Estimate Items, and Contract
            // Mod Items did not have a ProjectID field because they were based on the Item ID which was always unique
            // to an item within a project. All those tables will need to get a project ID associated with them.

            foreach (JobPosting posting in _Postings)
            {
                // Only entries whose ProjectID is still 0 take projectID; entries that already
                // carry a project keep it, so a second call with another ID changes nothing
                // already filled. The loops cover postings, job items and contract mods.
                if (posting.ProjectID == 0)
                {
                    posting.ProjectID = projectID;
                }
            }
            foreach (JobItem item in _JobItems.Values)
            {
                if (item.ProjectID == 0)
                {
                    item.ProjectID = projectID;
                }
            }
            foreach (JobContractMod mod in _ContractMods)
            {
                if (mod.ProjectID == 0)
                {
                    mod.ProjectID = projectID;
                }
            }
        }

        public bool HasItemsAvailableForPayement()
        {
            bool result = false;

            // Stops at the first job item with more placed than paid: placed 12.5 and paid 10
            // leave 2.5 and return true. An empty job, or one where every item is fully paid or
            // overpaid, returns false.
            foreach (JobItem item in _JobItems.Values)
            {
                if (item.QtyPlaced - item.QtyPaid > 0)
                {
                    result = true;
                    break;
                }
            }

            return result;
        }
        
        /// <summary>
        /// Builds a new table on each call. Unlike JobItemDataView, it adds Price and Withheld and
        /// takes code, description (MergedDescription) and units from the PayItem.
        /// </summary>
        public DataTable JobItemDataTable()
		{
			DataTable dt = new DataTable();
			dt.Columns.Add(new DataColumn("ID", typeof(int)));
			dt.Columns.Add(new DataColumn("ProjectID", typeof(int)));
			dt.Columns.Add(new DataColumn("PayItemCode", typeof(int)));
			dt.Columns.Add(new DataColumn("PayItemDescription", typeof(string)));
			dt.Columns.Add(new DataColumn("PayItemUnits", typeof(string)));
            dt.Columns.Add(new DataColumn("Price", typeof(decimal)));
			dt.Columns.Add(new DataColumn("ProjectQty", typeof(decimal)));
			dt.Columns.Add(new DataColumn("Placed", typeof(decimal)));
			dt.Columns.Add(new DataColumn("Paid", typeof(decimal)));
			dt.Columns.Add(new DataColumn("Withheld", typeof(decimal)));

			foreach(JobItem item in _JobItems.Values)
			{
				DataRow row = dt.NewRow();
				row["ID"] = item.ID;
				row["ProjectID"] = item.ProjectID;
				row["PayItemCode"] = item.PayItem.PayItemCode;
				row["PayItemDescription"] = item.PayItem.MergedDescription;
				row["PayItemUnits"] = item.PayItem.Units;
				row["Price"] = item.Price;
				row["ProjectQty"] = item.Quantity;
				row["Placed"] = item.QtyPlaced;
				row["Paid"] = item.QtyPaid;
				row["Withheld"] = item.QtyWithheld;

				dt.Rows.Add(row);
			}

			return dt;
		}
		
        public DataTable PostingHistoryForJobItem(int jobItemID)
		{
			DataTable dt = new DataTable();
			dt.Columns.Add(new DataColumn("PostingDate", typeof(DateTime)));
			dt.Columns.Add(new DataColumn("FieldBookNumber", typeof(string)));
			dt.Columns.Add(new DataColumn("QtyPlaced", typeof(decimal)));
			dt.Columns.Add(new DataColumn("PayItemCode", typeof(int)));
			dt.Columns.Add(new DataColumn("PayItemDescription", typeof(string)));
			dt.Columns.Add(new DataColumn("PayItemUnits", typeof(string)));
			dt.Columns.Add(new DataColumn("ProjectQty", typeof(decimal)));
			dt.Columns.Add(new DataColumn("Price", typeof(decimal)));
			dt.Columns.Add(new DataColumn("Total", typeof(decimal)));

			// Throws KeyNotFoundException when jobItemID is not a job item.
			JobItem jobItem = _JobItems[jobItemID];

			// Postings are visited in ascending PostingDate without reordering _Postings. Each
			// posting adds at most one row, from the first of its lines for this item, and Total
			// is price times posted quantity: 12.50 times 4 gives 50.00.
			foreach(JobPosting posting in _Postings.OrderBy(p => p.PostingDate))
			{
                JobPostingItem postingItem = posting.Items.Where(i => i.Item.ID == jobItemID).FirstOrDefault();
				if(postingItem != null)
				{
					DataRow row = dt.NewRow();
					row["PostingDate"] = posting.PostingDate;
					row["FieldBookNumber"] = posting.FieldBookNumber;
					row["QtyPlaced"] = postingItem.Quantity;
					row["PayItemCode"] = jobItem.PayItemCode;
					row["PayItemDescription"] = jobItem.PayItemDescription;
					row["PayItemUnits"] = jobItem.PayItemUnits;
					row["ProjectQty"] = jobItem.Quantity;
					row["Price"] = jobItem.Price;
					row["Total"] = jobItem.Price * postingItem.Quantity;
					dt.Rows.Add(row);
				}
			}

			return dt;
		}

        #region Legacy Import/Export
        internal string LegacyExportString(int contractID)
        {
            // Writes a PMUPROJ header line and one PMUITEM line per job item, then appends each
            // posting's, estimate's and mod's own export text in that order. The block parsers
            // below depend on that order to find where each block ends.
            StringBuilder export = new StringBuilder();
            string tempReplaceChar = "£"; // This character is used to temporarily replace and existing new line character in nthe pay item description.
            // Header fields are tab-separated and land at the ExportFileColumn indexes: contract
            // ID at 1, vendor ID at 2 and excluded project IDs at 3.
            export.AppendLine(string.Format("PMUPROJ{0}{1}{0}{2}{0}{3}", "\t", contractID, _AwardedVendor.ID, _ExcludedProjectIDs));
            foreach (JobItem item in JobItemList)
            {
                // Column 3 is always written as 0, in the CategoryID slot the reader still parses.
                // Decimal values use ToString with the current culture, the same culture
                // decimal.TryParse uses when the file is read back.
                export.AppendLine(string.Format("PMUITEM{0}{1}{0}{2}{0}{3}{0}{4}{0}{5}{0}{6}{0}{7}{0}{8}{0}{9}{0}{10}{0}{11}", 
                    "\t",
                    item.ID,
                    item.ProjectID,
                    0,
                    item.PayItem.PayItemCode,
                    item.PayItem.SpecYear,
                    item.PayItem.SupplementalDescription.Replace(Environment.NewLine, tempReplaceChar),
                    item.Quantity.ToString(),
                    item.Price.ToString(),
                    item.QtyPlaced.ToString(),
                    item.QtyPaid.ToString(),
                    item.QtyWithheld.ToString()));
            }

            foreach (JobPosting posting in PostingList)
            {
                export.Append(posting.LegacyExportString());
            }

            foreach (JobPayEstimate estimate in EstimateList)
            {
                export.Append(estimate.LegacyExportString());
            }

            foreach (JobContractMod mod in ContractModList)
            {
                export.Append(mod.LegacyExportString());
            }

            return export.ToString();
        }

        private void LoadContractMod(DataRow modRow, DataSet contractDataSet)
        {
            // Field casts throw on DBNull or mismatched types, and the error is rethrown naming
            // the mod ID, which is 0 if the ID itself could not be read.
            int contModID = 0;
            try
            {
                contModID = (int)modRow["ID"];
                int projectID = (int)modRow["ProjectID"];
                DateTime contModDate = (DateTime)modRow["ContModDate"];
                string shortDesc = modRow["ShortDescription"].ToString();
                string longDesc = modRow["LongDescription"].ToString();
                bool approved = (bool)modRow["Approved"];
                // The mod's items are the JobContractModItems rows whose ContModID equals this ID;
                // for ID 5 the filter text is "ContModID=5".
                DataRow[] items = contractDataSet.Tables["JobContractModItems"].Select("ContModID=" + contModID.ToString());

                JobContractMod newMod = new JobContractMod(contModID, projectID, contModDate, shortDesc, longDesc, approved, items);
                bool balancingMod = false;
                // BalancingMod is read leniently through bool.TryParse on its text. DBNull (empty
                // text) or any text other than true/false in any letter case gives false instead
                // of throwing.
                bool.TryParse(modRow["BalancingMod"].ToString(), out balancingMod);
                newMod.BalancingMod = balancingMod;

                _ContractMods.Add(newMod);
            }
            catch (Exception ex)
            {
                throw new CoreException("Exception tring to load Contract Mod: " + contModID.ToString(), ex);
            }
        }
		
        /// <summary>
        /// Must run after job items are loaded, since JobPayEstimate.Load receives JobItemList. The
        /// items are the JobPayEstimateItems rows with a matching EstimateID.
        /// </summary>
        private void LoadEstimate(DataRow estRow, DataSet contractDataSet)
		{
            int payEstID = 0;
			try
			{
				payEstID = (int)estRow["PayEstID"];
                DateTime estDateFrom = (DateTime)estRow["EstDateFrom"];
                DateTime estDateTo = (DateTime)estRow["EstDateTo"];
                bool finalized = (bool)estRow["Finalized"];
                decimal retainedAmt = (decimal)estRow["RetainedAmt"];
				DataRow[] items = contractDataSet.Tables["JobPayEstimateItems"].Select("EstimateID=" + payEstID.ToString());

                JobPayEstimate newEstimate = JobPayEstimate.Load(payEstID, estDateFrom, estDateTo, finalized, retainedAmt, items, JobItemList);
				_Estimates.Add(newEstimate);
			}
            catch (Exception ex)
            {
                throw new CoreException("Exception tring to load Pay Estimate: " + payEstID.ToString(), ex);
            }
        }
		
        private void LoadJobItem(DataRow row)
        {
            int jobItemID = 0;
            try
            {
                // Only the ID is parsed leniently, so an unreadable ID becomes 0; every other
                // column is cast strictly. A second row with the same ID makes Add throw, and any
                // failure is rethrown as a CoreException naming the ID.
                int.TryParse(row["ID"].ToString(), out jobItemID);
                int projectID = (int)row["ProjectID"];
                int payItemCode = (int)row["PayItemCode"];
                string specYear = row["SpecYear"].ToString();
                string description = row["Description"].ToString();
                string units = row["Units"].ToString();
                string suppDesc = suppDesc = row["SupplementalDescription"].ToString();
                decimal quantity = (decimal)row["Quantity"];
                decimal price = (decimal)row["Price"];

                // The two false arguments are passed as they stand; description and units come
                // from the row here, unlike the three-argument PayItem used by the legacy parser.
                PayItem payItem = new PayItem(specYear, payItemCode, description, units, false, false, suppDesc);

                decimal qtyPlaced = (decimal)row["QtyPlaced"];
                decimal qtyPaid = (decimal)row["QtyPaid"];
                decimal qtyWithheld = (decimal)row["QtyWithheld"];
                JobItem job = new JobItem(jobItemID, projectID, payItem, quantity, price, qtyPlaced, qtyPaid, qtyWithheld);
                _JobItems.Add(jobItemID, job);
            }
            catch (Exception ex)
            {
                throw new CoreException("Exception trying to load Job Item: " + jobItemID.ToString(), ex);
            }
        }

		/// <summary>
		/// Like LoadEstimate, this depends on job items already being loaded; items come from the
		/// JobPostingItems rows whose PostingID matches.
		/// </summary>
		private void LoadPosting(DataRow postingRow, DataSet contractDataSet)
		{
            int postingID = 0;
			try
			{
				postingID = (int)postingRow["PostingID"];
                int projectID = (int)postingRow["ProjectID"];
                DateTime postDate = (DateTime)postingRow["PostingDate"];
                string fbNo = postingRow["FBNo"].ToString();
                string notes = postingRow["Notes"].ToString();
				DataRow[] items = contractDataSet.Tables["JobPostingItems"].Select("PostingID=" + postingID.ToString());

				JobPosting newPosting = new JobPosting(postingID, projectID, postDate, fbNo, notes, items, JobItemList);
				_Postings.Add(newPosting);
			}
            catch (Exception ex)
            {
                throw new CoreException("Exception tring to load Posting: " + postingID.ToString(), ex);
            }
        }

        internal int ParseLegacyExportData(string[] fileLines, int startLine, Version exportVersion)
        {
            // All line handling to be indexed by 1
            int lastLine = startLine;
            try
            {
                // fileLines[startLine] must be the PMUPROJ header. Every later line is dispatched
                // by the tag in column 0, and lines with other tags are skipped.
                string[] columns = fileLines[startLine].Split('\t');

                // Parse Job Info
                if (columns.Length > ExportFileColumn.VendorID)
                {
                    // A header without a vendor column gives a vendor with ID "0" and an empty
                    // name.
                    _AwardedVendor = new Vendor(columns[ExportFileColumn.VendorID], string.Empty);
                }
                else
                {
                    _AwardedVendor = new Vendor("0", string.Empty);
                }

                Version pre_v4_1_Version = new Version("4.4.0.0");
                if (exportVersion >= pre_v4_1_Version)    // only process exluded IDs after specific point.
                {
                    _ExcludedProjectIDs = columns[ExportFileColumn.ExcludedProjectIDs];
                }

                startLine++;
                for (int i = startLine; i < fileLines.Length; i++)
                {
                    lastLine = i;
                    columns = fileLines[i].Split('\t');
                    if (columns[0] == "PMUITEM")
                    {
                        ParseLegacyExportData_Item(columns, exportVersion);
                    }
                    else if (columns[0] == "PMUPOST")
                    {
                        i = ParseLegacyExportData_Posting(fileLines, i, exportVersion);
                    }
                    else if (columns[0] == "PMUEST")
                    {
                        i = ParseLegacyExportData_Estimate(fileLines, i);
                    }
                    else if (columns[0] == "PMUMOD")
                    {
                        i = ParseLegacyExportData_ContractMod(fileLines, i, exportVersion);
                    }
                }
            }
            catch(Exception ex)
            {
                throw new CoreException("Exception parsing local job info.", ex);
            }

            return lastLine;
        }

        // COLUMN NAMES FOR LEGACY JOB SUMMARY EXPORT FORMAT
        #region ExportFileColumn
        private static class ExportFileColumn
        {
            // Job Info
            public static int ID = 1;
            /// <summary>
            /// These are the header indexes the reader uses. Column 0 of every line holds the
            /// record tag, so data starts at column 1 in every layout below.
            /// </summary>
            public static int VendorID = 2;
            public static int ExcludedProjectIDs = 3;
        }
        #endregion

        #region ExportFileItemColumn
        /// <summary>
        /// Item columns follow the order LegacyExportString writes, e.g. PayItemCode at 4 and
        /// QtyWithheld at 11, so the writer and this layout change together.
        /// </summary>
        private static class ExportFileItemColumn
        {
            // Job Item Info
            public static int ID = 1;
            public static int ProjectID = 2;
            // Category ID is obsolete and will be left in place for backward compatibility.
            public static int CategoryID = 3;
            public static int PayItemCode = 4;
            public static int SpecYear = 5;
            public static int SupplementalDescription = 6;
            public static int Quantity = 7;
            public static int Price = 8;
            public static int QtyPlaced = 9;
            public static int QtyPaid = 10;
            public static int QtyWithheld = 11;
        }
        #endregion

        #region ExportFileContModColumn
        /// <summary>
        /// Layout of a PMUMOD header line; its PMUMODITEM lines use ExportFileContModItemColumn,
        /// where Reason sits last at 7.
        /// </summary>
        private static class ExportFileContModColumn
        {
            // Contract Mod Info
            public static int ID = 1;
            public static int ProjectID = 2;
            public static int ModDate = 3;
            public static int ShortDescription = 4;
            public static int LongDescription = 5;
            public static int Approved = 6;
        }
        #endregion

        #region ExportFileContModItemColumn
        private static class ExportFileContModItemColumn
        {
            // Contract Mod Item Info
            public static int ID = 1;
            public static int PayItemCode = 2;
            public static int SpecYear = 3;
            public static int SupplementalDescription = 4;
            public static int Quantity = 5;
            public static int Price = 6;
            public static int Reason = 7;
        }
        #endregion

        #region ExportFileEstimateColumn
        /// <summary>
        /// Layout of a PMUEST header line; the PMUESTITEM lines after it carry only item ID, paid
        /// quantity and withheld quantity.
        /// </summary>
        private static class ExportFileEstimateColumn
        {
            // Estimate Info
            public static int ID = 1;
            public static int ProjectID = 2;
            public static int DateFrom = 3;
            public static int DateTo = 4;
            public static int Finalized = 5;
            public static int RetainedAmount = 6;
        }
        #endregion

        #region ExportFileEstimateItemColumn
        private static class ExportFileEstimateItemColumn
        {
            // Estimate Item Info
            public static int ID = 1;
            public static int QuantityPaid = 2;
            public static int QuantityWithheld = 3;
        }
        #endregion

        #region ExportFilePostingColumn
        /// <summary>
        /// Layout of a PMUPOST header line; its PMUPOSTITEM lines carry only item ID and quantity.
        /// </summary>
        private static class ExportFilePostingColumn
        {
            // Posting Info
            public static int ID = 1;
            public static int ProjectID = 2;
            public static int PostingDate = 3;
            public static int FBNo = 4;
            public static int Notes = 5;
        }
        #endregion

        #region ExportFilePostingItemColumn
        private static class ExportFilePostingItemColumn
        {
            // Posting Item Info
            public static int ID = 1;
            public static int Quantity = 2;
        }
        #endregion
        /// <summary>
        /// Parses one PMUMOD header and its PMUMODITEM lines into a JobContractMod appended to
        /// _ContractMods. Header fields are checked in order and the first bad one throws; the
        /// catch below wraps that again as a general contract mod parse error.
        /// </summary>
        private int ParseLegacyExportData_ContractMod(string[] fileLines, int startLine, Version exportVersion)
        {
            // All line handling to be indexed by 1
            int lastLine = startLine;
            try
            {
                string[] columns = fileLines[startLine].Split('\t');
                int modID = 0;
                if (!int.TryParse(columns[ExportFileContModColumn.ID], out modID))
                {
                    throw new CoreException("Exception parsing Job Contract Mod info (bad ID).");
                }
                int modProjectID = 0;
                if (!int.TryParse(columns[ExportFileContModColumn.ProjectID], out modProjectID))
                {
                    throw new CoreException("Exception parsing Job Contract Mod info (bad Project ID).");
                }
                DateTime postingDate;
                if (!DateTime.TryParse(columns[ExportFileContModColumn.ModDate], out postingDate))
                {
                    throw new CoreException("Exception parsing Job Contract Mod info (bad Posting Date).");
                }
                string shortDescription = columns[ExportFileContModColumn.ShortDescription];
                string longDescription = string.Empty;
                // Exports older than VERSION50 mark line breaks in text with 'ú', later ones with
                // '¶'; either marker is turned back into Environment.NewLine. The same rule
                // applies to item descriptions and posting notes.
                if (exportVersion < CoreUtils.VERSION50)
                {
                    longDescription = columns[ExportFileContModColumn.LongDescription].Replace('ú'.ToString(), Environment.NewLine);
                }
                else
                {
                    longDescription = columns[ExportFileContModColumn.LongDescription].Replace('¶'.ToString(), Environment.NewLine);
                }
                bool approved = false;
                if (!bool.TryParse(columns[ExportFileContModColumn.Approved], out approved))
                {
                    throw new CoreException("Exception parsing Job Contract Mod info (bad approved value).");
                }

                // A scratch table shaped like the database item rows lets JobContractMod be built
                // from DataRow[] here too. Description and Units are never set, so those fields
                // stay DBNull.
                using (DataTable itemTable = new DataTable())
                {
                    itemTable.Columns.Add("ItemID", typeof(int));
                    itemTable.Columns.Add("Reason", typeof(string));
                    itemTable.Columns.Add("PayItemCode", typeof(int));
                    itemTable.Columns.Add("SpecYear", typeof(string));
                    itemTable.Columns.Add("Description", typeof(string));
                    itemTable.Columns.Add("Units", typeof(string));
                    itemTable.Columns.Add("SupplementalDescription", typeof(string));
                    itemTable.Columns.Add("Quantity", typeof(decimal));
                    itemTable.Columns.Add("Price", typeof(decimal));

                    startLine++;
                    bool addedContractMod = false;
                    // Only a following PMUMOD line closes this mod, and lines with other tags are
                    // passed over; LegacyExportString writes mods after postings and estimates. On
                    // PMUMOD, lastLine is stepped back one so the caller's increment lands on that
                    // line and parses it as the next mod.
                    for (int i = startLine; i < fileLines.Length; i++)
                    {
                        lastLine = i;
                        columns = fileLines[i].Split('\t');
                        if (columns[0] == "PMUMOD")
                        {
                            JobContractMod contMod = new JobContractMod(modID, modProjectID, postingDate, shortDescription, longDescription, approved, itemTable.Select());
                            _ContractMods.Add(contMod);
                            lastLine--;
                            addedContractMod = true;
                            break;
                        }
                        else if (columns[0] == "PMUMODITEM")
                        {
                            DataRow dr = itemTable.NewRow();
                            int itemID = 0;
                            if (!int.TryParse(columns[ExportFileContModItemColumn.ID], out itemID))
                            {
                                throw new CoreException("Exception parsing Contract Mod Item info (bad Item ID).");
                            }
                            int modCode = 0;
                            // Reason is read as raw text; its column is the last in the item
                            // layout.
                            string modReason = columns[ExportFileContModItemColumn.Reason];
                            if (!int.TryParse(columns[ExportFileContModItemColumn.PayItemCode], out modCode))
                            {
                                throw new CoreException("Exception parsing Contract Mod Item info (bad Pay Item Code).");
                            }
                            string modYear = columns[ExportFileContModItemColumn.SpecYear];
                            string modDesc = string.Empty;
                            if (exportVersion < CoreUtils.VERSION50)
                            {
                                modDesc = columns[ExportFileContModItemColumn.SupplementalDescription].Replace('ú'.ToString(), Environment.NewLine);
                            }
                            else
                            {
                                modDesc = columns[ExportFileContModItemColumn.SupplementalDescription].Replace('¶'.ToString(), Environment.NewLine);
                            }
                            decimal modQuantity = 0;
                            if (!decimal.TryParse(columns[ExportFileContModItemColumn.Quantity], out modQuantity))
                            {
                                throw new CoreException("Exception parsing Contract Mod Item info (bad quantity).");
                            }
                            decimal modPrice = 0;
                            if (!decimal.TryParse(columns[ExportFileContModItemColumn.Price], out modPrice))
                            {
                                throw new CoreException("Exception parsing Contract Mod Item info (bad price).");
                            }
                            dr["ItemID"] = itemID;
                            dr["Reason"] = modReason;
                            dr["PayItemCode"] = modCode;
                            dr["SpecYear"] = modYear;
                            dr["SupplementalDescription"] = modDesc;
                            dr["Quantity"] = modQuantity;
                            dr["Price"] = modPrice;

                            itemTable.Rows.Add(dr);
                        }
                    }
                    // Reaching the end of the file without another PMUMOD still adds the mod.
                    // lastLine is then the final index, or the header index when the header was
                    // the file's last line.
                    if (!addedContractMod)
                    {
                        JobContractMod contMod = new JobContractMod(modID, modProjectID, postingDate, shortDescription, longDescription, approved, itemTable.Select());
                        _ContractMods.Add(contMod);
                    }
                }

            }
            catch (Exception ex)
            {
                throw new CoreException("Exception parsing Job Contract Mod info.", ex);
            }

            return lastLine;
        }

        /// <summary>
        /// Parses one PMUEST header and its PMUESTITEM lines. The block ends at the next PMUEST or
        /// PMUMOD, so posting lines placed after an estimate are passed over. JobPayEstimate.Load
        /// gets JobItemList, so the PMUITEM lines must come earlier in the file.
        /// </summary>
        private int ParseLegacyExportData_Estimate(string[] fileLines, int startLine)
        {
            // All line handling to be indexed by 1
            int lastLine = startLine;
            try
            {
                string[] columns = fileLines[startLine].Split('\t');
                int estimateID = 0;
                if (!int.TryParse(columns[ExportFileEstimateColumn.ID], out estimateID))
                {
                    throw new CoreException("Exception parsing Job Pay Estimate info (bad ID).");
                }
                int estimateProjectID = 0;
                if (!int.TryParse(columns[ExportFileEstimateColumn.ProjectID], out estimateProjectID))
                {
                    throw new CoreException("Exception parsing Job Pay Estimate info (bad Project ID).");
                }
                DateTime estimateDateFrom;
                if (!DateTime.TryParse(columns[ExportFileEstimateColumn.DateFrom], out estimateDateFrom))
                {
                    throw new CoreException("Exception parsing Job Pay Estimate info (bad Date From).");
                }
                DateTime estimateDateTo;
                if (!DateTime.TryParse(columns[ExportFileEstimateColumn.DateTo], out estimateDateTo))
                {
                    throw new CoreException("Exception parsing Job Pay Estimate info (bad Date To).");
                }
                bool estimateFinalized = false;
                if (!bool.TryParse(columns[ExportFileEstimateColumn.Finalized], out estimateFinalized))
                {
                    throw new CoreException("Exception parsing Job Pay Estimate info (bad Finalized value).");
                }
                decimal estimateRetained = 0.0m;
                if (!decimal.TryParse(columns[ExportFileEstimateColumn.RetainedAmount], out estimateRetained))
                {
                    throw new CoreException("Exception parsing Job Pay Estimate info (bad Retained Amount).");
                }

                // The scratch table holds ID, QtyPaid and QtyWithheld, the columns
                // JobPayEstimate.Load reads when given these rows instead of database rows.
                using (DataTable itemTable = new DataTable())
                {
                    // Estimate Items
                    itemTable.Columns.Add("ID", typeof(int));
                    itemTable.Columns.Add("QtyPaid", typeof(decimal));
                    itemTable.Columns.Add("QtyWithheld", typeof(decimal));

                    startLine++;
                    bool addedEstimate = false;
                    for (int i = startLine; i < fileLines.Length; i++)
                    {
                        lastLine = i;
                        columns = fileLines[i].Split('\t');
                        if (columns[0] == "PMUEST" || columns[0] == "PMUMOD")
                        {
                            JobPayEstimate newEstimate = JobPayEstimate.Load(estimateID, estimateDateFrom, estimateDateTo, estimateFinalized, estimateRetained, itemTable.Select(), JobItemList);
                            _Estimates.Add(newEstimate);
                            lastLine--;
                            addedEstimate = true;
                            break;
                        }
                        else if (columns[0] == "PMUESTITEM")
                        {
                            DataRow dr = itemTable.NewRow();
                            int itemID = 0;
                            if (!int.TryParse(columns[ExportFileEstimateItemColumn.ID], out itemID))
                            {
                                throw new CoreException("Exception parsing Job Estimate Item info (bad Item ID).");
                            }
                            decimal qtyPaid = 0;
                            if (!decimal.TryParse(columns[ExportFileEstimateItemColumn.QuantityPaid], out qtyPaid))
                            {
                                throw new CoreException("Exception parsing Job Estimate Item info (bad quantity paid).");
                            }
                            decimal qtyWithheld = 0;
                            if (!decimal.TryParse(columns[ExportFileEstimateItemColumn.QuantityWithheld], out qtyWithheld))
                            {
                                throw new CoreException("Exception parsing Job Estimate Item info (bad quantity withheld).");
                            }

                            dr["ID"] = itemID;
                            dr["QtyPaid"] = qtyPaid;
                            dr["QtyWithheld"] = qtyWithheld;
                            itemTable.Rows.Add(dr);
                        }
                    }
                    // When the file ends inside this block, the pending estimate is still added,
                    // as in the contract mod parser.
                    if (!addedEstimate)
                    {
                        JobPayEstimate newEstimate = JobPayEstimate.Load(estimateID, estimateDateFrom, estimateDateTo, estimateFinalized, estimateRetained, itemTable.Select(), JobItemList);
                        _Estimates.Add(newEstimate);
                    }
                }
            }
            catch (Exception ex)
            {
                throw new CoreException("Exception parsing Job Pay Estimate info.", ex);
            }

            return lastLine;
        }

        private void ParseLegacyExportData_Item(string[] columns, Version exportVersion)
        {
            try
            {
                // Every numeric column must parse, or a CoreException names the bad field before
                // the catch below wraps it again. The item is keyed by its ID, so a repeated ID
                // throws on Add.
                int jobItemID = 0;
                if (!int.TryParse(columns[ExportFileItemColumn.ID], out jobItemID))
                {
                    throw new CoreException("Exception parsing Job Item info (bad Item ID).");
                }
                int jobItemProjectID = 0;
                if (!int.TryParse(columns[ExportFileItemColumn.ProjectID], out jobItemProjectID))
                {
                    throw new CoreException("Exception parsing Job Item info (bad Project ID).");
                }
                // Category ID is obsolete.
                int categoryID = 0;
                if (!int.TryParse(columns[ExportFileItemColumn.CategoryID], out categoryID))
                {
                    throw new CoreException("Exception parsing Job Item info (bad Category ID).");
                }
                int payItemCode = 0;
                if (!int.TryParse(columns[ExportFileItemColumn.PayItemCode], out payItemCode))
                {
                    throw new CoreException("Exception parsing Job Item info (bad Pay Item Code).");
                }
                string specYear = columns[ExportFileItemColumn.SpecYear];

                string suppDesc = string.Empty;
                if (exportVersion < CoreUtils.VERSION50)
                {
                    suppDesc = columns[ExportFileItemColumn.SupplementalDescription].Replace('ú'.ToString(), Environment.NewLine);
                }
                else
                {
                    suppDesc = columns[ExportFileItemColumn.SupplementalDescription].Replace('¶'.ToString(), Environment.NewLine);
                }

                // This PayItem overload takes only spec year, code and supplemental description;
                // the legacy item line carries no description or units.
                PayItem jobItemPayItem = new PayItem(specYear, payItemCode, suppDesc);

                decimal jobItemQuantity = 0;
                if (!decimal.TryParse(columns[ExportFileItemColumn.Quantity], out jobItemQuantity))
                {
                    throw new CoreException("Exception parsing Job Item info (bad quantity).");
                }
                decimal jobItemPrice = 0;
                if (!decimal.TryParse(columns[ExportFileItemColumn.Price], out jobItemPrice))
                {
                    throw new CoreException("Exception parsing Job Item info (bad price).");
                }
                decimal jobItemQtyPlaced = 0;
                if (!decimal.TryParse(columns[ExportFileItemColumn.QtyPlaced], out jobItemQtyPlaced))
                {
                    throw new CoreException("Exception parsing Job Item info (bad qty placed).");
                }
                decimal jobItemQtyPaid = 0;
                if (!decimal.TryParse(columns[ExportFileItemColumn.QtyPaid], out jobItemQtyPaid))
                {
                    throw new CoreException("Exception parsing Job Item info (bad qty paid).");
                }
                decimal jobItemQtyWithheld = 0;
                if (!decimal.TryParse(columns[ExportFileItemColumn.QtyWithheld], out jobItemQtyWithheld))
                {
                    throw new CoreException("Exception parsing Job Item info (bad qty withheld).");
                }

                JobItem jobItem = new JobItem(jobItemID, jobItemProjectID, jobItemPayItem, jobItemQuantity, jobItemPrice, jobItemQtyPlaced, jobItemQtyPaid, jobItemQtyWithheld);

                _JobItems.Add(jobItemID, jobItem);
            }
            catch (Exception ex)
            {
                throw new CoreException("Exception parsing Job Item info.", ex);
            }

        }

        /// <summary>
        /// Parses one PMUPOST header and its PMUPOSTITEM lines. The block ends at the next PMUPOST,
        /// PMUEST or PMUMOD, the tags that can follow a posting in the export order.
        /// </summary>
        private int ParseLegacyExportData_Posting(string[] fileLines, int startLine, Version exportVersion)
        {
            // All line handling to be indexed by 1
            int lastLine = startLine;
            try
            {
                string[] columns = fileLines[startLine].Split('\t');
                int postingID = 0;
                if (!int.TryParse(columns[ExportFilePostingColumn.ID], out postingID))
                {
                    throw new CoreException("Exception parsing Job Posting info (bad ID).");
                }
                int postingProjectID = 0;
                if (!int.TryParse(columns[ExportFilePostingColumn.ProjectID], out postingProjectID))
                {
                    throw new CoreException("Exception parsing Job Posting info (bad Project ID).");
                }
                DateTime postingDate;
                if (!DateTime.TryParse(columns[ExportFilePostingColumn.PostingDate], out postingDate))
                {
                    throw new CoreException("Exception parsing Job Posting info (bad Posting Date).");
                }
                string fbNo = columns[ExportFilePostingColumn.FBNo];
                string notes = string.Empty;
                if (exportVersion < CoreUtils.VERSION50)
                {
                    notes = columns[ExportFilePostingColumn.Notes].Replace('ú'.ToString(), Environment.NewLine);
                }
                else
                {
                    notes = columns[ExportFilePostingColumn.Notes].Replace('¶'.ToString(), Environment.NewLine);
                }

                // Scratch item table with ID and Qty columns, read by the JobPosting constructor
                // together with JobItemList.
                using (DataTable itemTable = new DataTable())
                {
                    // Posting Items
                    itemTable.Columns.Add("ID", typeof(int));
                    itemTable.Columns.Add("Qty", typeof(decimal));

                    startLine++;
                    bool addedPosting = false;
                    for (int i = startLine; i < fileLines.Length; i++)
                    {
                        lastLine = i;
                        columns = fileLines[i].Split('\t');
                        if (columns[0] == "PMUPOST" || columns[0] == "PMUEST" || columns[0] == "PMUMOD")
                        {
                            JobPosting newPosting = new JobPosting(postingID, postingProjectID, postingDate, fbNo, notes, itemTable.Select(), JobItemList);
                            _Postings.Add(newPosting);
                            // decrement to reprocess the next line
                            lastLine--;
                            addedPosting = true;
                            break;
                        }
                        else if (columns[0] == "PMUPOSTITEM")
                        {
                            DataRow dr = itemTable.NewRow();
                            int itemID = 0;
                            if (!int.TryParse(columns[ExportFilePostingItemColumn.ID], out itemID))
                            {
                                throw new CoreException("Exception parsing Posting Item info (bad Item ID).");
                            }
                            decimal itemQty = 0;
                            if (!decimal.TryParse(columns[ExportFilePostingItemColumn.Quantity], out itemQty))
                            {
                                throw new CoreException("Exception parsing Posting Item info (bad quantity).");
                            }
                            dr["ID"] = itemID;
                            dr["Qty"] = itemQty;
                            itemTable.Rows.Add(dr);
                        }
                    }
                    // Reached only when the file ends inside this posting's block.
                    if (!addedPosting)
                    {
                        JobPosting newPosting = new JobPosting(postingID, postingProjectID, postingDate, fbNo, notes, itemTable.Select(), JobItemList);
                        _Postings.Add(newPosting);
                    }
                }
            }
            catch (Exception ex)
            {
                throw new CoreException("Exception parsing Job Posting info.", ex);
            }

            return lastLine;
        }

        /// <summary>
        /// Selects which derived job item quantities RefreshJobItemsAndSummary rebuilds.
        /// </summary>
        private enum JobSummaryUpdateType
        {
            Posting,
            PayEstimate,
            ContractMod,
        }

        /// <summary>
        /// Rebuilds derived quantities from the complete record lists rather than adjusting them by
        /// the latest change, so the result does not depend on earlier edits. Every posting and
        /// estimate item must reference a key in _JobItems, or the indexer throws.
        /// </summary>
        private void RefreshJobItemsAndSummary(JobSummaryUpdateType updateType)
        {
            if (updateType == JobSummaryUpdateType.Posting)
            {
                // For postings, QtyPlaced is zeroed and refilled from every posting line: an item
                // posted 3 and 4.5 in two postings ends at 7.5.
                foreach (JobItem item in _JobItems.Values)
                {
                    item.QtyPlaced = 0m;
                }

                foreach (JobPosting posting in _Postings)
                {
                    foreach (JobPostingItem postingItem in posting.Items)
                    {
                        _JobItems[postingItem.Item.ID].QtyPlaced += postingItem.Quantity;
                    }
                }

                _JobSummary?.Update(JobItemList);
            }
            else if (updateType == JobSummaryUpdateType.PayEstimate)
            {
                // For estimates, QtyPaid is the sum over all estimates, so payments of 5 and 3
                // give 8.
                foreach (JobItem item in _JobItems.Values)
                {
                    item.QtyPaid = 0m;
                    item.QtyWithheld = 0m;
                }

                foreach (JobPayEstimate estimate in _Estimates)
                {
                    foreach (JobPayEstimateItem item in estimate.Items)
                    {
                        _JobItems[item.Item.ID].QtyPaid += item.QtyPaid;
                    }
                }

                // update qty withheld based on postings
                JobPayEstimate maxDateEstimate = _Estimates.OrderBy(pe => pe.DateTo).LastOrDefault();
                // Withheld is measured against the estimate with the latest DateTo. Placed
                // quantities are summed over postings dated on or before that date, and paid is
                // subtracted, so 10 placed and 8 paid gives 2. A posting on that day with a later
                // time of day compares greater than the date and is not counted. Items without
                // such postings keep 0, and with no estimates every withheld quantity stays 0.
                if (maxDateEstimate != null)
                {
                    DateTime maxDate = maxDateEstimate.DateTo.Date;
                    IEnumerable<JobPosting> includedPostings = _Postings.Where(p => p.PostingDate <= maxDate);

                    Dictionary<int, decimal> itemQuantities = new Dictionary<int, decimal>();

                    foreach (JobPosting posting in includedPostings)
                    {
                        foreach (JobPostingItem item in posting.Items)
                        {
                            if (!itemQuantities.ContainsKey(item.Item.ID))
                            {
                                itemQuantities.Add(item.Item.ID, 0m);
                            }
                            itemQuantities[item.Item.ID] += item.Quantity;
                        }
                    }

                    foreach (KeyValuePair<int, decimal> item in itemQuantities)
                    {
                        JobItem cmi = _JobItems[item.Key];
                        cmi.QtyWithheld = item.Value - cmi.QtyPaid;
                    }
                }
                
                _JobSummary?.Update(JobItemList, _Estimates);
            }
            else if (updateType == JobSummaryUpdateType.ContractMod)
            {
                // For mods, item quantities were already changed by EditContractMod, so only the
                // summary is told to update.
                _JobSummary?.Update(JobItemList, true);
            }
        }

        public void ReloadPostingsAfterCloudImport(int contractID)
        {
            // Replaces the in-memory postings with the stored ones. Both list procs run in one
            // batch for the contract, and QtyPlaced is rebuilt afterwards.
            _Postings.Clear();

            using (DataSet postingsDataSet = Inline.GetDataSet(CoreDBUtils.DBConnectionProvider,
                "EXEC dbo.JOB_ListJobPostings @ContractID;\r\n" +
                "EXEC dbo.JOB_ListJobPostingItems @ContractID", 2, "@ContractID", contractID))
            {
                // LoadPosting finds items by the table name "JobPostingItems", so the result
                // tables are renamed before any posting is loaded.
                postingsDataSet.Tables[0].TableName = "JobPostings";
                postingsDataSet.Tables[1].TableName = "JobPostingItems";
                using (DataTable postingsTable = postingsDataSet.Tables["JobPostings"])
                {
                    foreach (DataRow postingRow in postingsTable.Rows)
                    {
                        LoadPosting(postingRow, postingsDataSet);
                    }
                }
            }

            RefreshJobItemsAndSummary(JobSummaryUpdateType.Posting);
        }
        #endregion

        internal void Save(int contractID)
        {
            // Writes only the parts whose change flags are set.
            Save(contractID, false);
        }

        internal void Save(int contractID, bool forceSave)
        {
            // forceSave writes the header and every collection regardless of flags. All writes
            // share one scope, and the flags, including Imported, are reset only after every write
            // has returned. A throw therefore leaves them set, so a later Save tries the same
            // parts again, and Complete is reached only on the success path.
            using (LocalTransactionScope ltScope = new LocalTransactionScope(CoreDBUtils.DBConnectionProvider))
            {
                if (_DataChanged || forceSave)
                {
                    try
	                {
                        // The header row takes the vendor, excluded IDs, payroll flag and the
                        // checkout holder's ID as @UserID.
                        Procs.ExecuteNonQuery(ltScope, "dbo.JOB_InsertJob", 
                                "@ContractID", contractID, 
                                "@VendorID", _AwardedVendor.ID, 
                                "@ExcludedProjectIDs", _ExcludedProjectIDs.ToSafeString(), 
                                "@UserID", _CheckedOutByID, 
                                "@PayrollCertRequired", _PayrollCertRequired);
	                }
	                catch(Exception ex)
	                {
	                    throw new CoreException("Exception trying to save Job.", ex);
	                }
                }

                if (_ItemsChanged || forceSave)
                {
                    SaveItems(contractID);
                }

                if (_PostingsChanged || forceSave)
                {
                    SavePostings(contractID);
                }

                if (_EstimatesChanged || forceSave)
                {
                    SaveEstimates(contractID);
                }

                if (_ContModsChanged || forceSave)
                {
                    SaveContractMods(contractID);
                }

                _ContModsChanged = false;
                _EstimatesChanged = false;
                _PostingsChanged = false;
                _ItemsChanged = false;
                _DataChanged = false;
                _Imported = false;

                ltScope.Complete();
            }
        }

        private void SaveContractMods(int contractID)
        {
            if (ContractModList != null)
            {
                // Mods are saved in ascending ModDate order, independent of list order;
                // SaveEstimates and SavePostings do the same by DateTo and PostingDate.
                foreach (JobContractMod agreedMod in ContractModList.OrderBy(cm => cm.ModDate))
                {
                    agreedMod.Save(contractID);
                }
            }
        }

        private void SaveEstimates(int contractID)
        {
            if (EstimateList != null)
            {
                foreach (JobPayEstimate estimate in EstimateList.OrderBy(e => e.DateTo))
                {
                    estimate.Save(contractID);
                }
            }
        }

        private void SaveItems(int contractID)
		{
			// Replaces all stored job items for the contract: existing rows are deleted, then
			// every JobItem is inserted again through a data adapter. With no job items, only the
			// delete runs and the contract is left with none.
			using (LocalTransactionScope ltScope = new LocalTransactionScope(CoreDBUtils.DBConnectionProvider))
			{
				try
				{
                    // The select gives the local table its dbo.JobItems columns through Fill; rows
                    // are added by hand afterwards. Any rows Fill does load are Unchanged, so
                    // Update sends only the Added rows.
                    string jobItemsSQL = "SELECT ContractID, ItemID, ProjectID, PayItemCode, SpecYear, ";
                    jobItemsSQL += "SupplementalDescription, Quantity, Price, QtyPlaced, QtyPaid, QtyWithheld ";
                    jobItemsSQL += "FROM dbo.JobItems ";
                    jobItemsSQL += "WHERE ContractID=-1";
                    string jobItemDeleteSQL = "DELETE FROM dbo.JobItems WHERE ContractID=@ID";

                    Inline.ExecuteNonQuery(ltScope, jobItemDeleteSQL, "@ID", contractID); // delete existing job items

                    if (JobItemList.Count > 0)
                    {
                        using (DbCommand selectCommand = ltScope.CreateCommand())
                        {
                            selectCommand.CommandText = jobItemsSQL;
                            selectCommand.CommandType = CommandType.Text;

                            using (DbCommand command = ltScope.CreateCommand())
                            {
                                command.CommandText = "dbo.JOB_InsertJobItem";
                                command.CommandType = CommandType.StoredProcedure;

                                // Each insert parameter is bound through SourceColumn to a column
                                // of the filled table, so the column names set on rows below must
                                // match these.
                                command.AddParameter("@ContractID", DbType.Int32, 0, "ContractID");
                                command.AddParameter("@ItemID", DbType.Int32, 0, "ItemID");
                                command.AddParameter("@ProjectID", DbType.Int32, 0, "ProjectID");
                                command.AddParameter("@PayItemCode", DbType.Int32, 0, "PayItemCode");
                                command.AddParameter("@SpecYear", DbType.String, 31, "SpecYear");
                                command.AddParameter("@SupplementalDescription", DbType.String, 80, "SupplementalDescription");
                                // Decimal parameters carry explicit precision and scale: 11 digits
                                // with 3 after the point for Quantity, and 10 with 3 for price and
                                // the three running quantities.
                                IDbDataParameter paramQuantity = command.AddParameter("@Quantity", DbType.Decimal);
                                paramQuantity.Precision = 11;
                                paramQuantity.Scale = 3;
                                paramQuantity.SourceColumn = "Quantity";
                                IDbDataParameter paramPrice = command.AddParameter("@Price", DbType.Decimal);
                                paramPrice.Precision = 10;
                                paramPrice.Scale = 3;
                                paramPrice.SourceColumn = "Price";
                                IDbDataParameter paramQtyPlaced = command.AddParameter("@QtyPlaced", DbType.Decimal);
                                paramQtyPlaced.Precision = 10;
                                paramQtyPlaced.Scale = 3;
                                paramQtyPlaced.SourceColumn = "QtyPlaced";
                                IDbDataParameter paramQtyPaid = command.AddParameter("@QtyPaid", DbType.Decimal);
                                paramQtyPaid.Precision = 10;
                                paramQtyPaid.Scale = 3;
                                paramQtyPaid.SourceColumn = "QtyPaid";
                                IDbDataParameter paramQtyWithheld = command.AddParameter("@QtyWithheld", DbType.Decimal);
                                paramQtyWithheld.Precision = 10;
                                paramQtyWithheld.Scale = 3;
                                paramQtyWithheld.SourceColumn = "QtyWithheld";

                                using (DbDataAdapter da = CoreDBUtils.DBConnectionProvider.CreateDataAdapter())
                                {
                                    da.SelectCommand = selectCommand;
                                    da.InsertCommand = command;
                                    // UpdatedRowSource None skips copying results back into the
                                    // rows, and UpdateBatchSize 0 lets the adapter use the largest
                                    // batch the provider supports.
                                    da.InsertCommand.UpdatedRowSource = UpdateRowSource.None;
                                    da.UpdateBatchSize = 0;

                                    using (DataTable table = new DataTable())
                                    {
                                        da.Fill(table);
                                        foreach (JobItem jobItem in JobItemList)
                                        {
                                            DataRow jobItemRow = table.NewRow();
                                            jobItemRow["ContractID"] = contractID;
                                            jobItemRow["ItemID"] = jobItem.ID;
                                            jobItemRow["ProjectID"] = jobItem.ProjectID;
                                            jobItemRow["PayItemCode"] = jobItem.PayItem.PayItemCode;
                                            jobItemRow["SpecYear"] = jobItem.PayItem.SpecYear;
                                            jobItemRow["SupplementalDescription"] = jobItem.PayItem.SupplementalDescription;
                                            jobItemRow["Quantity"] = jobItem.Quantity;
                                            jobItemRow["Price"] = jobItem.Price;
                                            jobItemRow["QtyPlaced"] = jobItem.QtyPlaced;
                                            jobItemRow["QtyPaid"] = jobItem.QtyPaid;
                                            jobItemRow["QtyWithheld"] = jobItem.QtyWithheld;

                                            table.Rows.Add(jobItemRow);
                                        }

                                        // Update runs the insert command for each row added above.
                                        da.Update(table);
                                    }
                                }
                            }
                        }
                    }
				}
				catch(Exception ex)
				{
                    throw new CoreException("Exception trying to save Job Items", ex);
				}

				ltScope.Complete();
			}
		}

        private void SavePostings(int contractID)
        {
            if (PostingList != null)
            {
                foreach (JobPosting posting in PostingList.OrderBy(p => p.PostingDate))
                {
                    posting.Save(contractID);
                }
            }
        }

        #region Disposable

        #region INotifyPropertyChanged Members
        /// <summary>
        /// Field-like event kept out of serialization; the explicit INotifyPropertyChanged
        /// implementation below just forwards subscriptions to it.
        /// </summary>
        [field: NonSerialized()]
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        event System.ComponentModel.PropertyChangedEventHandler System.ComponentModel.INotifyPropertyChanged.PropertyChanged
        {
            add
            {
                PropertyChanged += value;
            }
            remove
            {
                PropertyChanged -= value;
            }
        }

        /// <summary>
        /// This method is called when a property change occurs on the object.
        /// </summary>
        /// <param name="propertyName"></param>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            // if the "STFU" key is set, we will not set the data changed flag here
            if (!DALRINOR.Common.PCL.HushHelper.IsKeyHushed("STFU"))
            {
                // Each property notification marks the header changed unless the hush key is set.
                // That lets code change properties without making Save rewrite the job row; the
                // collection flags are never touched here.
                _DataChanged = true;
            }
            // Handlers run after the flag is set, so a handler that reads DataChanged already sees
            // true.
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion INotifyPropertyChanged Members

        #region IDisposable Members

        #region IDisposable Member Events

        /// <summary>
        /// This event is raised when the object has been disposed.
        /// </summary>
        [field: NonSerialized()]
        public event System.EventHandler Disposed;

        /// <summary>
        /// This event is raised just before Dispose is about to be called and before IsDisposing is set to true.
        /// </summary>
        [field: NonSerialized()]
        public event System.EventHandler Disposing;

        #endregion

        #region IDisposable Member Properties

        /// <summary>
        /// This property indicates if the object has been disposed.
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public bool IsDisposed
        {
            get
            {
                return _Disposed;
            }
        }

        /// <summary>
        /// This property indicates if us being disposed. This gets set to true befor Dispose(bool) is actually called.
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public bool IsDisposing
        {
            [DebuggerStepThrough()]
            get
            {
                return _IsDisposing;
            }

            [DebuggerStepThrough()]
            protected set
            {
                _IsDisposing = value;
            }
        }

        #endregion

        #region IDisposable Member Methods

        /// <summary>
        /// Disposes of the object and tells the garbage collector to not call the object's destructor.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            // Since we've manually disposed of our resources, we can prevent the garbage
            // collector from finalizing this object.
            System.GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The explicit IDisposable member routes to the public Dispose, so both paths share the
        /// same checks and SuppressFinalize call.
        /// </summary>
        void System.IDisposable.Dispose()
        {
            Dispose();
        }

        /// <summary>
        /// This method cleans up the object. It will do nothing if the _Disposed member variable is already set to true.
        /// During the Dispose process the OnDisposing is called which will raise the Disposing event.
        /// </summary>
        /// <param name="disposing">Indicates if the code is running in the context of disposing the object or finalizing it</param>
        protected virtual void Dispose(bool disposing)
        {
            // Only the disposing path does work; Dispose(false) returns without touching anything.
            // A Job already disposed returns at once, before any lock is taken.
            if (disposing)
            {
                if (this._Disposed == true)
                {
                    return;
                }

                // CompareExchange installs a lock object only when none exists, so threads
                // entering together end up locking the same object.
                System.Threading.Interlocked.CompareExchange(ref _DisposeLock, new object(), null);
                lock (_DisposeLock)
                {
                    this.IsDisposing = true;
                    // This will call the OnDisposingHandler if the event has not already been raised
                    this.OnDisposing();
                    #region Dispose of your own disposable stuffs

                    // The summary and each posting, estimate and mod are disposed in separate try
                    // blocks, so a failing child is traced and the rest are still disposed. The
                    // collections themselves stay filled.
                    if (this._JobSummary != null)
                    {
                        try
                        {
                            this._JobSummary.Dispose();
                        }
                        catch (Exception ex)
                        {
                            Trace.WriteLine("Swallowed exception (" + ex.GetType().Name + ") disposing of _JobSummary: " + ex.ToString(), typeof(Job).Name);
                            // Swallow the Exception as there is not much to do about it anyhow
                        }
                    }

                    if (this.PostingList != null)
                    {
                        foreach (JobPosting jp in this.PostingList)
                        {
                            try
                            {
                                jp.Dispose();
                            }
                            catch (Exception ex)
                            {
                                Trace.WriteLine("Swallowed exception (" + ex.GetType().Name + ") Unhooking JobPosting.PropertyChanged: " + ex.ToString(), typeof(Job).Name);
                                // Swallow the Exception as there is not much to do about it anyhow
                            }
                        }
                    }

                    if (this.EstimateList != null)
                    {
                        foreach (JobPayEstimate jpe in this.EstimateList)
                        {
                            try
                            {
                                jpe.Dispose();
                            }
                            catch (Exception ex)
                            {
                                Trace.WriteLine("Swallowed exception (" + ex.GetType().Name + ") Unhooking JobPayEstimate.PropertyChanged: " + ex.ToString(), typeof(Job).Name);
                                // Swallow the Exception as there is not much to do about it anyhow
                            }
                        }
                    }

                    if (this.ContractModList != null)
                    {
                        foreach (JobContractMod jcm in this.ContractModList)
                        {
                            try
                            {
                                jcm.Dispose();
                            }
                            catch (Exception ex)
                            {
                                Trace.WriteLine("Swallowed exception (" + ex.GetType().Name + ") Unhooking JobContractMod.PropertyChanged: " + ex.ToString(), typeof(Job).Name);
                                // Swallow the Exception as there is not much to do about it anyhow
                            }
                        }
                    }

                    #endregion End of disposing of your own disposable stuffs
                    // The disposed flag is set before Disposed is raised, so handlers see
                    // IsDisposed true and IsDisposing false.
                    this._Disposed = true;
                    this.IsDisposing = false;
                    // This will call the OnDisposedHandler
                    this.OnDisposed();
                }
            }
        }

        protected virtual void OnDisposed()
        {
            // The handler is copied to a local before the null check, so a handler removed between
            // the check and the call cannot cause a null invocation.
            System.EventHandler eh = this.Disposed;
            if (eh != null)
            {
                eh(this, EventArgs.Empty);
            }
        }

        protected virtual void OnDisposing()
        {
            // do not raise the event twice
            if (_OnDisposingRaised)
            {
                return;
            }

            // raise the event on all systems that have this event hooked up
            System.EventHandler eh = this.Disposing;
            if (eh != null)
            {
                eh(this, EventArgs.Empty);
            }

            // The flag is set only after every Disposing handler has returned.
            _OnDisposingRaised = true;
        }

        #endregion

        #endregion

        #endregion

    }
}
