#region Using Directives

using System;
using System.ComponentModel;
using System.Data.Common;
using System.Data.SqlClient;
using System.Diagnostics;
using System.Threading;
using DALRINOR.Common.DB.PCL;
using DALRINOR.Entity.View.Core;

#endregion //Using Directives

namespace DALRINOR.Entity.Storage.TSQL
{
    /// <summary>
    /// Connection to a SQL Server instance (no database chosen): the server, and either Windows
    /// authentication or a SQL login. SqlDBConnectionInfo adds the database.
    /// </summary>
    public class SqlServerConnectionInfo : INotifyPropertyChanged, IDBConnectionProvider
    {
        #region Constructor (s)

        /// <summary>
        /// Connects to the server with Windows authentication.
        /// </summary>
        public SqlServerConnectionInfo(string server)
            : this(server, string.Empty, string.Empty)
        {
        }

        /// <summary>
        /// Connects to the server with the given SQL login; an empty user name means Windows
        /// authentication.
        /// </summary>
        public SqlServerConnectionInfo(string server, string username, string password)
        {
            _Server = server;
            _Username = username;
            _Password = password;
            // This is only set here. Changing Username later does not change
            // UseWindowsAuthentication.
            _UseWindowsAuthentication = string.IsNullOrEmpty(username);
        }

        #endregion //Constructor (s)

        #region Properties

        private String _Server;

        public String Server
        {
            [DebuggerStepThrough]
            get { return _Server; }
            set
            {
                // PropertyChanged is raised only when the value actually changes, and the other
                // setters follow the same rule.
                if (_Server != value)
                {
                    _Server = value;
                    OnPropertyChanged("Server");
                }
            }
        }

        private String _Username;

        public String Username
        {
            [DebuggerStepThrough]
            get { return _Username; }
            set
            {
                if (_Username != value)
                {
                    _Username = value;
                    OnPropertyChanged("Username");
                }
            }
        }

        private String _Password;

        public String Password
        {
            [DebuggerStepThrough]
            get { return _Password; }
            set
            {
                if (_Password != value)
                {
                    _Password = value;
                    OnPropertyChanged("Password");
                }
            }
        }

        private Boolean _ConnectionPooling;

        public Boolean ConnectionPooling
        {
            [DebuggerStepThrough]
            get { return _ConnectionPooling; }
            set
            {
                if (_ConnectionPooling != value)
                {
                    _ConnectionPooling = value;
                    OnPropertyChanged("ConnectionPooling");
                }
            }
        }

        private Boolean _UseWindowsAuthentication;

        public Boolean UseWindowsAuthentication
        {
            [DebuggerStepThrough]
            get { return _UseWindowsAuthentication; }
            set
            {
                if (_UseWindowsAuthentication != value)
                {
                    _UseWindowsAuthentication = value;
                    OnPropertyChanged("UseWindowsAuthentication");
                }
            }
        }

        private String _Database;

        /// <summary>
        /// Left empty for a server connection, so the login's default database is used.
        /// </summary>
        public String Database
        {
            [DebuggerStepThrough]
            get { return _Database; }
            set
            {
                if (_Database != value)
                {
                    _Database = value;
                    OnPropertyChanged("Database");
                }
            }
        }

        /// <summary>
        /// A server, and a user name unless Windows authentication is used.
        /// </summary>
        public virtual Boolean IsValidState => !string.IsNullOrEmpty(_Server) && (_UseWindowsAuthentication || !string.IsNullOrEmpty(_Username));

        public SqlImplementation Implementation => SqlImplementation.TSql;

        public ILanguageService LanguageService => TsqlLanguageService.Current;

        #endregion //Properties

        #region Connection Strings

