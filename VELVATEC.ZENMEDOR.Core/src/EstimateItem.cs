namespace VELVATEC.ZENMEDOR.Core
{
    /// <summary>
    /// One pay item of an estimate (a row of dbo.EstimateItem): quantity, unit price and category.
    /// </summary>
    public class EstimateItem
    {
        public EstimateItem(int id, PayItem payItem, decimal quantity, decimal unitPrice, int categoryID, string breakdownID, string note)
        {
            ID = id;
            PayItem = payItem;
            Quantity = quantity;
            UnitPrice = unitPrice;
            CategoryID = categoryID;
            BreakdownID = breakdownID;
            Note = note;
        }

        public int ID { get; set; }

        public PayItem PayItem { get; set; }

        public decimal Quantity { get; set; }

        public decimal UnitPrice { get; set; }

        public int CategoryID { get; set; }

        public string BreakdownID { get; set; }

        public string Note { get; set; }

        public decimal TotalPrice
        {
            // Computed on each read and never stored; for example Quantity 2.5 and UnitPrice 4.00
            // give 10.000.
            get { return Quantity * UnitPrice; }
        }

        public EstimateItem Clone()
        {
            // The copy starts with the same values; setting its properties later leaves this
            // item's properties untouched.
            return new EstimateItem(ID, PayItem, Quantity, UnitPrice, CategoryID, BreakdownID, Note);
        }
    }
}
