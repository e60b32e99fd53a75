/*
 * Describes one SQLite database file and creates Microsoft.Data.Sqlite connections for it. The
 * constructors check the path and timeout, then store them along with the password and two flags.
 * The public setters change those values and raise PropertyChanged, but only when a value actually
 * differs. Connection strings are rebuilt from the current path and password each time they are
 * read, so a later change affects only connections created afterwards. Equals, GetHashCode and the
 * == operators compare all five stored settings, matching path and password case-insensitively,
 * and Clone copies the same five settings into a new instance.
 */
#region Using Directives

using System;
using System.ComponentModel;
using System.Data.Common;
using System.Diagnostics;
using System.IO;
using DALRINOR.Common.DB.PCL;
using Microsoft.Data.Sqlite;

#endregion //Using Directives

namespace DALRINOR.Entity.Storage.SQLite
{
    /// <summary>
    /// SQLiteConnectionInfo
    /// </summary>
    public class SQLiteConnectionInfo : INotifyPropertyChanged, IDBConnectionProvider, ICloneable, IEquatable<SQLiteConnectionInfo>
    {
        #region Constructor (s)

        /// <summary>
        /// Initializes a new instance of the SQLiteConnectionInfo class.
        /// </summary>
        /// <param name="databaseFile">Name of the database file.</param>
        public SQLiteConnectionInfo(string databaseFile)
            : this(databaseFile, string.Empty)
        {
        }

        private int _DefaultCommandTimeout = DEFAULT_COMMAND_TIMEOUT;

        /// <summary>
        /// Initializes a new instance of the SQLiteConnectionInfo class.
        /// </summary>
        /// <param name="databaseFile">Name of the database file.</param>
        /// <param name="password">The password.</param>
        public SQLiteConnectionInfo(string databaseFile, string password)
            : this(databaseFile, password, false, DEFAULT_COMMAND_TIMEOUT, true)
        {
        }

        private bool _FailConnectionIfMissing = true;

        /// <summary>
        /// Initializes a new instance of the SQLiteConnectionInfo class.
        /// </summary>
        /// <param name="databaseFile">Name of the database file.</param>
        /// <param name="password">The password.</param>
        /// <param name="connectionPooling">if set to <c>true</c> [connection pooling].</param>
        /// <param name="defaultCommandTimeout">The default command timeout.</param>
        /// <param name="failConnectionIfMissing">if set to <c>true</c>, the SQLite connection will fail if the specified file does not exist.</param>
        /// <exception cref="System.ArgumentNullException">databaseFile is required</exception>
        /// <exception cref="System.ArgumentOutOfRangeException">defaultCommandTimout must be &gt; 0</exception>
        public SQLiteConnectionInfo(string databaseFile, string password, bool connectionPooling, int defaultCommandTimeout, bool failConnectionIfMissing)
        {
            // The two shorter constructors chain into this one, so every instance passes these
            // checks. The one-argument form ends up with an empty password, pooling false, timeout
            // 30 and failConnectionIfMissing true. IsNullOrEmpty rejects "" as well as null, and a
            // timeout of 0 or below is rejected before any field is assigned.
            if (string.IsNullOrEmpty(databaseFile))
            {
                throw new ArgumentNullException("databaseFile is required");
            }

            if (defaultCommandTimeout <= 0)
            {
                throw new ArgumentOutOfRangeException("defaultCommandTimout must be > 0");
            }

            _DatabaseFile = databaseFile;
            _Password = password;
            _ConnectionPooling = connectionPooling;
            _DefaultCommandTimeout = defaultCommandTimeout;
            _FailConnectionIfMissing = failConnectionIfMissing;
        }

        #endregion //Constructor (s)

        #region IDBConnectionProvider Properties

        public DbConnection CreateConnection()
        {
            // Delegates to the bool overload with false, so the result uses
            // ADONETConnectionString.
            return CreateConnection(false);
        }

        public DbConnection CreateConnection(ConnectionString conStringType)
        {
            // Each enum value maps to the connection-string property with the matching name. An
            // undefined value, such as one cast from an int, reaches the default branch and
            // throws.
            switch (conStringType)
            {
                case ConnectionString.LegacyADODB:
                    return new SqliteConnection(LegacyADODBConnectionString);

                case ConnectionString.ADONET:
                    return new SqliteConnection(ADONETConnectionString);

                case ConnectionString.ADONETDTCSafe:
                    return new SqliteConnection(ADONETDTCSafeConnectionString);

                default:
                    throw new ArgumentOutOfRangeException("conStringType", conStringType, null);
            }
        }

        /// <summary>
        ///     Gets something for database connections.
        /// </summary>
        public DbConnection CreateConnection(bool dtcSafeConnection)
        {
            // The flag is not consulted; every call builds the connection from
            // ADONETConnectionString.
            return new SqliteConnection(ADONETConnectionString);
        }

