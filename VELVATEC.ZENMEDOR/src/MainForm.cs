/*
 * Hosts the application's main window, its menus and its docked plugin windows. The constructor
 * applies the saved dock theme. Load then starts the plugin manager, builds plugin and cloud
 * menus, restores the window state and restores the dock layout, in that order. Shown starts
 * background checks for program updates, stale backups and lookup data; their results appear as
 * banner strips under the menu. Lookup updates follow one path: download a tab-delimited index,
 * compare it with dbo.Updates_LookupData, then download, bulk import and record each newer file.
 * The restart flags (_ResettingDockState, _ForceFormReload, _FullRestart, _Updating) decide
 * whether closing prompts the user and saves the layout.
 */
using System;
using System.Windows.Forms;
using System.Threading;
using System.ComponentModel;
using System.Collections.Generic;
using System.IO;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using System.Text;
using Microsoft.SqlServer.MessageBox;
using DALRINOR.Common.PCL;
using DALRINOR.Common.Utils;
using DALRINOR.DockPanelSuite;
using DALRINOR.Entity.Storage.TSQL;
using DALRINOR.Common.Extensions;
using DALRINOR.Common.Extensions.PCL;
using StringExtensions = DALRINOR.Common.Extensions.PCL.StringExtensions;
using SettingsStrings = VELVATEC.ZENMEDOR.Properties.Settings;
using DALRINOR;
using VELVATEC.Common;
using DAL = DALRINOR.Common.DB.PCL.DALUtils;
using System.Data.SqlClient;
using DALRINOR.Common.WinForms;
using System.Data;

namespace VELVATEC.ZENMEDOR
{
	public partial class MainForm : Core.ZENMEDORBaseForm
    {
        /// <summary>
        /// Builds the designer controls first, because the theme call and the debug-menu toggle
        /// below touch controls that exist only after InitializeComponent has run.
        /// </summary>
        public MainForm()
        {
            this.InitializeComponent();
            // The dock panel needs its theme before any window docks in it; the saved theme applies from the start.
            ThemeUtils.ApplyTheme(this._DockPanel, SettingsStrings.Default.DockPanelTheme);
            // Creates the plugin state collection on first run, so BindToPluginDockState and
            // PluginForm_DockStateChanged can index into it without checking for null.
            if (SettingsStrings.Default.PluginDocumentStates == null) { SettingsStrings.Default.PluginDocumentStates = new Core.PluginDocumentStates(); }
            // The TDGDBG command-line switch reveals the Debug submenu under Settings, which the
            // designer creates hidden.
            if (Utils.CommandLineArgs.TDGDBG) { this._SettingsDebugMenuItem.Visible = true;  }
        }

        #region Trace Window

        #region persist/defaults

        /// <summary>
        /// Backing field for the lazily created Common Tasks window. It is null whenever no open
        /// instance exists.
        /// </summary>
        private CommonTasksForm _CommonTasksForm;
        /// <summary>
        /// Creates the window on first access. It clears the field when that window closes, so the
        /// next access builds a new instance instead of reusing the closed one.
        /// </summary>
        private CommonTasksForm CommonTasksForm
        {
            get {
                if (this._CommonTasksForm == null)
                {
                    this._CommonTasksForm = new CommonTasksForm();
                    this._CommonTasksForm.FormClosed += (foo, ee) => { this._CommonTasksForm = null; };
                }
                return this._CommonTasksForm;
            } 
        }

        #endregion persist/defaults

        #region statement/duration

        /// <summary>
        /// Backing field for the debug console window. MainForm_FormClosing disposes it if it is
        /// still set when the main window closes.
        /// </summary>
        private TraceForm _TraceForm;
        /// <summary>
        /// Lazily creates the console window the same way CommonTasksForm does, and clears the
        /// field when the window closes.
        /// </summary>
        private TraceForm TraceForm
        {
            get
            {
                if (this._TraceForm == null)
                {
                    this._TraceForm = new TraceForm();
                    this._TraceForm.FormClosed += (foo, ee) => { this._TraceForm = null; };
                }
                return this._TraceForm;
            }
        }

        #endregion statement/duration

        #endregion Trace Window
        #region DockPanel Management

        /// <summary>
        /// The default layout docks only the Common Tasks window. It is used when no layout was
        /// saved or when the saved layout fails to load.
        /// </summary>
        private void ApplyDefaultDockPanelState()
        {
            this.CommonTasksForm.Show(this._DockPanel);
        }

        /// <summary>
        /// Restores the dock layout from the XML string that MainForm_FormClosing stored in
        /// settings. ResetDockedState empties that string so that the default layout is used on the
        /// next start.
        /// </summary>
        private void ApplyDockPanelSavedState()
        {
            var dockPanelStateXML = SettingsStrings.Default.DockPanelStateXML;
            if (string.IsNullOrEmpty(dockPanelStateXML))
            {
                this.ApplyDefaultDockPanelState();
                return;
            }
            // Collects the types that the deserializer recreated while the layout loads.
            var loadedForms = new List<Type>();
            // DockPanelSuite calls this once for each pane in the saved XML. Only the Common Tasks
            // window's type name maps to an instance. Every other persist string, including plugin
            // windows, gets null from this callback, so plugins are not reopened here.
            WeifenLuo.WinFormsUI.Docking.DeserializeDockContent deserializeDockContent = delegate(string persistString)
            {
                if (persistString == typeof(CommonTasksForm).ToString())
                {
                    loadedForms.Add(typeof(CommonTasksForm));
                    return this.CommonTasksForm;
                }
                return null;
            };
            // LoadFromXml reads from a stream, so the string is written into memory as UTF-16 and
            // the stream is rewound to position 0. Without the Seek, the loader would start
            // reading at the end and find nothing.
            using (var stream = new MemoryStream())
            {
                using (var writer = new StreamWriter(stream, Encoding.Unicode))
                {
                    writer.Write(dockPanelStateXML);
                    writer.Flush();
                    stream.Seek(0, SeekOrigin.Begin);
                    try
                    {
                        this._DockPanel.LoadFromXml(stream, deserializeDockContent);
                    }
                    catch (Exception exc)
                    {
                        // A corrupt or incompatible saved layout is logged, and the default layout
                        // is applied so that startup continues.
                        Trace.WriteLine(String.Format("Swallowed exception ({0}) _DockPanel.LoadFromXml: {1}", exc.GetType().Name, exc.ToHumanReadableString()), typeof(MainForm).Name);
                        this.ApplyDefaultDockPanelState();
                    }
                }
            }
        }

        #endregion DockPanel Management
        #region Window Event Handlers

        #region General

