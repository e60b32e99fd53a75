/*
 * Drives the core menus plug-in end to end: each test builds a fresh named database, adds a power
 * user with ID 3 and starts the plug-ins. It then clicks a menu item and checks the database or
 * the grid contents afterwards. ModalDriver holds a queue of steps keyed by window title or form
 * name, and each step runs when that window appears. The steps must be listed in the order the
 * windows open, and AssertAllDone checks that every step ran. Tools overwrites the static
 * CoreDBUtils.ZENMEDOROverseer, and one test also sets the static CoreUtils.Settings, so both
 * values carry from one test into the next.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using DALRINOR.Common.DB.PCL;
using DALRINOR.Entity.Storage.TSQL;
using VELVATEC.ZENMEDOR.Core;
using Xunit;

namespace Backend.Tests
{
    /// <summary>
    /// The core menus plug-in's Tools menu on the SQL Server stand-in, run from the menu items as the
    /// program builds them, with ModalDriver playing the user.
    /// </summary>
    public class CoreMenusTests
    {
        /// <summary>
        /// Returns a detached Tools menu filled by the plug-ins, and hands back the database and
        /// the plug-in manager so the caller can seed rows and dispose the manager.
        /// </summary>
        private static ToolStripMenuItem Tools(string database, out SqlDBConnectionInfo db, out PluginManager manager)
        {
            db = PluginDatabase.Create(database);
            // The insert sets ID explicitly, so IDENTITY_INSERT has to be on for it. It is turned
            // off again because SQL Server allows only one table per session to have it on.
            DALUtils.Inline.ExecuteNonQuery(db,
                "SET IDENTITY_INSERT dbo.UserInfo ON;" +
                "INSERT INTO dbo.UserInfo (ID, UserName, Password, isPowerUser) VALUES (3, 'admin', 'x', 1);" +
                "SET IDENTITY_INSERT dbo.UserInfo OFF;");
            // The ID 3 and power-user flag passed here match the row just inserted, so the user
            // info and the database agree on the signed-in user.
            var overseer = new ZENMEDOROverseer(db, new ZENMEDORUserInfo(3, "admin", "x", true, "Ada", "Admin"), null);
            // This is a static, so every test replaces the overseer the previous test left behind.
            CoreDBUtils.ZENMEDOROverseer = overseer;
            manager = new PluginManager();
            manager.InitializePlugins(overseer);
            var tools = new ToolStripMenuItem("Tools");
            // Only the Tools collection is supplied, so plug-in menus of other types have nowhere
            // to go here. The bid letting test supplies its own collection later.
            manager.BootstrapPluginMenus(new Dictionary<MenuType, ToolStripItemCollection> { { MenuType.Tools, tools.DropDownItems } });
            return tools;
        }

        private static void Click(ToolStripMenuItem menu, string text)
        {
            // The text must match exactly, including the & mnemonic marker. First throws if no
            // item matches.
            menu.DropDownItems.Cast<ToolStripItem>().First(i => i.Text == text).PerformClick();
        }

        [Fact]
        public void UserIsAdded()
        {
            SqlDBConnectionInfo db;
            PluginManager manager;
            var tools = Tools("PluginUsers", out db, out manager);
            // The using blocks dispose the driver before the manager.
            using (manager)
            using (var driver = new ModalDriver()
                .Then("ZENMEDOR Users List", f =>
                {
                    // The list loads users when shown; until then a press does nothing.
                    ModalDriver.WaitFor(() => ModalDriver.Field<Button>(f, "_AddButton").CanSelect, "the users list");
                    // Pressing Add User opens the add form, so the next queued step handles it.
                    // The list is closed only after that.
                    ModalDriver.Press(f, "Add User");
                    f.Close();
                })
                .Then("UserAddEditForm", f =>
                {
                    ModalDriver.Field<TextBox>(f, "_LoginIDTextBox").Text = "bsmith";
                    ModalDriver.Field<TextBox>(f, "_FirstNameTextBox").Text = "Bob";
                    ModalDriver.Field<TextBox>(f, "_LastNameTextBox").Text = "Smith";
                    ModalDriver.Press(f, "Save");
                })
                .ThenPress("Add New ZENMEDOR User", "OK"))
            {
                // The click opens the users list modally, and the queued steps then run in turn.
                Click(tools, "Add/&Edit ZENMEDOR Users...");
                // This fails if any queued window never appeared, for example if the confirmation
                // message was not shown.
                driver.AssertAllDone();
            }
            // The user is looked up by login ID, because the new row's identity value is not known
            // in advance.
            var row = DALUtils.Inline.GetDataRow(db, "SELECT FirstName, LastName, isPowerUser FROM dbo.UserInfo WHERE UserName=@UserName", "@UserName", "bsmith");
            Assert.NotNull(row);
            Assert.Equal("Bob", row["FirstName"]);
            Assert.Equal("Smith", row["LastName"]);
            // The add form never set the power-user flag, so the new user is saved as an ordinary
            // user.
            Assert.False((bool)row["isPowerUser"]);
        }

        [Fact]
        public void UserWhoseLoginIDAloneIsEditedIsSavedAsAChange()
        {
            SqlDBConnectionInfo db;
            PluginManager manager;
            // Only the database and the global overseer are needed, because the form is opened
            // directly rather than from the menu.
            Tools("PluginUserEdit", out db, out manager);
            // The row gets its identity from the database, so its ID is read back on the next line
            // to build the user info.
            DALUtils.Inline.ExecuteNonQuery(db, "INSERT INTO dbo.UserInfo (UserName, Password, isPowerUser, FirstName, LastName) VALUES ('bsmith', 'x', 0, 'Bob', 'Smith')");
            var id = Convert.ToInt32(DALUtils.Inline.GetScalar(db, "SELECT ID FROM dbo.UserInfo WHERE UserName='bsmith'"));
            // As the users list's Edit User opens it; the list is reloaded only when it answers OK.
            using (manager)
            using (var driver = new ModalDriver().Then("UserAddEditForm", f =>
            {
                ModalDriver.Field<TextBox>(f, "_LoginIDTextBox").Text = "rsmith";
                ModalDriver.Press(f, "Save");
            }))
            using (var form = new UserAddEditForm(new ZENMEDORUserInfo(id, "bsmith", "x", false, "Bob", "Smith")))
            {
                // OK is the result the users list reloads on, so the save has to report it even
                // when only the login ID changed.
                Assert.Equal(DialogResult.OK, form.ShowDialog());
                driver.AssertAllDone();
            }
            // The same ID now carries the new login ID, so the edit updated the existing row
            // instead of adding a new one.
            Assert.Equal("rsmith", DALUtils.Inline.GetScalar(db, "SELECT UserName FROM dbo.UserInfo WHERE ID=@ID", "@ID", id));
        }

        [Fact]
        public void ChangeMyPassword_RefusesTheCurrentPassword()
        {
            SqlDBConnectionInfo db;
            PluginManager manager;
            var tools = Tools("PluginPasswordChange", out db, out manager);
            // The user's password as the row keeps it: its hash.
            CoreDBUtils.ZENMEDOROverseer.UserInfo.Password = DALRINOR.Common.PCL.Security.Security.CreateHashString("admin", "s3cret");
            using (manager)
            using (var driver = new ModalDriver()
                .Then("UserPasswordChangeForm", f =>
                {
                    // Entering the current password as the new one is expected to be refused with
                    // a Change Password message.
                    ModalDriver.Field<TextBox>(f, "_NewPasswordTextBox").Text = "s3cret";
                    ModalDriver.Field<TextBox>(f, "_PasswordConfirmTextBox").Text = "s3cret";
                    ModalDriver.Press(f, "OK");
                    // The form stays open after the refusal, so Cancel is needed to close it.
                    ModalDriver.Press(f, "Cancel");
                })
                .ThenPress("Change Password", "OK"))
            {
                Click(tools, "&Change My Password...");
                // The test writes nothing to the database; the refusal is shown by the Change
                // Password message step having run.
                driver.AssertAllDone();
            }
        }

        [Fact]
        public void VendorsAreListed()
        {
            SqlDBConnectionInfo db;
            PluginManager manager;
            var tools = Tools("PluginVendors", out db, out manager);
            // One vendor ID begins with an underscore, and both vendors are still expected in the
            // list.
            DALUtils.Inline.ExecuteNonQuery(db,
                "INSERT INTO dbo.Vendor (ID, Name, City, Inactive) VALUES ('101', 'Acme Paving', 'Springfield', 0);" +
                "INSERT INTO dbo.Vendor (ID, Name, City, Inactive) VALUES ('_LOCAL', 'Local Striping', 'Shelbyville', 0);");
            var listed = new List<string>();
            using (manager)
            using (var driver = new ModalDriver().Then("VendorListForm", f =>
            {
                var grid = f.Controls.OfType<DataGridView>().Single();
                // The grid is bound to a DataTable, so each row's bound item is a DataRowView that
                // is read by column name.
                listed.AddRange(grid.Rows.Cast<DataGridViewRow>().Select(r => Convert.ToString(((DataRowView)r.DataBoundItem)["Name"])));
                f.Close();
            }))
            {
                Click(tools, "&Vendor List...");
                driver.AssertAllDone();
            }
            // Both vendor names are expected, in insertion order.
            Assert.Equal(new[] { "Acme Paving", "Local Striping" }, listed);
        }

        [Fact]
        public void AUPItemListHoldsItemsWithAUPDataForTheirYear()
        {
            SqlDBConnectionInfo db;
            PluginManager manager;
            var tools = Tools("PluginAUPList", out db, out manager);
            // The same code exists for two spec years, but zlkAUPDetails has a row for only one of
            // them.
            DALUtils.Inline.ExecuteNonQuery(db,
                "INSERT INTO dbo.zlkPayItemCodes (SpecYear, PayItemCode, Description, Units, Obsolete, NoteRequired) VALUES ('2020', 10100, 'Clearing', 'LS', 0, 0), ('2024', 10100, 'Clearing', 'LS', 0, 0);" +
                "INSERT INTO dbo.zlkAUPDetails (SpecYear, PayItemCode) VALUES ('2020', 10100)");
            var listed = new List<string>();
            using (manager)
            using (var driver = new ModalDriver().Then("Average Unit Price Item List", f =>
            {
                var grid = f.Controls.OfType<DataGridView>().Single();
                listed.AddRange(grid.Rows.Cast<DataGridViewRow>().Select(r => ((DataRowView)r.DataBoundItem)["SpecYear"] + "/" + ((DataRowView)r.DataBoundItem)["PayItemCode"]));
                f.Close();
            }))
            {
                Click(tools.DropDownItems.OfType<ToolStripMenuItem>().First(i => i.Text == "Pay Items"), "&Average Unit Price Item List...");
                driver.AssertAllDone();
            }
            // Only the pair whose year has AUP details is listed.
            Assert.Equal(new[] { "2020/10100" }, listed);
        }

        [Fact]
        public void UserPayItemCodesAreAddedEditedAndDeleted()
        {
            SqlDBConnectionInfo db;
            PluginManager manager;
            var tools = Tools("PluginUserCodes", out db, out manager);
            // This row sits at index 0 of the grid and is the one edited later.
            DALUtils.Inline.ExecuteNonQuery(db, "INSERT INTO dbo.UserPayItemCodes (CodeGroup, PayItemCode, Description, Units, AUP, Obsolete) VALUES ('MISC', 100, 'Old', 'EA', 1, 0)");
            using (manager)
            using (var driver = new ModalDriver().Then("User Defined Pay Item Codes", f =>
            {
                var grid = ModalDriver.Field<DataGridView>(f, "_Grid");
                var table = (DataTable)grid.DataSource;
                // The values follow the table's column order, starting with a null identity. These
                // become rows 1 to 3, with codes 200, 300 and 400.
                table.Rows.Add(null, "MISC", 200, "First", "LF", 2m, false);
                table.Rows.Add(null, "MISC", 300, "Second", "SY", 3m, false);
                table.Rows.Add(null, "MISC", 400, "Gone", "EA", 4m, false);
                // A row added and left blank does not stop the Save.
                ModalDriver.Press(f, "Add");
                // A row deleted while a cell of it is being typed in, the typing not landing in the next row.
                grid.CurrentCell = grid.Rows[3].Cells["Description"];
                // BeginEdit puts an editing control in the cell, so the typed text is not yet in
                // the row.
                grid.BeginEdit(true);
                grid.EditingControl.Text = "Typed";
                // Row 3 (code 400) is deleted while its edit is still open. Neither the row nor
                // the typed text may reach the database.
                ModalDriver.Press(f, "Delete");
                // The edit is typed into the grid and its row stays the current one.
                grid.CurrentCell = grid.Rows[0].Cells["Description"];
                grid.BeginEdit(true);
                grid.EditingControl.Text = "Edited";
                // Save is pressed with row 0's edit still open, so Save must commit that edit for
                // "Edited" to be stored.
                ModalDriver.Press(f, "Save");
                f.Close();
            }))
            {
                Click(tools.DropDownItems.OfType<ToolStripMenuItem>().First(i => i.Text == "Pay Items"), "&User Defined Pay Item Codes...");
                driver.AssertAllDone();
            }
            var codes = DALUtils.Inline.GetDataTable(db, "SELECT PayItemCode, Description FROM dbo.UserPayItemCodes ORDER BY PayItemCode").Rows.Cast<DataRow>()
                .Select(r => r[0] + ":" + r[1]);
            // Code 400 and the blank added row are gone, and the pending edit landed on code 100.
            Assert.Equal(new[] { "100:Edited", "200:First", "300:Second" }, codes);
        }

        [Fact]
        public void UserPayItemCodeSaveStoppedByMissingUnitsWritesNothing()
        {
            SqlDBConnectionInfo db;
            PluginManager manager;
            var tools = Tools("PluginUserCodesStopped", out db, out manager);
            using (manager)
            using (var driver = new ModalDriver()
                .Then("User Defined Pay Item Codes", f =>
                {
                    var table = (DataTable)ModalDriver.Field<DataGridView>(f, "_Grid").DataSource;
                    table.Rows.Add(null, "MISC", 200, "First", "LF", 2m, false);
                    // The null Units value is what makes this save fail.
                    table.Rows.Add(null, "MISC", 300, "No units", null, 3m, false);
                    // The failure is reported in a CorePluginsException window, and the next Yes
                    // prompt from the codes window is answered before the run ends.
                    ModalDriver.Press(f, "Save");
                    f.Close();
                })
                .ThenPress("CorePluginsException", "OK")
                .ThenPress("User Defined Pay Item Codes", "Yes"))
            {
                Click(tools.DropDownItems.OfType<ToolStripMenuItem>().First(i => i.Text == "Pay Items"), "&User Defined Pay Item Codes...");
                driver.AssertAllDone();
            }
            // The table is still empty, so the valid row for code 200 was not written either: the
            // failed save keeps nothing.
            Assert.Equal(0, DALUtils.Inline.GetDataTable(db, "SELECT ID FROM dbo.UserPayItemCodes").Rows.Count);
        }

        [Fact]
        public void BidLettingOpensFromBidUtilityMenu()
        {
            SqlDBConnectionInfo db;
            PluginManager manager;
            Tools("PluginBidLetting", out db, out manager);
            DALUtils.Inline.ExecuteNonQuery(db, "INSERT INTO dbo.BL_Contract (ContractID, Description, LettingDate) VALUES ('C1001', 'Resurfacing', '2024-03-14')");
            // A fresh settings object is set on the static before the bid letting window opens.
            CoreUtils.Settings = new CoreSettings();
            var bidUtility = new ToolStripMenuItem("Bid Utility");
            var listed = new List<string>();
            using (manager)
            using (var driver = new ModalDriver().Then("BidLettingDockParentForm", f =>
            {
                // The contracts load in the window's Shown, under a modal progress window, so
                // they are polled for rather than waited on.
                var grid = ModalDriver.Field<DataGridView>(f, "_ContractsGrid");
                // This is a Windows Forms timer, so it ticks on the UI thread, which lets it read
                // the grid and close the form safely.
                var poll = new Timer { Interval = 100 };
                poll.Tick += delegate
                {
                    // Nothing is read until the contracts have loaded into the grid.
                    if (grid.Rows.Count == 0)
                        return;
                    // Disposing the timer stops it, so the rows are collected and the form closed
                    // only once.
                    poll.Dispose();
                    listed.AddRange(grid.Rows.Cast<DataGridViewRow>().Select(r => Convert.ToString(((DataRowView)r.DataBoundItem)["ContractID"])));
                    f.Close();
                };
                poll.Start();
            }))
            {
                // A second bootstrap fills a separate Bid Utility menu from the same plug-ins.
                manager.BootstrapPluginMenus(new Dictionary<MenuType, ToolStripItemCollection> { { MenuType.BidUtility, bidUtility.DropDownItems } });
                Click(bidUtility, "&Bid Letting...");
                driver.AssertAllDone();
            }
            // The grid lists the single seeded contract.
            Assert.Equal(new[] { "C1001" }, listed);
        }
    }
}
