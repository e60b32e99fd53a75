using System.Data;
using System.Windows.Forms;
using DAL = DALRINOR.Common.DB.PCL.DALUtils;

namespace VELVATEC.ZENMEDOR.Core
{
    /// <summary>
    /// The bid history of a pay item: its bids in the bid letting data (dbo.BL_FilterData), newest
    /// letting first, with the average unit price over them.
    /// </summary>
    public class AUPHistoryForm : ZENMEDORBaseForm
    {
        /// <summary>
        /// Shows the history modally and disposes the form when the dialog closes.
        /// </summary>
        public static void ShowLookup(PayItem payItem)
        {
            using (var form = new AUPHistoryForm(payItem))
            {
                form.ShowDialog();
            }
        }

        private AUPHistoryForm(PayItem payItem)
        {
            Text = "AUP/History: " + payItem;
            Size = new System.Drawing.Size(760, 480);
            StartPosition = FormStartPosition.CenterParent;

            // Only bids with the same pay item code and spec year are listed.
            var history = DAL.Inline.GetDataTable(CoreDBUtils.DBConnectionProvider,
                "SELECT ContractID, LettingDate, VendorID, Quantity, UnitPrice FROM dbo.BL_FilterData WHERE PayItemCode=@PayItemCode AND SpecYear=@SpecYear ORDER BY LettingDate DESC",
                "@PayItemCode", payItem.PayItemCode, "@SpecYear", payItem.SpecYear);
            // Weighted average example: 10 units at 5.00 and 30 units at 9.00 give (50 + 270) / 40
            // = 8.00. The casts throw on a null Quantity or UnitPrice.
            decimal total = 0m, quantity = 0m;
            foreach (DataRow row in history.Rows)
            {
                quantity += (decimal)row["Quantity"];
                total += (decimal)row["Quantity"] * (decimal)row["UnitPrice"];
            }
            // The grid is added before the label, so the top-docked label is laid out first and
            // the grid fills the rest.
            Controls.Add(new DataGridView { Dock = DockStyle.Fill, ReadOnly = true, AllowUserToAddRows = false, DataSource = history });
            // A zero total quantity, which includes having no rows, shows a message instead of
            // dividing by zero.
            Controls.Add(new Label
            {
                Dock = DockStyle.Top,
                Height = 24,
                Text = quantity == 0 ? "No bids found." : string.Format("Average unit price (weighted by quantity): {0:c}", total / quantity)
            });
        }
    }
}
