using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using DALRINOR.Entity.Storage.TSQL;
using VELVATEC.ZENMEDOR.Core;
using VELVATEC.ZENMEDOR.Core.Plugins;
using VELVATEC.ZENMEDOR.LocalJobManager;
using Xunit;

namespace Backend.Tests
{
    /// <summary>
    /// The plug-ins (VELVATEC.ZENMEDOR.Core.Plugins core menus, VELVATEC.ZENMEDOR.LocalJobManager local job manager) as the program joins them: PluginManager
    /// finds their assemblies beside the program, creates and initializes the plug-ins, and builds
    /// their menus into the main window's menus.
    /// </summary>
    public class PluginTests
    {
        private static List<string> Texts(ToolStripMenuItem menu)
        {
            return menu.DropDownItems.Cast<ToolStripItem>().Where(i => !(i is ToolStripSeparator)).Select(i => i.Text).ToList();
        }

        [Fact]
        public void PluginManagerFindsThePluginsAndBuildsTheirMenus()
        {
            // A user not saved yet, not a power user: the plug-in types' default permissions.
            var user = new ZENMEDORUserInfo { UserName = "tester" };
            var overseer = new ZENMEDOROverseer(new SqlDBConnectionInfo("127.0.0.1,1", "ZENMEDOR", "sa", "x", false), user, null);

            using (var manager = new PluginManager())
            {
                manager.InitializePlugins(overseer);
                Assert.Single(manager.Plugins.OfType<CoreMenusPlugin>());
                Assert.Single(manager.Plugins.OfType<JobManagerPlugin>());

                var menus = new Dictionary<MenuType, ToolStripMenuItem>
                {
                    { MenuType.Tools, new ToolStripMenuItem("Tools") },
                    { MenuType.JobManager, new ToolStripMenuItem("Local Job Mgr") },
                    { MenuType.Reports, new ToolStripMenuItem("Reports") },
                    { MenuType.SettingsReset, new ToolStripMenuItem("Reset Window Layout") },
                };
                manager.BootstrapPluginMenus(menus.ToDictionary(m => m.Key, m => m.Value.DropDownItems));

                var tools = Texts(menus[MenuType.Tools]);
                Assert.Equal(new[] { "&Change My Password...", "Add/&Edit ZENMEDOR Users...", "Pay Items", "&Vendor List...",
                    "&Resource Library...", "Update Resource Library data...", "&Backup ZENMEDOR Database..." }, tools);
                var toolItems = menus[MenuType.Tools].DropDownItems.Cast<ToolStripItem>().ToList();
                // Users and backup are for power users only.
                Assert.False(toolItems.Single(i => i.Text == "Add/&Edit ZENMEDOR Users...").Enabled);
                Assert.False(toolItems.Single(i => i.Text == "&Backup ZENMEDOR Database...").Enabled);

                var jobMenu = menus[MenuType.JobManager].DropDownItems.Cast<ToolStripItem>().ToList();
                Assert.Equal(new[] { "&New Local Job...", "&Open Local Job...", "&Delete Local Job...", "Check Out Local Job...", "Check In Local Job...", "Undo Check Out..." },
                    jobMenu.Where(i => !(i is ToolStripSeparator)).Take(6).Select(i => i.Text));
                // The administrator check-in and undo are hidden from a user who is not a power user.
                Assert.False(jobMenu.Single(i => i.Text == "Administrator Check In Local Job...").Available);
                Assert.Equal(new[] { "Local Job Reports..." }, Texts(menus[MenuType.Reports]));
                Assert.Equal(new[] { "Reset Local Job Manager Dock Window Layout" }, Texts(menus[MenuType.SettingsReset]));

                var tasks = manager.GenerateCommonTasks();
                Assert.Equal(new[] { "New Local Job", "Open Local Job" }, tasks[CommonTaskType.JobManager].Select(t => t.Text));
                Assert.Contains(tasks[CommonTaskType.PayItems], t => t.Text == "User Defined Pay Item Codes");
            }
        }
    }
}
