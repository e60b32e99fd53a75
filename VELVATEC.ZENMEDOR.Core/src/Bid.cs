namespace VELVATEC.ZENMEDOR.Core
{
    /// <summary>
    /// A bidder's unit price for one bid item.
    /// </summary>
    public class Bid
    {
        public Bid(int bidItemID, decimal bidPrice)
        {
            BidItemID = bidItemID;
            BidPrice = bidPrice;
        }

        public int BidItemID { get; private set; }

        public decimal BidPrice { get; set; }
    }
}
