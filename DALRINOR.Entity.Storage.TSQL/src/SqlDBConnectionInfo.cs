#region Using Directives

using System;
using DALRINOR.Common.DB.PCL;

#endregion //Using Directives

namespace DALRINOR.Entity.Storage.TSQL
{
    /// <summary>
    /// Connection to one database on a SQL Server instance.
    /// </summary>
    public class SqlDBConnectionInfo : SqlServerConnectionInfo
    {
        #region Constructor (s)

        /// <summary>
        /// An empty connection; the server, database and credentials are set afterwards.
        /// </summary>
        public SqlDBConnectionInfo()
            : this(string.Empty, string.Empty)
        {
        }

        /// <summary>
        /// Connects to the database with Windows authentication.
        /// </summary>
        public SqlDBConnectionInfo(string server, string database)
            : this(server, database, string.Empty, string.Empty)
        {
        }

        /// <summary>
        /// An empty username makes the base constructor choose Windows authentication. Pooling is
        /// off.
        /// </summary>
        public SqlDBConnectionInfo(string server, string database, string username, string password)
            : this(server, database, username, password, false)
        {
        }

        /// <summary>
        /// The base constructor sets UseWindowsAuthentication from whether username is empty.
        /// </summary>
        public SqlDBConnectionInfo(string server, string database, string username, string password, bool connectionPooling)
            : base(server, username, password)
        {
            Database = database;
            ConnectionPooling = connectionPooling;
        }

        /// <summary>
        /// The database on the server of serverConnectionInfo, with its credentials.
        /// </summary>
        public SqlDBConnectionInfo(SqlServerConnectionInfo serverConnectionInfo, string database)
            : this(serverConnectionInfo.Server, database)
        {
            // CopyCredentials replaces the Windows authentication chosen from the empty username
            // passed above.
            CopyCredentials(serverConnectionInfo);
        }

        #endregion //Constructor (s)

        #region Properties

        /// <summary>
        /// A server connection may leave Database empty, but this one needs it set.
        /// </summary>
        public override Boolean IsValidState => base.IsValidState && !string.IsNullOrEmpty(Database);

        #endregion //Properties

        #region Overrides

        public override IDBConnectionProvider Clone(string server)
        {
            SqlDBConnectionInfo clone = new SqlDBConnectionInfo(server, Database);
            clone.ConnectionPooling = ConnectionPooling;
            // The login is copied rather than passed to the constructor, so
            // UseWindowsAuthentication keeps this object's setting instead of being derived from
            // Username.
            clone.CopyCredentials(this);
            return clone;
        }

        public override IDBConnectionProvider Clone(string server, string username, string password)
        {
            return new SqlDBConnectionInfo(server, Database, username, password, ConnectionPooling);
        }

        public override IDBConnectionProvider Clone(string server, string database, string username, string password)
        {
            return new SqlDBConnectionInfo(server, database, username, password, ConnectionPooling);
        }

        public override object Clone()
        {
            SqlDBConnectionInfo clone = new SqlDBConnectionInfo(Server, Database, Username, Password, ConnectionPooling);
            // This is set after construction, because the constructor derives it from Username,
            // which may disagree with this object's setting.
            clone.UseWindowsAuthentication = UseWindowsAuthentication;
            return clone;
        }

        #endregion //Overrides
    }
}