        /// <summary>
        /// Opens the settings dialog modally. The using block disposes it as soon as it closes.
        /// </summary>
        private void _SettingsFormMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                using (SettingsForm settingsForm = new SettingsForm())
                {
                    settingsForm.ShowDialog(this);
                }
            }
            catch (Exception ex)
            {
                ex.DisplayException(this);
            }
        }
        #endregion General
        #region Plugin Events and Functions

        /// <summary>
        /// Prepares a plugin window for docking. It hooks DockStateChanged and FormClosed, makes
        /// sure a state entry exists for the plugin, and returns the dock state to open it in. On a
        /// plugin's first open, an entry with Floating false is added, so the result is Document. A
        /// plugin last left floating gets Float.
        /// </summary>
        private WeifenLuo.WinFormsUI.Docking.DockState BindToPluginDockState(WeifenLuo.WinFormsUI.Docking.DockContent PluginForm)
        {
            var imdsc = PluginForm as Core.IPluginDockStateChanged;
            // Only plugin windows that report their dock state changes can be tracked, so any
            // other DockContent is rejected before any handler is attached.
            if (imdsc == null) { throw new ZENMEDORException("Plugin form needs to implement IPluginDockStateChanged."); }
            imdsc.DockStateChanged += PluginForm_DockStateChanged;
            PluginForm.FormClosed += PluginForm_FormClosed;
            // The collection's indexer returns null for a plugin that has no entry yet; that null
            // is what triggers the add.
            if (SettingsStrings.Default.PluginDocumentStates[imdsc.Plugin] == null) { SettingsStrings.Default.PluginDocumentStates.Add(new Core.PluginDocumentState(imdsc.Plugin, false)); }
            return SettingsStrings.Default.PluginDocumentStates[imdsc.Plugin].Floating ? WeifenLuo.WinFormsUI.Docking.DockState.Float : WeifenLuo.WinFormsUI.Docking.DockState.Document;
        }

        /// <summary>
        /// Removes only the dock-state handler. The FormClosed handler detaches itself in
        /// PluginForm_FormClosed.
        /// </summary>
        private void UnbindFromPluginDockState(Core.IPluginDockStateChanged imdsc)
        {
            imdsc.DockStateChanged -= PluginForm_DockStateChanged;
        }

        #endregion Plugin Events and Functions
        #region DockPanel Events

        /// <summary>
        /// Shows a one-time balloon tip about dragging plugin tabs. It waits one second after the
        /// first document-style window is added to the dock panel.
        /// </summary>
        private void _DockPanel_ContentAdded(object sender, WeifenLuo.WinFormsUI.Docking.DockContentEventArgs e)
        {
            try
            {
                Trace.WriteLine(String.Format("MainForm.DockPanel ContentAdded: {0}", e.Content.GetType().Name), typeof(MainForm).Name);
                // A tip is already pending, so later additions during that second do not start
                // another one.
                if (this._DockedPlugin_DelayedEventHandler != null) { return; }
                // Once the tip has been shown and the flag saved, it never appears again.
                if (SettingsStrings.Default.SeenPluginDockingNag) { return; }

                // Reacts only to content that may go in the document area and that asks to open
                // there. Tool windows such as Common Tasks do not trigger the tip.
                if (((e.Content.DockHandler.DockAreas & WeifenLuo.WinFormsUI.Docking.DockAreas.Document) == WeifenLuo.WinFormsUI.Docking.DockAreas.Document) && (e.Content.DockHandler.ShowHint == WeifenLuo.WinFormsUI.Docking.DockState.Document))
                {
                    // The delegate only sleeps 1000 ms. BeginInvoke below runs it on a pool
                    // thread, and the callback then runs after the delay without blocking the UI.
                    this._DockedPlugin_DelayedEventHandler = new ThreadStart(() => { Thread.Sleep(1000); });
                    var ascb = new AsyncCallback((ar) =>
                    {
                        // Ends the asynchronous call before doing anything else, as required for
                        // every BeginInvoke. If the form was disposed meanwhile, the tip is
                        // skipped and the flag is not set.
                        this._DockedPlugin_DelayedEventHandler.EndInvoke(ar);
                        if (this.IsDisposed) { return; }
                        // The callback runs on a pool thread, so showing the tooltip is marshalled
                        // to the UI thread. The tip sits at the dock panel's top-left corner for
                        // 10000 ms.
                        this.DoOnUIThread(new MethodInvoker(() =>
                        {
                            try
                            {
                                Trace.WriteLine("Showing Ballon Tip", typeof(MainForm).Name);
                                var tip = "You can drag Plugin tabs in order to undock them, and place them wherever you would like on your screen(s).";
                                this._BalloonKnotTips.Show(tip, this._DockPanel, 0, 0, 10000);
                            }
                            catch (Exception exc)
                            {
                                exc.DisplayException(this);
                            }
                        }));
                        // Marks the tip as seen and clears the pending handler so the early
                        // returns above stop further attempts.
                        SettingsStrings.Default.SeenPluginDockingNag = true;
                        this._DockedPlugin_DelayedEventHandler = null;
                    });
                    // Keeps the async result so that Dispose can end a still-pending delay when
                    // the form is torn down.
                    this._DockedPlugin_AsyncResult = this._DockedPlugin_DelayedEventHandler.BeginInvoke(ascb, null);
                }
            }
            catch (Exception exc)
            {
                exc.DisplayException(this);
            }
        }

        /// <summary>
        /// Stops tracking dock-state changes for plugin windows leaving the panel. Other content,
        /// such as Common Tasks, is ignored.
        /// </summary>
        private void _DockPanel_ContentRemoved(object sender, WeifenLuo.WinFormsUI.Docking.DockContentEventArgs e)
        {
            try
            {
                var imdsc = e.Content as Core.IPluginDockStateChanged;
                if (imdsc != null) { this.UnbindFromPluginDockState(imdsc); }
            }
            catch (Exception exc)
            {
                exc.DisplayException(this);
            }
        }

        #endregion DockPanel Events
        #region Menu Events and Functions

        /// <summary>
        /// Maps each menu category to the item collection where plugins may add entries, and lets
        /// the plugin manager fill them. The cloud entries are appended afterwards, so they come
        /// after any plugin items in Tools: a separator, the Cloud Management submenu, another
        /// separator, then Online Backups. Every cloud entry is enabled only for power users.
        /// </summary>
        private void BootstrapPluginMenus()
        {
            var menuDict = new Dictionary<Core.MenuType, ToolStripItemCollection>();
            menuDict.Add(Core.MenuType.File, this._FileMenuItem.DropDownItems);
            menuDict.Add(Core.MenuType.Reports, this._ReportsMenuItem.DropDownItems);
            menuDict.Add(Core.MenuType.Tools, this._ToolsMenuItem.DropDownItems);
            menuDict.Add(Core.MenuType.Root, this._MenuStrip.Items);
            menuDict.Add(Core.MenuType.Settings, this._SettingsMenuItem.DropDownItems);
            menuDict.Add(Core.MenuType.SettingsReset, this._SettingsResetTopMenuItem.DropDownItems);
            menuDict.Add(Core.MenuType.Help, this._HelpMenuItem.DropDownItems);
            menuDict.Add(Core.MenuType.Debug, this._DebugMenuItem.DropDownItems);
            menuDict.Add(Core.MenuType.BidUtility, this._BidUtilityMenuItem.DropDownItems);
            menuDict.Add(Core.MenuType.ProjectEstimator, this._EstimatorMenuItem.DropDownItems);
            menuDict.Add(Core.MenuType.JobManager, this._JobManagerMenuItem.DropDownItems);

            // Must run after Utils.InitializePluginManager, which MainForm_Load calls first.
            Utils.Plugins.BootstrapPluginMenus(menuDict);

            _ToolsMenuItem.DropDownItems.Add(new ToolStripSeparator());

            var cloudManagementMenuItem = new ToolStripMenuItem("Cloud Management", Properties.Resources.weather_clouds);
            this._ToolsMenuItem.DropDownItems.Add(cloudManagementMenuItem);

            var getZenmedorCloudKeyMenuItem = new ToolStripMenuItem("Request ZENMEDOR Cloud Key...", Properties.Resources.Key_Info) { ToolTipText = "ZENMEDOR Cloud Key can be used for Online Backups, Local Job Manager Export to Cloud, and Local Job Manager Mobile" };
            getZenmedorCloudKeyMenuItem.Click += GetZenmedorCloudKeyMenuItem_Click;
            getZenmedorCloudKeyMenuItem.Enabled = Utils.UserInfo.IsPowerUser;
            cloudManagementMenuItem.DropDownItems.Add(getZenmedorCloudKeyMenuItem);

            var setZenmedorCloudKeyMenuItem = new ToolStripMenuItem("Set ZENMEDOR Cloud Key...", Properties.Resources.Key_Add) { ToolTipText = "ZENMEDOR Cloud Key can be used for Online Backups, Local Job Manager Export to Cloud, and Local Job Manager Mobile" };
            setZenmedorCloudKeyMenuItem.Click += EnterZenmedorCloudKeyMenuItem_Click;
            setZenmedorCloudKeyMenuItem.Enabled = Utils.UserInfo.IsPowerUser;
            cloudManagementMenuItem.DropDownItems.Add(setZenmedorCloudKeyMenuItem);

            // Kept in a field because EnterZenmedorCloudKeyMenuItem_Click enables it again after a
            // key is entered.
            this._ViewZenmedorCloudKeyMenuItem = new ToolStripMenuItem("View ZENMEDOR Cloud Key...", Properties.Resources.folder_key) { ToolTipText = "ZENMEDOR Cloud Key can be used for Online Backups, Local Job Manager Export to Cloud, and Local Job Manager Mobile" };
            this._ViewZenmedorCloudKeyMenuItem.Name = "ViewZenmedorCloudKeyMenuItem";
            this._ViewZenmedorCloudKeyMenuItem.Click += ViewZenmedorCloudKeyMenuItem_Click;
            cloudManagementMenuItem.DropDownItems.Add(this._ViewZenmedorCloudKeyMenuItem);
            // Viewing also needs a key to be present. For example, a power user with no container
            // key sees this item disabled until a key is set.
            this._ViewZenmedorCloudKeyMenuItem.Enabled = Utils.UserInfo.IsPowerUser && !StringExtensions.IsNullOrEmpty(Utils.ZENMEDOROverseer.AzureContainerKey);

            cloudManagementMenuItem.DropDownItems.Add(new ToolStripSeparator());

            var manageCloudFilesMenuItem = new ToolStripMenuItem("Cloud File Storage Cleanup...", Properties.Resources.weather_clouds) { ToolTipText = "View a list of cloud files; optionally delete one or more." };
            manageCloudFilesMenuItem.Click += ManageCloudFilesMenuItem_Click;
            manageCloudFilesMenuItem.Enabled = Utils.UserInfo.IsPowerUser;
            cloudManagementMenuItem.DropDownItems.Add(manageCloudFilesMenuItem);

            _ToolsMenuItem.DropDownItems.Add(new ToolStripSeparator());

            var cloudBackupsMenuItem = new ToolStripMenuItem("ZENMEDOR Online Backups...", Properties.Resources.database_key) { ToolTipText = "Backup/Restore ZENMEDOR Contract data to the cloud." };
            cloudBackupsMenuItem.Click += CloudBackupsMenuItem_Click;
            cloudBackupsMenuItem.Enabled = Utils.UserInfo.IsPowerUser;
            _ToolsMenuItem.DropDownItems.Add(cloudBackupsMenuItem);
        }

        /// <summary>
        /// Opens the online backup dialog. ShowOnlineBackupForm has no catch of its own, so errors
        /// are handled here.
        /// </summary>
        private void CloudBackupsMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                this.ShowOnlineBackupForm();
            }
            catch (Exception ex)
            {
                ex.DisplayException(this);
            }
        }

        /// <summary>
        /// The request itself is handled entirely by CoreUtils; this handler only adds error
        /// display.
        /// </summary>
        private void GetZenmedorCloudKeyMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                Core.CoreUtils.RequestZENMEDORCloudKey();
            }
            catch (Exception ex)
            {
                ex.DisplayException(this);
            }
        }

        /// <summary>
        /// EnterZENMEDORCloudKey returns a non-empty value only when a key was entered. That is
        /// when the View item becomes usable and a 3000 ms confirmation tip appears over the Tools
        /// menu.
        /// </summary>
        private void EnterZenmedorCloudKeyMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                if (!StringExtensions.IsNullOrEmpty(Core.CoreUtils.EnterZENMEDORCloudKey()))
                {
                    this._ViewZenmedorCloudKeyMenuItem.Enabled = Utils.UserInfo.IsPowerUser;
                    this._BalloonKnotTips.Show("Cloud key was successfully entered and validated.", this._ToolsMenuItem, 3000);
                }
            }
            catch (Exception ex)
            {
                ex.DisplayException(this);
            }
        }

        /// <summary>
        /// The cleanup dialog needs a cloud key. Without one, an error box is shown and the dialog
        /// never opens.
        /// </summary>
        private void ManageCloudFilesMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                if (StringExtensions.IsNullOrEmpty(Utils.ZENMEDOROverseer.AzureContainerKey))
                {
                    MessageBox.Show(this, "You must have entered a valid ZENMEDOR Cloud Key to use this feature.", "Manage Cloud Files", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }
                using (CloudFileManagementForm cloudFileManagementForm = new CloudFileManagementForm())
                {
                    cloudFileManagementForm.ShowDialog(this);
                }
            }
            catch (Exception ex)
            {
                ex.DisplayException(this);
            }
        }

        /// <summary>
        /// Shows the stored key in its own dialog, or an information box when no key is set.
        /// </summary>
        private void ViewZenmedorCloudKeyMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                if (StringExtensions.IsNullOrEmpty(Utils.ZENMEDOROverseer.AzureContainerKey))
                {
                    MessageBox.Show(this, "No Cloud Key has been entered to view.", "View ZENMEDOR Cloud Key", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    return;
                }
                using (ViewCloudKeyForm viewCloudKeyForm = new ViewCloudKeyForm())
                {
                    viewCloudKeyForm.ShowDialog(this);
                }
            }
            catch (Exception ex)
            {
                ex.DisplayException(this);
            }
        }

        /// <summary>
        /// Debug-menu entry that opens the same cloud file dialog as Cloud File Storage Cleanup,
        /// but without the cloud-key check.
        /// </summary>
        private void cloudStorageTestToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                using (CloudFileManagementForm cloudFileManagementForm = new CloudFileManagementForm())
                {
                    cloudFileManagementForm.ShowDialog(this);
                }
            }
            catch (Exception ex)
            {
                ex.DisplayException(this);
            }
        }
        #endregion Menu Events and Functions
        #region Main Form - Settings Menu Item Events

        /// <summary>
        /// Shared by the three theme items. It unchecks all three, stores the theme chosen by the
        /// sender, checks the sender and then offers a restart. The dock panel only takes a theme
        /// in the constructor, so the change is visible only after a restart. If the user cancels,
        /// the new theme stays chosen in settings and in the menu, but the current window keeps its
        /// old look.
        /// </summary>
        private void _DockThemeMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                var themeMenuItem = (ToolStripMenuItem)sender;
                // Clicking the theme that is already checked does nothing. MainForm_Load checks
                // the saved theme's item so that this guard holds from startup.
                if (themeMenuItem.Checked) { return; }
                this._DockThemeBlueMenuItem.Checked = false;
                this._DockThemeDarkMenuItem.Checked = false;
                this._DockThemeLightMenuItem.Checked = false;
                if (sender.Equals(this._DockThemeBlueMenuItem))
                {
                    SettingsStrings.Default.DockPanelTheme = DockTheme.Blue;
                }
                else if (sender.Equals(this._DockThemeDarkMenuItem))
                {
                    SettingsStrings.Default.DockPanelTheme = DockTheme.Dark;
                }
                else if (sender.Equals(this._DockThemeLightMenuItem))
                {
                    SettingsStrings.Default.DockPanelTheme = DockTheme.Light;
                }
                themeMenuItem.Checked = true;
                ThemeUtils.DockPanelTheme = SettingsStrings.Default.DockPanelTheme;
                if (MessageBox.Show(this, "Theme will be applied upon restart. ZENMEDOR will now restart to reflect the theme change.", "Theme Applied - Restart required", MessageBoxButtons.OKCancel, MessageBoxIcon.Information) == DialogResult.Cancel) { return; }
                // Setting _FullRestart makes ReloadMe true, which makes MainForm_FormClosing skip
                // the "are you sure" prompt during the restart.
                this._FullRestart = true;
                this._FileExitMenuItem_Click(this._FileExitMenuItem, EventArgs.Empty);
            }
            catch (Exception exception)
            {
                exception.DisplayException(this);
            }
        }
        #endregion Main Form - Settings Menu Item Events
        #region Main Form - File Menu Item Events

        /// <summary>
        /// Every exit and restart path calls this method, so all of them go through Close and
        /// therefore through MainForm_FormClosing.
        /// </summary>
        private void _FileExitMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                Close();
            }
            catch (Exception exception)
            {
                exception.DisplayException(this);
            }
        }
        #endregion Main Form - File Menu Item Events
        #region Main Form - Help Menu Item Events

        /// <summary>
        /// Handles a click on the backup banner. For the user named "admin" with no cloud key,
        /// clicking also turns off the never-backed-up reminder, so the "NEW: Online Backups"
        /// banner does not come back. The banner is then hidden and the backup dialog opens.
        /// </summary>
        private void _BackupLabel_Click(object sender, EventArgs e)
        {
            try
            {
                if (Utils.UserInfo.UserName.EqualsIgnoreCase("admin") && Utils.ZENMEDOROverseer.AzureContainerKey.IsNullOrEmpty()) { SettingsStrings.Default.ShowNeverBackedUpReminder = false; }

                this._StatusStripBackup.Visible = false;
                this.ShowOnlineBackupForm();
            }
            catch (Exception exception)
            {
                exception.DisplayException(this);
            }
        }

        /// <summary>
        /// Set by CheckForUpdatesAsync. It is null until a background check has finished, and again
        /// after a failed one.
        /// </summary>
        private UpdateWizard _AsyncUpdateWizard;
		/// <summary>
		/// Handles a click on the program-update banner. It hides the banner and, if a check result
		/// exists, shows the update wizard. ShowUpdate returns the path of the installer to run, or
		/// an empty string if the user did not take the update.
		/// </summary>
		private void _StatusUpdateLabel_Click(object sender, EventArgs e)
		{
			try
			{
				this._StatusStripUpdate.Visible = false;
                if (_AsyncUpdateWizard == null) {  return; }
				var updateFile = UpdateWizardForm.ShowUpdate(_AsyncUpdateWizard, this);
				if (!string.IsNullOrEmpty(updateFile))
				{
					this.RunUpdate(_AsyncUpdateWizard, updateFile);
				}
			}
			catch (Exception exc)
			{
				exc.DisplayException(this);
			}
		}

		/// <summary>
		/// Hides the program-update banner for this session only. The next start checks again.
		/// </summary>
		private void _UpdateStatusCloseButton_Click(object sender, EventArgs e)
		{
			try
			{
				this._StatusStripUpdate.Visible = false;
			}
			catch (Exception exc)
			{
				exc.DisplayException(this);
			}
		}
        /// <summary>
        /// Hides the backup banner for this session only. CheckForOnlineBackupStatus decides again
        /// on the next start.
        /// </summary>
        private void _BackupStatusCloseButton_Click(object sender, EventArgs e)
        {
            try
            {
                this._StatusStripBackup.Visible = false;
            }
            catch (Exception exc)
            {
                exc.DisplayException(this);
            }
        }

        /// <summary>
        /// Hides the lookup-update banner for this session only.
        /// </summary>
        private void _LookupStatusCloseButton_Click(object sender, EventArgs e)
        {
            try
            {
                this._StatusStripLookupUpdates.Visible = false;
            }
            catch (Exception exc)
            {
                exc.DisplayException(this);
            }
        }

        /// <summary>
        /// Opens the online manual through the shell, which hands the address to the default
        /// browser.
        /// </summary>
        private void _OnlineManualToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                Process.Start("https://manual.example/help");
            }
            catch (Exception exc)
            {
                exc.DisplayException(this);
            }
        }

		/// <summary>
		/// Builds the About text from the release version and the tech-support info. It passes that
		/// text, with the logo and a version provider, to the shared About dialog.
		/// </summary>
		private void _HelpAboutMenuItem_Click(object sender, EventArgs e)
		{
			try
			{
				string aboutText =
"Release Version: " + Utils.ReleaseVersionString + Environment.NewLine +
"Portions Copyright © ComponentOne, LLC 1987-2010. All Rights Reserved." + Environment.NewLine +
"Portions require internetwork connectivity to work properly." + Environment.NewLine + Environment.NewLine +
"Technical Support: " + Utils.TechSupportInfo + Environment.NewLine;
				using (var aboutForm = new AboutForm(new VersionInfoProvider(), Properties.Resources.ZENMEDORLogo, aboutText))
                {
                    aboutForm.ShowDialog(this);
                }

			}
			catch (Exception exception)
			{
				exception.DisplayException(this);
			}
		}

		/// <summary>
		/// Manual program-update check, wired to both the Tools and the Help menu items. The await
		/// keeps the UI responsive while UpdateWizard checks. Each result gets its own message, and
		/// any result not listed passes silently. When an update is available and accepted, the
		/// path follows the banner click: ShowUpdate, then RunUpdate.
		/// </summary>
		private async void _HelpCheckForUpdatesMenuItem_Click(object sender, EventArgs e)
		{
			try
			{
				Cursor.Current = Cursors.WaitCursor;
				var updateWizard = await UpdateWizard.CheckForUpdatesAsync(SettingsStrings.Default.UpdatesConnString, SettingsStrings.Default.UpdatesContainer, Utils.ReleaseVersion);
				switch (updateWizard.CheckForUpdateResult)
				{
					case UpdateWizardResult.NoUpdateAvailable:
						System.Windows.Forms.MessageBox.Show(this, "No new update available.", "Check for Updates", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);
						break;
					case UpdateWizardResult.UnableToUpdate_FileNotFound:
						System.Windows.Forms.MessageBox.Show(this, "Unable to check for updates (error 404: file not found).", "Check for Updates", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
						break;
					case UpdateWizardResult.UpdateAvailable:
						if (System.Windows.Forms.MessageBox.Show(this, "An update is available.  Do you want to view it?", "Check for Updates", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == System.Windows.Forms.DialogResult.Yes)
						{
							var updateFile = UpdateWizardForm.ShowUpdate(updateWizard, this);
							if (!string.IsNullOrEmpty(updateFile))
							{
								this.RunUpdate(updateWizard, updateFile);
							}
						}
						break;
				}
			}
			catch (Exception exception)
			{
				exception.DisplayException(this);
			}
			finally
			{
				// Restores the cursor on every path, including errors and the no-update case.
				Cursor.Current = Cursors.Default;
			}
		}

		/// <summary>
		/// Shares ShowSystemInfo with the connection label in the menu bar.
		/// </summary>
		private void _SystemInfoMenuItem_Click(object sender, EventArgs e)
		{
			this.ShowSystemInfo();
		}

        /// <summary>
        /// Has no error handling of its own. CloudBackupsMenuItem_Click and _BackupLabel_Click wrap
        /// it in try/catch.
        /// </summary>
        private void ShowOnlineBackupForm()
        {
            using (var frm = new OnlineBackupForm())
            {
                frm.ShowDialog(this);
            }
        }

		/// <summary>
		/// Unlike ShowOnlineBackupForm, this method handles its own errors, so its callers need no
		/// try/catch.
		/// </summary>
		private void ShowSystemInfo()
		{
			try
			{
                using (var systemInfoForm = new SystemInfoForm())
                {
                    systemInfoForm.ShowDialog(this);
                }
			}
			catch (Exception exception)
			{
				exception.DisplayException(this);
			}
		}


		/// <summary>
		/// Shows the update history in a modal dialog that is disposed on close.
		/// </summary>
		private void _HelpUpdateHistoryMenuItem_Click(object sender, EventArgs e)
		{
			try
			{
                using (var updateHistoryForm = new UpdateHistoryForm())
                {
                    updateHistoryForm.ShowDialog(this);
                }
			}
			catch (Exception exception)
			{
				exception.DisplayException(this);
			}
		}

		#endregion Main Form - Support Menu Item Events
        #region Main Form - Unstable/Debug Menu Item Events

        /// <summary>
        /// Warns the user before docking the debug console. Cancel leaves the console closed, and
        /// OK docks the lazily created TraceForm into the main dock panel.
        /// </summary>
        private void _SettingsDebugViewConsoleMenuItem_Click(object sender, EventArgs e)
		{
			try
			{
				var message =
@"This console window is for debug-purposes only.  Please only use if instructed to by technical support." + Environment.NewLine + Environment.NewLine +
@"Using this console window any other time may result in unexpected program execution, lockups, or errors.";
				var result = System.Windows.Forms.MessageBox.Show(this, message, "Note:", System.Windows.Forms.MessageBoxButtons.OKCancel, System.Windows.Forms.MessageBoxIcon.Error);
				if (result == System.Windows.Forms.DialogResult.Cancel) { return; }
				this.TraceForm.Show(this._DockPanel);
			}
			catch (Exception exception)
			{
				exception.DisplayException(this);
			}
		}

		/// <summary>
		/// Shows the local assembly version table through Utils, owned by this window.
		/// </summary>
		private void _SettingsDebugAssemblyVersionInfoMenuItem_Click(object sender, EventArgs e)
		{
			try
			{
                Utils.ShowLocalVersionInfoDataTable(this);
			}
			catch (Exception exception)
			{
				exception.DisplayException(this);
			}
		}
        #endregion Main Form - Unstable/Debug Menu Item Events

        /// <summary>
        /// Clears the saved layout and restarts, asking first when promptUser is true. The menu
        /// handler always asks. Setting _ResettingDockState makes MainForm_FormClosing skip saving
        /// the current layout, which would otherwise overwrite the empty string just stored. On the
        /// next start ApplyDockPanelSavedState sees the empty string and uses the default layout.
        /// </summary>
        private void ResetDockedState(bool promptUser)
        {
            if (promptUser)
            {
                var message = "Reseting the state of your docked forms will reset their docked positions back to their initial state." + Environment.NewLine +
                "(This will not affect any of your data.)" + Environment.NewLine + Environment.NewLine +
                "Would you like to reset your form docking state and restart ZENMEDOR now?";
                if (MessageBox.Show(this, message, "Reset and Restart Now?", MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes) { return; }
            }
            SettingsStrings.Default.DockPanelStateXML = string.Empty;
            this._ResettingDockState = true;
            this._FullRestart = true;
            this._FileExitMenuItem_Click(this._FileExitMenuItem, EventArgs.Empty);
        }

        #region Top Level/Main/Host Events

        /// <summary>
        /// Startup sequence. The overseer gets its hosting window first, then the plugin manager
        /// starts, plugin events are hooked, cloud storage is initialized, the theme item is
        /// checked, menus are built, and the window state and dock layout are restored. The menus
        /// need the plugin manager, and the layout is restored after the window's size and position
        /// are applied.
        /// </summary>
        private void MainForm_Load(object sender, EventArgs e)
        {
            try
            {
                // Clean up Status Bars
                this._StatusStripBackup.Visible = false;
                this._StatusStripLookupUpdates.Visible = false;
                this._StatusStripUpdate.Visible = false;

                // Initialize Defaults
                Utils.ZENMEDOROverseer.HostingWindow = this;

                // Stops here if the form was disposed during the step above.
                if (this.IsDisposed) { return; }
                
                // Initialize Plugins
                Utils.InitializePluginManager(this);
                // Both handlers are removed again in Dispose.
                Utils.Plugins.PluginFormOpened += Plugins_PluginFormOpened;
                Utils.Plugins.MainFormRestartRequested += Plugins_MainFormRestartRequested;

                // Initialize Azure Stuff
                Utils.ZENMEDOROverseer.InitializeAzureStuff(SettingsStrings.Default.AzureConnectionString);

                // Initialize the theme
                switch (SettingsStrings.Default.DockPanelTheme)
                {
                    // Checks the item that matches the saved theme, so that
                    // _DockThemeMenuItem_Click ignores a click on the theme already in use.
                    case DockTheme.Light:
                        this._DockThemeLightMenuItem.Checked = true;
                        break;
                    case DockTheme.Dark:
                        this._DockThemeDarkMenuItem.Checked = true;
                        break;
                    case DockTheme.Blue:
                        this._DockThemeBlueMenuItem.Checked = true;
                        break;
                }

                // Finish Initializing Plugins
                this.BootstrapPluginMenus();

                // Initialize Form State
                this._FormState = SettingsStrings.Default.MainFormState;
                // On first run there is no saved window state: the window opens maximized and a
                // new FormState is bound to it. Later runs bind the saved state and apply it.
                if (this._FormState == null)
                {
                    this.WindowState = FormWindowState.Maximized;
                    this._FormState = new FormState(this);
                }
                else
                {
                    this._FormState.BindTo(this);
                    this._FormState.Apply();
                }
                // Runs after the window state is applied, so the docked panes are laid out in the
                // window's final size.
                this.ApplyDockPanelSavedState();

                // Do main form text
                this.Text = "ZENMEDOR: v" + Utils.ReleaseVersionString;

                // Fills the menu-bar label with the database, the server and the user name of the
                // current connection.
                this._ConnectionLabel.Text = string.Format("Connected to [{0}] on [{1}] as {2}", Core.CoreDBUtils.DBConnectionProvider.Database, Core.CoreDBUtils.DBConnectionProvider.Server, Utils.UserInfo.UserName);
            }
            catch (Exception exc)
            {
                // Any startup error is shown and then ends the process at once with FailFast, so
                // no window is left half-initialized and no closing handlers run.
                exc.DisplayException(this);
                Environment.FailFast("Unable to start ZENMEDOR");
            }
        }

        /// <summary>
        /// Runs once the window is visible. The null check skips everything if Load failed before
        /// creating a window state.
        /// </summary>
        private void MainForm_Shown(object sender, EventArgs e)
		{
			try
			{
				if (this._FormState == null) { return; }
				// From now on, every change to the window state is copied back into settings.
				this._FormState.PropertyChanged += _FormState_PropertyChanged;
				// Tells MainForm_FormClosing that the window was really shown, so closing may
				// prompt and save the layout.
				this._DidTheFrigginThingActuallyShow = true;
				try
				{
					// The row keeps the password's hash: a user still on the default password (the
					// user name) has the hash of its name. Any error here only loses the tip.
					if (Utils.UserInfo.Password.Equals(DALRINOR.Common.PCL.Security.Security.CreateHashString(Utils.UserInfo.UserName, Utils.UserInfo.UserName), StringComparison.OrdinalIgnoreCase))
					{
						// The tooltip text uses <br> tags for its line breaks. The tip stays over
						// the Tools menu for 5000 ms.
						var tip = "You should change your password." + @"<br><br>" +
							"You can do so by clicking 'Change My Password'" + @"<br>" +
							"in the Tools menu.";
						this._BalloonKnotTips.Show(tip, this._ToolsMenuItem, 5000);
					}
				}
				catch (Exception exc)
				{
					System.Diagnostics.Trace.WriteLine(String.Format("Swallowed exception ({0}) Showing Password change tooltip: {1}", exc.GetType().Name, exc.ToHumanReadableString()), typeof(MainForm).Name);
				}
				// Only power users get the program-update and backup checks. Every user gets the
				// lookup-data check. Both update checks are fire-and-forget async methods, so
				// Shown returns without waiting for them.
				if (Utils.UserInfo.IsPowerUser)
				{
					this.CheckForUpdatesAsync();
                    this.CheckForOnlineBackupStatus();
                }
				this.CheckForLookupDataUpdates_Async();
			}
			catch (Exception exception)
			{
                exception.DisplayException(this, true);
			}
		}

		/// <summary>
		/// Stores the live FormState object in settings on each change. Nothing is written to disk
		/// here: MainForm_FormClosing calls Settings.Save.
		/// </summary>
		private void _FormState_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			try
			{
				SettingsStrings.Default.MainFormState = this._FormState;
			}
			catch (Exception exception)
			{
				exception.DisplayException(this);
			}
		}

		/// <summary>
		/// Cancels the application from closing under certain conditions.
		/// </summary>
		private void MainForm_FormClosing(object sender, FormClosingEventArgs e)
		{
			try
			{
				// Skips the prompt and the layout save when the layout is being reset, so the
				// cleared layout is not overwritten, and also when the window was never shown.
				if (!this._ResettingDockState && this._DidTheFrigginThingActuallyShow)
				{
                    // Handle Docking States
                    if (!this._ForceFormReload && !this._Updating && !this.ReloadMe && SettingsStrings.Default.PromptToExitZENMEDOR)
                    {
                        // ExceptionMessageBox is used for its built-in "don't show again"
                        // checkbox, which a plain MessageBox lacks.
                        var exitMessageBox = new Microsoft.SqlServer.MessageBox.ExceptionMessageBox("Are you sure you want to exit ZENMEDOR?", "Exit ZENMEDOR", ExceptionMessageBoxButtons.YesNo, ExceptionMessageBoxSymbol.Asterisk)
                        {
                            ShowToolBar = false,
                            ShowCheckBox = true,
                            CheckBoxText = "Don't show this message again.",
                        };
                        var result = exitMessageBox.Show(this);
                        // The checkbox is stored even if the answer is No. Once checked,
                        // PromptToExitZENMEDOR is false and later exits close without asking.
                        SettingsStrings.Default.PromptToExitZENMEDOR = !exitMessageBox.IsCheckBoxChecked;
                        if (result == DialogResult.No) { e.Cancel = true; return; }
                    }
                    // Borrows a unique file name from Path.GetTempFileName and places it under the
                    // local app-data path. That file receives the dock panel's XML.
                    var tempDockPanelFile = Core.CoreUtils.LocalAppDataPath + Path.GetFileName(Path.GetTempFileName());
					try
					{
						// SaveAsXml writes only to a file, so the XML is read back into a string
						// and stored in settings. Save then writes all settings at once, including
						// the window state, plugin states and theme.
						this._DockPanel.SaveAsXml(tempDockPanelFile);
						var DockPanelStateXML = File.ReadAllText(tempDockPanelFile);
						SettingsStrings.Default.DockPanelStateXML = DockPanelStateXML;
						SettingsStrings.Default.Save();
					}
					finally
					{
						// The temporary file is removed even if saving failed. A failed delete is
						// only traced.
						try { File.Delete(tempDockPanelFile); }
                        catch { System.Diagnostics.Trace.WriteLine("Failed to delete temp dockpanel state persistance file: " + tempDockPanelFile); }
					}
				}
                // Handle ZENMEDOR Database Files
                CancelEventArgs MERLCCArgs = new System.ComponentModel.CancelEventArgs();
                // Runs on every close, including resets and restarts. If any open contract vetoes,
                // the window stays open, although the layout above may already be saved.
                Utils.ZENMEDOROverseer.RequestCloseAllContracts(MERLCCArgs);
                if (MERLCCArgs.Cancel) { e.Cancel = true; return; }
				// Have to dispose the trace window manually since it's not truly a member of this form (DockContent vs Form)
				if (this._TraceForm != null)
				{
					this._TraceForm.Dispose();
				}
			}
			catch (Exception exception)
			{
				exception.DisplayException(this);
			}
		}

        /// <summary>
        /// Hides the lookup banner and runs the interactive lookup check, the same one the Tools
        /// menu item starts.
        /// </summary>
        private async void _StatusLookupLabel_Click(object sender, EventArgs e)
        {
            try
            {
                this._StatusStripLookupUpdates.Visible = false;
                this.CheckForLookupDataUpdates();
            }
            catch (Exception exception)
            {
                exception.DisplayException(this);
            }
        }

        /// <summary>
        /// Wired to both the Tools and the Help lookup-update items.
        /// </summary>
        private async void _ToolsCheckForLookupUpdatesMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                this.CheckForLookupDataUpdates();
            }
            catch (Exception exception)
            {
                exception.DisplayException(this);
            }
        }

        /// <summary>
        /// Interactive lookup update. Inside a progress dialog it downloads the index file, parses
        /// it, and keeps only the rows that are new or newer than those recorded in
        /// dbo.Updates_LookupData. After the dialog closes, the user reviews those rows in
        /// LookupUpdatesForm and, unless they cancel, LoadLookupUpdates imports them. The work
        /// lambda passes its result out through toUpdateDataTable.
        /// </summary>
        private async void CheckForLookupDataUpdates()
        {
            DataTable toUpdateDataTable = null;

            using (var lprForm = new LongProcessRunnerForm(() =>
                {
                    try
                    {
                        // Blocks inside the lambda until the download finishes. A failed download
                        // comes back as an empty string, not as an exception.
                        var downloadFile = this.GetLookupFileFromAzure(SettingsStrings.Default.LookupUpdatesFile).Result;
                        if (StringExtensions.IsNullOrEmpty(downloadFile) || !File.Exists(downloadFile))
                        {
                            // Message boxes inside the lambda are marshalled with DoOnUIThread and
                            // owned by this window.
                            this.DoOnUIThread(new MethodInvoker(() =>
                            {
                                MessageBox.Show(this, "Unable to download info for Lookup Updates.", "Check for Lookup Data Updates", MessageBoxButtons.OK, MessageBoxIcon.Error);
                            }));
                            return;
                        }
                        // The parser deletes the downloaded index file once it has read it, so
                        // each check downloads the index again.
                        using (DataTable updateData = this.CheckForLookupDataUpdates_ParseUpdateFile(downloadFile).Result)
                        {
                            if (updateData.Rows.Count == 0)
                            {
                                this.DoOnUIThread(new MethodInvoker(() =>
                                {
                                    MessageBox.Show(this, "There are no Lookup Data Updates available.", "Check for Lookup Data Updates", MessageBoxButtons.OK, MessageBoxIcon.Information);
                                }));
                                return;
                            }

                            List<DataRow> toSaveDataRows = null;

                            using (DataTable alreadyUpdatedDataTable = DAL.Inline.GetDataTable(Core.CoreDBUtils.DBConnectionProvider, "SELECT UpdateFile, UpdateDate FROM dbo.Updates_LookupData"))
                            {
                                // An empty history table means nothing was ever loaded, so every
                                // row in the index counts as an update.
                                if (alreadyUpdatedDataTable.Rows.Count == 0)
                                {
                                    toSaveDataRows = updateData.AsEnumerable().ToList();
                                }
                                else
                                {
                                    // Builds the history keyed by file name. Two history rows with
                                    // the same UpdateFile would make Add throw, and that exception
                                    // is shown by the catch below.
                                    var alreadyUpdatedDataDictionary = new Dictionary<string, DateTime>();
                                    foreach (DataRow row in alreadyUpdatedDataTable.Rows)
                                    {
                                        alreadyUpdatedDataDictionary.Add(row["UpdateFile"].ToString(), DateTime.Parse(row["UpdateDate"].ToString()));
                                    }
                                    toSaveDataRows = new List<DataRow>();
                                    foreach (DataRow row in updateData.Rows)
                                    {
                                        // A file not in the history is always taken. A known file
                                        // is taken only if its index date is strictly later. For
                                        // example, an index row for a file dated T2 against a
                                        // stored T1 is taken when T2 is later than T1. A row with
                                        // the same date is skipped.
                                        if (!alreadyUpdatedDataDictionary.ContainsKey(row["UpdateFile"].ToString())) { toSaveDataRows.Add(row); continue; }
                                        var checkUpdateDate = DateTime.Parse(row["UpdateDate"].ToString());
                                        var alreadyUpdatedDate = alreadyUpdatedDataDictionary[row["UpdateFile"].ToString()];
                                        if (checkUpdateDate > alreadyUpdatedDate) { toSaveDataRows.Add(row); }
                                    }
                                }

                                if (toSaveDataRows == null || toSaveDataRows.Count == 0)
                                {
                                    this.DoOnUIThread(new MethodInvoker(() =>
                                    {
                                        MessageBox.Show(this, "There are no Lookup Data Updates available", "Check for Lookup Data Updates", MessageBoxButtons.OK, MessageBoxIcon.Information);
                                    }));
                                    return;
                                }
                                // The chosen rows are copied into a new table with typed columns.
                                // updateData and the history table are disposed when their using
                                // blocks end, and this copy has to outlive them.
                                toUpdateDataTable = new DataTable();
                                toUpdateDataTable.Columns.Add(new DataColumn("UpdateDate", typeof(DateTime)));
                                toUpdateDataTable.Columns.Add(new DataColumn("UpdateFile", typeof(string)));
                                toUpdateDataTable.Columns.Add(new DataColumn("DownloadFile", typeof(string)));
                                toUpdateDataTable.Columns.Add(new DataColumn("Description", typeof(string)));
                                foreach (DataRow row in toSaveDataRows)
                                {
                                    var newRow = toUpdateDataTable.NewRow();
                                    newRow["UpdateDate"] = row["UpdateDate"];
                                    newRow["UpdateFile"] = row["UpdateFile"];
                                    newRow["DownloadFile"] = row["DownloadFile"];
                                    newRow["Description"] = row["Description"];
                                    toUpdateDataTable.Rows.Add(newRow);
                                }
                            }
                        }
                    }
                    catch (Exception exc)
                    {
                        // Any error inside the progress dialog is shown there, and
                        // toUpdateDataTable stays null, so the steps after the dialog stop.
                        exc.DisplayException(this);
                    }

                }, "Checking for Updates..."))
            {
                // Shows the wait cursor on the main window while the modal progress dialog runs.
                this.Cursor = Cursors.WaitCursor;
                lprForm.ShowDialog(this);
                this.Cursor = Cursors.Default;
            }

            // Nothing to offer. Every "no update" or failure path above leaves the table null or
            // empty.
            if (toUpdateDataTable == null || toUpdateDataTable.Rows.Count == 0) { return; }
            using (var updatesForm = new LookupUpdatesForm(toUpdateDataTable))
            {
                // Cancel in the review dialog stops before any contract is closed or any data is
                // touched.
                if (updatesForm.ShowDialog(this) == DialogResult.Cancel) { return; }
            }
            this.LoadLookupUpdates(toUpdateDataTable);
        }

        /// <summary>
        /// Parses the downloaded index as tab-separated text: the first row holds the headers and
        /// backslash is the escape character. It returns the parser's table, whose columns are read
        /// by name (UpdateDate, UpdateFile, DownloadFile, Description). Parse errors come out as a
        /// ZENMEDORException.
        /// </summary>
        async private Task<DataTable> CheckForLookupDataUpdates_ParseUpdateFile(string downloadFile)
        {
            try
            {
                var colMap = new BindingList<VELVATEC.Common.Forms.TextFileParserColumnMapping>();
                colMap.Add(new VELVATEC.Common.Forms.TextFileParserColumnMapping("UpdateDate", 0, typeof(DateTime)));
                colMap.Add(new VELVATEC.Common.Forms.TextFileParserColumnMapping("UpdateFile", 1, typeof(string)));
                colMap.Add(new VELVATEC.Common.Forms.TextFileParserColumnMapping("DownloadFile", 2, typeof(string)));
                colMap.Add(new VELVATEC.Common.Forms.TextFileParserColumnMapping("Description", 3, typeof(string)));
                using (var tfp = new TextFileParser(downloadFile) { ColumnDelimiter = '\t', FirstRowHasHeader = true, EscapeCharacter = '\\' })
                {
                    return tfp.GetDataTable();
                }
            }
            catch (Exception exc)
            {
                // Parse errors are rewrapped so that callers see a ZENMEDORException with the original
                // as inner exception.
                throw new ZENMEDORException("Exception parsing update file.", exc) ;
            }
            finally
            {
                // The downloaded file is deleted whether parsing succeeded or not. A failed delete
                // is only traced.
                try { File.Delete(downloadFile); }
                catch (Exception exc) { Trace.WriteLine(String.Format("Swallowed exception ({0}) Deleting temp files: {1}", exc.GetType().Name, exc.ToHumanReadableString()), typeof(MainForm).Name); }
            }
        }

        /// <summary>
        /// Bid-letting updates are handled entirely by the BidLetting utilities, which get this
        /// window and the release version.
        /// </summary>
        private void _ToolsCheckForBidLetDataMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                Core.BidLetting.Utils.CheckForBidLettingDataUpdates(this, Utils.ReleaseVersionString);
            }
            catch (Exception exception)
            {
                exception.DisplayException(this);
            }
        }

        /// <summary>
        /// Decides which backup banner to show, if any. A power user with no cloud key and the
        /// reminder still on gets the "NEW: Online Backups" text. A power user with a key gets a
        /// reminder only when the days since the last backup exceed OnlineBackupReminderDays. With
        /// the setting at 14, a last backup 20 days ago shows "It has been 20 days…". At exactly 14
        /// days nothing is shown. A setting of 0 turns the reminder off.
        /// </summary>
        private void CheckForOnlineBackupStatus()
        {
            // The banner starts hidden, so it appears only when one of the cases below sets a
            // status text.
            this._StatusStripBackup.Visible = false;

            var status = string.Empty;
            if (Utils.UserInfo.IsPowerUser && Utils.ZENMEDOROverseer.AzureContainerKey.IsNullOrEmpty() && SettingsStrings.Default.ShowNeverBackedUpReminder)
            {
                status = "NEW: Online Backups, click here to learn more.";
            }
            else if (Utils.UserInfo.IsPowerUser && !Utils.ZENMEDOROverseer.AzureContainerKey.IsNullOrEmpty() && SettingsStrings.Default.OnlineBackupReminderDays > 0)
            {
                var days = Core.CoreDBUtils.GetDaysSinceLastBackup();
                if (days > 0 && days > SettingsStrings.Default.OnlineBackupReminderDays)
                {
                    status = string.Format("It has been {0} days since your last backup. Click to open the Online Backup Form.", days);
                }
            }

            // An empty status means neither case applied, and the banner stays hidden.
            if (!status.IsNullOrEmpty())
            {
                this._BackupLabel.Text = status;
                this._StatusStripBackup.Visible = true;
            }
        }
		/// <summary>
		/// Background program-update check started from Shown. The check runs on a pool thread
		/// through Task.Run. After the await, execution returns to the UI thread, so the banner can
		/// be set directly. The banner appears only when the result is UpdateAvailable. Any failure
		/// is traced, and the wizard stays null.
		/// </summary>
		private async void CheckForUpdatesAsync()
		{
			this._StatusStripUpdate.Visible = false;
            // Clears any earlier result, so a banner click during the check finds null and does
            // nothing.
            this._AsyncUpdateWizard = null;
            await Task.Run(async () =>
            {
                try
                {
                    this._AsyncUpdateWizard = await UpdateWizard.CheckForUpdatesAsync(SettingsStrings.Default.UpdatesConnString, SettingsStrings.Default.UpdatesContainer, Utils.ReleaseVersion);
                }
                catch (Exception exc)
                {
                    Trace.WriteLine(String.Format("Swallowed exception ({0}) Checking for Updates (async): {1}", exc.GetType().Name, exc.ToHumanReadableString()), typeof(MainForm).Name);
                    this._AsyncUpdateWizard = null;
                }
            });

            if (this._AsyncUpdateWizard == null) { return; }
            // The window may have closed while the check ran, so the banner is touched only while
            // the form is still alive.
            if (!this.Disposing && !this.IsDisposed)
            {
                this._StatusStripUpdate.Visible = (this._AsyncUpdateWizard.CheckForUpdateResult == UpdateWizardResult.UpdateAvailable);
            }
		}

        /// <summary>
        /// Background lookup check that only decides whether to show the lookup banner. It uses the
        /// same comparison as CheckForLookupDataUpdates, but stops at the first file that is new or
        /// newer and sets foundUpdates. It neither builds a table nor asks the user anything.
        /// </summary>
        private async void CheckForLookupDataUpdates_Async()
        {
            var foundUpdates = false;
            Cursor.Current = Cursors.WaitCursor;
            await Task.Run(async () =>
            {
                try
                {
                    var downloadFile = await this.GetLookupFileFromAzure(SettingsStrings.Default.LookupUpdatesFile);
                    // A failed download means no banner. The empty path is returned silently.
                    if (StringExtensions.IsNullOrEmpty(downloadFile)) { return; }

                    using (DataTable foundUpdatesDataTable = await this.CheckForLookupDataUpdates_ParseUpdateFile(downloadFile))
                    {
                        if (foundUpdatesDataTable.Rows.Count == 0) { return; }

                        using (DataTable alreadyUpdatedDataTable = DAL.Inline.GetDataTable(Core.CoreDBUtils.DBConnectionProvider, "SELECT UpdateFile, UpdateDate FROM dbo.Updates_LookupData"))
                        {
                            // An empty history means any index row counts as new.
                            if (alreadyUpdatedDataTable.Rows.Count == 0) { foundUpdates = true; return; }
                            var alreadyUpdatedDataDictionary = new Dictionary<string, DateTime>();
                            foreach (DataRow row in alreadyUpdatedDataTable.Rows)
                            {
                                alreadyUpdatedDataDictionary.Add(row["UpdateFile"].ToString(), DateTime.Parse(row["UpdateDate"].ToString()));
                            }
                            foreach (DataRow row in foundUpdatesDataTable.Rows)
                            {
                                // The first file that is missing from the history, or dated later
                                // there, is enough to show the banner. The remaining rows are not
                                // examined.
                                if (!alreadyUpdatedDataDictionary.ContainsKey(row["UpdateFile"].ToString())) { foundUpdates = true; return; }
                                var checkUpdateDate = DateTime.Parse(row["UpdateDate"].ToString());
                                var alreadyUpdatedDate = alreadyUpdatedDataDictionary[row["UpdateFile"].ToString()];
                                if (checkUpdateDate > alreadyUpdatedDate) { foundUpdates = true; return; }
                            }
                        }
                    }
                }
                catch (Exception exc)
                {
                    Trace.WriteLine(String.Format("Swallowed exception ({0}) Checking for Updates (async): {1}", exc.GetType().Name, exc.ToHumanReadableString()), typeof(MainForm).Name);
                    this._AsyncUpdateWizard = null;
                }
            });
            try
            {
                if (foundUpdates)
                {
                    // Banner and cursor changes go through DoOnUIThread, and the banner is set
                    // only if the form is still alive.
                    this.DoOnUIThread(new MethodInvoker(() =>
                        {
                            if (!this.Disposing && !this.IsDisposed)
                            {
                                this._StatusStripLookupUpdates.Visible = true;
                            }
                        }));
                }
                this.DoOnUIThread(new MethodInvoker(() => { Cursor.Current = Cursors.Default; }));
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Downloads one named file from the lookups container into the ZENMEDORUpdate temp folder.
        /// It returns the full local path, or an empty string if anything fails. Errors are traced,
        /// never thrown.
        /// </summary>
        async private Task<string> GetLookupFileFromAzure(string fileName)
        {
            string file = String.Empty;
            await Task.Run(async () =>
            {
                try
                {
                    var azureStorageHelper = new DALRINOR.Common.AzureStorage.AzureStorageHelper(SettingsStrings.Default.UpdatesConnString);
                    // Downloads go to a ZENMEDORUpdate subfolder of the user temp path.
                    var tmpPath = Path.Combine(Path.GetTempPath(), "ZENMEDORUpdate");
                    var tempFile = Path.Combine(tmpPath, fileName);
                    if (!Directory.Exists(tmpPath)) { Directory.CreateDirectory(tmpPath); }
                    // Removes any stale copy first, so that the existence check after the download
                    // proves this download produced the file.
                    if (File.Exists(tempFile)) { File.Delete(tempFile); }
                    // The helper gets the target folder rather than a file path. The code expects
                    // the file to land there under its container name.
                    await azureStorageHelper.DownloadFileFromContainer(SettingsStrings.Default.LookupsContainer, fileName, tmpPath);
                    if (File.Exists(tempFile)) { file = tempFile; }
                }
                catch (Exception exc)
                {
                    Trace.WriteLine(String.Format("Swallowed exception ({0}) Getting Lookup File: {1} {2}", exc.GetType().Name, fileName, exc.ToHumanReadableString()), typeof(MainForm).Name);
                }
            });
            return file;
        }

        /// <summary>
        /// Imports the approved lookup files one row at a time. All open contracts are closed
        /// first, and a veto stops everything. For each row the code downloads the zip, extracts
        /// it, bulk imports the file and records it in one transaction, then refreshes the local
        /// copy. Rows already committed stay committed when a later row fails.
        /// </summary>
        private void LoadLookupUpdates(DataTable table)
        {
            CancelEventArgs MERLCCArgs = new System.ComponentModel.CancelEventArgs();
            Utils.ZENMEDOROverseer.RequestCloseAllContracts(MERLCCArgs);
            if (MERLCCArgs.Cancel) { return; }

            // Set to true only after every row has been processed. Any early return leaves it
            // false, so no success message appears.
            bool allGood = false;
            using (var lprForm = new LongProcessRunnerForm(() =>
                {
                    foreach (DataRow row in table.Rows)
                    {
                        // Defaults that stay in place if reading the row fails part way through.
                        var updateDate = DateTime.Now;
                        string updateFile = string.Empty;
                        string downloadFile = string.Empty;
                        string filePath = string.Empty;
                        string description = string.Empty;
                        var downFile = string.Empty;

                        try
                        {
                            updateDate = (DateTime)row["UpdateDate"];
                            updateFile = row["UpdateFile"].ToString();
                            downloadFile = row["DownloadFile"].ToString();
                            description = row["Description"].ToString();
                            // Each row's DownloadFile is fetched into the ZENMEDORUpdate temp folder
                            // under its own name.
                            downFile = this.GetLookupFileFromAzure(downloadFile).Result;
                            if (downFile.IsNullOrEmpty() || !File.Exists(downFile))
                            {
                                this.DoOnUIThread(new MethodInvoker(() =>
                                {
                                    MessageBox.Show(this, "Unable to download " + updateFile + " for Lookup Updates.", "Load Lookup Data Updates", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                }));
                                // A failed download shows an error and abandons this row and all
                                // rows after it.
                                return;
                            }

                            var fastZip = new ICSharpCode.SharpZipLib.Zip.FastZip();
                            // Unpacks the zip into the temp folder root. The code then expects the
                            // extracted data file to have exactly the row's UpdateFile name there.
                            fastZip.ExtractZip(downFile, Path.GetTempPath(), string.Empty);
                            filePath = Path.Combine(Path.GetTempPath(), updateFile);
                        }
                        catch (Exception exc)
                        {
                            this.DoOnUIThread(new MethodInvoker(() =>
                            {
                                exc.DisplayException(this);
                            }));
                            return;
                        }

                        // Each row gets its own connection and transaction, so every file imports
                        // and is recorded on its own.
                        using (var conn = new SqlConnection(Utils.ConnectionInfo.ADONETConnectionString))
                        {
                            conn.Open();
                            using (SqlTransaction tran = conn.BeginTransaction())
                            {
                                try
                                {
                                    // The table name passed is the file name without its
                                    // extension; for example zlkaupdetails.txt gives
                                    // zlkaupdetails.
                                    new DALRINOR.Common.DB.PCL.BulkFileImporter().Import(tran, filePath, Path.GetFileNameWithoutExtension(updateFile));
                                    // Records the file and its index date in the same transaction
                                    // as the import. History and data therefore commit together,
                                    // and the next comparison treats this file as current.
                                    DAL.Procs.ExecuteNonQuery(tran,
                                        "dbo.Updates_LookupDataSave",
                                        "@UpdateFile", updateFile,
                                        "@UpdateDate", updateDate);

                                    tran.Commit();
                                }
                                catch (Exception exc)
                                {
                                    // On failure the import and the history row are both rolled
                                    // back, and the remaining rows are skipped.
                                    tran.Rollback();
                                    exc.DisplayException(this);
                                    allGood = false;
                                    return;
                                }
                                conn.Close();
                            }
                        }
                        // After the average-unit-price details change, the AUP state table is
                        // truncated and the filtered AUP data is rebuilt. This runs after the
                        // commit and outside the transaction.
                        if (updateFile.EqualsIgnoreCase("zlkaupdetails.txt"))
                        {
                            DAL.Inline.ExecuteNonQuery(Utils.ConnectionInfo, "TRUNCATE TABLE dbo.zlkAUPState");
                            Core.CoreUtils.UpdateFilteredAUP(Utils.ConnectionInfo);
                        }

                        try
                        {
                            // Replaces the local lookup copy with the new file. A failure here is
                            // traced and does not undo the database import.
                            File.Delete(Path.Combine(Core.CoreUtils.LookupDataPath, updateFile));
                            File.Copy(filePath, Path.Combine(Core.CoreUtils.LookupDataPath, updateFile));
                        }
                        catch (Exception exc)
                        {
                            Trace.WriteLine(String.Format("Swallowed exception ({0}) Copying {1}: {2}", exc.GetType().Name, Path.Combine(Core.CoreUtils.LookupDataPath, updateFile), exc.ToHumanReadableString()), typeof(MainForm).Name);
                        }
                        try
                        {
                            // Removes both the downloaded zip and the extracted file. A failure is
                            // only traced.
                            File.Delete(downFile);
                            File.Delete(filePath);
                        }
                        catch (Exception exc)
                        {
                            Trace.WriteLine(String.Format("Swallowed exception ({0}) Deleting temp files: {1}", exc.GetType().Name, exc.ToHumanReadableString()), typeof(MainForm).Name);
                        }
                    }
                    allGood = true;
                }, "Loading Lookup Updates"))
            {
                this.Cursor = Cursors.WaitCursor;
                lprForm.ShowDialog(this);
                this.Cursor = Cursors.Default;

                if (allGood)
                {
                    MessageBox.Show(this, "Lookup Data successfully downloaded and updated.", "Update Lookup Data", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
            }
        }

        /// <summary>
        /// Runs a downloaded installer after checks. A missing file is cleaned up and ignored, a
        /// user who is not a power user is refused, and a user who declines has the installer
        /// deleted. The installer starts only after every open contract agrees to close.
        /// </summary>
        private void RunUpdate(UpdateWizard update, string updateFile)
		{
			if (updateFile.IsNullOrEmpty() || !File.Exists(updateFile))
			{
				this.RemoveUpdate(updateFile);
				return;
			}
            if (!Utils.UserInfo.IsPowerUser)
            {
                MessageBox.Show(this, "You must be a Power User or 'Admin' to update ZENMEDOR." + Environment.NewLine + "Contact your ZENMEDOR Administrator to update ZENMEDOR.", "Insufficient Rights to Run Update", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                return;
            }
			if (System.Windows.Forms.MessageBox.Show(this, "Close ZENMEDOR and install updates?", "Install Updates", System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Question) == System.Windows.Forms.DialogResult.No)
			{
				this.RemoveUpdate(updateFile);
				return;
			}
            CancelEventArgs MERLCCArgs = new System.ComponentModel.CancelEventArgs();
            // Contracts are closed before the installer launches. Cancelling keeps ZENMEDOR open and
            // keeps the installer file.
            Utils.ZENMEDOROverseer.RequestCloseAllContracts(MERLCCArgs);
            if (MERLCCArgs.Cancel) { return; }
            this.Cursor = Cursors.WaitCursor;
			try
			{
                // Starts the installer through the shell with the "runas" verb, so Windows asks
                // for elevation, and passes "/qn". _Updating is set before Close, so
                // MainForm_FormClosing skips the exit prompt.
                var psi = new ProcessStartInfo(updateFile, "/qn") { Verb = "runas", UseShellExecute = true };
                System.Diagnostics.Process.Start(psi);
                this._Updating = true;
                this.Close();
			}
			catch (Exception exc)
			{
				// If Process.Start fails, for example because elevation was refused, the window
				// stays open and the cursor is restored.
				exc.DisplayException(this);
				this.Cursor = Cursors.Default;
			}
		}

		/// <summary>
		/// Deletes an installer file. An error, such as one caused by an empty path, is traced and
		/// not thrown.
		/// </summary>
		private void RemoveUpdate(string updateFile)
		{
			try
			{
				System.IO.File.Delete(updateFile);
			}
			catch (Exception exc)
			{
				System.Diagnostics.Trace.WriteLine(String.Format("Swallowed exception ({0}) removing update file: {1}", exc.GetType().Name, exc.ToString()), typeof(MainForm).Name);
			}
		}
        /// <summary>
        /// Deletes the files inside each direct subfolder of path and then the subfolder itself,
        /// and finally the files directly in path. The folder path itself is kept. A subfolder that
        /// still has its own subfolders fails in Directory.Delete; that is traced and the next
        /// subfolder is tried.
        /// </summary>
        private void EmptyFolder(string path)
        {
            if (!Directory.Exists(path)) { return; }
            foreach (string directory in Directory.GetDirectories(path))
            {
                try
                {
                    foreach (string file in Directory.GetFiles(directory))
                    {
                        try
                        {
                            File.Delete(file);
                        }
                        catch (Exception exc)
                        {
                            Trace.WriteLine(String.Format("Swallowed exception ({0}) Deleting temp file ({1}): {2}", exc.GetType().Name, file, exc.ToHumanReadableString()), typeof(MainForm).Name);
                        }
                    }
                    Directory.Delete(directory);
                }
                catch (Exception exc)
                {
                    Trace.WriteLine(String.Format("Swallowed exception ({0}) Deleting temp folder ({1}): {2}", exc.GetType().Name, directory, exc.ToHumanReadableString()), typeof(MainForm).Name);
                }
            }
            foreach (string file in Directory.GetFiles(path))
            {
                try
                {
                    File.Delete(file);
                }
                catch (Exception exc)
                {
                    Trace.WriteLine(String.Format("Swallowed exception ({0}) Deleting temp file ({1}): {2}", exc.GetType().Name, file, exc.ToHumanReadableString()), typeof(MainForm).Name);
                }
            }
        }
		#endregion Top Level/Main/Host Events
        #region Form Close Events

        /// <summary>
        /// Detaches both handlers that BindToPluginDockState attached, so a closed plugin window
        /// keeps no references to this form.
        /// </summary>
        private void PluginForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            try
            {
                var pluginForm = sender as Form;
                if (pluginForm is Core.IPluginDockStateChanged) { (pluginForm as Core.IPluginDockStateChanged).DockStateChanged -= PluginForm_DockStateChanged; }
                pluginForm.FormClosed -= PluginForm_FormClosed;
            }
            catch (Exception exc)
            {
                exc.DisplayException(this);
            }
        }

        /// <summary>
        /// Handles a restart request from a plugin. It sets the reload and restart flags, so
        /// closing skips the exit prompt, and then closes through the normal exit path.
        /// </summary>
        private void Plugins_MainFormRestartRequested(bool fullRestart)
        {
            this._ForceFormReload = true;
            this._FullRestart = true;
            this._FileExitMenuItem_Click(this, EventArgs.Empty);
        }


        /// <summary>
        /// Set only by ResetDockedState. While true, closing neither prompts nor saves the layout.
        /// </summary>
        bool _ResettingDockState = false;
        /// <summary>
        /// Set in MainForm_Shown. While false, closing neither prompts nor saves the layout.
        /// </summary>
        bool _DidTheFrigginThingActuallyShow = false;
        /// <summary>
        /// Set by Plugins_MainFormRestartRequested and read through ReloadMe.
        /// </summary>
        bool _ForceFormReload = false;
        /// <summary>
        /// Set by the theme change, the layout reset and plugin restart requests. It is exposed as
        /// FullRestart.
        /// </summary>
        bool _FullRestart = false;
        /// <summary>
        /// Set by RunUpdate just before closing for the installer, so the exit prompt is skipped.
        /// </summary>
        bool _Updating;
        /// <summary>
        /// Window size and position state. MainForm_Load binds it, MainForm_Shown watches it for
        /// changes, and closing saves it with the other settings.
        /// </summary>
        FormState _FormState;
        /// <summary>
        /// Created in BootstrapPluginMenus and enabled again after a cloud key is entered.
        /// </summary>
        ToolStripMenuItem _ViewZenmedorCloudKeyMenuItem;
        /// <summary>
        /// Pending one-second delay before the docking tip. It is non-null only while a tip is
        /// scheduled.
        /// </summary>
        System.Threading.ThreadStart _DockedPlugin_DelayedEventHandler;
        /// <summary>
        /// Result of the pending delay. Dispose uses it to end the invocation if it is still
        /// running.
        /// </summary>
        IAsyncResult _DockedPlugin_AsyncResult;



        /// <summary>
        /// True when the window closed because a restart was asked for by a theme change, a layout
        /// reset or a plugin.
        /// </summary>
        internal bool FullRestart
        {
            [DebuggerStepThrough]
            get { return _FullRestart ; }
        }

        /// <summary>
        /// True for any of the three restart reasons. MainForm_FormClosing uses it to skip the exit
        /// prompt.
        /// </summary>
        internal bool ReloadMe
        {
            [DebuggerStepThrough]
            get { return this._ResettingDockState || this._ForceFormReload || this._FullRestart; }
        }

        #endregion Form Close Events
        #region IModuleManager.ModuleFormOpened Event Handlers
        
        /// <summary>
        /// Places a window that a plugin opened. Dockable windows must be DockContent: they get
        /// their saved float or document state and are shown in the dock panel. A plugin whose
        /// settings ask for a state reset opens as a document once, with its saved Floating flag
        /// cleared, and the reset request is then consumed. Non-dockable windows are shown as
        /// ordinary forms owned by this window.
        /// </summary>
        private void Plugins_PluginFormOpened(Core.IMERLPlugin pluginManager, Core.PluginFormOpenedEventArgs e)
        {
            try
            {
                if (e.IsDockable)
                {
                    var dockContent = e.pluginForm as WeifenLuo.WinFormsUI.Docking.DockContent;
                    if (dockContent == null) { throw new ZENMEDORException("PluginFormOpenedEventArgs.IsDockable falsified information!"); }
                    var dockState = this.BindToPluginDockState(dockContent);
                    if (pluginManager.Settings.FormStateReset)
                    {
                        dockState = WeifenLuo.WinFormsUI.Docking.DockState.Document;
                        var imdsc = dockContent as Core.IPluginDockStateChanged;
                        SettingsStrings.Default.PluginDocumentStates[imdsc.Plugin].Floating = false;
                        pluginManager.Settings.FormStateReset = false;
                    }
                    dockContent.Show(this._DockPanel, dockState);
                }
                else
                {
                    e.pluginForm.Show(this);
                }
            }
            catch (Exception exc)
            {
                exc.DisplayException(this);
            }
        }
        #endregion IModuleManager.ModuleFormOpened Event Handlers
        #endregion Window Event Handlers

        /// <summary>
        /// Saves only the two states that BindToPluginDockState can restore. Moving a plugin to
        /// Float saves Floating as true, and moving it back to Document saves false. Any other
        /// state, such as docking to a side, leaves the saved value unchanged.
        /// </summary>
        private void PluginForm_DockStateChanged(object sender, EventArgs e)
        {
            try
            {
                var dockContent = (Core.IPluginDockStateChanged)sender;
                if (dockContent.DockState != WeifenLuo.WinFormsUI.Docking.DockState.Float && dockContent.DockState != WeifenLuo.WinFormsUI.Docking.DockState.Document) { return; }
                SettingsStrings.Default.PluginDocumentStates[dockContent.Plugin].Floating = dockContent.DockState == WeifenLuo.WinFormsUI.Docking.DockState.Float;
            }
            catch (Exception exc)
            {
                exc.DisplayException(this);
            }
        }

        /// <summary>
        /// Shows the Common Tasks window again, creating a new one if the earlier one was closed.
        /// </summary>
        private void _ToolsShowCommonTasksMenuItem_Click(object sender, EventArgs e)
        {
            try 
            {
                this.CommonTasksForm.Show(this._DockPanel);
            }
            catch (Exception exc)
            {
                exc.DisplayException(this);
            }
        }

        /// <summary>
        /// Resets the layout after asking the user. On confirmation the window closes for a
        /// restart.
        /// </summary>
        private void _SettingsResetDockedWindowsStateMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                this.ResetDockedState(true);
            }
            catch (Exception exc)
            {
                exc.DisplayException(this);
            }
        }

        /// <summary>
        /// Rebuilds fragmented indexes in the current database on a background thread while a
        /// progress helper is shown. The query lists each table whose most fragmented index is
        /// above 10 percent, worst first. Tables above 30 percent get a rebuild with fill factor
        /// 80, and the rest get a reorganize. When the work ends, the callback disposes the helper,
        /// restores the cursor and reports success if the loop finished.
        /// </summary>
        private void _HelpSupportRebuildIndexesMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                var rebuildHelper = new ProgressHelper("Rebuilding indexes...", this);
                bool dunDidIt = false;
                var doIt = new MethodInvoker(() =>
                    {
                        try
                        {
                            var query = @"WITH cte ([object_id],index_id,avg_fragmentation_in_percent,fragment_count,page_count,avg_fragment_size_in_pages)
AS (
SELECT object_id, index_id, avg_fragmentation_in_percent, fragment_count,page_count,avg_fragment_size_in_pages 
FROM sys.dm_db_index_physical_stats(DB_ID(),DEFAULT,DEFAULT,DEFAULT,DEFAULT)
)
SELECT sys.objects.name AS 'Name', sys.schemas.name AS 'schema_name', Max(avg_fragmentation_in_percent) AS avg_fragmentation_in_percent
FROM sys.objects INNER JOIN cte ON sys.objects.object_id = cte.object_id INNER JOIN sys.schemas ON sys.objects.Schema_id=sys.schemas.schema_ID
WHERE index_id>0 AND avg_fragmentation_in_percent>10
GROUP BY sys.objects.name, sys.schemas.name ORDER BY avg_fragmentation_in_percent DESC
";
                            using (var tbl = DAL.Inline.GetDataTable(Core.CoreDBUtils.DBConnectionProvider, query))
                            {
                                var i = 0;
                                var cnt = tbl.Rows.Count;
                                foreach (DataRow row in tbl.Rows)
                                {
                                    i++;
                                    var frag = 0m;
                                    decimal.TryParse(row["avg_fragmentation_in_percent"].ToString(), out frag);
                                    if (frag > 30)
                                    {
                                        // Schema and table names are bracket-quoted with any
                                        // closing bracket doubled, so names containing "]" still
                                        // form valid identifiers.
                                        query = string.Format(@"ALTER INDEX ALL ON [{0}].[{1}] REBUILD WITH (FILLFACTOR = 80)", row["schema_name"].ToString().Replace("]", "]]"), row["name"].ToString().Replace("]", "]]"));
                                    }
                                    else
                                    {
                                        query = string.Format(@"ALTER INDEX ALL ON [{0}].[{1}] REORGANIZE", row["schema_name"].ToString().Replace("]", "]]"), row["name"].ToString().Replace("]", "]]"));
                                    }
                                    try
                                    {
                                        DAL.Inline.ExecuteNonQuery(Core.CoreDBUtils.DBConnectionProvider, query, 30);
                                    }
                                    catch (SqlException sqlExc)
                                    {
                                        // A SQL error on one table is traced and the loop moves
                                        // on. Any other exception ends the whole run through the
                                        // outer catch.
                                        Trace.WriteLine(String.Format("Swallowed exception ({0}) Rebuilding index for {1}: {2}", sqlExc.GetType().Name, row["name"].ToString(), sqlExc.ToHumanReadableString()), typeof(MainForm).Name);
                                    }
                                    this.DoOnUIThread(new MethodInvoker(() =>
                                        {
                                            // Integer percentage of tables processed. For example,
                                            // after table 3 of 8 the status is 300 / 8 = 37.
                                            rebuildHelper.SetMainStatus((i * 100) / cnt);
                                        }));
                                }
                            }
                            dunDidIt = true;
                        }
                        catch (Exception exc)
                        {
                            exc.DisplayException(this);
                        }
                    });
                var callback = new AsyncCallback(delegate(IAsyncResult ar)
                {
                    try
                    {
                        // Ends the background call first, as required for every delegate
                        // BeginInvoke. The cleanup then runs on the UI thread, because the
                        // callback itself runs on a pool thread.
                        doIt.EndInvoke(ar);
                        this.DoOnUIThread(new MethodInvoker(() =>
                            {
                                rebuildHelper.Dispose();
                                Cursor.Current = Cursors.Default;
                                if (dunDidIt)
                                {
                                    var message =
@"All indexes successfully rebuilt.";
                                    MessageBox.Show(this, message, "Rebuild Database Indexes", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);
                                }
                            }));
                    }
                    catch (Exception ee) { ee.DisplayException(this); }
                });
                Cursor.Current = Cursors.WaitCursor;
                // Runs doIt on a pool thread, so the menu click returns at once while the progress
                // helper stays up.
                doIt.BeginInvoke(callback, null);
            }
            catch (Exception exc)
            {
                exc.DisplayException(this);
            }
        }

        /// <summary>
        /// Opens the hotfix tool only after the user confirms the warning. The tool gets the
        /// connection info and the IsMERLDB flag from CoreDBUtils.
        /// </summary>
        private void _HelpSupportApplyHotfixMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                var warn =
"This utility is for applying a database hotfix(or 'patch') and should only be performed under the direct instruction of Technical Support. It must be used with caution." +
Environment.NewLine + Environment.NewLine +
@"Continue?";
                if (MessageBox.Show(this, warn, "PLEASE NOTE:", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No) { return; }
                using (VELVATEC.Common.DB.HotfixForm _HotfixForm = new VELVATEC.Common.DB.HotfixForm(Utils.ConnectionInfo, Core.CoreDBUtils.IsMERLDB))
                {
                    _HotfixForm.ShowDialog(this);
                }
            }
            catch (Exception exc)
            {
                exc.DisplayException(this);
            }
        }


        /// <summary>
        /// Clicking the connection text in the menu bar opens the same system information dialog as
        /// the Help menu item.
        /// </summary>
        private void _ConnectionLabel_Click(object sender, EventArgs e)
        {
            this.ShowSystemInfo();
        }

    }
}
