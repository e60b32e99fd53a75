using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Data;
using System.Data.SqlClient;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using DALRINOR.Common.DB.PCL;
using DALRINOR.Common.Extensions.PCL;
using DALRINOR.Common.PCL;
using DALRINOR.Entity.Storage.TSQL;
using DALRINOR.Entity.Store;
using DALRINOR.Entity.View.Core;
using Microsoft.SqlServer.Management.Common;
using Microsoft.SqlServer.Management.Sdk.Sfc;
using Microsoft.SqlServer.Management.Smo;
using Microsoft.Win32;
using Diagnostics = System.Diagnostics.Trace;

namespace DALRINOR.Entity.Storage.TSQL
{
    /// <summary>
    /// The DALRINOR SMO class is the class that enables interactions with the SQL server.
    /// </summary>
    [ClassInterface(ClassInterfaceType.None)]
    [Guid("74201338-6927-421d-A095-3BE4FD1EF0B4")]
    [ProgId("VELVATEC.Common.SMO")]
    [ComVisible(true)]
    public class SMO : ISMO
    {
        #region Fields

        /// <summary>
        /// String used to define the Browse For Servers value
        /// </summary>
        public static readonly string BROWSE_FOR_SERVERS = "<browse for servers>";

        #endregion

        #region Methods

        #region Database Roles
        /// <summary>
        /// This will add the provided user to the provided database role on the provided database
        /// </summary>
        /// <param name="server">Server containing the database</param>
        /// <param name="database">Database containing the role</param>
        /// <param name="username">user name</param>
        /// <param name="role">role name</param>
        public static void AddUserToDatabaseRole(string server, string database, string username, string role)
        {
            // Empty credentials lead to Windows authentication further down the call chain.
            SMO.AddUserToDatabaseRole(server, database, string.Empty, string.Empty, username, role);
        }

        /// <summary>
        /// This will add the provided user to the provided database role on the provided database
        /// </summary>
        /// <param name="server">Server containing the database</param>
        /// <param name="database">Database containing the role</param>
        /// <param name="username">user name</param>
        /// <param name="role">role name</param>
        public static void AddUserToDatabaseRole(string server, string database, string username, DBRoles role)
        {
            SMO.AddUserToDatabaseRole(server, database, string.Empty, string.Empty, username, role.ToString());
        }

        /// <summary>
        /// This will add the provided user to the provided database role on the provided database
        /// </summary>
        /// <param name="server">Server containing the database</param>
        /// <param name="database">Database containing the role</param>
        /// <param name="saPassword">sa passwordrd</param>
        /// <param name="username">user name</param>
        /// <param name="role">role name</param>
        public static void AddUserToDatabaseRole(string server, string database, string saPassword, string username, string role)
        {
            // This overload always connects as "sa" with the supplied password.
            SMO.AddUserToDatabaseRole(server, database, "sa", saPassword, username, role);
        }

        /// <summary>
        /// This will add the provided user to the provided database role on the provided database
        /// </summary>
        /// <param name="server">Server containing the database</param>
        /// <param name="database">Database containing the role</param>
        /// <param name="saPassword">sa passwordrd</param>
        /// <param name="username">user name</param>
        /// <param name="role">role name</param>
        public static void AddUserToDatabaseRole(string server, string database, string saPassword, string username, DBRoles role)
        {
            SMO.AddUserToDatabaseRole(server, database, "sa", saPassword, username, role.ToString());
        }

        /// <summary>
        /// This will add the provided user to the provided database role on the provided database using a user other than sa to connect to the server
        /// </summary>
        /// <param name="server">Server containing the database</param>
        /// <param name="database">Database containing the role</param>
        /// <param name="adminUsername">sa passwordrd</param>
        /// <param name="adminPassword">admin passwordrd</param>
        /// <param name="username">user name</param>
        /// <param name="role">role name</param>
        public static void AddUserToDatabaseRole(string server, string database, string adminUsername, string adminPassword, string username, string role)
        {
            SMO.AddUserToDatabaseRole(SMO.GetSMOServer(server, adminUsername, adminPassword), database, username, role);
        }

        /// <summary>
        /// This will add the provided user to the provided database role on the provided database using a user other than sa to connect to the server
        /// </summary>
        /// <param name="server">Server containing the database</param>
        /// <param name="database">Database containing the role</param>
        /// <param name="adminUsername">sa passwordrd</param>
        /// <param name="adminPassword">admin passwordrd</param>
        /// <param name="username">user name</param>
        /// <param name="role">role name</param>
        public static void AddUserToDatabaseRole(string server, string database, string adminUsername, string adminPassword, string username, DBRoles role)
        {
            SMO.AddUserToDatabaseRole(SMO.GetSMOServer(server, adminUsername, adminPassword), database, username, role.ToString());
        }

        /// <summary>
        /// This will add the provided user to the provided database role on the provided database
        /// </summary>
        /// <param name="smoServer">Server containing the database</param>
        /// <param name="database">Database containing the role</param>
        /// <param name="username">user name</param>
        /// <param name="role">role name</param>
        public static void AddUserToDatabaseRole(Server smoServer, string database, string username, string role)
        {
            if (smoServer == null)
            {
                throw new ArgumentNullException("smoServer");
            }
            if (String.IsNullOrEmpty(database))
            {
                throw new ArgumentNullException("database");
            }
            if (String.IsNullOrEmpty(username))
            {
                throw new ArgumentNullException("username");
            }
            if (String.IsNullOrEmpty(role))
            {
                throw new ArgumentNullException("role");
            }

            // The login is checked at server level and the user at database level. Both must
            // exist, because this method only adds a role membership.
            if (!smoServer.Logins.Contains(username))
            {
                throw new ArgumentException("Specified login ('" + username + "') not found on '" + smoServer.Name + "'");
            }

            if (!smoServer.Databases.Contains(database))
            {
                throw new ArgumentException("Specified database ('" + database + "') not found on '" + smoServer.Name + "'");
            }

            Database db = smoServer.Databases[database];
            if (!db.Users.Contains(username))
            {
                throw new ArgumentException("Specified login ('" + username + "') is not bound to database '" + database + " ' on '" + smoServer.Name + "'");
            }

            if (!db.Roles.Contains(role))
            {
                throw new ArgumentException("Specified role ('" + role + "') not found in database '" + database + " ' on '" + smoServer.Name + "'");
            }


            User dbUser = db.Users[username];
            bool userIsInRole = false;
            // Role names are compared case-insensitively. If the user already holds the role,
            // nothing is changed and the method does not throw.
            foreach (string r in dbUser.EnumRoles())
            {
                userIsInRole = r.ToLower().Equals(role.ToLower());
                if (userIsInRole)
                {
                    break;
                }
            }
            if (!userIsInRole)
            {
                dbUser.AddToRole(role);
            }
        }

        #endregion

        #region Backup and Restore
        /// <summary>
        /// Create a backup of the provided database on the provided server and store in the specified file
        /// </summary>
        /// <param name="connectionInfo">Connection for the database</param>
        /// <param name="databaseName">Database to backup</param>
        /// <param name="backupFilename">file destination</param>
        /// <param name="backupName">backup name</param>
        /// <param name="backupDescription">backup description</param>
        public static void BackupDatabase(SqlServerConnectionInfo connectionInfo, string databaseName, string backupFilename, string backupName, string backupDescription)
        {
            if (connectionInfo == null)
            {
                throw new ArgumentNullException("connectionInfo");
            }
            if (String.IsNullOrEmpty(databaseName))
            {
                throw new ArgumentNullException("databaseName");
            }
            if (String.IsNullOrEmpty(backupFilename))
            {
                throw new ArgumentNullException("backupFilename");
            }

            Server server = null;
            if (connectionInfo.UseWindowsAuthentication)
            {
                server = SMO.GetSMOServer(connectionInfo.Server);
            }
            else
            {
                server = SMO.GetSMOServer(connectionInfo.Server, connectionInfo.Username, connectionInfo.Password);
            }

            SMO.BackupDatabase(server, databaseName, backupFilename, backupName, backupDescription);
        }

        /// <summary>
        /// Raised when percent complete has changed for a running operation
        /// </summary>
        public static event SMO.BackupProgress BackupProgressChanged;

