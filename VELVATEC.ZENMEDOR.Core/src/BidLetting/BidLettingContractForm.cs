using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using DALRINOR.Common.Extensions.PCL;
using DALRINOR.Common.PCL;
using DALRINOR.Common.WinForms;
using VELVATEC.ZENMEDOR.Core.Reports;

namespace VELVATEC.ZENMEDOR.Core.BidLetting
{
    /// <summary>
    /// A bid let contract in the bid letting window's dock panel: its heading, the bidders ranked
    /// by total (the engineer's estimate among them), a bidder's bid sheet on double-click, and
    /// the bid comparison and summary reports.
    /// </summary>
    public class BidLettingContractForm : ZENMEDORBaseDockableForm
    {
        private readonly string _ContractID;
        /// <summary>
        /// Set only in Form_Load. The bid sheet and report handlers read the contract from here.
        /// </summary>
        private BidLetContract _Contract;
        private readonly DataGridView _RankingGrid;
        private readonly Label _HeadingLabel;

        public BidLettingContractForm(string contractID)
        {
            _ContractID = contractID;
            Text = "Bid Let Contract " + contractID;
            TabText = contractID;
            // The pane can be a document tab or float on its own, but it never docks to an edge of
            // the panel.
            DockAreas = WeifenLuo.WinFormsUI.Docking.DockAreas.Document | WeifenLuo.WinFormsUI.Docking.DockAreas.Float;

            _HeadingLabel = new Label { Dock = DockStyle.Top, Height = 48, Padding = new Padding(4) };
            _RankingGrid = new DataGridView
            {
                Dock = DockStyle.Fill,
                ReadOnly = true,
                AllowUserToAddRows = false,
                AllowUserToDeleteRows = false,
                SelectionMode = DataGridViewSelectionMode.FullRowSelect,
                MultiSelect = false,
                AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.DisplayedCells
            };
            _RankingGrid.CellDoubleClick += _RankingGrid_CellDoubleClick;

            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 34 };
            var bidSheetButton = new Button { Text = "Bid Sheet...", AutoSize = true };
            bidSheetButton.Click += (s, e) => ShowBidSheet();
            var comparisonButton = new Button { Text = "Bid Comparison Report...", AutoSize = true };
            comparisonButton.Click += (s, e) => ShowComparisonReport();
            var summaryButton = new Button { Text = "Bid Summary Report...", AutoSize = true };
            summaryButton.Click += (s, e) => ShowSummaryReport();
            buttons.Controls.AddRange(new Control[] { bidSheetButton, comparisonButton, summaryButton });

            // WinForms docks controls from the last added to the first. The buttons take the
            // bottom and the heading takes the top before the grid, which was added first, fills
            // what is left.
            Controls.Add(_RankingGrid);
            Controls.Add(_HeadingLabel);
            Controls.Add(buttons);

            Load += Form_Load;
        }

        public string ContractID
        {
            get { return _ContractID; }
        }

        private void Form_Load(object sender, EventArgs e)
        {
            try
            {
                _Contract = BidLetContract.NewBidLetContract(_ContractID);
                // The heading has three lines: the contract ID with the short letting date, then
                // the description, then the location. {2} is the newline and is used twice.
                _HeadingLabel.Text = string.Format("{0}   Let: {1:d}{2}{3}{2}{4}", _Contract.ContractID, _Contract.LettingDate, Environment.NewLine,
                    _Contract.Description, _Contract.Location);
                _RankingGrid.DataSource = _Contract.BidRankData;
            }
            catch (Exception ex)
            {
                ex.DisplayException(this);
            }
        }

        private void _RankingGrid_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            // A row index of -1 is the column header, so double-clicking a header opens nothing.
            if (e.RowIndex >= 0)
                ShowBidSheet();
        }

        /// <summary>
        /// The bids of the selected bidder (the engineer's estimate row, rank 0, has none).
        /// </summary>
        private void ShowBidSheet()
        {
            try
            {
                var row = _RankingGrid.CurrentRow == null ? null : _RankingGrid.CurrentRow.DataBoundItem as DataRowView;
                // Rank is compared as text, so only a value whose text is exactly "0" is skipped.
                // A grid with no current row also returns here.
                if (row == null || row["Rank"].ToSafeString() == "0")
                    return;
                using (var form = new BidLettingBidForm(_Contract, row["ID"].ToString()))
                {
                    form.ShowDialog(this);
                }
            }
            catch (Exception ex)
            {
                ex.DisplayException(this);
            }
        }

        private void ShowComparisonReport()
        {
            try
            {
                // Each report gets its own engine, filled from the contract just before the viewer
                // opens.
                var engine = new SharedReportEngine();
                engine.SetupBidComparisonReportData(_Contract.BidComparisonDataForReports(), _Contract.BidHeaderDataForReports(),
                    _Contract.BidSummaryDataForReports(), _Contract.HasMultipleCategories);
                using (var form = new ReportEngineReportViewerForm(engine))
                {
                    form.ShowDialog(this);
                }
            }
            catch (Exception ex)
            {
                ex.DisplayException(this);
            }
        }

        private void ShowSummaryReport()
        {
            try
            {
                var engine = new SharedReportEngine();
                engine.SetupSummaryReportData(_Contract.BidSummaryDataForReports(), _Contract.BidHeaderDataForReports());
                using (var form = new ReportEngineReportViewerForm(engine))
                {
                    form.ShowDialog(this);
                }
            }
            catch (Exception ex)
            {
                ex.DisplayException(this);
            }
        }
    }
}
