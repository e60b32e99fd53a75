/*
 * Declares two event-handler delegate types for analysis report requests, each taking a sender and
 * its own event-args object.
 */
using DALRINOR.Common.PCL;

namespace VELVATEC.ZENMEDOR.Core
{
    public delegate void AnalysisDetailsReportRequestedEventHandler(object sender, AnalysisDetailsReportRequestedEventArgs e);

    public delegate void AnalysisReportRequestedEventHandler(object sender, AnalysisReportRequestedEventArgs e);
}
