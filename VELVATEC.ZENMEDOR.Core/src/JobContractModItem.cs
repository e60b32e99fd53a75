namespace VELVATEC.ZENMEDOR.Core
{
    /// <summary>
    /// One item of a contract modification: the item (quantity and price changed or added) and why.
    /// </summary>
    public class JobContractModItem
    {
        public JobContractModItem(JobItem item, string reason)
        {
            Item = item;
            Reason = reason;
        }

        public JobItem Item { get; set; }

        public string Reason { get; set; }
    }
}
