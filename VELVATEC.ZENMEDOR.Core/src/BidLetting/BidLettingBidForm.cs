/*
 * Shows one vendor's bid on a contract. The constructor stores the contract and vendor ID, and
 * Form_Load uses them to fill the title, the total label and a read-only grid of that vendor's bid
 * lines. The Print button builds bid-sheet data inside a progress dialog, loads it into a report
 * engine, then opens a viewer on that engine. Errors from loading or printing are shown to the
 * user instead of escaping the handlers.
 */
using System;
using System.Threading;
using System.Windows.Forms;
using DALRINOR.Common;
using DALRINOR.Common.Utils;
using DALRINOR.Common.WinForms;
using VELVATEC.ZENMEDOR.Core.Reports;
using DALRINOR.Common.Extensions;

namespace VELVATEC.ZENMEDOR.Core.BidLetting
{
    internal partial class BidLettingBidForm : ZENMEDORBaseForm
    {
        private BidLetContract _Contract;
        private string _VendorID;

        public BidLettingBidForm( BidLetContract contract, string vendorID )
        {
            this.InitializeComponent();

            _Contract = contract;
            _VendorID = vendorID;

            // Only the designer's columns appear, each bound by its DataPropertyName, so other
            // properties of the bid data stay hidden.
            _Grid.AutoGenerateColumns = false;
            _Grid.Scroll += ( s, sea ) =>
            {
                const string key = "Grid_Scroll";
                // Resizing columns to the displayed cells is deferred 500 ms under the key
                // "Grid_Scroll", and is scheduled only when this first call returns false.
                if (!DelayedEventHandler.DelayedEvent(this, key, true))
                {
                    DelayedEventHandler.DelayedEvent(this, key, SynchronizationContext.Current, 500, () =>
                    {
                        _Grid.AutoResizeColumns( DataGridViewAutoSizeColumnsMode.DisplayedCells );
                    }, true);
                }
            };
        }

        private void Form_Load( object sender, EventArgs e )
        {
            try
            {
                Text = string.Format( "Bid: {0}: {1}", _VendorID, _Contract.VendorName( _VendorID ) );
                _TotalLabel.Text = string.Format( "Total Bid: {0}", _Contract.VendorTotal(_VendorID).ToString("C") );
                // The category column is hidden when the contract has a single category.
                _gcolCategory.Visible = _Contract.HasMultipleCategories;
                _Grid.DataSource = _Contract.BidDataForVendor( _VendorID );
            }
            catch ( Exception ex )
            {
                ex.DisplayException( this );
            }
        }

        private void _PrintButton_Click( object sender, EventArgs e )
        {
            try
            {
                var sre = new SharedReportEngine();

                using ( var lpf = new LongProcessRunnerForm( () =>
                    {
                        var bidData = _Contract.BidDataForBidSheetReport( _VendorID );
                        sre.SetupBidSheetByBidderReportData( bidData, _Contract.BidHeaderDataForReports(), _Contract.VendorName( _VendorID ),  _Contract.HasMultipleCategories );
                    }, "Generating report data..." ) )
                {
                    Cursor = Cursors.WaitCursor;
                    lpf.ShowDialog( this );
                    Cursor = Cursors.Default;
                }

                // The viewer opens only after the progress dialog has closed, and it reads
                // whatever the lambda loaded into sre.
                using ( var rf = new ReportEngineReportViewerForm( sre ) )
                {
                    rf.ShowDialog( this );
                }
            }
            catch ( Exception ex )
            {
                ex.DisplayException( this );
            }
        }
    }
}
