namespace VELVATEC.ZENMEDOR.Core
{
    /// <summary>
    /// A bidder's place among the bidders of a contract: the bid total (rank 1 is the lowest) and
    /// the share of items bid on.
    /// </summary>
    public class BidRankingInfo
    {
        public BidRankingInfo(string id, string name, decimal bidTotal, double percentBidsComplete)
        {
            ID = id;
            Name = name;
            BidTotal = bidTotal;
            PercentBidsComplete = percentBidsComplete;
        }

        public string ID { get; private set; }

        public string Name { get; private set; }

        public decimal BidTotal { get; private set; }

        public int Rank { get; set; }

        /// <summary>
        /// The share (0 to 1) of the bid items that have a bid.
        /// </summary>
        public double PercentBidsComplete { get; private set; }

        public bool IsBidsComplete
        {
            get { return PercentBidsComplete >= 1d; }
        }
    }
}
