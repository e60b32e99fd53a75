using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Text;

namespace VELVATEC.ZENMEDOR.Core
{
    /// <summary>
    /// A vendor bidding on a bid project, with one bid (unit price) per bid item.
    /// </summary>
    public class Bidder : INotifyPropertyChanged, IDisposable
    {
        private readonly Dictionary<int, Bid> _Bids = new Dictionary<int, Bid>();
        private bool _Imported;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// A new bidder with a zero bid for every bid item.
        /// </summary>
        public Bidder(Vendor vendor, IDictionary<int, BidItem> bidItems)
        {
            Vendor = vendor;
            foreach (var bidItemID in bidItems.Keys)
            {
                _Bids[bidItemID] = new Bid(bidItemID, 0m);
            }
            DataChanged = true;
        }

        /// <summary>
        /// A bidder with the bids of bidRows (columns BidItemID and Bid).
        /// </summary>
        public Bidder(Vendor vendor, DataRow[] bidRows)
        {
            Vendor = vendor;
            foreach (var row in bidRows)
            {
                var bidItemID = Convert.ToInt32(row["BidItemID"]);
                _Bids[bidItemID] = new Bid(bidItemID, row["Bid"] == DBNull.Value ? 0m : Convert.ToDecimal(row["Bid"]));
            }
        }

        public Vendor Vendor { get; private set; }

        public IEnumerable<Bid> Bids { get { return _Bids.Values; } }

        /// <summary>
        /// True when bids changed since the bidder was loaded or saved.
        /// </summary>
        public bool DataChanged { get; set; }

        public bool Imported
        {
            get { return _Imported; }
            set
            {
                if (_Imported != value)
                {
                    _Imported = value;
                    if (value) DataChanged = true;
                    OnPropertyChanged("Imported");
                }
            }
        }

        /// <summary>
        /// The share (0 to 1) of the bids with a price above zero.
        /// </summary>
        public double PercentageOfBidsComplete
        {
            get { return _Bids.Count == 0 ? 0d : (double)_Bids.Values.Count(b => b.BidPrice > 0) / _Bids.Count; }
        }

        /// <summary>
        /// The bid for the item; a bid item without one gets a zero bid.
        /// </summary>
        public Bid BidForBidItem(int bidItemID)
        {
            Bid bid;
            if (!_Bids.TryGetValue(bidItemID, out bid))
            {
                bid = new Bid(bidItemID, 0m);
                _Bids.Add(bidItemID, bid);
            }
            return bid;
        }

        public void SetBid(int bidItemID, decimal bidPrice)
        {
            var bid = BidForBidItem(bidItemID);
            if (bid.BidPrice != bidPrice)
            {
                bid.BidPrice = bidPrice;
                DataChanged = true;
                OnPropertyChanged("Bids");
            }
        }

        /// <summary>
        /// The sum of bid price times quantity over the bid items.
        /// </summary>
        public decimal GetBidTotal(IDictionary<int, BidItem> bidItems)
        {
            return bidItems.Values.Sum(bi => BidForBidItem(bi.ID).BidPrice * bi.Quantity);
        }

        /// <summary>
        /// The bid total over the bid items of one project.
        /// </summary>
        public decimal GetBidTotal(IDictionary<int, BidItem> bidItems, int projectID)
        {
            return bidItems.Values.Where(bi => bi.ProjectID == projectID).Sum(bi => BidForBidItem(bi.ID).BidPrice * bi.Quantity);
        }

        /// <summary>
        /// The bid total over the bid items of one category of one project.
        /// </summary>
        public decimal GetBidTotal(IDictionary<int, BidItem> bidItems, int projectID, int categoryID)
        {
            return bidItems.Values.Where(bi => bi.ProjectID == projectID && bi.CategoryID == categoryID).Sum(bi => BidForBidItem(bi.ID).BidPrice * bi.Quantity);
        }

        /// <summary>
        /// One row per bid item with its pay item, quantity, this bidder's unit price and the
        /// extended total.
        /// </summary>
        public DataView GetBidData(IDictionary<int, BidItem> bidItems)
        {
            var table = new DataTable("Bids");
            table.Columns.Add("BidItemID", typeof(int));
            table.Columns.Add("ProjectID", typeof(int));
            table.Columns.Add("CategoryID", typeof(int));
            table.Columns.Add("PayItemCode", typeof(int));
            table.Columns.Add("SpecYear", typeof(string));
            table.Columns.Add("Description", typeof(string));
            table.Columns.Add("SupplementalDescription", typeof(string));
            table.Columns.Add("Units", typeof(string));
            table.Columns.Add("Quantity", typeof(decimal));
            table.Columns.Add("Bid", typeof(decimal));
            table.Columns.Add("Total", typeof(decimal));
            foreach (var bidItem in bidItems.Values)
            {
                var price = BidForBidItem(bidItem.ID).BidPrice;
                table.Rows.Add(bidItem.ID, bidItem.ProjectID, bidItem.CategoryID, bidItem.PayItem.PayItemCode, bidItem.PayItem.SpecYear,
                    bidItem.PayItem.Description, bidItem.PayItem.SupplementalDescription, bidItem.PayItem.Units, bidItem.Quantity,
                    price, price * bidItem.Quantity);
            }
            return new DataView(table);
        }

        /// <summary>
        /// The BIDDER line (the vendor) and a BID line per bid, tab separated.
        /// </summary>
        internal string LegacyExportString()
        {
            var export = new StringBuilder();
            export.AppendLine(string.Join("\t", "BIDDER", Vendor.ID, Vendor.Name, Vendor.Address, Vendor.City, Vendor.State, Vendor.Zip,
                Vendor.Contact, Vendor.Phone, Vendor.Extension, Vendor.Fax, Vendor.Email));
            foreach (var bid in _Bids.Values)
            {
                export.AppendLine(string.Join("\t", "BID", Vendor.ID, bid.BidItemID, bid.BidPrice));
            }
            return export.ToString();
        }

        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        public void Dispose()
        {
            _Bids.Clear();
        }
    }
}
