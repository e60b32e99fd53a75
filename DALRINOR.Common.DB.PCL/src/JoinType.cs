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
        LeftOuter = 1,

        /// <summary>
        /// The names callers also use: InnerJoin and Standard are the inner join, LeftOuterJoin
        /// the left outer join.
        /// </summary>
        InnerJoin = Inner,
        Standard = Inner,
        LeftOuterJoin = LeftOuter,
        FullOuter = 2
    }
}
