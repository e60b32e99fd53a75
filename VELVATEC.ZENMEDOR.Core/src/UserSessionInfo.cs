using System;
using DALRINOR.Common.DB;
using DALRINOR.Common.DB.PCL;
using DALRINOR.Common.PCL;
using System.Data;
using DAL = DALRINOR.Common.DB.PCL.DALUtils;


namespace VELVATEC.ZENMEDOR.Core
{
    /// <summary>
    /// Owns one row in dbo.UserSessions for its lifetime. The row is written by the constructor and
    /// deleted by Dispose.
    /// </summary>
    public class UserSessionInfo : IDisposable
    {
        IDBConnectionProvider _DBConnectionProvider;
        string _WorkstationName;
        string _WindowsUserID;
        IUserInfo _UserInfo;


        /// <summary>
        /// The constructor writes to the database at once. If the write fails, the constructor
        /// throws and no instance is returned.
        /// </summary>
        public UserSessionInfo(IUserInfo userInfo, IDBConnectionProvider connectionProvider)
        {
            if (userInfo == null)
                throw new ArgumentNullException("userInfo", "Parameter 'userInfo' can not be null.");
            _UserInfo = userInfo;
            _WorkstationName = Environment.MachineName;
            // Stored in the form DOMAIN\name.
            _WindowsUserID = Environment.UserDomainName + @"\" + Environment.UserName;
            _DBConnectionProvider = connectionProvider;

            AddUserSession();
        }

        private void AddUserSession()
        {
            try
            {
                // DATEDIFF(day, now, LastLogin) is negative for past logins. A login three
                // calendar days ago gives -3 and is purged, while two days ago gives -2 and is
                // kept. The purge covers every user's rows, not only this one.
                string sql = "DELETE FROM dbo.UserSessions WHERE DATEDIFF(day,getdate(),LastLogin) < -2";
                DAL.Inline
                .ExecuteNonQuery(_DBConnectionProvider, sql);


                // Insert the current user info as a new session.
                sql = "DELETE FROM dbo.UserSessions WHERE SessionID=@SessionID;\r\n"
                    + "INSERT INTO dbo.UserSessions SELECT @SessionID, @UserID, @Workstation, @WindowsUserID, GETDATE();\r\n"
                    + "UPDATE dbo.UserInfo SET LastLogin=GETDATE() WHERE ID=@UserID;";
                // Deleting by SessionID first means a repeated session ID replaces its row instead
                // of adding a second one. The INSERT has no column list, so it depends on the
                // column order of dbo.UserSessions.
                DAL.Inline
                .ExecuteNonQuery(_DBConnectionProvider, sql,
                "@SessionID", _UserInfo.SessionID, "@UserID", _UserInfo.ID,
                "@Workstation", _WorkstationName, "@WindowsUserID", _WindowsUserID);
            }
            catch (Exception x)
            {
                // Both statements are covered, so the purge may already have run when this is
                // thrown. The original error is kept as InnerException.
                throw new Exception("Exception thrown inserting current user's session "
                    + "info into the UserSessions table", x);
            }

        }

        /// <summary>
        /// Returns a DataTable of the active user sessions of all other users in the database.
        /// </summary>
        /// <returns></returns>
        public DataTable GetUserSessionsTable()
        {
            // The aliases become the DataTable column names, which callers read by name. Filtering
            // is by user ID, so this user's sessions on other computers are also left out.
            string sql = "SELECT u.UserName AS 'User Name', s.WindowsUserID AS 'Windows User', s.Workstation AS 'Computer', s.LastLogin AS 'Last Login Date'\r\n"
                + "FROM dbo.UserSessions s INNER JOIN dbo.UserInfo u ON s.UserID=u.ID\r\n"
                + "WHERE u.ID <> @excludeID";
            return DAL.Inline
                .GetDataTable(_DBConnectionProvider, sql, "@excludeID", _UserInfo.ID);
        }

