using System;
using System.Diagnostics;
using System.Threading;
using System.Windows.Forms;

namespace VELVATEC.ZENMEDOR
{
    partial class MainForm
    {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.MenuStrip _MenuStrip;
        private System.Windows.Forms.ToolStripMenuItem _FileMenuItem;
        private System.Windows.Forms.ToolStripMenuItem _FileExitMenuItem;
        private WeifenLuo.WinFormsUI.Docking.DockPanel _DockPanel;
        private System.Windows.Forms.ToolStripMenuItem _HelpMenuItem;
        private System.Windows.Forms.ToolStripMenuItem _HelpAboutMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripMenuItem _HelpUpdateHistoryMenuItem;
        private System.Windows.Forms.ToolStripMenuItem _SettingsMenuItem;
        private System.Windows.Forms.ToolStripMenuItem _SettingsDebugMenuItem;
        private System.Windows.Forms.ToolStripMenuItem _SettingsDebugViewConsoleMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator3;
        private System.Windows.Forms.ToolStripMenuItem _SettingsDebugAssemblyVersionInfoMenuItem;
        private System.Windows.Forms.ToolStripMenuItem _ToolsMenuItem;
        private System.Windows.Forms.ToolStripMenuItem _ToolsShowCommonTasksMenuItem;
        private System.Windows.Forms.ToolStripMenuItem _DebugMenuItem;
        private System.Windows.Forms.ToolStripMenuItem _ConnectionLabel;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator6;
        private System.Windows.Forms.ToolStripMenuItem _ReportsMenuItem;
        private System.Windows.Forms.ToolStripMenuItem _HelpCheckForUpdatesMenuItem;
        private System.Windows.Forms.ToolStripMenuItem _SettingsFormMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator7;
        private System.Windows.Forms.ToolStripMenuItem _EstimatorMenuItem;
        private System.Windows.Forms.ToolStripMenuItem _BidUtilityMenuItem;
        private System.Windows.Forms.ToolStripMenuItem _ToolsCheckForUpdatesMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        private System.Windows.Forms.ToolStripMenuItem _ToolsCheckForLookupUpdatesMenuItem;
        private System.Windows.Forms.ToolStripMenuItem _HelpCheckForLookupUpdatesMenuItem;
        private C1.Win.C1SuperTooltip.C1SuperTooltip _BalloonKnotTips;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator5;
        private System.Windows.Forms.ToolStripMenuItem _HelpSupportMenuItem;
        private System.Windows.Forms.ToolStripMenuItem _HelpSupportApplyHotfixMenuItem;
        private System.Windows.Forms.StatusStrip _StatusStripUpdate;
        private System.Windows.Forms.ToolStripStatusLabel _StatusUpdateLabel;
        private System.Windows.Forms.ToolStripMenuItem _HelpSupportRebuildIndexesMenuItem;
        private System.Windows.Forms.ToolStripMenuItem _JobManagerMenuItem;
        private System.Windows.Forms.ToolStripMenuItem _SettingsResetTopMenuItem;
        private System.Windows.Forms.ToolStripMenuItem _SettingsResetDockedWindowsStateMenuItem;
        private System.Windows.Forms.ToolStripMenuItem _ToolsCheckForBidLetDataMenuItem;
        private System.Windows.Forms.ToolStripMenuItem _HelpCheckForBidLetDataMenuItem;
        private System.Windows.Forms.ToolStripMenuItem cloudStorageTestToolStripMenuItem;
        private System.Windows.Forms.StatusStrip _StatusStripBackup;
        private System.Windows.Forms.ToolStripStatusLabel _BackupLabel;
        private System.Windows.Forms.TableLayoutPanel _TableLayoutPanel;
        private System.Windows.Forms.ToolStripButton _UpdateStatusCloseButton;
        private System.Windows.Forms.ToolStripButton _BackupStatusCloseButton;
        private System.Windows.Forms.ToolStripMenuItem _SystemInfoMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator8;
        private System.Windows.Forms.StatusStrip _StatusStripLookupUpdates;
        private System.Windows.Forms.ToolStripStatusLabel _StatusLookupLabel;
        private System.Windows.Forms.ToolStripButton _LookupStatusCloseButton;
        private System.Windows.Forms.ToolStripMenuItem dockPanelThemeToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem _DockThemeLightMenuItem;
        private System.Windows.Forms.ToolStripMenuItem _DockThemeBlueMenuItem;
        private System.Windows.Forms.ToolStripMenuItem _DockThemeDarkMenuItem;
        private System.Windows.Forms.ToolStripMenuItem _OnlineManualToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem _ThemeMenuItem;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
                ThreadStart delayedEventHandler = null;
                IAsyncResult asyncResult = null;
                Interlocked.Exchange(ref delayedEventHandler, this._DockedPlugin_DelayedEventHandler);
                Interlocked.Exchange(ref asyncResult, this._DockedPlugin_AsyncResult);
                if (delayedEventHandler != null && asyncResult != null)
                {
                    try
                    {
                        delayedEventHandler.EndInvoke(asyncResult);
                    }
                    catch (Exception exc)
                    {
                        Trace.WriteLine(String.Format("Swallowed exception ({0}) trying to force-end invocation of DockedPlugin_DEHandler : {1}", exc.GetType().Name, exc.ToString()), typeof(MainForm).Name);
                    }
                }
                try
                {
                    Utils.Plugins.PluginFormOpened -= Plugins_PluginFormOpened;
                }
                catch (Exception exc)
                {
                    Trace.WriteLine(String.Format("Swallowed exception ({0}) tryign to unhook from the Plugins.ModuleFormOpened event handler: {1}", exc.GetType().Name, exc.ToString()), typeof(MainForm).Name);
                }
                try
                {
                    Utils.Plugins.MainFormRestartRequested -= Plugins_MainFormRestartRequested;
                }
                catch (Exception exc)
                {
                    Trace.WriteLine(String.Format("Swallowed exception ({0}) tryign to unhook from the Plugins.MainFormRestartRequested event handler: {1}", exc.GetType().Name, exc.ToString()), typeof(MainForm).Name);
                }
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this._MenuStrip = new System.Windows.Forms.MenuStrip();
            this._FileMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator6 = new System.Windows.Forms.ToolStripSeparator();
            this._FileExitMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this._EstimatorMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this._BidUtilityMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this._JobManagerMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this._ReportsMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this._ToolsMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this._ToolsShowCommonTasksMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this._ToolsCheckForUpdatesMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this._ToolsCheckForLookupUpdatesMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this._ToolsCheckForBidLetDataMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this._SettingsMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this._SettingsResetTopMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this._SettingsResetDockedWindowsStateMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator7 = new System.Windows.Forms.ToolStripSeparator();
            this._SettingsFormMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this._SettingsDebugMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this._SettingsDebugViewConsoleMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            this._SettingsDebugAssemblyVersionInfoMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this._ThemeMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this._DockThemeLightMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this._DockThemeBlueMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this._DockThemeDarkMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this._DebugMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.cloudStorageTestToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this._HelpMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this._OnlineManualToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this._HelpAboutMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this._SystemInfoMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator8 = new System.Windows.Forms.ToolStripSeparator();
            this._HelpCheckForUpdatesMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this._HelpCheckForLookupUpdatesMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this._HelpCheckForBidLetDataMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this._HelpUpdateHistoryMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator5 = new System.Windows.Forms.ToolStripSeparator();
            this._HelpSupportMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this._HelpSupportApplyHotfixMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this._HelpSupportRebuildIndexesMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this._ConnectionLabel = new System.Windows.Forms.ToolStripMenuItem();
            this._DockPanel = new WeifenLuo.WinFormsUI.Docking.DockPanel();
            this._BalloonKnotTips = new C1.Win.C1SuperTooltip.C1SuperTooltip(this.components);
            this._StatusStripUpdate = new System.Windows.Forms.StatusStrip();
            this._StatusUpdateLabel = new System.Windows.Forms.ToolStripStatusLabel();
            this._UpdateStatusCloseButton = new System.Windows.Forms.ToolStripButton();
            this._StatusStripBackup = new System.Windows.Forms.StatusStrip();
            this._BackupLabel = new System.Windows.Forms.ToolStripStatusLabel();
            this._BackupStatusCloseButton = new System.Windows.Forms.ToolStripButton();
            this._TableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this._StatusStripLookupUpdates = new System.Windows.Forms.StatusStrip();
            this._StatusLookupLabel = new System.Windows.Forms.ToolStripStatusLabel();
            this._LookupStatusCloseButton = new System.Windows.Forms.ToolStripButton();
            this._MenuStrip.SuspendLayout();
            this._StatusStripUpdate.SuspendLayout();
            this._StatusStripBackup.SuspendLayout();
            this._TableLayoutPanel.SuspendLayout();
            this._StatusStripLookupUpdates.SuspendLayout();
            this.SuspendLayout();
            // 
            // _MenuStrip
            // 
            this._MenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this._FileMenuItem,
            this._EstimatorMenuItem,
            this._BidUtilityMenuItem,
            this._JobManagerMenuItem,
            this._ReportsMenuItem,
            this._ToolsMenuItem,
            this._SettingsMenuItem,
            this._ThemeMenuItem,
            this._DebugMenuItem,
            this._HelpMenuItem,
            this._ConnectionLabel});
            this._MenuStrip.Location = new System.Drawing.Point(0, 0);
            this._MenuStrip.Name = "_MenuStrip";
            this._MenuStrip.Size = new System.Drawing.Size(1013, 24);
            this._MenuStrip.TabIndex = 0;
            this._MenuStrip.Text = "menuStrip1";
            // 
            // _FileMenuItem
            // 
            this._FileMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripSeparator6,
            this._FileExitMenuItem});
            this._FileMenuItem.Name = "_FileMenuItem";
            this._FileMenuItem.Size = new System.Drawing.Size(37, 20);
            this._FileMenuItem.Text = "&File";
            // 
            // toolStripSeparator6
            // 
            this.toolStripSeparator6.Name = "toolStripSeparator6";
            this.toolStripSeparator6.Size = new System.Drawing.Size(133, 6);
            // 
            // _FileExitMenuItem
            // 
            this._FileExitMenuItem.Name = "_FileExitMenuItem";
            this._FileExitMenuItem.ShortcutKeys = System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.Q;
            this._FileExitMenuItem.Size = new System.Drawing.Size(136, 22);
            this._FileExitMenuItem.Text = "E&xit";
            this._FileExitMenuItem.Click += new System.EventHandler(this._FileExitMenuItem_Click);
            // 
            // _EstimatorMenuItem
            // 
            this._EstimatorMenuItem.Name = "_EstimatorMenuItem";
            this._EstimatorMenuItem.Size = new System.Drawing.Size(109, 20);
            this._EstimatorMenuItem.Text = "Project Estimator";
            // 
            // _BidUtilityMenuItem
            // 
            this._BidUtilityMenuItem.Name = "_BidUtilityMenuItem";
            this._BidUtilityMenuItem.Size = new System.Drawing.Size(70, 20);
            this._BidUtilityMenuItem.Text = "Bid Utility";
            // 
            // _JobManagerMenuItem
            // 
            this._JobManagerMenuItem.Name = "_JobManagerMenuItem";
            this._JobManagerMenuItem.Size = new System.Drawing.Size(93, 20);
            this._JobManagerMenuItem.Text = "Local &Job Mgr";
            // 
            // _ReportsMenuItem
            // 
            this._ReportsMenuItem.Name = "_ReportsMenuItem";
            this._ReportsMenuItem.Size = new System.Drawing.Size(59, 20);
            this._ReportsMenuItem.Text = "&Reports";
            // 
            // _ToolsMenuItem
            // 
            this._ToolsMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this._ToolsShowCommonTasksMenuItem,
            this.toolStripSeparator2,
            this._ToolsCheckForUpdatesMenuItem,
            this._ToolsCheckForLookupUpdatesMenuItem,
            this._ToolsCheckForBidLetDataMenuItem});
            this._ToolsMenuItem.Name = "_ToolsMenuItem";
            this._ToolsMenuItem.Size = new System.Drawing.Size(46, 20);
            this._ToolsMenuItem.Text = "&Tools";
            // 
            // _ToolsShowCommonTasksMenuItem
            // 
            this._ToolsShowCommonTasksMenuItem.Name = "_ToolsShowCommonTasksMenuItem";
            this._ToolsShowCommonTasksMenuItem.Size = new System.Drawing.Size(267, 22);
            this._ToolsShowCommonTasksMenuItem.Text = "Show Common Tasks Window";
            this._ToolsShowCommonTasksMenuItem.Click += new System.EventHandler(this._ToolsShowCommonTasksMenuItem_Click);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size(264, 6);
            // 
            // _ToolsCheckForUpdatesMenuItem
            // 
            this._ToolsCheckForUpdatesMenuItem.Image = global::VELVATEC.ZENMEDOR.Properties.Resources.download;
            this._ToolsCheckForUpdatesMenuItem.Name = "_ToolsCheckForUpdatesMenuItem";
            this._ToolsCheckForUpdatesMenuItem.Size = new System.Drawing.Size(267, 22);
            this._ToolsCheckForUpdatesMenuItem.Text = "&Check for Program Updates...";
            this._ToolsCheckForUpdatesMenuItem.ToolTipText = "Checks for updates to the ZENMEDOR program.";
            this._ToolsCheckForUpdatesMenuItem.Click += new System.EventHandler(this._HelpCheckForUpdatesMenuItem_Click);
            // 
            // _ToolsCheckForLookupUpdatesMenuItem
            // 
            this._ToolsCheckForLookupUpdatesMenuItem.Image = global::VELVATEC.ZENMEDOR.Properties.Resources.download;
            this._ToolsCheckForLookupUpdatesMenuItem.Name = "_ToolsCheckForLookupUpdatesMenuItem";
            this._ToolsCheckForLookupUpdatesMenuItem.Size = new System.Drawing.Size(267, 22);
            this._ToolsCheckForLookupUpdatesMenuItem.Text = "Check for Lookup Data Updates...";
            this._ToolsCheckForLookupUpdatesMenuItem.ToolTipText = "Checks for updates to Pay Items, Average Unit Prices, etc.";
            this._ToolsCheckForLookupUpdatesMenuItem.Click += new System.EventHandler(this._ToolsCheckForLookupUpdatesMenuItem_Click);
            // 
            // _ToolsCheckForBidLetDataMenuItem
            // 
            this._ToolsCheckForBidLetDataMenuItem.Image = global::VELVATEC.ZENMEDOR.Properties.Resources.download;
            this._ToolsCheckForBidLetDataMenuItem.Name = "_ToolsCheckForBidLetDataMenuItem";
            this._ToolsCheckForBidLetDataMenuItem.Size = new System.Drawing.Size(267, 22);
            this._ToolsCheckForBidLetDataMenuItem.Text = "Check for Bid Letting Data Updates...";
            this._ToolsCheckForBidLetDataMenuItem.ToolTipText = "Checks for updates to JALLETEC Bid Letting Data";
            this._ToolsCheckForBidLetDataMenuItem.Visible = false;
            this._ToolsCheckForBidLetDataMenuItem.Click += new System.EventHandler(this._ToolsCheckForBidLetDataMenuItem_Click);
            // 
            // _SettingsMenuItem
            // 
            this._SettingsMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this._SettingsResetTopMenuItem,
            this.toolStripSeparator7,
            this._SettingsFormMenuItem,
            this._SettingsDebugMenuItem});
            this._SettingsMenuItem.Name = "_SettingsMenuItem";
            this._SettingsMenuItem.Size = new System.Drawing.Size(61, 20);
            this._SettingsMenuItem.Text = "&Settings";
            // 
            // _SettingsResetTopMenuItem
            // 
            this._SettingsResetTopMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this._SettingsResetDockedWindowsStateMenuItem});
            this._SettingsResetTopMenuItem.Image = global::VELVATEC.ZENMEDOR.Properties.Resources.arrow_refresh_small;
            this._SettingsResetTopMenuItem.Name = "_SettingsResetTopMenuItem";
            this._SettingsResetTopMenuItem.Size = new System.Drawing.Size(188, 22);
            this._SettingsResetTopMenuItem.Text = "Reset Window Layout";
            // 
            // _SettingsResetDockedWindowsStateMenuItem
            // 
            this._SettingsResetDockedWindowsStateMenuItem.Image = global::VELVATEC.ZENMEDOR.Properties.Resources.arrow_refresh_small;
            this._SettingsResetDockedWindowsStateMenuItem.Name = "_SettingsResetDockedWindowsStateMenuItem";
            this._SettingsResetDockedWindowsStateMenuItem.Size = new System.Drawing.Size(218, 22);
            this._SettingsResetDockedWindowsStateMenuItem.Text = "&Reset Main Window Layout";
            this._SettingsResetDockedWindowsStateMenuItem.Click += new System.EventHandler(this._SettingsResetDockedWindowsStateMenuItem_Click);
            // 
            // toolStripSeparator7
            // 
            this.toolStripSeparator7.Name = "toolStripSeparator7";
            this.toolStripSeparator7.Size = new System.Drawing.Size(185, 6);
            // 
            // _SettingsFormMenuItem
            // 
            this._SettingsFormMenuItem.Image = global::VELVATEC.ZENMEDOR.Properties.Resources.tools;
            this._SettingsFormMenuItem.Name = "_SettingsFormMenuItem";
            this._SettingsFormMenuItem.Size = new System.Drawing.Size(188, 22);
            this._SettingsFormMenuItem.Text = "ZENMEDOR Settings...";
            this._SettingsFormMenuItem.Click += new System.EventHandler(this._SettingsFormMenuItem_Click);
            // 
            // _SettingsDebugMenuItem
            // 
            this._SettingsDebugMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this._SettingsDebugViewConsoleMenuItem,
            this.toolStripSeparator3,
            this._SettingsDebugAssemblyVersionInfoMenuItem});
            this._SettingsDebugMenuItem.Image = global::VELVATEC.ZENMEDOR.Properties.Resources.bug;
            this._SettingsDebugMenuItem.Name = "_SettingsDebugMenuItem";
            this._SettingsDebugMenuItem.Size = new System.Drawing.Size(188, 22);
            this._SettingsDebugMenuItem.Text = "&Debug";
            this._SettingsDebugMenuItem.Visible = false;
            // 
            // _SettingsDebugViewConsoleMenuItem
            // 
            this._SettingsDebugViewConsoleMenuItem.Image = global::VELVATEC.ZENMEDOR.Properties.Resources.computer;
            this._SettingsDebugViewConsoleMenuItem.Name = "_SettingsDebugViewConsoleMenuItem";
            this._SettingsDebugViewConsoleMenuItem.Size = new System.Drawing.Size(199, 22);
            this._SettingsDebugViewConsoleMenuItem.Text = "View Console";
            this._SettingsDebugViewConsoleMenuItem.Click += new System.EventHandler(this._SettingsDebugViewConsoleMenuItem_Click);
            // 
            // toolStripSeparator3
            // 
            this.toolStripSeparator3.Name = "toolStripSeparator3";
            this.toolStripSeparator3.Size = new System.Drawing.Size(196, 6);
            // 
            // _SettingsDebugAssemblyVersionInfoMenuItem
            // 
            this._SettingsDebugAssemblyVersionInfoMenuItem.Image = global::VELVATEC.ZENMEDOR.Properties.Resources.table;
            this._SettingsDebugAssemblyVersionInfoMenuItem.Name = "_SettingsDebugAssemblyVersionInfoMenuItem";
            this._SettingsDebugAssemblyVersionInfoMenuItem.Size = new System.Drawing.Size(199, 22);
            this._SettingsDebugAssemblyVersionInfoMenuItem.Text = "Assembly Version Info...";
            this._SettingsDebugAssemblyVersionInfoMenuItem.Click += new System.EventHandler(this._SettingsDebugAssemblyVersionInfoMenuItem_Click);
            // 
            // _ThemeMenuItem
            // 
            this._ThemeMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this._DockThemeLightMenuItem,
            this._DockThemeBlueMenuItem,
            this._DockThemeDarkMenuItem});
            this._ThemeMenuItem.Image = global::VELVATEC.ZENMEDOR.Properties.Resources.smartart_change_color_gallery;
            this._ThemeMenuItem.Name = "_ThemeMenuItem";
            this._ThemeMenuItem.Size = new System.Drawing.Size(71, 20);
            this._ThemeMenuItem.Text = "Theme";
            // 
            // _DockThemeLightMenuItem
            // 
            this._DockThemeLightMenuItem.Name = "_DockThemeLightMenuItem";
            this._DockThemeLightMenuItem.Size = new System.Drawing.Size(180, 22);
            this._DockThemeLightMenuItem.Text = "Light";
            this._DockThemeLightMenuItem.Click += new System.EventHandler(this._DockThemeMenuItem_Click);
            // 
            // _DockThemeBlueMenuItem
            // 
            this._DockThemeBlueMenuItem.Name = "_DockThemeBlueMenuItem";
            this._DockThemeBlueMenuItem.Size = new System.Drawing.Size(180, 22);
            this._DockThemeBlueMenuItem.Text = "Blue";
            this._DockThemeBlueMenuItem.Click += new System.EventHandler(this._DockThemeMenuItem_Click);
            // 
            // _DockThemeDarkMenuItem
            // 
            this._DockThemeDarkMenuItem.Name = "_DockThemeDarkMenuItem";
            this._DockThemeDarkMenuItem.Size = new System.Drawing.Size(180, 22);
            this._DockThemeDarkMenuItem.Text = "Dark";
            this._DockThemeDarkMenuItem.Click += new System.EventHandler(this._DockThemeMenuItem_Click);
            // 
            // _DebugMenuItem
            // 
            this._DebugMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.cloudStorageTestToolStripMenuItem});
            this._DebugMenuItem.Name = "_DebugMenuItem";
            this._DebugMenuItem.Size = new System.Drawing.Size(54, 20);
            this._DebugMenuItem.Text = "&Debug";
            this._DebugMenuItem.Visible = false;
            // 
            // cloudStorageTestToolStripMenuItem
            // 
            this.cloudStorageTestToolStripMenuItem.Name = "cloudStorageTestToolStripMenuItem";
            this.cloudStorageTestToolStripMenuItem.Size = new System.Drawing.Size(181, 22);
            this.cloudStorageTestToolStripMenuItem.Text = "Cloud Storage Test...";
            this.cloudStorageTestToolStripMenuItem.Click += new System.EventHandler(this.cloudStorageTestToolStripMenuItem_Click);
            // 
            // _HelpMenuItem
            // 
            this._HelpMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this._OnlineManualToolStripMenuItem,
            this._HelpAboutMenuItem,
            this._SystemInfoMenuItem,
            this.toolStripSeparator8,
            this._HelpCheckForUpdatesMenuItem,
            this._HelpCheckForLookupUpdatesMenuItem,
            this._HelpCheckForBidLetDataMenuItem,
            this.toolStripSeparator1,
            this._HelpUpdateHistoryMenuItem,
            this.toolStripSeparator5,
            this._HelpSupportMenuItem});
            this._HelpMenuItem.Name = "_HelpMenuItem";
            this._HelpMenuItem.Size = new System.Drawing.Size(44, 20);
            this._HelpMenuItem.Text = "&Help";
            // 
            // _OnlineManualToolStripMenuItem
            // 
            this._OnlineManualToolStripMenuItem.Image = global::VELVATEC.ZENMEDOR.Properties.Resources.information;
            this._OnlineManualToolStripMenuItem.Name = "_OnlineManualToolStripMenuItem";
            this._OnlineManualToolStripMenuItem.Size = new System.Drawing.Size(267, 22);
            this._OnlineManualToolStripMenuItem.Text = "ZENMEDOR Online Manual...";
            this._OnlineManualToolStripMenuItem.Click += new System.EventHandler(this._OnlineManualToolStripMenuItem_Click);
            // 
            // _HelpAboutMenuItem
            // 
            this._HelpAboutMenuItem.Image = global::VELVATEC.ZENMEDOR.Properties.Resources.information;
            this._HelpAboutMenuItem.Name = "_HelpAboutMenuItem";
            this._HelpAboutMenuItem.Size = new System.Drawing.Size(267, 22);
            this._HelpAboutMenuItem.Text = "&About...";
            this._HelpAboutMenuItem.Click += new System.EventHandler(this._HelpAboutMenuItem_Click);
            // 
            // _SystemInfoMenuItem
            // 
            this._SystemInfoMenuItem.Image = global::VELVATEC.ZENMEDOR.Properties.Resources.information;
            this._SystemInfoMenuItem.Name = "_SystemInfoMenuItem";
            this._SystemInfoMenuItem.Size = new System.Drawing.Size(267, 22);
            this._SystemInfoMenuItem.Text = "System Information...";
            this._SystemInfoMenuItem.Click += new System.EventHandler(this._SystemInfoMenuItem_Click);
            // 
            // toolStripSeparator8
            // 
            this.toolStripSeparator8.Name = "toolStripSeparator8";
            this.toolStripSeparator8.Size = new System.Drawing.Size(264, 6);
            // 
            // _HelpCheckForUpdatesMenuItem
            // 
            this._HelpCheckForUpdatesMenuItem.Image = global::VELVATEC.ZENMEDOR.Properties.Resources.download;
            this._HelpCheckForUpdatesMenuItem.Name = "_HelpCheckForUpdatesMenuItem";
            this._HelpCheckForUpdatesMenuItem.Size = new System.Drawing.Size(267, 22);
            this._HelpCheckForUpdatesMenuItem.Text = "&Check for Program Updates...";
            this._HelpCheckForUpdatesMenuItem.ToolTipText = "Checks for updates to the ZENMEDOR program.";
            this._HelpCheckForUpdatesMenuItem.Click += new System.EventHandler(this._HelpCheckForUpdatesMenuItem_Click);
            // 
            // _HelpCheckForLookupUpdatesMenuItem
            // 
            this._HelpCheckForLookupUpdatesMenuItem.Image = global::VELVATEC.ZENMEDOR.Properties.Resources.download;
            this._HelpCheckForLookupUpdatesMenuItem.Name = "_HelpCheckForLookupUpdatesMenuItem";
            this._HelpCheckForLookupUpdatesMenuItem.Size = new System.Drawing.Size(267, 22);
            this._HelpCheckForLookupUpdatesMenuItem.Text = "Check for Lookup Data Updates...";
            this._HelpCheckForLookupUpdatesMenuItem.ToolTipText = "Checks for updates to Pay Items, Average Unit Prices, etc.";
            this._HelpCheckForLookupUpdatesMenuItem.Click += new System.EventHandler(this._ToolsCheckForLookupUpdatesMenuItem_Click);
            // 
            // _HelpCheckForBidLetDataMenuItem
            // 
            this._HelpCheckForBidLetDataMenuItem.Image = global::VELVATEC.ZENMEDOR.Properties.Resources.download;
            this._HelpCheckForBidLetDataMenuItem.Name = "_HelpCheckForBidLetDataMenuItem";
            this._HelpCheckForBidLetDataMenuItem.Size = new System.Drawing.Size(267, 22);
            this._HelpCheckForBidLetDataMenuItem.Text = "Check for Bid Letting Data Updates...";
            this._HelpCheckForBidLetDataMenuItem.ToolTipText = "Checks for updates to JALLETEC Bid Letting Data";
            this._HelpCheckForBidLetDataMenuItem.Visible = false;
            this._HelpCheckForBidLetDataMenuItem.Click += new System.EventHandler(this._ToolsCheckForBidLetDataMenuItem_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(264, 6);
            // 
            // _HelpUpdateHistoryMenuItem
            // 
            this._HelpUpdateHistoryMenuItem.Image = global::VELVATEC.ZENMEDOR.Properties.Resources.book_open;
            this._HelpUpdateHistoryMenuItem.Name = "_HelpUpdateHistoryMenuItem";
            this._HelpUpdateHistoryMenuItem.Size = new System.Drawing.Size(267, 22);
            this._HelpUpdateHistoryMenuItem.Text = "Update History...";
            this._HelpUpdateHistoryMenuItem.Click += new System.EventHandler(this._HelpUpdateHistoryMenuItem_Click);
            // 
            // toolStripSeparator5
            // 
            this.toolStripSeparator5.Name = "toolStripSeparator5";
            this.toolStripSeparator5.Size = new System.Drawing.Size(264, 6);
            // 
            // _HelpSupportMenuItem
            // 
            this._HelpSupportMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this._HelpSupportApplyHotfixMenuItem,
            this._HelpSupportRebuildIndexesMenuItem});
            this._HelpSupportMenuItem.Name = "_HelpSupportMenuItem";
            this._HelpSupportMenuItem.Size = new System.Drawing.Size(267, 22);
            this._HelpSupportMenuItem.Text = "Support";
            // 
            // _HelpSupportApplyHotfixMenuItem
            // 
            this._HelpSupportApplyHotfixMenuItem.Image = global::VELVATEC.ZENMEDOR.Properties.Resources.database_go;
            this._HelpSupportApplyHotfixMenuItem.Name = "_HelpSupportApplyHotfixMenuItem";
            this._HelpSupportApplyHotfixMenuItem.Size = new System.Drawing.Size(217, 22);
            this._HelpSupportApplyHotfixMenuItem.Text = "Apply Database Hotfix...";
            this._HelpSupportApplyHotfixMenuItem.Click += new System.EventHandler(this._HelpSupportApplyHotfixMenuItem_Click);
            // 
            // _HelpSupportRebuildIndexesMenuItem
            // 
            this._HelpSupportRebuildIndexesMenuItem.Image = global::VELVATEC.ZENMEDOR.Properties.Resources.database_lightning;
            this._HelpSupportRebuildIndexesMenuItem.Name = "_HelpSupportRebuildIndexesMenuItem";
            this._HelpSupportRebuildIndexesMenuItem.Size = new System.Drawing.Size(217, 22);
            this._HelpSupportRebuildIndexesMenuItem.Text = "Rebuild Database Indexes...";
            this._HelpSupportRebuildIndexesMenuItem.Click += new System.EventHandler(this._HelpSupportRebuildIndexesMenuItem_Click);
            // 
            // _ConnectionLabel
            // 
            this._ConnectionLabel.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this._ConnectionLabel.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this._ConnectionLabel.Name = "_ConnectionLabel";
            this._ConnectionLabel.Size = new System.Drawing.Size(255, 20);
            this._ConnectionLabel.Text = "Connected to [database] on [server] as [user]";
            this._ConnectionLabel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this._ConnectionLabel.ToolTipText = "Click to view System Information";
            this._ConnectionLabel.Click += new System.EventHandler(this._ConnectionLabel_Click);
            // 
            // _DockPanel
            // 
            this._DockPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this._DockPanel.DockBackColor = System.Drawing.SystemColors.Control;
            this._DockPanel.Location = new System.Drawing.Point(3, 93);
            this._DockPanel.Name = "_DockPanel";
            this._DockPanel.ShowDocumentIcon = true;
            this._DockPanel.Size = new System.Drawing.Size(1007, 551);
            this._DockPanel.TabIndex = 2;
            this._DockPanel.ContentAdded += new System.EventHandler<WeifenLuo.WinFormsUI.Docking.DockContentEventArgs>(this._DockPanel_ContentAdded);
            this._DockPanel.ContentRemoved += new System.EventHandler<WeifenLuo.WinFormsUI.Docking.DockContentEventArgs>(this._DockPanel_ContentRemoved);
            // 
            // _BalloonKnotTips
            // 
            this._BalloonKnotTips.Font = new System.Drawing.Font("Tahoma", 8F);
            this._BalloonKnotTips.RightToLeft = System.Windows.Forms.RightToLeft.Inherit;
            // 
            // _StatusStripUpdate
            // 
            this._StatusStripUpdate.Dock = System.Windows.Forms.DockStyle.Top;
            this._StatusStripUpdate.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this._StatusUpdateLabel,
            this._UpdateStatusCloseButton});
            this._StatusStripUpdate.Location = new System.Drawing.Point(0, 24);
            this._StatusStripUpdate.Name = "_StatusStripUpdate";
            this._StatusStripUpdate.Size = new System.Drawing.Size(1013, 22);
            this._StatusStripUpdate.SizingGrip = false;
            this._StatusStripUpdate.TabIndex = 3;
            // 
            // _StatusUpdateLabel
            // 
            this._StatusUpdateLabel.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this._StatusUpdateLabel.Font = new System.Drawing.Font("Segoe UI", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._StatusUpdateLabel.IsLink = true;
            this._StatusUpdateLabel.Name = "_StatusUpdateLabel";
            this._StatusUpdateLabel.Size = new System.Drawing.Size(975, 17);
            this._StatusUpdateLabel.Spring = true;
            this._StatusUpdateLabel.Text = "An update to ZENMEDOR is available. Click to view.";
            this._StatusUpdateLabel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this._StatusUpdateLabel.ToolTipText = "Click to view the update.";
            this._StatusUpdateLabel.Click += new System.EventHandler(this._StatusUpdateLabel_Click);
            // 
            // _UpdateStatusCloseButton
            // 
            this._UpdateStatusCloseButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this._UpdateStatusCloseButton.Image = global::VELVATEC.ZENMEDOR.Properties.Resources.cancel;
            this._UpdateStatusCloseButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this._UpdateStatusCloseButton.Name = "_UpdateStatusCloseButton";
            this._UpdateStatusCloseButton.Size = new System.Drawing.Size(23, 20);
            this._UpdateStatusCloseButton.Click += new System.EventHandler(this._UpdateStatusCloseButton_Click);
            // 
            // _StatusStripBackup
            // 
            this._StatusStripBackup.Dock = System.Windows.Forms.DockStyle.Top;
            this._StatusStripBackup.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this._BackupLabel,
            this._BackupStatusCloseButton});
            this._StatusStripBackup.Location = new System.Drawing.Point(0, 46);
            this._StatusStripBackup.Name = "_StatusStripBackup";
            this._StatusStripBackup.Size = new System.Drawing.Size(1013, 22);
            this._StatusStripBackup.SizingGrip = false;
            this._StatusStripBackup.TabIndex = 4;
            // 
            // _BackupLabel
            // 
            this._BackupLabel.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this._BackupLabel.Font = new System.Drawing.Font("Segoe UI", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._BackupLabel.IsLink = true;
            this._BackupLabel.Name = "_BackupLabel";
            this._BackupLabel.Size = new System.Drawing.Size(975, 17);
            this._BackupLabel.Spring = true;
            this._BackupLabel.Text = "You haven't done a backup in n days. Click to open the Online Backup Form";
            this._BackupLabel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this._BackupLabel.ToolTipText = "Click to view the update.";
            this._BackupLabel.Click += new System.EventHandler(this._BackupLabel_Click);
            // 
            // _BackupStatusCloseButton
            // 
            this._BackupStatusCloseButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this._BackupStatusCloseButton.Image = global::VELVATEC.ZENMEDOR.Properties.Resources.cancel;
            this._BackupStatusCloseButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this._BackupStatusCloseButton.Name = "_BackupStatusCloseButton";
            this._BackupStatusCloseButton.Size = new System.Drawing.Size(23, 20);
            this._BackupStatusCloseButton.Click += new System.EventHandler(this._BackupStatusCloseButton_Click);
            // 
            // _TableLayoutPanel
            // 
            this._TableLayoutPanel.ColumnCount = 1;
            this._TableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this._TableLayoutPanel.Controls.Add(this._MenuStrip, 0, 0);
            this._TableLayoutPanel.Controls.Add(this._StatusStripLookupUpdates, 0, 3);
            this._TableLayoutPanel.Controls.Add(this._StatusStripUpdate, 0, 1);
            this._TableLayoutPanel.Controls.Add(this._StatusStripBackup, 0, 3);
            this._TableLayoutPanel.Controls.Add(this._DockPanel, 0, 4);
            this._TableLayoutPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this._TableLayoutPanel.Location = new System.Drawing.Point(0, 0);
            this._TableLayoutPanel.Name = "_TableLayoutPanel";
            this._TableLayoutPanel.RowCount = 5;
            this._TableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this._TableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this._TableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this._TableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this._TableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this._TableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this._TableLayoutPanel.Size = new System.Drawing.Size(1013, 647);
            this._TableLayoutPanel.TabIndex = 5;
            // 
            // _StatusStripLookupUpdates
            // 
            this._StatusStripLookupUpdates.Dock = System.Windows.Forms.DockStyle.Top;
            this._StatusStripLookupUpdates.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this._StatusLookupLabel,
            this._LookupStatusCloseButton});
            this._StatusStripLookupUpdates.Location = new System.Drawing.Point(0, 68);
            this._StatusStripLookupUpdates.Name = "_StatusStripLookupUpdates";
            this._StatusStripLookupUpdates.Size = new System.Drawing.Size(1013, 22);
            this._StatusStripLookupUpdates.SizingGrip = false;
            this._StatusStripLookupUpdates.TabIndex = 5;
            // 
            // _StatusLookupLabel
            // 
            this._StatusLookupLabel.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this._StatusLookupLabel.Font = new System.Drawing.Font("Segoe UI", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._StatusLookupLabel.IsLink = true;
            this._StatusLookupLabel.Name = "_StatusLookupLabel";
            this._StatusLookupLabel.Size = new System.Drawing.Size(975, 17);
            this._StatusLookupLabel.Spring = true;
            this._StatusLookupLabel.Text = "An update to ZENMEDOR lookups (Pay Items, AUP, etc.) is available. Click to view.";
            this._StatusLookupLabel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this._StatusLookupLabel.ToolTipText = "Click to view the update.";
            this._StatusLookupLabel.Click += new System.EventHandler(this._StatusLookupLabel_Click);
            // 
            // _LookupStatusCloseButton
            // 
            this._LookupStatusCloseButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this._LookupStatusCloseButton.Image = global::VELVATEC.ZENMEDOR.Properties.Resources.cancel;
            this._LookupStatusCloseButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this._LookupStatusCloseButton.Name = "_LookupStatusCloseButton";
            this._LookupStatusCloseButton.Size = new System.Drawing.Size(23, 20);
            this._LookupStatusCloseButton.Click += new System.EventHandler(this._LookupStatusCloseButton_Click);
            // 
            // MainForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1013, 647);
            this.Controls.Add(this._TableLayoutPanel);
            this.Icon = global::VELVATEC.ZENMEDOR.Properties.Resources.ZENMEDOR_desktop_color_icon_notext;
            this.MainMenuStrip = this._MenuStrip;
            this.Name = "MainForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "ZENMEDOR";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.MainForm_FormClosing);
            this.Load += new System.EventHandler(this.MainForm_Load);
            this.Shown += new System.EventHandler(this.MainForm_Shown);
            this._MenuStrip.ResumeLayout(false);
            this._MenuStrip.PerformLayout();
            this._StatusStripUpdate.ResumeLayout(false);
            this._StatusStripUpdate.PerformLayout();
            this._StatusStripBackup.ResumeLayout(false);
            this._StatusStripBackup.PerformLayout();
            this._TableLayoutPanel.ResumeLayout(false);
            this._TableLayoutPanel.PerformLayout();
            this._StatusStripLookupUpdates.ResumeLayout(false);
            this._StatusStripLookupUpdates.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion
    }
}
