/*
 * Tests VELVATEC.Common.DB against a SQL Server reached through the SQLSERVER_STANDIN_PORT, _USER
 * and _PASSWORD variables. It covers bulk text import, nested LocalTransactionScope, the
 * application version check, and the database diagnostics and script versioning windows. Database
 * creates a named database once and returns connection info bound to it, so each test drops and
 * recreates its own tables first. The windows are driven through private fields and methods,
 * reached by reflection and ModalDriver.Field, while the message loop is pumped by hand.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using System.Windows.Forms;
using DALRINOR.Common.DB.PCL;
using DALRINOR.Common.PCL;
using DALRINOR.Entity.Storage.TSQL;
using DALRINOR.Entity.Storage.TSQL.ScriptEngine;
using VELVATEC.Common.DB;
using Xunit;

namespace Backend.Tests
{
    /// <summary>
    /// VELVATEC.Common.DB's database jobs on the SQL Server stand-in (stubs/SqlServer), which the start
    /// script runs on 127.0.0.1 and names through SQLSERVER_STANDIN_PORT/_USER/_PASSWORD; and its
    /// database diagnostics and script versioning windows.
    /// </summary>
    public class CommonDBTests
    {
        /// <summary>
        /// Connects at server level, creates the database only when DB_ID finds none, then returns
        /// info bound to it; later calls with the same name reuse the existing database. The name
        /// is pasted into the SQL unquoted, so it must stay a plain identifier.
        /// </summary>
        private static SqlDBConnectionInfo Database(string name)
        {
            var port = Environment.GetEnvironmentVariable("SQLSERVER_STANDIN_PORT");
            Assert.False(string.IsNullOrEmpty(port), "SQLSERVER_STANDIN_PORT is not set: source stubs/start-services.sh first");
            var user = Environment.GetEnvironmentVariable("SQLSERVER_STANDIN_USER");
            var password = Environment.GetEnvironmentVariable("SQLSERVER_STANDIN_PASSWORD");
            var server = new SqlServerConnectionInfo("127.0.0.1," + port, user, password);
            DALUtils.Inline.ExecuteNonQuery(server, "IF DB_ID('" + name + "') IS NULL CREATE DATABASE [" + name + "]");
            return new SqlDBConnectionInfo(server, name);
        }

        [Fact]
        public void BulkFileImporterLoadsDelimitedFileIntoTable()
        {
            var db = Database("CommonDBBulk");
            DbDAL.Common = new CommonDbDAL(db); // as the program's start (VELVATEC.ZENMEDOR Program.cs) registers it
            DALUtils.Inline.ExecuteNonQuery(db, "IF OBJECT_ID('dbo.BidItem') IS NOT NULL DROP TABLE dbo.BidItem");
            DALUtils.Inline.ExecuteNonQuery(db, "CREATE TABLE dbo.BidItem (ID int IDENTITY(1,1) NOT NULL, ItemNo varchar(10) NOT NULL, Quantity int NOT NULL, Price decimal(10,2) NULL, Active bit NOT NULL DEFAULT ((1)))");
            // The pre-existing 'OLD' row lets the assertion show that the import empties the table
            // first: afterwards ID 1 holds the file's first line instead.
            DALUtils.Inline.ExecuteNonQuery(db, "INSERT INTO dbo.BidItem (ItemNo, Quantity, Price, Active) VALUES ('OLD', 1, 1, 1)");

            var file = Path.GetTempFileName();
            File.WriteAllText(file, "1|0010|5|12.50|1\r\n2|0020|7||0\r\n\r\n3|0030|2|3.25|1\r\n");
            try
            {
                var progress = new List<int>();
                var importer = new BulkFileImporter();
                // Collects every PctDone the importer reports, so the final value can be checked.
                importer.BulkFileImporterStatusUpdated += (s, e) => progress.Add(e.PctDone);
                importer.Import(db, file, "|", "dbo.BidItem");

                var rows = DALUtils.Inline.GetDataTable(db, "SELECT ID, ItemNo, Quantity, Price, Active FROM dbo.BidItem ORDER BY ID").Rows.Cast<DataRow>()
                    .Select(r => $"{r[0]}:{r[1]}:{r[2]}:{r[3]}:{r[4]}").ToArray();
                // The table was emptied first, the file's IDs kept, a blank price left NULL and the blank line skipped.
                Assert.Equal(new[] { "1:0010:5:12.50:True", "2:0020:7::False", "3:0030:2:3.25:True" }, rows);
                // The last status update reports -1 rather than a percentage once the import has
                // finished.
                Assert.Equal(-1, progress.Last());
            }
            finally
            {
                File.Delete(file);
            }
        }
    
        [Fact]
        public void BulkFileImporterNamesTheFailingLine()
        {
            var db = Database("CommonDBBulk");
            DALUtils.Inline.ExecuteNonQuery(db, "IF OBJECT_ID('dbo.BadLine') IS NOT NULL DROP TABLE dbo.BadLine");
            DALUtils.Inline.ExecuteNonQuery(db, "CREATE TABLE dbo.BadLine (ItemNo varchar(10) NOT NULL, Quantity int NOT NULL)");
            var file = Path.GetTempFileName();
            File.WriteAllText(file, "0010|5\r\n0020|five\r\n0030|7\r\n");
            try
            {
                var ex = Assert.Throws<DALRINORCommonPortableException>(() => new BulkFileImporter().Import(db, file, "|", "dbo.BadLine"));
                Assert.Equal("Exception importing text file (Line #2)", ex.Message);
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void LocalTransactionScopeNestsOnOneConnectionAndAbortsWithAnIncompleteInnerScope()
        {
            var db = Database("CommonDBScope");
            DALUtils.Inline.ExecuteNonQuery(db, "IF OBJECT_ID('dbo.Posting') IS NOT NULL DROP TABLE dbo.Posting");
            DALUtils.Inline.ExecuteNonQuery(db, "CREATE TABLE dbo.Posting (Name varchar(20) NOT NULL)");

            // Three passes over one table: outer scope only, outer with a completed inner scope,
            // and outer with an inner scope disposed without Complete.
            foreach (var inner in new[] { "none", "complete", "abandon" })
            {
                // The outer scope is not in a using block, so its Dispose can be wrapped in
                // Assert.Throws for the abandoned case.
                var outer = new LocalTransactionScope(db);
                DALUtils.Inline.ExecuteNonQuery(outer, "INSERT INTO dbo.Posting VALUES (@Name)", "@Name", "outer-" + inner);
                if (inner != "none")
                {
                    using (var nested = new LocalTransactionScope(db))
                    {
                        // A scope opened while another is current joins it on the same connection
                        // instead of opening its own.
                        Assert.Same(outer.Connection, nested.Connection);
                        DALUtils.Inline.ExecuteNonQuery(nested, "INSERT INTO dbo.Posting VALUES (@Name)", "@Name", "inner-" + inner);
                        if (inner == "complete")
                            nested.Complete();
                    }
                }
                outer.Complete();
                // The completed root tells of the rollback an incomplete inner scope caused.
                if (inner == "abandon")
                    Assert.Throws<System.Transactions.TransactionAbortedException>(() => outer.Dispose());
                else
                    outer.Dispose();
                // Even after Dispose throws, no scope may remain current, or the next loop pass
                // would nest inside the dead transaction.
                Assert.False(LocalTransactionScope.IsScopeCurrentlyDefined);
            }

            var names = DALUtils.Inline.GetDataTable(db, "SELECT Name FROM dbo.Posting ORDER BY Name").Rows.Cast<DataRow>().Select(r => (string)r[0]);
            // Completed scopes commit; an inner scope left incomplete rolls the whole transaction back.
            Assert.Equal(new[] { "inner-complete", "outer-complete", "outer-none" }, names);
        }

        [Fact]
        public void LocalTransactionScopeOpensAfterAScopeWhoseConnectionFailed()
        {
            var db = Database("CommonDBScopeRetry");
            DALUtils.Inline.ExecuteNonQuery(db, "IF OBJECT_ID('dbo.Posting') IS NOT NULL DROP TABLE dbo.Posting");
            DALUtils.Inline.ExecuteNonQuery(db, "CREATE TABLE dbo.Posting (Name varchar(20) NOT NULL)");

            // Opening a scope on a database that does not exist throws. The using below then
            // checks that this failure left nothing behind that blocks a new scope.
            Assert.ThrowsAny<Exception>(() => new LocalTransactionScope(new SqlDBConnectionInfo(db, "CommonDBScopeMissing")));
            using (var scope = new LocalTransactionScope(db))
            {
                DALUtils.Inline.ExecuteNonQuery(scope, "INSERT INTO dbo.Posting VALUES (@Name)", "@Name", "after-failure");
                scope.Complete();
            }

            // The single row read back proves the second scope opened and committed.
            Assert.Equal("after-failure", DALUtils.Inline.GetScalar(db, "SELECT Name FROM dbo.Posting"));
        }

        /// <summary>
        /// Minimal IUserInfo for the version check; every instance gets a fresh SessionID.
        /// </summary>
        private sealed class User : IUserInfo
        {
            public string UserName { get; set; }
            public string Password { get; set; }
            public int ID { get; set; }
            public Guid SessionID { get; } = Guid.NewGuid();
        }

        /// <summary>
        /// Reports one VersionInfo for the assembly that holds DBAppVersionOverseer, with the given
        /// version as both of its version values.
        /// </summary>
        private sealed class Versions : IVersionInfoProvider
        {
            private readonly Version _Version;
            public Versions(Version version) { _Version = version; }
            public Assembly Assembly => typeof(DBAppVersionOverseer).Assembly;
            public IEnumerable<VersionInfo> GetVersionInfos() { yield return new VersionInfo(Assembly, _Version, _Version); }
        }

        [Fact]
        public void DBAppVersionOverseerFindsAnAppOlderThanTheNewestSessionOutOfDate()
        {
            var db = Database("CommonDBVersions");
            DataTable mismatched;

            Assert.True(DBAppVersionOverseer.IsAppUpToDate(db, new User { ID = 1 }, new Versions(new Version(2, 1, 0, 7)), out mismatched));
            Assert.False(DBAppVersionOverseer.IsAppUpToDate(db, true, new User { ID = 2 }, new Versions(new Version(2, 0, 5, 0)), out mismatched));
            var row = mismatched.Rows.Cast<DataRow>().Single();
            Assert.Equal("VELVATEC.Common.DB", row["Assembly"]);
            Assert.Equal("2.1.0.7", row["Expected Assembly Version"]);
            Assert.Equal("2.0.5.0", row["Your Assembly Version"]);
            Assert.True(DBAppVersionOverseer.IsAppUpToDate(db, true, new User { ID = 3 }, new Versions(new Version(2, 1, 0, 7)), out mismatched));
        }

        [Fact]
        public void DatabaseDiagnosticsStaysDisconnectedAfterAFailedStatisticsUpdate()
        {
            var db = Database("CommonDBDiagnostics");
            DALUtils.Inline.ExecuteNonQuery(db, "IF OBJECT_ID('dbo.Posting') IS NULL CREATE TABLE dbo.Posting (Name varchar(20) NULL)");

            var errorClosed = false;
            // other holds an open transaction on dbo.Posting. The driver closes the modal window
            // that the failure raises and records that it appeared.
            using (var other = db.CreateConnection())
            using (var form = new DatabaseDiagnosticsForm(db))
            using (var driver = new ModalDriver().Then("", f => { f.Close(); errorClosed = true; }))
            {
                // Another user's open transaction holds the write lock, so the statistics update
                // fails (after the stand-in's 15 s wait for the lock); reading stays possible.
                other.Open();
                var insert = other.CreateCommand();
                insert.Transaction = other.BeginTransaction();
                insert.CommandText = "INSERT INTO dbo.Posting VALUES ('locked')";
                insert.ExecuteNonQuery();

                form.Show();
                // Sets the private isConnected flag and calls UIManagerShowView with CONNECTED,
                // which puts the form into its connected view without running its own connect
                // step.
                typeof(DatabaseDiagnosticsForm).GetField("isConnected", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(form, true);
                var showView = typeof(DatabaseDiagnosticsForm).GetMethod("UIManagerShowView", BindingFlags.Instance | BindingFlags.NonPublic);
                showView.Invoke(form, new[] { Enum.Parse(showView.GetParameters()[0].ParameterType, "CONNECTED") });

                var updateStats = ModalDriver.Field<Button>(form, "_UpdateStatsButton");
                var worker = ModalDriver.Field<BackgroundWorker>(form, "_updateStatisticsBW");
                var connectedAgain = false;
                // Records whether the Update Stats button is ever enabled again, which would mean
                // the connected view came back.
                updateStats.EnabledChanged += (s, e) => connectedAgain |= updateStats.Enabled;
                updateStats.PerformClick();
                // The error is shown and closed, the worker ends, and a reload would land well within 2 s.
                var settled = DateTime.MaxValue;
                // Pumps the message loop every 20 ms for at most 40 s. Once the error window has
                // closed and the worker is idle, it keeps pumping for 2 more seconds, so a late
                // reload of the connected view would still be seen.
                for (var end = DateTime.UtcNow.AddSeconds(40); DateTime.UtcNow < end && DateTime.UtcNow < settled; System.Threading.Thread.Sleep(20))
                {
                    Application.DoEvents();
                    if (settled == DateTime.MaxValue && errorClosed && !worker.IsBusy)
                        settled = DateTime.UtcNow.AddSeconds(2);
                }

                Assert.True(errorClosed, "no error was shown");
                Assert.False(connectedAgain, "the connected view came back after the failure");
                // After the failure the form must count as disconnected, with the server choice
                // usable again.
                Assert.False(ModalDriver.Field<bool>(form, "isConnected"));
                Assert.True(ModalDriver.Field<ComboBox>(form, "_ServerComboBox").Enabled);
            }
        }

        [Fact]
        public void ScriptVersioningListsTheScriptTypesOfAnAssemblyOutsideTheProgramFolder()
        {
            // A fresh folder outside the program folder, deleted in finally together with both
            // saved assemblies.
            var folder = Path.Combine(Path.GetTempPath(), "ScriptVersioning_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            try
            {
                // A script assembly in a folder of its own, whose script base class is in a second assembly beside it.
                var baseAssembly = AppDomain.CurrentDomain.DefineDynamicAssembly(new AssemblyName("ScriptVersioningBase"), AssemblyBuilderAccess.Save, folder);
                // The base type derives from VELVATEC.ZENMEDOR.Core.Script and is saved in an
                // assembly of its own. Loading the script type therefore needs that second file to
                // be resolved from the same folder.
                var baseType = baseAssembly.DefineDynamicModule("ScriptVersioningBase", "ScriptVersioningBase.dll").DefineType("Outside.BaseScript", TypeAttributes.Public, typeof(VELVATEC.ZENMEDOR.Core.Script));
                baseType.DefineDefaultConstructor(MethodAttributes.Public);
                baseType.CreateType();
                baseAssembly.Save("ScriptVersioningBase.dll");
                var scriptAssembly = AppDomain.CurrentDomain.DefineDynamicAssembly(new AssemblyName("ScriptVersioningScripts"), AssemblyBuilderAccess.Save, folder);
                var scriptType = scriptAssembly.DefineDynamicModule("ScriptVersioningScripts", "ScriptVersioningScripts.dll").DefineType("Outside.RoadScript", TypeAttributes.Public, baseType);
                scriptType.DefineDefaultConstructor(MethodAttributes.Public);
                scriptType.CreateType();
                scriptAssembly.Save("ScriptVersioningScripts.dll");

                // _ScriptTypesList must hold RoadScript alone. BaseScript, also a Script subclass,
                // sits in the other assembly and is not listed.
                using (var form = new ScriptVersioningForm(Path.Combine(folder, "ScriptVersioningScripts.dll"), folder))
                {
                    var types = ModalDriver.Field<BindingList<Type>>(form, "_ScriptTypesList");
                    Assert.Equal(new[] { "Outside.RoadScript" }, types.Select(t => t.FullName));
                }
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }
    }
}
