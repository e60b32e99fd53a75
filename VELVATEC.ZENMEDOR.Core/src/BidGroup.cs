/*
 * Lists three grouping choices with Description display text and fixed values 0 to 2.
 */
using System.ComponentModel;
using System.Data.SQLite;
using DALRINOR.Common.PCL;
using DALRINOR.Entity.Storage.SQLite;
using VELVATEC.Common;
using VELVATEC.Common.DB;

namespace VELVATEC.ZENMEDOR.Core
{
    public enum BidGroup
    {
        /// <summary>
        /// Explicit numbers fix each member's integer value whatever order the members are declared
        /// in.
        /// </summary>
        [Description("Pay Item Code")]
        PayItemCode = 0,
        [Description("Project")]
        Project = 1,
        [Description("Category")]
        Category = 2
    }
}
