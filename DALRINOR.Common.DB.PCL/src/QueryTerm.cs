namespace DALRINOR.Common.DB.PCL
{
    /// <summary>
    /// Define built query statement type, to assist in some SQL statement formatting.
    /// </summary>
    public enum QueryTerm
    {
        /// <summary>
        /// Generic select, naught
        /// </summary>
        Select,
        /// <summary>
        /// Generic where
        /// </summary>
        Where,
        /// <summary>
        /// Special "values"
        /// </summary>
        InsertValues,
        /// <summary>
        /// Generic delete
        /// </summary>
        Delete,
        /// <summary>
        /// Generic set
        /// </summary>
        Set,
        /// <summary>
        /// Replacing 'select' for a complete query
        /// </summary>
        QueryReplace,
        /// <summary>
        /// The terms callers also use: a single-entity read, a whole update command, and text
        /// appended to a delete.
        /// </summary>
        Singular,
        Command,
        PostFix
    }
}
