namespace VELVATEC.ZENMEDOR.Core
{
    /// <summary>
    /// One pay item of a job: its contract quantity and price, and how much of it was placed,
    /// paid and withheld.
    /// </summary>
    public class JobItem
    {
        public JobItem(int id, int projectID, PayItem payItem, decimal quantity, decimal price, decimal qtyPlaced, decimal qtyPaid, decimal qtyWithheld)
        {
            ID = id;
            ProjectID = projectID;
            PayItem = payItem;
            Quantity = quantity;
            Price = price;
            QtyPlaced = qtyPlaced;
            QtyPaid = qtyPaid;
            QtyWithheld = qtyWithheld;
        }

        public int ID { get; set; }

        public int ProjectID { get; set; }

        public PayItem PayItem { get; set; }

        public decimal Quantity { get; set; }

        public decimal Price { get; set; }

        public decimal QtyPlaced { get; set; }

        public decimal QtyPaid { get; set; }

        public decimal QtyWithheld { get; set; }

        /// <summary>
        /// These three pass through to PayItem and throw when PayItem is null.
        /// </summary>
        public int PayItemCode { get { return PayItem.PayItemCode; } }

        public string PayItemDescription { get { return PayItem.MergedDescription; } }

        public string PayItemUnits { get { return PayItem.Units; } }

        public JobItem Clone()
        {
            // The new item shares the same PayItem instance. Only the quantities, price and IDs
            // are copied as values.
            return new JobItem(ID, ProjectID, PayItem, Quantity, Price, QtyPlaced, QtyPaid, QtyWithheld);
        }
    }
}
