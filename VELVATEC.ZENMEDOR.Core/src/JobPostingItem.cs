namespace VELVATEC.ZENMEDOR.Core
{
    /// <summary>
    /// The quantity of one job item placed in a daily posting.
    /// </summary>
    public class JobPostingItem
    {
        public JobPostingItem(JobItem item, decimal quantity)
        {
            Item = item;
            Quantity = quantity;
        }

        public JobItem Item { get; set; }

        public decimal Quantity { get; set; }
    }
}
