using System;
using System.IO;
using System.Linq;
using DALRINOR.Common.DB.PCL;
using DALRINOR.Entity.Storage.TSQL;
using DALRINOR.Entity.Storage.TSQL.ScriptEngine;
using Xunit;

namespace Backend.Tests
{
    /// <summary>
    /// DALRINOR.Entity.Storage.TSQL's script engine running the program's own database scripts (VELVATEC.ZENMEDOR.Core/DatabaseScripts,
    /// versioned by VELVATEC.ZENMEDOR.Core.Script) on a new database of the SQL Server stand-in: GO batches through SMO's
    /// ServerConnection in one transaction, then its history and the new version.
    /// </summary>
    public class ScriptEngineRunTests
    {
        /// <summary>
        /// Keeps the version in memory so the test can read what the engine sets through
        /// SetVersion. Bootstrap does nothing because the test creates the database itself.
        /// </summary>
        private sealed class VersionInfo : IDBVersionInfoProvider
        {
            public Version CurrentDBVersion { get; set; }
            public Version ExpectedVersion { get; set; }
            public void SetVersion(Version version) { CurrentDBVersion = version; }
            public void Bootstrap(SqlDBConnectionInfo connectionInfo) { }
        }

        [Fact]
        public void TheProgramsScriptsRunOnANewDatabaseAndAreRecorded()
        {
            string port = Environment.GetEnvironmentVariable("SQLSERVER_STANDIN_PORT");
            // Fails at once with the cause when the server is not running, instead of later with a
            // connection error.
            Assert.False(string.IsNullOrEmpty(port), "SQLSERVER_STANDIN_PORT is not set: start the SQL Server stand-in (stubs/start-services.sh).");
            string user = Environment.GetEnvironmentVariable("SQLSERVER_STANDIN_USER"), password = Environment.GetEnvironmentVariable("SQLSERVER_STANDIN_PASSWORD");
            var master = new SqlDBConnectionInfo("127.0.0.1," + port, "master", user, password, false);
            // A fresh name on each run (a GUID in "N" form is 32 hex digits with no hyphens), so
            // no tables or history are left over from an earlier run.
            string database = "Scripts_" + Guid.NewGuid().ToString("N");
            DALUtils.Inline.ExecuteNonQuery(master, "CREATE DATABASE [" + database + "]");
            var db = new SqlDBConnectionInfo(master.Server, database, user, password, false);
            // Set before the engine is built, so anything that reads DbDAL.Common works on this
            // new database and not on one from an earlier test.
            DbDAL.Common = new CommonDbDAL(db); // as the program's start (VELVATEC.ZENMEDOR Program.cs) registers it
            var root = AppDomain.CurrentDomain.BaseDirectory;
            // Walks up from the test binaries to the folder holding VELVATEC.ZENMEDOR.Core.
            // TrimEnd is needed because with a trailing separator GetDirectoryName would return
            // the same folder. If no ancestor has it, root ends up null and Path.Combine throws.
            while (!Directory.Exists(Path.Combine(root, "VELVATEC.ZENMEDOR.Core")))
                root = Path.GetDirectoryName(root.TrimEnd(Path.DirectorySeparatorChar));
            var versionInfo = new VersionInfo { CurrentDBVersion = new Version(0, 0, 0, 1), ExpectedVersion = new Version(5, 0) };

            var engine = new ScriptEngine<VELVATEC.ZENMEDOR.Core.Script>(versionInfo, db, Path.Combine(root, "VELVATEC.ZENMEDOR.Core", "DatabaseScripts"), null);
            // Counted before running, because afterwards nothing is left to run.
            int toRun = engine.GetScriptsToRun().Count();
            engine.ExecuteScripts();

            // More than one script, so the history count checks one row per script and not a
            // single row.
            Assert.True(toRun > 1);
            Assert.Equal(new Version(5, 0), versionInfo.CurrentDBVersion);
            // One history row a script, keyed on its path (several finish within one millisecond).
            Assert.Equal(toRun, Convert.ToInt32(DALUtils.Inline.GetScalar(db, "SELECT COUNT(*) FROM [dbo].[ScriptEngineHistory] WHERE [Version] = '5.0'")));
            // OBJECT_ID returns an int only when the table exists and NULL otherwise.
            Assert.IsType<int>(DALUtils.Inline.GetScalar(db, "SELECT OBJECT_ID('dbo.BL_Filter')"));
        }

        [Fact]
        public void ScriptsOfSeveralVersionsLeaveTheNewestVersionAndNothingToRun()
        {
            string port = Environment.GetEnvironmentVariable("SQLSERVER_STANDIN_PORT");
            string user = Environment.GetEnvironmentVariable("SQLSERVER_STANDIN_USER"), password = Environment.GetEnvironmentVariable("SQLSERVER_STANDIN_PASSWORD");
            var master = new SqlDBConnectionInfo("127.0.0.1," + port, "master", user, password, false);
            string database = "Versions_" + Guid.NewGuid().ToString("N");
            DALUtils.Inline.ExecuteNonQuery(master, "CREATE DATABASE [" + database + "]");
            var db = new SqlDBConnectionInfo(master.Server, database, user, password, false);
            DbDAL.Common = new CommonDbDAL(db);
            string root = Path.Combine(Path.GetTempPath(), "versions_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(root);
            // Here the leading "-- DBVersion" line sets each script's version, since the folder
            // name carries none.
            File.WriteAllText(Path.Combine(root, "a_crew.sql"), "-- DBVersion: 1.0\nCREATE TABLE dbo.Crew (ID int NOT NULL)");
            File.WriteAllText(Path.Combine(root, "b_shift.sql"), "-- DBVersion: 2.0\nCREATE TABLE dbo.Shift (ID int NOT NULL)");
            var versionInfo = new VersionInfo { CurrentDBVersion = new Version(0, 0, 0, 1), ExpectedVersion = new Version(2, 0) };
            try
            {
                var engine = new ScriptEngine<VELVATEC.ZENMEDOR.Core.Script>(versionInfo, db, root, null);
                engine.ExecuteScripts();

                // The next start finds the database at the newest version run and runs nothing again.
                Assert.Equal(new Version(2, 0), versionInfo.CurrentDBVersion);
                Assert.Empty(engine.GetScriptsToRun());
            }
            finally
            {
                Directory.Delete(root, true);
            }
        }
    }
}
