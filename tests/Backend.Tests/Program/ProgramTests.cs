/*
 * Exercises the program's start-up arguments, settings serialization, trace window, dock layout,
 * sign-in, exit, start-up checks, online backups and update check. Most start-up tests go through
 * RunProgram: it writes a user.config pointing the program at a fresh database, runs the program's
 * own Main in a separate AppDomain on an STA thread, and polls a "label" slot that a read callback
 * fills. Each read callback is a static method passed as a CrossAppDomainDelegate, so it runs
 * inside the program's domain and hands results back through SetData/GetData. The backup and
 * update tests instead drive OnlineBackupForm and UpdateWizard in this domain against blob
 * storage.
 */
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
    /// The program (VELVATEC.ZENMEDOR): its start-up arguments, its settings, its dock layout, its debug console, its update check, its start
    /// (with the backup reminder) and its online backups.
    /// </summary>
    public class ProgramTests
    {
        [Fact]
        public void CommandLine_DebugSwitchIsParsedInAnyForm()
        {
            // A slash-prefixed, lower-case switch among other arguments still sets TDGDBG, and the
            // call reports success.
            Assert.True(Utils.InitializeCommandLineArgs(new[] { "-log", "/tdgdbg" }));
            Assert.True(Utils.CommandLineArgs.TDGDBG);

            // A longer word that merely contains the switch name is accepted as an argument but
            // does not set TDGDBG. The flag is false again after the first call set it, so each
            // call re-evaluates it.
            Assert.True(Utils.InitializeCommandLineArgs(new[] { "TDGDBGX" }));
            Assert.False(Utils.CommandLineArgs.TDGDBG);
        }

        [Fact]
        public void PluginDocumentStates_SurviveTheSettingsSerialization()
        {
            // One floating and one docked state, with ProjectEstimator left out so its lookup can
            // be checked.
            var states = new PluginDocumentStates();
            states.Add(new PluginDocumentState(PluginType.JobManager, true));
            states.Add(new PluginDocumentState(PluginType.BidUtility, false));

            // The settings provider stores a setting as its SerializedValue and reads it back through it.
            var property = ProgramSettings.Default.Properties["PluginDocumentStates"];
            // Assigning PropertyValue and then reading SerializedValue serializes the states the
            // way the property's SerializeAs rule dictates.
            var saved = new SettingsPropertyValue(property) { PropertyValue = states };
            // A fresh value given only the serialized form deserializes it when PropertyValue is
            // first read.
            var reloaded = new SettingsPropertyValue(property) { SerializedValue = saved.SerializedValue };
            var readBack = (PluginDocumentStates)reloaded.PropertyValue;

            Assert.True(readBack[PluginType.JobManager].Floating);
            Assert.False(readBack[PluginType.BidUtility].Floating);
            // A plugin type that was never added gives null from the indexer rather than throwing.
            Assert.Null(readBack[PluginType.ProjectEstimator]);
        }

        [Fact]
        public void TraceForm_ShowsTraceLinesWhileOpen()
        {
            string text;
            // The line is written and read while the form exists, inside the using block.
            using (var traceForm = new TraceForm())
            {
                Trace.WriteLine("dock state restored", "MainForm");
                text = traceForm.TraceText;
            }
            // Trace.WriteLine(message, category) writes "category: message", and the form shows
            // that text as written.
            Assert.Contains("MainForm: dock state restored", text);
        }

        [Fact]
        public void DockLayout_SavedLayoutIsRestored_ABrokenOneGivesTheDefault()
        {
            // Empty arguments clear any switch set by another test before MainForm is built.
            Utils.InitializeCommandLineArgs(new string[0]);
            // A layout saved as MainForm saves it on close: the Common Tasks window docked right.
            string layout;
            // SaveAsXml writes to a path, so the layout goes through a temp file that is read back
            // into a string and then deleted.
            var layoutFile = Path.GetTempFileName();
            using (var host = new Form())
            {
                var panel = new DockPanel() { Dock = DockStyle.Fill };
                // The theme is applied as the program applies it, before any content is shown on
                // the panel.
                ThemeUtils.ApplyTheme(panel);
                host.Controls.Add(panel);
                // Docking right differs from the default left, so a restored layout can be told
                // apart from the default.
                new CommonTasksForm().Show(panel, DockState.DockRight);
                panel.SaveAsXml(layoutFile);
                layout = File.ReadAllText(layoutFile);
                File.Delete(layoutFile);
            }
            try
            {
                Assert.Equal(DockState.DockRight, CommonTasksStateAfterRestoring(layout));
                // Text that is not a layout leaves Common Tasks where the default layout puts it:
                // docked left.
                Assert.Equal(DockState.DockLeft, CommonTasksStateAfterRestoring("<not a layout/>"));
            }
            finally
            {
                // Clears the layout so MainForm instances built later do not restore this one.
                ProgramSettings.Default.DockPanelStateXML = string.Empty;
            }
        }

        /// <summary>
        /// Loads the given layout into the settings, builds a MainForm, runs its private restore
        /// step and reports where the single Common Tasks window ended up.
        /// </summary>
        private static DockState CommonTasksStateAfterRestoring(string layout)
        {
            ProgramSettings.Default.DockPanelStateXML = layout;
            using (var mainForm = new MainForm())
            {
                // The restore method is private and takes no arguments, so it is invoked by
                // reflection with null.
                typeof(MainForm).GetMethod("ApplyDockPanelSavedState", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(mainForm, null);
                var dockPanel = (DockPanel)typeof(MainForm).GetField("_DockPanel", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(mainForm);
                // Single fails the test if the restored panel holds no Common Tasks window, or
                // more than one.
                return dockPanel.Contents.OfType<CommonTasksForm>().Single().DockState;
            }
        }

        [Fact]
        public void MainWindowLoad_SignsInTheSavedPowerUser_NotWithAWrongPassword()
        {
            // The database comes from SchemaTests' own helper, so it has the program's schema.
            var db = CreateDatabase("ProgramStart");
            // The stored hash and the saved password both come from "s3cret", so sign-in succeeds.
            RunProgram(db, AddAdmin(db, "s3cret"), domain =>
            {
                // The label names the database, the server and the signed-in user in this fixed
                // format.
                Assert.Equal("Connected to [ProgramStart] on [" + db.Server + "] as admin", domain.GetData("label"));
                var enabled = (string[])domain.GetData("enabled");
                // These Tools items are enabled only for a signed-in power user.
                Assert.Contains("Add/&Edit ZENMEDOR Users...", enabled);
                Assert.Contains("ZENMEDOR Online Backups...", enabled);
            });
            // The session was written with the user's ID.
            Assert.IsType<DateTime>(DALUtils.Inline.GetScalar(db, "SELECT LastLogin FROM dbo.UserInfo WHERE UserName='admin'"));

            // The admin row from the first run is reused. The settings now hold the hash of
            // "wrong", which does not match the stored hash of "s3cret", so the power-user items
            // stay disabled.
            RunProgram(db, AdminSettings("wrong"), domain =>
            {
                var enabled = (string[])domain.GetData("enabled");
                Assert.DoesNotContain("Add/&Edit ZENMEDOR Users...", enabled);
                Assert.DoesNotContain("ZENMEDOR Online Backups...", enabled);
            });
        }

        [Fact]
        public void Exit_EndsTheSessionAndSavesTheCoreAndPluginSettings()
        {
            var db = CreateDatabase("ProgramExit");
            // Mono keeps the user's local application data (where the settings are saved) under XDG_DATA_HOME.
            var dataHome = Environment.GetEnvironmentVariable("XDG_DATA_HOME");
            // A random folder under the temp path, so the files found below can only come from
            // this run.
            var saved = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", saved);
            try
            {
                // While the program runs, exactly one session row exists.
                RunProgram(db, AddAdmin(db, "s3cret"), domain => Assert.Equal(1, Convert.ToInt32(DALUtils.Inline.GetScalar(db, "SELECT COUNT(*) FROM dbo.UserSessions"))));
                // Once RunProgram returns and the window has closed, the session row is gone.
                Assert.Equal(0, Convert.ToInt32(DALUtils.Inline.GetScalar(db, "SELECT COUNT(*) FROM dbo.UserSessions")));
                // All subfolders are searched and only file names are compared, because the folder
                // layout under the data home is not checked.
                var files = Directory.GetFiles(saved, "*", SearchOption.AllDirectories).Select(Path.GetFileName).ToArray();
                Assert.Contains("CoreSettings.bin", files);
                Assert.Contains("Job Manager Plugin.settings", files);
            }
            finally
            {
                // The previous value is put back even if it was unset, and the folder is removed
                // with everything in it.
                Environment.SetEnvironmentVariable("XDG_DATA_HOME", dataHome);
                Directory.Delete(saved, true);
            }
        }

        [Fact]
        public void Start_TipsAUserOnTheDefaultPasswordToChangeIt_NotAnother()
        {
            var db = CreateDatabase("PasswordTip");
            var admin = AddAdmin(db, "s3cret");
            // A user added under Tools: its password is its name until changed.
            var hash = Sec.CreateHashString("bsmith", "bsmith");
            DALUtils.Inline.ExecuteNonQuery(db, "INSERT INTO dbo.UserInfo (UserName, Password, isPowerUser) VALUES ('bsmith', @Password, 0)", "@Password", hash);
            // The settings sign in as bsmith. Polling stops on "shown", the prefix ReadPasswordTip
            // adds once the window's Shown has run.
            RunProgram(db, new[] { "UserName", "bsmith", "UserPassword", Sec.ReversableEncrypt("bsmith", hash) },
                domain => Assert.StartsWith("shown: You should change your password.", (string)domain.GetData("label")), ReadPasswordTip, "shown");
            // Admin's password differs from its name, so no tip text follows the prefix.
            RunProgram(db, admin, domain => Assert.Equal("shown: ", domain.GetData("label")), ReadPasswordTip, "shown");
        }

        /// <summary>
        /// Once the window's Shown has run: the text of the tip its tooltip last showed (Mono's ToolTip keeps it in its window).
        /// </summary>
        private static void ReadPasswordTip()
        {
            var mainForm = Application.OpenForms.OfType<MainForm>().FirstOrDefault();
            // Until the private flag is set, nothing is stored, so RunProgram keeps polling.
            if (mainForm == null || !(bool)typeof(MainForm).GetField("_DidTheFrigginThingActuallyShow", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(mainForm)) { return; }
            // Reads the private tip holder and then its ToolTip by field name.
            var tips = ModalDriver.Field<ToolTip>(ModalDriver.Field<object>(mainForm, "_BalloonKnotTips"), "_ShownTips");
            // The text is read on the window's thread through Invoke. The "shown: " prefix lets
            // the "shown" wait end even when the tip is empty.
            AppDomain.CurrentDomain.SetData("label", mainForm.Invoke(new Func<string>(() => "shown: " + ModalDriver.Field<Control>(tips, "tooltip_window").Text)));
        }

        [Fact]
        public void Start_SetsTheHoldersItsLibrariesCallThrough()
        {
            // With no saved user, the wait still ends on the database name appearing in the
            // connection label.
            RunProgram(CreateDatabase("ProgramHolders"), new string[0], domain =>
            {
                // ReadHolders runs inside the program's domain, where Main set these static
                // holders; in this domain they would be this domain's own copies.
                domain.DoCallBack(ReadHolders);
                // Names are in the order of ReadHolders' array.
                Assert.Equal("UserInterfaceHelper UserInterfaceHelperNonAsync CredentialHelper UserInterfaceHelper ZENMEDORCAL", domain.GetData("holders"));
            });
        }

        private static void ReadHolders()
        {
            // A holder left unset gives null, which string.Join writes as an empty entry between
            // the spaces.
            AppDomain.CurrentDomain.SetData("holders", string.Join(" ", new object[] { DALRINOR.Entity.View.Core.UIHelper.Helper, DALRINOR.Entity.View.Core.UIHelper.MessageBox,
                DALRINOR.Entity.View.Core.UIHelper.CredentialHelper, DALRINOR.Entity.Storage.UIDBHelper.Helper, DALRINOR.Entity.View.Core.CAL.Common }.Select(h => h?.GetType().Name)));
        }

        [Fact]
        public void Start_VersionCheckRecordsTheSessionsVersions()
        {
            var db = CreateDatabase("ProgramVersions");
            RunProgram(db, new string[0], domain =>
            {
                var expected = new System.Data.DataTable();
                // Fills the table with the version rows recorded in the database for the session.
                VELVATEC.Common.DB.DBAppVersionOverseer.GetRequiredVersionInfoDataTable(db, expected);
                // Single fails if there is no row, or more than one, for the program's assembly.
                Assert.Equal(typeof(MainForm).Assembly.GetName().Version.ToString(), expected.Select("[Assembly] = 'VELVATEC.ZENMEDOR'").Single()["Assembly Version"]);
            });
        }

        [Fact]
        public void Start_WithACloudKeyAndABackupOnStorage_ShowsTheBackupReminder()
        {
            var db = CreateDatabase("BackupReminder");
            // Twelve hex characters of a new GUID give each run its own container.
            var key = "reminder-" + Guid.NewGuid().ToString("N").Substring(0, 12);
            var helper = new AzureStorageHelper(AzureStorageHelperTests.ConnectionString());
            helper.CreateContainer(key, "Agency A", "").GetAwaiter().GetResult();
            // Backdated by ten days and one hour, so a run lasting under an hour still sees more
            // than ten full days but fewer than eleven.
            var backup = Path.Combine(Path.GetTempPath(), OnlineBackupForm.BACKUP_PREFIX + DateTime.Now.AddDays(-10).AddHours(-1).ToString("yyyy-MM-dd_HH-mm-ss") + ".zip");
            // The file is empty; only its name, which carries the timestamp, is set up to matter.
            File.WriteAllText(backup, string.Empty);
            helper.UploadFileToContainer(key, backup, "").GetAwaiter().GetResult();
            File.Delete(backup);
            // The cloud key row ties the database to the container that holds the backup.
            DALUtils.Inline.ExecuteNonQuery(db, "INSERT INTO dbo.zlkCloudKey (CloudKey) VALUES (@Key)", "@Key", key);
            try
            {
                // The storage connection string is added after the admin settings. Polling stops
                // once the reminder text appears.
                RunProgram(db, AddAdmin(db, "s3cret").Concat(new[] { "AzureConnectionString", AzureStorageHelperTests.ConnectionString() }).ToArray(),
                    domain => Assert.Equal("It has been 10 days since your last backup. Click to open the Online Backup Form.", domain.GetData("label")),
                    ReadBackupReminder, "It has been");
            }
            finally
            {
                // The container is removed even if the assertion failed.
                helper.DeleteContainer(key);
            }
        }

        /// <summary>
        /// Calls SchemaTests' private static CreateDatabase by reflection with the database name.
        /// </summary>
        private static SqlDBConnectionInfo CreateDatabase(string database) =>
            (SqlDBConnectionInfo)typeof(SchemaTests).GetMethod("CreateDatabase", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { database });

        /// <summary>
        /// A power user admin as start.sh makes the first one (the row keeps the password's hash); the settings that sign
        /// admin in with savedPassword (kept as its hash, encrypted).
        /// </summary>
        private static string[] AddAdmin(SqlDBConnectionInfo db, string savedPassword)
        {
            // The row always holds the hash of "s3cret". savedPassword only shapes the returned
            // settings, so any other value yields settings that do not match the row.
            DALUtils.Inline.ExecuteNonQuery(db, "INSERT INTO dbo.UserInfo (UserName, Password, isPowerUser) VALUES (@UserName, @Password, 1)",
                "@UserName", "admin", "@Password", Sec.CreateHashString("admin", "s3cret"));
            return AdminSettings(savedPassword);
        }

        /// <summary>
        /// Name/value pairs: the user name, and the hash of savedPassword encrypted with the user
        /// name.
        /// </summary>
        private static string[] AdminSettings(string savedPassword) =>
            new[] { "UserName", "admin", "UserPassword", Sec.ReversableEncrypt("admin", Sec.CreateHashString("admin", savedPassword)) };

        /// <summary>
        /// Runs the program's own Main with its settings pointed at db (and moreSettings), and the check once the domain's
        /// "label" that read sets (by default the main window's connection label) holds until (by default the database).
        /// </summary>
        private static void RunProgram(SqlDBConnectionInfo db, string[] moreSettings, Action<AppDomain> check, CrossAppDomainDelegate read = null, string until = null)
        {
            var user = Environment.GetEnvironmentVariable("SQLSERVER_STANDIN_USER");
            var password = Environment.GetEnvironmentVariable("SQLSERVER_STANDIN_PASSWORD");

            // The program's settings pointed at it as start.sh points them: Mono's user.config for the program's path
            // (the exe beside the tests), under the app domain's name.
            var exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "VELVATEC.ZENMEDOR.exe");
            // Lower-case hex SHA-1 of the exe's file URL, with no dashes. It forms the "_Url_"
            // part of the settings folder name.
            var hash = BitConverter.ToString(SHA1.Create().ComputeHash(Encoding.UTF8.GetBytes("file://" + exe))).Replace("-", "").ToLowerInvariant();
            var configFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "VELVATEC", Path.GetFileName(exe) + "_Url_" + hash);
            // The assembly-qualified suffix for the section types declared in the file.
            const string Sys = "System, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089";
            // Flat name/value pairs. PromptToExitZENMEDOR is False so closing the window asks
            // nothing, and moreSettings is appended after the connection settings.
            var settings = new[] { "ZENMEDORServer", db.Server, "ZENMEDORDatabase", db.Database, "ZENMEDORUser", user,
                "ZENMEDORUserPassword", Sec.ReversableEncrypt(user, password), "PromptToExitZENMEDOR", "False" }.Concat(moreSettings).ToArray();
            Directory.CreateDirectory(configFolder);
            // Pair i becomes a setting named settings[2i] whose value is settings[2i+1], escaped
            // so that characters such as & or < in encrypted strings keep the XML valid. Integer
            // division drops a trailing name that has no value.
            File.WriteAllText(Path.Combine(configFolder, "user.config"), "<?xml version=\"1.0\" encoding=\"utf-8\"?><configuration><configSections>" +
                "<sectionGroup name=\"userSettings\" type=\"System.Configuration.UserSettingsGroup, " + Sys + "\"><section name=\"VELVATEC.ZENMEDOR.Properties.Settings\" " +
                "type=\"System.Configuration.ClientSettingsSection, " + Sys + "\" requirePermission=\"false\" /></sectionGroup></configSections>" +
                "<userSettings><VELVATEC.ZENMEDOR.Properties.Settings>" + string.Concat(Enumerable.Range(0, settings.Length / 2).Select(i =>
                    "<setting name=\"" + settings[2 * i] + "\" serializeAs=\"String\"><value>" + SecurityElement.Escape(settings[2 * i + 1]) + "</value></setting>")) +
                "</VELVATEC.ZENMEDOR.Properties.Settings></userSettings></configuration>");

            // The program's own Main, in a domain of its own where it is the entry assembly (its release version is read from there).
            var domain = AppDomain.CreateDomain(Path.GetFileName(exe), null, new AppDomainSetup { ApplicationBase = AppDomain.CurrentDomain.BaseDirectory, ConfigurationFile = exe + ".config" });
            var program = new Thread(() => domain.ExecuteAssembly(exe));
            // WinForms windows need a single-threaded apartment, so this is set before Start.
            program.SetApartmentState(ApartmentState.STA);
            try
            {
                program.Start();
                string label = null;
                // Polls every 200 ms for up to 60 s until the label contains until, or the
                // database name when until is null. A null label counts as empty.
                for (var wait = Stopwatch.StartNew(); wait.Elapsed < TimeSpan.FromSeconds(60) && !(label ?? "").Contains(until ?? db.Database); Thread.Sleep(200))
                {
                    // The window list can change under a read from this thread: the next read tries again.
                    try { domain.DoCallBack(read ?? ReadConnectionLabel); } catch (InvalidOperationException) { continue; }
                    // If the read returned early, the slot keeps its previous value, which is null
                    // on the first pass.
                    label = (string)domain.GetData("label");
                }
                // The check runs even after a timeout, so a missing label fails the check's own
                // assertions.
                check(domain);
            }
            finally
            {
                // Asks every main window in the program's domain to close.
                domain.DoCallBack(CloseMainWindow);
                // A window stuck in a dialog is left to the process's end rather than hang the unload.
                if (program.Join(TimeSpan.FromSeconds(30))) { AppDomain.Unload(domain); }
                // Removes the user.config so the next run writes its own.
                Directory.Delete(configFolder, true);
            }
        }

        /// <summary>
        /// Read without the window's own thread, which a hang in its Shown would hold.
        /// </summary>
        private static void ReadBackupReminder()
        {
            var mainForm = Application.OpenForms.OfType<MainForm>().FirstOrDefault();
            // Without a window, nothing is stored and polling continues.
            if (mainForm == null) { return; }
            // The item's Text is read directly from this thread, not through Invoke.
            AppDomain.CurrentDomain.SetData("label", ((ToolStripItem)typeof(MainForm).GetField("_BackupLabel", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(mainForm)).Text);
        }

        private static void ReadConnectionLabel()
        {
            var mainForm = Application.OpenForms.OfType<MainForm>().FirstOrDefault();
            // Invoke needs a window handle, so the read waits until one exists.
            if (mainForm == null || !mainForm.IsHandleCreated) { return; }
            var label = (ToolStripItem)typeof(MainForm).GetField("_ConnectionLabel", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(mainForm);
            // Control properties are read on the window's own thread through Invoke.
            AppDomain.CurrentDomain.SetData("label", mainForm.Invoke(new Func<string>(() => label.Text)));
            var tools = (ToolStripMenuItem)typeof(MainForm).GetField("_ToolsMenuItem", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(mainForm);
            // The texts of the Tools items that are currently enabled, read on the window's
            // thread.
            AppDomain.CurrentDomain.SetData("enabled", mainForm.Invoke(new Func<string[]>(() => tools.DropDownItems.OfType<ToolStripItem>().Where(i => i.Enabled).Select(i => i.Text).ToArray())));
        }

        private static void CloseMainWindow()
        {
            // ToList takes a snapshot because closing changes OpenForms. BeginInvoke queues each
            // close without waiting for it.
            foreach (var mainForm in Application.OpenForms.OfType<MainForm>().ToList()) { mainForm.BeginInvoke(new Action(mainForm.Close)); }
        }

        [Fact]
        public void OnlineBackup_RestoresTheContractsItBackedUp()
        {
            var db = PluginDatabase.Create("OnlineBackup");
            // One contract with one project: an estimate item of 100 at 85.5, a job item, and a
            // posting of quantity 5, all checked after the restore.
            DALUtils.Inline.ExecuteNonQuery(db,
                "INSERT INTO dbo.zlkPayItemCodes (SpecYear, PayItemCode, Description, Units, Obsolete, NoteRequired) VALUES ('2024', 1010, 'Asphalt', 'TON', 0, 0);" +
                "INSERT INTO dbo.Contract (ContractID, Description, ContractYear, WorkType, Grp) VALUES ('C-200', 'Main Street', 2024, 1, 'A');" +
                "INSERT INTO dbo.Project (ID, ContractID, ProjectNumber) SELECT 1, ID, 'P-1' FROM dbo.Contract;" +
                "INSERT INTO dbo.Estimate (ContractID, ProjectID, ID, DateCreated, DateLastEdit, SortCol1, SortCol2, SortCol3, DefaultEstimate) SELECT ID, 1, 1, '2024-01-01', '2024-01-01', 0, 0, 0, 1 FROM dbo.Contract;" +
                "INSERT INTO dbo.EstimateItem (ContractID, ProjectID, EstimateID, ID, PayItemCode, SpecYear, Quantity, UnitPrice, CategoryID) SELECT ID, 1, 1, 1, 1010, '2024', 100, 85.5, 1 FROM dbo.Contract;" +
                "INSERT INTO dbo.Job (ContractID) SELECT ID FROM dbo.Contract;" +
                "INSERT INTO dbo.JobItems (ContractID, ItemID, ProjectID, PayItemCode, SpecYear, Quantity, Price) SELECT ID, 1, 1, 1010, '2024', 100, 80 FROM dbo.Contract;" +
                "INSERT INTO dbo.JobPosting (ContractID, PostingID, ProjectID, PostingDate) SELECT ID, 1, 1, '2024-03-01' FROM dbo.Contract;" +
                "INSERT INTO dbo.JobPostingItem (ContractID, PostingID, ProjItemID, Qty) SELECT ID, 1, 1, 5 FROM dbo.Contract;");
            // Twelve hex characters of a new GUID give each run its own container.
            var key = "backup-" + Guid.NewGuid().ToString("N").Substring(0, 12);
            var helper = new AzureStorageHelper(AzureStorageHelperTests.ConnectionString());
            helper.CreateContainer(key, "Agency A", "").GetAwaiter().GetResult();
            // The cloud key row ties the database to the container the backup goes to.
            DALUtils.Inline.ExecuteNonQuery(db, "INSERT INTO dbo.zlkCloudKey (CloudKey) VALUES (@Key)", "@Key", key);
            // The program's state as its start leaves it: the overseer on this database, Azure set up as MainForm_Load does.
            typeof(Utils).GetField("_MasterConnectionInfo", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, db);
            Utils.InitializeZENMEDOROverseer(null);
            Utils.ZENMEDOROverseer.InitializeAzureStuff(AzureStorageHelperTests.ConnectionString());
            // Saved so that the finally block can put it back.
            var uiContext = SynchronizationContext.Current;
            try
            {
                using (var form = new OnlineBackupForm())
                {
                    form.Show();
                    // The form's awaits resume on this thread's queue: under the test runner Mono's WinForms context can belong to another
                    // thread's, and a modal window installs it anew unless told not to.
                    SynchronizationContext.SetSynchronizationContext(new ControlContext(form));
                    WindowsFormsSynchronizationContext.AutoInstall = false;
                    // The backups list is read through its private field.
                    var list = ModalDriver.Field<ListBox>(form, "_BackupsListBox");
                    bool done = false;
                    // Expects an "Online Backup" dialog, presses its OK and marks the backup done.
                    using (var driver = new ModalDriver().Then("Online Backup", f => { ModalDriver.Press(f, "OK"); done = true; }))
                    {
                        ModalDriver.Press(form, "Backup Now");
                        ModalDriver.WaitFor(() => done, "the backup");
                        // Fails if any expected dialog never appeared.
                        driver.AssertAllDone();
                    }
                    // The new backup is the only one listed.
                    Assert.Equal(1, list.Items.Count);

                    // The contract lost, then loaded back from the backup.
                    DALUtils.Procs.ExecuteNonQuery(db, "dbo.Contract_DeleteContract", "@ContractNumber", "C-200");
                    done = false;
                    Form restoreForm = null;
                    // Polls every 100 ms while the restore window parses the backup.
                    var parsed = new System.Windows.Forms.Timer { Interval = 100 };
                    // Load once the backup's contracts are listed (the window parses them after it shows).
                    parsed.Tick += (s, e) => { if (ModalDriver.Field<DataGridView>(restoreForm, "_ContractsGrid").DataSource != null) { parsed.Stop(); ModalDriver.Press(restoreForm, "Load"); } };
                    // The expected dialogs in order. The restore window is captured and polled,
                    // the "Load Selected Contracts" confirmation gets OK, and "Restore Complete"
                    // gets OK before the restore window is closed.
                    using (var driver = new ModalDriver()
                        .Then("Restore Backed Up", f => { restoreForm = f; parsed.Start(); })
                        .ThenPress("Load Selected Contracts", "OK")
                        .Then("Restore Complete", f => { ModalDriver.Press(f, "OK"); restoreForm.Close(); done = true; }))
                    {
                        ModalDriver.Press(form, "Restore...");
                        ModalDriver.WaitFor(() => done, "the restore");
                        driver.AssertAllDone();
                    }
                }
                using (var contract = Contract.LoadFromContractNumber("C-200"))
                {
                    // 8550 equals the estimate item's 100 × 85.5, so the estimate rows came back.
                    Assert.Equal(8550m, contract.TotalPrice);
                    // The posting quantity of 5 came back under the contract's restored ID.
                    Assert.Equal(5m, Convert.ToDecimal(DALUtils.Inline.GetScalar(db, "SELECT Qty FROM dbo.JobPostingItem WHERE ContractID = @ID", "@ID", contract.ID)));
                }
            }
            finally
            {
                // Puts back this thread's original context and turns automatic installation on
                // again.
                SynchronizationContext.SetSynchronizationContext(uiContext);
                WindowsFormsSynchronizationContext.AutoInstall = true;
                helper.DeleteContainer(key);
            }
        }

        [Fact]
        public async Task UpdateCheck_OffersTheHighestReleaseAboveTheRunningOne()
        {
            var port = Environment.GetEnvironmentVariable("AZURITE_BLOB_PORT");
            // The port comes from the storage emulator's start script, and the test stops here if
            // it is unset.
            Assert.False(string.IsNullOrEmpty(port), "AZURITE_BLOB_PORT is not set: source stubs/start-azurite.sh first");
            // Uses the emulator's account on the local blob endpoint at that port.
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
                // A tab-separated list with a header line. Only 5.2's installer is uploaded,
                // because only the highest release should be fetched.
                File.WriteAllLines(Path.Combine(work, UpdateWizard.RELEASE_LIST_FILE), new[] { "Version\tFile\tDescription", "5.2\tZ52.msi\tThe newest", "5.1\tZ51.msi\tAn older one" });
                await helper.UploadFileToContainer(container, Path.Combine(work, UpdateWizard.RELEASE_LIST_FILE), "");
                File.WriteAllText(Path.Combine(work, "Z52.msi"), "installer");
                await helper.UploadFileToContainer(container, Path.Combine(work, "Z52.msi"), "");

                // Running 5.0, both 5.1 and 5.2 are higher, and 5.2 is offered.
                var update = await UpdateWizard.CheckForUpdatesAsync(connectionString, container, new Version(5, 0));
                Assert.Equal(UpdateWizardResult.UpdateAvailable, update.CheckForUpdateResult);
                Assert.Equal(new Version(5, 2), update.UpdateVersion);
                // The download returns a local path, whose content matches the uploaded installer.
                var installer = await update.DownloadUpdateAsync();
                Assert.Equal("installer", File.ReadAllText(installer));
                File.Delete(installer);

                // Running 5.2, no listed release is higher (5.1 is lower and 5.2 is equal), so no
                // update is offered.
                Assert.Equal(UpdateWizardResult.NoUpdateAvailable, (await UpdateWizard.CheckForUpdatesAsync(connectionString, container, new Version(5, 2))).CheckForUpdateResult);
            }
            finally
            {
                Directory.Delete(work, true);
                // The container is removed even if an assertion failed.
                helper.DeleteContainer(container);
            }
        }

        /// <summary>Posts to the queue of a control's thread, as a UI thread's context does.</summary>
        private sealed class ControlContext : SynchronizationContext
        {
            /// <summary>
            /// The control whose thread receives the posted callbacks.
            /// </summary>
            private readonly Control _Control;

            public ControlContext(Control control) { _Control = control; }

            /// <summary>
            /// BeginInvoke queues the callback on the control's thread without waiting. Send is not
            /// overridden, so it keeps the base behavior of running on the caller's thread.
            /// </summary>
            public override void Post(SendOrPostCallback d, object state) => _Control.BeginInvoke(d, state);
        }
    }
}
