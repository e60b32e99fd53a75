/*
 * Identifies plugin kinds and is visible to COM under a fixed GUID. Unspecified (-1) marks an
 * invalid value, and None (0) is the default. Only the three real plugins, 1 to 3, carry a
 * PluginDefaultPermissions attribute, and each one's attribute is ReadWrite.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace VELVATEC.ZENMEDOR.Core
{
    [Guid("514B0E10-3E48-4CB1-BEFA-9D8255E2A990")]
    [ComVisible(true)]
    public enum PluginType
    {
        [Description("Unspecified / invalid PluginType value.")]
        Unspecified = -1,

        [Description("No Specific PluginType")]
        None = 0,

        [Description("Project Estimator")]
        [PluginDefaultPermissions(PluginPermissions.ReadWrite)]
        ProjectEstimator = 1,

        [Description("Bid Utility")]
        [PluginDefaultPermissions(PluginPermissions.ReadWrite)]
        BidUtility = 2,

        [Description("Job Manager")]
        [PluginDefaultPermissions(PluginPermissions.ReadWrite)]
        JobManager = 3
    }
}
