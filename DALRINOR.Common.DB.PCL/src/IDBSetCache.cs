using System;
using System.Linq.Expressions;

using DALRINOR.Common.DB.PCL.CustomFields;
using DALRINOR.Common.DB.PCL.DAL;

using Expression = System.Linq.Expressions.Expression;

namespace DALRINOR.Common.DB.PCL
{
    /// <summary>
    /// Interface for exposing a Cache at the DBSet level
    /// </summary>
    public interface IDBSetCache
    {
        /// <summary>
        /// Clears what the cache holds for this DBSet.
        /// </summary>
        void Reset();

        /// <summary>
        /// Raised after the cache refreshes, so holders of cached values can re-read them.
        /// </summary>
        event EventHandler Refreshed;
    }
}
