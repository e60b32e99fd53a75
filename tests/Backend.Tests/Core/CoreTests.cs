using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using DALRINOR.Common.DB.PCL;
using DALRINOR.Entity.Storage.TSQL;
using ICSharpCode.SharpZipLib.Zip;
using VELVATEC.ZENMEDOR.Core;
using VELVATEC.ZENMEDOR.Core.BidLetting;
using VELVATEC.ZENMEDOR.Core.Reports;
using Xunit;

namespace Backend.Tests
{
    /// <summary>
    /// Part 019's jobs: the bulk export of contracts to a zip (on the SQL Server stand-in), the bid
    /// letting filter's query, and the shared report engine's report choice and data set.
    /// </summary>
    public class CoreTests
    {
        /// <summary>
        /// A filter field as FilterField.GetFilterFields makes it from a dbo.zlkBL_FilterFields row.
        /// </summary>
        private static FilterField Field(short id, string name, FilterFieldFormat format, string operators)
        {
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
                filter.CriteriaAdd(vendor, "=", new List<string> { "V1", "V2" }, new List<string> { "Acme", "Bolt" });
                filter.CriteriaAdd(vendor, "Like", new List<string> { "Paving" }, null);
                filter.CriteriaAdd(letting, "Between", new List<string> { "2020-01-01", "2020-12-31" }, null);
                filter.CriteriaAdd(quantity, ">", new List<string> { "12.5" }, null);

                List<object> parameters;
                var sql = filter.BuildSQL(out parameters);

                // One field's criteria are ORed, different fields ANDed; every value is a parameter.
                Assert.Equal("SELECT DISTINCT ContractID FROM dbo.BL_FilterData WHERE "
                    + "([VendorID] IN (@p0, @p1) OR [VendorID] LIKE '%' + @p2 + '%') "
                    + "AND [LettingDate] BETWEEN @p3 AND @p4 AND [Quantity] > @p5", sql);
                Assert.Equal(new object[] { "V1", "V2", "Paving", new DateTime(2020, 1, 1), new DateTime(2020, 12, 31), 12.5m }, parameters.ToArray());
                Assert.True(filter.HasCriteria);
                Assert.StartsWith("(VendorID desc = Acme or Bolt OR VendorID desc Like Paving)", filter.CriteriaString);

                // A range needs both ends.
                filter.Clear();
                Assert.False(filter.HasCriteria);
                filter.CriteriaAdd(letting, "Between", new List<string> { "2020-01-01" }, null);
                Assert.Throws<CoreException>(() => filter.BuildSQL(out parameters));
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
        public void ContractBulkExporterZipsWebContractFiles()
        {
            var port = Environment.GetEnvironmentVariable("SQLSERVER_STANDIN_PORT");
            Assert.False(string.IsNullOrEmpty(port), "SQLSERVER_STANDIN_PORT is not set: source stubs/start-services.sh first");
            var user = Environment.GetEnvironmentVariable("SQLSERVER_STANDIN_USER");
            var password = Environment.GetEnvironmentVariable("SQLSERVER_STANDIN_PASSWORD");
            var master = new SqlDBConnectionInfo("127.0.0.1," + port, "master", user, password, false);
            DALUtils.Inline.ExecuteNonQuery(master, "IF DB_ID('CoreBulkExport') IS NULL CREATE DATABASE [CoreBulkExport]");
            var db = new SqlDBConnectionInfo(master.Server, "CoreBulkExport", user, password, false);

            DALUtils.Inline.ExecuteNonQuery(db, "IF OBJECT_ID('dbo.Contract_GetContract') IS NOT NULL DROP PROCEDURE dbo.Contract_GetContract");
            DALUtils.Inline.ExecuteNonQuery(db, "IF OBJECT_ID('dbo.Contract') IS NOT NULL DROP TABLE dbo.Contract");
            DALUtils.Inline.ExecuteNonQuery(db, "CREATE TABLE dbo.Contract (ID int NOT NULL PRIMARY KEY, ContractID varchar(15) NULL, Description varchar(255) NULL)");
            DALUtils.Inline.ExecuteNonQuery(db, "INSERT INTO dbo.Contract VALUES (7, 'C/2020-07', 'Resurfacing'), (8, 'C-2020-08', 'Bridge deck')");
            // The contract and sixteen (here empty) detail result sets, as Contract.GetContractDataSet reads them.
            var empty = string.Concat(Enumerable.Repeat(" SELECT 0 AS ContractID WHERE 1=0;", 16));
            DALUtils.Inline.ExecuteNonQuery(db, "CREATE PROCEDURE dbo.Contract_GetContract @ContractID int AS BEGIN SELECT ID, ContractID, Description FROM dbo.Contract WHERE ID=@ContractID;" + empty + " END");

            CoreDBUtils.ZENMEDOROverseer = new ZENMEDOROverseer(db, new ZENMEDORUserInfo(), SynchronizationContext.Current);
            var zipPath = Path.Combine(Path.GetTempPath(), "CoreBulkExport_" + Guid.NewGuid().ToString("N") + ".zip");
            var progress = new List<string>();
            try
            {
                var exporter = new ContractBulkExporter(new List<int> { 7, 8 }, zipPath, ZENMEDORFileExtension.ZenmedorWebContract);
                exporter.ProgressChanged += (s, e) => progress.Add(e.ProgressPercentage + ":" + e.UserState);
                exporter.Export();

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
                Assert.False(Directory.Exists(Path.Combine(Path.GetTempPath(), "ZENMEDORBulkExport")));
            }
            finally
            {
                CoreDBUtils.ZENMEDOROverseer = null;
                File.Delete(zipPath);
            }
        }
    }
}
