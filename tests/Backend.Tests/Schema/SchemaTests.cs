using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using DALRINOR.Common.DB.PCL;
using DALRINOR.Entity.Storage.TSQL;
using DALRINOR.Entity.Storage.TSQL.ScriptEngine;
using VELVATEC.ZENMEDOR.Core;
using Xunit;

namespace Backend.Tests
{
    /// <summary>
    /// The program's database as its own scripts (VELVATEC.ZENMEDOR.Core/DatabaseScripts) make it on the
    /// SQL Server stand-in, serving the jobs' own classes.
    /// </summary>
    public class SchemaTests
    {
        /// <summary>
        /// A new database with the scripts run in the order the script engine gives them, batch by batch as SMO's
        /// ServerConnection splits them on GO (the engine's own run is tested in ScriptEngineRunTests).
        /// </summary>
        private static SqlDBConnectionInfo CreateDatabase(string name)
        {
            var port = Environment.GetEnvironmentVariable("SQLSERVER_STANDIN_PORT");
            Assert.False(string.IsNullOrEmpty(port), "SQLSERVER_STANDIN_PORT is not set: source stubs/start-services.sh first");
            var user = Environment.GetEnvironmentVariable("SQLSERVER_STANDIN_USER");
            var password = Environment.GetEnvironmentVariable("SQLSERVER_STANDIN_PASSWORD");
            // master is used here because the database being made cannot yet be the connection's
            // own.
            var master = new SqlDBConnectionInfo("127.0.0.1," + port, "master", user, password, false);
            // Each test uses a fixed name, so a database left by an earlier run is dropped before
            // it is made again.
            DALUtils.Inline.ExecuteNonQuery(master, "IF DB_ID('" + name + "') IS NOT NULL DROP DATABASE [" + name + "]");
            DALUtils.Inline.ExecuteNonQuery(master, "CREATE DATABASE [" + name + "]");
            var db = new SqlDBConnectionInfo(master.Server, name, user, password, false);
            new DBVersionInfo(null).Bootstrap(db); // as start.sh makes the database: the version objects first

            // Walks up from the test binaries' folder to the source tree, so the scripts are read
            // where they are kept. TrimEnd drops BaseDirectory's trailing separator; without it
            // GetDirectoryName would return the same folder and the loop would not climb.
            var root = AppDomain.CurrentDomain.BaseDirectory;
            while (!Directory.Exists(Path.Combine(root, "VELVATEC.ZENMEDOR.Core")))
                root = Path.GetDirectoryName(root.TrimEnd(Path.DirectorySeparatorChar));
            var engine = new ScriptEngine<VELVATEC.ZENMEDOR.Core.Script>(Path.Combine(root, "VELVATEC.ZENMEDOR.Core", "DatabaseScripts"), null);
            // GO is a client batch separator, not T-SQL, so the text is split on a line holding
            // only GO, in any case, with optional whitespace. For example, "CREATE TABLE
            // ...\nGO\nCREATE VIEW ..." runs as two batches. A batch holding only comments and
            // whitespace, such as the text after the last GO, is skipped. Comments are stripped
            // only for that check; each batch is sent as written, in the order the engine gives.
            foreach (var script in engine.Scripts)
                foreach (var batch in Regex.Split(script.Contents, @"^\s*GO\s*$", RegexOptions.Multiline | RegexOptions.IgnoreCase))
                    if (Regex.Replace(batch, "--[^\n]*", string.Empty).Trim().Length > 0)
                        DALUtils.Inline.ExecuteNonQuery(db, batch);
            return db;
        }

        [Fact]
        public void VersionCheckAtStartReportsUpToDateOnceTheScriptsVersionIsRecorded()
        {
            var db = CreateDatabase("SchemaVersion");
            // The expected version is read from the release version attribute of the
            // VELVATEC.ZENMEDOR assembly, which is loaded by name and must resolve from the test's
            // output.
            var expected = ((DALRINOR.Common.PCL.ApplicationReleaseVersionAttribute)Attribute.GetCustomAttribute(
                System.Reflection.Assembly.Load("VELVATEC.ZENMEDOR"), typeof(DALRINOR.Common.PCL.ApplicationReleaseVersionAttribute))).Version;

            // The scripts leave the empty database's version; the script engine then records the version reached.
            var version = DBVersionInfo.Load(db, expected);
            Assert.Equal(new Version(0, 0, 0, 0), version.CurrentDBVersion);
            version.SetVersion(expected);

            Assert.False(DBVersionInfo.Load(db, expected).CurrentDBVersion < expected);
            // A version one major ahead of the recorded one (e.g. 3.x becomes 4.0) must show the
            // database as behind.
            var newer = new Version(expected.Major + 1, 0);
            Assert.True(DBVersionInfo.Load(db, newer).CurrentDBVersion < newer);
        }

