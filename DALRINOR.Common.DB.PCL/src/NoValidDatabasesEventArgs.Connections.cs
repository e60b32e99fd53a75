/*
 * Carries the connections on hand when no valid database is found, for handlers of the
 * single-argument NoValidDatabasesEventHandler delegate.
 */
using System;

using System.Collections.Generic;

namespace DALRINOR.Common.DB.PCL
{
    public delegate void NoValidDatabasesEventHandler(NoValidDatabasesEventArgs e);

    /// <summary>
    /// No valid databases event
    /// </summary>
    public partial class NoValidDatabasesEventArgs : EventArgs
    {
        /// <summary>
        /// Stores the given sequence reference as is, null included; the setter is private, so only
        /// this class can replace it.
        /// </summary>
        public NoValidDatabasesEventArgs(IEnumerable<IDBConnectionProvider> connections)
        {
            this.Connections = connections;
        }

        /// <summary>
        /// Connections
        /// </summary>
        public IEnumerable<IDBConnectionProvider> Connections { get; private set; }
    }
}
