using System.Collections;
using System.Collections.Generic;

using DALRINOR.Common.PCL;

namespace DALRINOR.Common.DB.PCL
{
    /// <summary>
    /// Fancy enumerable that provides
    /// additional metadata.  The enumerated
    /// values MUST have a non-empty Description,
    /// and unique (non-negative integer) ID.
    /// If these rules are broken, random errors
    /// will potentially come about.
    /// </summary>
    public interface IEnhancedLookup<T> : IEnumerable, IEnhancedLookup
    {
        /// <summary>
        /// Create new or update existing lookup values
        /// </summary>
        /// <param name="val"></param>
        T CreateOrUpdate(ref T val);

        /// <summary>
        /// Default lookup value
        /// </summary>
        /// <returns></returns>
        T Default();

        /// <summary>
        /// Delete an item
        /// </summary>
        /// <param name="val"></param>
        /// <returns></returns>
        void Delete(T val);

        /// <summary>
        /// Is this lookup in use
        /// </summary>
        /// <param name="eLookupValue">Value to check for</param>
        /// <returns></returns>
        bool LookupValueInUse(T eLookupValue);

        /// <summary>
        /// Convenience method for self-fulfillment
        /// </summary>
        /// <returns></returns>
        new T[] ToArray();

        /// <summary>
        /// Create new or update existing lookup value
        /// </summary>
        /// <param name="val"></param>
        void UpdateOrCreate(T val);

        /// <summary>
        /// Return all values for this lookup
        /// </summary>
        /// <param name="filterKey"></param>
        /// <returns></returns>
        IEnumerable<T> ApplyFilter(string filterKey);
    }

}
