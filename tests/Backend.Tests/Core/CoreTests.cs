/*
 * Tests VELVATEC.ZENMEDOR.Core in two groups. The in-memory tests cover the filter SQL, report
 * engine setup and the bid comparison table; they build their inputs as DataTables and reach
 * non-public types and methods through reflection. The database tests use SQL Server, either
 * through Database or through PluginDatabase.Create with the program's schema. Each of them sets
 * CoreDBUtils.ZENMEDOROverseer before touching core types and resets it to null in finally, so the
 * next test starts without one.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using DALRINOR.Common.DB.PCL;
using DALRINOR.Common.WinForms;
using DALRINOR.Entity.Storage.SQLite;
using DALRINOR.Entity.Storage.TSQL;
using ICSharpCode.SharpZipLib.Zip;
using VELVATEC.ZENMEDOR.Core;
using VELVATEC.ZENMEDOR.Core.BidLetting;
using VELVATEC.ZENMEDOR.Core.Reports;
using Xunit;

namespace Backend.Tests
{
    /// <summary>
    /// VELVATEC.ZENMEDOR.Core's jobs: the bid letting filter's query and the shared report engine's report choice
    /// and data set; on the SQL Server stand-in users and their sessions, a contract loaded from the
    /// program's database and written to a SQLite file, and the bulk export of contracts to a zip or a folder.
    /// The tests that set the process-wide CoreDBUtils.ZENMEDOROverseer share one collection, which
    /// runs alone, after the parallel ones.
    /// </summary>
    [Collection(CoreDBUtilsCollection.Name)]
    public class CoreTests
    {
        /// <summary>
        /// A filter field as FilterField.GetFilterFields makes it from a dbo.zlkBL_FilterFields row.
        /// </summary>
        private static FilterField Field(short id, string name, FilterFieldFormat format, string operators)
        {
            // Every field built here is a Value field with LimitToList false and AllowMultValues
            // true; only the ID, name, format and operators vary.
            var table = new DataTable();
            table.Columns.Add("ID", typeof(short));
            table.Columns.Add("FieldName", typeof(string));
            table.Columns.Add("FieldDescription", typeof(string));
            table.Columns.Add("FieldType", typeof(byte));
            table.Columns.Add("FieldFormat", typeof(byte));
            table.Columns.Add("LimitToList", typeof(bool));
            table.Columns.Add("AllowMultValues", typeof(bool));
            table.Columns.Add("Operators", typeof(string));
            table.Columns.Add("RecordSource", typeof(string));
            var row = table.Rows.Add(id, name, name + " desc", (byte)FilterFieldType.Value, (byte)format, false, true, operators, string.Empty);
            // LoadFromDataRow is private and static, so it is invoked through reflection with the
            // row as its only argument.
            var load = typeof(FilterField).GetMethod("LoadFromDataRow", BindingFlags.NonPublic | BindingFlags.Static);
            return (FilterField)load.Invoke(null, new object[] { row });
        }

        [Fact]
        public void BidLettingFilterBuildsParameterizedCriteria()
        {
            var vendor = Field(1, "VendorID", FilterFieldFormat.String, "=,<>,Like");
            var letting = Field(2, "LettingDate", FilterFieldFormat.Date, "Between,>,<");
            var quantity = Field(3, "Quantity", FilterFieldFormat.Decimal, ">,<");

            using (var filter = new Filter())
            {
                // The first list holds the values that go into the SQL; the second is the display
                // text that CriteriaString shows in their place.
                filter.CriteriaAdd(vendor, "=", new List<string> { "V1", "V2" }, new List<string> { "Acme", "Bolt" });
                filter.CriteriaAdd(vendor, "Like", new List<string> { "Paving" }, null);
                filter.CriteriaAdd(letting, "Between", new List<string> { "2020-01-01", "2020-12-31" }, null);
                filter.CriteriaAdd(quantity, ">", new List<string> { "12.5" }, null);

                List<object> parameters;
                // Worked example: parameters are numbered in the order added. The two "=" values
                // become @p0 and @p1 in the IN list, the Like value becomes @p2 inside '%'
                // wrapping, the two date ends become @p3 and @p4, and 12.5 becomes @p5. Each value
                // is converted by its field's format, so the dates arrive as DateTime and the
                // quantity as decimal 12.5m.
                var sql = filter.BuildSQL(out parameters);

                // One field's criteria are ORed, different fields ANDed; every value is a parameter.
                Assert.Equal("SELECT DISTINCT ContractID FROM dbo.BL_FilterData WHERE "
                    + "([VendorID] IN (@p0, @p1) OR [VendorID] LIKE '%' + @p2 + '%') "
                    + "AND [LettingDate] BETWEEN @p3 AND @p4 AND [Quantity] > @p5", sql);
                Assert.Equal(new object[] { "V1", "V2", "Paving", new DateTime(2020, 1, 1), new DateTime(2020, 12, 31), 12.5m }, parameters.ToArray());
                Assert.True(filter.HasCriteria);
                Assert.StartsWith("(VendorID desc = Acme or Bolt OR VendorID desc Like Paving)", filter.CriteriaString);

                // A range needs both ends (also one restored from the saved settings, added to the list as is).
                filter.Clear();
                Assert.False(filter.HasCriteria);
                // Adding straight to CriteriaList skips CriteriaAdd's own check, so BuildSQL must
                // reject a one-value Between by itself.
                filter.CriteriaList.Add(new FilterCriteria(letting, "Between", new List<string> { "2020-01-01" }, null));
                Assert.Throws<CoreException>(() => filter.BuildSQL(out parameters));
            }
        }

        [Fact]
        public void BidLettingFilterRefusesOneValueBetweenBeforeAdding()
        {
            var letting = Field(2, "LettingDate", FilterFieldFormat.Date, "Between,>,<");
            using (var filter = new Filter())
            {
                // As the filter form adds a typed letting date: one value, shown as entered.
                var ex = Assert.Throws<CoreException>(() => filter.CriteriaAdd(letting, "Between", new List<string> { "2020-01-01" }, new List<string> { "2020-01-01" }));
                Assert.Equal("The Between criteria on LettingDate desc needs two values.", ex.Message);
                Assert.False(filter.HasCriteria);
            }
        }

        [Fact]
        public void SharedReportEngineChoosesReportAndFillsDataSet()
        {
            var details = new DataTable("Details");
            details.Columns.Add("PayItemCode", typeof(int));
            details.Rows.Add(2010000);
            var header = new DataTable("Header");
            header.Columns.Add("ContractID", typeof(string));
            header.Rows.Add("C-1");
            var ranking = new DataTable("Ranking");
            ranking.Columns.Add("Rank", typeof(int));

            var engine = new SharedReportEngine();
            // For a bidder sheet the engine picks BidSheetByBidderProjCatPb as the report and sets
            // the header text to "Bidder: " plus the name. It hides the SubHeader~Detail section
            // and forces no page break on Header.
            engine.SetupBidSheetByBidderReportData(details, header, "Acme Paving", true);

            Assert.Equal("Bids", engine.ReportFilenameWithoutExtension);
            Assert.Equal("BidSheetByBidderProjCatPb", engine.GetActualReportID());
            Assert.Equal("Bidder: Acme Paving", engine.ReportFieldTextValues["HeaderText"]);
            Assert.False(engine.ReportSectionVisibility["SubHeader~Detail"]);
            Assert.Equal(ForcePageBreak.None, engine.ReportSectionPageBreaks["Header"]);
            // The caller's tables are copied, so they stay out of the report's data set.
            Assert.Equal(2, engine.ReportDataSet.Tables.Count);
            Assert.NotSame(details, engine.ReportDataSet.Tables[0]);
            Assert.Null(details.DataSet);

            // The second setup replaces the first one. Ranking becomes the third table, SubHeader2
            // draws from index 2, and the field text values are cleared.
            engine.SetupBidComparisonReportData(details, header, ranking, false);
            Assert.Equal("BidComparison", engine.GetActualReportID());
            Assert.Equal(2, engine.SubreportDataSourceIndexes["SubHeader2"]);
            Assert.Equal("Ranking", engine.ReportDataSet.Tables[2].TableName);
            Assert.Empty(engine.ReportFieldTextValues);

            // An analysis with no rows reports no data, but keeps its data set.
            Assert.True(engine.SetupAnalysisReportData(null, details, header));
            Assert.False(engine.SetupAnalysisReportData(null, details.Clone(), header));
            Assert.Equal("Analysis", engine.GetActualReportID());
            Assert.NotNull(engine.ReportDataSet);
        }

        [Fact]
        public void BidComparisonLeavesOutABidderWithNoRank()
        {
            // As dbo.BL_SelectContract returns a letting: the ranking (BL_Bidders.Rank may be NULL) and the unit prices.
            var ranking = new DataTable();
            ranking.Columns.Add("Rank", typeof(int));
            ranking.Columns.Add("ID", typeof(string));
            ranking.Columns.Add("Name", typeof(string));
            ranking.Columns.Add("TotalBid", typeof(decimal));
            ranking.Rows.Add(0, "-EST-", "Estimate", 1000m);
            ranking.Rows.Add(1, "V1", "Acme Paving", 900m);
            ranking.Rows.Add(DBNull.Value, "V2", "Bolt Paving", 950m);
            var bids = new DataTable();
            bids.Columns.Add("VendorID", typeof(string));
            bids.Columns.Add("LineNumber", typeof(int));
            bids.Columns.Add("PayItemCode", typeof(int));
            bids.Columns.Add("Description", typeof(string));
            bids.Columns.Add("Units", typeof(string));
            bids.Columns.Add("Quantity", typeof(decimal));
            bids.Columns.Add("Category", typeof(string));
            bids.Columns.Add("UnitPrice", typeof(decimal));
            // One bid line per bidder for the same pay item, keyed by VendorID and matching the
            // ranking IDs.
            foreach (var bid in new[] { Tuple.Create("-EST-", 10m), Tuple.Create("V1", 9m), Tuple.Create("V2", 9.5m) })
                bids.Rows.Add(bid.Item1, 1, 2010000, "Asphalt", "TON", 100m, "0001: Roadway", bid.Item2);

            // BidLetContract is not public and has only a non-public constructor, so both are
            // reached by name through Filter's assembly.
            var type = typeof(Filter).Assembly.GetType("VELVATEC.ZENMEDOR.Core.BidLetting.BidLetContract");
            var contract = type.GetConstructors(BindingFlags.NonPublic | BindingFlags.Instance).Single()
                .Invoke(new object[] { "C-1", "Overlay", "Main St", "P-1", "2024-05-01", ranking, bids });
            // Worked example: the single comparison line puts the estimate first as "ENGINEER'S
            // ESTIMATE" and the rank-1 bidder second with its unit price of 9. The third bidder
            // column stays DBNull because the remaining bidder has no rank.
            var comparison = (DataTable)type.GetMethod("BidComparisonDataForReports").Invoke(contract, null);

            var line = comparison.Rows.Cast<DataRow>().Single();
            Assert.Equal("ENGINEER'S ESTIMATE", line["BidderName1"]);
            Assert.Equal("Acme Paving", line["BidderName2"]);
            Assert.Equal(9m, line["Bid2"]);
            Assert.Equal(DBNull.Value, line["BidderName3"]);
        }

        /// <summary>
        /// A database of that name on the SQL Server stand-in (stubs/SqlServer), which the test
        /// script runs on 127.0.0.1 and names through SQLSERVER_STANDIN_PORT/_USER/_PASSWORD.
        /// </summary>
        private static SqlDBConnectionInfo Database(string name)
        {
            var port = Environment.GetEnvironmentVariable("SQLSERVER_STANDIN_PORT");
            Assert.False(string.IsNullOrEmpty(port), "SQLSERVER_STANDIN_PORT is not set: source stubs/start-services.sh first");
            var user = Environment.GetEnvironmentVariable("SQLSERVER_STANDIN_USER");
            var password = Environment.GetEnvironmentVariable("SQLSERVER_STANDIN_PASSWORD");
            // Connects to master with the same server and credentials, creates the database only
            // if DB_ID finds none, then returns info for that database. The name is pasted into
            // the SQL, so it must stay a plain identifier.
            var master = new SqlDBConnectionInfo("127.0.0.1," + port, "master", user, password, false);
            DALUtils.Inline.ExecuteNonQuery(master, "IF DB_ID('" + name + "') IS NULL CREATE DATABASE [" + name + "]");
            return new SqlDBConnectionInfo(master.Server, name, user, password, false);
        }

        [Fact]
        public void UsersAndTheirSessions()
        {
            var db = Database("CoreUsers");
            // Drops and recreates the four tables this test uses, so identities and rows from an
            // earlier run do not carry over.
            foreach (var table in new[] { "UserSessions", "UserPluginPermissions", "UserInfo", "Contract" })
                DALUtils.Inline.ExecuteNonQuery(db, "IF OBJECT_ID('dbo." + table + "') IS NOT NULL DROP TABLE dbo." + table);
            DALUtils.Inline.ExecuteNonQuery(db, "CREATE TABLE dbo.UserInfo (ID int IDENTITY(1,1) NOT NULL PRIMARY KEY, UserName nvarchar(50) NOT NULL, Password nvarchar(50) NOT NULL, isPowerUser bit NOT NULL DEFAULT (0), FirstName nvarchar(50) NULL, LastName nvarchar(50) NULL, LastLogin datetime NULL)");
            DALUtils.Inline.ExecuteNonQuery(db, "CREATE TABLE dbo.UserPluginPermissions (UserID int NOT NULL, PluginType int NOT NULL, Permissions int NOT NULL)");
            DALUtils.Inline.ExecuteNonQuery(db, "CREATE TABLE dbo.UserSessions (SessionID uniqueidentifier NOT NULL PRIMARY KEY, UserID int NOT NULL, Workstation nvarchar(50) NOT NULL, WindowsUserID nvarchar(100) NOT NULL, LastLogin datetime NOT NULL)");
            DALUtils.Inline.ExecuteNonQuery(db, "CREATE TABLE dbo.Contract (ID int NOT NULL PRIMARY KEY, Server_CheckedOut bit NOT NULL, Server_User int NULL)");

            // The user, session and contract calls below need the overseer. It is reset to null in
            // finally so the next test in the collection starts without one.
            CoreDBUtils.ZENMEDOROverseer = new ZENMEDOROverseer(db, new ZENMEDORUserInfo(), SynchronizationContext.Current);
            try
            {
                var ann = new ZENMEDORUserInfo { UserName = "ann", Password = "x", FirstName = "Ann" };
                // Stores one plugin permission. The reload below checks that it persisted, and
                // that a plugin never set reads back as ReadWrite.
                ann[PluginType.JobManager] = PluginPermissions.Read;
                ann.Save();
                var bob = new ZENMEDORUserInfo { UserName = "bob", Password = "y", IsPowerUser = true };
                bob.Save();

                // A new user takes the ID the database gives it; names are unique but for the user's own.
                Assert.True(ann.ID > 0 && bob.ID > ann.ID);
                // Exists matches names regardless of case ("ANN" finds the first user) and ignores
                // the row whose ID is passed, so a user's own name does not count as taken.
                Assert.True(ZENMEDORUserInfo.Exists("ANN", bob.ID, false, db));
                Assert.False(ZENMEDORUserInfo.Exists("ann", ann.ID, false, db));
                Assert.Equal("bob", CoreDBUtils.GetUserNameForID(bob.ID));
                // Building a user from an existing ID loads its permissions back from
                // dbo.UserPluginPermissions.
                var reloaded = new ZENMEDORUserInfo(ann.ID, "ann", "x", false, "Ann", null);
                Assert.Equal(PluginPermissions.Read, reloaded[PluginType.JobManager]);
                Assert.Equal(PluginPermissions.ReadWrite, reloaded[PluginType.BidUtility]);

                // Each session is a row; a user sees the others' sessions, and a session's row goes with it.
                using (var annSession = new UserSessionInfo(ann, db))
                {
                    using (new UserSessionInfo(bob, db))
                    {
                        // The list excludes the calling session, so only the second user appears.
                        var others = annSession.GetUserSessionsTable();
                        Assert.Equal(new[] { "bob" }, others.Rows.Cast<DataRow>().Select(r => r["User Name"].ToString()).ToArray());
                    }
                    // Once the inner using has ended, the first session sees no rows, so Dispose
                    // removed the second session's row.
                    Assert.Equal(0, annSession.GetUserSessionsTable().Rows.Count);
                }
                // Opening a session recorded a LastLogin time on the user's row.
                Assert.IsType<DateTime>(DALUtils.Inline.GetScalar(db, "SELECT LastLogin FROM dbo.UserInfo WHERE ID=@ID", "@ID", ann.ID));

                // A user with a contract checked out stays.
                DALUtils.Inline.ExecuteNonQuery(db, "INSERT INTO dbo.Contract VALUES (1, 1, @ID)", "@ID", bob.ID);
                // DeleteUser returns false and keeps the user while a contract has
                // Server_CheckedOut set with that user's ID; the other user is deleted.
                Assert.False(ZENMEDORUserInfo.DeleteUser(bob.ID));
                Assert.True(ZENMEDORUserInfo.DeleteUser(ann.ID));
                Assert.Equal(new[] { "bob" }, ZENMEDORUserInfo.ListUsers().Rows.Cast<DataRow>().Select(r => r["UserName"].ToString()).ToArray());
            }
            finally
            {
                CoreDBUtils.ZENMEDOROverseer = null;
            }
        }

        [Fact]
        public void ContractIsLoadedAndWrittenToSqliteFile()
        {
            // The program's own database (its scripts), with one contract, project, estimate and item.
            var db = PluginDatabase.Create("CoreSqliteExport");
            DALUtils.Inline.ExecuteNonQuery(db, "INSERT INTO dbo.Contract (ContractID, Description, Inactive, ContractYear, Location1, WorkType, Server_CheckedOut, Grp, JALLETEC) VALUES ('C-9', 'Overlay', 0, 2020, 'Main St', 1, 0, 'G1', 1)");
            var id = Convert.ToInt32(DALUtils.Inline.GetScalar(db, "SELECT ID FROM dbo.Contract WHERE ContractID='C-9'"));
            // Project, estimate, category and item all refer to the contract by the identity ID
            // read above (@C), not by 'C-9'.
            DALUtils.Inline.ExecuteNonQuery(db, "INSERT INTO dbo.Project (ID, ContractID, ProjectNumber, Location1, Description, ProjectType, Server_CheckedOut) VALUES (1, @C, 'P-1', 'Main St', 'Overlay', 1, 0);" +
                "INSERT INTO dbo.Estimate (ContractID, ProjectID, ID, DateCreated, DateLastEdit, SortCol1, SortCol2, SortCol3, DefaultEstimate, Server_CheckedOut, Description) VALUES (@C, 1, 1, GETDATE(), GETDATE(), 0, 0, 0, 1, 0, 'E1');" +
                "INSERT INTO dbo.EstimateCategory (ContractID, ProjectID, EstimateID, ID, Description1, Section) VALUES (@C, 1, 1, 1, 'Bridge', '1ST');" +
                "INSERT INTO dbo.EstimateItem (ContractID, ProjectID, EstimateID, ID, PayItemCode, SpecYear, Quantity, UnitPrice, CategoryID) VALUES (@C, 1, 1, 1, 2010100, '2012', 10, 2.5, 1)", "@C", id);

            CoreDBUtils.ZENMEDOROverseer = new ZENMEDOROverseer(db, new ZENMEDORUserInfo(), SynchronizationContext.Current);
            try
            {
                // Load uses the overseer set above. Worked example: the one item has quantity 10
                // at unit price 2.5, so the expected total is 10 × 2.5 = 25.
                using (var contract = Contract.Load(id))
                {
                    // The contract total is its projects' default estimates; a category's section is stored by abbreviation.
                    Assert.Equal(25m, contract.TotalPrice);
                    var estimate = contract.ProjectByID(1).DefaultEstimate;
                    Assert.Equal(CategorySection.StructureWork, estimate.Categories.Single().Section);
                    // The item's SpecYear string '2012' comes back as the int 2012.
                    Assert.Equal(2012, contract.GetPayItemSpecYear());

                    SQLiteConnectionInfo lite;
                    // Returns the new file's connection info through lite; the contract tables
                    // must exist before population.
                    Assert.True(CloudServices.CreateLiteDatabase("CoreExportTest", db, out lite));
                    SQLiteExportUtils.CreateContractTables(lite);
                    bool populated = false;
                    LongProcessStatusForm status = null;
                    // status is declared first, so the lambda can pass the form itself to
                    // PopulateContract. populated is read only after ShowDialog has returned.
                    status = new LongProcessStatusForm(() =>
                    {
                        // Population reads through its own opened SqlConnection to the same
                        // database, besides the connection info.
                        using (var connection = new SqlConnection(db.ADONETConnectionString))
                        {
                            connection.Open();
                            populated = SQLiteExportUtils.PopulateContract(lite, db, connection, contract, status);
                        }
                    }, "Creating Job Database");
                    status.ShowDialog();

                    Assert.True(populated);
                    using (var connection = new SQLiteConnection(lite.ADONETConnectionString))
                    {
                        connection.Open();
                        var command = connection.CreateCommand();
                        command.CommandText = "SELECT ContractID FROM Contract";
                        Assert.Equal("C-9", command.ExecuteScalar());
                        command.CommandText = "SELECT Quantity * UnitPrice FROM EstimateItem";
                        // The value is converted to double because the numeric type SQLite returns
                        // is not fixed; 10 × 2.5 gives 25.
                        Assert.Equal(25d, Convert.ToDouble(command.ExecuteScalar()));
                    }
                }
            }
            finally
            {
                CoreDBUtils.ZENMEDOROverseer = null;
            }
        }

        [Fact]
        public void ContractBulkExporterWritesWebContractFiles()
        {
            var db = Database("CoreBulkExport");

            DALUtils.Inline.ExecuteNonQuery(db, "IF OBJECT_ID('dbo.Contract_GetContract') IS NOT NULL DROP PROCEDURE dbo.Contract_GetContract");
            DALUtils.Inline.ExecuteNonQuery(db, "IF OBJECT_ID('dbo.Contract') IS NOT NULL DROP TABLE dbo.Contract");
            DALUtils.Inline.ExecuteNonQuery(db, "CREATE TABLE dbo.Contract (ID int NOT NULL PRIMARY KEY, ContractID varchar(15) NULL, Description varchar(255) NULL)");
            // The first contract's ContractID contains '/', which a file name cannot hold; the
            // second does not.
            DALUtils.Inline.ExecuteNonQuery(db, "INSERT INTO dbo.Contract VALUES (7, 'C/2020-07', 'Resurfacing'), (8, 'C-2020-08', 'Bridge deck')");
            // The contract and sixteen (here empty) detail result sets, as Contract.GetContractDataSet reads them.
            var empty = string.Concat(Enumerable.Repeat(" SELECT 0 AS ContractID WHERE 1=0;", 16));
            // The procedure returns the requested contract row, followed by the sixteen empty
            // detail sets.
            DALUtils.Inline.ExecuteNonQuery(db, "CREATE PROCEDURE dbo.Contract_GetContract @ContractID int AS BEGIN SELECT ID, ContractID, Description FROM dbo.Contract WHERE ID=@ContractID;" + empty + " END");

            CoreDBUtils.ZENMEDOROverseer = new ZENMEDOROverseer(db, new ZENMEDORUserInfo(), SynchronizationContext.Current);
            var zipPath = Path.Combine(Path.GetTempPath(), "CoreBulkExport_" + Guid.NewGuid().ToString("N") + ".zip");
            // The zip path without its extension serves as the target folder of the uncompressed
            // export.
            var folder = Path.ChangeExtension(zipPath, null);
            var progress = new List<string>();
            try
            {
                var exporter = new ContractBulkExporter(new List<int> { 7, 8 }, zipPath, ZENMEDORFileExtension.ZenmedorWebContract);
                exporter.ProgressChanged += (s, e) => progress.Add(e.ProgressPercentage + ":" + e.UserState);
                exporter.Export();

                // Worked example: two contracts report progress 50 and then 100, each with its
                // ContractID as the user state.
                Assert.Equal(new[] { "50:C/2020-07", "100:C-2020-08" }, progress);
                using (var zip = new ZipFile(zipPath))
                {
                    // The file name drops the characters a file name may not hold.
                    var names = zip.Cast<ZipEntry>().Select(e => e.Name).OrderBy(n => n, StringComparer.Ordinal).ToList();
                    Assert.Equal(new[] { "C-2020-08.merlwebcontract", "C2020-07.merlwebcontract" }, names);
                    var data = new DataSet();
                    data.ReadXml(zip.GetInputStream(zip.GetEntry("C2020-07.merlwebcontract")));
                    Assert.Equal("Resurfacing", data.Tables["Contract"].Rows[0]["Description"]);
                }
                // The zip export leaves no ZENMEDORBulkExport working folder behind in the temp
                // path.
                Assert.False(Directory.Exists(Path.Combine(Path.GetTempPath(), "ZENMEDORBulkExport")));

                // Uncompressed, the files go into the chosen folder beside what it already holds.
                Directory.CreateDirectory(folder);
                File.WriteAllText(Path.Combine(folder, "notes.txt"), "mine");
                // With true and a folder path, the files are written straight into that folder;
                // notes.txt must survive.
                new ContractBulkExporter(new List<int> { 8 }, folder, ZENMEDORFileExtension.ZenmedorWebContract, true).Export();
                var files = Directory.GetFiles(folder).Select(Path.GetFileName).OrderBy(n => n, StringComparer.Ordinal).ToList();
                Assert.Equal(new[] { "C-2020-08.merlwebcontract", "notes.txt" }, files);
            }
            finally
            {
                CoreDBUtils.ZENMEDOROverseer = null;
                File.Delete(zipPath);
                if (Directory.Exists(folder))
                    Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void ContractListMarksContractsWithBidsAndJob()
        {
            var db = PluginDatabase.Create("CoreContractList");
            // Only C-1 gets a BidProject row and a Job row; C-2 has neither, so it must get no
            // mark.
            DALUtils.Inline.ExecuteNonQuery(db, "INSERT INTO dbo.Contract (ContractID, Description, ContractYear, WorkType) VALUES ('C-1', 'Bid', 2024, 1), ('C-2', 'None', 2024, 1);" +
                "INSERT INTO dbo.BidProject (ContractID, GroupBy) SELECT ID, 'Project' FROM dbo.Contract WHERE ContractID='C-1';" +
                "INSERT INTO dbo.Job (ContractID) SELECT ID FROM dbo.Contract WHERE ContractID='C-1'");
            CoreDBUtils.ZENMEDOROverseer = new ZENMEDOROverseer(db, new ZENMEDORUserInfo(), SynchronizationContext.Current);
            try
            {
                // The control is hosted in a shown form. WaitFor polls until the grid holds more
                // than one row, that is, until the contracts have loaded.
                using (var form = new System.Windows.Forms.Form())
                {
                    var list = new ContractListControl();
                    form.Controls.Add(list);
                    form.Show();
                    list.Initialize(VELVATEC.ZENMEDOR.LocalJobManager.JobManagerContractListEngine.GetEngineForCreateNew(), new ContractListFormSettings { ActiveContractsOnly = true });
                    var grid = ModalDriver.Field<C1.Win.C1FlexGrid.C1FlexGrid>(list, "_ContractsGridTreeview");
                    ModalDriver.WaitFor(() => grid.Rows.Count > 1, "the contract list");
                    // The check marks are the images of the Bids and Job cells.
                    var images = ModalDriver.Field<Dictionary<Tuple<C1.Win.C1FlexGrid.Row, C1.Win.C1FlexGrid.Column>, System.Drawing.Image>>(grid, "_Images");
                    // Returns the Description of every row that has an image in the given column.
                    // Descriptions read as ContractID, colon, Description, as in "C-1: Bid".
                    Func<string, IEnumerable<object>> marked = column => images.Keys.Where(k => k.Item2 == grid.Cols[column]).Select(k => k.Item1["Description"]);
                    Assert.Equal(new object[] { "C-1: Bid" }, marked(ContractListControl.GridColumns.Bids));
                    Assert.Equal(new object[] { "C-1: Bid" }, marked(ContractListControl.GridColumns.Job));
                }
            }
            finally
            {
                CoreDBUtils.ZENMEDOROverseer = null;
            }
        }
    }

    /// <summary>
    /// The Collection attribute on CoreTests names this definition through Name. With
    /// parallelization off, its tests never run alongside others that could see the shared
    /// overseer.
    /// </summary>
    [CollectionDefinition(Name, DisableParallelization = true)]
    public class CoreDBUtilsCollection
    {
        public const string Name = "CoreDBUtils.ZENMEDOROverseer";
    }
}
