using System.Collections.Generic;
using System.Data.Common;

namespace DALRINOR.Common.DB.PCL
{
    /// <summary>
    /// T is the entity
    /// </summary>
    public interface IEntityDAL<T>
    {
        /// <summary>
        /// Create an item
        /// </summary>
        /// <param name="item">Item to create</param>
        /// <param name="transaction">Optional DbTransaction, if null the DAL will create its own transaction(s) over the SQL statements it uses.</param>
        /// <returns>ID for that created entity</returns>
        int Create(T item, DbTransaction transaction = null);

        /// <summary>
        /// Create or update the passed item, result as out param boolean indicating insertion (true is creation)
        /// </summary>
        /// <param name="item"></param>
        /// <param name="wasCreated"></param>
        /// <param name="transaction">Optional DbTransaction, if null the DAL will create its own transaction(s) over the SQL statements it uses.</param>
        /// <returns></returns>
        int CreateOrUpdate(T item, out bool wasCreated, DbTransaction transaction = null);

        /// <summary>
        /// Delete an item
        /// </summary>
        /// <param name="item">The item to delete</param>
        /// <param name="transaction">Optional DbTransaction, if null the DAL will create its own transaction(s) over the SQL statements it uses.</param>
        void Delete(T item, DbTransaction transaction = null);

        /// <summary>
        /// Get all entities
        /// </summary>
        /// <returns></returns>
        List<T> Retrieve();

        /// <summary>
        /// Update an item
        /// </summary>
        /// <param name="item">The item</param>
        /// <param name="transaction">Optional DbTransaction, if null the DAL will create its own transaction(s) over the SQL statements it uses.</param>
        void Update(T item, DbTransaction transaction = null);
    }
}
