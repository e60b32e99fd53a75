namespace VELVATEC.ZENMEDOR.Core
{
    /// <summary>
    /// A user's own average unit price for a pay item (a row of dbo.UserAUP), with the quantity it
    /// was seen at and where it came from.
    /// </summary>
    public class AUPUserItem
    {
        public AUPUserItem(PayItem payItem)
        {
            PayItem = payItem;
            Description = string.Empty;
        }

        public PayItem PayItem { get; private set; }

        public decimal Price { get; set; }

        public decimal Quantity { get; set; }

        public string Description { get; set; }
    }
}
