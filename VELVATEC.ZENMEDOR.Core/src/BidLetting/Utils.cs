using System;
using System.Windows.Forms;
using DAL = DALRINOR.Common.DB.PCL.DALUtils;

namespace VELVATEC.ZENMEDOR.Core.BidLetting
{
    /// <summary>
    /// Helpers of the bid letting windows.
    /// </summary>
    public static class Utils
    {
        /// <summary>
        /// Tells the user how current the bid letting data is (the newest letting held) and that
        /// newer lettings arrive with the lookup data updates.
        /// </summary>
        public static void CheckForBidLettingDataUpdates(IWin32Window owner, string releaseVersion)
        {
            var newest = DAL.Inline.GetScalar(CoreDBUtils.DBConnectionProvider, "SELECT MAX(LettingDate) FROM dbo.BL_Contract");
            var held = newest == null || newest == DBNull.Value
                ? "No bid letting data is loaded yet."
                : string.Format("The bid letting data runs through the letting of {0:d}.", Convert.ToDateTime(newest));
            MessageBox.Show(owner,
                held + Environment.NewLine + Environment.NewLine +
                "Newer lettings are delivered with the lookup data updates (Tools > Check for Lookup Data Updates) for ZENMEDOR " + releaseVersion + ".",
                "Check for Bid Letting Data Updates", MessageBoxButtons.OK, MessageBoxIcon.Information);
        }
    }
}
