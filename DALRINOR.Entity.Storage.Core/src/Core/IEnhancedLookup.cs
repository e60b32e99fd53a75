/*
 * Declares enumerable lookups bound to a connection provider and a table. The non-generic form
 * returns object arrays. The generic form adds typed create, update, default and delete
 * operations, an in-use check and filtering by key.
 */
using System.Collections.Generic;

using DALRINOR.Common.DB.PCL;
using DALRINOR.Entity.Core;

namespace DALRINOR.Entity.Storage.Core
{
    public interface IEnhancedLookup : IEnhancedLookupBase, System.Collections.IEnumerable
    {
        IDBConnectionProvider ConnectionProvider { get; }
 
        string LookupName { get; set; }

        string Table { get; }

        object[] ToArray();

        int Count { get; }

        bool IsEditable { get; set; }
    }

    public interface IEnhancedLookup<T> : IEnhancedLookup
    {
        /// <summary>
        /// The value is passed by ref, so the implementation can replace the caller's variable as
        /// well as return a result.
        /// </summary>
        T CreateOrUpdate(ref T val);
        T Default();
        void Delete(T val);
        bool LookupValueInUse(T eLookupValue);
        /// <summary>
        /// Hides the base interface's object[] ToArray with a typed array, so an implementer must
        /// provide both, one of them explicitly.
        /// </summary>
        T[] ToArray();

        void UpdateOrCreate(T val);

        /// <summary>
        /// This is in here to prove that IEnhancedLookupBase is already part of this interface...
        /// </summary>
        IEnumerable<T> ApplyFilter(string filterKey);
    }
}