        [Fact]
        public void VersionCheckOnAnOlderDatabaseReplacesAnOutdatedMinAppVersionFunction()
        {
            var db = CreateDatabase("SchemaMinAppFunction");
            DALUtils.Inline.ExecuteNonQuery(db, "DROP FUNCTION dbo.GetMinAppVersion");
            DALUtils.Inline.ExecuteNonQuery(db, "CREATE FUNCTION dbo.GetMinAppVersion() RETURNS TABLE AS RETURN (SELECT 1 AS major, 0 AS minor, 0 AS build, 0 AS revision)");

            // Only the side effect of Load is checked here; the returned info is not used.
            DBVersionInfo.Load(db, new Version(5, 0));

            // PARSENAME appears in the current function body and not in the one created above.
            Assert.Contains("PARSENAME", CommonDBUtils.GetFunctionScript(db, "GetMinAppVersion"));
        }

        [Fact]
        public void UserSessionIsWrittenListedForOtherUsersAndRemoved()
        {
            var db = CreateDatabase("SchemaSessions");
            var me = new ZENMEDORUserInfo { UserName = "estimator", Password = "secret" };
            // The overseer is static. xUnit runs one class's tests one at a time by default, and
            // each test clears it in its finally.
            CoreDBUtils.ZENMEDOROverseer = new ZENMEDOROverseer(db, me, null);
            try
            {
                // Both users are saved first, so they have IDs for their sessions and for the
                // LastLogin query.
                me.Save();
                var other = new ZENMEDORUserInfo { UserName = "inspector", Password = "secret" };
                other.Save();

                // The other user's session stays open while this user's sessions are listed; both
                // sessions are gone after the outer block.
                using (new UserSessionInfo(other, db))
                {
                    using (var mine = new UserSessionInfo(me, db))
                    {
                        // Only the other user's session is listed; its columns come from dbo.UserSessions in the
                        // order UserSessionInfo's INSERT (no column list) writes them.
                        var sessions = mine.GetUserSessionsTable();
                        Assert.Equal(new[] { "inspector" }, sessions.Rows.Cast<DataRow>().Select(r => (string)r["User Name"]));
                        Assert.Equal(Environment.MachineName, sessions.Rows[0]["Computer"]);
                    }
                    // The as cast turns DBNull into null, so this fails if LastLogin was never
                    // written.
                    Assert.NotNull(DALUtils.Inline.GetScalar(db, "SELECT LastLogin FROM dbo.UserInfo WHERE ID=@ID", "@ID", me.ID) as DateTime?);
                }
                // With both sessions disposed, no rows remain: disposing a session removes its
                // row.
                Assert.Equal(0, Convert.ToInt32(DALUtils.Inline.GetScalar(db, "SELECT COUNT(*) FROM dbo.UserSessions")));
            }
            finally
            {
                CoreDBUtils.ZENMEDOROverseer = null;
            }
        }

        [Fact]
        public void VendorDeleteRefusesAVendorWithBidsAndDeletesAnUnusedOne()
        {
            var db = CreateDatabase("SchemaVendors");
            CoreDBUtils.ZENMEDOROverseer = new ZENMEDOROverseer(db, new ZENMEDORUserInfo(), null);
            try
            {
                // The ID already carries the leading underscore that Vendor.Save adds to a new
                // vendor's ID.
                DALUtils.Inline.ExecuteNonQuery(db, "INSERT INTO dbo.Vendor (ID, Name, Inactive) VALUES (@ID, @Name, 0)", "@ID", "_PAVE", "@Name", "Paving Co");
                // A single bid referring to the vendor is enough for the delete to be refused.
                DALUtils.Inline.ExecuteNonQuery(db, "INSERT INTO dbo.Bids (ContractID, BidItemID, BidderID, Bid) VALUES (1, 1, @ID, 12.5)", "@ID", "_PAVE");

                // VENDOR_Delete's return value: 1 while the vendor has bids, 0 once deleted.
                Assert.Equal("Vendor is in use.", Vendor.Delete("_PAVE"));
                DALUtils.Inline.ExecuteNonQuery(db, "DELETE FROM dbo.Bids");
                // An empty string means the delete went through.
                Assert.Equal(string.Empty, Vendor.Delete("_PAVE"));
                Assert.Equal(0, Convert.ToInt32(DALUtils.Inline.GetScalar(db, "SELECT COUNT(*) FROM dbo.Vendor")));
            }
            finally
            {
                CoreDBUtils.ZENMEDOROverseer = null;
            }
        }

