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
    /// The project estimator's exports (027 ExportUtils), each writing its file from a contract with
    /// one project and an estimate of two items, made on the SQL Server stand-in; ModalDriver
    /// accepts the save dialogs (their suggested name in the last export folder) and the messages.
    /// </summary>
    public class ExportTests
    {
        private static void Accept(Form form)
        {
            ((IButtonControl)form.AcceptButton).PerformClick();
        }

        [Fact]
        public void EachExportWritesItsFile()
        {
            var db = PluginDatabase.Create("PluginExports");
            DALUtils.Inline.ExecuteNonQuery(db,
                "INSERT INTO dbo.Vendor (ID, Name, Inactive) VALUES ('_PAVE', 'Acme Paving', 0);" +
                "INSERT INTO dbo.zlkPayItemCodes (SpecYear, PayItemCode, Description, Units, Obsolete, NoteRequired) VALUES ('2024', 1010, 'Asphalt', 'TON', 0, 0);" +
                "INSERT INTO dbo.zlkPayItemCodes (SpecYear, PayItemCode, Description, Units, Obsolete, NoteRequired) VALUES ('2024', 2020, 'Striping', 'LF', 0, 0);" +
                "INSERT INTO dbo.Contract (ID, ContractID, Description, ContractYear, WorkType, Grp) VALUES (7, 'C-100', 'Main Street', 2024, 1, 'A');" +
                "INSERT INTO dbo.Project (ID, ContractID, ProjectNumber, Description) VALUES (1, 7, 'P-1', 'Resurfacing');" +
                "INSERT INTO dbo.Estimate (ContractID, ProjectID, ID, DateCreated, DateLastEdit, SortCol1, SortCol2, SortCol3, DefaultEstimate) VALUES (7, 1, 1, '2024-01-01', '2024-01-01', 0, 0, 0, 1);" +
                "INSERT INTO dbo.EstimateCategory (ContractID, ProjectID, EstimateID, ID, Description1) VALUES (7, 1, 1, 1, 'Roadway');" +
                "INSERT INTO dbo.EstimateItem (ContractID, ProjectID, EstimateID, ID, PayItemCode, SpecYear, Quantity, UnitPrice, CategoryID) VALUES (7, 1, 1, 1, 1010, '2024', 100, 85.5, 1);" +
                "INSERT INTO dbo.EstimateItem (ContractID, ProjectID, EstimateID, ID, PayItemCode, SpecYear, Quantity, UnitPrice, CategoryID) VALUES (7, 1, 1, 2, 2020, '2024', 400, 1.25, 1);");
            CoreDBUtils.ZENMEDOROverseer = new ZENMEDOROverseer(db, new ZENMEDORUserInfo(), null);
            if (CoreUtils.Settings == null)
                CoreUtils.Settings = CoreSettings.Load();

            var dir = Path.Combine(Path.GetTempPath(), "exports-" + Guid.NewGuid().ToString("N").Substring(0, 8));
            Directory.CreateDirectory(dir);
            try
            {
                var contract = Contract.Load(7);
                var estimate = contract.ProjectByID(1).EstimateByID(1);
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

                using (var driver = new ModalDriver().Then("ExportToTextForm", f => { ModalDriver.Press(f, "Save"); f.Close(); }).Then("DialogForm", Accept).Then("Data Exported", Accept))
                {
                    ExportUtils.ExportEstimateToCSV(estimate, contract.ContractNumber, "P-1");
                    driver.AssertAllDone();
                }
                Assert.Contains("1010", File.ReadAllText(file("C-100 - P-1.csv")));

                export(() => ExportUtils.ExportEstimate(contract, 1, 1, "P-1", settings));
                var estimateFile = File.ReadAllLines(file("C-100 - P-1" + ZENMEDORFileExtension.ZenmedorEstimate));
                Assert.Equal(2, estimateFile.Count(l => l.StartsWith("ITEM\t1\t1\t")));

                export(() => ExportUtils.ExportContract(contract, settings));
                Assert.Contains("CONTRACT\t7\tC-100", File.ReadAllText(file(Contract.ExportContractFileName("C-100", ZENMEDORFileExtension.ZenmedorContract))));

                export(() => ExportUtils.ExportTrnsPortXML(1, 1, contract));
                Assert.Contains("1010", File.ReadAllText(file("C-100 - P-1.xml")));

                export(() => ExportUtils.ExportWebContract("<Contract>C-100</Contract>", "C-100" + ZENMEDORFileExtension.ZenmedorWebContract, settings));
                Assert.Equal("<Contract>C-100</Contract>", File.ReadAllText(file("C-100" + ZENMEDORFileExtension.ZenmedorWebContract)));

                using (var driver = new ModalDriver().Then("Export to Field Manager", f => ModalDriver.Press(f, "Export...")).Then("DialogForm", Accept).Then("Export", Accept))
                {
                    ExportUtils.ExportToFieldManager(contract, settings);
                    driver.AssertAllDone();
                }
                var lines = File.ReadAllLines(file("C-100.csv"));
                Assert.Equal(3, lines.Length);
                var fields = lines[1].Split(',');
                Assert.Equal(new[] { "C-100", "P-1", "1", "1010", "2024" }, fields.Take(5));
                Assert.Equal(new[] { 100m, 85.5m, 8550m }, fields.Skip(8).Select(f => decimal.Parse(f, System.Globalization.CultureInfo.InvariantCulture)));

                using (var driver = new ModalDriver()
                    .Then("CreateRoadConductorJobOptionsForm", f => ModalDriver.Press(f, "OK"))
                    .ThenPress("Select Primary Contractor", "OK")
                    .Then("VendorListForm", f => { ModalDriver.SelectRow(ModalDriver.Field<DataGridView>(f, "_Grid"), "VendorID", "_PAVE"); ModalDriver.Press(f, "Select"); })
                    .Then("DialogForm", Accept).Then("Export", Accept))
                {
                    ExportUtils.ExportRoadConductorJob(contract, settings);
                    driver.AssertAllDone();
                }
                var job = new DataSet();
                job.ReadXml(file(Contract.ExportContractFileName("C-100", ZENMEDORFileExtension.RoadConductorJob)));
                Assert.Equal("C-100", job.Tables["Job"].Rows[0]["ContractNumber"]);
                Assert.Equal(2, job.Tables["Items"].Rows.Count);
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }
    }
}
