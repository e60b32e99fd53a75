using System;
using System.Data;

namespace VELVATEC.ZENMEDOR.Core
{
    /// <summary>
    /// Asks for the analysis details report of a bid item: the details and header tables to print.
    /// </summary>
    public class AnalysisDetailsReportRequestedEventArgs : EventArgs
    {
        public AnalysisDetailsReportRequestedEventArgs(Contract contract, DataTable detailsTable, DataTable headerTable)
        {
            Contract = contract;
            DetailsTable = detailsTable;
            HeaderTable = headerTable;
        }

        public Contract Contract { get; private set; }

        public DataTable DetailsTable { get; private set; }

        public DataTable HeaderTable { get; private set; }
    }
}
