using System;
using System.Collections.Generic;

namespace DALRINOR.Entity.Storage
{
    /// <summary>
    /// This is the required view initialization attribute interface. An example, is that each attribute will have a DBViewArgument and a display name.
    /// </summary>
    /// <typeparam name="T">The type that is being requested.</typeparam>
    public interface IDBViewInitializerAttribute<T> where T : Attribute, IDBViewInitializerAttribute<T>
    {
        /// <summary>
        /// The arguments that are defined as DBViewArgument's. An example, is IDBViewInitializerAttribute is extended, and the implementation adds a DBViewArgument.MostRecent. That would be included here.
        /// </summary>
        IEnumerable<DBViewArgument> Arguments { get; }
        /// <summary>
        /// A display name used for consistency on some supporting BI Analysis Models.
        /// </summary>
        string DisplayName { get; }
    }

}
