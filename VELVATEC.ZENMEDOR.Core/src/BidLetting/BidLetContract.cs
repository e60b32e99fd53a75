/*
 * Loads one contract's letting results from the database and turns them into DataTables for bid
 * reports and per-line analysis. The static factory NewBidLetContract runs a stored procedure
 * whose three result sets supply the header, the bidder ranking table and the raw per-line bids.
 * The private constructor then adds percentage columns to the ranking, copies out the estimate
 * rows and builds the analysis table. Later methods read the ranking table, the estimate copy and
 * a single DataView over the raw bids, and set that view's RowFilter themselves before reading it.
 * Per-vendor bid tables are cached in a dictionary shared by BidDataForVendor and
 * BidDataForBidSheetReport.
 */
using DALRINOR.Common.DB.PCL;
using DALRINOR.Common.Extensions.PCL;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace VELVATEC.ZENMEDOR.Core.BidLetting
{
    /// <summary>
    /// Holds one contract's letting data once loaded; instances come only from NewBidLetContract
    /// because the constructor is private.
    /// </summary>
    internal class BidLetContract
    {
        /// <summary>
        /// Runs dbo.BL_SelectContract for the contract and expects three result sets: table 0 is
        /// the header, table 1 is the bid ranking passed as bidRankData, and table 2 is the
        /// per-line bids passed as rawBidData. Only the first header row is used.
        /// </summary>
        public static BidLetContract NewBidLetContract(string contractID)
        {
            BidLetContract letContract = null;
            using (var ds = DALUtils.Procs.GetDataSet(CoreDBUtils.DBConnectionProvider, "dbo.BL_SelectContract",
                3,
                new object[] { "@contractid", contractID }))
            {
                // No header row means the contract was not found, and a CoreException is thrown
                // instead of returning null.
                if (ds.Tables[0].Rows.Count == 0)
                {
                    throw new CoreException("Select Contract returned no data for contract id " + contractID);
                }
                var r = ds.Tables[0].Rows[0];
                letContract = new BidLetContract(contractID, r["Description"], r["Location"], r["ProjectNumberAll"],
                    r["LettingDate"], ds.Tables[1], ds.Tables[2]);
            }
            return letContract;
        }

        private string _ContractID;

        /// <summary>
        /// Get AnalysisData
        /// </summary>
        public DataTable AnalysisData => _AnalysisData;

        private string _Description;

        /// <summary>
        /// True when the estimate rows carry more than one distinct Category value.
        /// </summary>
        private bool _HasMultipleCategories;

        private DateTime _LettingDate;

        private string _Location;

        private string _ProjectNumber;

        /// <summary>
        /// View over the raw per-line bids of every vendor, including the estimate rows marked with
        /// VendorID '-EST-'. The constructor and most methods change its RowFilter, so any code
        /// that reads it must set its own filter first.
        /// </summary>
        private DataView _RawBidData;

        /// <summary>
        /// Ranking table from the second result set, one row per bidder; the constructor adds
        /// PctOverLow and PctOverEst columns to it in place.
        /// </summary>
        private DataTable _BidRankData;

        /// <summary>
        /// Copy of the estimate rows, taken once in the constructor. Its row order sets the line
        /// order for analysis and comparison output, and it is paired by index with vendor rows.
        /// </summary>
        private DataTable _EstBids;

        private DataTable _AnalysisData;

        /// <summary>
        /// Get bidRankData
        /// </summary>
        public DataTable BidRankData => _BidRankData;

        /// <summary>
        /// Get contractID
        /// </summary>
        public string ContractID => _ContractID;

        /// <summary>
        /// Get description
        /// </summary>
        public string Description => _Description;

        public bool HasMultipleCategories => _HasMultipleCategories;

        /// <summary>
        /// Get lettingDate
        /// </summary>
        public DateTime LettingDate => _LettingDate;

        /// <summary>
        /// Get location
        /// </summary>
        public string Location => _Location;

        /// <summary>
        /// Get ProjectNumber
        /// </summary>
        public string ProjectNumber => _ProjectNumber;

        private BidLetContract(string contractID, object description, object location, object projectNumber,
            object letDate, DataTable bidRankData, DataTable rawBidData)
        {
            _ContractID = contractID;
            _Description = description.ToSafeString();
            _Location = location.ToSafeString();
            _ProjectNumber = projectNumber.ToSafeString();
            // Parses the letting date text with the current culture and keeps only the date part;
            // text that cannot be parsed throws FormatException.
            _LettingDate = DateTime.Parse(letDate.ToSafeString()).Date;
            _RawBidData = new DataView(rawBidData);
            _BidRankData = bidRankData;
            // Must run before anything reads PctOverLow or PctOverEst, because this call adds
            // those columns.
            AddPctToBidRanking();
            _RawBidData.RowFilter = "VendorID='-EST-'"; //set filter to get bid data only for estimates
            // ToTable copies the filtered rows, so _EstBids keeps the estimate rows after the
            // view's filter changes.
            _EstBids = _RawBidData.ToTable();
            _HasMultipleCategories = _EstBids.AsEnumerable().Select(r => r["Category"].ToSafeString()).Distinct().Count() > 1;
            // Runs last because it reads _EstBids and replaces the view's filter.
            LoadAnalysisData();
        }

        /// <summary>
        /// Here we are calculating the difference beween bids between Vendors or Estimators and estimators only
        /// </summary>
        private void AddPctToBidRanking()
        {
            //calculate difference between bids using a linq query. We are summing multiple rows of data here
            var rankings = _BidRankData.AsEnumerable().Where(r => !r["Rank"].ToSafeString().IsNullOrEmpty()).ToArray();
            // Ranking rows with an empty Rank are left out. The rows ranked 0 and 1 give the two
            // reference totals, and First throws InvalidOperationException if either rank is
            // absent. TotalBid must be stored as decimal for the casts.
            var lowTotal = (decimal)rankings.Where(r => int.Parse(r["Rank"].ToSafeString()) == 0).First()["TotalBid"];
            var estTotal = (decimal)rankings.Where(r => int.Parse(r["Rank"].ToSafeString()) == 1).First()["TotalBid"];
            _BidRankData.Columns.Add(new DataColumn("PctOverLow", typeof(decimal)));
            _BidRankData.Columns.Add(new DataColumn("PctOverEst", typeof(decimal)));
            // Each ranked row gets PctOverEst measured against the rank-0 total and PctOverLow
            // against the rank-1 total. Example: with totals 100, 110 and 121 for ranks 0, 1 and
            // 2, rank 1 gets 0.10 and 0, rank 2 gets 0.21 and 0.10, and rank 0 gets 0 and about
            // -0.0909. Unranked rows keep DBNull in both columns. A reference total of zero makes
            // the decimal division throw DivideByZeroException.
            foreach (var rankingRow in rankings)
            {
                var rank = int.Parse(rankingRow["Rank"].ToSafeString());
                var currBid = (decimal)rankingRow["TotalBid"];
                //Calculate pct over estimate and pct over low
                if (rank == 0)
                {
                    rankingRow["PctOverEst"] = 0;
                } else
                {
                    rankingRow["PctOverEst"] = (currBid - lowTotal) / lowTotal;
                }
                if (rank == 1)
                {
                    rankingRow["PctOverLow"] = 0;
                } else
                {
                    rankingRow["PctOverLow"] = (currBid - estTotal) / estTotal;
                }
            }
        }

        /// <summary>
        /// Bid Comparison Data uses 3 bidders per report line
        /// </summary>
        /// <returns></returns>
        public DataTable BidComparisonDataForReports()
        {
            //prepare new dataTable for reports
            var data = new DataTable();
            // Each output row has three bidder slots. The first row of a line starts with the
            // estimate in slot 1, later rows of the same line hold up to three bidders, and Grp
            // numbers the rows within a line.
            data.Columns.Add(new DataColumn("BidItemID", typeof(int)));
            data.Columns.Add(new DataColumn("Grp", typeof(Byte)));
            data.Columns.Add(new DataColumn("BidderID1", typeof(string)));
            data.Columns.Add(new DataColumn("BidderID2", typeof(string)));
            data.Columns.Add(new DataColumn("BidderID3", typeof(string)));
            data.Columns.Add(new DataColumn("Bid1", typeof(decimal)));
            data.Columns.Add(new DataColumn("Bid2", typeof(decimal)));
            data.Columns.Add(new DataColumn("Bid3", typeof(decimal)));
            data.Columns.Add(new DataColumn("Rank1", typeof(byte)));
            data.Columns.Add(new DataColumn("Rank2", typeof(byte)));
            data.Columns.Add(new DataColumn("Rank3", typeof(byte)));
            data.Columns.Add(new DataColumn("PayItemCode", typeof(int)));
            data.Columns.Add(new DataColumn("Description", typeof(string)));
            data.Columns.Add(new DataColumn("SupplementalDescription", typeof(string)));
            data.Columns.Add(new DataColumn("Units", typeof(string)));
            data.Columns.Add(new DataColumn("Quantity", typeof(decimal)));
            data.Columns.Add(new DataColumn("BidderName1", typeof(string)));
            data.Columns.Add(new DataColumn("BidderName2", typeof(string)));
            data.Columns.Add(new DataColumn("BidderName3", typeof(string)));
            data.Columns.Add(new DataColumn("Project", typeof(string)));
            data.Columns.Add(new DataColumn("CategoryID", typeof(Int16)));
            data.Columns.Add(new DataColumn("CategoryDescription", typeof(string)));
            //get vendor comparison data using dictionary. This allows us to get vendor name from vendor id
            var comparisons = new Dictionary<string, string>();
            // Name lookup keyed by ranking ID; duplicate IDs in the ranking table make Add throw.
            foreach (DataRow r in _BidRankData.Rows)
            {
                comparisons.Add(r["ID"].ToString(), r["Name"].ToString());
            }
            //build up comparison data
            foreach (DataRow r in _EstBids.Rows)
            {
                var lineNumber = r["LineNumber"].ToString();
                // Returns the ranked bidders (rank above 0) together with their unit price on this
                // line.
                var bids = BidDataForLine(lineNumber);
                bool addRow = true; //use this flag to determine whether to add a row or continue building it
                // parentId is the next free slot; starting it at 2 leaves slot 1 for the estimate.
                int parentId = 2;
                int grp = 1;
                var reportDataRow = data.NewRow(); //we will reused this row when appropriate
                int bidItemId = int.Parse(lineNumber);
                reportDataRow["BidItemID"] = bidItemId;
                reportDataRow["Grp"] = grp;
                reportDataRow["PayItemCode"] = r["PayItemCode"];
                reportDataRow["Description"] = r["Description"];
                reportDataRow["Units"] = r["Units"];
                reportDataRow["Quantity"] = r["Quantity"];
                var category = r["Category"].ToString();
                // Category is read as four digits, two separator characters, then text. For
                // example, "0012, Paving" gives CategoryID 12 and CategoryDescription "Paving";
                // shorter or non-numeric values throw.
                var catId = int.Parse(category.Substring(0, 4));
                reportDataRow["CategoryID"] = catId;
                reportDataRow["CategoryDescription"] = category.Substring(6);
                // The estimate fills slot 1 with bidder ID 0 and rank 0.
                reportDataRow["BidderID1"] = 0;
                reportDataRow["Bid1"] = r["UnitPrice"];
                reportDataRow["Rank1"] = 0;
                reportDataRow["BidderName1"] = "ENGINEER'S ESTIMATE";
                foreach (var bid in bids)
                {
                    var rank = bid.Key.Rank;
                    var venID = bid.Key.ID;
                    var amt = bid.Value;
                    // Example with four bidders: bidders one and two fill slots 2 and 3, and the
                    // full row is added as Grp 1. Bidder three opens a new Grp 2 row in slot 1 and
                    // bidder four fills slot 2. That partial row is added after the loop because
                    // addRow is still true.
                    switch (parentId)
                    {
                        // Slot 1 on a later row: a fresh row repeats the line details, and addRow
                        // marks it as not yet added.
                        case 1:
                            //create a new row
                            reportDataRow = data.NewRow();
                            addRow = true;
                            reportDataRow["BidItemID"] = bidItemId;
                            reportDataRow["Grp"] = grp;
                            reportDataRow["PayItemCode"] = r["PayItemCode"];
                            reportDataRow["Description"] = r["Description"];
                            reportDataRow["Units"] = r["Units"];
                            reportDataRow["Quantity"] = r["Quantity"];
                            category = r["Category"].ToString();
                            catId = int.Parse(category.Substring(0, 4));
                            reportDataRow["CategoryID"] = catId;
                            reportDataRow["CategoryDescription"] = category.Substring(6);
                            //store initial vend info
                            reportDataRow["BidderID1"] = venID;
                            reportDataRow["Bid1"] = amt;
                            reportDataRow["Rank1"] = rank;
                            reportDataRow["BidderName1"] = comparisons[venID];
                            break;
                        case 2:
                        case 3:
                            //store new vend info
                            reportDataRow["BidderID" + parentId] = venID;
                            reportDataRow["Bid" + parentId] = amt;
                            reportDataRow["Rank" + parentId] = rank;
                            reportDataRow["BidderName" + parentId] = comparisons[venID];
                            break;
                    }
                    parentId++;
                    // A row is added as soon as slot 3 is filled, and the next bidder starts a new
                    // row with a higher Grp.
                    if (parentId > 3)
                    {
                        parentId = 1;
                        grp++;
                        data.Rows.Add(reportDataRow);
                        addRow = false;
                    }
                }
                // Adds a row that was left partly filled, including the estimate-only row when the
                // line has no ranked bidders. It is skipped when the last bidder completed slot 3,
                // so that row is not added twice.
                if (addRow)
                {
                    data.Rows.Add(reportDataRow);
                    addRow = false;
                }

            }
            return data;
        }

        /// <summary>
        /// Builds bid sheet rows for one vendor from the same cached per-vendor table that
        /// BidDataForVendor returns. Both methods build that table the same way, so whichever runs
        /// first fills the cache for the other.
        /// </summary>
        public DataTable BidDataForBidSheetReport(string vendorID)
        {
            if (_Bids == null)
            {
                _Bids = new Dictionary<string, DataTable>();
            }
            DataTable v = null;
            if (!_Bids.ContainsKey(vendorID))
            {
                _RawBidData.RowFilter = string.Format("VendorID='{0}'", vendorID);
                v = _RawBidData.ToTable();
                v.Columns.Add(new DataColumn("EstPrice", typeof(decimal)));
                v.Columns.Add(new DataColumn("Total", typeof(decimal)));
                // Estimate prices are paired by row position, so the vendor's rows must match
                // _EstBids in count and order; more vendor rows than estimate rows throws
                // IndexOutOfRangeException. Quantity and UnitPrice must be non-null decimals for
                // the casts.
                for (int i = 0; i < v.Rows.Count; i++)
                {
                    v.Rows[i]["EstPrice"] = _EstBids.Rows[i]["UnitPrice"];
                    v.Rows[i]["Total"] = (decimal)v.Rows[i]["Quantity"] * (decimal)v.Rows[i]["UnitPrice"];
                }
                _Bids.Add(vendorID, v);
            }
            else
            {
                v = _Bids[vendorID];
            }
            //data must be prepared a certain way for the reports here
            var data = new DataTable();
            // ProjectID, ProjectNumber and Location are filled from column defaults on every added
            // row, which is why the loop below never sets them.
            DataColumn col = new DataColumn("ProjectID", typeof(int));
            col.DefaultValue = 1;
            data.Columns.Add(col);
            col = new DataColumn("ProjectNumber", typeof(string));
            col.DefaultValue = _ProjectNumber;
            data.Columns.Add(col);
            col = new DataColumn("Location", typeof(string));
            col.DefaultValue = _Location;
            data.Columns.Add(col);
            data.Columns.Add(new DataColumn("CategoryID", typeof(int)));
            data.Columns.Add(new DataColumn("CategoryDesc", typeof(string)));
            data.Columns.Add(new DataColumn("PayItemCode", typeof(int)));
            data.Columns.Add(new DataColumn("Description", typeof(string)));
            data.Columns.Add(new DataColumn("SupplementalDescription", typeof(string)));
            data.Columns.Add(new DataColumn("Quantity", typeof(decimal)));
            data.Columns.Add(new DataColumn("Units", typeof(string)));
            data.Columns.Add(new DataColumn("Bid", typeof(decimal)));
            // Line auto-increments from the default seed of 0, numbering rows in the order they
            // are added.
            col = new DataColumn("Line", typeof(int));
            col.AutoIncrement = true;
            data.Columns.Add(col);
            //load data
            foreach (DataRow r in v.Rows)
            {
                var row = data.NewRow();
                var category = r["Category"].ToString();
                var catId = int.Parse(category.Substring(0, 4));
                row["CategoryID"] = catId;
                row["CategoryDesc"] = category.Substring(6);
                row["PayItemCode"] = r["PayItemCode"];
                row["Description"] = r["Description"];
                row["Quantity"] = r["Quantity"];
                row["Units"] = r["Units"];
                row["Bid"] = r["UnitPrice"];
                data.Rows.Add(row);
            }
            return data;
        }

        /// <summary>
        /// Get bid data for a given line
        /// </summary>
        /// <param name="line"></param>
        /// <returns></returns>
        public Dictionary<BidRankingInfo, decimal> BidDataForLine(string line)
        {
            // Keys are new BidRankingInfo objects built on each call, one per ranked bidder.
            var dict = new Dictionary<BidRankingInfo, decimal>();
            foreach (DataRow r in _BidRankData.Rows)
            {
                if (r["Rank"].ToSafeString().IsNullOrEmpty())
                {
                    continue;
                }
                var rank = int.Parse(r["Rank"].ToString());
                // Rows with rank 0 are skipped. Rows with an empty Rank are skipped above, as the
                // ranking step does.
                if (rank > 0) //bid ranking info table also has eng estimate info, so skip it
                {
                    var vendorID = r["ID"].ToString();
                    var winfo = new BidRankingInfo(vendorID, r["Name"].ToString(), decimal.Parse(r["TotalBid"].ToString()), 1d);
                    winfo.Rank = rank;
                    // Narrows the shared view to this vendor and line, comparing LineNumber as
                    // text. If the vendor has no row for the line, Rows[0] throws
                    // IndexOutOfRangeException; if it has several, only the first is used.
                    _RawBidData.RowFilter = string.Format("VendorID='{0}' AND LineNumber='{1}'", vendorID, line);
                    dict.Add(winfo, decimal.Parse(_RawBidData.ToTable().Rows[0]["UnitPrice"].ToString()));
                }
            }
            return dict;
        }

        /// <summary>
        /// Returns the cached table when one exists. Repeated calls therefore give the same
        /// DataTable instance, and changes a caller makes to it are seen by later calls and by
        /// BidDataForBidSheetReport.
        /// </summary>
        public DataTable BidDataForVendor(string vendorID)
        {
            if (_Bids == null)
            {
                _Bids = new Dictionary<string, DataTable>();
            }
            if (_Bids.ContainsKey(vendorID))
            {
                return _Bids[vendorID];
            }
            _RawBidData.RowFilter = string.Format("VendorID='{0}'", vendorID);
            var ret = _RawBidData.ToTable();
            ret.Columns.Add(new DataColumn("EstPrice", typeof(decimal)));
            ret.Columns.Add(new DataColumn("Total", typeof(decimal)));
            // Adds EstPrice from the estimate row at the same position and Total as Quantity times
            // UnitPrice; for example, quantity 2.5 at 40.00 gives 100.00.
            for (int i = 0; i < ret.Rows.Count; i++)
            {
                ret.Rows[i]["EstPrice"] = _EstBids.Rows[i]["UnitPrice"];
                ret.Rows[i]["Total"] = (decimal)ret.Rows[i]["Quantity"] * (decimal)ret.Rows[i]["UnitPrice"];
            }
            _Bids.Add(vendorID, ret);
            return ret;
        }

        /// <summary>
        /// Cache of per-vendor bid tables keyed by vendor ID, created on first use by either method
        /// that reads it.
        /// </summary>
        private Dictionary<string, DataTable> _Bids;

        public DataTable BidHeaderDataForReports()
        {
            var data = new DataTable()
            {
                Columns = 
                {
                    new DataColumn("ContractID", typeof(string)),
                    new DataColumn("ContractYear", typeof(int)),
                    new DataColumn("ContractDescription", typeof(string)),
                    new DataColumn("ContractLocation", typeof(string))
                }
            };
            var row = data.NewRow();
            row["ContractID"] = _ContractID;
            // Only the year of the letting date is reported.
            row["ContractYear"] = _LettingDate.Year;
            row["ContractDescription"] = _Description;
            row["ContractLocation"] = _Location;
            data.Rows.Add(row);
            return data;
        }

        public DataTable BidSummaryDataForReports()
        {
            var data = new DataTable();
            data.Columns.Add(new DataColumn("BidderID", typeof(string)));
            data.Columns.Add(new DataColumn("Rank", typeof(int)));
            data.Columns.Add(new DataColumn("Vendor", typeof(string)));
            data.Columns.Add(new DataColumn("Total", typeof(decimal)));
            data.Columns.Add(new DataColumn("OverLow", typeof(decimal)));
            data.Columns.Add(new DataColumn("OverEst", typeof(decimal)));
            //no null values are getting saved in database for pct over low/est unless there's only one bidder
            //so set this default to true to avoid the need to read from the database here
            DataColumn col = new DataColumn("BidsComplete", typeof(bool));
            // The default 1 is converted to true for the boolean column, so every row reports
            // BidsComplete as true.
            col.DefaultValue = 1;
            data.Columns.Add(col);
            // Every ranking row is copied, including unranked ones, whose percentage columns stay
            // DBNull.
            foreach (DataRow r in _BidRankData.Rows)
            {
                var row = data.NewRow();
                row["BidderID"] = r["ID"];
                row["Rank"] = r["Rank"];
                row["Vendor"] = r["Name"];
                row["Total"] = r["TotalBid"];
                row["OverLow"] = r["PctOverLow"];
                row["OverEst"] = r["PctOverEst"];
                data.Rows.Add(row);
            }
            return data;
        }

        /// <summary>
        /// Get all analysis data for one contract
        /// </summary>
        private void LoadAnalysisData()
        {
            _AnalysisData = new DataTable();
            _AnalysisData.Columns.Add(new DataColumn("Line", typeof(string)));
            _AnalysisData.Columns.Add(new DataColumn("Category", typeof(string)));
            _AnalysisData.Columns.Add(new DataColumn("PayItemCode", typeof(int)));
            _AnalysisData.Columns.Add(new DataColumn("Description", typeof(string)));
            _AnalysisData.Columns.Add(new DataColumn("PayItemDisplay", typeof(string)));
            _AnalysisData.Columns.Add(new DataColumn("Units", typeof(string)));
            _AnalysisData.Columns.Add(new DataColumn("Quantity", typeof(decimal)));
            _AnalysisData.Columns.Add(new DataColumn("EstPrice", typeof(decimal)));
            _AnalysisData.Columns.Add(new DataColumn("HighBid", typeof(decimal)));
            _AnalysisData.Columns.Add(new DataColumn("LowBid", typeof(decimal)));
            _AnalysisData.Columns.Add(new DataColumn("AvgBid", typeof(decimal)));
            _AnalysisData.Columns.Add(new DataColumn("StandardDev", typeof(decimal)));
            _AnalysisData.Columns.Add(new DataColumn("PctDev", typeof(decimal)));
            _AnalysisData.Columns.Add(new DataColumn("SupplementalDescription", typeof(string)));
            // The view now shows every non-estimate bid in stored order, and this filter is still
            // in place when the constructor returns.
            _RawBidData.RowFilter = "VendorID<>'-EST-'";
            _RawBidData.Sort = string.Empty;
            // allBids is a copy, so later filter changes on the view do not affect it; it is
            // disposed once all lines are built.
            using (var allBids = _RawBidData.ToTable())
            {
                foreach (DataRow r in _EstBids.Rows)
                {
                    var row = _AnalysisData.NewRow();
                    row["Line"] = r["LineNumber"];
                    row["Category"] = r["Category"];
                    row["PayItemCode"] = r["PayItemCode"];
                    row["Description"] = r["Description"];
                    // PayItemDisplay stacks the code and the description on two lines.
                    row["PayItemDisplay"] = r["PayItemCode"].ToString() + Environment.NewLine + r["Description"].ToString();
                    row["Units"] = r["Units"];
                    row["Quantity"] = r["Quantity"];
                    row["EstPrice"] = r["UnitPrice"];
                    //here we just grab the bids from our raw bid data table and calculate using those
                    var bids = allBids.AsEnumerable().Where(b => b["LineNumber"].ToString() == r["LineNumber"].ToString()).Select(b => (decimal)b["UnitPrice"]).ToList();
                    // Max, Min and Average throw InvalidOperationException when no vendor bid on
                    // the line.
                    row["HighBid"] = bids.Max();
                    row["LowBid"] = bids.Min();
                    var avg = bids.Average();
                    row["AvgBid"] = avg;
                    var stdDev = bids.Select(b => (double)b).ToList<double>().StandardDeviation();
                    row["StandardDev"] = stdDev;
                    double stdDevPct = 0;
                    //check for divide-by-zero to prevent exceptions
                    if (avg > 0)
                    {
                        stdDevPct = stdDev / (double)avg;
                    }
                    row["PctDev"] = stdDevPct;
                    _AnalysisData.Rows.Add(row);
                }

            }
        }

        /// <summary>
        /// Looks the vendor up by ranking ID text; First throws InvalidOperationException when no
        /// row matches.
        /// </summary>
        public string VendorName(string vendorID)
        {
            return _BidRankData.AsEnumerable().Where(r => r["ID"].ToString() == vendorID).Select(r => r["Name"].ToString()).First();
        }

        /// <summary>
        /// Same lookup as VendorName; TotalBid must be stored as decimal for the cast, and a
        /// missing ID makes First throw.
        /// </summary>
        public decimal VendorTotal(string vendorID)
        {
            return _BidRankData.AsEnumerable().Where(r => r["ID"].ToString() == vendorID).Select(r => (decimal)r["TotalBid"]).First();
        }
    }
}
