using System;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using DALRINOR.Common.AzureStorage;
using DALRINOR.Common.DB.PCL;
using DALRINOR.DockPanelSuite;
using DALRINOR.Entity.Storage.TSQL;
using VELVATEC.Common;
using VELVATEC.ZENMEDOR;
using VELVATEC.ZENMEDOR.Core;
using WeifenLuo.WinFormsUI.Docking;
using Xunit;
using ProgramSettings = VELVATEC.ZENMEDOR.Properties.Settings;
using Sec = DALRINOR.Common.PCL.Security.Security;

namespace Backend.Tests
{
    /// <summary>
    /// The program (020): its start-up arguments, its settings, its dock layout, its debug console, its update check and its start.
    /// </summary>
    public class ProgramTests
    {
        [Fact]
        public void CommandLine_DebugSwitchIsParsedInAnyForm()
        {
            Assert.True(Utils.InitializeCommandLineArgs(new[] { "-log", "/tdgdbg" }));
            Assert.True(Utils.CommandLineArgs.TDGDBG);

            Assert.True(Utils.InitializeCommandLineArgs(new[] { "TDGDBGX" }));
            Assert.False(Utils.CommandLineArgs.TDGDBG);
        }

        [Fact]
        public void PluginDocumentStates_SurviveTheSettingsSerialization()
        {
            var states = new PluginDocumentStates();
            states.Add(new PluginDocumentState(PluginType.JobManager, true));
            states.Add(new PluginDocumentState(PluginType.BidUtility, false));

            // The settings provider stores a setting as its SerializedValue and reads it back through it.
            var property = ProgramSettings.Default.Properties["PluginDocumentStates"];
            var saved = new SettingsPropertyValue(property) { PropertyValue = states };
            var reloaded = new SettingsPropertyValue(property) { SerializedValue = saved.SerializedValue };
            var readBack = (PluginDocumentStates)reloaded.PropertyValue;

            Assert.True(readBack[PluginType.JobManager].Floating);
            Assert.False(readBack[PluginType.BidUtility].Floating);
            Assert.Null(readBack[PluginType.ProjectEstimator]);
        }

        [Fact]
        public void TraceForm_ShowsTraceLinesWhileOpen()
        {
            string text;
            using (var traceForm = new TraceForm())
            {
                Trace.WriteLine("dock state restored", "MainForm");
                text = traceForm.TraceText;
            }
            Assert.Contains("MainForm: dock state restored", text);
        }

        [Fact]
        public void DockLayout_SavedLayoutIsRestored_ABrokenOneGivesTheDefault()
        {
            Utils.InitializeCommandLineArgs(new string[0]);
            // A layout saved as MainForm saves it on close: the Common Tasks window docked right.
            string layout;
            var layoutFile = Path.GetTempFileName();
            using (var host = new Form())
            {
                var panel = new DockPanel() { Dock = DockStyle.Fill };
                ThemeUtils.ApplyTheme(panel);
                host.Controls.Add(panel);
                new CommonTasksForm().Show(panel, DockState.DockRight);
                panel.SaveAsXml(layoutFile);
                layout = File.ReadAllText(layoutFile);
                File.Delete(layoutFile);
            }
            try
            {
                Assert.Equal(DockState.DockRight, CommonTasksStateAfterRestoring(layout));
                Assert.Equal(DockState.DockLeft, CommonTasksStateAfterRestoring("<not a layout/>"));
            }
            finally
            {
                ProgramSettings.Default.DockPanelStateXML = string.Empty;
            }
        }

