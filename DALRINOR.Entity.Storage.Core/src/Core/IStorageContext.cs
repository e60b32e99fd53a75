/*
 * Storage context that returns DB sets by initializer or by table attribute, and an internal set
 * for a foreign type.
 */
using DALRINOR.Common.DB.PCL;

namespace DALRINOR.Entity.Storage.Core
{
    public interface IStorageContext : IDAL
    {
        IDBSetInternal GetDBSetInternal(System.Type foreignType, IEntityDBInitializer foreignInitializer);
        IDBSet GetDBSet(IEntityDBInitializer initializer);

        IDBSet GetDBSet(TableAttribute tableAttribute);
    }
}
