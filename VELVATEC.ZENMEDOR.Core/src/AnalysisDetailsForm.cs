/*
 * Shows one bid item's details next to a grid of its bids, and lets the user tick which bids count
 * toward an average unit price (AUP). Form_Load builds a DataTable from the bid dictionary in
 * LoadBidTable and binds it through a Rank-sorted DataView to the bidders grid. It also fills a
 * read-only property grid with the item's fields. Every change to a row's Include flag, whether
 * from a checkbox click or a selection menu item, calls UpdateAUP, which recomputes _AUP from the
 * included rows and replaces the Avg Bid property. Print passes the bids and a one-row header
 * table to AnalysisDetailsReportRequested subscribers, and Save hands the rounded AUP to
 * UserAUPForm.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DALRINOR.Common.Utils;
using DALRINOR.WinForms.Controls;
using DALRINOR.Common.Extensions.PCL;
using C1.Win.C1SuperTooltip;
using DALRINOR.SmartPropertyGrid;
using VisualHint.SmartPropertyGrid;

namespace VELVATEC.ZENMEDOR.Core
{
    public class AnalysisDetailsForm : ZENMEDORBaseForm
    {
        public event AnalysisDetailsReportRequestedEventHandler AnalysisDetailsReportRequested;
        /// <summary>
        /// Raises the report event with the form's contract. The tables belong to the caller and
        /// are disposed as soon as this returns, so handlers must use them before returning.
        /// </summary>
        private void OnAnalysisDetailsReportRequested(DataTable detailsTable, DataTable headerTable)
        {
            // Copying the delegate to a local means an unsubscribe between the null check and the
            // call cannot leave a null handler being invoked.
            AnalysisDetailsReportRequestedEventHandler handler = this.AnalysisDetailsReportRequested;
            if (handler != null)
                handler(this, new AnalysisDetailsReportRequestedEventArgs(_Contract, detailsTable, headerTable));
        }

        /// <summary>
        /// Looks up the item's bids from the contract's project. This body runs after the chained
        /// constructor hid the Save button, so this path ends with Save visible.
        /// </summary>
        public AnalysisDetailsForm(BidItem bidItem, Contract contract)
            : this(bidItem, contract, contract.BidProject.BidsForBidItem(bidItem.ID))
        {
            _SaveButton.Visible = true;
        }

        /// <summary>
        /// Used when the caller supplies the bids itself. Save is hidden, and contract is not
        /// dereferenced here, which is why _SaveButton_Click checks _Contract for null.
        /// </summary>
        public AnalysisDetailsForm(BidItem bidItem, Contract contract, Dictionary<BidRankingInfo, decimal> bids)
            : this(bidItem, bids, contract)
        {
            _SaveButton.Visible = false;
        }

        /// <summary>
        /// The parameter order differs from the public three-argument constructor only so that the
        /// two overloads have distinct signatures. AutoGenerateColumns is off so the grid uses only
        /// the designer columns, matched by DataPropertyName.
        /// </summary>
        private AnalysisDetailsForm(BidItem bidItem, Dictionary<BidRankingInfo, decimal> bids, Contract contract)
        {
            InitializeComponent();
            _PayItemGrid.SetStyle(SmartPropertyGridExtensions.DALRINORPropertyGridStyle.ReadOnlyWithoutComments);
            _BidItem = bidItem;
            _Contract = contract;
            _Bids = bids;
            _BiddersGrid.AutoGenerateColumns = false;
            _BiddersGrid.SetDataGridViewDefaults();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                // The DataView is not in the components container, so it is disposed here. A
                // failure is traced rather than thrown so that the rest of disposal still runs.
                if (_BidDataView != null)
                {
                    try
                    {
                        _BidDataView.Dispose();
                    }
                    catch (Exception ex)
                    {
                        Trace.WriteLine("Swallowed exception (" + ex.GetType().Name + ") disposing _BidDataView: " + ex.ToString(), typeof(AnalysisDetailsForm).Name);
                    }
                }
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The Include column is read-only and the grid edits only programmatically, so a click
        /// never toggles the checkbox itself. This handler flips the bound value of the current row
        /// and then recomputes the AUP.
        /// </summary>
        private void _BiddersGrid_CellContentClick(object sender, DataGridViewCellEventArgs e)
        {
            try
            {
                if (e.ColumnIndex == _BiddersGrid.Columns["Include"].Index)
                {
                    DataRowView dataRowView = _BiddersGrid.CurrentRow.DataBoundItem as DataRowView;
                    if (dataRowView == null) return;

                    dataRowView["Include"] = !((bool)dataRowView["Include"]);
                    UpdateAUP();
                }
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("Swallowed exception (" + ex.GetType().Name + ") in _BiddersGrid_CellContentClick: " + ex.ToHumanReadableString(), typeof(AnalysisDetailsForm).Name);
            }
        }

        /// <summary>
        /// Bolds the high bid in blue and the low bid in green. When high equals low, as with a
        /// single bid, the blue branch is tested first and wins. Exceptions, such as from a null
        /// cell value, are only traced, so the cell falls back to its default style.
        /// </summary>
        private void _BiddersGrid_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
        {
            try
            {
                if (e.ColumnIndex == _BiddersGrid.Columns["BidPrice"].Index)
                {
                    decimal value = Decimal.Parse(_BiddersGrid["BidPrice", e.RowIndex].Value.ToString());
                    if ((value == _HighBid) || (value == _LowBid))
                    {
                        e.CellStyle.Font = new Font(e.CellStyle.Font, FontStyle.Bold);
                        if (value == _HighBid)
                        {
                            e.CellStyle.ForeColor = Color.Blue;
                        }
                        else
                            if (value == _LowBid)
                        {
                            e.CellStyle.ForeColor = Color.Green;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("Swallowed exception (" + ex.GetType().Name + ") in _BiddersGrid_CellFormatting: " + ex.ToHumanReadableString(), typeof(AnalysisDetailsForm).Name);
            }
        }


        #region Event Handlers

        private void Form_Load(object sender, EventArgs e)
        {
            try
            {
                // _HighBid and _LowBid only ever move outward, so the second LoadBidTable call
                // below rescans the same bids without changing them. It binds a fresh view in
                // which every row is included again.
                LoadBidTable();

                // setup pay item panel
                PropertyEnumerator payItemLabel = _PayItemGrid.AppendRootCategory(-1, "Bid Item");
                _PayItemGrid.AppendProperty(payItemLabel, 0, "Pay Item Code", _BidItem.PayItem, "PayItemCode", string.Empty);
                PropertyEnumerator descriptionProp = _PayItemGrid.AppendProperty(payItemLabel, 0, "Description", _BidItem.PayItem, "MergedDescription", string.Empty);
                descriptionProp.Property.Look = new PropertyMultilineEditLook();
                descriptionProp.Property.HeightMultiplier = 2;
                _PayItemGrid.AppendProperty(payItemLabel, 0, "Units", _BidItem.PayItem, "Units", string.Empty);
                _PayItemGrid.AppendProperty(payItemLabel, 0, "Quantity", _BidItem, "Quantity", string.Empty);
                // The estimate is added as a preformatted currency string rather than bound to the
                // item.
                _PayItemGrid.AppendManagedProperty(payItemLabel, 0, "Est Price", typeof(string), _BidItem.UnitPrice.ToString("c"), string.Empty);

                // force initial AUP calculation
                UpdateAUP();

                _PayItemGrid.AdjustLabelColumn();
                LoadBidTable();
            }
            catch (Exception ex)
            {
                CommonUtils.DisplayException(ex, this);
            }
        }

        private void _OptionsButton_Click(object sender, EventArgs e)
        {
            try
            {
                this._OptionsMenuStrip.Show(this._OptionsButton, new Point(_OptionsButton.Width, 0), ToolStripDropDownDirection.BelowLeft);
            }
            catch (Exception ex)
            {
                CommonUtils.DisplayException(ex, this);
            }
        }

        private void _PrintButton_Click(object sender, EventArgs e)
        {
            try
            {
                // Copies every row of the view in Rank order, whether or not it is included. The
                // Include column travels with the rows so the report can tell them apart.
                using (DataTable detailsTable = _BidDataView.ToTable().Copy())
                {
                    detailsTable.Columns.Add(new DataColumn("Total", typeof(decimal)));
                    foreach (DataRow aRow in detailsTable.Rows)
                    {
                        // Example: with a quantity of 10 and a bid price of 12.50, Total is
                        // 125.00.
                        aRow["Total"] = _BidItem.Quantity * (decimal)aRow["BidPrice"];
                    }

                    using (DataTable headerTable = new DataTable())
                    {
                        // setup header table
                        headerTable.Columns.Add(new DataColumn("PayItemCode", typeof(int)));
                        headerTable.Columns.Add(new DataColumn("Description", typeof(string)));
                        headerTable.Columns.Add(new DataColumn("SuppDesc", typeof(string)));
                        headerTable.Columns.Add(new DataColumn("Quantity", typeof(decimal)));
                        headerTable.Columns.Add(new DataColumn("EstPrice", typeof(decimal)));
                        headerTable.Columns.Add(new DataColumn("Units", typeof(string)));
                        headerTable.Columns.Add(new DataColumn("AUP", typeof(decimal)));

                        DataRow aRow = headerTable.NewRow();
                        aRow["PayItemCode"] = _BidItem.PayItem.PayItemCode;
                        aRow["Description"] = _BidItem.PayItem.Description;
                        aRow["SuppDesc"] = _BidItem.PayItem.SupplementalDescription;
                        aRow["Quantity"] = _BidItem.Quantity;
                        aRow["EstPrice"] = _BidItem.UnitPrice;
                        aRow["Units"] = _BidItem.PayItem.Units;
                        // The unrounded average is sent, unlike Save, which rounds to cents.
                        aRow["AUP"] = _AUP;
                        headerTable.Rows.Add(aRow);

                        OnAnalysisDetailsReportRequested(detailsTable, headerTable);
                    }
                }
            }
            catch (Exception ex)
            {
                CommonUtils.DisplayException(ex, this);
            }
        }

        private void _SaveButton_Click(object sender, EventArgs e)
        {
            try
            {
                // _AUP is 0 when no bid is included, so this also blocks saving with an empty
                // selection.
                if (_AUP == 0)
                {
                    MessageBox.Show(this, "You can't save a user average unit price of $0.00.", "Save AUP", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }
                AUPUserItem userItem = new AUPUserItem(_BidItem.PayItem);
                // Rounds to two decimals by formatting and reparsing in the current culture.
                // Example: 12.3467 becomes 12.35.
                userItem.Price = decimal.Parse(_AUP.ToString("0.00"));
                userItem.Quantity = _BidItem.Quantity;
                if (_Contract != null)
                {
                    userItem.Description = string.Format("Contract: {0}", _Contract.ContractNumber);
                }
                using (UserAUPForm form = new UserAUPForm(userItem))
                {
                    form.ShowDialog(this);
                }
            }
            catch (Exception ex)
            {
                CommonUtils.DisplayException(ex, this);
            }
        }

        private void _SelectAllMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                // Walks the underlying table, not the sorted view. UpdateAUP runs after every row,
                // so only the last pass's result remains.
                foreach (DataRow aRow in _BidDataView.Table.Rows)
                {
                    aRow["Include"] = true;
                    UpdateAUP();
                }
            }
            catch (Exception ex)
            {
                CommonUtils.DisplayException(ex, this);
            }
        }

        private void _SelectAllHiLoMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                foreach (DataRow aRow in _BidDataView.Table.Rows)
                {
                    decimal price = (decimal)aRow["BidPrice"];
                    // Excludes every row whose price equals the low or high bid, so tied extremes
                    // are all dropped.
                    aRow["Include"] = ((price != _LowBid) && (price != _HighBid));
                    UpdateAUP();
                }
            }
            catch (Exception ex)
            {
                CommonUtils.DisplayException(ex, this);
            }
        }

        private void _SelectLowThreeMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                foreach (DataRow aRow in _BidDataView.Table.Rows)
                {
                    // Rank comes from BidRankingInfo, so this keeps ranks 1 to 3 and includes more
                    // than three rows if ranks tie.
                    int rank = (int)aRow["Rank"];
                    aRow["Include"] = (rank <= 3);
                    UpdateAUP();
                }
            }
            catch (Exception ex)
            {
                CommonUtils.DisplayException(ex, this);
            }
        }

        #endregion

        #region Private Methods and Members

        /// <summary>
        /// Builds one row per bid with Include set to true and updates the running high and low. It
        /// then replaces _BidDataView, which UpdateAUP and the menu handlers read.
        /// </summary>
        private void LoadBidTable()
        {
            DataTable bidderTable = new DataTable();
            bidderTable = new DataTable();
            bidderTable.Columns.Add(new DataColumn("Include", typeof(bool)));
            bidderTable.Columns.Add(new DataColumn("Rank", typeof(int)));
            bidderTable.Columns.Add(new DataColumn("Bidder", typeof(string)));
            bidderTable.Columns.Add(new DataColumn("BidPrice", typeof(decimal)));
            bidderTable.Columns.Add(new DataColumn("PctOverEst", typeof(decimal)));
            foreach (KeyValuePair<BidRankingInfo, decimal> aBid in _Bids)
            {
                DataRow newRow = bidderTable.NewRow();
                newRow["Include"] = true;
                newRow["Rank"] = aBid.Key.Rank;
                newRow["Bidder"] = aBid.Key.Name;
                newRow["BidPrice"] = aBid.Value;

                if (aBid.Value > _HighBid)
                {
                    _HighBid = aBid.Value;
                }
                if (aBid.Value < _LowBid)
                {
                    _LowBid = aBid.Value;
                }

                decimal pctOverEst = 0;
                if (_BidItem.UnitPrice > 0)
                {
                    // Stored as a fraction that the grid's P1 format shows as a percentage.
                    // Example: an estimate of 100 and a bid of 120 give 0.2, shown as 20.0%. If
                    // the estimate is zero or less, the value stays 0, which avoids dividing by
                    // zero.
                    pctOverEst = ((aBid.Value - _BidItem.UnitPrice) / _BidItem.UnitPrice);
                }
                newRow["PctOverEst"] = pctOverEst;

                bidderTable.Rows.Add(newRow);
            }

            _BidDataView = new DataView(bidderTable);
            _BidDataView.Sort = "Rank";
            _BiddersGrid.DataSource = _BidDataView;

            _LowBidLabel.Text = string.Format("Low Bid: {0}", _LowBid.ToString("C"));
            _HighBidLabel.Text = string.Format("High Bid: {0}", _HighBid.ToString("C"));
        }

        /// <summary>
        /// Removes any existing Avg Bid property (id -2) before appending a new one under category
        /// -1, so repeated calls never leave duplicates. Example: if bids of 100, 110 and 120 are
        /// included, _AUP is 110. If none are included, it is 0.
        /// </summary>
        private void UpdateAUP()
        {
            PropertyEnumerator avgBidProp = _PayItemGrid.FindProperty(-2);
            if (avgBidProp.Property != null)
            {
                _PayItemGrid.DeleteProperty(avgBidProp);
            }
            PropertyEnumerator bidLabelProp = _PayItemGrid.FindProperty(-1);

            // ToTable snapshots the current rows, so the average reflects Include values written
            // just before the call.
            var items = _BidDataView.ToTable()
                .AsEnumerable()
                .Where(row => (bool)row["Include"])
                .Select(row => Decimal.Parse(row["BidPrice"].ToString()))
                .ToList();
            _AUP = 0;
            if (items.Count > 0)
            {
                _AUP = items.Average();
            }

            avgBidProp = _PayItemGrid.AppendManagedProperty(bidLabelProp, -2, "Avg Bid", typeof(string), _AUP.ToString("c"), string.Empty);
            avgBidProp.Property.Font = new Font(avgBidProp.Property.Font, FontStyle.Bold);
        }

        #endregion

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle2 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle3 = new System.Windows.Forms.DataGridViewCellStyle();
            this._TableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this._PayItemGrid = new VisualHint.SmartPropertyGrid.PropertyGrid();
            this._BiddersGrid = new System.Windows.Forms.DataGridView();
            this.Include = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.Rank = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Bidder = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.BidPrice = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.PctOverEst = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this._OptionsMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
            this._SelectLowThreeMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this._SelectAllHiLoMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this._SelectAllMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this._OptionsButton = new System.Windows.Forms.Button();
            this._DividerPanel = new System.Windows.Forms.Panel();
            this._SaveButton = new System.Windows.Forms.Button();
            this._PrintButton = new System.Windows.Forms.Button();
            this._LowBidLabel = new System.Windows.Forms.Label();
            this._HighBidLabel = new System.Windows.Forms.Label();
            this._SuperTooltip = new C1.Win.C1SuperTooltip.C1SuperTooltip(this.components);
            this._TableLayoutPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this._PayItemGrid)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this._BiddersGrid)).BeginInit();
            this._OptionsMenuStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // _TableLayoutPanel
            // 
            this._TableLayoutPanel.ColumnCount = 6;
            this._TableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this._TableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this._TableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this._TableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this._TableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this._TableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this._TableLayoutPanel.Controls.Add(this._PayItemGrid, 0, 0);
            this._TableLayoutPanel.Controls.Add(this._BiddersGrid, 1, 0);
            this._TableLayoutPanel.Controls.Add(this._OptionsButton, 5, 0);
            this._TableLayoutPanel.Controls.Add(this._DividerPanel, 0, 3);
            this._TableLayoutPanel.Controls.Add(this._LowBidLabel, 1, 2);
            this._TableLayoutPanel.Controls.Add(this._HighBidLabel, 2, 2);
            this._TableLayoutPanel.Controls.Add(this._PrintButton, 4, 4);
            this._TableLayoutPanel.Controls.Add(this._SaveButton, 3, 4);
            this._TableLayoutPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this._TableLayoutPanel.Location = new System.Drawing.Point(0, 0);
            this._TableLayoutPanel.Name = "_TableLayoutPanel";
            this._TableLayoutPanel.RowCount = 5;
            this._TableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this._TableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 66.66666F));
            this._TableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this._TableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this._TableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this._TableLayoutPanel.Size = new System.Drawing.Size(782, 322);
            this._TableLayoutPanel.TabIndex = 0;
            // 
            // _PayItemGrid
            // 
            this._PayItemGrid.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this._PayItemGrid.DisabledForeColor = System.Drawing.SystemColors.ControlText;
            this._PayItemGrid.DisableModeGrayedOut = false;
            this._PayItemGrid.Dock = System.Windows.Forms.DockStyle.Fill;
            this._PayItemGrid.Enabled = false;
            this._PayItemGrid.Location = new System.Drawing.Point(3, 3);
            this._PayItemGrid.Name = "_PayItemGrid";
            this._PayItemGrid.ReadOnlyForeColor = System.Drawing.SystemColors.ControlText;
            this._TableLayoutPanel.SetRowSpan(this._PayItemGrid, 3);
            this._PayItemGrid.Size = new System.Drawing.Size(275, 271);
            this._PayItemGrid.TabIndex = 0;
            this._PayItemGrid.Text = "propertyGrid1";
            // 
            // _BiddersGrid
            // 
            this._BiddersGrid.AllowUserToAddRows = false;
            this._BiddersGrid.AllowUserToDeleteRows = false;
            this._BiddersGrid.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.DisplayedCells;
            this._BiddersGrid.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this._BiddersGrid.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.Include,
            this.Rank,
            this.Bidder,
            this.BidPrice,
            this.PctOverEst});
            this._TableLayoutPanel.SetColumnSpan(this._BiddersGrid, 4);
            this._BiddersGrid.ContextMenuStrip = this._OptionsMenuStrip;
            this._BiddersGrid.Dock = System.Windows.Forms.DockStyle.Fill;
            this._BiddersGrid.EditMode = System.Windows.Forms.DataGridViewEditMode.EditProgrammatically;
            this._BiddersGrid.Location = new System.Drawing.Point(284, 3);
            this._BiddersGrid.Name = "_BiddersGrid";
            this._BiddersGrid.ReadOnly = true;
            this._BiddersGrid.RowHeadersVisible = false;
            this._TableLayoutPanel.SetRowSpan(this._BiddersGrid, 2);
            this._BiddersGrid.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this._BiddersGrid.Size = new System.Drawing.Size(464, 258);
            this._BiddersGrid.TabIndex = 1;
            this._SuperTooltip.SetToolTip(this._BiddersGrid, "Click checkbox to include/exclude a bid from AUP.<br>\r\n<br>\r\nRight-click for select" +
        "ion options.");
            this._BiddersGrid.CellContentClick += new System.Windows.Forms.DataGridViewCellEventHandler(this._BiddersGrid_CellContentClick);
            this._BiddersGrid.CellFormatting += new System.Windows.Forms.DataGridViewCellFormattingEventHandler(this._BiddersGrid_CellFormatting);
            // 
            // Include
            // 
            this.Include.DataPropertyName = "Include";
            this.Include.HeaderText = "";
            this.Include.Name = "Include";
            this.Include.ReadOnly = true;
            this.Include.Width = 5;
            // 
            // Rank
            // 
            this.Rank.DataPropertyName = "Rank";
            dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleRight;
            this.Rank.DefaultCellStyle = dataGridViewCellStyle1;
            this.Rank.HeaderText = "Rank";
            this.Rank.Name = "Rank";
            this.Rank.ReadOnly = true;
            this.Rank.Width = 58;
            // 
            // Bidder
            // 
            this.Bidder.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.Bidder.DataPropertyName = "Bidder";
            this.Bidder.HeaderText = "Bidder";
            this.Bidder.Name = "Bidder";
            this.Bidder.ReadOnly = true;
            // 
            // BidPrice
            // 
            this.BidPrice.DataPropertyName = "BidPrice";
            dataGridViewCellStyle2.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleRight;
            dataGridViewCellStyle2.Format = "C3";
            dataGridViewCellStyle2.NullValue = null;
            this.BidPrice.DefaultCellStyle = dataGridViewCellStyle2;
            this.BidPrice.HeaderText = "Bid Price";
            this.BidPrice.Name = "BidPrice";
            this.BidPrice.ReadOnly = true;
            this.BidPrice.Width = 74;
            // 
            // PctOverEst
            // 
            this.PctOverEst.DataPropertyName = "PctOverEst";
            dataGridViewCellStyle3.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleRight;
            dataGridViewCellStyle3.Format = "P1";
            dataGridViewCellStyle3.NullValue = null;
            this.PctOverEst.DefaultCellStyle = dataGridViewCellStyle3;
            this.PctOverEst.HeaderText = "% Over Est";
            this.PctOverEst.Name = "PctOverEst";
            this.PctOverEst.ReadOnly = true;
            this.PctOverEst.Width = 84;
            // 
            // _OptionsMenuStrip
            // 
            this._OptionsMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this._SelectLowThreeMenuItem,
            this._SelectAllHiLoMenuItem,
            this._SelectAllMenuItem});
            this._OptionsMenuStrip.Name = "_OptionsMenuStrip";
            this._OptionsMenuStrip.Size = new System.Drawing.Size(210, 70);
            // 
            // _SelectLowThreeMenuItem
            // 
            this._SelectLowThreeMenuItem.Name = "_SelectLowThreeMenuItem";
            this._SelectLowThreeMenuItem.Size = new System.Drawing.Size(209, 22);
            this._SelectLowThreeMenuItem.Text = "Select Low 3 Bidders";
            this._SelectLowThreeMenuItem.ToolTipText = "Check items for the lowest three overall bidders.";
            this._SelectLowThreeMenuItem.Click += new System.EventHandler(this._SelectLowThreeMenuItem_Click);
            // 
            // _SelectAllHiLoMenuItem
            // 
            this._SelectAllHiLoMenuItem.Name = "_SelectAllHiLoMenuItem";
            this._SelectAllHiLoMenuItem.Size = new System.Drawing.Size(209, 22);
            this._SelectAllHiLoMenuItem.Text = "Select All - Remove Hi/Lo";
            this._SelectAllHiLoMenuItem.ToolTipText = "Check all except for the High and Low bid.";
            this._SelectAllHiLoMenuItem.Click += new System.EventHandler(this._SelectAllHiLoMenuItem_Click);
            // 
            // _SelectAllMenuItem
            // 
            this._SelectAllMenuItem.Name = "_SelectAllMenuItem";
            this._SelectAllMenuItem.Size = new System.Drawing.Size(209, 22);
            this._SelectAllMenuItem.Text = "Select All";
            this._SelectAllMenuItem.ToolTipText = "Check all bids";
            this._SelectAllMenuItem.Click += new System.EventHandler(this._SelectAllMenuItem_Click);
            // 
            // _OptionsButton
            // 
            this._OptionsButton.AutoSize = true;
            this._OptionsButton.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this._OptionsButton.Image = global::VELVATEC.ZENMEDOR.Core.Properties.Resources.Toolbox;
            this._OptionsButton.Location = new System.Drawing.Point(754, 3);
            this._OptionsButton.Name = "_OptionsButton";
            this._OptionsButton.Padding = new System.Windows.Forms.Padding(1);
            this._OptionsButton.Size = new System.Drawing.Size(24, 24);
            this._OptionsButton.TabIndex = 2;
            this._SuperTooltip.SetToolTip(this._OptionsButton, "Click for Bid Selection Options");
            this._OptionsButton.UseVisualStyleBackColor = true;
            this._OptionsButton.Click += new System.EventHandler(this._OptionsButton_Click);
            // 
            // _DividerPanel
            // 
            this._DividerPanel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this._DividerPanel.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this._TableLayoutPanel.SetColumnSpan(this._DividerPanel, 6);
            this._DividerPanel.Location = new System.Drawing.Point(3, 280);
            this._DividerPanel.Name = "_DividerPanel";
            this._DividerPanel.Size = new System.Drawing.Size(776, 4);
            this._DividerPanel.TabIndex = 3;
            // 
            // _SaveButton
            // 
            this._SaveButton.AutoSize = true;
            this._SaveButton.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this._SaveButton.Image = global::VELVATEC.ZENMEDOR.Core.Properties.Resources.table_save;
            this._SaveButton.Location = new System.Drawing.Point(623, 290);
            this._SaveButton.Name = "_SaveButton";
            this._SaveButton.Padding = new System.Windows.Forms.Padding(3);
            this._SaveButton.Size = new System.Drawing.Size(89, 29);
            this._SaveButton.TabIndex = 4;
            this._SaveButton.Text = "Save AUP";
            this._SaveButton.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this._SuperTooltip.SetToolTip(this._SaveButton, "Save the current average unit<br>\r\nprice to the database.");
            this._SaveButton.UseVisualStyleBackColor = true;
            this._SaveButton.Click += new System.EventHandler(this._SaveButton_Click);
            // 
            // _PrintButton
            // 
            this._PrintButton.AutoSize = true;
            this._PrintButton.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this._TableLayoutPanel.SetColumnSpan(this._PrintButton, 2);
            this._PrintButton.Image = global::VELVATEC.ZENMEDOR.Core.Properties.Resources.printer;
            this._PrintButton.Location = new System.Drawing.Point(718, 290);
            this._PrintButton.Name = "_PrintButton";
            this._PrintButton.Padding = new System.Windows.Forms.Padding(3);
            this._PrintButton.Size = new System.Drawing.Size(60, 29);
            this._PrintButton.TabIndex = 5;
            this._PrintButton.Text = "Print";
            this._PrintButton.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this._PrintButton.UseVisualStyleBackColor = true;
            this._PrintButton.Click += new System.EventHandler(this._PrintButton_Click);
            // 
            // _LowBidLabel
            // 
            this._LowBidLabel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this._LowBidLabel.AutoSize = true;
            this._LowBidLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point,
                ((byte)(0)));
            this._LowBidLabel.ForeColor = System.Drawing.Color.Green;
            this._LowBidLabel.Location = new System.Drawing.Point(284, 264);
            this._LowBidLabel.Name = "_LowBidLabel";
            this._LowBidLabel.Size = new System.Drawing.Size(52, 13);
            this._LowBidLabel.TabIndex = 7;
            this._LowBidLabel.Text = "Low Bid";
            // 
            // _HighBidLabel
            // 
            this._HighBidLabel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this._HighBidLabel.AutoSize = true;
            this._HighBidLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point,
                ((byte)(0)));
            this._HighBidLabel.ForeColor = System.Drawing.Color.Blue;
            this._HighBidLabel.Location = new System.Drawing.Point(342, 264);
            this._HighBidLabel.Name = "_HighBidLabel";
            this._HighBidLabel.Size = new System.Drawing.Size(55, 13);
            this._HighBidLabel.TabIndex = 8;
            this._HighBidLabel.Text = "High Bid";
            // 
            // _SuperTooltip
            // 
            this._SuperTooltip.Font = new System.Drawing.Font("Tahoma", 8F);
            // 
            // AnalysisDetailsForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(782, 322);
            this.Controls.Add(this._TableLayoutPanel);
            this.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Icon = global::VELVATEC.ZENMEDOR.Core.Properties.Resources.preview_icon;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "AnalysisDetailsForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Bid Item Details";
            this.Load += new System.EventHandler(this.Form_Load);
            this._TableLayoutPanel.ResumeLayout(false);
            this._TableLayoutPanel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this._PayItemGrid)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this._BiddersGrid)).EndInit();
            this._OptionsMenuStrip.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        /// <summary>
        /// Latest average of the included bids, set only by UpdateAUP and read by Print and Save.
        /// </summary>
        private decimal _AUP;
        private BidItem _BidItem;
        /// <summary>
        /// Bid amounts keyed by bidder ranking info. This is the only source LoadBidTable reads.
        /// </summary>
        private Dictionary<BidRankingInfo, decimal> _Bids;
        private DataView _BidDataView;
        private Contract _Contract;
        /// <summary>
        /// Starting at 0 and decimal.MaxValue lets the first bid set both extremes.
        /// </summary>
        private decimal _HighBid = 0;
        private decimal _LowBid = decimal.MaxValue;

        private System.ComponentModel.IContainer components;
        private TableLayoutPanel _TableLayoutPanel;
        private Button _OptionsButton;
        private Button _SaveButton;
        private Button _PrintButton;
        private Panel _DividerPanel;
        private VisualHint.SmartPropertyGrid.PropertyGrid _PayItemGrid;
        private DataGridView _BiddersGrid;
        private DataGridViewCheckBoxColumn Include;
        private DataGridViewTextBoxColumn Rank;
        private DataGridViewTextBoxColumn Bidder;
        private DataGridViewTextBoxColumn BidPrice;
        private DataGridViewTextBoxColumn PctOverEst;
        private Label _LowBidLabel;
        private Label _HighBidLabel;
        private ContextMenuStrip _OptionsMenuStrip;
        private ToolStripMenuItem _SelectLowThreeMenuItem;
        private ToolStripMenuItem _SelectAllHiLoMenuItem;
        private ToolStripMenuItem _SelectAllMenuItem;

        #endregion

        private C1SuperTooltip _SuperTooltip;
    }

}