        /// <summary>
        ///     Gets the data adapter.
        /// </summary>
        public DbDataAdapter CreateDataAdapter()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        ///     Gets the data adapter.
        /// </summary>
        /// <param name="selectCommand">The select command.</param>
        public DbDataAdapter CreateDataAdapter(DbCommand selectCommand)
        {
            // The type check runs first, so a command from another provider throws
            // ArgumentException rather than NotImplementedException.
            if (!(selectCommand is SqliteCommand))
            {
                throw new ArgumentException("Specified selectCommand isn't a SQLiteCommand.");
            }
            throw new NotImplementedException();
        }

        public void CreateDatabaseFile()
        {
            //Check to see if the directory does not exist.
            string dir = Path.GetDirectoryName(_DatabaseFile);
            // Path.GetDirectoryName returns "" for a bare file name such as "data.db"; the empty
            // check skips directory creation in that case. CreateDirectory also creates any
            // missing parent folders.
            if (!string.IsNullOrEmpty(dir) && !Directory.Exists(dir))
            {
                Directory.CreateDirectory(dir);
            }
            //Check to see if the file exists and delete it first.
            if (File.Exists(_DatabaseFile))
            {
                // Any existing file is deleted, so calling this on a live database discards its
                // contents and leaves an empty file.
                File.Delete(_DatabaseFile);
            }
            //Then create the file initially.
            FileStream fs = File.Create(_DatabaseFile);
            // Closing releases the file handle right away, so SQLite can open the new zero-byte
            // file as an empty database.
            fs.Close();
        }

        public void ClearAllPools()
        {
        }

        public string ADONETConnectionString
        {
            [DebuggerStepThrough]
            get
            {
                // Example: file "data.db" with no password gives "Data
                // Source=data.db;Mode=ReadWriteCreate;Cache=Shared;". ReadWriteCreate lets SQLite
                // create the file if it is missing. Cache=Shared lets connections in the process
                // share one cache.
                string connectionString = String.Format("Data Source={0};Mode=ReadWriteCreate;Cache=Shared;", _DatabaseFile);

                // A null or empty password adds no keyword. Otherwise "Password=secret;" is
                // appended after the trailing semicolon of the base string.
                if (!string.IsNullOrEmpty(_Password))
                {
                    connectionString += String.Format("Password={0};", _Password);
                }

                return connectionString;
            }
        }

        public string ADONETDTCSafeConnectionString
        {
            get
            {
                string connectionString = ADONETConnectionString;
                // The provider accepts no Enlist keyword, so the base string is used as is.
                return connectionString;
            }
        }

        public string LegacyADODBConnectionString
        {
            get { throw new NotImplementedException("If you need an ADODB SQLite connection string, you code it!"); }
        }

        public SqlImplementation Implementation => SqlImplementation.SQLite;

        private Boolean _ConnectionPooling;

        public Boolean ConnectionPooling
        {
            [DebuggerStepThrough]
            get
            {
                return _ConnectionPooling;
            }
            set
            {
                // The guard stops repeated assignments of the same value from raising
                // PropertyChanged.
                if (_ConnectionPooling != value)
                {
                    _ConnectionPooling = value;
                    OnPropertyChanged("ConnectionPooling");
                }
            }
        }

        /// <summary>
        /// Checked against the file system on every read, so it becomes true once
        /// CreateDatabaseFile has run, even if nothing has connected yet.
        /// </summary>
        public Boolean DatabaseExists => File.Exists(_DatabaseFile);

        private String _DatabaseFile;

        public String DatabaseFile
        {
            [DebuggerStepThrough]
            get
            {
                return _DatabaseFile;
            }
            set
            {
                // String != is ordinal and case-sensitive. Changing only the letter case raises
                // PropertyChanged, even though Equals still treats the old and new paths as equal.
                if (_DatabaseFile != value)
                {
                    _DatabaseFile = value;
                    OnPropertyChanged("DatabaseFile");
                }
            }
        }

        /// <summary>
        /// Reads through the DatabaseFile property, so Clone() copies the current path.
        /// </summary>
        public String Database => DatabaseFile;

        public string Username { get; private set; }

        public IDBConnectionProvider Clone(string server)
        {
            // The server argument is used as the database file path. The remaining settings come
            // from the constructor defaults, not from this instance.
            return new SQLiteConnectionInfo(server);
        }

        public IDBConnectionProvider Clone(string server, string username, string password)
        {
            // Only the password is carried over; the path comes from server, and pooling, timeout
            // and the missing-file flag take the defaults.
            return new SQLiteConnectionInfo(server, password);
        }

        public IDBConnectionProvider Clone(string server, string database, string username, string password)
        {
            return new SQLiteConnectionInfo(server, password);
        }

        public ILanguageService LanguageService => SQLiteLanguageService.Current;

        /// <summary>
        /// DefaultValue only informs designers and serializers; the actual starting value comes
        /// from the constructor argument.
        /// </summary>
        [DefaultValue(DEFAULT_COMMAND_TIMEOUT)]
        public Int32 DefaultCommandTimeout
        {
            [DebuggerStepThrough]
            get
            {
                return _DefaultCommandTimeout;
            }
            set
            {
                if (_DefaultCommandTimeout != value)
                {
                    _DefaultCommandTimeout = value;
                    OnPropertyChanged("DefaultCommandTimeout");
                }
            }
        }

