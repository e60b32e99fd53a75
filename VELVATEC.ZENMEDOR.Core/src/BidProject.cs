/*
 * Holds one contract's bid data and moves it between memory and the database. The data is the bid
 * items keyed by ID, the bidders and their bids, the grouping mode, the letting date and the user
 * who has the project checked out. Instances are built from server tables, from a new-project
 * stored procedure or from a tab-delimited legacy export, and are written back through stored
 * procedures plus batched data-adapter inserts. Three dirty flags track changes and Save clears
 * them only after every flagged part is written. RankedBidders is a lazily sorted cache that is
 * set back to null whenever the bidder list or any bidder's data changes; the ranking and analysis
 * tables are built from it and from the item dictionary.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;
using System.Windows.Forms;
using System.IO;
using System.Threading;
using DALUtils = DALRINOR.Common.DB.PCL.DALUtils;
using VELVATEC.Common.DB;
using DALRINOR.Common.PCL;
using DALRINOR.Common.WinForms;
using DALRINOR.Common.Extensions.PCL;
using DALRINOR.Common.DB.PCL;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Runtime.CompilerServices;

namespace VELVATEC.ZENMEDOR.Core
{
    /// <summary>
    /// Only the four [DataMember] fields below take part in data-contract serialization. The
    /// checkout user, the dirty flags, the ranking cache and the dispose state are not in the
    /// contract, so a deserialized instance starts with those at their type defaults.
    /// </summary>
    [DataContract]
    public class BidProject : INotifyPropertyChanged, IDisposable
    {
        #region Variables
        /// <summary>
        /// Date used when no letting date has been set. 
        /// </summary>
        public static readonly DateTime NOLETDATE = new DateTime(1900, 1, 1);
        [DataMember]
        private List<Bidder> _Bidders;
        [DataMember]
        private BidGroup _GroupBy;
        [DataMember]
        private Dictionary<int, BidItem> _BidItems;
        [DataMember]
        private DateTime _LettingDate;

        /// <summary>
        /// Indicates that the internal collection of 
        /// Bidders has been changed. 
        /// </summary>
        private bool _BiddersChanged;
        /// <summary>
        /// Username of the user who has this Bid Project checked out. 
        /// </summary>
        private string _CheckedOutBy;
        /// <summary>
        /// ID of the user who has this Bid Project checked out. 
        /// </summary>
        private int _CheckedOutByID;
        /// <summary>
        /// Indicates that data within this object has changed 
        /// since it was last loaded or saved. 
        /// </summary>
        private bool _DataChanged;
        /// <summary>
        /// Indicates that information has been imported into this 
        /// bid project, but has not yet been saved to the DB. 
        /// </summary>
        private bool _Imported;
        /// <summary>
        /// Indicates that the internal item ditionary of 
        /// Bid Items has been changed. 
        /// </summary>
        private bool _ItemsChanged;
        /// <summary>
        /// Sorted list of bidders. 
        /// </summary>
        private List<BidRankingInfo> _RankedBidders;
        #endregion
        #region Create Factory Method(s)
        /// <summary>
        /// Creates a new BidProject on the server and initializes 
        /// a local instance, checked out to the current user, 
        /// with the bid items returned by the server. 
        /// </summary>
        /// <param name="contractID"></param>
        /// <param name="groupBy"></param>
        /// <param name="letDate"></param>
        /// <param name="currentUserID"></param>
        /// <returns></returns>
        public static BidProject CreateBidProject(
            int contractID,
            BidGroup groupBy,
            DateTime letDate,
            int currentUserID)
        {
            BidProject bp = null;
            // The procedure helpers take parameters as a flat array of alternating name and value
            // entries, so each Add pair below must stay in name-then-value order.
            var p = new List<object>();
            p.Add("@ContractID"); p.Add(contractID);
            // The grouping is sent as the enum's description text. The server-table constructor
            // reads GroupBy back only when the text is a defined enum member name, and falls back
            // to PayItemCode otherwise.
            p.Add("@GroupBy"); p.Add(groupBy.GetEnumDescription());
            p.Add("@CurrentUserId"); p.Add(currentUserID);
            p.Add("@LetDate"); p.Add(letDate);
            using (var ts = new LocalTransactionScope(CoreDBUtils.DBConnectionProvider))
            {
                // The procedure's result set becomes the new project's items. Each row must carry
                // the ID, ProjectID, CategoryID, PayItemCode, SpecYear, Description, Units,
                // SupplementalDescription, Quantity and UnitPrice columns that LoadBidItem reads.
                using (var bitemsTable = DALUtils.Procs.GetDataTable(ts, "dbo.BID_CreateBidProject", p.ToArray()))
                {
                    // The private constructor checks the project out to currentUserID and clears
                    // every dirty flag, so a freshly created project reports DataChanged as false.
                    bp = new BidProject(groupBy, letDate, currentUserID, bitemsTable);
                }
                // Reached only after every item row loaded. If the procedure or LoadBidItem
                // throws, Complete is skipped and the exception propagates to the caller.
                ts.Complete();
            }

            return bp;
        }
        #endregion
        #region Static Methods
        /// <summary>
        /// Generates a properly formatted and empty DataTable for bid ranking info.
        /// </summary>
        /// <returns></returns>
        public static DataTable EmptyBidderRankingTable()
        {
            // Column layout shared with BidderRankingTable. Rank is a byte column, so ranks must
            // stay within 0-255, and the engineer's estimate row uses 0.
            var dt = new DataTable();
            dt.Columns.Add(new DataColumn("Rank", typeof(byte)));
            dt.Columns.Add(new DataColumn("ID", typeof(string)));
            dt.Columns.Add(new DataColumn("Name", typeof(string)));
            dt.Columns.Add(new DataColumn("Total", typeof(decimal)));
            dt.Columns.Add(new DataColumn("PctOverLow", typeof(decimal)));
            dt.Columns.Add(new DataColumn("PctOverEst", typeof(decimal)));
            dt.Columns.Add(new DataColumn("PercentComplete", typeof(decimal)));
            dt.Columns.Add(new DataColumn("IsComplete", typeof(bool)));
            return dt;
        }

        /// <summary>
        /// Parses a CSV file and returns a DataTable with its data. 
        /// </summary>
        /// <param name="csvFile"></param>
        /// <returns></returns>
        public static DataTable ParseBidsCSV(string csvFile)
        {
            // Both locals are captured by the delegate handed to LongProcessRunnerForm and are
            // read only after ShowDialog returns.
            var table = default(DataTable);
            var allGood = false;
            using (var prf = new LongProcessRunnerForm(
                new ThreadStart(delegate
                {
                    // allGood becomes true only after the table is built and the Bid column check
                    // passes. So whenever the method returns normally after a failed parse, it
                    // returns null.
                    try
                    {
                        using (var tfp = new TextFileParser(csvFile))
                        {
                            // The first row supplies the column names, fields are split on commas,
                            // and a backslash escapes the next character.
                            tfp.ColumnDelimiter = ',';
                            tfp.FirstRowHasHeader = true;
                            tfp.EscapeCharacter = '\\';
                            table = tfp.GetDataTable();
                        }
                        // Bid is the only column checked here; every other column is whatever the
                        // file's header row names. ExportBlankBidTab writes Bid as the last header
                        // column.
                        if(!table.Columns.Contains("Bid"))
                        {
                            throw new CoreException("Invalid csv file: Bid column missing.");
                        }
                        allGood = true;
                    }
                    catch(Exception exc)
                    {
                        // The missing-column CoreException thrown above is also caught here and
                        // ends up as the inner exception of this one.
                        throw new CoreException("Exception parsing csv file for bids.", exc);
                    }
                }),
                "Parsing bids file..."))
            {
                // ShowDialog blocks until the runner form closes, so the table is read only after
                // parsing has ended. The wait cursor covers that whole period.
                CoreDBUtils.ZENMEDOROverseer.HostingWindow.Cursor = Cursors.WaitCursor;
                prf.ShowDialog(CoreDBUtils.ZENMEDOROverseer.HostingWindow);
                CoreDBUtils.ZENMEDOROverseer.HostingWindow.Cursor = Cursors.Default;
            }

            return allGood ? table : null;
        }
        #endregion
        #region Properties
        /// <summary>
        /// Collection of bidders for this project. 
        /// </summary>
        public List<Bidder> Bidders
        {
            get
            {
                // Returns the live list. Adding to it directly skips AddBidder's duplicate-vendor
                // check, the change handler and the ranking-cache reset.
                return this._Bidders;
            }
        }
        /// <summary>
        /// Collection of bid items for this project. The
        /// Dictionary's Key is the BidItem.ID. 
        /// </summary> 
        public ReadOnlyDictionary<int, BidItem> BidItems
        {
            get
            {
                // A new read-only wrapper is built over the live dictionary on every read. Callers
                // see later changes to the items but cannot add or remove entries.
                return new ReadOnlyDictionary<int, BidItem>(this._BidItems);
            }
        }
        /// <summary>
        /// Indicates if there is a user which has this 
        /// Bid Project checked out. 
        /// </summary>
        public bool CheckedOut
        {
            get
            {
                // Checked out means a non-empty resolved user name, so an ID whose name lookup
                // returned null or empty counts as not checked out.
                return !string.IsNullOrEmpty(this._CheckedOutBy);
            }
        }
        /// <summary>
        /// Username of the user which has this 
        /// Bid Project checked out. 
        /// </summary>
        public string CheckedOutBy
        {
            get
            {
                return this._CheckedOutBy;
            }
            internal set
            {
                this._CheckedOutBy = value;
            }
        }
        /// <summary>
        /// ID of the user which has this 
        /// Bid Project checked out. 
        /// </summary>
        public int CheckedOutByID
        {
            get
            {
                return this._CheckedOutByID;
            }
            internal set
            {
                this._CheckedOutByID = value;
            }
        }
        /// <summary>
        /// Indicates that data has been changed since the
        /// last time data was loaded or saved. 
        /// </summary>
        public bool DataChanged
        {
            get
            {
                // True if any of the three flags is set. Save, however, decides what to write from
                // each flag separately.
                return this._DataChanged ||
                    this._BiddersChanged ||
                    this._ItemsChanged;
            }
        }
        /// <summary>
        /// The way this project's Bid Items are grouped. 
        /// </summary>
        public BidGroup GroupBy
        {
            get
            {
                return _GroupBy;
            }
            set
            {
                // Assigning the current value raises nothing and leaves the project clean. A real
                // change sets only _DataChanged, through OnPropertyChanged, so Save rewrites the
                // project row but not the items.
                if (_GroupBy != value)
                {
                    _GroupBy = value;
                    OnPropertyChanged("GroupBy");
                }
            }
        }
        /// <summary>
        /// Internal indicator that Imported information is set. 
        /// </summary>
        internal bool Imported
        {
            get
            {
                return this._Imported;
            }
            set
            {
                // Only true is acted on. Assigning false is ignored, and _Imported goes back to
                // false only at the end of Save.
                if (value)
                {
                    this._Imported = value;
                    OnPropertyChanged("Imported");

                    // Marking items and bidders dirty makes the next Save rewrite both tables.
                    // Flagging each current bidder lets SaveBidders treat them as imported, and
                    // because _Imported is set SaveBidders also saves each bidder's vendor first.
                    _ItemsChanged = true;
                    _BiddersChanged = true;
                    if (this._Bidders != null)
                    {
                        foreach (var b in this._Bidders)
                        {
                            b.Imported = true;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Date of the letting. 
        /// </summary>
        public DateTime LettingDate
        {
            get
            {
                // The raised value is written back to the field without a PropertyChanged event.
                // For example, an unparsable LetDate leaves DateTime.MinValue, and the first read
                // turns it into NOLETDATE without dirtying the project.
                if (_LettingDate < NOLETDATE)
                {
                    _LettingDate = NOLETDATE;
                }
                return _LettingDate;
            }
            set
            {
                // The comparison uses the raw field rather than the raised value, so assigning
                // NOLETDATE over a stored MinValue counts as a change.
                if (_LettingDate != value)
                {
                    _LettingDate = value;
                    OnPropertyChanged("LettingDate");
                }
            }
        }
        /// <summary>
        /// A sorted list of the bidders and their bid totals. 
        /// </summary>
        public List<BidRankingInfo> RankedBidders
        {
            get
            {
                // The list is built only when the cache is null. AddBidder, RemoveBidder,
                // DeleteBidder and any bidder PropertyChanged reset it to null so the next read
                // sorts the current totals again.
                if (_RankedBidders == null)
                {
                    _RankedBidders = new List<BidRankingInfo>();
                    var unsortedData = new List<BidRankingInfo>();
                    foreach (var bidder in this._Bidders)
                    {
                        var bri = new BidRankingInfo(
                            bidder.Vendor.ID,
                            bidder.Vendor.Name,
                            bidder.GetBidTotal(this._BidItems),
                            bidder.PercentageOfBidsComplete);
                        unsortedData.Add(bri);
                    }
                    // The cache already holds an empty list here, so later reads return that
                    // cached empty list without rebuilding it.
                    if (unsortedData.Count == 0)
                    {
                        return unsortedData;
                    }
                    var curRank = 0;
                    // OrderBy sorts by total, lowest first, and is stable. For example, totals of
                    // 500, 300 and 500 in list order become rank 1 for 300, then ranks 2 and 3 for
                    // the two 500 bids in their original order; ties never share a rank.
                    foreach (var bri in unsortedData.OrderBy(i => i.BidTotal).ToList())
                    {
                        curRank++;
                        bri.Rank = curRank;
                        _RankedBidders.Add(bri);
                    }
                }
                return _RankedBidders;
            }
        }
        #endregion
        #region Constructors
        /// <summary>
        /// Creates a new instance fo the object with valid 
        /// but empty internal collections. 
        /// </summary>
        public BidProject()
        {
            // The other constructors call this first, so both collections always exist before
            // loading starts, and grouping defaults to PayItemCode.
            _BidItems = new Dictionary<int, BidItem>();
            _Bidders = new List<Bidder>();
            _GroupBy = BidGroup.PayItemCode;

            _BiddersChanged = false;
            _ItemsChanged = false;
            _DataChanged = false;
        }
        /// <summary>
        /// Initializes an instance from information 
        /// retrieved from the server. 
        /// </summary>
        /// <param name="bidProjectTable"></param>
        /// <param name="contractDataSet"></param>
        public BidProject(DataTable bidProjectTable, DataSet contractDataSet)
            : this()
        {
            try
            {
                // An empty project table leaves the empty collections, no checkout and a default
                // letting date, which the LettingDate getter reports as NOLETDATE.
                if (bidProjectTable.Rows.Count == 0)
                {
                    return;
                }
                var row = bidProjectTable.Rows[0];

                // Enum.IsDefined with a string matches member names exactly, so the
                // case-insensitive Parse only ever receives an exact name. Descriptions or numeric
                // text keep the PayItemCode default.
                _GroupBy = BidGroup.PayItemCode;
                var groupByString = row["GroupBy"].ToString();
                try
                {
                    if (Enum.IsDefined(typeof(BidGroup), groupByString))
                    {
                        _GroupBy = (BidGroup)Enum.Parse(typeof(BidGroup), groupByString, true);
                    }
                }
                catch(Exception exc)
                {
                    // A conversion failure is only traced, and the PayItemCode default stays in
                    // place.
                    Trace.WriteLine("Swallowed exception (" + exc.GetType().Name + ") Trying to convert [" + groupByString + "] to enum: " + exc.ToString(), typeof(BidProject).Name);
                }

                // Server_CheckedOut must be a non-null boolean and Server_User an int. Any other
                // type throws, and the outer catch wraps it as a CoreException.
                if ((bool)row["Server_CheckedOut"] == true &&
                    row["Server_User"] != null &&
                    row["Server_User"] != DBNull.Value)
                {
                    _CheckedOutByID = (int)row["Server_User"];
                    _CheckedOutBy = CoreDBUtils.GetUserNameForID(_CheckedOutByID);
                }

                DateTime letDate;

                // A missing or unparsable LetDate leaves DateTime.MinValue.
                DateTime.TryParse(row["LetDate"].ToSafeString(), out letDate);
                _LettingDate = letDate;

                // Tables are looked up by name. A missing table yields null, the loop then throws,
                // and the failure surfaces as "Exception initializing BidProject".
                using (var itemTable = contractDataSet.Tables["BidItems"])
                {
                    foreach (DataRow itemRow in itemTable.Rows)
                    {
                        LoadBidItem(itemRow);
                    }
                }

                // Each bidder row is passed the whole data set; LoadBidder picks out that bidder's
                // own rows from the Bids table.
                using (var biddersTable = contractDataSet.Tables["Bidders"])
                {
                    foreach (DataRow bidderRow in biddersTable.Rows)
                    {
                        LoadBidder(bidderRow, contractDataSet);
                    }
                }
                // Loaded data counts as saved, so every flag is cleared once all items and bidders
                // are in.
                _BiddersChanged = false;
                _ItemsChanged = false;
                _DataChanged = false;
            }
            catch (Exception exc)
            {
                throw new CoreException("Exception initializing BidProject", exc);
            }
        }
        /// <summary>
        /// Initializes a new bid project with the Bid Items passed in. 
        /// </summary>
        /// <param name="groupBy"></param>
        /// <param name="letDate"></param>
        /// <param name="currentUserID"></param>
        /// <param name="bidItemsTable"></param>
        private BidProject(BidGroup groupBy, DateTime letDate, int currentUserID, DataTable bidItemsTable)
            : this()
        {
            // Fields are set directly rather than through the property setters, so no
            // PropertyChanged is raised and the project is not marked changed.
            _GroupBy = groupBy;
            _LettingDate = letDate;

            // A new project is checked out to its creator, with the user name resolved from the ID
            // through CoreDBUtils.
            _CheckedOutByID = currentUserID;
            _CheckedOutBy = CoreDBUtils.GetUserNameForID(_CheckedOutByID);

            foreach (DataRow itemRow in bidItemsTable.Rows)
            {
                LoadBidItem(itemRow);
            }
            _BiddersChanged = false;
            _ItemsChanged = false;
            _DataChanged = false;
        }
        #endregion
        #region Event Handlers
        /// <summary>
        /// Event handler for when a bidder's Bids have changed. 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void bidder_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Any bidder property change marks bidders dirty and drops the ranking cache, so the
            // next RankedBidders read sorts again with the new totals.
            _BiddersChanged = true;
            _RankedBidders = null;
        }
        #endregion
        #region Methods
        /// <summary>
        /// Adds a bidder to this project's collection of bidders. 
        /// </summary>
        /// <param name="vendor"></param>
        public Bidder AddBidder(Vendor vendor)
        {
            // At most one bidder per vendor ID. BidderByVendorID and the BidTotalForVendor
            // overloads take the first match, and BidsForBidItem looks bidders up in the ranking
            // by vendor ID.
            if (ContainsVendor(vendor.ID))
            {
                throw new CoreException("Bid Project already contains bids for this vendor.");
            }

            // The bidder is built against the current item dictionary and hooked so its later
            // edits set _BiddersChanged. Adding it does not set that flag by itself.
            var bidder = new Bidder(vendor, _BidItems);
            bidder.PropertyChanged += new PropertyChangedEventHandler(bidder_PropertyChanged);
            this._Bidders.Add(bidder);
            this._RankedBidders = null;
            return bidder;
        }
        /// <summary>
        /// Creates a DataTable containing pertinent information about Bid Items for all Bidders. 
        /// </summary>
        /// <returns></returns>
        public DataTable AnalysisTable(int projectID, int categoryID)
        {
            DataTable analysisTable = AnalysisTable_CreateEmptyTable();

            foreach (var bidItem in _BidItems.Values)
            {
                // Zero means "any" for both filters. For example, AnalysisTable(5, 0) includes
                // every item of project 5 in all categories, and AnalysisTable(0, 0) includes all
                // items.
                if (projectID == 0 || bidItem.ProjectID == projectID)
                {
                    if (categoryID == 0 || bidItem.CategoryID == categoryID)
                    {
                        //skip mobilization items because it's odd when unit price is zero
                        if (!bidItem.PayItem.Description.ToLower().Contains("mobilization"))
                        {
                            // One row per included item. Item order follows the dictionary's
                            // enumeration order.
                            var newRow = analysisTable.NewRow();
                            AnalysisTable_LoadItemData(newRow, bidItem.ID, bidItem.PayItem, bidItem.Quantity, bidItem.UnitPrice);
                            analysisTable.Rows.Add(newRow);
                        }
                    }
                }
            }
            return analysisTable;
        }
        /// <summary>
        /// Creates a DataTable containing pertinent information about Bid Items for all Bidders. 
        /// </summary>
        /// <returns></returns>
        public DataTable AnalysisTable()
        {
            // Unfiltered: every item except those whose pay item description contains
            // "mobilization".
            return AnalysisTable(0, 0);
        }
        public DataTable AnalysisTable(int projectID)
        {
            // Filters by project only, with every category included.
            return AnalysisTable(projectID, 0);
        }
        /// <summary>
        /// Creates an empty DataTable pre-loaded with the analysis-specific columns. 
        /// </summary>
        private DataTable AnalysisTable_CreateEmptyTable()
        {
            // Rows get the statistics columns (HighBid through PctDev) only when the project has
            // bidders; otherwise those cells stay DBNull.
            DataTable dt = new DataTable();
            dt.Columns.Add(new DataColumn("PayItemCode", typeof(int)));
            dt.Columns.Add(new DataColumn("SpecYear", typeof(string)));
            dt.Columns.Add(new DataColumn("Description", typeof(string)));
            dt.Columns.Add(new DataColumn("SupplementalDescription", typeof(string)));
            dt.Columns.Add(new DataColumn("PayItemDisplay", typeof(string)));
            dt.Columns.Add(new DataColumn("Units", typeof(string)));
            dt.Columns.Add(new DataColumn("Quantity", typeof(decimal)));
            dt.Columns.Add(new DataColumn("EstPrice", typeof(decimal)));
            dt.Columns.Add(new DataColumn("HighBid", typeof(decimal)));
            dt.Columns.Add(new DataColumn("LowBid", typeof(decimal)));
            dt.Columns.Add(new DataColumn("AvgBid", typeof(decimal)));
            dt.Columns.Add(new DataColumn("StandardDev", typeof(decimal)));
            dt.Columns.Add(new DataColumn("PctDev", typeof(decimal)));
            dt.Columns.Add(new DataColumn("BidItemID", typeof(int)));
            dt.Columns.Add(new DataColumn("IsMiscCode", typeof(bool)));
            return dt;
        }
        /// <summary>
        /// Loads information about the specified AnalysisTable row. 
        /// </summary>
        private void AnalysisTable_LoadItemData(DataRow newRow, int bidItemID, PayItem payItem, decimal quantity, decimal unitPrice)
        {
            // Collects one Bid per bidder in list order; the BidPrice of each one feeds the
            // statistics below.
            List<Bid> bidderBids = new List<Bid>();
            foreach (var bdr in _Bidders)
            {
                bidderBids.Add(bdr.BidForBidItem(bidItemID));
            }

            newRow["PayItemCode"] = payItem.PayItemCode;
            newRow["SpecYear"] = payItem.SpecYear;
            newRow["Description"] = payItem.Description;
            newRow["SupplementalDescription"] = payItem.SupplementalDescription;
            // The display text is the code, a line break, then the supplemental description for
            // misc codes or the regular description for all other codes.
            var payItemDisplay = payItem.PayItemCode.ToString() + Environment.NewLine;
            if (payItem.IsJALLETECMiscCode)
            {
                payItemDisplay += payItem.SupplementalDescription;
            }
            else
            {
                payItemDisplay += payItem.Description;
            }
            newRow["PayItemDisplay"] = payItemDisplay;
            newRow["Units"] = payItem.Units;
            newRow["Quantity"] = quantity;
            newRow["EstPrice"] = unitPrice;
            // Max, Min and Average throw on an empty sequence, so the bid statistics are filled
            // only when there is at least one bidder.
            if (bidderBids.Count > 0)
            {
                newRow["HighBid"] = bidderBids.Max(b => b.BidPrice);
                newRow["LowBid"] = bidderBids.Min(b => b.BidPrice);
                var avg = bidderBids.Average(b => b.BidPrice);
                newRow["AvgBid"] = avg;
                // The deviation is computed as a double over the bidders' prices.
                var std = bidderBids.Select(b => (double)b.BidPrice).ToList().StandardDeviation();
                newRow["StandardDev"] = std;
                var pctDev = 0.0;
                // PctDev is a ratio, not a percentage. For example, a deviation of 10 over an
                // average of 100 gives 0.1. An average of zero or less leaves it at 0.
                if (avg > 0)
                {
                    pctDev = std / (double)avg;
                }
                newRow["PctDev"] = pctDev;
            }
            // BidItemID lets a caller map a grid row back to its BidItem.
            newRow["BidItemID"] = bidItemID;
            newRow["IsMiscCode"] = payItem.IsJALLETECMiscCode;
        }
        /// <summary>
        /// Generates a dataview of this bidder's bid for each bid item. 
        /// </summary>
        /// <param name="vendorID"></param>
        /// <returns></returns>
        public DataView BidDataView(string vendorID)
        {
            // Throws a CoreException through BidderByVendorID when no bidder has this vendor ID.
            return BidderByVendorID(vendorID).GetBidData(_BidItems);
        }
        /// <summary>
        /// Gets the bidder based on their assigned vendor ID. 
        /// </summary>
        /// <param name="vendorID"></param>
        /// <returns></returns>
        public Bidder BidderByVendorID(string vendorID)
        {
            // String == compares vendor IDs ordinally and case-sensitively.
            Bidder b = _Bidders.FirstOrDefault(curB => curB.Vendor.ID == vendorID);
            if (b == null)
            {
                throw new CoreException(string.Format("Bidder with vendorID: {0} not found.", vendorID));
            }
            return b;
        }
        /// <summary>
        /// Generates a properly formatted DataTable with a summary of the ranked bid data. 
        /// </summary>
        public DataTable BidderRankingTable(decimal estimateTotal)
        {
            // The table starts with the engineer's estimate row at rank 0, marked complete at 100,
            // followed by one row per ranked bidder in ascending total order.
            using (var returnTable = EmptyBidderRankingTable())
            {
                DataRow engEstimateRow = returnTable.NewRow();
                engEstimateRow["Rank"] = 0;
                engEstimateRow["ID"] = string.Empty;
                engEstimateRow["Name"] = "ENGINEER'S ESTIMATE";
                engEstimateRow["Total"] = estimateTotal;
                engEstimateRow["PctOverEst"] = 0;
                engEstimateRow["PctOverLow"] = 0;
                engEstimateRow["IsComplete"] = true;
                engEstimateRow["PercentComplete"] = 100;

                returnTable.Rows.Add(engEstimateRow);

                if (_Bidders.Count > 0)
                {
                    // RankedBidders is sorted lowest total first, so element 0 is the low bid. A
                    // non-empty bidder list gives a non-empty ranking.
                    decimal bidLowTotal = RankedBidders[0].BidTotal;
                    decimal pctOverLow = 0;

                    // The estimate's figure is the estimate minus the low bid, over the low bid.
                    // For example, an estimate of 110,000 against a low bid of 100,000 gives 0.1.
                    // A low total of zero or less leaves 0.
                    if (bidLowTotal > 0)
                    {
                        pctOverLow = (estimateTotal - bidLowTotal) /
                            bidLowTotal;
                    }
                    engEstimateRow["PctOverLow"] = pctOverLow;
                    foreach (var rankedBid in RankedBidders)
                    {
                        DataRow newRow = returnTable.NewRow();
                        newRow["Rank"] = rankedBid.Rank;
                        newRow["ID"] = rankedBid.ID;
                        newRow["Name"] = rankedBid.Name;
                        newRow["Total"] = rankedBid.BidTotal;
                        // Both ratios divide by their base and fall back to 0 when the base is
                        // zero or less. For example, a bid of 120,000 against an estimate of
                        // 100,000 gives PctOverEst 0.2, and against a low bid of 100,000 gives
                        // PctOverLow 0.2.
                        newRow["PctOverEst"] = estimateTotal > 0 ? (rankedBid.BidTotal - estimateTotal) / estimateTotal : 0;
                        newRow["PctOverLow"] = bidLowTotal > 0 ? (rankedBid.BidTotal - bidLowTotal) / bidLowTotal : 0;
                        newRow["PercentComplete"] = rankedBid.PercentBidsComplete;
                        newRow["IsComplete"] = rankedBid.IsBidsComplete;

                        returnTable.Rows.Add(newRow);
                    }
                }

                return returnTable;
            }
        }
        /// <summary>
        /// Creates a dictionary of Bidders and bid amounts for the
        /// specified Bid Items. 
        /// </summary> 
        public Dictionary<BidRankingInfo, decimal> BidsForBidItem(int bidItemID)
        {
            // Keys are the cached BidRankingInfo objects, matched to each bidder by vendor ID.
            // First throws if the ranking has no entry for a bidder.
            Dictionary<BidRankingInfo, decimal> returnDict = new Dictionary<BidRankingInfo, decimal>();

            foreach (Bidder bidder in _Bidders)
            {
                //use an identifying bidranking info object as the key
                var t = this.RankedBidders.Where(r => r.ID == bidder.Vendor.ID)
                    .First();
                returnDict.Add(t, bidder.BidForBidItem(bidItemID).BidPrice);
            }


            return returnDict;
        }
        /// <summary>
        /// Gets the bid total for the bidder with a specified vendorID. 
        /// </summary>
        /// <param name="vendorID"></param>
        /// <returns></returns>
        public decimal BidTotalForVendor(string vendorID)
        {
            // Total across every item, using the same exact vendor ID match as BidderByVendorID.
            var b = _Bidders.FirstOrDefault(curB => curB.Vendor.ID == vendorID);
            if (b == null)
            {
                throw new CoreException(string.Format("Bidder with vendorID: {0} not found.", vendorID));
            }

            return b.GetBidTotal(_BidItems);
        }
        /// <summary>
        /// Gets the bid total for the bidder with a specified vendorID
        /// AND the specified Project. Assumes Bid Items are grouped by Project. 
        /// </summary>
        /// <param name="vendorID"></param>
        /// <param name="projectID"></param>
        /// <returns></returns>
        public decimal BidTotalForVendor(string vendorID, int projectID)
        {
            // Under PayItemCode grouping the project filter is ignored. For example, asking for
            // project 3 returns the vendor's total over all items.
            if (this.GroupBy == BidGroup.PayItemCode)
            {
                return this.BidTotalForVendor(vendorID);
            }
            var b = _Bidders.FirstOrDefault(curB => curB.Vendor.ID == vendorID);
            if (b == null)
            {
                throw new CoreException(string.Format("Bidder with vendorID: {0} not found.", vendorID));
            }

            return b.GetBidTotal(_BidItems, projectID);
        }
        /// <summary>
        /// Gets the bid total for the bidder with a specified vendorID
        /// AND the specified Project and Category. Assumes Bid Items are 
        /// grouped by this grouping type. 
        /// </summary>
        /// <param name="vendorID"></param>
        /// <param name="projectID"></param>
        /// <param name="categoryID"></param>
        /// <returns></returns>
        public decimal BidTotalForVendor(string vendorID, int projectID, int categoryID)
        {
            // Under PayItemCode grouping both filters are ignored, and the result is the vendor's
            // whole-contract total.
            if (this.GroupBy == BidGroup.PayItemCode)
            {
                return this.BidTotalForVendor(vendorID);
            }

            var b = _Bidders.FirstOrDefault(curB => curB.Vendor.ID == vendorID);
            if (b == null)
            {
                throw new CoreException(string.Format("Bidder with vendorID: {0} not found.", vendorID));
            }
            return b.GetBidTotal(_BidItems, projectID, categoryID);
        }
        /// <summary>
        /// Indicates if the project contains the specified vendor in its bidders. 
        /// </summary>
        /// <param name="vendorID"></param>
        /// <returns></returns>
        public bool ContainsVendor(string vendorID)
        {
            // True when any bidder's vendor ID equals the given ID exactly.
            return _Bidders.FirstOrDefault(b => b.Vendor.ID == vendorID) != null;
        }
        /// <summary>
        /// Deletes the bidder from the database and removes it from the internal collection. 
        /// </summary>
        public void DeleteBidder(Bidder bidder, int contractID)
        {
            // The database row goes first. If the procedure throws, the bidder stays in the list
            // and stays hooked.
            DALUtils.Procs.ExecuteNonQuery(CoreDBUtils.DBConnectionProvider, "dbo.BID_DeleteBid",
                "@ContractID", contractID,
                "@BidderID", bidder.Vendor.ID);

            // Delegate equality compares target and method, so removing a new delegate for the
            // same handler detaches the one attached earlier.
            bidder.PropertyChanged -= new PropertyChangedEventHandler(bidder_PropertyChanged);
            this._RankedBidders = null;
            this._Bidders.Remove(bidder);
        }
        /// <summary>
        /// Writes a blank bid sheet as CSV: a header whose columns depend on GroupBy, then one row
        /// per item from the report procedure, with nothing written for the Bid column. The string
        /// is built in memory and written in one call after any existing file is deleted.
        /// </summary>
        public void ExportBlankBidTab(string fileName, int contractID)
        {
            File.Delete(fileName);
            StringBuilder fileString = new StringBuilder();
            string columnString = string.Empty;
            // Each header ends with the Bid column, which ParseBidsCSV later requires. The item
            // rows below must follow the same column order for each grouping.
            switch (GroupBy)
            {
                case BidGroup.PayItemCode:
                    columnString = "Item,PayItemCode,Description,Units,Quantity,Bid";
                    break;
                case BidGroup.Project:
                    columnString = "Item,ProjectNumber,Location,PayItemCode,Description,Units,Quantity,Bid";
                    break;
                case BidGroup.Category:
                    columnString = "Item,ProjectNumber,Location,CategoryID,CategoryDesc,PayItemCode,Description,Units,Quantity,Bid";
                    break;
            }
            fileString.AppendLine(columnString);

            // Only the first table of the returned data set is read.
            using (var prcTable = DALUtils.Procs.GetDataSet(CoreDBUtils.DBConnectionProvider, "dbo.REPORT_BlankBidSheet",
                2, "@ContractID", contractID))
            {
                using (var prcfTable = prcTable.Tables[0])
                {
                    foreach (DataRow row in prcfTable.Rows)
                    {
                        // Item is the BidItemID. PayItemCode grouping adds no location or category
                        // columns before the pay item fields.
                        columnString = row["BidItemID"].ToString() + ",";
                        switch (this.GroupBy)
                        {
                            case BidGroup.Project:
                                columnString += string.Format("{0},{1},",
                                    CoreUtils.FixStringForCSVExport(row["ProjectNumber"].ToString()),
                                    CoreUtils.FixStringForCSVExport(row["Location"].ToString()));
                                break;
                            case BidGroup.Category:
                                columnString += string.Format("{0},{1},{2},{3},",
                                    CoreUtils.FixStringForCSVExport(row["ProjectNumber"].ToString()),
                                    CoreUtils.FixStringForCSVExport(row["Location"].ToString()),
                                    row["CategoryID"].ToString(),
                                    CoreUtils.FixStringForCSVExport(row["CategoryDesc"].ToString()));
                                break;
                        }
                        // Description and supplemental text are joined with a space and then
                        // trimmed, so an empty supplemental description leaves no trailing space.
                        var description = row["Description"].ToSafeString() + " " + row["SupplementalDescription"].ToSafeString();
                        // Each row stops after Quantity, so the Bid header column has no value in
                        // any item row.
                        fileString.AppendLine(columnString +
                            string.Format(
                            "{0},{1},{2},{3}",
                            row["PayItemCode"].ToString(),
                            CoreUtils.FixStringForCSVExport(description.Trim()),
                            row["Units"].ToString(),
                            row["Quantity"].ToString()));

                    }

                }
            }
            File.WriteAllText(fileName, fileString.ToString());
        }
        /// <summary>
        /// Creates a string formatted for export to the legacy(ZENMEDOR 4.x) file format. 
        /// </summary>
        /// <returns></returns>
        internal string LegacyExportString(int contractID)
        {
            // The output has one BIDPROJ line carrying the contract ID and group description, then
            // one BIDITEM line per item with fields in ExportFileItemColumn order, then each
            // bidder's own text. Fields are separated by tabs.
            StringBuilder exportString = new StringBuilder();
            string replaceString = '£'.ToString();
            exportString.AppendLine(string.Format("BIDPROJ{0}{1}{0}{2}",
                "\t",
                contractID,
                this._GroupBy.GetEnumDescription()));
            foreach (BidItem bidItem in this._BidItems.Values)
            {
                exportString.AppendLine(string.Format("BIDITEM{0}{1}{0}{2}{0}{3}{0}{4}{0}{5}{0}{6}{0}{7}{0}{8}",
                    "\t",
                    bidItem.ID,
                    bidItem.ProjectID,
                    bidItem.CategoryID,
                    bidItem.PayItem.PayItemCode,
                    bidItem.PayItem.SpecYear,
                    bidItem.PayItem.SupplementalDescription.Replace(Environment.NewLine, replaceString),
                    bidItem.Quantity,
                    bidItem.UnitPrice));
            }
            foreach (var b in this._Bidders)
            {
                exportString.Append(b.LegacyExportString());
            }
            return exportString.ToString();
        }
        /// <summary>
        /// Loads a bidder from a DataRow. 
        /// </summary>
        /// <param name="row"></param>
        /// <param name="contractDataSet"></param>
        private void LoadBidder(DataRow row, DataSet contractDataSet)
        {
            // Declared outside the try so the error message can name the bidder whose row failed.
            var vendorID = string.Empty;
            try
            {
                vendorID = row["BidderID"].ToString();
                var name = row["Name"].ToSafeString();
                var address = row["Address"].ToSafeString();
                var city = row["City"].ToSafeString();
                var state = row["State"].ToSafeString();
                var zip = row["Zip"].ToSafeString();
                var contact = row["Contact"].ToSafeString();
                var phone = row["Phone"].ToSafeString();
                var extension = row["Extension"].ToSafeString();
                var fax = row["Fax"].ToSafeString();
                var email = row["Email"].ToSafeString();
                var address2 = row["Address2"].ToSafeString();
                var address3 = row["Address3"].ToSafeString();
                // Inactive must be a non-null boolean; DBNull makes the cast throw.
                var inactive = (bool)row["Inactive"];
                var vendor = new Vendor(vendorID, name, address, city, state, zip, contact, phone, extension, fax, email,
                    inactive, address2, address3);
                using (var bidTable = contractDataSet.Tables["Bids"])
                {
                    // Single quotes are doubled so the ID matches literally inside the DataTable
                    // filter expression. For example, AB'C becomes BidderID='AB''C'.
                    var bids = bidTable.Select(string.Format("BidderID='{0}'", vendorID.Replace("'", "''")));
                    var bidder = new Bidder(vendor, bids);
                    bidder.PropertyChanged += new PropertyChangedEventHandler(bidder_PropertyChanged);
                    _Bidders.Add(bidder);
                }
            }
            catch (Exception exc)
            {
                throw new CoreException("Exception trying to load Bidder: " + vendorID, exc);
            }
        }
        /// <summary>
        /// Loads a bid item from a DataRow. 
        /// </summary>
        /// <param name="row"></param>
        private void LoadBidItem(DataRow row)
        {
            // Declared outside the try for the error message. An unparsable ID leaves 0, and the
            // item is still loaded under ID 0.
            var id = 0; ;
            try
            {
                int.TryParse(row["ID"].ToString(), out id);
                // The casts need the exact column types: int for ProjectID and PayItemCode, short
                // for CategoryID, decimal for Quantity and UnitPrice. Any other type throws and is
                // wrapped with the item's ID.
                var projectID = (int)row["ProjectID"];
                var catID = (short)row["CategoryID"];
                var pic = (int)row["PayItemCode"];
                var year = row["SpecYear"].ToString();
                var desc = row["Description"].ToString();
                var units = row["Units"].ToString();
                var suppdesc = default(string);
                suppdesc = suppdesc = row["SupplementalDescription"].ToString(); 
                var quantity = (decimal)row["Quantity"];
                var unitprice = (decimal)row["UnitPrice"];

                var payitem = new PayItem(year, pic, desc, units, false, false, suppdesc);
                var bi = new BidItem(id, projectID, catID, payitem, quantity, unitprice);
                // A second row with the same ID makes Add throw, which is wrapped as a
                // CoreException.
                _BidItems.Add(bi.ID, bi);
            }
            catch (Exception exc)
            {
                throw new CoreException("Exception trying to load Bid Item: " + id.ToString(), exc);
            }
        }
        /// <summary>
        /// Parses bid project information from a legacy ZENMEDOR export. 
        /// </summary>
        /// <param name="fileLines"></param>
        /// <param name="startLine"></param>
        /// <param name="exportVersion"></param>
        /// <returns></returns>
        internal int ParseLegacyExportData(string[] fileLines, int startLine, Version exportVersion)
        {
            // Reads the BIDPROJ line at startLine, then consumes BIDITEM lines and BIDDER sections
            // until a PMUPROJ line or the end of the file. It returns the index of the last line
            // it consumed. For example, with lines BIDPROJ, BIDITEM, BIDDER, BID, PMUPROJ from
            // index 0, it returns 3, so the caller resumes at the PMUPROJ line.
            int returnLine = startLine;
            try
            {
                var columns = fileLines[startLine].Split('\t');
                // Older exports hold the group as an enum description, and an unknown description
                // keeps the current grouping. Newer ones hold an integer, which is cast without a
                // range check; an unparsable integer gives 0.
                if (exportVersion < CoreUtils.VERSION50)
                {
                    var t = columns[ExportFileColumn.GroupBy].GetEnumValueFromDescription<BidGroup>();
                    if (t.HasValue)
                    {
                        _GroupBy = t.Value;
                    }
                }
                else
                {
                    int bidGroupInt = 0;
                    int.TryParse(columns[ExportFileColumn.GroupBy], out bidGroupInt);
                    _GroupBy = (BidGroup)bidGroupInt;
                }

                startLine++;
                for (int curLine = startLine; curLine < fileLines.Length; curLine++)
                {
                    returnLine = curLine;
                    columns = fileLines[curLine].Split('\t');
                    // Returning one line before PMUPROJ leaves that line for the caller. Lines
                    // with any other tag are skipped.
                    if (columns[0] == "PMUPROJ")
                    {
                        returnLine--;
                        break;
                    }
                    if (columns[0] == "BIDITEM")
                    {
                        ParseLegacyExportData_Item(columns, exportVersion);
                    }
                    else if (columns[0] == "BIDDER")
                    {
                        // The bidder parser returns the last BID line it consumed, and the loop's
                        // increment moves past it.
                        curLine = ParseLegacyExportData_Bidder(fileLines, curLine);
                    }
                }
            }
            catch (Exception exc)
            {
                throw new CoreException("Exception parsing bid project info.", exc);
            }
            return returnLine;
        }
        /// <summary>
        /// Parses bidder information from a legacy ZENMEDOR export. 
        /// </summary>
        /// <param name="fileLines"></param>
        /// <param name="startLine"></param>
        /// <returns></returns>
        private int ParseLegacyExportData_Bidder(string[] fileLines, int startLine)
        {
            // Collects the BID lines that follow a BIDDER line into a two-column table until the
            // next BIDDER or PMUPROJ line or the end of the file. It adds exactly one bidder
            // either way and returns the index of the last line consumed.
            int returnLine = startLine;
            try
            {
                var columns = fileLines[startLine].Split('\t');
                var ID = columns[ExportFileBidderColumn.ID];
                var name = columns[ExportFileBidderColumn.Name];
                var address = columns[ExportFileBidderColumn.Address];
                var city = columns[ExportFileBidderColumn.City];
                var state = columns[ExportFileBidderColumn.State];
                var zip = columns[ExportFileBidderColumn.Zip];
                var contact = columns[ExportFileBidderColumn.Contact];
                var phone = columns[ExportFileBidderColumn.Phone];
                var extension = columns[ExportFileBidderColumn.Extension];
                var fax = columns[ExportFileBidderColumn.Fax];
                var email = columns[ExportFileBidderColumn.Email];
                // The bidder line supplies only the eleven fields read above, so the vendor is
                // active and has empty second and third address lines.
                var vendor = new Vendor(ID, name, address, city, state, zip, contact, phone, extension, fax, email,
                    false, string.Empty, string.Empty);

                using (DataTable bidsTable = new DataTable())
                {
                    // These are the two columns the Bidder constructor is given as rows here: the
                    // bid item's ID and the bid price.
                    bidsTable.Columns.Add("BidItemID", typeof(int));
                    bidsTable.Columns.Add("Bid", typeof(decimal));

                    startLine++;
                    bool createdBidder = false;
                    for (int curLine = startLine; curLine < fileLines.Length; curLine++)
                    {
                        returnLine = curLine;
                        columns = fileLines[curLine].Split('\t');
                        // At a boundary line the bidder is added and returnLine is stepped back,
                        // so the caller's loop reads that boundary line next.
                        if (columns[0] == "PMUPROJ" || columns[0] == "BIDDER")
                        {
                            var b = new Bidder(vendor, bidsTable.Select());
                            b.PropertyChanged += new PropertyChangedEventHandler(bidder_PropertyChanged);
                            _Bidders.Add(b);
                            returnLine--;
                            createdBidder = true;
                            break;
                        }
                        else if (columns[0] == "BID")
                        {
                            DataRow newRow = bidsTable.NewRow();
                            int bidItemID = 0;
                            // A bad item ID or price stops the whole bidder section. The specific
                            // CoreException becomes the inner exception of "Exception parsing
                            // Bidder info."
                            if (!int.TryParse(columns[ExportFileBidColumn.BidItemID], out bidItemID))
                            {
                                throw new CoreException("Exception parsing Bidder Bid info (bad Bid Item ID).");
                            }
                            decimal bidPrice = 0;
                            if (!decimal.TryParse(columns[ExportFileBidColumn.Bid], out bidPrice))
                            {
                                throw new CoreException("Exception parsing Bidder Bid info (bad Bid Price).");
                            }
                            newRow["BidItemID"] = bidItemID;
                            newRow["Bid"] = bidPrice;

                            bidsTable.Rows.Add(newRow);
                        }
                    }

                    // The file ended without a boundary line, so the bidder is added here, and
                    // returnLine is the last line of the file.
                    if (createdBidder == false)
                    {
                        var b = new Bidder(vendor, bidsTable.Select());
                        b.PropertyChanged += new PropertyChangedEventHandler(bidder_PropertyChanged);
                        _Bidders.Add(b);
                    }
                }
            }
            catch (Exception exc)
            {
                throw new CoreException("Exception parsing Bidder info.", exc);
            }
            return returnLine;
        }
        /// <summary>
        /// Parses bid item information from a legacy ZENMEDOR export. 
        /// </summary>
        /// <param name="columns"></param>
        /// <param name="exportVersion"></param>
        private void ParseLegacyExportData_Item(string[] columns, Version exportVersion)
        {
            // Every numeric column must parse, otherwise the specific CoreException is wrapped
            // again as "Exception parsing Bid Item info."
            try
            {
                int id = 0;
                if (!int.TryParse(columns[ExportFileItemColumn.ID], out id))
                {
                    throw new CoreException("Exception parsing Bid Item info (bad Item ID).");
                }
                int projectID = 0;
                if (!int.TryParse(columns[ExportFileItemColumn.ProjectID], out projectID))
                {
                    throw new CoreException("Exception parsing Bid Item info (bad Project ID).");
                }
                int categoryID = 0;
                if (!int.TryParse(columns[ExportFileItemColumn.CategoryID], out categoryID))
                {
                    throw new CoreException("Exception parsing Bid Item info (bad Category ID).");
                }
                int payItemCode = 0;
                if (!int.TryParse(columns[ExportFileItemColumn.PayItemCode], out payItemCode))
                {
                    throw new CoreException("Exception parsing Bid Item info (bad Pay Item Code).");
                }
                var specYear = columns[ExportFileItemColumn.SpecYear];
                string payItemSupplementalDesc = string.Empty;
                // Which single character stands for a line break depends on the export version.
                // Either way it is turned back into Environment.NewLine.
                if (exportVersion < CoreUtils.VERSION50)
                {
                    payItemSupplementalDesc = columns[ExportFileItemColumn.SupplementalDescription].Replace('�'.ToString(), Environment.NewLine);
                }
                else
                {
                    payItemSupplementalDesc = columns[ExportFileItemColumn.SupplementalDescription].Replace('?'.ToString(), Environment.NewLine);
                }

                // Only spec year, code and supplemental description come from the file; the other
                // pay item details are not in this line.
                var payItem = new PayItem(specYear, payItemCode, payItemSupplementalDesc);
                decimal quantity = 0;
                if (!decimal.TryParse(columns[ExportFileItemColumn.Quantity], out quantity))
                {
                    throw new CoreException("Exception parsing Bid Item info (bad quantity).");
                }
                decimal unitPrice = 0;
                if (!decimal.TryParse(columns[ExportFileItemColumn.UnitPrice], out unitPrice))
                {
                    throw new CoreException("Exception parsing Bid Item info (bad price).");
                }
                var bi = new BidItem(id, projectID, categoryID, payItem, quantity, unitPrice);

                // A repeated item ID makes Add throw, and the error is wrapped as a CoreException.
                _BidItems.Add(bi.ID, bi);
            }
            catch (Exception exc)
            {
                throw new CoreException("Exception parsing Bid Item info.", exc);
            }
        }
        /// <summary>
        /// Removes the specified bidder from the bidders collection. 
        /// </summary>
        /// <param name="bidder"></param>
        public void RemoveBidder(Bidder bidder)
        {
            // Unlike DeleteBidder, this touches only memory, and removing the bidder does not set
            // _BiddersChanged.
            bidder.PropertyChanged -= new PropertyChangedEventHandler(bidder_PropertyChanged);
            this._Bidders.Remove(bidder);
            this._RankedBidders = null;
        }
        /// <summary>
        /// Saves the bid project to the DB. 
        /// </summary>
        /// <param name="contractID"></param>
        internal void Save(int contractID)
        {
            // Saves only the parts whose dirty flags are set.
            Save(contractID, false);
        }
        /// <summary>
        /// Saves the bid project to the DB. 
        /// </summary>
        /// <param name="contractID"></param>
        /// <param name="forceSave"></param>
        internal void Save(int contractID, bool forceSave)
        {
            // SaveItems and SaveBidders each open their own LocalTransactionScope on the same
            // provider while this one is still open. Complete here runs only after all three steps
            // return.
            using (var ts = new LocalTransactionScope(CoreDBUtils.DBConnectionProvider))
            {
                // Only the _DataChanged field is checked, so bidder or item changes alone do not
                // rewrite the project row.
                if (_DataChanged || forceSave)
                {
                    try
                    {
                        DALUtils.Procs.ExecuteNonQuery(ts, "dbo.BID_SaveBidProject",
                            "@ID", contractID,
                            "@GroupBy", GroupBy.GetEnumDescription(),
                            "@UserID", _CheckedOutByID,
                            "@LetDate", this.LettingDate.Date
                            );
                    }
                    catch (Exception exc)
                    {
                        throw new CoreException("Exception trying to save Bid Project.", exc);
                    }
                }

                // Items are rewritten as a whole: SaveItems deletes every item for the contract
                // and inserts the full dictionary.
                if (_ItemsChanged || forceSave)
                {
                    SaveItems(contractID);
                }

                if (_BiddersChanged || forceSave)
                {
                    SaveBidders(contractID);
                }

                // The flags and _Imported are cleared only after every step succeeded. An
                // exception leaves them set, so a later Save writes the same parts again.
                _BiddersChanged = false;
                _ItemsChanged = false;
                _DataChanged = false;
                _Imported = false;
                ts.Complete();
            }
        }
        /// <summary>
        /// Saves all bidder information to the DB. 
        /// </summary>
        /// <param name="contractID"></param>
        private void SaveBidders(int contractID)
        {
            // For each bidder whose own DataChanged is true, deletes that bidder's Bids rows for
            // the contract and queues fresh rows. All queued rows are inserted in one adapter
            // Update, and unchanged bidders are not touched.
            using (LocalTransactionScope ts = new LocalTransactionScope(CoreDBUtils.DBConnectionProvider))
            {
                try
                {
                    if (_Bidders.Count > 0)
                    {
                        // For imported projects each vendor is saved before its bids are written.
                        if (this._Imported)
                        {
                            foreach (var b in this._Bidders)
                            {
                                b.Vendor.Save(true);
                            }
                        }
                        using (var bidSelectCmd = ts.CreateCommand())
                        {

                            // ContractID -1 is used so Fill returns an empty table shaped like
                            // dbo.Bids; this relies on no real rows having that contract ID.
                            bidSelectCmd.CommandText = @"SELECT ContractID, BidItemID, BidderID, Bid
                                                FROM dbo.Bids
                                                WHERE ContractID=-1";
                            bidSelectCmd.CommandType = CommandType.Text;

                            using (var bidInsertCmd = ts.CreateCommand())
                            {
                                // Parameters read their values from the DataTable columns named in
                                // SourceColumn. Bid is bound as a decimal with precision 11 and
                                // scale 3.
                                bidInsertCmd.CommandText = "INSERT INTO dbo.Bids (ContractID, BidItemID, BidderID, Bid) VALUES (@ContractID, @BidItemID, @BidderID, @Bid)";
                                bidInsertCmd.CommandType = CommandType.Text;
                                bidInsertCmd.AddParameter("@ContractID", DbType.Int32, 0, "ContractID");
                                bidInsertCmd.AddParameter("@BidItemID", DbType.Int32, 0, "BidItemID");
                                bidInsertCmd.AddParameter("@BidderID", DbType.String, 14, "BidderID");
                                var p = bidInsertCmd.AddParameter("@Bid", DbType.Decimal);
                                p.Precision = 11;
                                p.Scale = 3;
                                p.SourceColumn = "Bid";

                                using (var daDetail = CoreDBUtils.DBConnectionProvider.CreateDataAdapter())
                                {
                                    daDetail.SelectCommand = bidSelectCmd;
                                    daDetail.InsertCommand = bidInsertCmd;
                                    // No values are read back into the rows after each insert.
                                    daDetail.InsertCommand.UpdatedRowSource = UpdateRowSource.None;
                                    daDetail.UpdateBatchSize = 0; //update all rows in 1 batch
                                    using (var bidTable = new DataTable())
                                    {
                                        // Fill only supplies the empty, schema-matched table that
                                        // the new rows are added to.
                                        daDetail.Fill(bidTable);
                                        foreach (var bidder in _Bidders)
                                        {
                                            if (bidder.DataChanged == true)
                                            {
                                                // The delete runs right away inside ts, while this
                                                // bidder's inserts wait for the single Update call
                                                // below.
                                                DALUtils.Inline.ExecuteNonQuery(ts, "DELETE FROM dbo.Bids WHERE ContractID=@ID AND BidderID=@BidderID",
                                                    "@ID", contractID, "@BidderID", bidder.Vendor.ID);

                                                foreach (var bid in bidder.Bids)
                                                {
                                                    var row = bidTable.NewRow();
                                                    row["ContractID"] = contractID;
                                                    row["BidItemID"] = bid.BidItemID;
                                                    row["BidderID"] = bidder.Vendor.ID;
                                                    row["Bid"] = bid.BidPrice;
                                                    bidTable.Rows.Add(row);
                                                }
                                                // Cleared once the bidder's rows are queued, even
                                                // though they are inserted later.
                                                bidder.Imported = false;
                                            }
                                        }
                                        // Every row is in the Added state, so Update runs only the
                                        // insert command.
                                        daDetail.Update(bidTable);
                                    }
                                }
                            } // using bidInsertCmd 
                        } // using bidSelectCmd
                    } // end if _Bidders.Count > 0
                }
                catch (Exception exc)
                {
                    throw new CoreException("Exception trying to save Bidders/Bids", exc);
                }
                ts.Complete();
            }
        }
        /// <summary>
        /// Saves all Bid Item information to the DB. 
        /// </summary>
        /// <param name="contractID"></param>
        private void SaveItems(int contractID)
        {
            // Deletes all items for the contract, then inserts every item in the dictionary
            // through the BID_InsertBidItem procedure. An empty dictionary leaves the contract
            // with no items.
            using (LocalTransactionScope ts = new LocalTransactionScope(CoreDBUtils.DBConnectionProvider))
            {
                try
                {
                    DALUtils.Inline.ExecuteNonQuery(ts, "DELETE FROM dbo.BidItems WHERE ContractID=@ID",
                        "@ID", contractID);
                    if (_BidItems.Count > 0)
                    {
                        using (var itemSelectCmd = ts.CreateCommand())
                        {
                            // ContractID -1 is used so Fill returns an empty table with the
                            // dbo.BidItems columns.
                            itemSelectCmd.CommandText = @"SELECT ContractID, ID, ProjectID, CategoryID, PayItemCode, SpecYear,
                                                SupplementalDescription, Quantity, UnitPrice
                                                FROM dbo.BidItems
                                                WHERE ContractID=-1";
                            itemSelectCmd.CommandType = CommandType.Text;

                            using (var itemInsertCmd = ts.CreateCommand())
                            {
                                itemInsertCmd.CommandText = "dbo.BID_InsertBidItem";
                                itemInsertCmd.CommandType = CommandType.StoredProcedure;
                                itemInsertCmd.AddParameter("@ContractID", DbType.Int32, 0, "ContractID");
                                itemInsertCmd.AddParameter("@ID", DbType.Int32, 0, "ID");
                                itemInsertCmd.AddParameter("@ProjectID", DbType.Int32, 0, "ProjectID");
                                itemInsertCmd.AddParameter("@CategoryID", DbType.Int32, 0, "CategoryID");
                                itemInsertCmd.AddParameter("@PayItemCode", DbType.Int32, 0, "PayItemCode");
                                // SpecYear is sized 31 and SupplementalDescription 80; Quantity
                                // and UnitPrice are decimals with precision 11 and scale 3.
                                itemInsertCmd.AddParameter("@SpecYear", DbType.String, 31, "SpecYear");
                                itemInsertCmd.AddParameter("@SupplementalDescription", DbType.String, 80, "SupplementalDescription");
                                var p = itemInsertCmd.AddParameter("@Quantity", DbType.Decimal);
                                p.Precision = 11;
                                p.Scale = 3;
                                p.SourceColumn = "Quantity";
                                var p2 = itemInsertCmd.AddParameter("@UnitPrice", DbType.Decimal);
                                p2.Precision = 11;
                                p2.Scale = 3;
                                p2.SourceColumn = "UnitPrice";

                                using (var itemsTable = CoreDBUtils.DBConnectionProvider.CreateDataAdapter())
                                {
                                    itemsTable.SelectCommand = itemSelectCmd;
                                    itemsTable.InsertCommand = itemInsertCmd;

                                    using (var newItemTable = new DataTable())
                                    {
                                        //grab an empty copy.
                                        itemsTable.Fill(newItemTable);
                                        foreach (var bi in _BidItems.Values)
                                        {
                                            var newRow = newItemTable.NewRow();
                                            newRow["ContractID"] = contractID;
                                            newRow["ID"] = bi.ID;
                                            newRow["ProjectID"] = bi.ProjectID;
                                            newRow["CategoryID"] = bi.CategoryID;
                                            newRow["PayItemCode"] = bi.PayItem.PayItemCode;
                                            newRow["SpecYear"] = bi.PayItem.SpecYear;
                                            newRow["SupplementalDescription"] = bi.PayItem.SupplementalDescription;
                                            newRow["Quantity"] = bi.Quantity;
                                            newRow["UnitPrice"] = bi.UnitPrice;
                                            newItemTable.Rows.Add(newRow);
                                        }
                                        // Each Added row runs the insert procedure with values
                                        // taken from the columns named in SourceColumn.
                                        itemsTable.Update(newItemTable);
                                    }
                                } //end using itemsTable
                            } //end using itemInsertCmd
                        } //end using itemSelectCmd
                    } //end if _BidItems.Count > 0
                }
                catch (Exception exc)
                {
                    throw new CoreException("Exception trying to save Bid Items", exc);
                }
                ts.Complete();
            }
        }
        /// <summary>
        /// Updates the letting date for this project. 
        /// </summary>
        /// <param name="letDate"></param>
        /// <param name="contractID"></param>
        public void UpdateLetDate(DateTime letDate, int contractID)
        {
            // The database row is updated at once, outside Save. Setting LettingDate then raises
            // PropertyChanged and marks the project changed, so the next Save writes the same date
            // again through BID_SaveBidProject.
            if (letDate != this._LettingDate)
            {
                DALUtils.Inline.ExecuteNonQuery(CoreDBUtils.DBConnectionProvider, "UPDATE dbo.BidProject SET LetDate=@LetDate WHERE ContractID=@ContractID",
                    "@LetDate", letDate, "@ContractID", contractID);
                this.LettingDate = letDate;
            }
        }
        #endregion
        #region Overrides
        public override string ToString()
        {
            // Reads Bidders.Count, so it needs the bidder list that Dispose sets to null.
            return string.Format("Group By: {0}, LettingDate: {1}, # of Bidders: {2}", GroupBy.ToString(), LettingDate, Bidders.Count);
        }
        #endregion
        #region IDisposable Implementations
        /// <summary>
        /// Events are marked [field: NonSerialized] so subscribers are not serialized with the
        /// object.
        /// </summary>
        [field: NonSerialized]
        public event EventHandler Disposed;
        [field: NonSerialized]
        public event EventHandler Disposing;
        /// <summary>
        /// Indicates if this instance is disposed. 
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
        /// Dispose state is never serialized and starts false on every instance.
        /// </summary>
        [NonSerialized]
        private bool _Disposed, _IsDisposing;
        /// <summary>
        /// Indicates if this instance is disposing. 
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public bool IsDisposing
        {
            get
            {
                return _IsDisposing;
            }
            protected set
            {
                _IsDisposing = value;
            }
        }
        /// <summary>
        /// Created on the first Dispose call by CompareExchange, so every caller locks on the same
        /// object.
        /// </summary>
        [NonSerialized]
        private Object _DisposeLock;
        /// <summary>
        /// Makes OnDisposing raise Disposing at most once per instance.
        /// </summary>
        [NonSerialized]
        private bool _OnDisposingRaised = false;
        /// <summary>
        /// Calls the protected <see cref="Dispose(bool)"/> method
        /// passing <see langword="true"/>. Then it calls 
        /// GC.SuppressFinalize(this) to remove this object from the Finalization call queue. 
        /// </summary>
        public void Dispose()
        {
            // Dispose(true) runs the whole teardown, then SuppressFinalize is called.
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        /// <summary>
        /// Explicit interface implementation.
        /// <para></para>
        /// Calls <see cref="Dispose()"/> method. 
        /// </summary>
        void IDisposable.Dispose()
        {
            // The interface call routes to the public Dispose, so both paths run the same
            // teardown.
            Dispose();
        }
        /// <summary>
        /// This dispose method is protected to allow inheritors to override this method 
        /// to provide their own dispose functionality, but still have the base class dispose method called. 
        /// <para></para>
        /// This method should not be called by code, 
        /// it is automatically called by the <see cref="Dispose()"/> implementation. 
        /// </summary>
        /// <param name="disposing">
        /// True for explicit calls to Dispose, 
        /// false for implicit calls by the garbage collector. 
        /// </param> 
        protected virtual void Dispose(bool disposing)
        {
            // With disposing false nothing happens; all teardown runs on the explicit path.
            if (disposing)
            {
                // Comparing the boxed flag with true is the same as _Disposed == true, so repeat
                // calls return here.
                if (Object.Equals(_Disposed, true))
                    return;

                // Do not repeat for Dispose(disposing:) nested calls
                System.Threading.Interlocked.CompareExchange(
                    ref this._DisposeLock, new Object(), null);
                lock (_DisposeLock)
                {
                    // Teardown order: set IsDisposing, raise Disposing, drop the items, unhook and
                    // dispose each bidder, drop the list, mark disposed, raise Disposed. A failure
                    // for one bidder is traced and the loop goes on with the rest.
                    _IsDisposing = true;
                    OnDisposing();
                    _BidItems = null;
                    if (_Bidders != null)
                    {
                        foreach (var b in _Bidders)
                        {
                            try
                            {
                                b.PropertyChanged -= this.bidder_PropertyChanged;
                                b.Dispose();
                            }
                            catch(Exception exc)
                            {
                                Trace.WriteLine("Swallowed exception (" + exc.GetType().Name + ") unhooking Bidder.Property Changed event: " + exc.ToString(), typeof(VELVATEC.ZENMEDOR.Core.Estimate).Name);
                            }
                        }
                        _Bidders = null;
                    }
                    _Disposed = true;
                    _IsDisposing = false;
                    OnDisposed();
                }
            }
        }
        protected virtual void OnDisposed()
        {
            // The handler is copied to a local first, so an unsubscribe between the null check and
            // the call cannot leave it null.
            var h = Disposed;
            if (h != null)
            {
                h(this, EventArgs.Empty);
            }
        }
        protected virtual void OnDisposing()
        {
            // A second call returns without raising Disposing again.
            if(_OnDisposingRaised)
            {
                return;
            }
            var h = Disposing;
            if (h != null)
            {
                h(this, EventArgs.Empty);
            }
            _OnDisposingRaised = true;
        }
        #endregion
        #region INotifyPropertyChanged Implementation
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Use this method to raise the property 
        /// changed event and to set the Changed status to true. 
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            // _DataChanged is set only while HushHelper does not report the "STFU" key as hushed.
            // The event is raised either way.
            if (!DALRINOR.Common.PCL.HushHelper.IsKeyHushed("STFU"))
            {
                _DataChanged = true;
            }
            var h = PropertyChanged;
            if (h != null)
            {
                h.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        /// <summary>
        /// The explicit interface event forwards to the public event, so subscribers added either
        /// way share one invocation list.
        /// </summary>
        event PropertyChangedEventHandler INotifyPropertyChanged.PropertyChanged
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
        #endregion
        #region Export File Columns
        /// <summary>
        /// Column indexes of the bid project line in a legacy export file. 
        /// </summary>
        private static class ExportFileColumn
        {
            /// <summary>
            /// Column 0 of every legacy line holds its tag (BIDPROJ, BIDITEM, BIDDER, BID,
            /// PMUPROJ), so fields start at index 1. Index 1 of BIDPROJ holds the contract ID
            /// written by LegacyExportString.
            /// </summary>
            public static int ID = 1;
            public static int GroupBy = 2;
        }
        /// <summary>
        /// Column indexes of a bid line in a legacy export file. 
        /// </summary>
        private static class ExportFileBidColumn
        {
            /// <summary>
            /// Column indexes for a BID line inside a bidder section.
            /// </summary>
            public static int BidderID = 1;
            public static int BidItemID = 2;
            public static int Bid = 3;
        }
        /// <summary>
        /// Column indexes of a bidder line in a legacy export file. 
        /// </summary>
        private static class ExportFileBidderColumn
        {
            /// <summary>
            /// Column indexes for a BIDDER line, in the order of the Vendor fields.
            /// </summary>
            public static int ID = 1;
            public static int Name = 2;
            public static int Address = 3;
            public static int City = 4;
            public static int State = 5;
            public static int Zip = 6;
            public static int Contact = 7;
            public static int Phone = 8;
            public static int Extension = 9;
            public static int Fax = 10;
            public static int Email = 11;
        }
        /// <summary>
        /// Column indexes of a bid item line in a legacy export file. 
        /// </summary>
        private static class ExportFileItemColumn
        {
            /// <summary>
            /// Column indexes for a BIDITEM line. They follow the order LegacyExportString writes:
            /// ID, project, category, code, spec year, supplemental description, quantity, unit
            /// price.
            /// </summary>
            public static int ID = 1;
            public static int ProjectID = 2;
            public static int CategoryID = 3;
            public static int PayItemCode = 4;
            public static int SpecYear = 5;
            public static int SupplementalDescription = 6;
            public static int Quantity = 7;
            public static int UnitPrice = 8;
        }
        #endregion
    }
}
