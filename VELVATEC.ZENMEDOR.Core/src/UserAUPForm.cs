using System;
using System.Windows.Forms;
using DALRINOR.Common.PCL;
using DAL = DALRINOR.Common.DB.PCL.DALUtils;

namespace VELVATEC.ZENMEDOR.Core
{
    /// <summary>
    /// Shows a user average unit price for checking and saves it to dbo.UserAUP on Save.
    /// </summary>
    public class UserAUPForm : ZENMEDORBaseForm
    {
        private readonly AUPUserItem _Item;
        private readonly NumericUpDown _PriceBox;
        private readonly NumericUpDown _QuantityBox;
        private readonly TextBox _DescriptionBox;

        public UserAUPForm(AUPUserItem item)
        {
            _Item = item;
            Text = "Save User Average Unit Price";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = false;
            MaximizeBox = false;
            ClientSize = new System.Drawing.Size(420, 170);

            // The five rows are pay item, price, quantity, description and buttons.
            var layout = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 2, RowCount = 5, Padding = new Padding(6) };
            layout.Controls.Add(new Label { Text = "Pay Item:", AutoSize = true }, 0, 0);
            layout.Controls.Add(new Label { Text = item.PayItem.ToString(), AutoSize = true }, 1, 0);
            layout.Controls.Add(new Label { Text = "Unit Price:", AutoSize = true }, 0, 1);
            // Maximum is set before Value, so any price from 0 to 99999999 is accepted. A negative
            // or larger price makes NumericUpDown throw and the form cannot be built.
            _PriceBox = new NumericUpDown { DecimalPlaces = 2, Maximum = 99999999, Value = item.Price, Width = 120 };
            layout.Controls.Add(_PriceBox, 1, 1);
            layout.Controls.Add(new Label { Text = "Quantity:", AutoSize = true }, 0, 2);
            // The same 0 to 99999999 range applies to quantity, shown with three decimals.
            _QuantityBox = new NumericUpDown { DecimalPlaces = 3, Maximum = 99999999, Value = item.Quantity, Width = 120 };
            layout.Controls.Add(_QuantityBox, 1, 2);
            layout.Controls.Add(new Label { Text = "Description:", AutoSize = true }, 0, 3);
            _DescriptionBox = new TextBox { Text = item.Description, Width = 280 };
            layout.Controls.Add(_DescriptionBox, 1, 3);
            var buttons = new FlowLayoutPanel { FlowDirection = FlowDirection.RightToLeft, Dock = DockStyle.Fill };
            // Cancel closes the dialog through its DialogResult without writing anything, and
            // CancelButton makes Esc do the same.
            var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
            // Save has no DialogResult, so the dialog stays open if the insert fails.
            var save = new Button { Text = "Save" };
            save.Click += _SaveButton_Click;
            buttons.Controls.Add(cancel);
            buttons.Controls.Add(save);
            layout.Controls.Add(buttons, 1, 4);
            Controls.Add(layout);
            CancelButton = cancel;
        }

        private void _SaveButton_Click(object sender, EventArgs e)
        {
            try
            {
                // The item is updated before the insert, so if the insert throws, the item already
                // holds the edited values.
                _Item.Price = _PriceBox.Value;
                _Item.Quantity = _QuantityBox.Value;
                _Item.Description = _DescriptionBox.Text.Trim();
                // Each Save inserts a new row and never updates an existing one. DateEntered comes
                // from the database server's clock through GETDATE().
                DAL.Inline.ExecuteNonQuery(CoreDBUtils.DBConnectionProvider,
                    "INSERT INTO dbo.UserAUP (SpecYear, PayItemCode, SupplementalDescription, Price, Quantity, Description, UserID, DateEntered) VALUES (@SpecYear, @PayItemCode, @SupplementalDescription, @Price, @Quantity, @Description, @UserID, GETDATE())",
                    "@SpecYear", _Item.PayItem.SpecYear, "@PayItemCode", _Item.PayItem.PayItemCode, "@SupplementalDescription", _Item.PayItem.SupplementalDescription,
                    "@Price", _Item.Price, "@Quantity", _Item.Quantity, "@Description", _Item.Description, "@UserID", CoreDBUtils.ZENMEDOROverseer.UserInfo.ID);
                // OK is set only after the insert succeeds, so callers can treat OK as meaning the
                // row was saved.
                DialogResult = DialogResult.OK;
                Close();
            }
            catch (Exception ex)
            {
                ex.DisplayException(this);
            }
        }
    }
}
