/*
 * Makes sure a SQL Server database has a version table and the functions and procedures that read
 * and write it, then reports the stored database version and minimum application version. Load is
 * the entry point. It runs BootstrapDB when the version table is missing. Otherwise it runs
 * DoUpgradesIfNeeded when an expected version is given, and then reads versions through
 * GetZENMEDORVersions, which switches to GetMERLDBVersion_Legacy for databases Is4xDB judges old.
 * BootstrapDB creates only absent objects, so it can run repeatedly; DoUpgradesIfNeeded drops
 * objects whose scripts differ so the next bootstrap recreates them.
 */
#region Usings

using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Diagnostics;
using System.Linq;

using VELVATEC.Common.DB;
using static DALRINOR.Common.DB.PCL.DALUtils;
using DALRINOR.Common.DB.PCL;

using DALRINOR.Common.PCL.Security;
using DALRINOR.Entity.Storage.TSQL;
using DALRINOR.Common.Extensions.PCL;

using VELVATEC.ZENMEDOR.Core.Properties;

#endregion

namespace VELVATEC.ZENMEDOR.Core
{
    public class DBVersionInfo : IDBVersionInfoProvider
    {

        /// <summary>
        /// Creates each missing version object (the table, two functions and two procedures) in one
        /// transaction and leaves existing ones alone even if their definition differs. It may also
        /// change connectionInfo.Password, and that change stays with the caller's object.
        /// </summary>
        public static void BootstrapDB(SqlDBConnectionInfo connectionInfo)
        {
            // When the given password fails, each stored candidate is decrypted and tried in turn;
            // the first that connects stays in connectionInfo.Password.
            if (!connectionInfo.TestConnection())
            {
                List<string> passwords = CoreUtils.GetZENMEDORUserPasswords().Select(crypt => Security.ReversableDecrypt("ZENMEDORUser", crypt)).ToList();

                bool valid = false;

                // The password that just failed is dropped so it is not retried; List.Remove drops
                // only its first occurrence.
                passwords.Remove(connectionInfo.Password);
                foreach (string password in passwords)
                {
                    connectionInfo.Password = password;
                    if (connectionInfo.TestConnection())
                    {
                        valid = true;
                        break;
                    }
                }

                // Reached when no candidate connects or the list is empty; connectionInfo.Password
                // then holds the last candidate tried, or is unchanged if there were none.
                if (!valid)
                {
                    throw new CoreException("Invalid credentials for ZENMEDORUser");
                }
            }

            using (var conn = new SqlConnection(connectionInfo.ADONETDTCSafeConnectionString))
            {
                conn.Open();

                using (SqlTransaction trans = conn.BeginTransaction())
                {

                    var dbVersionTableExists = CommonDBUtils.TableExists(trans, Resources.DBVersionInfo_DBVersion_TableName);
                    if (!dbVersionTableExists)
                    {
                        DALRINOR.Common.DB.PCL.DALUtils.Inline.ExecuteNonQuery(trans, Resources.DBVersionInfo_DBVersion_TableDefinition);
                    }

                    var functionExists = CommonDBUtils.FunctionExists(trans, Resources.DBVersionInfo_GetMERLDBVersion_FunctionName);
                    if (!functionExists)
                    {
                        DALRINOR.Common.DB.PCL.DALUtils.Inline.ExecuteNonQuery(trans, Resources.DBVersionInfo_GetMERLDBVersion_FunctionDefinition);
                    }

                    functionExists = CommonDBUtils.FunctionExists(trans, Resources.DBVersionInfo_GetMinAppVersion_FunctionName);
                    if (!functionExists)
                    {
                        // The syscolumns check makes this a no-op on a table that already has the
                        // column, and it runs before the function definition in the same
                        // transaction.
                        string addMinAppVersion = "if not exists (select * from syscolumns where id = object_id('[dbo].DBVersion') and name = 'MinAppVersion') ALTER TABLE dbo.DBVersion ADD MinAppVersion varchar(9) NULL;";

                        Inline.ExecuteNonQuery(trans, addMinAppVersion);
                        Inline.ExecuteNonQuery(trans, Resources.DBVersionInfo_GetMinAppVersion_FunctionDefinition);
                    }

                    var procExists = CommonDBUtils.StoredProcedureExists(trans, Resources.DBVersionInfo_DBVersionInfo_ProcName);
                    if (!procExists)
                    {
                        DALRINOR.Common.DB.PCL.DALUtils.Inline.ExecuteNonQuery(trans, Resources.DBVersionInfo_DBVersionInfo_ProcedureDefinition);
                    }

                    procExists = CommonDBUtils.StoredProcedureExists(trans, Resources.DBVersionInfo_DBVersionInfo_UpdateDBVersion_ProcName);
                    if (!procExists)
                    {
                        DALRINOR.Common.DB.PCL.DALUtils.Inline.ExecuteNonQuery(trans, Resources.DBVersionInfo_DBVersionInfo_UpdateDBVersion_ProcedureDefinition);
                    }

                    // Committing only here makes the creations all-or-nothing: if a statement
                    // throws, the transaction is disposed uncommitted and the earlier creations
                    // roll back.
                    trans.Commit();
                }

                conn.Close();
            }
        }


