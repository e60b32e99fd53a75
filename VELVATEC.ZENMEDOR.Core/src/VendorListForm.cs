using System.Data;
using System.Windows.Forms;
using DAL = DALRINOR.Common.DB.PCL.DALUtils;

namespace VELVATEC.ZENMEDOR.Core
{
    /// <summary>
    /// Lets the user pick one of the active vendors.
    /// </summary>
    public class VendorListForm : ZENMEDORBaseForm
    {
        private readonly DataGridView _Grid;

        /// <summary>
        /// The chosen vendor, or null when the user cancels.
        /// </summary>
        public static Vendor Select(IWin32Window owner)
        {
            // The form is disposed on leaving the block, so the selection is read inside it.
            using (var form = new VendorListForm())
            {
                if (form.ShowDialog(owner) != DialogResult.OK)
                    return null;
                // An empty list can end with OK and no current row, which gives null.
                var row = form._Grid.CurrentRow == null ? null : form._Grid.CurrentRow.DataBoundItem as DataRowView;
                // VendorID is the alias for ID. The vendor is loaded fresh from the database, not
                // taken from the grid row.
                return row == null ? null : Vendor.Load(row["VendorID"].ToString());
            }
        }

        /// <summary>
        /// Shows every vendor, active and inactive, to look at.
        /// </summary>
        public static void View(IWin32Window owner)
        {
            using (var form = new VendorListForm(true))
            {
                form.ShowDialog(owner);
            }
        }

        private VendorListForm()
            : this(false)
        {
        }

        private VendorListForm(bool viewOnly)
        {
            Text = "Select Vendor";
            Size = new System.Drawing.Size(640, 480);
            StartPosition = FormStartPosition.CenterParent;
            _Grid = new DataGridView
            {
                Dock = DockStyle.Fill,
                ReadOnly = true,
                AllowUserToAddRows = false,
                SelectionMode = DataGridViewSelectionMode.FullRowSelect,
                MultiSelect = false,
                DataSource = DAL.Inline.GetDataTable(CoreDBUtils.DBConnectionProvider, viewOnly
                    ? "SELECT ID AS VendorID, Name, City, State, Inactive FROM dbo.Vendor ORDER BY Name"
                    : "SELECT ID AS VendorID, Name, City, State FROM dbo.Vendor WHERE Inactive=0 ORDER BY Name")
            };
            // View-only mode has no Select button and no double-click, so it can only close with
            // Cancel.
            if (viewOnly)
            {
                Text = "Vendor List";
                var close = new Button { Text = "Close", DialogResult = DialogResult.Cancel, Dock = DockStyle.Bottom };
                Controls.Add(_Grid);
                Controls.Add(close);
                CancelButton = close;
                return;
            }
            // Header double-clicks give RowIndex -1 and are ignored.
            _Grid.CellDoubleClick += (s, e) => { if (e.RowIndex >= 0) { DialogResult = DialogResult.OK; Close(); } };
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, Height = 34 };
            var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
            var ok = new Button { Text = "Select", DialogResult = DialogResult.OK };
            // RightToLeft flow puts Cancel, added first, at the far right, with Select to its
            // left.
            buttons.Controls.Add(cancel);
            buttons.Controls.Add(ok);
            // The grid is added first, so the bottom bar docks first and the Fill grid takes only
            // the space left.
            Controls.Add(_Grid);
            Controls.Add(buttons);
            AcceptButton = ok;
            CancelButton = cancel;
        }
    }
}
