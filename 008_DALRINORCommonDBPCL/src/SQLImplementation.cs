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
        Azure
    }
}