        private static DockState CommonTasksStateAfterRestoring(string layout)
        {
            ProgramSettings.Default.DockPanelStateXML = layout;
            using (var mainForm = new MainForm())
            {
                typeof(MainForm).GetMethod("ApplyDockPanelSavedState", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(mainForm, null);
                var dockPanel = (DockPanel)typeof(MainForm).GetField("_DockPanel", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(mainForm);
                return dockPanel.Contents.OfType<CommonTasksForm>().Single().DockState;
            }
        }

        [Fact]
        public void MainWindowLoad_SignsInTheSavedPowerUser_NotWithAWrongPassword()
        {
            var db = CreateDatabase("ProgramStart");
            // A power user as start.sh makes the first one: the row keeps the password's hash, the settings keep that encrypted.
            var hash = Sec.CreateHashString("admin", "s3cret");
            DALUtils.Inline.ExecuteNonQuery(db, "INSERT INTO dbo.UserInfo (UserName, Password, isPowerUser) VALUES (@UserName, @Password, 1)", "@UserName", "admin", "@Password", hash);

            RunProgram(db, Sec.ReversableEncrypt("admin", hash), domain =>
            {
                Assert.Equal("Connected to [ProgramStart] on [" + db.Server + "] as admin", domain.GetData("label"));
                var enabled = (string[])domain.GetData("enabled");
                Assert.Contains("Add/&Edit ZENMEDOR Users...", enabled);
                Assert.Contains("ZENMEDOR Online Backups...", enabled);
            });
            // The session was written with the user's ID.
            Assert.IsType<DateTime>(DALUtils.Inline.GetScalar(db, "SELECT LastLogin FROM dbo.UserInfo WHERE UserName='admin'"));

            RunProgram(db, Sec.ReversableEncrypt("admin", Sec.CreateHashString("admin", "wrong")), domain =>
            {
                var enabled = (string[])domain.GetData("enabled");
                Assert.DoesNotContain("Add/&Edit ZENMEDOR Users...", enabled);
                Assert.DoesNotContain("ZENMEDOR Online Backups...", enabled);
            });
        }

        [Fact]
        public void Start_SetsTheHoldersItsLibrariesCallThrough()
        {
            RunProgram(CreateDatabase("ProgramHolders"), null, domain =>
            {
                domain.DoCallBack(ReadHolders);
                Assert.Equal("UserInterfaceHelper UserInterfaceHelperNonAsync CredentialHelper UserInterfaceHelper ZENMEDORCAL", domain.GetData("holders"));
            });
        }

        private static void ReadHolders()
        {
            AppDomain.CurrentDomain.SetData("holders", string.Join(" ", new object[] { DALRINOR.Entity.View.Core.UIHelper.Helper, DALRINOR.Entity.View.Core.UIHelper.MessageBox,
                DALRINOR.Entity.View.Core.UIHelper.CredentialHelper, DALRINOR.Entity.Storage.UIDBHelper.Helper, DALRINOR.Entity.View.Core.CAL.Common }.Select(h => h?.GetType().Name)));
        }

        [Fact]
        public void Start_VersionCheckRecordsTheSessionsVersions()
        {
            var db = CreateDatabase("ProgramVersions");
            RunProgram(db, null, domain =>
            {
                var expected = new System.Data.DataTable();
                VELVATEC.Common.DB.DBAppVersionOverseer.GetRequiredVersionInfoDataTable(db, expected);
                Assert.Equal(typeof(MainForm).Assembly.GetName().Version.ToString(), expected.Select("[Assembly] = 'VELVATEC.ZENMEDOR'").Single()["Assembly Version"]);
            });
        }

        private static SqlDBConnectionInfo CreateDatabase(string database) =>
            (SqlDBConnectionInfo)typeof(SchemaTests).GetMethod("CreateDatabase", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { database });

        /// <summary>
        /// Runs the program's own Main on db, with admin's saved password when one is given, and the check once its main
        /// window shows the database.
        /// </summary>
        private static void RunProgram(SqlDBConnectionInfo db, string savedPassword, Action<AppDomain> check)
        {
            var user = Environment.GetEnvironmentVariable("SQLSERVER_STANDIN_USER");
            var password = Environment.GetEnvironmentVariable("SQLSERVER_STANDIN_PASSWORD");

            // The program's settings pointed at it as start.sh points them: Mono's user.config for the program's path
            // (the exe beside the tests), under the app domain's name.
            var exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "VELVATEC.ZENMEDOR.exe");
            var hash = BitConverter.ToString(SHA1.Create().ComputeHash(Encoding.UTF8.GetBytes("file://" + exe))).Replace("-", "").ToLowerInvariant();
            var configFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "VELVATEC", Path.GetFileName(exe) + "_Url_" + hash);
            const string Sys = "System, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089";
            var settings = new[] { "ZENMEDORServer", db.Server, "ZENMEDORDatabase", db.Database, "ZENMEDORUser", user,
                "ZENMEDORUserPassword", Sec.ReversableEncrypt(user, password), "PromptToExitZENMEDOR", "False" }
                .Concat(savedPassword == null ? new string[0] : new[] { "UserName", "admin", "UserPassword", savedPassword }).ToArray();
            Directory.CreateDirectory(configFolder);
            File.WriteAllText(Path.Combine(configFolder, "user.config"), "<?xml version=\"1.0\" encoding=\"utf-8\"?><configuration><configSections>" +
                "<sectionGroup name=\"userSettings\" type=\"System.Configuration.UserSettingsGroup, " + Sys + "\"><section name=\"VELVATEC.ZENMEDOR.Properties.Settings\" " +
                "type=\"System.Configuration.ClientSettingsSection, " + Sys + "\" requirePermission=\"false\" /></sectionGroup></configSections>" +
                "<userSettings><VELVATEC.ZENMEDOR.Properties.Settings>" + string.Concat(Enumerable.Range(0, settings.Length / 2).Select(i =>
                    "<setting name=\"" + settings[2 * i] + "\" serializeAs=\"String\"><value>" + SecurityElement.Escape(settings[2 * i + 1]) + "</value></setting>")) +
                "</VELVATEC.ZENMEDOR.Properties.Settings></userSettings></configuration>");

            // The program's own Main, in a domain of its own where it is the entry assembly (its release version is read from there).
            var domain = AppDomain.CreateDomain(Path.GetFileName(exe), null, new AppDomainSetup { ApplicationBase = AppDomain.CurrentDomain.BaseDirectory, ConfigurationFile = exe + ".config" });
            var program = new Thread(() => domain.ExecuteAssembly(exe));
            program.SetApartmentState(ApartmentState.STA);
            try
            {
                program.Start();
                string label = null;
                for (var wait = Stopwatch.StartNew(); wait.Elapsed < TimeSpan.FromSeconds(60) && !(label ?? "").Contains(db.Database); Thread.Sleep(200))
                {
                    domain.DoCallBack(ReadConnectionLabel);
                    label = (string)domain.GetData("label");
                }
                check(domain);
            }
            finally
            {
                domain.DoCallBack(CloseMainWindow);
                // A window stuck in a dialog is left to the process's end rather than hang the unload.
                if (program.Join(TimeSpan.FromSeconds(30))) { AppDomain.Unload(domain); }
                Directory.Delete(configFolder, true);
            }
        }

