using System.Data.Common;

namespace DALRINOR.Common.DB.PCL
{
    /// <summary>
    /// Finds the DB set that serves a given type or table.
    /// </summary>
    public interface IStorageContext : IDAL
    {
        /// <summary>
        /// Retrieves a DBSet object by input type
        /// </summary>
        IDBSetInternal GetDBSetInternal(System.Type foreignType, IEntityDBInitializer foreignInitializer);

        IDBSet GetDBSet(IEntityDBInitializer initializer);

        IDBSet GetDBSet(TableAttribute tableAttribute);
    }
}