        private static void DoUpgradesIfNeeded(SqlDBConnectionInfo connectionInfo, Version expectedMERLDBVersion)
        {
            //make sure the application defined portions of the db bootstrap are up to date
            BootstrapDB(connectionInfo);

            Version startingZENMEDORVersion = new Version("0.0.0.0");
            Version minAppVersion = null;
            using (var scope = new LocalTransactionScope(connectionInfo))
            {
                // Read the current version
                GetZENMEDORVersions(connectionInfo, out startingZENMEDORVersion, out minAppVersion);

                scope.Complete();
            }

            // If needed, run the upgrades
            if (startingZENMEDORVersion < expectedMERLDBVersion)
            {
                // Set when any of the three checked objects is dropped, so a single bootstrap pass
                // recreates all that were removed.
                bool needToReBootstrap = false;

                //drop bootstrap procedures if necessary
                var existingProcedure = CommonDBUtils.GetProcedureScript(connectionInfo, Resources.DBVersionInfo_DBVersionInfo_ProcName).Replace(" ", string.Empty).ToLower();
                // Both scripts lose their spaces and are lowercased, so differences only in
                // spacing or letter case do not count, while differing tabs or line breaks do.
                var requiredProcedure = Resources.DBVersionInfo_DBVersionInfo_ProcedureDefinition.Replace(" ", string.Empty).ToLower();
                if (existingProcedure != requiredProcedure)
                {
                    needToReBootstrap = true;

                    CommonDBUtils.DropStoredProcedure(connectionInfo, Resources.DBVersionInfo_DBVersionInfo_ProcName);
                }

                var existingFunction = CommonDBUtils.GetFunctionScript(connectionInfo, Resources.DBVersionInfo_GetMinAppVersion_FunctionName).Replace(" ", string.Empty).ToLower();
                // The GetMinAppVersion function is compared the same way; the table and the
                // GetMERLDBVersion function are not checked here.
                requiredProcedure = Resources.DBVersionInfo_GetMinAppVersion_FunctionDefinition.Replace(" ", string.Empty).ToLower();
                if (existingFunction != requiredProcedure)
                {
                    needToReBootstrap = true;

                    CommonDBUtils.DropFunction(connectionInfo, Resources.DBVersionInfo_GetMinAppVersion_FunctionName);
                }

                existingProcedure = CommonDBUtils.GetProcedureScript(connectionInfo, Resources.DBVersionInfo_DBVersionInfo_UpdateDBVersion_ProcName).Replace(" ", string.Empty).ToLower();
                requiredProcedure = Resources.DBVersionInfo_DBVersionInfo_UpdateDBVersion_ProcedureDefinition.Replace(" ", string.Empty).ToLower();
                if (existingProcedure != requiredProcedure)
                {
                    needToReBootstrap = true;

                    CommonDBUtils.DropStoredProcedure(connectionInfo, Resources.DBVersionInfo_DBVersionInfo_UpdateDBVersion_ProcName);
                }

                if (needToReBootstrap)
                {
                    // BootstrapDB skips objects still present, so this recreates only the dropped
                    // ones.
                    BootstrapDB(connectionInfo);
                }

            }
        }


