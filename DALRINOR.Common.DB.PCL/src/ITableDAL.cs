namespace DALRINOR.Common.DB.PCL
{
    /// <summary>
    /// Adds schema management methods to <see cref="IEntityDAL{T}"/>.
    /// </summary>
    public interface ITableDAL<T> : IEntityDAL<T>
    {
        /// <summary>
        /// Create DAL elements to interact with SQL datastore for type T
        /// </summary>
        void InitializeTable();

        /// <summary>
        /// Checks for existence of a table for this model
        /// </summary>
        /// <returns></returns>
        bool IsTableInitialized();
    }
}
