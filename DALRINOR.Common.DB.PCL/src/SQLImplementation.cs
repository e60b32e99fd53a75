namespace DALRINOR.Common.DB.PCL
{
    /// <summary>
    /// SQL Implementation type
    /// </summary>
    public enum SqlImplementation
    {
        /// <summary>
        /// Listed without explicit numbers, so inserting a value would shift the ones after it.
        /// </summary>
        Sqlite,
        TSql,
        Azure,

        /// <summary>
        /// The names the callers use. A name for a dialect already listed takes that dialect's
        /// value, so both spellings compare equal.
        /// </summary>
        SQLite = Sqlite,
        sqLite = Sqlite,
        TSQL = TSql,
        SqlServer = TSql,
        sqlDatabase = TSql,
        SqlServerDotNetFrameworkCSharp = 3,
        Access = 4,
        MsAccessSChema = Access,
        None = 5,
        Undefined = None,

        /// <summary>
        /// The name callers also use for connections to JSON files.
        /// </summary>
        JSON = 6
    }
}
