using DALRINOR.Common.PCL;
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices.ComTypes;

namespace DALRINOR.Common.DB.PCL
{
    /// <summary>
    /// Interface for a dbSet settings implementation
    /// </summary>
    public interface IDBSetSettings : ICTTSettings
    {
        /// <summary>
        /// Stores a setting under the given key.
        /// </summary>
        void SetValue(String key, Object value);

        /// <summary>
        /// The value passed in is returned when the key is not present.
        /// </summary>
        Object GetValue(string key, Object value);
    }
}