        private SqlConnectionStringBuilder CreateConnectionStringBuilder()
        {
            SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder();
            // SqlConnectionStringBuilder rejects null values, so nulls are replaced with empty
            // strings here and for the login below.
            builder.DataSource = _Server ?? string.Empty;
            // Said outright: SMO's Microsoft.Data.SqlClient, handed this string, encrypts by default;
            // System.Data.SqlClient, which this code was written for, does not.
            builder.Encrypt = false;
            if (!string.IsNullOrEmpty(Database))
            {
                builder.InitialCatalog = Database;
            }
            if (_UseWindowsAuthentication)
            {
                // With integrated security the user name and password are left out of the string.
                builder.IntegratedSecurity = true;
            }
            else
            {
                builder.UserID = _Username ?? string.Empty;
                builder.Password = _Password ?? string.Empty;
            }
            // The field defaults to false, so pooling is off unless ConnectionPooling was set.
            builder.Pooling = _ConnectionPooling;
            return builder;
        }

        /// <summary>
        /// A new builder is made on each read, so the string follows the current property values.
        /// </summary>
        public string ADONETConnectionString => CreateConnectionStringBuilder().ConnectionString;

        public string ADONETDTCSafeConnectionString
        {
            get
            {
                SqlConnectionStringBuilder builder = CreateConnectionStringBuilder();
                // With Enlist set to false, the connection stays out of any ambient
                // System.Transactions transaction when it opens.
                builder.Enlist = false;
                return builder.ConnectionString;
            }
        }

        public string LegacyADODBConnectionString
        {
            get
            {
                // This string is built by hand for the SQLOLEDB provider and carries no Encrypt or
                // Pooling setting.
                string connectionString = String.Format("Provider=SQLOLEDB;Data Source={0};", _Server);
                if (!string.IsNullOrEmpty(Database))
                {
                    connectionString += String.Format("Initial Catalog={0};", Database);
                }
                if (_UseWindowsAuthentication)
                {
                    connectionString += "Integrated Security=SSPI;";
                }
                else
                {
                    // A null user name or password is written as empty, since String.Format prints
                    // null as nothing.
                    connectionString += String.Format("User ID={0};Password={1};", _Username, _Password);
                }
                return connectionString;
            }
        }

        #endregion //Connection Strings

        #region IDBConnectionProvider Methods

        public DbConnection CreateConnection()
        {
            // The parameterless form uses the plain ADO.NET string, which enlists in an ambient
            // transaction.
            return CreateConnection(false);
        }

        public DbConnection CreateConnection(ConnectionString conStringType)
        {
            switch (conStringType)
            {
                case ConnectionString.ADONET:
                    return new SqlConnection(ADONETConnectionString);

                case ConnectionString.ADONETDTCSafe:
                    return new SqlConnection(ADONETDTCSafeConnectionString);

                case ConnectionString.LegacyADODB:
                    // The LegacyADODB string names an OLE DB provider, which SqlConnection does
                    // not accept.
                    throw new NotSupportedException("An ADODB connection string can not open an ADO.NET connection.");

                default:
                    throw new ArgumentOutOfRangeException("conStringType", conStringType, null);
            }
        }

        public DbConnection CreateConnection(bool dtcSafeConnection)
        {
            return new SqlConnection(dtcSafeConnection ? ADONETDTCSafeConnectionString : ADONETConnectionString);
        }

        public DbDataAdapter CreateDataAdapter()
        {
            return new SqlDataAdapter();
        }

        public DbDataAdapter CreateDataAdapter(DbCommand selectCommand)
        {
            // A null selectCommand also fails this check and gets the same ArgumentException.
            if (!(selectCommand is SqlCommand))
            {
                throw new ArgumentException("Specified selectCommand isn't a SqlCommand.");
            }
            return new SqlDataAdapter((SqlCommand)selectCommand);
        }

        public void ClearAllPools()
        {
            // This clears the pools of every SqlConnection in the process, not only those for this
            // server.
            SqlConnection.ClearAllPools();
        }

        public virtual IDBConnectionProvider Clone(string server)
        {
            // Clones made by this base type drop Database and ConnectionPooling.
            // SqlDBConnectionInfo overrides these methods to keep them.
            return new SqlServerConnectionInfo(server);
        }

