namespace VELVATEC.ZENMEDOR.Core
{
    /// <summary>
    /// The quantity of one job item paid (and withheld) on a pay estimate.
    /// </summary>
    public class JobPayEstimateItem
    {
        public JobPayEstimateItem(JobItem item, decimal qtyPaid, decimal qtyWithheld)
        {
            Item = item;
            QtyPaid = qtyPaid;
            QtyWithheld = qtyWithheld;
        }

        public JobItem Item { get; set; }

        public decimal QtyPaid { get; set; }

        public decimal QtyWithheld { get; set; }
    }
}
