/*
 * Nine task kinds with implicit values 0 to 8, so inserting a member renumbers every later one.
 */
using System.Windows.Forms;
using VELVATEC.Common;

namespace VELVATEC.ZENMEDOR.Core
{
    public enum CommonTaskType
    {
        Estimator,
        BidUtility,
        JobManager,
        PayItems,
        ImportExport,
        Tools,
        RecentEstimatorContracts,
        RecentBidUtilityContracts,
        RecentJobManagerContracts
    }
}