        public virtual IDBConnectionProvider Clone(string server, string username, string password)
        {
            return new SqlServerConnectionInfo(server, username, password);
        }

        public virtual IDBConnectionProvider Clone(string server, string database, string username, string password)
        {
            // A SqlDBConnectionInfo is returned because a database is given. Its pooling is off.
            return new SqlDBConnectionInfo(server, database, username, password);
        }

        public virtual object Clone()
        {
            // The server-only constructor chooses Windows authentication, and CopyCredentials then
            // restores this object's login.
            SqlServerConnectionInfo clone = new SqlServerConnectionInfo(_Server);
            clone.Database = _Database;
            clone.ConnectionPooling = _ConnectionPooling;
            clone.CopyCredentials(this);
            return clone;
        }

        #endregion //IDBConnectionProvider Methods

        #region Methods

        /// <summary>
        /// Takes the login (user, password, authentication kind) of another connection; the server
        /// and database stay.
        /// </summary>
        public void CopyCredentials(SqlServerConnectionInfo source)
        {
            // UseWindowsAuthentication is copied as it stands, not derived again from Username.
            Username = source.Username;
            Password = source.Password;
            UseWindowsAuthentication = source.UseWindowsAuthentication;
        }

        /// <summary>
        /// Opens and closes a connection; false when it can not be opened.
        /// </summary>
        public bool TestConnection()
        {
            try
            {
                // The connection for the test is made without enlisting, so it does not join any
                // ambient transaction.
                using (DbConnection connection = CreateConnection(true))
                {
                    connection.Open();
                    connection.Close();
                }
                return true;
            }
            catch (Exception ex)
            {
                // ToString gives the server, database and user, but never the password.
                Trace.WriteLine("Connection test failed (" + this + "): " + ex.Message, typeof(SqlServerConnectionInfo).Name);
                return false;
            }
        }

        public BindingList<string> ListDatabases()
        {
            return SMO.ListAvailableDatabasesForSqlServer(this);
        }

        public BindingList<string> ListDatabases(Predicate<string> isValidDB)
        {
            return SMO.ListAvailableDatabasesForSqlServer(this, isValidDB);
        }

        /// <summary>
        /// Finds a login that administers the server: Windows authentication first, then, when
        /// allowCreate is set, SA (or equivalent) credentials asked of the user through
        /// UIHelper.CredentialHelper on the given context, until they connect or the user cancels.
        /// Returns null when no administering login was found.
        /// </summary>
        public static SqlServerConnectionInfo GetAdminCredentials(string server, SynchronizationContext context, bool allowCreate)
        {
            SqlServerConnectionInfo connectionInfo = new SqlServerConnectionInfo(server);
            // Windows authentication is tried first, with the identity of the current process.
            if (connectionInfo.TestConnection())
            {
                return connectionInfo;
            }
            if (!allowCreate)
            {
                return null;
            }

            // The prompt starts with the user name sa and an empty password. The helper may change
            // both through ref.
            string username = "sa";
            string password = string.Empty;
            // This loops until a login connects or GetCredentials returns false. After a failed
            // try, the prompt shows the last values entered.
            while (UIHelper.CredentialHelper.GetCredentials(ref username, ref password, context, "In order to continue please provide SA or equivalent credentials for connecting to " + server))
            {
                connectionInfo = new SqlServerConnectionInfo(server, username, password);
                if (connectionInfo.TestConnection())
                {
                    return connectionInfo;
                }
            }
            return null;
        }

        public override string ToString()
        {
            // The password is left out of this text, which also goes into trace output.
            return string.Format("Server: {0}, Database: {1}, User: {2}", _Server, Database, _UseWindowsAuthentication ? "(Windows)" : _Username);
        }

        #endregion //Methods

        #region INotifyPropertyChanged

        /// <summary>
        /// The attribute applies to the event's backing field, so handlers are not serialized with
        /// the object.
        /// </summary>
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            // A local copy is taken so that a handler removed between the check and the call
            // cannot leave a null to invoke.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion //INotifyPropertyChanged
    }
}
