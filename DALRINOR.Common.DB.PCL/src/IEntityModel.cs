using DALRINOR.Common.PCL;
using System;

namespace DALRINOR.Common.DB.PCL
{
    /// <summary>
    /// Base shape of every stored entity: a database ID together with a Guid.
    /// </summary>
    public interface IEntityModel
	{
        string Guid { get; set; }

        int ID { get; set; }

        /// <summary>
        /// Something for interested parties to observe when the base state is
        /// set -- the base state being ID, Properties, etc.
        /// </summary>
        void DatabaseStateInitialized();

        /// <summary>
        /// Becomes true once DatabaseStateInitialized has run.
        /// </summary>
        bool IsDatabaseStateInitialized { get; }
    }
}