        private static void GetZENMEDORVersions(SqlDBConnectionInfo connectionInfo, out Version dbVersion, out Version minAppVersion)
        {
            var emptyversion = new Version("0.0.0.0");

            minAppVersion = emptyversion;
            dbVersion = emptyversion;

            // A database without the DBVersionInfo procedure is read through the legacy text
            // column, and its minimum app version stays 0.0.0.0.
            if (Is4xDB(connectionInfo))
            {
                dbVersion = GetMERLDBVersion_Legacy(connectionInfo);
                return;
            }

            string commandText = "SELECT * FROM " + Resources.DBVersionInfo_GetMERLDBVersion_FunctionName + "();";
            // Tells GetDataSet how many result sets the batch yields: 1 for the version function
            // alone, 2 when the minimum-version query is appended.
            byte returnTables = 1;

            if (CommonDBUtils.FunctionExists(connectionInfo, Resources.DBVersionInfo_GetMinAppVersion_FunctionName))
            {
                commandText += "SELECT * FROM " + Resources.DBVersionInfo_GetMinAppVersion_FunctionName + "()";
                returnTables++;
            }

            using (var data = Inline.GetDataSet(connectionInfo, commandText, returnTables))
            {
                using (var table = data.Tables[0])
                {
                    if (table.Rows.Count == 0)
                    {
                        dbVersion = emptyversion;
                        minAppVersion = emptyversion;
                        return;
                    }

                    var r = table.Rows[0];
                    // The unboxing casts need each column to come back as int. Version's
                    // constructor takes major, minor, build, revision, so the build column becomes
                    // the third part: major 5, minor 2, build 3, revision 7 give 5.2.3.7.
                    int major = (int)r["major"];
                    int minor = (int)r["minor"];
                    int revision = (int)r["revision"];
                    int build = (int)r["build"];

                    dbVersion = new Version(major, minor, build, revision);
                }

                if (data.Tables.Count > 1)
                {
                    using (var version2 = data.Tables[1])
                    {
                        if (version2.Rows.Count == 0)
                        {
                            minAppVersion = emptyversion;
                            return;
                        }

                        var r2 = version2.Rows[0];
                        int major2 = (int)r2["major"];
                        int minor2 = (int)r2["minor"];
                        int revision2 = (int)r2["revision"];
                        int build2 = (int)r2["build"];

                        minAppVersion = new Version(major2, minor2, build2, revision2);
                    }
                }
            }
        }


        private static Version GetMERLDBVersion_Legacy(SqlDBConnectionInfo connectionInfo)
        {
            Version dbVersion = new Version();
            int major = 0;
            int minor = 0;
            int revision = 0;

            using (var scope = new LocalTransactionScope(connectionInfo))
            {
                using (DbCommand cmd = scope.CreateCommand())
                {
                    cmd.CommandType = CommandType.Text;
                    cmd.CommandText = "SELECT DBVersion FROM dbo.DBVersion";
                    using (DbDataReader reader = cmd.ExecuteReader(CommandBehavior.SingleRow))
                    {

                        if (reader.HasRows)
                        {
                            reader.Read();
                            string[] versionParts = reader["DBVersion"].ToString().Split('.');
                            int.TryParse(versionParts[0], out major);
                            if (versionParts.Length > 1)
                            {
                                int.TryParse(versionParts[1], out minor);
                            }

                            if (versionParts.Length > 2)
                            {
                                int.TryParse(versionParts[2], out revision);
                            }
                        }

                    }
                    dbVersion = new Version(major, minor, 0, revision);
                }

                scope.Complete();
            }
            return dbVersion;
        }


        /// <summary>
        /// The procedure name here is a literal, not a resource value; its absence marks the older
        /// layout.
        /// </summary>
        private static bool Is4xDB(SqlDBConnectionInfo connectionInfo)
        {
            return !CommonDBUtils.StoredProcedureExists(connectionInfo, "DBVersionInfo");
        }


        /// <summary>
        /// emptyCommand is used only for the table check; bootstrap, upgrades and version reads go
        /// through connectionInfo.
        /// </summary>
        public static DBVersionInfo Load(SqlDBConnectionInfo connectionInfo, DbCommand emptyCommand, Version expectedMERLDBVersion)
        {
            if (connectionInfo == null)
            {
                throw new ArgumentNullException("connectionInfo", "Parameter 'connectionInfo' can not be null.");
            }

            if (emptyCommand == null)
            {
                throw new ArgumentNullException("emptyCommand", "Parameter 'emptyCommand' can not be null.");
            }

            Version emptyversion = new Version("0.0.0.0");

            //does the db version info table/procedure exist?
            Boolean procExists = CommonDBUtils.TableExists(emptyCommand, Resources.DBVersionInfo_DBVersion_TableName);
            if (!procExists)
            {
                //bootstrap a not fully configured app
                BootstrapDB(connectionInfo);
                return new DBVersionInfo(emptyversion, emptyversion, connectionInfo, expectedMERLDBVersion);
            }

            //if version tables and procs exist, let's make sure they're up to date
            if (expectedMERLDBVersion != null)
            {
                // A null expected version, which the overloads without one pass, skips the upgrade
                // check.
                DoUpgradesIfNeeded(connectionInfo, expectedMERLDBVersion);
            }

            Version dbVersion = emptyversion;
            Version minAppVersion = emptyversion;
            GetZENMEDORVersions(connectionInfo, out dbVersion, out minAppVersion);

            return new DBVersionInfo(dbVersion, minAppVersion, connectionInfo, expectedMERLDBVersion);
        }