        /// <summary>
        /// Create a backup of the provided database on the provided server and store in the specified file
        /// </summary>
        /// <param name="server">Server instance containing the database</param>
        /// <param name="databaseName">Database to backup</param>
        /// <param name="backupFilename">file destination</param>
        /// <param name="backupName">backup name</param>
        /// <param name="backupDescription">backup description</param>
        public static void BackupDatabase(Server server, string databaseName, string backupFilename, string backupName, string backupDescription)
        {
            if (server == null)
            {
                throw new ArgumentNullException("server");
            }
            if (String.IsNullOrEmpty(databaseName))
            {
                throw new ArgumentNullException("databaseName");
            }
            if (String.IsNullOrEmpty(backupFilename))
            {
                throw new ArgumentNullException("backupFilename");
            }

            //If we can, shrink the transaction log prior to taking a backup
            try
            {
                //Determine the logical name of the transaction log
                Database currentDb = server.Databases[databaseName];
                // The log file is found by type rather than by name, because logical names differ
                // from one database to another. Type 1 marks the log file.
                string sql = "Declare @LogFileLogicalName sysname;\r\n "
                           + "select @LogFileLogicalName=Name from sys.database_files where Type=1;\r\n "
                           + "DBCC SHRINKFILE(@LogFileLogicalName,TRUNCATEONLY)";
                // The shrink runs inside the target database, because the query reads that
                // database's sys.database_files. Any failure is logged, and the backup still goes
                // ahead.
                currentDb.ExecuteNonQuery(sql);
            }
            catch (Exception ex)
            {
                //This is a nice-to-have, not a critical failure; log failure and move on.
                SMO.LastException = ex;
                Diagnostics.WriteLine("Swallowed exception (" + ex.GetType().Name + ") Shrinking the transaction log: " + ex.ToHumanReadableString(), typeof(SMO).Name);
            }

            //This should always get created
            Backup backupSql = new Backup();
            backupSql.Devices.AddDevice(backupFilename, DeviceType.File);
            backupSql.Database = databaseName;
            backupSql.Action = BackupActionType.Database;
            backupSql.BackupSetDescription = backupDescription;
            backupSql.BackupSetName = backupName;
            backupSql.Incremental = false;
            // TruncateOnly is passed as the log truncation option for this full backup.
            backupSql.LogTruncation = BackupTruncateLogType.TruncateOnly;
            // Initialize overwrites any backup sets already in the target file. The file then
            // holds only this backup, at position 1.
            backupSql.Initialize = true;

            //Attempt to create a compressed backup.  If we can't, don't sweat it and move on to creating a regular backup
            SqlServerVersion serverVersion = SMO.GetServerVersion(server);

            //We can't compress SQL 2000 and 2005 backups.  Not supported
            if (serverVersion != SqlServerVersion.SQL2000 && serverVersion != SqlServerVersion.SQL2005)
            {
                //For editions of SQL Server that we can compress, compress!
                try
                {
                    Database currentDb = server.Databases[databaseName];
                    using (DataSet ds = currentDb.ExecuteWithResults("select SERVERPROPERTY('edition')"))
                    {
                        if (ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
                        {
                            string edition = ds.Tables[0].Rows[0][0].ToSafeString();
                            // The edition test ignores case. Express, Workgroup and Web editions,
                            // or an empty edition string, leave compression at its default
                            // setting.
                            if (edition.IsNullOrEmpty() == false &&
                                edition.ToLower().Contains("express") == false &&
                                edition.ToLower().Contains("workgroup") == false &&
                                edition.ToLower().Contains("web") == false)
                            {
                                backupSql.CompressionOption = BackupCompressionOptions.On;
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    //This is a nice-to-have, not a critical failure; log failure and move on.
                    SMO.LastException = ex;
                    Diagnostics.WriteLine("Swallowed exception (" + ex.GetType().Name + ") Setting Backup Compression on: " + ex.ToHumanReadableString(), typeof(SMO).Name);
                }
            }

            try
            {
                //Perform the backup
                backupSql.PercentComplete += new PercentCompleteEventHandler(Backup_PercentComplete);
                // A statement timeout of 0 means no timeout, so a long backup is not cut off by
                // the default command timeout. The setting stays on the server's connection after
                // this method returns.
                server.ConnectionContext.StatementTimeout = 0;
                backupSql.SqlBackup(server);


                //Try to create a file backup device (there's no good reason this would fail, provided that
                // there were no problems backing up the database)
                BackupDatabase_CreateDevice(backupSql, server, backupFilename);
            }
            catch (Exception ex)
            {
                //If we got here, SQL might have refused a compressed backup:
                // in some SQL Server editions compressed backups are not available.
                if (ex.InnerException != null && ex.InnerException.Message.ToSafeString().ToLower().Contains("backup database with compression"))
                {
                    backupSql.CompressionOption = BackupCompressionOptions.Off;
                    // This retry is not protected by a try, so a failure on the uncompressed
                    // attempt reaches the caller directly.
                    backupSql.SqlBackup(server);

                    BackupDatabase_CreateDevice(backupSql, server, backupFilename);
                }
                else
                {
                    throw new Exception("Your backup was unsuccessful--there was an exception creating the backup device on the server.", ex);
                }
            }
            finally
            {
                // Handlers are compared by target method, so removing a new delegate instance
                // detaches the one added above.
                backupSql.PercentComplete -= new PercentCompleteEventHandler(Backup_PercentComplete);
            }
        }

        private static void BackupDatabase_CreateDevice(Backup backup, Server server, string backupFilename)
        {
            //Try to create a backup device for the backup
            try
            {
                // The device is named after the file name without its folder. Two backups with the
                // same file name in different folders therefore map to the same device name.
                string shortName = Path.GetFileName(backupFilename);
                BackupDevice device = new BackupDevice(server, shortName);
                device.BackupDeviceType = BackupDeviceType.Disk;
                device.PhysicalLocation = backupFilename;

                // Initialize(true) formats the device media. Because this is the file the backup
                // just wrote, the order of these steps matters to the backup's contents.
                device.Initialize(true);
                // An existing device with the same name is dropped before the new device is
                // created, so it is replaced rather than causing a duplicate-name error.
                if (server.BackupDevices.Contains(shortName))
                {
                    BackupDevice existing = server.BackupDevices[shortName];
                    existing.Drop();
                }
                device.Create();
            }
            catch (Exception ex)
            {
                //This is a nice-to-have, not a critical failure; log failure and move on.
                SMO.LastException = ex;
                Diagnostics.WriteLine("Swallowed exception (" + ex.GetType().Name + ") creating a backup device: " + ex.ToHumanReadableString(), typeof(SMO).Name);
            }
        }

        private static void Backup_PercentComplete(object sender, PercentCompleteEventArgs e)
        {
            // The handler is copied to a local variable first, so it cannot be removed between the
            // null check and the call.
            SMO.BackupProgress handler = SMO.BackupProgressChanged;
            if (handler != null)
            {
                handler(e.Percent);
            }
        }

        /// <summary>
        /// Indicates if the named device exists on the server
        /// </summary>
        /// <param name="connectionInfo">The connection to use to check for the device</param>
        /// <param name="backupDeviceName">Name of the device</param>
        /// <returns>True if exists, false otherwise</returns>
        public static bool BackupDeviceExists(SqlServerConnectionInfo connectionInfo, string backupDeviceName)
        {
            if (connectionInfo == null)
            {
                throw new ArgumentNullException("connectionInfo");
            }

            Server server = null;
            if (connectionInfo.UseWindowsAuthentication)
            {
                server = SMO.GetSMOServer(connectionInfo.Server);
            }
            else
            {
                server = SMO.GetSMOServer(connectionInfo.Server, connectionInfo.Username, connectionInfo.Password);
            }
            return SMO.BackupDeviceExists(server, backupDeviceName);
        }

        /// <summary>
        /// Indicates if the named device exists on the server
        /// </summary>
        /// <param name="server">The connected server instance</param>
        /// <param name="backupDeviceName">Name of the device</param>
        /// <returns>True if exists, false otherwise</returns>
        public static bool BackupDeviceExists(Server server, string backupDeviceName)
        {
            if (server == null)
            {
                throw new ArgumentNullException("server");
            }

            return server.BackupDevices.Contains(backupDeviceName);
        }

        /// <summary>
        /// Binds a server login to a database's users - it's best that the named login not already exist as a database user,
        /// as the previous user will remain in the databse but be detached from its login and won't be able to access the 
        /// database.
        /// </summary>
        /// <param name="server">Server containing the database</param>
        /// <param name="serverLogin">Server login to bind</param>
        /// <param name="database">Database to bind to</param>
        public static void BindLogin(string server, string serverLogin, string database)
        {
            SMO.BindLogin(server, serverLogin, String.Empty, String.Empty, database);
        }

        /// <summary>
        /// Binds a server login to a database's users - it's best that the named login not already exist as a database user,
        /// as the previous user will remain in the databse but be detached from its login and won't be able to access the 
        /// database.
        /// </summary>
        /// <param name="server">Server containing the database</param>
        /// <param name="serverLogin">Server login to bind</param>
        /// <param name="saPassword">Admin password</param>
        /// <param name="database">Database to bind to</param>
        public static void BindLogin(string server, string serverLogin, string saPassword, string database)
        {
            SMO.BindLogin(server, serverLogin, "sa", saPassword, database);
        }

        /// <summary>
        /// Binds a server login to a database's users - it's best that the named login not already exist as a database user,
        /// as the previous user will remain in the databse but be detached from its login and won't be able to access the 
        /// database.
        /// </summary>
        /// <param name="server">Server containing the database</param>
        /// <param name="serverLogin">Server login to bind</param>
        /// <param name="adminUsername">Admin username</param>
        /// <param name="adminPassword">Admin password</param>
        /// <param name="database">Database to bind to</param>
        public static void BindLogin(string server, string serverLogin, string adminUsername, string adminPassword, string database)
        {
            SMO.BindLogin(SMO.GetSMOServer(server, adminUsername, adminPassword), serverLogin, database);
        }

        /// <summary>
        /// Binds a server login to a database's users - it's best that the named login not already exist as a database user,
        /// as the previous user will remain in the databse but be detached from its login and won't be able to access the 
        /// database.
        /// </summary>
        /// <param name="smoServer">Server instance containing the database</param>
        /// <param name="serverLogin">Server login to bind</param>
        /// <param name="database">Database to bind to</param>
        public static void BindLogin(Server smoServer, string serverLogin, string database)
        {
            if (smoServer == null)
            {
                throw new ArgumentNullException("smoServer");
            }
            if (String.IsNullOrEmpty(serverLogin))
            {
                throw new ArgumentNullException("serverLogin");
            }
            if (String.IsNullOrEmpty(database))
            {
                throw new ArgumentNullException("database");
            }

            if (!smoServer.Logins.Contains(serverLogin))
            {
                throw new ArgumentException("Specified login ('" + serverLogin + "') not found on '" + smoServer.Name + "'");
            }

            if (!smoServer.Databases.Contains(database))
            {
                throw new ArgumentException("Specified database ('" + database + "') not found on '" + smoServer.Name + "'");
            }

            Database db = smoServer.Databases[database];
            Login login = smoServer.Logins[serverLogin];
            // A missing user is created and mapped to the login of the same name.
            if (!db.Users.Contains(serverLogin))
            {
                User dbUser = new User(db, serverLogin);
                dbUser.Login = serverLogin;
                dbUser.Create();
            }
            else
            {
                User dbUser = db.Users[serverLogin];
                // An existing user with this name is accepted only if it is already mapped to this
                // login. A user mapped to a different login causes an exception, and the mapping
                // is not changed.
                if (dbUser.Login != serverLogin)
                {
                    throw new SmoException(String.Format("'{0}' is already bound to the '{1}' database, but it's bound to the '{2}' server-login.", serverLogin, database, dbUser.Login));
                }
            }
        }

        /// <summary>
        /// Sets the default schema for the provided user
        /// </summary>
        /// <param name="server">Server where database resides</param>
        /// <param name="user">Database user</param>
        /// <param name="database">Database</param>
        /// <param name="defaultSchema">New default schema</param>
        public static void ChangeUserDefaultSchema(string server, string user, string database, string defaultSchema)
        {
            SMO.ChangeUserDefaultSchema(server, String.Empty, String.Empty, user, database, defaultSchema);
        }

        /// <summary>
        /// Sets the default schema for the provided user
        /// </summary>
        /// <param name="server">Server where database resides</param>
        /// <param name="saPassword">Server administration password</param>
        /// <param name="user">Database user</param>
        /// <param name="database">Database</param>
        /// <param name="defaultSchema">New default schema</param>
        public static void ChangeUserDefaultSchema(string server, string saPassword, string user, string database, string defaultSchema)
        {
            SMO.ChangeUserDefaultSchema(server, "sa", saPassword, user, database, defaultSchema);
        }

        /// <summary>
        /// Sets the default schema for the provided user
        /// </summary>
        /// <param name="server">Server where database resides</param>
        /// <param name="adminUser">Server administration user</param>
        /// <param name="adminPassword">Server administration password</param>
        /// <param name="user">Database user</param>
        /// <param name="database">Database</param>
        /// <param name="defaultSchema">New default schema</param>
        public static void ChangeUserDefaultSchema(string server, string adminUser, string adminPassword, string user, string database, string defaultSchema)
        {
            SMO.ChangeUserDefaultSchema(SMO.GetSMOServer(server, adminUser, adminPassword), user, database, defaultSchema);
        }

        /// <summary>
        /// Sets the default schema for the provided user
        /// </summary>
        /// <param name="smoServer">Server where database resides</param>
        /// <param name="user">Database user</param>
        /// <param name="database">Database</param>
        /// <param name="defaultSchema">New default schema</param>
        public static void ChangeUserDefaultSchema(Server smoServer, string user, string database, string defaultSchema)
        {
            if (smoServer == null)
            {
                throw new ArgumentNullException("smoServer");
            }
            if (String.IsNullOrEmpty(user))
            {
                throw new ArgumentNullException("user");
            }
            if (String.IsNullOrEmpty(database))
            {
                throw new ArgumentNullException("database");
            }

            if (!smoServer.Databases.Contains(database))
            {
                throw new ArgumentException("Specified database ('" + database + "') not found on '" + smoServer.Name + "'");
            }

            Database db = smoServer.Databases[database];
            if (!db.Users.Contains(user))
            {
                throw new ArgumentException("Specified DB user ('" + user + "') not found in database '" + database + "'");
            }

            // A missing schema is created and owned by the user it is being made the default for.
            // An existing schema keeps its current owner.
            if (!db.Schemas.Contains(defaultSchema))
            {
                Schema schema = new Schema(db, defaultSchema);
                schema.Owner = user;
                schema.Create();
            }

            User dbUser = db.Users[user];
            dbUser.DefaultSchema = defaultSchema;
            // Alter writes the DefaultSchema change to the server. Setting the property alone only
            // changes the local object.
            dbUser.Alter();
        }

        /// <summary>
        /// Get the <see cref="SqlDbType"/> for a given type
        /// </summary>
        /// <param name="theType">The type to get the <see cref="SqlDbType"/> for</param>
        /// <returns>A <see cref="SqlDbType"/></returns>
        public static SqlDbType GetSqlDbType(Type theType)
        {
            // The DbType converter is used to parse the type's name into a DbType. A name it
            // cannot parse leaves the parameter's default type in place.
            SqlParameter p = new SqlParameter();
            System.ComponentModel.TypeConverter tc = System.ComponentModel.TypeDescriptor.GetConverter(p.DbType);
            if (tc.CanConvertFrom(theType))
            {
                p.DbType = (DbType)tc.ConvertFrom(theType.Name);
            }
            else
            {
                try
                {
                    p.DbType = (DbType)tc.ConvertFrom(theType.Name);
                }
                catch (Exception)
                {
                    //ignored
                }
            }

            return p.SqlDbType;
        }

        /// <summary>
        /// Converts a value to a <see cref="SqlDbCompatibilityLevel"/> if poossible, the value can be of 
        /// type string or int corresponding to a compatibility level.
        /// </summary>
        /// <param name="value">value to convert, the value can be of 
        /// type string or int corresponding to a compatibility level</param>
        /// <returns>An appropriate <see cref="SqlDbCompatibilityLevel"/></returns>
        public static SqlDbCompatibilityLevel ConvertValueToSqlDbCompatibilityLevel(object value)
        {
            // A null value, such as a missing header column, is mapped to 'unknown' and does not
            // throw.
            if (value == null)
            {
                return SqlDbCompatibilityLevel.unknown;
            }

            // Enum.Parse accepts either a member name or a numeric string such as "100". Text that
            // matches neither throws, and that exception reaches the caller.
            SqlDbCompatibilityLevel clevel = (SqlDbCompatibilityLevel)Enum.Parse(typeof(SqlDbCompatibilityLevel), value.ToString());

            // A numeric string with no matching member still parses to an undefined enum value.
            // This check maps that value to 'unknown'.
            if (!Enum.IsDefined(typeof(SqlDbCompatibilityLevel), clevel))
            {
                clevel = SqlDbCompatibilityLevel.unknown;
            }

            return clevel;
        }
        /// <summary>
        /// Creates the provided database on the provided SQL server instance using a specific connection
        /// </summary>
        /// <param name="connectionInfo">Connection that the server should use to operate against the database</param>
        /// <param name="database">database to create</param>
        public static void CreateDatabase(SqlServerConnectionInfo connectionInfo, string database)
        {
            SMO.CreateDatabase(SMO.GetSMOServer(connectionInfo), database);
        }

        /// <summary>
        /// Creates the provided database on the provided SQL server instance; uses the sa user and no password to connect
        /// </summary>
        /// <param name="server">Server on which to create the database</param>
        /// <param name="database">database to create</param>
        public static void CreateDatabase(string server, string database)
        {
            SMO.CreateDatabase(server, String.Empty, String.Empty, database);
        }

        /// <summary>
        /// Creates the provided database on the provided SQL server instance
        /// </summary>
        /// <param name="server">Server on which to create the database</param>
        /// <param name="saPassword">sa password for server</param>
        /// <param name="database">database to create</param>
        public static void CreateDatabase(string server, string saPassword, string database)
        {
            SMO.CreateDatabase(server, "sa", saPassword, database);
        }

        /// <summary>
        /// Creates the provided database on the provided SQL server instance using a user other than 'sa' to connect
        /// </summary>
        /// <param name="server">Server on which to create the database</param>
        /// <param name="username">user to log into the server as</param>
        /// <param name="password">password for the user</param>
        /// <param name="database">database to create</param>
        public static void CreateDatabase(string server, string username, string password, string database)
        {
            SMO.CreateDatabase(SMO.GetSMOServer(server, username, password), database);
        }

        /// <summary>
        /// Creates the provided database on the provided SQL server
        /// </summary>
        /// <param name="smoServer">Server on which to create the database</param>
        /// <param name="database">database to create</param>
        public static void CreateDatabase(Server smoServer, string database)
        {
            if (smoServer == null)
            {
                throw new ArgumentNullException("smoServer");
            }
            if (String.IsNullOrEmpty(database))
            {
                throw new ArgumentNullException("database");
            }

            // Creating a database that already exists throws rather than reusing the existing one.
            // RestoreDatabase checks Contains before calling this method.
            if (smoServer.Databases.Contains(database))
            {
                throw new ArgumentException("Specified database '" + database + "' already exists on the server '" + smoServer.Name + "'");
            }

            Database dbo = new Database(smoServer, database);
            // New databases always use the Simple recovery model.
            dbo.RecoveryModel = RecoveryModel.Simple;
            dbo.Create();
            // Refresh makes the new database visible to later Contains checks on the same server
            // object.
            smoServer.Refresh();
        }

        /// <summary>
        /// Creates a login on the provided server
        /// </summary>
        /// <param name="server">Server on which to create the login</param>
        /// <param name="username">username of the new login</param>
        /// <param name="password">password of the new login</param>
        public static void CreateServerLogin(string server, string username, string password)
        {
            SMO.CreateServerLogin(server, String.Empty, String.Empty, username, password);
        }

        /// <summary>
        /// Creates a login on the provided server using the provided 'sa' password
        /// </summary>
        /// <param name="server">Server on which to create the login</param>
        /// <param name="saPassword">sa password of the server</param>
        /// <param name="username">username of the new login</param>
        /// <param name="password">password of the new login</param>
        public static void CreateServerLogin(string server, string saPassword, string username, string password)
        {
            SMO.CreateServerLogin(server, "sa", saPassword, username, password);
        }

        /// <summary>
        /// Creates a login on the provided server using the provided non-'sa' username and password
        /// </summary>
        /// <param name="server">Server on which to create the login</param>
        /// <param name="adminUsername">username to log onto the server with</param>
        /// <param name="adminPassword">password of the admin username</param>
        /// <param name="username">username of the new login</param>
        /// <param name="password">password of the new login</param>
        public static void CreateServerLogin(string server, string adminUsername, string adminPassword, string username, string password)
        {
            SMO.CreateServerLogin(SMO.GetSMOServer(server, adminUsername, adminPassword), username, password);
        }

        /// <summary>
        /// Creates a login on the provided server
        /// </summary>
        /// <param name="smoServer">Server on which to create the login</param>
        /// <param name="username">username of the new login</param>
        /// <param name="password">password of the new login</param>
        public static void CreateServerLogin(Server smoServer, string username, string password)
        {
            if (smoServer == null)
            {
                throw new ArgumentNullException("smoServer");
            }
            if (String.IsNullOrEmpty(username))
            {
                throw new ArgumentNullException("username");
            }
            if (String.IsNullOrEmpty(password))
            {
                throw new ArgumentNullException("password");
            }

            // An existing login is left unchanged, including its password, and the method does not
            // throw in that case.
            if (!smoServer.Logins.Contains(username))
            {
                Login login = new Login(smoServer, username);
                login.LoginType = LoginType.SqlLogin;
                // Password expiration can only be set on major version 9 and later. Older servers
                // are given no expiration setting.
                if (smoServer.VersionMajor >= 9)
                {
                    login.PasswordExpirationEnabled = false;
                }
                login.Create(password);
            }

            smoServer.Refresh();
        }

        /// <summary>
        /// Checks to see if a database by the provided name exists on the provided connection's server
        /// </summary>
        /// <param name="connectionInfo">Server on which to create the database</param>
        /// <param name="database">database to check for</param>
        /// <returns>True if a databaase with the name exists on the server, false otherwise</returns>
        public static bool DatabaseExists(SqlServerConnectionInfo connectionInfo, string database)
        {
            if (connectionInfo.UseWindowsAuthentication)
            {
                return SMO.DatabaseExists(connectionInfo.Server, database);
            }
            else
            {
                return SMO.DatabaseExists(connectionInfo.Server, connectionInfo.Username, connectionInfo.Password, database);
            }
        }

        /// <summary>
        /// Checks to see if a database by the provided name exists on the provided server
        /// </summary>
        /// <param name="server">Server on which to create the database</param>
        /// <param name="database">database to check for</param>
        /// <returns>True if a databaase with the name exists on the server, false otherwise</returns>
        public static bool DatabaseExists(string server, string database)
        {
            return SMO.DatabaseExists(server, String.Empty, String.Empty, database);
        }

        /// <summary>
        /// Checks to see if a database by the provided name exists on the provided server
        /// </summary>
        /// <param name="server">Server on which to create the database</param>
        /// <param name="saPassword">sa password for server</param>
        /// <param name="database">database to check for</param>
        /// <returns>True if a databaase with the name exists on the server, false otherwise</returns>
        public static bool DatabaseExists(string server, string saPassword, string database)
        {
            return SMO.DatabaseExists(server, "sa", saPassword, database);
        }

        /// <summary>
        /// Checks to see if a database by the provided name exists on the provided server
        /// </summary>
        /// <param name="server">Server on which to create the database</param>
        /// <param name="adminUsername">Admin username</param>
        /// <param name="adminPassword">Admin password</param>
        /// <param name="database">database to check for</param>
        /// <returns>True if a databaase with the name exists on the server, false otherwise</returns>
        public static bool DatabaseExists(string server, string adminUsername, string adminPassword, string database)
        {
            return SMO.DatabaseExists(SMO.GetSMOServer(server, adminUsername, adminPassword), database);
        }

        /// <summary>
        /// Checks to see if a database by the provided name exists on the provided server
        /// </summary>
        /// <param name="smoServer">Server on which to create the database</param>
        /// <param name="database">database to check for</param>
        /// <returns>True if a databaase with the name exists on the server, false otherwise</returns>
        public static bool DatabaseExists(Server smoServer, string database)
        {
            if (smoServer == null)
            {
                throw new ArgumentNullException("smoServer");
            }
            if (database == String.Empty)
            {
                throw new ArgumentNullException("database");
            }

            return smoServer.Databases.Contains(database);
        }

        /// <summary>
        /// This will delete a backup device from a SQL server
        /// </summary>
        /// <param name="connectionInfo">Connection where the backup device is</param>
        /// <param name="backupName">name of the backup to be deleted</param>
        /// <returns>Returns if it was previously on the server and now has been deleted</returns>
        public static bool DeleteBackupDevice(SqlServerConnectionInfo connectionInfo, string backupName)
        {
            if (connectionInfo == null)
            {
                throw new ArgumentNullException("connectionInfo");
            }
            if (String.IsNullOrEmpty(backupName))
            {
                throw new ArgumentNullException("backupName");
            }

            Server server = null;
            if (connectionInfo.UseWindowsAuthentication)
            {
                server = SMO.GetSMOServer(connectionInfo.Server);
            }
            else
            {
                server = SMO.GetSMOServer(connectionInfo.Server, connectionInfo.Username, connectionInfo.Password);
            }

            return SMO.DeleteBackupDevice(server, backupName);
        }

        /// <summary>
        /// This will delete a backup device from a SQL server
        /// </summary>
        /// <param name="server">Server where the backup device is</param>
        /// <param name="backupName">name of the backup to be deleted</param>
        /// <returns>Returns if it was previously on the server and now has been deleted</returns>
        public static bool DeleteBackupDevice(Server server, string backupName)
        {
            if (server == null)
            {
                throw new ArgumentNullException("server");
            }
            if (String.IsNullOrEmpty(backupName))
            {
                throw new ArgumentNullException("backupName");
            }

            //Indicates if the device existed prior to attempting to delete (check in the case of filesystem only)

            bool deviceExisted = false;

            if (server.BackupDevices.Contains(backupName))
            {
                BackupDevice device = server.BackupDevices[backupName];
                string deviceLocation = device.PhysicalLocation;
                // PhysicalLocation is read before Drop, because the device object cannot supply it
                // afterwards.
                device.Drop();

                //Delete the backup from the file system only if the server is local AND the backup device is in
                // the device library (in either case, the files would now be dangling and waste space)
                if (SMO.SQLServerIsCurrentMachine(server))
                {
                    File.Delete(deviceLocation);
                }
                deviceExisted = true;
                // Refresh is called only when a device was actually removed.
                server.Refresh();
            }
            return deviceExisted;
        }

        /// <summary>
        /// Drops (deletes) the provided database from the provided SQL server instance
        /// </summary>
        /// <param name="connectionInfo">Connection that the server should use to operate against the database</param>
        /// <param name="database">database to create</param>
        public static void DropDatabase(SqlServerConnectionInfo connectionInfo, string database)
        {
            //Check for windows authentication
            if (connectionInfo.UseWindowsAuthentication)
            {
                SMO.DropDatabase(connectionInfo.Server, database);
            }
            else
            {
                SMO.DropDatabase(connectionInfo.Server, connectionInfo.Username, connectionInfo.Password, database);
            }
        }

        /// <summary>
        /// Drops (deletes) the provided database from the provided SQL server instance; uses the sa user and no password to connect
        /// </summary>
        /// <param name="server">Server on which to create the database</param>
        /// <param name="database">database to drop</param>
        public static void DropDatabase(string server, string database)
        {
            SMO.DropDatabase(server, String.Empty, String.Empty, database);
        }

        /// <summary>
        /// Drops (deletes) the provided database from the provided SQL server instance
        /// </summary>
        /// <param name="server">Server on which to create the database</param>
        /// <param name="saPassword">sa password for server</param>
        /// <param name="database">database to drop</param>
        public static void DropDatabase(string server, string saPassword, string database)
        {
            SMO.DropDatabase(server, "sa", saPassword, database);
        }

        /// <summary>
        /// Drops (deletes) the provided database from the provided SQL server instance using a user other than 'sa' to connect
        /// </summary>
        /// <param name="server">Server on which to create the database</param>
        /// <param name="adminUsername">user to log into the server as</param>
        /// <param name="adminPassword">password for the user</param>
        /// <param name="database">database to drop</param>
        public static void DropDatabase(string server, string adminUsername, string adminPassword, string database)
        {
            SMO.DropDatabase(SMO.GetSMOServer(server, adminUsername, adminPassword), database);
        }

        /// <summary>
        /// Drops (deletes) the provided database from the provided SQL server
        /// </summary>
        /// <param name="smoServer">Server on which to create the database</param>
        /// <param name="database">database to drop</param>
        public static void DropDatabase(Server smoServer, string database)
        {
            if (smoServer == null)
            {
                throw new ArgumentNullException("smoServer");
            }
            if (database == String.Empty)
            {
                throw new ArgumentNullException("database");
            }

            // Any ']' in the database name is doubled so the name cannot break out of the bracket
            // quoting. A null name is treated as an empty string when quoting.
            string quotedDatabase = (database ?? String.Empty).Replace("]", "]]");
            // Backup history is deleted before the drop, while the name still refers to an
            // existing database.
            smoServer.DeleteBackupHistory(database);
            try
            {
                // Single-user mode with immediate rollback disconnects every other session so that
                // the drop can go ahead. If this step fails, the drop is still attempted.
                smoServer.Databases["Master"].ExecuteNonQuery(String.Format("ALTER DATABASE [{0}] SET SINGLE_USER WITH ROLLBACK IMMEDIATE", quotedDatabase));
            }
            catch (Exception ex)
            {
                //This is a nice-to-have, not a critical failure; log failure and move on.
                SMO.LastException = ex;
                Diagnostics.WriteLine("Swallowed exception (" + ex.GetType().Name + ") Setting DB to Single User: " + ex.ToHumanReadableString(), typeof(SMO).Name);
            }
            // The drop runs from master, because the database being dropped cannot be the current
            // database of the connection.
            smoServer.Databases["Master"].ExecuteNonQuery(String.Format("DROP DATABASE [{0}]", quotedDatabase));
            smoServer.Refresh();
            // Pooled connections to the dropped database would otherwise fail the next time they
            // are used.
            SqlConnection.ClearAllPools();
        }

        /// <summary>
        /// Fills the the provided DataTable with information from the backupHeader
        /// </summary>
        /// <param name="backupHeader">Datatable reported from the ReadBackupHeader() method of the SMO.Restore object</param>
        /// <param name="physicalLocation">Filename where the backup is located</param>
        /// <param name="deviceName">Name of the device where the backup is located</param>
        /// <returns>A DataTable describing the backups</returns>
        private static DataTable FillBackupInfoDataTable(DataTable backupHeader, string physicalLocation, string deviceName)
        {
            return SMO.FillBackupInfoDataTable(backupHeader, physicalLocation, deviceName, null);
        }

        private static DataTable FillBackupInfoDataTable(DataTable backupHeader, string physicalLocation, string deviceName, Predicate<string> isValidDB)
        {
            DataTable fileInfo = SMO.GetBackupFileInfoDataTable();
            foreach (DataRow row in backupHeader.Rows)
            {
                string dbName = row["DatabaseName"].ToString();
                if (isValidDB == null || isValidDB(dbName))
                {

                    DataRow newFileInfo = fileInfo.NewRow();
                    newFileInfo["BackupName"] = row["BackupName"].ToString();
                    newFileInfo["BackupDescription"] = row["BackupDescription"].ToString();
                    newFileInfo["DatabaseName"] = dbName;
                    // The backup size is turned into a display string here. Because of that, the
                    // BackupSize column cannot be sorted numerically.
                    newFileInfo["BackupSize"] = ((long)row["BackupSize"]).ToFileSizeString();
                    newFileInfo["BackupDate"] = row["BackupFinishDate"];
                    SqlDbCompatibilityLevel cl = SMO.ConvertValueToSqlDbCompatibilityLevel(row["CompatibilityLevel"]);
                    // A SQL2008 compatibility level combined with a DatabaseVersion string of
                    // "661" is reported as SQL2008R2. The compatibility level alone does not
                    // separate these two.
                    if (cl == SqlDbCompatibilityLevel.SQL2008 && row["DatabaseVersion"].ToSafeString() == "661")
                    {
                        cl = SqlDbCompatibilityLevel.SQL2008R2;
                    }
                    newFileInfo["Compatibility"] = cl.ToString();
                    newFileInfo["PhysicalLocation"] = physicalLocation;
                    // Position comes from the backup header as a short. It is stored in the int
                    // FileNumber column, and callers pass it back as the restore file number.
                    newFileInfo["FileNumber"] = (short)row["Position"];
                    newFileInfo["DeviceName"] = deviceName;
                    fileInfo.Rows.Add(newFileInfo);
                }
            }
            // The default view groups rows by database, with the newest backup first inside each
            // group. The row order of the underlying table itself does not change.
            fileInfo.DefaultView.Sort = "[DatabaseName], [BackupDate] DESC";
            return fileInfo;
        }

        /// <summary>
        /// This will assign a login to an orphaned database user.  
        /// WARNING:  This will create the login if it doesn't exist and will give the login the db_owner role.
        /// </summary>
        /// <param name="connectionInfo">Connection details where the orphan is</param>
        /// <param name="database">database where the orphan is</param>
        /// <param name="orphan">name of the orphan</param>
        public static void FixOrphanedUser(SqlServerConnectionInfo connectionInfo, string database, string orphan)
        {
            SMO.FixOrphanedUser(SMO.GetSMOServer(connectionInfo), database, orphan);
        }

        /// <summary>
        /// This will assign a login to an orphaned database user.  
        /// WARNING:  This will create the login if it doesn't exist and will give the login the db_owner role.
        /// </summary>
        /// <param name="server">Server where database resides</param>
        /// <param name="database">database where the orphan is</param>
        /// <param name="orphan">name of the orphan</param>
        public static void FixOrphanedUser(string server, string database, string orphan)
        {
            SMO.FixOrphanedUser(server, database, string.Empty, string.Empty, orphan);
        }

        /// <summary>
        /// This will assign a login to an orphaned database user.  
        /// WARNING:  This will create the login if it doesn't exist and will give the login the db_owner role.
        /// </summary>
        /// <param name="server">Server where database resides</param>
        /// <param name="database">database where the orphan is</param>
        /// <param name="saPassword">Server administration password</param>
        /// <param name="orphan">name of the orphan</param>
        public static void FixOrphanedUser(string server, string database, string saPassword, string orphan)
        {
            SMO.FixOrphanedUser(server, database, "sa", saPassword, orphan);
        }

        /// <summary>
        /// This will assign a login to an orphaned database user.  
        /// WARNING:  This will create the login if it doesn't exist and will give the login the db_owner role.
        /// </summary>
        /// <param name="server">Server where database resides</param>
        /// <param name="database">database where the orphan is</param>
        /// <param name="adminUsername">Server administration username</param>
        /// <param name="adminPassword">Server administration password</param>
        /// <param name="orphan">name of the orphan</param>
        public static void FixOrphanedUser(string server, string database, string adminUsername, string adminPassword, string orphan)
        {
            SMO.FixOrphanedUser(SMO.GetSMOServer(server, adminUsername, adminPassword), database, orphan);
        }

        /// <summary>
        /// This will assign a login to an orphaned database user.  
        /// WARNING:  This will create the login if it doesn't exist and will give the login the db_owner role.
        /// </summary>
        /// <param name="smoServer">Server instance where database resides</param>
        /// <param name="database">database where the orphan is</param>
        /// <param name="orphan">name of the orphan</param>
        public static void FixOrphanedUser(Server smoServer, string database, string orphan)
        {
            if (smoServer == null)
            {
                throw new ArgumentNullException("smoServer");
            }
            if (String.IsNullOrEmpty(database))
            {
                throw new ArgumentNullException("database");
            }
            if (String.IsNullOrEmpty(orphan))
            {
                throw new ArgumentNullException("orphan");
            }

            if (!smoServer.Databases.Contains(database))
            {
                throw new ArgumentException("Specified database ('" + database + "') not found on '" + smoServer.Name + "'");
            }
            Database db = smoServer.Databases[database];
            if (!db.Users.Contains(orphan))
            {
                throw new ArgumentException("Specified orphan ('" + orphan + "') not found in database '" + database + "' on server '" + smoServer.Name + "'");
            }
            User dbUser = db.Users[orphan];
            // Login names are compared ignoring case. Only the first matching login triggers the
            // fix. If no login matches, the method returns without making any change.
            foreach (Login login in smoServer.Logins)
            {
                if (login.Name.Equals(orphan, StringComparison.OrdinalIgnoreCase))
                {
                    // auto_fix links the database user to the login of the same name. Any single
                    // quote in the name is doubled, because the name is spliced into a string
                    // literal.
                    string sql = "sp_change_users_login 'auto_fix', '" + orphan.Replace("'", "''") + "'";
                    db.ExecuteNonQuery(sql);
                    return;
                }
            }
        }

        /// <summary>
        /// Returns a DataTable used to store diagnostic information about a SQL backup file
        /// </summary>
        /// <returns>An empty DataTable with the backup information columns</returns>
        private static DataTable GetBackupFileInfoDataTable()
        {
            DataTable fileInfo = new DataTable();
            fileInfo.Columns.Add("BackupName", typeof(string));
            fileInfo.Columns.Add("BackupDescription", typeof(string));
            fileInfo.Columns.Add("DatabaseName", typeof(string));
            fileInfo.Columns.Add("BackupSize", typeof(string));
            fileInfo.Columns.Add("BackupDate", typeof(DateTime));
            fileInfo.Columns.Add("Compatibility", typeof(string));
            fileInfo.Columns.Add("PhysicalLocation", typeof(string));
            fileInfo.Columns.Add("FileNumber", typeof(int));
            fileInfo.Columns.Add("DeviceName", typeof(string));

            return fileInfo;
        }

        /// <summary>
        /// Returns information on a SQL backup file
        /// </summary>
        /// <param name="connectionInfo">Connection to the server that reads the backup file</param>
        /// <param name="backupFile">the path to the backup file</param>
        /// <returns>a DataTable containing information on the database in the backup file</returns>
        public static DataTable GetBackupFileBackupInfo(SqlServerConnectionInfo connectionInfo, string backupFile)
        {
            Server server = null;

            if (connectionInfo.UseWindowsAuthentication)
            {
                server = SMO.GetSMOServer(connectionInfo.Server);
            }
            else
            {
                server = SMO.GetSMOServer(connectionInfo.Server, connectionInfo.Username, connectionInfo.Password);
            }

            Restore appSql = new Restore();
            appSql.Devices.AddDevice(backupFile, DeviceType.File);

            DataTable backupHeader = appSql.ReadBackupHeader(server);
            // A header with no rows means the file cannot be read as a backup on this server
            // version.
            if (backupHeader.Rows.Count == 0)
            {
                throw new Exception("Backup appears to be invalid for this SQL Server version or may be corrupt.");
            }

            // Only the first backup set's database name is checked. Every set is still returned in
            // the table.
            DataRow row = backupHeader.Rows[0];

            //The backup header must name the database it contains
            string dbName = row["DatabaseName"].ToSafeString();
            if (dbName.IsNullOrEmpty())
            {
                throw new Exception("Backup appears to be invalid for this SQL Server version or may be corrupt.");
            }

            // The device name shown for a plain file is its file name without the folder.
            return SMO.FillBackupInfoDataTable(backupHeader, backupFile, Path.GetFileName(backupFile));
        }

        /// <summary>
        /// Returns information on the backups stored on a backup device
        /// </summary>
        /// <param name="device">The backup device to read</param>
        /// <returns>a DataTable containing information on the backups on the device</returns>
        public static DataTable GetBackupDeviceBackupInfo(BackupDevice device)
        {
            return SMO.GetBackupDeviceBackupInfo(device, null);
        }

        /// <summary>
        /// Returns information on the backups stored on a backup device
        /// </summary>
        /// <param name="device">The backup device to read</param>
        /// <param name="isValidDB"><see cref="Predicate&lt;String&gt;"/> to validate names of the databases</param>
        /// <returns>a DataTable containing information on the backups on the device</returns>
        public static DataTable GetBackupDeviceBackupInfo(BackupDevice device, Predicate<string> isValidDB)
        {
            DataTable fileInfo = SMO.GetBackupFileInfoDataTable();

            string backupDeviceName = string.Empty;
            backupDeviceName = device.Name;

            DataTable backupHeader = device.ReadBackupHeader();
            return SMO.FillBackupInfoDataTable(backupHeader, device.PhysicalLocation, device.Name, isValidDB);
        }

        /// <summary>
        /// Get the <see cref="SqlDbCompatibilityLevel"/> for a given database
        /// </summary>
        /// <param name="connectionInfo">Connection for the database</param>
        /// <param name="database">name of the database</param>
        /// <returns>a <see cref="SqlDbCompatibilityLevel"/> indicating the compatibility of the database</returns>
        public static SqlDbCompatibilityLevel GetDatabaseCompatibilityLevel(SqlServerConnectionInfo connectionInfo, string database)
        {
            if (connectionInfo.UseWindowsAuthentication)
            {
                return SMO.GetDatabaseCompatibilityLevel(connectionInfo.Server, database);
            }
            else
            {
                return SMO.GetDatabaseCompatibilityLevel(connectionInfo.Server, database, connectionInfo.Username, connectionInfo.Password);
            }
        }

        /// <summary>
        /// Get the <see cref="SqlDbCompatibilityLevel"/> for a given database
        /// </summary>
        /// <param name="server">name of the server containing the database</param>
        /// <param name="database">name of the database</param>
        /// <returns>a <see cref="SqlDbCompatibilityLevel"/> indicating the compatibility of the database</returns>
        public static SqlDbCompatibilityLevel GetDatabaseCompatibilityLevel(string server, string database)
        {
            return SMO.GetDatabaseCompatibilityLevel(server, database, String.Empty, String.Empty);
        }

        /// <summary>
        /// Get the <see cref="SqlDbCompatibilityLevel"/> for a given database
        /// </summary>
        /// <param name="server">name of the server containing the database</param>
        /// <param name="database">name of the database</param>
        /// <param name="saPassword">password for the admin user</param>
        /// <returns>a <see cref="SqlDbCompatibilityLevel"/> indicating the compatibility of the database</returns>
        public static SqlDbCompatibilityLevel GetDatabaseCompatibilityLevel(string server, string database, string saPassword)
        {
            return SMO.GetDatabaseCompatibilityLevel(server, database, "sa", saPassword);
        }

        /// <summary>
        /// Get the <see cref="SqlDbCompatibilityLevel"/> for a given database
        /// </summary>
        /// <param name="server">name of the server containing the database</param>
        /// <param name="database">name of the database</param>
        /// <param name="adminUsername">non-sa administrator's username</param>
        /// <param name="adminPassword">non-sa administrator's password</param>
        /// <returns>a <see cref="SqlDbCompatibilityLevel"/> indicating the compatibility of the database</returns>
        public static SqlDbCompatibilityLevel GetDatabaseCompatibilityLevel(string server, string database, string adminUsername, string adminPassword)
        {
            return SMO.GetDatabaseCompatibilityLevel(SMO.GetSMOServer(server, adminUsername, adminPassword), database);
        }

        /// <summary>
        /// Get the <see cref="SqlDbCompatibilityLevel"/> for a given database
        /// </summary>
        /// <param name="smoServer">server object containing the database</param>
        /// <param name="database">name of the database</param>
        /// <returns>a <see cref="SqlDbCompatibilityLevel"/> indicating the compatibility of the database</returns>
        public static SqlDbCompatibilityLevel GetDatabaseCompatibilityLevel(Server smoServer, string database)
        {
            if (smoServer == null)
            {
                throw new ArgumentNullException("smoServer");
            }
            if (String.IsNullOrEmpty(database))
            {
                throw new ArgumentNullException("database");
            }

            if (!smoServer.Databases.Contains(database))
            {
                throw new ArgumentException("Specified database ('" + database + "') not found on '" + smoServer.Name + "'");
            }

            Database db = smoServer.Databases[database];
            SqlDbCompatibilityLevel level = SqlDbCompatibilityLevel.unknown;
            try
            {
                DataSet ds = db.ExecuteWithResults("select compatibility_level from sys.databases where name=db_name()");
                level = ConvertValueToSqlDbCompatibilityLevel(ds.Tables[0].Rows[0][0]);
                return level;
            }
            catch (Exception)
            {
                return SqlDbCompatibilityLevel.unknown;
            }
        }
        /// <summary>
        /// Returns a list of database users for the provided database which aren't bound to a login
        /// </summary>
        /// <param name="connectionInfo">Connection to the database to examine</param>
        /// <param name="database">database to check for</param>
        /// <returns>A list of orphaned user names</returns>
        public static IList<string> GetOrphanedUsers(SqlServerConnectionInfo connectionInfo, string database)
        {
            return SMO.GetOrphanedUsers(SMO.GetSMOServer(connectionInfo), database);
        }

        /// <summary>
        /// Returns a list of database users for the provided database which aren't bound to a login
        /// </summary>
        /// <param name="server">Server instance containing the database</param>
        /// <param name="database">database to check for</param>
        /// <returns>A list of orphaned user names</returns>
        public static IList<string> GetOrphanedUsers(string server, string database)
        {
            return SMO.GetOrphanedUsers(server, string.Empty, string.Empty, database);
        }

        /// <summary>
        /// Returns a list of database users for the provided database which aren't bound to a login
        /// </summary>
        /// <param name="server">Server instance containing the database</param>
        /// <param name="saPassword">Admin password</param>
        /// <param name="database">database to check for</param>
        /// <returns>A list of orphaned user names</returns>
        public static IList<string> GetOrphanedUsers(string server, string saPassword, string database)
        {
            return SMO.GetOrphanedUsers(server, "sa", saPassword, database);
        }

        /// <summary>
        /// Returns a list of database users for the provided database which aren't bound to a login
        /// </summary>
        /// <param name="server">Server instance containing the database</param>
        /// <param name="adminUsername">Admin username</param>
        /// <param name="adminPassword">Admin password</param>
        /// <param name="database">database to check for</param>
        /// <returns>A list of orphaned user names</returns>
        public static IList<string> GetOrphanedUsers(string server, string adminUsername, string adminPassword, string database)
        {
            return SMO.GetOrphanedUsers(SMO.GetSMOServer(server, adminUsername, adminPassword), database);
        }

        /// <summary>
        /// Returns a list of database users for the provided database which aren't bound to a login
        /// </summary>
        /// <param name="smoServer">Server instance where database resides</param>
        /// <param name="database">database to check for</param>
        /// <returns>A list of orphaned user names</returns>
        public static IList<string> GetOrphanedUsers(Server smoServer, string database)
        {
            if (smoServer == null)
            {
                throw new ArgumentNullException("smoServer");
            }
            if (String.IsNullOrEmpty(database))
            {
                throw new ArgumentNullException("database");
            }

            if (!smoServer.Databases.Contains(database))
            {
                throw new ArgumentException("Specified database ('" + database + "') not found on '" + smoServer.Name + "'");
            }

            Database db = smoServer.Databases[database];

            List<string> orphanList = new List<string>();
            foreach (User dbUser in db.Users)
            {
                // A user counts as orphaned when it is not a system object and its Login is an
                // empty string.
                if (!dbUser.IsSystemObject && dbUser.Login == String.Empty)
                {
                    orphanList.Add(dbUser.Name);
                }
            }

            return orphanList;
        }

        /// <summary>
        /// Returns a <see cref="SqlServerVersion"/> appropriate for the version of the provided server
        /// </summary>
        /// <param name="connectionInfo">Server to get the version for</param>
        /// <returns>An appropriate <see cref="SqlServerVersion"/></returns>
        public static SqlServerVersion GetServerVersion(SqlServerConnectionInfo connectionInfo)
        {
            if (connectionInfo.UseWindowsAuthentication)
            {
                return SMO.GetServerVersion(connectionInfo.Server);
            }
            else
            {
                return SMO.GetServerVersion(connectionInfo.Server, connectionInfo.Username, connectionInfo.Password);
            }
        }

        /// <summary>
        /// Returns a <see cref="SqlServerVersion"/> appropriate for the version of the provided server
        /// </summary>
        /// <param name="server">Server to get the version for</param>
        /// <returns>An appropriate <see cref="SqlServerVersion"/></returns>
        public static SqlServerVersion GetServerVersion(string server)
        {
            return SMO.GetServerVersion(server, String.Empty, String.Empty);
        }

        /// <summary>
        /// Returns a <see cref="SqlServerVersion"/> appropriate for the version of the provided server
        /// </summary>
        /// <param name="server">Server to get the version for</param>
        /// <param name="saPassword">sa password for the server</param>
        /// <returns>An appropriate <see cref="SqlServerVersion"/></returns>
        public static SqlServerVersion GetServerVersion(string server, string saPassword)
        {
            return SMO.GetServerVersion(server, "sa", saPassword);
        }

        /// <summary>
        /// Returns a <see cref="SqlServerVersion"/> appropriate for the version of the provided server
        /// </summary>
        /// <param name="server">Server to get the version for</param>
        /// <param name="adminUsername">The non-sa login which has permission to get information on the server</param>
        /// <param name="adminPassword">The password of the adminUsername</param>
        /// <returns>An appropriate <see cref="SqlServerVersion"/></returns>
        public static SqlServerVersion GetServerVersion(string server, string adminUsername, string adminPassword)
        {
            return SMO.GetServerVersion(SMO.GetSMOServer(server, adminUsername, adminPassword));
        }

        /// <summary>
        /// Returns a <see cref="SqlServerVersion"/> appropriate for the version of the provided server
        /// </summary>
        /// <param name="smoServer">Server object to get the version for</param>
        /// <returns>An appropriate <see cref="SqlServerVersion"/></returns>
        public static SqlServerVersion GetServerVersion(Server smoServer)
        {
            if (smoServer == null)
            {
                throw new ArgumentNullException("smoServer", "Parameter 'smoServer' can not be null.");
            }
        
            SqlServerVersion version = SqlServerVersion.unknown;
            Diagnostics.WriteLine("ServerVersion : " + smoServer.Version.ToString(), typeof(SMO).Name);

            // The server's major version is used directly as the enum value. Any major version
            // that the SqlServerVersion enum does not define stays 'unknown' instead of becoming
            // an undefined enum value.
            if (Enum.IsDefined(typeof(SqlServerVersion), smoServer.Version.Major))
            {
                version = (SqlServerVersion)smoServer.Version.Major;
                // A SQL2008 server whose minor version is 50 is reported as SQL2008R2. Callers
                // that compare against SQL2008 must handle both values.
                if (version == SqlServerVersion.SQL2008 && smoServer.Version.Minor == 50)
                {
                    version = SqlServerVersion.SQL2008R2;
                }
            }

            return version;
        }

        /// <summary>
        /// SQL Server may be configured to save backups in a location different from the SQL Data\Backup directory,
        /// return that location, now.
        /// </summary>
        /// <param name="connectionInfo">The server whose backup setting is to be queried</param>
        /// <returns>The location for backups for the server</returns>
        public static string GetServerBackupFolder(SqlServerConnectionInfo connectionInfo)
        {
            if (connectionInfo == null)
            {
                throw new ArgumentNullException("connectionInfo", "Parameter 'connectionInfo' can not be null.");
            }
            Server server = SMO.GetSMOServer(connectionInfo);
            return server.BackupDirectory;
        }

        /// <summary>
        /// Gets the default database path for the specified server.
        /// </summary>
        /// <param name="connectionInfo">connection infor for the database.</param>
        /// <returns>The default database path for the server.</returns>

        public static string GetServerDefaultDatabasePath(SqlServerConnectionInfo connectionInfo)
        {
            if (connectionInfo == null)
            {
                throw new ArgumentNullException("connectionInfo", "Parameter 'connectionInfo' can not be null.");
            }
            Server server = SMO.GetSMOServer(connectionInfo);
            // An empty DefaultFile means no default data folder is configured. In that case the
            // master database's data folder is returned.
            string dbPath = server.DefaultFile;
            if (dbPath.IsNullOrEmpty())
            {
                dbPath = server.MasterDBPath;
            }
            return dbPath;
        }

        /// <summary>
        /// Gets the default logfile path for the specified server.
        /// </summary>
        /// <param name="connectionInfo">connection infor for the database.</param>
        /// <returns>The default logfile path for the server.</returns>

        public static string GetServerDefaultLogfilePath(SqlServerConnectionInfo connectionInfo)
        {
            if (connectionInfo == null)
            {
                throw new ArgumentNullException("connectionInfo", "Parameter 'connectionInfo' can not be null.");
            }
            Server server = SMO.GetSMOServer(connectionInfo);
            string dbPath = server.DefaultLog;
            // An empty DefaultLog means no default log folder is configured. In that case the
            // master database's log folder is returned.
            if (dbPath.IsNullOrEmpty())
            {
                dbPath = server.MasterDBLogPath;
            }
            return dbPath;
            
        }

        /// <summary>
        /// Given a connection, return a server for that connection
        /// </summary>
        /// <param name="connectionInfo">The connection to use to get the server reference</param>
        /// <returns>A new <see cref="Server"/> object</returns>
        public static Server GetSMOServer(SqlServerConnectionInfo connectionInfo)
        {
            if (connectionInfo.UseWindowsAuthentication)
            {
                return SMO.GetSMOServer(connectionInfo.Server);
            }
            else
            {
                return SMO.GetSMOServer(connectionInfo.Server, connectionInfo.Username, connectionInfo.Password);
            }
        }

        /// <summary>
        /// Instantiates the provided server and returns an SMO Server object to represent it
        /// </summary>
        /// <param name="server">server to connect to</param>
        public static Server GetSMOServer(string server)
        {
            // An empty password makes the next overload use Windows authentication, even though
            // "sa" is passed as the user.
            return SMO.GetSMOServer(server, String.Empty);
        }

        /// <summary>
        /// Instantiates the provided server and returns an SMO Server object to represent it
        /// </summary>
        /// <param name="server">server to connect to</param>
        /// <param name="saPassword">sa password for the server</param>
        public static Server GetSMOServer(string server, string saPassword)
        {
            return SMO.GetSMOServer(server, "sa", saPassword);
        }

        /// <summary>
        /// Instantiates the provided server and returns an SMO Server object to represent it
        /// </summary>
        /// <param name="server">server to connect to</param>
        /// <param name="username">username to access server with</param>
        /// <param name="password">password of the username</param>
        public static Server GetSMOServer(string server, string username, string password)
        {
            if (string.IsNullOrEmpty(server))
            {
                throw new ArgumentNullException("server");
            }

            ServerConnection connection = null;
            //Check if a password has been specified. Use different connection 
            //constructors depending on whether a password has been specified.
            if (String.IsNullOrEmpty(password))
            {
                connection = new ServerConnection(server);
            }
            else
            {
                //The user/password connection was throwing the connection string did
                //not contain required information({0}) exception. To overcome
                //this problem the connection string is built manually.
                SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder();
                builder.DataSource = server;
                builder.PersistSecurityInfo = false;
                // A null username becomes an empty string, because the builder does not accept
                // null.
                builder.UserID = username ?? String.Empty;
                builder.Password = password;
                // Enlist is set to false so the connection does not join an ambient transaction.
                builder.Enlist = false;
                string connString = builder.ConnectionString;
                Server s = new Server(server);
                // Assigning the connection string replaces the connection settings the Server was
                // constructed with.
                s.ConnectionContext.ConnectionString = connString;
                return s;
            }
           
            return new Server(connection);
        }

        /// <summary>
        /// Returns a list of backups available to the named server's SQL Server
        /// </summary>
        /// <param name="connectionInfo">Connection to the server to get the backups for</param>
        /// <returns>a DataTable containing information on the backups</returns>
        public static DataTable ListServerBackups(SqlServerConnectionInfo connectionInfo)
        {
            return SMO.ListServerBackups(connectionInfo, null);
        }

        /// <summary>
        /// Returns a list of backups available to the named server's SQL Server
        /// </summary>
        /// <param name="connectionInfo">Connection to the server to get the backups for</param>
        /// <param name="isValidDB"><see cref="Predicate&lt;String&gt;"/> to validate names of the databases</param>
        /// <returns>a DataTable containing information on the backups</returns>
        public static DataTable ListServerBackups(SqlServerConnectionInfo connectionInfo, Predicate<string> isValidDB)
        {
            Server server = null;

            if (connectionInfo.UseWindowsAuthentication)
            {
                server = SMO.GetSMOServer(connectionInfo.Server);
            }
            else
            {
                server = SMO.GetSMOServer(connectionInfo.Server, connectionInfo.Username, connectionInfo.Password);
            }

            return SMO.ListServerBackups(server, isValidDB);
        }

        /// <summary>
        /// Returns a list of backups available on the backup devices of the server
        /// </summary>
        /// <param name="server">Server to get the backups for</param>
        /// <returns>a DataTable containing information on the backups</returns>
        public static DataTable ListServerBackups(Server server)
        {
            return SMO.ListServerBackups(server, null);
        }

        /// <summary>
        /// Returns a list of backups available on the backup devices of the server
        /// </summary>
        /// <param name="server">Server to get the backups for</param>
        /// <param name="isValidDB"><see cref="Predicate&lt;String&gt;"/> to validate names of the databases</param>
        /// <returns>a DataTable containing information on the backups</returns>
        public static DataTable ListServerBackups(Server server, Predicate<string> isValidDB)
        {
            DataTable fileInfo = SMO.GetBackupFileInfoDataTable();
            List<BackupDevice> removeDevices = new List<BackupDevice>();
            foreach (BackupDevice device in server.BackupDevices)
            {
                DataTable bdfi = null;
                try
                {
                    bdfi = SMO.GetBackupDeviceBackupInfo(device, isValidDB);
                }
                catch (Exception ex)
                {
                    // A device whose header cannot be read is queued for removal rather than
                    // dropped right away. Dropping it here would change server.BackupDevices while
                    // the foreach is still enumerating it.
                    removeDevices.Add(device);

                    //We'll remove the bubble up of these errors
                    SMO.LastException = ex;
                    Diagnostics.WriteLine("Swallowed exception (" + ex.GetType().Name + ") executing device.ReadBackupHeader() for device: " + device.Name + Environment.NewLine + ex.ToHumanReadableString(), typeof(SMO).Name);
                }
                if (bdfi != null)
                {
                    // Merge adds the device's rows to fileInfo. Both tables come from
                    // GetBackupFileInfoDataTable, so their columns match.
                    fileInfo.Merge(bdfi);
                }
            }

            // This sort on BackupDate applies to the merged table's default view. The per-device
            // database grouping is dropped here.
            fileInfo.DefaultView.Sort = "[BackupDate] DESC";
            if (removeDevices.Count > 0)
            {
                foreach (BackupDevice device in removeDevices)
                {
                    try
                    {
                        // Unreadable devices are dropped from the server, so listing backups has
                        // this side effect. Each drop failure is logged on its own, and the
                        // remaining devices are still tried.
                        device.Drop();
                    }
                    catch (Exception ex)
                    {
                        //log error but continue
                        SMO.LastException = ex;
                        Diagnostics.WriteLine("Swallowed exception (" + ex.GetType().Name + ") dropping backup device: " + device.Name + Environment.NewLine + ex.ToHumanReadableString(), typeof(SMO).Name);
                    }
                }
            }

            return fileInfo;
        }

        /// <summary>
        /// Returns a list of filenames containing backup information.
        /// </summary>
        /// <param name="connectionInfo">Connection to the server</param>
        /// <returns>a list of filenames</returns>
        public static List<string> ListBackupFiles(SqlServerConnectionInfo connectionInfo)
        {
            Server server = null;
            if (connectionInfo.UseWindowsAuthentication)
            {
                server = SMO.GetSMOServer(connectionInfo.Server);
            }
            else
            {
                server = SMO.GetSMOServer(connectionInfo.Server, connectionInfo.Username, connectionInfo.Password);
            }

            return SMO.ListBackupFiles(server);
        }

        /// <summary>
        /// Returns a list of filenames containing backup information.
        /// </summary>
        /// <param name="server">Connection to the server</param>
        /// <returns>a list of filenames</returns>
        public static List<string> ListBackupFiles(Server server)
        {
            List<string> fileNames = new List<string>();
            foreach (BackupDevice device in server.BackupDevices)
            {
                // Device locations are listed as stored on the server, and no check is made that
                // the files exist.
                fileNames.Add(device.PhysicalLocation);
            }

            return fileNames;
        }

        /// <summary>
        /// Returns a list of user names who are connected to the database
        /// </summary>
        /// <param name="connectionInfo">SQL Server connection</param>
        /// <param name="database">database to check</param>
        /// <returns>List of user names</returns>
        public static List<string> ListConnectedUsers(SqlServerConnectionInfo connectionInfo, string database)
        {
            if (connectionInfo == null)
            {
                throw new ArgumentNullException("connectionInfo");
            }

            if (String.IsNullOrEmpty(database))
            {
                throw new ArgumentNullException("database");
            }

            // A database name that does not exist returns an empty list, and no connection is made
            // to list sessions.
            if (!SMO.GetSMOServer(connectionInfo).Databases.Contains(database))
            {
                //An empty database cannot have any users connected to it--return an empty list
                return new List<string>();
            }

            // The current user is described in the same "login on host" form as the rows below, so
            // it can be excluded by comparing strings.
            string currentUser = Environment.UserDomainName + "\\" + Environment.UserName + " on " + Environment.MachineName;

            List<string> connectedUsers = new List<string>();

            using (Microsoft.Data.SqlClient.SqlConnection conn = new Microsoft.Data.SqlClient.SqlConnection(connectionInfo.ADONETConnectionString))
            {
                ServerConnection server = new ServerConnection(conn);
                using (DataTable whoData = new DataTable())
                {
                    whoData.Load(server.ExecuteReader("EXEC sp_who2"));
                    foreach (DataRow row in whoData.Rows)
                    {
                        string hostName = row["HostName"].ToString().Trim();
                        //Connections from host '.' and from this machine are not counted as other users
                        if (hostName != "." && !String.Equals(hostName, Environment.MachineName, StringComparison.OrdinalIgnoreCase))
                        {
                            string possiblyConnectedUser = row["Login"].ToString() + " on " + hostName;
                            string possiblyConnectedDatabase = row["DBName"].ToString();
                            // The database name is compared ignoring case, and each login-and-host
                            // pair is listed only once.
                            if (database.Equals(possiblyConnectedDatabase, StringComparison.OrdinalIgnoreCase) && 
                                !possiblyConnectedUser.Equals(currentUser, StringComparison.OrdinalIgnoreCase) && 
                                !connectedUsers.Contains(possiblyConnectedUser))
                            {
                                connectedUsers.Add(possiblyConnectedUser);
                            }
                        }
                    }
                }
            }
            return connectedUsers;
        }

        /// <summary>
        /// Return a list of the drives attached to the specified server.  No permissions are necessary.
        /// After the call, drive names are at dt.Rows[n][0].ToString() for the nth drive.
        /// </summary>
        /// <param name="connectionInfo">Information about how to connect to the server.</param>
        /// <returns>The drives attached to the specified server.</returns>
        public static DataTable ListServerDrives(SqlServerConnectionInfo connectionInfo)
        {
            Server server = null;

            if (connectionInfo.UseWindowsAuthentication)
            {
                server = SMO.GetSMOServer(connectionInfo.Server);
            }
            else
            {
                server = SMO.GetSMOServer(connectionInfo.Server, connectionInfo.Username, connectionInfo.Password);
            }

            return SMO.ListServerDrives(server);
        }

        /// <summary>
        /// Return a list of the drives attached to the specified server.  No permissions are necessary.
        /// After the call, drive names are at dt.Rows[n][0].ToString() for the nth drive.
        /// </summary>
        /// <param name="server">Server to list drives on</param>
        /// <returns>The drives attached to the specified server.</returns>
        public static DataTable ListServerDrives(Server server)
        {
            return server.EnumAvailableMedia(MediaTypes.FixedDisk);
        }

        /// <summary>
        /// Returns a list of filenames on the SQL Server.
        /// </summary>
        /// <param name="connectionInfo">Specifies how to connect to the server. </param>
        /// <param name="path">the path on the server to list Files</param>
        /// <returns>List of filenames on the server.</returns>
        public static List<string> ListServerFiles(SqlServerConnectionInfo connectionInfo, string path)
        {
            List<string> fileNames = new List<string>();

            // A new connection info is built from the server, username and password only. Any
            // database or other settings on the caller's object are not carried over.
            SqlServerConnectionInfo cinfo = new SqlServerConnectionInfo(connectionInfo.Server, connectionInfo.Username, connectionInfo.Password);
            cinfo.UseWindowsAuthentication = connectionInfo.UseWindowsAuthentication;

            try
            {
                using (SqlConnection conn = new SqlConnection(cinfo.ADONETConnectionString))
                {
                    conn.Open();
                    // The arguments 1,1 request a single directory level and include files. The
                    // path is passed as a parameter instead of being spliced into the SQL text.
                    string sql = "exec xp_dirtree @path,1,1";
                    using (SqlCommand cmd = new SqlCommand(sql, conn))
                    {
                        SqlParameter param = new SqlParameter("@path", path);
                        cmd.Parameters.Add(param);
                        using (DataTable dt = new DataTable())
                        {
                            dt.Load(cmd.ExecuteReader());

                            foreach (DataRow row in dt.Rows)
                            {
                                string file = row["subdirectory"].ToString();
                                string ext = Path.GetExtension(file).ToLower();
                                // Files with no extension are counted as backups along with .bak
                                // and .trn files. The extension check ignores case.
                                bool isBackup = ext == ".bak" || ext == ".trn" || string.IsNullOrEmpty(ext);
                                // Only rows with the file flag set to 1 are kept, so subfolders
                                // are excluded.
                                if ((int)row["file"] == 1 && isBackup)
                                {
                                    fileNames.Add(file);
                                }
                            }
                        }
                    }
                    conn.Close();
                }
            }
            catch (Exception ex)
            {
                //Listing files is not critical, doesn't need to bubble up
                SMO.LastException = ex;
                Diagnostics.WriteLine("Swallowed exception (" + ex.GetType().Name + ") Listing Sql File for path (" + path + "): " + ex.ToHumanReadableString(), typeof(SMO).Name);
            }

            return fileNames;
        }

        /// <summary>
        /// Return the directories in the specified path and drive, under the SQL Server server context
        /// </summary>
        /// <param name="connectionInfo">Connection to be used retrieve contents</param>
        /// <param name="path">The drive to retrieve directories from</param>
        /// <returns>A <see cref="DataTable"/> of the folders on the specified path and drive, under the SQL Server server context</returns>
        public static DataTable ListServerFolders(SqlServerConnectionInfo connectionInfo, string path)
        {
            Server server = null;

            if (connectionInfo.UseWindowsAuthentication)
            {
                server = SMO.GetSMOServer(connectionInfo.Server);
            }
            else
            {
                server = SMO.GetSMOServer(connectionInfo.Server, connectionInfo.Username, connectionInfo.Password);
            }

            return SMO.ListServerFolders(server, path);
        }

        /// <summary>
        /// Return the directories in the specified path and drive, under the SQL Server server context
        /// </summary>
        /// <param name="server"><see cref="Server"/> to be queried for the contents</param>
        /// <param name="path">The drive to retrieve directories from</param>
        /// <returns>A <see cref="DataTable"/> of the folders on the specified path and drive, under the SQL Server server context</returns>
        public static DataTable ListServerFolders(Server server, string path)
        {
            return server.EnumDirectories(path);
        }

        /// <summary>
        /// List all databases on the provided server
        /// </summary>
        /// <param name="connectionInfo">Connection details to obtain db list</param>
        /// <returns>A <see cref="BindingList&lt;String&gt;"/></returns>
        public static BindingList<string> ListAvailableDatabasesForSqlServer(SqlServerConnectionInfo connectionInfo)
        {
            return SMO.ListAvailableDatabasesForSqlServer(SMO.GetSMOServer(connectionInfo));
        }

        /// <summary>
        /// List all databases on the provided server omitting those for which <paramref name="isValidDB"/> returns false
        /// </summary>
        /// <param name="connectionInfo">Connection details to obtain db list</param>
        /// <param name="isValidDB"><see cref="Predicate&lt;String&gt;"/> to validate names of the databases</param>
        /// <returns>A <see cref="BindingList&lt;String&gt;"/></returns>
        public static BindingList<string> ListAvailableDatabasesForSqlServer(SqlServerConnectionInfo connectionInfo, Predicate<string> isValidDB)
        {
            return SMO.ListAvailableDatabasesForSqlServer(SMO.GetSMOServer(connectionInfo), isValidDB);
        }
        /// <summary>
        /// List all databases on the provided server
        /// </summary>
        /// <param name="smoServer">Server object for which we need the db list</param>
        /// <returns>A <see cref="BindingList&lt;String&gt;"/></returns>
        public static BindingList<string> ListAvailableDatabasesForSqlServer(Server smoServer)
        {
            // The always-true predicate lists every database. A null predicate cannot be passed to
            // the other overload, because it is called for every database.
            return ListAvailableDatabasesForSqlServer(smoServer, dbName => true);
        }

        /// <summary>
        /// List all databases on the provided server omitting those for which <paramref name="isValidDB"/> returns false
        /// </summary>
        /// <param name="smoServer">Server object for which we need the db list</param>
        /// <param name="isValidDB"><see cref="Predicate&lt;String&gt;"/> to validate names of the databases</param>
        /// <returns>A <see cref="BindingList&lt;String&gt;"/></returns>
        public static BindingList<string> ListAvailableDatabasesForSqlServer(Server smoServer, Predicate<string> isValidDB)
        {
            BindingList<string> result = new BindingList<string>();
            List<string> dbsAlreadyAdded = new List<string>();

            try
            {
                foreach (Database db in smoServer.Databases)
                {
                    try
                    {
                        // The duplicate check uses lower-cased names, so names that differ only in
                        // case appear once. The first spelling found is the one kept.
                        if (isValidDB(db.Name) && !dbsAlreadyAdded.Contains(db.Name.ToLower()))
                        {
                            result.Add(db.Name);
                            dbsAlreadyAdded.Add(db.Name.ToLower());
                        }

                    }
                    catch (Exception ex)
                    {
                        //swallow, try next db
                        SMO.LastException = ex;
                        // A failure on one database is logged and that database skipped. A failure
                        // enumerating the collection itself is wrapped and rethrown.
                        Diagnostics.WriteLine("Swallowed exception (" + ex.GetType().Name + ") Getting info on a db: " + ex.ToHumanReadableString(), typeof(SMO).Name);
                    }
                }
            }
            catch(Exception ex)
            {
                throw new Exception("Exception enumerating Databases for server: " + smoServer.Name, ex);
            }

            return result;
        }

        /// <summary>
        /// List all servers available over the network from this machine
        /// </summary>
        /// <param name="localOnly">Indicate whether to return only local machine servers or all servers on the network</param>
        /// <returns>A <see cref="BindingList&lt;String&gt;"/></returns>
        /// <remarks>http://support.microsoft.com/kb/306263/EN-US/</remarks>
        public static BindingList<string> ListAvailableSqlServers(bool localOnly)
        {
            List<string> result = new List<string>();

            //use the registry to determine all instances on the local machine...
            //http://msdn.microsoft.com/en-us/library/ms143400.aspx
            List<string> installedInstances = null;

            //look in the 32-bit registry
            {
                // The 32-bit and 64-bit registry views are read separately, because instances can
                // be registered under either one.
                RegistryKey regKey = Microsoft.Win32.RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32);
                regKey = regKey.OpenSubKey(@"SOFTWARE\Microsoft\Microsoft SQL Server");
                object value = null;

                if (regKey != null)
                {
                    value = regKey.GetValue("InstalledInstances");
                }

                if (value != null)
                {
                    // InstalledInstances is a multi-string value, so it reads as a string array.
                    installedInstances = ((string[])value).ToList();
                }
            }

            //look in the 64-bit registry
            if (Environment.Is64BitOperatingSystem)
            {
                RegistryKey regKey = Microsoft.Win32.RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64);
                regKey = regKey.OpenSubKey(@"SOFTWARE\Microsoft\Microsoft SQL Server");
                object value = null;

                if (regKey != null)
                {
                    value = regKey.GetValue("InstalledInstances");
                }

                if (value != null)
                {
                    string[] val64 = (string[])value;
                    if (installedInstances == null)
                    {
                        installedInstances = val64.ToList();
                    }
                    else
                    {
                        installedInstances.AddRange(val64);
                    }
                }
            }

            //Enumerate the local instances
            if (installedInstances == null)
            {
                //In the event that no registry entries were found, fallback to SMO local instance enumeration
                DataTable localInstances = SmoApplication.EnumAvailableSqlServers(true);
                foreach (DataRow row in localInstances.Rows)
                {
                    string localInstance = row["Name"].ToString().ToUpper();
                    if (!result.Contains(localInstance))
                    {
                        result.Add(localInstance);
                    }
                }
            }
            else
            {
                //Local instance enumeration based upon registry-found installed instances
                foreach (string instance in installedInstances)
                {
                    //Prepend the local machine name to the instance name (assuming it isn't a default instance)
                    string fullInstanceName = Environment.MachineName;
                    // MSSQLSERVER is the default instance, which is addressed by the machine name
                    // alone. Named instances are written as MACHINE\NAME.
                    if (instance != "MSSQLSERVER")
                    {
                        fullInstanceName += "\\" + instance;
                    }

                    // Names are compared in upper case, so each instance is listed once whatever
                    // its source.
                    if (!result.Contains(fullInstanceName.ToUpper()))
                    {
                        result.Add(fullInstanceName.ToUpper());
                    }
                }
            }

            if (!localOnly)
            {
                // Network instances are added after the local ones, and names already listed are
                // skipped.
                DataTable remoteInstances = SmoApplication.EnumAvailableSqlServers(false);
                foreach (DataRow row in remoteInstances.Rows)
                {
                    string remoteInstance = row["Name"].ToString().ToUpper();
                    if (!result.Contains(remoteInstance))
                    {
                        result.Add(remoteInstance);
                    }
                }
            }

            // The final list is sorted by ordinal string order.
            return new BindingList<string>((result.OrderBy(s => s)).ToList());
        }

        /// <summary>
        /// Performs a restore from a backup with the default restore parameters
        /// </summary>
        /// <param name="connectionInfo">The SQL Server being restored to</param>
        /// <param name="backupDatabaseTo">New database to be created</param>
        /// <param name="restoreDatabase">Name of the database in the backup</param>
        /// <param name="restoreFileNumber">Number of the backup on the backup medium</param>
        /// <param name="physicalLocation">Full path to the backup file</param>
        public static void RestoreDatabase(SqlServerConnectionInfo connectionInfo, string backupDatabaseTo, string restoreDatabase, int restoreFileNumber, string physicalLocation)
        {
            SMO.RestoreDatabase(connectionInfo, backupDatabaseTo, restoreDatabase, restoreFileNumber, physicalLocation, string.Empty, string.Empty);
        }

        /// <summary>
        /// Update DB Compatibility
        /// </summary>
        /// <param name="smoServer">server containing the database</param>
        /// <param name="database">database that requires updates</param>
        /// <returns>If the database was upgraded or downgraded,returns <c>true</c> else returns <c>false</c></returns>
        public static bool UpgradeDBCompatibility(Server smoServer, string database)
        {
            bool result = false;
            //sp_dbcmptlevel added if statement
            Database db = smoServer.Databases[database];
            int cl = (int)db.CompatibilityLevel;
            SqlServerVersion serverVersion = GetServerVersion(smoServer);
            // GetServerVersion can report SQL2008R2 as a separate value. That value is not a major
            // version number, so multiplying it by ten would not give a compatibility level.
            if (serverVersion == SqlServerVersion.SQL2008R2)
            {
                serverVersion = SqlServerVersion.SQL2008;
            }
            // The recommended level is the server's major version times ten, so a major version of
            // 10 gives 100. The SQL2008R2 value is folded into SQL2008 first, so that both produce
            // the same target level.
            int recommendedCl = (int)serverVersion * 10;

            // The database is only ever raised to the server's level, never lowered. A database
            // already at or above the recommended level is left alone, and the method returns
            // false.
            if (cl < recommendedCl)
            {
                // Any ']' in the database name is doubled to ']]' so the name stays inside its
                // bracket quoting. For example, a database named a]b becomes [a]]b].
                string sql = string.Format("ALTER DATABASE [{0}] SET COMPATIBILITY_LEVEL={1}", database.Replace("]", "]]"), recommendedCl);
                try
                {
                    db.ExecuteNonQuery(sql);
                    // The result is true only when the ALTER statement ran without throwing. If
                    // the ALTER fails, LastException is set and the method returns false.
                    result = true;
                }
                catch (Exception ex)
                {
                    //swallow exception if connection does not have sufficient permission to upgrade DB compatibility level
                    SMO.LastException = ex;
                    Diagnostics.WriteLine("Swallowed exception (" + ex.GetType().Name + ") Updating DB Compatibility: " + ex.ToHumanReadableString(), "SMO");
                }
            }

            return result;
        }

        /// <summary>
        /// Update DB Compatibility
        /// </summary>
        /// <param name="connectionInfo">connection contains the target database</param>
        /// <returns>If the database was upgraded returns <c>true</c> else returns <c>false</c></returns>
        public static bool UpgradeDBCompatibility(SqlDBConnectionInfo connectionInfo)
        {
            // LastException is cleared only here, so the value reported afterwards comes from this
            // call.
            SMO.LastException = null;
            return SMO.UpgradeDBCompatibility(SMO.GetSMOServer(connectionInfo), connectionInfo.Database);
        }

        /// <summary>
        /// Update DB Compatibility with provided server
        /// </summary>
        /// <param name="connectionInfo">connection to the server containing the database</param>
        /// <param name="database">database that requires updates</param>
        /// <returns>If the database was upgraded returns <c>true</c> else returns <c>false</c></returns>
        public static bool UpgradeDBCompatibility(SqlServerConnectionInfo connectionInfo, string database)
        {
            return SMO.UpgradeDBCompatibility(SMO.GetSMOServer(connectionInfo), database);
        }

        /// <summary>
        /// This will add the provided user to the provided database role on the provided database.
        /// NOTE:  This is from the TEUI, for legacy TEUI compatibility
        /// </summary>
        /// <param name="server">Server where database resides</param>
        /// <param name="database">database containing the role</param>
        /// <param name="saPassword">Admin password</param>
        /// <param name="username">user name</param>
        /// <param name="role">role to use for the user's permissions</param>
        public void AddUserToDatabaseRoleCOM(string server, string database, string saPassword, string username, string role)
        {
            SMO.AddUserToDatabaseRole(server, database, saPassword, username, role);
        }

        /// <summary>
        /// Binds a server login to a database's users.
        /// NOTE:  This is from the TEUI, for legacy TEUI compatibility
        /// </summary>
        /// <param name="server">Server where database resides</param>
        /// <param name="database">database to bind to</param>
        /// <param name="serverLogin">server login to bind</param>
        /// <param name="saPassword">Admin password</param>
        public void BindLoginCOM(string server, string serverLogin, string saPassword, string database)
        {
            SMO.BindLogin(server, serverLogin, saPassword, database);
        }

        /// <summary>
        /// Create a login with the provided credentials
        /// NOTE:  This is from the TEUI, for legacy TEUI compatibility
        /// </summary>
        /// <param name="server">Server where login resides</param>
        /// <param name="saPassword">Admin password</param>
        /// <param name="username">new login</param>
        /// <param name="password">login password</param>
        public void CreateServerLoginCOM(string server, string saPassword, string username, string password)
        {
            SMO.CreateServerLogin(server, saPassword, username, password);
        }

        /// <summary>
        /// This will return true if the provided database has a user with the name of the provided server-login.
        /// NOTE:  This is from the TEUI, for legacy TEUI compatibility
        /// </summary>
        /// <param name="server">Server where database resides</param>
        /// <param name="database">database to check</param>
        /// <param name="serverLogin">server login to check database user bindings</param>
        /// <param name="saPassword">Admin password</param>
        /// <returns><c>true</c> if bindings exist else returns <c>false</c></returns>
        public bool DbUserExistsCOM(string server, string serverLogin, string saPassword, string database)
        {
            if (string.IsNullOrEmpty(server))
            {
                throw new ArgumentNullException("server");
            }
            if (String.IsNullOrEmpty(serverLogin))
            {
                throw new ArgumentNullException("serverLogin");
            }
            if (String.IsNullOrEmpty(database))
            {
                throw new ArgumentNullException("database");
            }

            bool userExists = false;
            // The COM members below connect with Windows authentication. The saPassword parameter
            // is not used to open that connection.
            Server svr = SMO.GetSMOServer(server);
            if (svr == null)
            {
                throw new Exception("Unable to instantiate server: " + server);
            }
            // The database is not checked for existence before it is indexed here.
            Database db = svr.Databases[database];
            userExists = db.Users.Contains(serverLogin);
            return userExists;
        }

        /// <summary>
        /// Returns true if the provided database has a role with the server-login as a member.
        /// NOTE:  This is from the TEUI, for legacy TEUI compatibility
        /// </summary>
        /// <param name="server">Server where database resides</param>
        /// <param name="database">database containing the role</param>
        /// <param name="saPassword">Admin password</param>
        /// <param name="username">server login to check database user bindings</param>
        /// <param name="role">role to check for user's membership</param>
        /// <returns><c>true</c> if the user has the role in the database</returns>
        public bool DbUserHasRoleCOM(string server, string database, string saPassword, string username, string role)
        {
            if (string.IsNullOrEmpty(server))
            {
                throw new ArgumentNullException("server");
            }
            if (String.IsNullOrEmpty(database))
            {
                throw new ArgumentNullException("database");
            }
            if (String.IsNullOrEmpty(username))
            {
                throw new ArgumentNullException("username");
            }
            if (String.IsNullOrEmpty(role))
            {
                throw new ArgumentNullException("role");
            }

            bool userIsInRole = false;
            Server svr = SMO.GetSMOServer(server);

            if (svr == null)
            {
                throw new Exception("Unable to instantiate server: " + server);
            }

            Database db = svr.Databases[database];

            if (!db.Users.Contains(username))
            {
                throw new ArgumentException("Specified login ('" + username + "') is not bound to database '" + database + " ' on '" + svr.Name + "'");
            }
            if (!db.Roles.Contains(role))
            {
                throw new ArgumentException("Specified role ('" + role + "') not found in database '" + database + " ' on '" + svr.Name + "'");
            }

            User dbUser = db.Users[username];
            // Roles are matched ignoring case, and the loop stops at the first match.
            foreach (string r in dbUser.EnumRoles())
            {
                userIsInRole = r.ToLower().Equals(role.ToLower());
                if (userIsInRole)
                {
                    break;
                }
            }
            return userIsInRole;
        }

        /// <summary>
        /// List all databases on the provided server omitting the 'tempdb' and 'master' databases
        /// </summary>
        /// <param name="serverName">the name of the SQL server</param>
        /// <returns>a System.Collections.IEnumerable</returns>
        public System.Collections.IEnumerable ListAvailableDatabasesForSqlServerCOM(string serverName)
        {
            // The predicate excludes tempdb and master, ignoring case. All other databases,
            // including other system databases, are listed.
            Predicate<string> validDb = foo => !foo.Equals("tempdb", StringComparison.OrdinalIgnoreCase) &&
                !foo.Equals("master", StringComparison.OrdinalIgnoreCase);
            BindingList<string> bindingList = new BindingList<string>();
            bindingList = SMO.ListAvailableDatabasesForSqlServer(SMO.GetSMOServer(serverName), validDb);
            return bindingList;
        }

        /// <summary>
        /// List all servers available over the network from this machine
        /// NOTE:  This is from the TEUI, for legacy TEUI compatibility
        /// </summary>
        /// <param name="localOnly">Indicate whether to return only local machine servers or all servers on the network</param>
        /// <returns>a System.Collections.IEnumerable</returns>
        public System.Collections.IEnumerable ListAvailableSqlServersCOM(bool localOnly)
        {
            BindingList<string> bindingList = new BindingList<string>();
            bindingList = SMO.ListAvailableSqlServers(localOnly);
            return bindingList;
        }


        /// <summary>
        /// Will return true if the provided login exists on the provided server.  It will throw an exception if the server doesn't exist, if you're
        /// not an admin on the server, or if the provided login is empty, otherwise it will always return true or false.
        /// NOTE:  This is from the TEUI, for legacy TEUI compatibility
        /// </summary>
        /// <param name="server">Server where login is located</param>
        /// <param name="saPassword">Admin password</param>
        /// <param name="username">server login to check</param>
        public bool ServerLoginExistsCOM(string server, string saPassword, string username)
        {
            if (String.IsNullOrEmpty(server))
            {
                throw new ArgumentNullException("server");
            }
            if (String.IsNullOrEmpty(username))
            {
                throw new ArgumentNullException("username");
            }

            Server svr = SMO.GetSMOServer(server);
            if (svr == null)
            {
                throw new Exception("Unable to instantiate server: " + server);
            }

            bool loginExists = false;
            loginExists = svr.Logins.Contains(username);

            return loginExists;
        }

        private static Urn FindMatchingUrn(DataTable table, string tableName)
        {
            // Only rows whose type is "table" and whose name matches, ignoring case, are
            // considered. If several match, for example the same name in different schemas, the
            // first one is used.
            var urns = (from row in table.AsEnumerable()
                        where row["DatabaseObjectTypes"].ToSafeString().EqualsIgnoreCase("table") &&
                             row["Name"].ToSafeString().EqualsIgnoreCase(tableName)
                        select new Urn(row["Urn"].ToSafeString()));

            return urns.FirstOrDefault();
        }

        /// <summary>
        /// Gets a create statement for the provided table
        /// </summary>
        /// <param name="connectionInfo">Where the table exists</param>
        /// <param name="tableName">Table to create</param>
        /// <returns>CREATE TABLE statement for a specific table</returns>
        public static string CreateTableScript(SqlDBConnectionInfo connectionInfo, string tableName)
        {
            Server server = GetSMOServer(connectionInfo);
            Database database = server.Databases[connectionInfo.Database];

            Urn matchingUrn = null;
            using (DataTable table = database.EnumObjects(DatabaseObjectTypes.Table))
            {
                matchingUrn = FindMatchingUrn(table, tableName);
            }

            // A table name that cannot be found throws instead of returning an empty script.
            if (matchingUrn == null)
            {
                throw new SmoException("Couldn't locate table named '" + tableName + "'");
            }

            Scripter scriptEngine = new Scripter();
            scriptEngine.Server = server;
            ScriptingOptions options = scriptEngine.Options;
            // Headers, schema qualification, collation, constraints, keys, indexes and context
            // statements are all turned off. The script then holds a bare CREATE TABLE statement.
            options.IncludeHeaders = false;
            options.SchemaQualify = false;
            options.SchemaQualifyForeignKeysReferences = false;
            options.NoCollation = true;
            options.DriAllConstraints = false;
            options.DriAll = false;
            options.DriAllKeys = false;
            options.DriIndexes = false;
            options.ClusteredIndexes = false;
            options.NonClusteredIndexes = false;
            options.IncludeDatabaseContext = false;
            options.IncludeDatabaseRoleMemberships = false;
            options.IncludeIfNotExists = false;

            StringCollection scripts = scriptEngine.Script(new[] { matchingUrn });
            // The last statement is taken, because SMO can place SET statements before the CREATE
            // statement in the collection.
            return scripts[scripts.Count - 1];
        }



        #endregion

        #endregion

        #region Properties

        /// <summary>
        /// The last exception that was handled within SMO if Any.
        /// </summary>
        public static Exception LastException { get; private set; }

        #endregion

        #region Events

        public delegate void BackupProgress(int percentComplete);

        public delegate void RestoreProgress(int percentComplete);
        /// <summary>
        /// Raised when percent complete has changed for a running operation
        /// </summary>
        public static event SMO.RestoreProgress RestoreProgressChanged;

        /// <summary>
        /// The SQL restores a SQL server from a backup to the provided database.  It will create
        /// the 'database' if it doesn't exist by first creating a default database with all default settings
        /// (easier/safter than trying to guess all the backed-up database file options).  The moment it attempts to
        /// restore a file, the new database will be removed.  If a Create SQL Login dbObject is sent, along with a username and password
        /// the SQL Login will be created with the db_owner rols on the database that is restored
        /// </summary>
        /// <param name="connectionInfo">The SQL Server being restored to, doesn't include database (which 'could' be theoretically restored to a different database than what was backed up)</param>
        /// <param name="backupDatabaseTo">New database to be created. No default is assumed.</param>
        /// <param name="restoreDatabase">Name of the database in the backup.</param>
        /// <param name="restoreFileNumber">Number of the backup on the backup medium.</param>
        /// <param name="physicalLocation">Full path to a backup file or the name of a device.  A backup device name is not treated as a 
        /// physical file unless physicalLocation isn't rooted (the identifier is treated as a device)</param>
        /// <param name="dbOwnerName">The username of the db owner - always the 'sa' account.</param>
        /// <param name="dbOwnerPassword">The password of the db owner - always 'sa' account</param>
        public static void RestoreDatabase(SqlServerConnectionInfo connectionInfo, string backupDatabaseTo, string restoreDatabase, int restoreFileNumber, string physicalLocation, string dbOwnerName, string dbOwnerPassword)
        {
            if (connectionInfo == null)
            {
                throw new ArgumentNullException("connectionInfo");
            }

            if (String.IsNullOrEmpty(backupDatabaseTo))
            {
                throw new ArgumentNullException("backupDatabaseTo");
            }

            if (String.IsNullOrEmpty(restoreDatabase))
            {
                throw new ArgumentNullException("restoreDatabase");
            }

            if (String.IsNullOrEmpty(physicalLocation))
            {
                throw new ArgumentNullException("physicalLocation");
            }

            Server server = SMO.GetSMOServer(connectionInfo);

            //Create a SQL login, if applicable
            if (!String.IsNullOrEmpty(dbOwnerName) && !String.IsNullOrEmpty(dbOwnerPassword))
            {
                SMO.CreateServerLogin(server, dbOwnerName, dbOwnerPassword);
            }

            //Create a default database to restore over if it doesn't exist yet
            if (!server.Databases.Contains(backupDatabaseTo))
            {
                SMO.CreateDatabase(server, backupDatabaseTo);
            }

            Database db = server.Databases[backupDatabaseTo];

            // The invalid file-name characters are regex-escaped so they can sit inside a
            // character class.
            string invalidPathChars = Regex.Escape(new string(Path.GetInvalidFileNameChars()));
            // The first alternative matches a trailing run of dots, optionally preceded by invalid
            // characters. The second matches any run of invalid characters. Each match becomes a
            // single underscore, so "a:b." becomes "a_b_".
            string pattern = string.Format("([{0}]*\\.+$)|([{0}]+)", invalidPathChars);
            //Insert underscores in place of the invalid characters.
            string safeDbName = Regex.Replace(backupDatabaseTo, pattern, "_"); 

            // The cleaned name is used only for the physical file names. The database itself keeps
            // the name the caller requested.
            string defaultDBFile = System.IO.Path.Combine(db.PrimaryFilePath, safeDbName + ".mdf");
            // If the server has no default log folder configured, the master database's log folder
            // is used instead. This follows the same fallback rule as GetServerDefaultLogfilePath.
            string defaultDBLog = server.DefaultLog;
            if (defaultDBLog.IsNullOrEmpty())
            {
                defaultDBLog = server.MasterDBLogPath;
            }
            defaultDBLog = Path.Combine(defaultDBLog, safeDbName + "_Log.ldf");


            Restore appSql = new Restore();
            BackupDeviceItem device = new BackupDeviceItem(physicalLocation, DeviceType.File);
            appSql.Devices.Add(device);
            appSql.Database = backupDatabaseTo;
            appSql.FileNumber = restoreFileNumber;
            appSql.Action = RestoreActionType.Database;
            // ReadFileList returns the logical files inside the chosen backup set. Type 'd' marks
            // data files and type 'l' marks log files.
            DataTable fileList = appSql.ReadFileList(server);
            foreach (DataRow row in fileList.Rows)
            {
                if (row["Type"].ToString().Equals("d", StringComparison.OrdinalIgnoreCase))
                {
                    // Every data file is relocated to the same .mdf path. A backup with more than
                    // one data file would map all of them onto one physical file.
                    appSql.RelocateFiles.Add(new RelocateFile(row["LogicalName"].ToString(), defaultDBFile));
                }
                else if (row["Type"].ToString().Equals("l", StringComparison.OrdinalIgnoreCase))
                {
                    // Every log file is likewise relocated to the same .ldf path.
                    appSql.RelocateFiles.Add(new RelocateFile(row["LogicalName"].ToString(), defaultDBLog));
                }
            }
            // ReplaceDatabase is required because the target usually exists already. If the target
            // was missing, the blank database created above is now in place to be overwritten by
            // the backup.
            appSql.ReplaceDatabase = true;

            try
            {
                //Kill off any ghost-connections to this database
                server.KillAllProcesses(backupDatabaseTo);
            }
            catch (Exception ex)
            {
                //Someone might actually have permission to do the restore, but not permission to 
                //kill other processes--swallow
                SMO.LastException = ex;
                Diagnostics.WriteLine("Swallowed exception (" + ex.GetType().Name + ") Killing Processes on server: " + ex.ToHumanReadableString(), typeof(SMO).Name);
            }

            // Pooled client connections would otherwise keep sessions open on the target database
            // after the kill.
            SqlConnection.ClearAllPools();
            
            try
            {
                //Perform the restore
                appSql.PercentComplete += new PercentCompleteEventHandler(Restore_PercentComplete);
                // The restore runs on a new connection that uses the supplied username and
                // password, or Windows authentication when that is selected, so it does not reuse
                // the server object created above.
                ServerConnection sc = connectionInfo.UseWindowsAuthentication
                    ? new ServerConnection(connectionInfo.Server)
                    : new ServerConnection(connectionInfo.Server, connectionInfo.Username, connectionInfo.Password);
                //Default command timeout is 30 seconds, set it to 20 minutes for this operation.
                sc.StatementTimeout = 1200;
                // From this point on, server refers to the connection with the extended timeout.
                // The steps that follow the restore use this connection.
                server = new Server(sc);
                appSql.SqlRestore(server);
            }
            finally
            {
                //Detach the restore event so it doesn't linger
                appSql.PercentComplete -= new PercentCompleteEventHandler(Restore_PercentComplete);
            }

            //Make sure the database is set to online - SMO can return before the database can be opened for business (causing slow/confused db queries
            // for the first few db calls inside of DB code)
            db = server.Databases[backupDatabaseTo];
            db.SetOnline();

            server.Refresh();
            db.Refresh();
            try
            {
                // Shrinking with a target of 0 and TruncateOnly releases only the unused space at
                // the end of the log file. A failure here does not stop the restore.
                db.LogFiles[0].Shrink(0, ShrinkMethod.TruncateOnly);
            }
            catch (Exception ex)
            {
                //This is a nice-to-have, not a critical failure; log failure and move on.
                SMO.LastException = ex;
                Diagnostics.WriteLine("Swallowed exception (" + ex.GetType().Name + ") Shrinking the Log File: " + ex.ToHumanReadableString(), typeof(SMO).Name);
            }

            //Get a list of orphaned users (database users that aren't bound to a login)
            IList<string> orphans = SMO.GetOrphanedUsers(server, backupDatabaseTo);

            foreach (string orphan in orphans)
            {
                try
                {
                    // A failure for one orphan is ignored, so the remaining orphans are still
                    // processed.
                    SMO.FixOrphanedUser(server, backupDatabaseTo, orphan);
                }
                catch (Exception)
                {
                }
            }

            // The compatibility upgrade runs last, against the newly restored database.
            SMO.UpgradeDBCompatibility(server, backupDatabaseTo);
        }

        private static void Restore_PercentComplete(object sender, PercentCompleteEventArgs e)
        {
            // The handler is copied to a local variable first, so it cannot be removed between the
            // null check and the call.
            SMO.RestoreProgress handler = SMO.RestoreProgressChanged;
            if (handler != null)
            {
                handler(e.Percent);
            }
        }

        /// <summary>
        /// Returns if the provided server is this machine (is 'localhost' for VELVATEC's purposes of specifying default instance on local host via instance name).
        /// NOTE:  This is from the TEUI, for legacy TEUI compatibility
        /// </summary>
        /// <param name="server">Server owning the database</param>
        /// <returns><c>true</c> if the provided server is this machine</returns>
        public static bool SQLServerIsCurrentMachine(Server server)
        {
            if (server == null)
            {
                throw new ArgumentNullException("server");
            }

            string currentMachine = Environment.MachineName;
            string instanceHost = server.Name;

            // Any instance suffix after a backslash is removed, so only the host name is compared.
            // "(local)" also counts as this machine.
            int pos = instanceHost.IndexOf("\\");
            if (pos > 0)
            {
                instanceHost = instanceHost.Substring(0, pos);
            }

            return currentMachine.Equals(instanceHost, StringComparison.OrdinalIgnoreCase) || instanceHost.Equals("(local)", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// SQL Server may be configured to save backups in a location different from the SQL Data\Backup directory,
        /// set that location, now.
        /// </summary>
        /// <param name="connectionInfo">The server whose backup setting is to be modified</param>
        /// <param name="folder">Path to new backup location</param>
        public static void SetServerBackupFolder(SqlServerConnectionInfo connectionInfo, string folder)
        {
            if (connectionInfo == null)
            {
                throw new ArgumentNullException("connectionInfo");
            }
            if (String.IsNullOrEmpty(folder))
            {
                throw new ArgumentNullException("folder");
            }

            Server server = SMO.GetSMOServer(connectionInfo);
            // Alter writes the new folder to the server, and Refresh reloads the cached properties.
            server.BackupDirectory = folder;
            server.Alter();
            server.Refresh();
        }

        /// <summary>
        /// Sets the default database path for the specified server
        /// </summary>
        /// <param name="connectionInfo">connection infor for the database.</param>
        /// <param name="path">path for the default database</param>
        public static void SetServerDefaultDatabasePath(SqlServerConnectionInfo connectionInfo, string path)
        {
            if (connectionInfo == null)
            {
                throw new ArgumentNullException("connectionInfo", "Parameter 'connectionInfo' can not be null.");
            }

            if (path.IsNullOrEmpty())
            {
                throw new ArgumentNullException("path", "Parameter 'path' can not be null or empty.");
            }

            Server server = SMO.GetSMOServer(connectionInfo);
            server.DefaultFile = path;
            // Alter writes the new path to the server, and Refresh reloads the cached properties.
            server.Alter();
            server.Refresh();
        }

        /// <summary>
        /// Sets the default logfile path for the specified server
        /// </summary>
        /// <param name="connectionInfo">connection infor for the database.</param>
        /// <param name="path">path for the logfile</param>
        public static void SetServerDefaultLogfilePath(SqlServerConnectionInfo connectionInfo, string path)
        {
            if (connectionInfo == null)
            {
                throw new ArgumentNullException("connectionInfo", "Parameter 'connectionInfo' can not be null.");
            }

            if (path.IsNullOrEmpty())
            {
                throw new ArgumentNullException("path", "Parameter 'path' can not be null or empty.");
            }

            Server server = SMO.GetSMOServer(connectionInfo);
            server.DefaultLog = path;
            // Alter writes the new log path to the server, and Refresh reloads the cached
            // properties.
            server.Alter();
            server.Refresh();
        }

        
        #endregion
    }
}