        [DefaultValue(true)]
        public Boolean FailConnectionIfMissing
        {
            [DebuggerStepThrough]
            get
            {
                return _FailConnectionIfMissing;
            }
            set
            {
                if (_FailConnectionIfMissing != value)
                {
                    _FailConnectionIfMissing = value;
                    OnPropertyChanged("FailConnectionIfMissing");
                }
            }
        }

        /// <summary>
        /// Passed as the first argument to ReversableEncrypt whenever PasswordEncrypted is read.
        /// </summary>
        private const string NO_USER_REQUIRED = "LDCUser";

        private const int DEFAULT_COMMAND_TIMEOUT = 30;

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

        public String PasswordEncrypted
        {
            [DebuggerStepThrough]
            get
            {
                // A null or empty password yields "" without calling the encryption routine.
                if (string.IsNullOrEmpty(_Password))
                {
                    return string.Empty;
                }

                // Computed on every read from the current password; nothing is cached.
                return DALRINOR.Common.PCL.Security.Security.ReversableEncrypt(NO_USER_REQUIRED, _Password);
            }
        }

        public String Server => string.Empty; //For SQLServer, might include DataSource - Server\Database format

        #endregion //IDBConnectionProvider Properties

        #region INotifyPropertyChanged

        /// <summary>
        /// Keeps the delegate list out of binary serialization, so subscribers are not stored with
        /// the object.
        /// </summary>
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            // Copying to a local first means that if the last handler unsubscribes between the
            // null check and the call, the call still goes to the copied delegate, not to null.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Forwards to the public event, so subscribing through the interface or the class adds to
        /// the same handler list.
        /// </summary>
        event PropertyChangedEventHandler INotifyPropertyChanged.PropertyChanged
        {
            [DebuggerStepThrough]
            add { PropertyChanged += value; }
            [DebuggerStepThrough]
            remove { PropertyChanged -= value; }
        }

        #endregion //INotifyPropertyChanged

        #region IEquatable Overrides

        public override bool Equals(Object obj)
        {
            // Any object that is not a SQLiteConnectionInfo becomes null through the as cast, and
            // the typed overload then returns false.
            return Equals(obj as SQLiteConnectionInfo);
        }

        public bool Equals(SQLiteConnectionInfo other)
        {
            // The cast to Object forces a reference null check; without it the overloaded == would
            // call back into Equals and recurse.
            if ((Object)other == null)
            {
                return false;
            }

            // Example: "C:\Db.sqlite" and "c:\db.SQLITE" with equal passwords, flags and timeout
            // compare equal. A timeout of 30 against 60 does not.
            return
            (
                string.Equals(_DatabaseFile, other._DatabaseFile, StringComparison.OrdinalIgnoreCase)
                    && string.Equals(_Password, other._Password, StringComparison.OrdinalIgnoreCase)
                    && _FailConnectionIfMissing.Equals(other._FailConnectionIfMissing)
                    && _ConnectionPooling.Equals(other._ConnectionPooling)
                    && _DefaultCommandTimeout.Equals(other._DefaultCommandTimeout)
            );
        }

        public override int GetHashCode()
        {
            // unchecked lets the repeated multiplication by 31 wrap around on overflow instead of
            // throwing in a checked build.
            unchecked
            {
                // The path and password are hashed with the same case-insensitive comparer Equals
                // uses, so instances that compare equal always get the same hash. A null path or
                // password contributes 0.
                int hash = _DatabaseFile == null ? 0 : StringComparer.OrdinalIgnoreCase.GetHashCode(_DatabaseFile);
                hash = hash * 31 + (_Password == null ? 0 : StringComparer.OrdinalIgnoreCase.GetHashCode(_Password));
                hash = hash * 31 + _FailConnectionIfMissing.GetHashCode();
                hash = hash * 31 + _ConnectionPooling.GetHashCode();
                hash = hash * 31 + _DefaultCommandTimeout.GetHashCode();
                return hash;
            }
        }

        #endregion //IEquatable Overrides

        #region Overrides

        public override string ToString()
        {
            return string.Format("DB File: {0}, Pwd:", _DatabaseFile);
        }

        public object Clone()
        {
            // Builds a new instance from the current values, so it passes the constructor checks
            // again. PropertyChanged subscribers are not carried over.
            return new SQLiteConnectionInfo(Database, Password, ConnectionPooling, DefaultCommandTimeout, FailConnectionIfMissing);
        }

        #endregion //Overrides

        #region Static Methods

        public static Boolean operator ==(SQLiteConnectionInfo lhs, SQLiteConnectionInfo rhs)
        {
            // If lhs is non-null, Equals handles a null rhs by returning false. Otherwise the
            // result is true only when both sides are null.
            if ((Object)lhs != null)
            {
                return lhs.Equals(rhs);
            }

            return ((Object)rhs == null);
        }

        public static Boolean operator !=(SQLiteConnectionInfo lhs, SQLiteConnectionInfo rhs)
        {
            // Defined through == so the two operators cannot disagree.
            return !(lhs == rhs);
        }

        #endregion //Static Methods
    }
}
