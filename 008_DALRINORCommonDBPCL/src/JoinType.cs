namespace DALRINOR.Common.DB.PCL
{
    /// <summary>
    /// Type of SQL join
    /// </summary>
    public enum JoinType
    {
        /// <summary>
        /// The values are explicit because they may be stored or compared as numbers.
        /// </summary>
        Inner = 0,
        LeftOuter = 1
    }
}
