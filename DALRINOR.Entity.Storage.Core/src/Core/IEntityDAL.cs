using DALRINOR.Common.DB.PCL;
using System.Collections.Generic;
using System.Data.Common;

namespace DALRINOR.Entity.Storage.Core
{
    /// <summary>
    /// A typed counterpart to IDBSet's object-based operations. Every write takes an optional
    /// transaction, but Retrieve takes none.
    /// </summary>
    public interface IEntityDAL<T>
    {
        int Create(T item, DbTransaction transaction=null);

        /// <summary>
        /// If the item exists, call DBUpdate on the item and return the ID.
        /// If the item does not exist, call DBCreate on the item and return the ID.
        /// </summary>
        int CreateOrUpdate(T item, out bool wasCreated, DbTransaction transaction = null);

        /// <summary>
        /// Delete a row from the database.
        /// </summary>
        /// <param name="item">The passed in value is used as input to determine which row to delete.</param>
        void Delete(T item, DbTransaction transaction = null);

        List<T> Retrieve();

        void Update(T item, DbTransaction transaction=null);
    }
}
