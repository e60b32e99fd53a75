using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using C1.Win.C1FlexGrid;
using DALRINOR.Common.DB.PCL;
using DALRINOR.Entity.Storage.TSQL;
using VELVATEC.ZENMEDOR.Core;
using VELVATEC.ZENMEDOR.LocalJobManager;
using Xunit;

namespace Backend.Tests
{
    /// <summary>
    /// The local job manager's jobs on the SQL Server stand-in, run from its menu items as the
    /// program builds them, with ModalDriver playing the user in the windows they open.
    /// </summary>
    public class LocalJobTests : IDisposable
    {
        private const int ContractID = 7;

        private readonly string _DataHome = Environment.GetEnvironmentVariable("XDG_DATA_HOME");
        private readonly string _NoSettings = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;

        /// <summary>
        /// The plug-ins start with no saved settings, as on a first use: Mono keeps the user's
        /// local application data (where they are saved) under XDG_DATA_HOME.
        /// </summary>
        public LocalJobTests()
        {
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", _NoSettings);
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", _DataHome);
            Directory.Delete(_NoSettings, true);
        }

        private static SqlDBConnectionInfo Seed()
        {
            var db = PluginDatabase.Create("PluginJobs");
            DALUtils.Inline.ExecuteNonQuery(db,
                "SET IDENTITY_INSERT dbo.UserInfo ON;" +
                "INSERT INTO dbo.UserInfo (ID, UserName, Password, isPowerUser) VALUES (3, 'jdoe', 'x', 1);" +
                "SET IDENTITY_INSERT dbo.UserInfo OFF;" +
                "INSERT INTO dbo.Vendor (ID, Name, Inactive) VALUES ('_PAVE', 'Acme Paving', 0);" +
                "INSERT INTO dbo.zlkPayItemCodes (SpecYear, PayItemCode, Description, Units, Obsolete, NoteRequired) VALUES ('2024', 1010, 'Asphalt', 'TON', 0, 0);" +
                "INSERT INTO dbo.zlkPayItemCodes (SpecYear, PayItemCode, Description, Units, Obsolete, NoteRequired) VALUES ('2024', 2020, 'Striping', 'LF', 0, 0);" +
                "INSERT INTO dbo.Contract (ID, ContractID, Description, ContractYear, WorkType, Grp) VALUES (@ID, 'C-100', 'Main Street', 2024, 1, 'A');" +
                "INSERT INTO dbo.Project (ID, ContractID, ProjectNumber, Description) VALUES (1, @ID, 'P-1', 'Resurfacing');" +
                "INSERT INTO dbo.Estimate (ContractID, ProjectID, ID, DateCreated, DateLastEdit, SortCol1, SortCol2, SortCol3, DefaultEstimate) VALUES (@ID, 1, 1, '2024-01-01', '2024-01-01', 0, 0, 0, 1);" +
                "INSERT INTO dbo.EstimateCategory (ContractID, ProjectID, EstimateID, ID, Description1) VALUES (@ID, 1, 1, 1, 'Roadway');" +
                "INSERT INTO dbo.EstimateItem (ContractID, ProjectID, EstimateID, ID, PayItemCode, SpecYear, Quantity, UnitPrice, CategoryID) VALUES (@ID, 1, 1, 1, 1010, '2024', 100, 85.5, 1);" +
                "INSERT INTO dbo.EstimateItem (ContractID, ProjectID, EstimateID, ID, PayItemCode, SpecYear, Quantity, UnitPrice, CategoryID) VALUES (@ID, 1, 1, 2, 2020, '2024', 400, 1.25, 1);",
                "@ID", ContractID);
            return db;
        }

