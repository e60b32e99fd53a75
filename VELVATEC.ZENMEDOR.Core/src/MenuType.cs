/*
 * Names the menu slots that GenerateMenus uses as dictionary keys. Every Description matches its
 * member name except for three members, whose Descriptions add spaces.
 */
using System.ComponentModel;

namespace VELVATEC.ZENMEDOR.Core
{
    /// <summary>
    /// Values run from 0 to 13; Undefined is 0 for an unset value.
    /// </summary>
    public enum MenuType
    {
        [Description("Undefined")]
        Undefined = 0,
        [Description("File")]
        File = 1,
        [Description("Tools")]
        Tools = 2,
        [Description("Settings")]
        Settings = 3,
        [Description("SettingsReset")]
        SettingsReset = 4,
        [Description("Help")]
        Help = 5,
        [Description("Root")]
        Root = 6,
        [Description("Foo")]
        Foo = 7,
        [Description("Plugin")]
        Plugin = 8,
        [Description("Reports")]
        Reports = 9,
        /// <summary>
        /// BidUtility, ProjectEstimator and JobManager are 10, 11 and 12 here but 2, 1 and 3 in
        /// PluginType. Converting between the two enums by integer value would therefore pick the
        /// wrong member.
        /// </summary>
        [Description("Bid Utility")]
        BidUtility = 10,
        [Description("Project Estimator")]
        ProjectEstimator = 11,
        [Description("Job Manager")]
        JobManager = 12,
        [Description("Debug")]
        Debug = 13
    }
}