        /// <summary>
        /// Removes the database record of the current session.
        /// </summary>
        private void RemoveUserSession()
        {
            if (_UserInfo == null)
                return;

            // Only this session's row is removed; other sessions of the same user remain.
            string sql = @"DELETE FROM dbo.UserSessions WHERE SessionID=@SessionID";
            DAL.Inline
                .ExecuteNonQuery(_DBConnectionProvider, sql, "@SessionID", _UserInfo.SessionID);
        }

        #region IDisposable Members

        [NonSerialized()]
        private bool _Disposed = false;        
        [NonSerialized()]
        private bool _IsDisposing = false;
        [NonSerialized()]
        protected object _DisposeLock;
        [NonSerialized()]
        private bool _OnDisposingRaised = false;

        [field: NonSerialized()]
        public event EventHandler Disposed;
        [field: NonSerialized()]
        public event EventHandler Disposing;

        /// <summary>
        /// Gets a value indicating whether Dispose() has been called.
        /// </summary>
        /// <value></value>
        [System.ComponentModel.Browsable(false)]
        public bool IsDisposed
        {
            get { return this._Disposed; }
        }

        /// <summary>
        /// Gets a value indicating whether the object is in the process of disposing.
        /// </summary>
        /// <value><c>true</c> if this instance is disposing; otherwise, <c>false</c>.</value>
        [System.ComponentModel.Browsable(false)]
        public bool IsDisposing
        {
            [System.Diagnostics.DebuggerStepThrough()]
            get { return this._IsDisposing; }
            [System.Diagnostics.DebuggerStepThrough()]
            protected set { this._IsDisposing = value; }
        }

        /// <summary>
        /// Releases all resources used by this <see cref="UserSessionInfo"/>.
        /// </summary>
        public void Dispose()
        {
            // Dispose the object
            Dispose(true);

            // Inhibit the garbage collector from finalizing this object if we've been
            // disposed normally
            GC.SuppressFinalize(this);
        }

        void IDisposable.Dispose()
        {
            Dispose();
        }
        /// <summary>
        /// Performs the actual disposal of this object.
        /// </summary>
        /// <param name="disposing">if set to <c>true</c> [disposing].</param>
        protected virtual void Dispose(bool disposing)
        {
            // With disposing false nothing happens, so the row is removed only through Dispose().
            if (disposing)
            {
                // Is the object already disposed?
                if (Equals(this._Disposed, true))
                    return;

                // Create the dispose lock if it has not been created yet
                System.Threading.Interlocked.CompareExchange(ref this._DisposeLock, new object(), null);

                lock (this._DisposeLock)
                {
                    this._IsDisposing = true;
                    this.OnDisposing();

                    #region Dispose Code
                    // Errors are traced rather than rethrown, so Dispose does not throw on
                    // database failure. The row then stays until a later session's two-day purge.
                    try
                    {
                        // Remove the session from the database
                        RemoveUserSession();
                    }
                    catch (Exception x)
                    {
                        System.Diagnostics.Trace.WriteLine("Swallowed exception (" + x.GetType().Name + ") removing current user from the UserSessions table: " + x.ToString(),
                            typeof(UserSessionInfo).Name);
                    }
                    #endregion

                    // The flags are updated before Disposed is raised, so handlers see IsDisposed
                    // as true.
                    this._Disposed = true;
                    this._IsDisposing = false;
                    this.OnDisposed();
                }
            }
        }

        protected virtual void OnDisposed()
        {
            EventHandler h = Disposed;
            if (h != null)
                h(this, EventArgs.Empty);
        }

        protected virtual void OnDisposing()
        {
            // Ensures Disposing is raised at most once per instance.
            if (this._OnDisposingRaised)
                return;

            EventHandler h = Disposing;
            if (h != null)
                h(this, EventArgs.Empty);

            this._OnDisposingRaised = true;
        }
        #endregion
    }
}
