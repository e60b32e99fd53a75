using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DALRINOR.Common.DB.PCL;
using DALRINOR.Entity.Storage.TSQL;
using VELVATEC.ZENMEDOR.Core;
using VELVATEC.ZENMEDOR.ProjectEstimator;
using Xunit;

namespace Backend.Tests
{
    /// <summary>
    /// The project estimator's exports (VELVATEC.ZENMEDOR.ProjectEstimator ExportUtils), each writing its file from a contract with
    /// one project, an estimate of two items and one bidder's bids on them, made on the SQL Server
    /// stand-in; ModalDriver accepts the save dialogs (their suggested name in the last export
    /// folder) and the messages.
    /// </summary>
    public class ExportTests
    {
        private static void Accept(Form form)
        {
            // The default button, so each save dialog keeps its suggested name in the export
            // folder.
            form.AcceptButton.PerformClick();
        }

        [Fact]
        public void EachExportWritesItsFile()
        {
            var db = PluginDatabase.Create("PluginExports");
            // Estimate lines: 100 × 85.5 and 400 × 1.25.
            DALUtils.Inline.ExecuteNonQuery(db,
                "INSERT INTO dbo.Vendor (ID, Name, Inactive) VALUES ('_PAVE', 'Acme Paving', 0);" +
                "INSERT INTO dbo.zlkPayItemCodes (SpecYear, PayItemCode, Description, Units, Obsolete, NoteRequired) VALUES ('2024', 1010, 'Asphalt', 'TON', 0, 0);" +
                "INSERT INTO dbo.zlkPayItemCodes (SpecYear, PayItemCode, Description, Units, Obsolete, NoteRequired) VALUES ('2024', 2020, 'Striping', 'LF', 0, 0);" +
                "INSERT INTO dbo.Contract (ID, ContractID, Description, ContractYear, WorkType, Grp) VALUES (7, 'C-100', 'Main Street', 2024, 1, 'A');" +
                "INSERT INTO dbo.Project (ID, ContractID, ProjectNumber, Description) VALUES (1, 7, 'P-1', 'Resurfacing');" +
                "INSERT INTO dbo.Estimate (ContractID, ProjectID, ID, DateCreated, DateLastEdit, SortCol1, SortCol2, SortCol3, DefaultEstimate) VALUES (7, 1, 1, '2024-01-01', '2024-01-01', 0, 0, 0, 1);" +
                "INSERT INTO dbo.EstimateCategory (ContractID, ProjectID, EstimateID, ID, Description1) VALUES (7, 1, 1, 1, 'Roadway');" +
                "INSERT INTO dbo.EstimateItem (ContractID, ProjectID, EstimateID, ID, PayItemCode, SpecYear, Quantity, UnitPrice, CategoryID) VALUES (7, 1, 1, 1, 1010, '2024', 100, 85.5, 1);" +
                "INSERT INTO dbo.EstimateItem (ContractID, ProjectID, EstimateID, ID, PayItemCode, SpecYear, Quantity, UnitPrice, CategoryID) VALUES (7, 1, 1, 2, 2020, '2024', 400, 1.25, 1);" +
                // Bid on by one bidder, who bids 80 and 1.10.
                "INSERT INTO dbo.Vendor (ID, Name, Inactive) VALUES ('_BOLT', 'Bolt Construction', 0);" +
                "INSERT INTO dbo.BidProject (ContractID, GroupBy, LetDate) VALUES (7, 'Pay Item Code', '2024-02-01');" +
                "INSERT INTO dbo.BidItems (ContractID, ID, ProjectID, CategoryID, PayItemCode, SpecYear, Quantity, UnitPrice) VALUES (7, 1, 1, 1, 1010, '2024', 100, 85.5), (7, 2, 1, 1, 2020, '2024', 400, 1.25);" +
                "INSERT INTO dbo.Bids (ContractID, BidItemID, BidderID, Bid) VALUES (7, 1, '_BOLT', 80), (7, 2, '_BOLT', 1.1);");
            CoreDBUtils.ZENMEDOROverseer = new ZENMEDOROverseer(db, new ZENMEDORUserInfo(), null);
            // Kept if an earlier test set it, loaded otherwise.
            if (CoreUtils.Settings == null)
                CoreUtils.Settings = CoreSettings.Load();

            // A unique folder per run, named with eight hex characters of a new GUID.
            var dir = Path.Combine(Path.GetTempPath(), "exports-" + Guid.NewGuid().ToString("N").Substring(0, 8));
            Directory.CreateDirectory(dir);
            try
            {
                var contract = Contract.Load(7);
                var estimate = contract.ProjectByID(1).EstimateByID(1);
                // Both settings point at the temporary folder, so every suggested path lands
                // there.
                var settings = new ProjectEstimatorSettings { LastExportPath = dir };
                CoreUtils.Settings.ExportToTextFormSettings.LastExportPath = dir;
                Func<string, string> file = name => Path.Combine(dir, name);

                // Each export: its save dialog, then its success message.
                Action<Action> export = run =>
                {
                    using (var driver = new ModalDriver().Then("DialogForm", Accept).Then("Export", Accept))
                    {
                        run();
                        driver.AssertAllDone();
                    }
                };

                // The CSV export goes through the text export form first, and its message is
                // titled "Data Exported" rather than "Export".
                using (var driver = new ModalDriver().Then("ExportToTextForm", f => { ModalDriver.Press(f, "Save"); f.Close(); }).Then("DialogForm", Accept).Then("Data Exported", Accept))
                {
                    ExportUtils.ExportEstimateToCSV(estimate, contract.ContractNumber, "P-1");
                    driver.AssertAllDone();
                }
                // Named from the contract number, " - " and the project number.
                Assert.Contains("1010", File.ReadAllText(file("C-100 - P-1.csv")));

                export(() => ExportUtils.ExportEstimate(contract, 1, 1, "P-1", settings));
                var estimateFile = File.ReadAllLines(file("C-100 - P-1" + ZENMEDORFileExtension.ZenmedorEstimate));
                // Both estimate items appear as lines with this prefix.
                Assert.Equal(2, estimateFile.Count(l => l.StartsWith("ITEM\t1\t1\t")));

                export(() => ExportUtils.ExportContract(contract, settings));
                // The expected name is built the same way the export builds it.
                Assert.Contains("CONTRACT\t7\tC-100", File.ReadAllText(file(Contract.ExportContractFileName("C-100", ZENMEDORFileExtension.ZenmedorContract))));

                export(() => ExportUtils.ExportTrnsPortXML(1, 1, contract));
                Assert.Contains("1010", File.ReadAllText(file("C-100 - P-1.xml")));

                // The web contract text is written exactly as given.
                export(() => ExportUtils.ExportWebContract("<Contract>C-100</Contract>", "C-100" + ZENMEDORFileExtension.ZenmedorWebContract, settings));
                Assert.Equal("<Contract>C-100</Contract>", File.ReadAllText(file("C-100" + ZENMEDORFileExtension.ZenmedorWebContract)));

                // The Field Manager window comes first, and its "Export..." opens the save dialog.
                using (var driver = new ModalDriver().Then("Export to Field Manager", f => ModalDriver.Press(f, "Export...")).Then("DialogForm", Accept).Then("Export", Accept))
                {
                    ExportUtils.ExportToFieldManager(contract, settings);
                    driver.AssertAllDone();
                }
                var lines = File.ReadAllLines(file("C-100.csv"));
                // One header line plus one line per item.
                Assert.Equal(3, lines.Length);
                var fields = lines[1].Split(',');
                // The seventh field is empty.
                Assert.Equal(new[] { "C-100", "P-1", "1", "1010", "2024", "Asphalt", "", "TON" }, fields.Take(8));
                // Quantity, unit price and extension: 100 × 85.5 = 8550. Parsed with the invariant
                // culture so the machine's culture does not matter.
                Assert.Equal(new[] { 100m, 85.5m, 8550m }, fields.Skip(8).Select(f => decimal.Parse(f, System.Globalization.CultureInfo.InvariantCulture)));

                // The job priced from the engineer's estimate (with a prime contractor chosen), then from the bidder's prices.
                using (var driver = new ModalDriver()
                    .Then("CreateRoadConductorJobOptionsForm", f => { ModalDriver.SelectRow(ModalDriver.Field<DataGridView>(f, "_BiddersGrid"), "ID", ""); ModalDriver.Press(f, "OK"); })
                    .ThenPress("Select Primary Contractor", "OK")
                    .Then("VendorListForm", f => { ModalDriver.SelectRow(ModalDriver.Field<DataGridView>(f, "_Grid"), "VendorID", "_PAVE"); ModalDriver.Press(f, "Select"); })
                    .Then("DialogForm", Accept).Then("Export", Accept))
                {
                    // A blank bidder ID prices from the estimate and asks for a primary
                    // contractor, here _PAVE.
                    ExportUtils.ExportRoadConductorJob(contract, settings);
                    driver.AssertAllDone();
                }
                var jobFile = file(Contract.ExportContractFileName("C-100", ZENMEDORFileExtension.RoadConductorJob));
                var job = new DataSet();
                job.ReadXml(jobFile);
                Assert.Equal(new object[] { "C-100", "Main Street", "C-100" }, new[] { "Name", "Description", "ContractNumber" }.Select(c => job.Tables["Job"].Rows[0][c]));
                // The estimate's prices, 85.5 and 1.25.
                Assert.Equal(new[] { 85.5m, 1.25m }, job.Tables["Items"].AsEnumerable().Select(r => (decimal)r["UnitPrice"]));

                // Deleted so the file read next can only come from the second export.
                File.Delete(jobFile);
                using (var driver = new ModalDriver()
                    .Then("CreateRoadConductorJobOptionsForm", f => { ModalDriver.SelectRow(ModalDriver.Field<DataGridView>(f, "_BiddersGrid"), "ID", "_BOLT"); ModalDriver.Press(f, "OK"); })
                    .Then("DialogForm", Accept).Then("Export", Accept))
                {
                    // With bidder _BOLT chosen, no primary contractor is asked for.
                    ExportUtils.ExportRoadConductorJob(contract, settings);
                    driver.AssertAllDone();
                }
                job = new DataSet();
                job.ReadXml(jobFile);
                // The bidder's prices, 80 and 1.10.
                Assert.Equal(new[] { 80m, 1.1m }, job.Tables["Items"].AsEnumerable().Select(r => (decimal)r["UnitPrice"]));
            }
            finally
            {
                // Recursive, and in finally so a failed assertion still removes the folder.
                Directory.Delete(dir, true);
            }
        }
    }
}
