namespace VELVATEC.ZENMEDOR.Core
{
    /// <summary>
    /// A pay item of a bid project (in a project and category) with its quantity and the
    /// estimated unit price.
    /// </summary>
    public class BidItem
    {
        public BidItem(int id, int projectID, int categoryID, PayItem payItem, decimal quantity, decimal unitPrice)
        {
            ID = id;
            ProjectID = projectID;
            CategoryID = categoryID;
            PayItem = payItem;
            Quantity = quantity;
            UnitPrice = unitPrice;
        }

        public int ID { get; set; }

        public int ProjectID { get; set; }

        public int CategoryID { get; set; }

        public PayItem PayItem { get; set; }

        public decimal Quantity { get; set; }

        public decimal UnitPrice { get; set; }
    }
}
