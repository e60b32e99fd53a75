/*
 * Base entity contract: a Guid, an integer ID, and a hook and flag for database-state
 * initialization.
 */
using System;

namespace DALRINOR.Entity.Storage.Core
{
    public interface IEntityModel
    {
        string Guid { get; set; }

        int ID { get; set; }

        void DatabaseStateInitialized();
        bool IsDatabaseStateInitialized { get; }
    }
}