        [Fact]
        public void NewVendorIsInsertedRefusedUnderATakenNameLoadedAndUpdated()
        {
            CoreDBUtils.ZENMEDOROverseer = new ZENMEDOROverseer(CreateDatabase("SchemaVendorSave"), new ZENMEDORUserInfo(), null);
            try
            {
                var vendor = Vendor.CreateNew();
                vendor.ID = "PAVE";
                vendor.Name = "Paving Co";
                vendor.City = "Town";
                // Save returns an empty string on success and a message otherwise.
                Assert.Equal(string.Empty, vendor.Save());
                var twin = Vendor.CreateNew();
                twin.ID = "PAVE2";
                twin.Name = "Paving Co";
                // The name is refused even though the ID differs.
                Assert.Equal("Insert Failed, Duplicate Name", twin.Save());

                // A new vendor's ID gets the leading underscore; a loaded one saves as an update.
                vendor = Vendor.Load("_PAVE");
                Assert.Equal("Town", vendor.City);
                vendor.Inactive = true;
                Assert.Equal(string.Empty, vendor.Save());
                Assert.True(Vendor.Load("_PAVE").Inactive);
            }
            finally
            {
                CoreDBUtils.ZENMEDOROverseer = null;
            }
        }

        [Fact]
        public void BidProjectIsCreatedFromTheDefaultEstimate()
        {
            var db = CreateDatabase("SchemaBids");
            var me = new ZENMEDORUserInfo { UserName = "estimator", Password = "secret" };
            CoreDBUtils.ZENMEDOROverseer = new ZENMEDOROverseer(db, me, null);
            try
            {
                me.Save();
                // The ID 7 ties the Contract, Project, Estimate and EstimateItem rows together.
                // Pay item 100 in spec year '2020' joins EstimateItem to zlkPayItemCodes.
                DALUtils.Inline.ExecuteNonQuery(db, "INSERT INTO dbo.Contract (ID, ContractID, Description, Inactive, ContractYear, WorkType, Server_CheckedOut, JALLETEC) VALUES (7, 'C-7', 'Main St', 0, 2026, 1, 0, 0)");
                DALUtils.Inline.ExecuteNonQuery(db, "INSERT INTO dbo.Project (ID, ContractID, ProjectNumber, Server_CheckedOut) VALUES (1, 7, 'P-1', 0)");
                // DefaultEstimate = 1 marks this as the estimate the bid project is built from.
                DALUtils.Inline.ExecuteNonQuery(db, "INSERT INTO dbo.Estimate (ContractID, ProjectID, ID, DateCreated, DateLastEdit, SortCol1, SortCol2, SortCol3, DefaultEstimate, Server_CheckedOut) VALUES (7, 1, 1, GETDATE(), GETDATE(), 0, 0, 0, 1, 0)");
                DALUtils.Inline.ExecuteNonQuery(db, "INSERT INTO dbo.EstimateItem (ContractID, ProjectID, EstimateID, ID, PayItemCode, SpecYear, Quantity, UnitPrice, CategoryID) VALUES (7, 1, 1, 1, 100, '2020', 10.5, 2.25, 1)");
                // There is no column list, so the values follow zlkPayItemCodes' column order.
                DALUtils.Inline.ExecuteNonQuery(db, "INSERT INTO dbo.zlkPayItemCodes VALUES ('2020', 100, 'Asphalt', 'TON', 0, 0)");

                // Inside its LocalTransactionScope the new project reads its checker-out's name through the provider.
                var project = BidProject.CreateBidProject(7, BidGroup.PayItemCode, new DateTime(2026, 5, 1), me.ID);
                // There is one bid item, carrying the estimate item's 10.5 quantity, and one saved
                // row for contract 7.
                Assert.Equal(10.5m, project.BidItems.Values.Single().Quantity);
                Assert.Equal(1, Convert.ToInt32(DALUtils.Inline.GetScalar(db, "SELECT COUNT(*) FROM dbo.BidItems WHERE ContractID=7")));
            }
            finally
            {
                CoreDBUtils.ZENMEDOROverseer = null;
            }
        }
    }
}
