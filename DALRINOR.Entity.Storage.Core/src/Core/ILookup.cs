/*
 * Defines a lookup value with a description, and a lookup over such values whose type must have a
 * parameterless constructor.
 */
using DALRINOR.Common.DB.PCL;

namespace DALRINOR.Entity.Storage.Core
{
    public interface ILookupValue 
    {
        string Description { get; set; }
    }

    public interface ILookup<T> where T : ILookupValue, new()
    {
        IDBConnectionProvider ConnectionProvider { get; }

        bool ContainsID(int id);

        T GetByID(int id);

        string GetLookupTableName();

        string SelectSql { get; }
    }
}
