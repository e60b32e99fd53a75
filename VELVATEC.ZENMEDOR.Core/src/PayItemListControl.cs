using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using DALRINOR.Common.Extensions;
using DALRINOR.Common.Extensions.PCL;
using DALRINOR.Common.PCL;
using DAL = DALRINOR.Common.DB.PCL.DALUtils;

namespace VELVATEC.ZENMEDOR.Core
{
    /// <summary>
    /// The pay item code list (dbo.zlkPayItemCodes, obsolete codes left out) with a search box;
    /// the current row is the selected pay item. A miscellaneous code is one whose items need a
    /// supplemental description to say what they are (NoteRequired). Loading runs in the background between
    /// WaitStarted and WaitCompleted.
    /// </summary>
    public class PayItemListControl : UserControl
    {
        private readonly DataGridView _Grid;
        private readonly TextBox _SearchTextBox;
        private DataView _View;

        public event EventHandler WaitStarted;

        public event EventHandler WaitCompleted;

        public PayItemListControl()
        {
            _Grid = new DataGridView
            {
                Dock = DockStyle.Fill,
                ReadOnly = true,
                AllowUserToAddRows = false,
                AllowUserToDeleteRows = false,
                SelectionMode = DataGridViewSelectionMode.FullRowSelect,
                MultiSelect = false,
                AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.DisplayedCells
            };
            _Grid.DoubleClick += (s, e) => OnDoubleClick(e);
            _SearchTextBox = new TextBox { Dock = DockStyle.Top };
            _SearchTextBox.TextChanged += (s, e) => ApplySearch();
            Controls.Add(_Grid);
            Controls.Add(_SearchTextBox);
        }

        /// <summary>
        /// Only codes that have an average unit price.
        /// </summary>
        public bool AUPItemsOnly { get; set; }

        /// <summary>
        /// The pay item of the current row; one with code 0 when no row is current.
        /// </summary>
        public PayItem SelectedPayItem
        {
            get
            {
                var row = _Grid.CurrentRow == null ? null : _Grid.CurrentRow.DataBoundItem as DataRowView;
                if (row == null)
                    return new PayItem(string.Empty, 0, string.Empty);
                return new PayItem(row["SpecYear"].ToString(), Convert.ToInt32(row["PayItemCode"]), row["Description"].ToString(), row["Units"].ToString(),
                    (bool)row["NoteRequired"], false, string.Empty);
            }
        }

        /// <summary>
        /// Loads the list, without the miscellaneous codes when asked, and only the given spec
        /// years when a list is given.
        /// </summary>
        public void Initialize(bool excludeMiscCodes, List<string> limitSpecYearList)
        {
            OnWaitStarted();
            Task.Run(() =>
            {
                var sql = "SELECT SpecYear, PayItemCode, Description, Units, NoteRequired FROM dbo.zlkPayItemCodes WHERE Obsolete=0"
                    + (AUPItemsOnly ? " AND EXISTS (SELECT * FROM dbo.zlkAUPDetails a WHERE a.SpecYear=zlkPayItemCodes.SpecYear AND a.PayItemCode=zlkPayItemCodes.PayItemCode)" : string.Empty)
                    + " ORDER BY SpecYear DESC, PayItemCode";
                return DAL.Inline.GetDataTable(CoreDBUtils.DBConnectionProvider, sql);
            }).ContinueWith(t =>
            {
                this.DoOnUIThread(() =>
                {
                    try
                    {
                        if (t.IsFaulted)
                        {
                            t.Exception.GetBaseException().DisplayException(this);
                            return;
                        }
                        var table = t.Result;
                        foreach (var row in table.Rows.Cast<DataRow>().ToList())
                        {
                            if ((excludeMiscCodes && (bool)row["NoteRequired"])
                                || (limitSpecYearList != null && limitSpecYearList.Count > 0 && !limitSpecYearList.Contains(row["SpecYear"].ToString())))
                                row.Delete();
                        }
                        table.AcceptChanges();
                        _View = new DataView(table);
                        _Grid.DataSource = _View;
                        ApplySearch();
                    }
                    finally
                    {
                        OnWaitCompleted();
                    }
                });
            });
        }

        private void ApplySearch()
        {
            if (_View == null)
                return;
            var text = _SearchTextBox.Text.Trim().Replace("'", "''").Replace("[", "[[]").Replace("%", "[%]").Replace("*", "[*]");
            _View.RowFilter = text.Length == 0 ? string.Empty
                : string.Format("Description LIKE '%{0}%' OR CONVERT(PayItemCode, 'System.String') LIKE '{0}%'", text);
        }

        protected virtual void OnWaitStarted()
        {
            if (WaitStarted != null) WaitStarted(this, EventArgs.Empty);
        }

        protected virtual void OnWaitCompleted()
        {
            if (WaitCompleted != null) WaitCompleted(this, EventArgs.Empty);
        }
    }
}