        public static DBVersionInfo Load(SqlDBConnectionInfo connectionInfo, SqlTransaction transaction, Version expectedZENMEDORDbVersion)
        {
            if (connectionInfo == null)
            {
                throw new ArgumentNullException("connectionInfo", "Parameter 'connectionInfo' can not be null.");
            }

            if (transaction == null)
            {
                throw new ArgumentNullException("transaction", "Parameter 'transaction' can not be null.");
            }

            // Binding the command to the caller's transaction runs the table check inside it;
            // committing or rolling back stays with the caller.
            using (var cmd = transaction.Connection.CreateCommand())
            {
                cmd.Transaction = transaction;
                return Load(connectionInfo, cmd, expectedZENMEDORDbVersion);
            }
        }


        public static DBVersionInfo Load(SqlDBConnectionInfo connectionInfo, SqlTransaction transaction)
        {
            return Load(connectionInfo, transaction, null);
        }


        public static DBVersionInfo Load(SqlDBConnectionInfo connectionInfo, Version expectedZENMEDORDbVersion)
        {
            DBVersionInfo dvi = null;

            // Complete is reached only if Load returns without throwing.
            using (var scope = new LocalTransactionScope(connectionInfo))
            {
                using (var cmd = scope.CreateCommand())
                {
                    dvi = Load(connectionInfo, cmd, expectedZENMEDORDbVersion);
                }

                scope.Complete();
            }
            return dvi;
        }


        public static DBVersionInfo Load(SqlDBConnectionInfo connectionInfo)
        {
            return Load(connectionInfo, (Version)null);
        }


        private static void UpdateDBVersionInfo(SqlDBConnectionInfo connectionInfo, Version dbVersion)
        {
            if (connectionInfo == null)
            {
                throw new ArgumentNullException("connectionInfo", "Parameter 'connectionInfo' can not be null.");
            }

            using (var scope = new LocalTransactionScope(connectionInfo))
            {
                using (DbCommand cmd = scope.CreateCommand())
                {
                    UpdateDBVersionInfo(cmd, dbVersion);
                }

                scope.Complete();
            }
        }


        private static void UpdateDBVersionInfo(DbCommand emptyCommand, Version dbVersion)
        {
            if (emptyCommand == null)
            {
                throw new ArgumentNullException("emptyCommand", "Parameter 'emptyCommand' can not be null.");
            }

            emptyCommand.CommandType = CommandType.StoredProcedure;
            emptyCommand.CommandText = Resources.DBVersionInfo_DBVersionInfo_UpdateDBVersion_ProcName;
            emptyCommand.AddParameterWithValue("@DBVersion", (dbVersion == null ? null : dbVersion.ToString()));

            emptyCommand.ExecuteNonQuery();
        }


        public Version CurrentDBVersion
        {
            [DebuggerStepThrough]
            get
            {
                return _DBVersion;
            }
        }


        public Version ExpectedVersion
        {
            [DebuggerStepThrough]
            get
            {
                return _ExpectedDBVersion;
            }
        }


        public Version MinAppVersion
        {
            [DebuggerStepThrough]
            get
            {
                return _MinAppVersion;
            }
        }


        public DBVersionInfo(Version expectedDBVersion)
        {
            _ExpectedDBVersion = expectedDBVersion;
            _DBVersion = new Version("0.0.0.0");
            _MinAppVersion = _DBVersion;
        }


        private DBVersionInfo(Version dbVersion, Version minAppVersion, SqlDBConnectionInfo connectionInfo, Version expectedDBVersion)
            : this(expectedDBVersion)
        {
            _DBVersion = dbVersion;
            _MinAppVersion = minAppVersion;
            _ConnectionInfo = connectionInfo;
        }


        /// <summary>
        /// Keeps the connection info, including any password BootstrapDB switched to, for later
        /// SetVersion calls.
        /// </summary>
        public void Bootstrap(SqlDBConnectionInfo connectionInfo)
        {
            BootstrapDB(connectionInfo);
            _ConnectionInfo = connectionInfo;
        }


        /// <summary>
        /// Writes only a version higher than the one read at load. A lower, equal or null version
        /// returns early, since Version treats a null left side as less than or equal. Needs
        /// _ConnectionInfo from Load or Bootstrap; otherwise UpdateDBVersionInfo throws
        /// ArgumentNullException.
        /// </summary>
        public void SetVersion(Version version)
        {
            if (version <= _DBVersion)
            {
                return;
            }

            UpdateDBVersionInfo(_ConnectionInfo, version);
        }


        public override string ToString()
        {
            return string.Format("DBVersion: {0}, Minimum App Version: {1}", _DBVersion.ToString(), _MinAppVersion.ToString());
        }

        private Version _DBVersion;
        private Version _ExpectedDBVersion;
        private Version _MinAppVersion;

        SqlDBConnectionInfo _ConnectionInfo;

    }
}