        private static void ReadConnectionLabel()
        {
            var mainForm = Application.OpenForms.OfType<MainForm>().FirstOrDefault();
            if (mainForm == null || !mainForm.IsHandleCreated) { return; }
            var label = (ToolStripItem)typeof(MainForm).GetField("_ConnectionLabel", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(mainForm);
            AppDomain.CurrentDomain.SetData("label", mainForm.Invoke(new Func<string>(() => label.Text)));
            var tools = (ToolStripMenuItem)typeof(MainForm).GetField("_ToolsMenuItem", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(mainForm);
            AppDomain.CurrentDomain.SetData("enabled", mainForm.Invoke(new Func<string[]>(() => tools.DropDownItems.OfType<ToolStripItem>().Where(i => i.Enabled).Select(i => i.Text).ToArray())));
        }

        private static void CloseMainWindow()
        {
            foreach (var mainForm in Application.OpenForms.OfType<MainForm>().ToList()) { mainForm.BeginInvoke(new Action(mainForm.Close)); }
        }

        [Fact]
        public async Task UpdateCheck_OffersTheHighestReleaseAboveTheRunningOne()
        {
            var port = Environment.GetEnvironmentVariable("AZURITE_BLOB_PORT");
            Assert.False(string.IsNullOrEmpty(port), "AZURITE_BLOB_PORT is not set: source stubs/start-azurite.sh first");
            var connectionString = "DefaultEndpointsProtocol=http;AccountName=devstoreaccount1;" +
                "AccountKey=Eby8vdM02xNOcqFlqUwJPLlmEtlCDXJ1OUzFT50uSRZ6IFsuFq2UVErCz4I6tq/K1SZFPTOtr/KBHBeksoGMGw==;" +
                $"BlobEndpoint=http://127.0.0.1:{port}/devstoreaccount1;";
            var container = "updates-" + Guid.NewGuid().ToString("N").Substring(0, 12);
            var helper = new AzureStorageHelper(connectionString);
            await helper.CreateContainer(container, "Agency A", "");

            // No release list yet: the check reports the file as not found.
            Assert.Equal(UpdateWizardResult.UnableToUpdate_FileNotFound, (await UpdateWizard.CheckForUpdatesAsync(connectionString, container, new Version(5, 0))).CheckForUpdateResult);

            var work = Path.Combine(Path.GetTempPath(), container);
            Directory.CreateDirectory(work);
            try
            {
                File.WriteAllLines(Path.Combine(work, UpdateWizard.RELEASE_LIST_FILE), new[] { "Version\tFile\tDescription", "5.2\tZ52.msi\tThe newest", "5.1\tZ51.msi\tAn older one" });
                await helper.UploadFileToContainer(container, Path.Combine(work, UpdateWizard.RELEASE_LIST_FILE), "");
                File.WriteAllText(Path.Combine(work, "Z52.msi"), "installer");
                await helper.UploadFileToContainer(container, Path.Combine(work, "Z52.msi"), "");

                var update = await UpdateWizard.CheckForUpdatesAsync(connectionString, container, new Version(5, 0));
                Assert.Equal(UpdateWizardResult.UpdateAvailable, update.CheckForUpdateResult);
                Assert.Equal(new Version(5, 2), update.UpdateVersion);
                var installer = await update.DownloadUpdateAsync();
                Assert.Equal("installer", File.ReadAllText(installer));
                File.Delete(installer);

                Assert.Equal(UpdateWizardResult.NoUpdateAvailable, (await UpdateWizard.CheckForUpdatesAsync(connectionString, container, new Version(5, 2))).CheckForUpdateResult);
            }
            finally
            {
                Directory.Delete(work, true);
                helper.DeleteContainer(container);
            }
        }
    }
}