        /// <summary>
        /// Picks the contract in a job list window and presses its action button.
        /// </summary>
        private static void PickJob(Form form, string button)
        {
            var list = ModalDriver.Field<ContractListControl>(form, "_ContractListControl");
            var grid = ModalDriver.Field<C1FlexGrid>(list, "_ContractsGridTreeview");
            var view = ModalDriver.Field<DataGridView>(grid, "_View");
            // The list loads on a worker thread.
            Func<DataGridViewRow> find = () => view.Rows.Cast<DataGridViewRow>().FirstOrDefault(r => r.Tag is Row row && Convert.ToInt32(row[ContractListControl.GridColumns.ContractID]) == ContractID);
            ModalDriver.WaitFor(() => find() != null, "contract " + ContractID + " in the list of " + form.Text);
            var target = find();
            view.CurrentCell = target.Cells.Cast<DataGridViewCell>().First(c => c.Visible);
            ModalDriver.Press(form, button);
        }

        private static object Scalar(SqlDBConnectionInfo db, string sql)
        {
            return DALUtils.Inline.GetScalar(db, sql, "@ID", ContractID);
        }

        [Fact]
        public void LocalJobIsCreatedOpenedPostedCheckedInAndOutAndDeleted()
        {
            var db = Seed();
            var user = new ZENMEDORUserInfo(3, "jdoe", "x", true, "Jane", "Doe");
            // The main window the plug-ins' windows and cursors are tied to.
            var overseer = new ZENMEDOROverseer(db, user, null) { HostingWindow = new Form() };
            CoreDBUtils.ZENMEDOROverseer = overseer;

            using (var manager = new PluginManager())
            {
                manager.InitializePlugins(overseer);
                // As the main window does: a plug-in's window is shown when the plug-in opens it.
                manager.PluginFormOpened += (p, e) => e.pluginForm.Show();
                var plugin = manager.Plugins.OfType<JobManagerPlugin>().Single();
                var jobMenu = new ToolStripMenuItem();
                manager.BootstrapPluginMenus(new Dictionary<MenuType, ToolStripItemCollection> { { MenuType.JobManager, jobMenu.DropDownItems } });
                Action<string> click = text => jobMenu.DropDownItems.Cast<ToolStripItem>().First(i => i.Text == text).PerformClick();

                // New: the contract, the Engineer's Estimate prices, then the awarded vendor.
                using (var driver = new ModalDriver()
                    .Then("New Local Job", f => PickJob(f, "Next"))
                    .Then("NewLocalJobOptionsForm", f => ModalDriver.Press(f, "OK"))
                    .ThenPress("Select Primary Contractor", "OK")
                    .Then("VendorListForm", f => { ModalDriver.SelectRow(ModalDriver.Field<DataGridView>(f, "_Grid"), "VendorID", "_PAVE"); ModalDriver.Press(f, "Select"); }))
                {
                    click("&New Local Job...");
                    driver.AssertAllDone();
                }
                Assert.Equal("_PAVE", Scalar(db, "SELECT VendorID FROM dbo.Job WHERE ContractID=@ID"));
                Assert.Equal(2, Convert.ToInt32(Scalar(db, "SELECT COUNT(*) FROM dbo.JobItems WHERE ContractID=@ID")));
                Assert.True(plugin.IsPluginOpen());
                // As the main window's closing asks: the plug-ins close their windows.
                overseer.RequestCloseAllContracts(new CancelEventArgs());
                Assert.False(plugin.IsPluginOpen());

                // Open.
                using (var driver = new ModalDriver().Then("Open Local Job", f => PickJob(f, "Open")))
                {
                    click("&Open Local Job...");
                    driver.AssertAllDone();
                }
                Assert.True(plugin.IsPluginOpen());

                // A posting in the job window: 12.5 of the first item placed.
                var toolStrip = ModalDriver.Field<ToolStrip>(Application.OpenForms.OfType<JobManagerDockParentForm>().Single(), "_ToolStrip");
                using (var driver = new ModalDriver()
                    .Then("Add New Posting", f => { ModalDriver.Press(f, "Add Item(s)"); ModalDriver.Press(f, "Save"); })
                    .Then("Pay Item Quantities", f =>
                    {
                        ((System.Data.DataRowView)ModalDriver.Field<DataGridView>(f, "_Grid").Rows[0].DataBoundItem)["Qty"] = 12.5m;
                        ModalDriver.Press(f, "OK");
                    }))
                {
                    toolStrip.Items.Cast<ToolStripItem>().First(i => i.Text == "Add Posting").PerformClick();
                    driver.AssertAllDone();
                }
                Assert.Equal(12.5m, Convert.ToDecimal(Scalar(db, "SELECT SUM(Qty) FROM dbo.JobPostingItem WHERE ContractID=@ID")));
                Assert.Equal(12.5m, Convert.ToDecimal(Scalar(db, "SELECT QtyPlaced FROM dbo.JobItems WHERE ContractID=@ID AND ItemID=1")));

                // Edit Posting: the quantity typed into the grid is totalled and saved.
                using (var driver = new ModalDriver().Then("Edit Posting", f =>
                    {
                        var grid = ModalDriver.Field<DataGridView>(f, "_Grid");
                        grid.BeginEdit(true);
                        grid.EditingControl.Text = "20";
                        grid.EndEdit();
                        Assert.EndsWith("1,710.00", ModalDriver.Field<Label>(f, "_StatusLabel").Text);
                        ModalDriver.Press(f, "Save");
                    }))
                {
                    toolStrip.Items.Cast<ToolStripItem>().First(i => i.Text == "Edit Posting").PerformClick();
                    driver.AssertAllDone();
                }
                Assert.Equal(20m, Convert.ToDecimal(Scalar(db, "SELECT QtyPlaced FROM dbo.JobItems WHERE ContractID=@ID AND ItemID=1")));

                // Check in (the new job was checked out to its maker; its open window is closed first), then check out again.
                using (var driver = new ModalDriver().Then("Check In Local Job", f => PickJob(f, "Check In")).ThenPress("Check In Local Job", "OK"))
                {
                    click("Check In Local Job...");
                    driver.AssertAllDone();
                }
                Assert.False(Convert.ToBoolean(Scalar(db, "SELECT Server_CheckedOut FROM dbo.Job WHERE ContractID=@ID")));
                Assert.False(plugin.IsPluginOpen());

                using (var driver = new ModalDriver().Then("Check Out Local Job", f => PickJob(f, "Check Out")))
                {
                    click("Check Out Local Job...");
                    driver.AssertAllDone();
                }
                Assert.True(Convert.ToBoolean(Scalar(db, "SELECT Server_CheckedOut FROM dbo.Job WHERE ContractID=@ID")));
                Assert.Equal(3, Convert.ToInt32(Scalar(db, "SELECT Server_User FROM dbo.Job WHERE ContractID=@ID")));
                // The job alone is marked: the contract's own mark is the estimator's check-out, which nothing here clears.
                Assert.Equal(0, Convert.ToInt32(Scalar(db, "SELECT COUNT(*) FROM dbo.Contract WHERE ID=@ID AND Server_CheckedOut=1")));

                // Delete: the job's window closes, the job, its items and postings go, the contract stays.
                using (var driver = new ModalDriver().Then("Delete Local Job", f => PickJob(f, "Delete")).ThenPress("Delete Local Job", "Yes"))
                {
                    click("&Delete Local Job...");
                    driver.AssertAllDone();
                }
                Assert.False(plugin.IsPluginOpen());
                Assert.Equal(0, Convert.ToInt32(Scalar(db, "SELECT COUNT(*) FROM dbo.Job WHERE ContractID=@ID")));
                Assert.Equal(0, Convert.ToInt32(Scalar(db, "SELECT COUNT(*) FROM dbo.JobItems WHERE ContractID=@ID")));
                Assert.Equal(0, Convert.ToInt32(Scalar(db, "SELECT COUNT(*) FROM dbo.JobPostingItem WHERE ContractID=@ID")));
                Assert.Equal(1, Convert.ToInt32(Scalar(db, "SELECT COUNT(*) FROM dbo.Contract WHERE ID=@ID")));
            }
        }
    }
}
