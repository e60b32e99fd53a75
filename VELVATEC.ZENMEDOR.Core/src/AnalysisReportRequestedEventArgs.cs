using System;
using System.Data;

namespace VELVATEC.ZENMEDOR.Core
{
    /// <summary>
    /// Asks for the bid analysis report of a contract: the analysis and header tables to print.
    /// </summary>
    public class AnalysisReportRequestedEventArgs : EventArgs
    {
        public AnalysisReportRequestedEventArgs(Contract contract, DataTable analysisTable, DataTable headerTable)
        {
            Contract = contract;
            AnalysisTable = analysisTable;
            HeaderTable = headerTable;
        }

        public Contract Contract { get; private set; }

        public DataTable AnalysisTable { get; private set; }

        public DataTable HeaderTable { get; private set; }
    }
}
