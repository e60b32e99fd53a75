using System;
using System.Collections.Generic;
using System.Threading;
using System.Diagnostics;
using System.ComponentModel;
using System.Windows.Forms;

using DALRINOR.Common.PCL;
using DALRINOR.ExceptionHandling.WinForms;
using DALRINOR.Entity.Storage.TSQL;
using DALRINOR.Common.Utils;
using DALRINOR.WinForms.Controls;

using VELVATEC.Common.DB;
using VELVATEC.ZENMEDOR.Core.Plugins.Properties;

namespace VELVATEC.ZENMEDOR.Core.Plugins
{
    #region CoreMenusPlugin

    /// <summary>
    /// A plugin that exposes the common dialogs of the application.
    /// </summary>
    public class CoreMenusPlugin : PluginBase
    {
        #region Private Fields

        private CoreMenusPluginSettings _Settings;
        private object _SettingsChanged_LastChangeLock = new object();
        private ThreadStart _SettingsChanged_DelayedEventHandler;
        private DateTime _SettingsChanged_LastChangeTime;

        #endregion Private Fields

        #region Public Properties

        /// <summary>
        /// Gets the name of the plugin that will appear in the title bar, in the open files and in modified files lists.
        /// </summary>
        public override string Name
        {
            get
            {
                return "ZENMEDOR Core Menus";
            }
        }

        /// <summary>
        /// Gets the settings associated with the plugin
        /// </summary>
        public override IPluginSettings Settings
        {
            get { return _Settings; }
        }

        #endregion Public Properties

        #region Command Event Handlers

        private void MenuTaskAddEditUsers_Click(object sender, EventArgs e)
        {
            try
            {
                using (UserListForm frm = new UserListForm())
                {
                    frm.ShowDialog(ZENMEDOROverseer.HostingWindow);
                }
            }
            catch (Exception ex)
            {
                CommonUtils.DisplayException(ex, ZENMEDOROverseer.HostingWindow);
            }
        }

        private void MenuTaskAUPItemList_Click(object sender, EventArgs e)
        {
            try
            {
                using (PayItemAUPLookupForm frm = new PayItemAUPLookupForm(true))
                {
                    frm.ShowDialog(ZENMEDOROverseer.HostingWindow);
                }
            }
            catch (Exception ex)
            {
                CommonUtils.DisplayException(ex, ZENMEDOROverseer.HostingWindow);
            }
        }

        /// <summary>
        /// The backup form is shown only when the connection provider is a SqlDBConnectionInfo; any
        /// other provider gets a warning and nothing is backed up.
        /// </summary>
        private void MenuTaskBackupDatabase_Click(object sender, EventArgs e)
        {
            try
            {
                SqlDBConnectionInfo connInfo = ZENMEDOROverseer.DBConnectionProvider as SqlDBConnectionInfo;
                if (connInfo == null)
                    MessageBox.Show(ZENMEDOROverseer.HostingWindow, "Backup is only available for a SQL Server database at this time.", "Backup Database", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                else
                    CoreDBUtils.ShowBackupForm(connInfo, ZENMEDOROverseer.HostingWindow);
            }
            catch (Exception ex)
            {
                CommonUtils.DisplayException(ex, ZENMEDOROverseer.HostingWindow);
            }
        }

        private void MenuTaskBidLet_Click(object sender, EventArgs e)
        {
            try
            {
                using (VELVATEC.ZENMEDOR.Core.BidLetting.BidLettingDockParentForm frm = new VELVATEC.ZENMEDOR.Core.BidLetting.BidLettingDockParentForm())
                {
                    frm.ShowDialog(ZENMEDOROverseer.HostingWindow);
                }
            }
            catch (Exception ex)
            {
                CommonUtils.DisplayException(ex, ZENMEDOROverseer.HostingWindow);
            }
        }

        private void MenuTaskChangePassword_Click(object sender, EventArgs e)
        {
            try
            {
                using (UserPasswordChangeForm frm = new UserPasswordChangeForm(ZENMEDOROverseer.UserInfo))
                {
                    frm.ShowDialog(ZENMEDOROverseer.HostingWindow);
                }
            }
            catch (Exception ex)
            {
                CommonUtils.DisplayException(ex, ZENMEDOROverseer.HostingWindow);
            }
        }

        private void MenuTaskPayItemCodeList_Click(object sender, EventArgs e)
        {
            try
            {
                using (PayItemAUPLookupForm frm = new PayItemAUPLookupForm())
                {
                    frm.ShowDialog(ZENMEDOROverseer.HostingWindow);
                }
            }
            catch (Exception ex)
            {
                CommonUtils.DisplayException(ex, ZENMEDOROverseer.HostingWindow);
            }
        }

        private void MenuTaskResourceLibrary_Click(object sender, EventArgs e)
        {
            try
            {
                ResourceLibraryForm frm = new ResourceLibraryForm();
                frm.Show(ZENMEDOROverseer.HostingWindow);
            }
            catch (Exception ex)
            {
                CommonUtils.DisplayException(ex, ZENMEDOROverseer.HostingWindow);
            }
        }

        private void MenuTaskResourceLibraryUpdate_Click(object sender, EventArgs e)
        {
            try
            {
                ResourceLibraryLoadForm frm = new ResourceLibraryLoadForm();
                frm.ShowDialog(ZENMEDOROverseer.HostingWindow);
            }
            catch (Exception ex)
            {
                CommonUtils.DisplayException(ex, ZENMEDOROverseer.HostingWindow);
            }
        }

        private void MenuTaskSetScriptVersions_Click(object sender, EventArgs e)
        {
            try
            {
                using (ScriptVersioningForm frm = new ScriptVersioningForm(typeof(CoreDBUtils).Assembly.Location, System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"..\..\..\")))
                {
                    frm.ShowDialog(ZENMEDOROverseer.HostingWindow);
                }
            }
            catch (Exception ex)
            {
                CommonUtils.DisplayException(ex, ZENMEDOROverseer.HostingWindow);
            }
        }

        private void MenuTaskSuppDescCleanup_Click(object sender, EventArgs e)
        {
            try
            {
                using (SupplementalDescriptionCleanupForm frm = new SupplementalDescriptionCleanupForm())
                {
                    frm.ShowDialog(ZENMEDOROverseer.HostingWindow);
                }
            }
            catch (Exception ex)
            {
                CommonUtils.DisplayException(ex, ZENMEDOROverseer.HostingWindow);
            }

        }

        private void MenuTaskUserItemList_Click(object sender, EventArgs e)
        {
            try
            {
                using (UserPayItemForm frm = new UserPayItemForm())
                {
                    frm.ShowDialog(ZENMEDOROverseer.HostingWindow);
                }
            }
            catch (Exception ex)
            {
                CommonUtils.DisplayException(ex, ZENMEDOROverseer.HostingWindow);
            }
        }

        private void MenuTaskVendorList_Click(object sender, EventArgs e)
        {
            try
            {
                VendorListForm.View(ZENMEDOROverseer.HostingWindow);
            }
            catch (Exception ex)
            {
                CommonUtils.DisplayException(ex, ZENMEDOROverseer.HostingWindow);
            }
        }

        #endregion Command Event Handlers

        #region Settings Event Handlers

        /// <summary>
        /// Debounces bursts of settings changes. The first change starts a background wait, and
        /// each later change only moves the last-change time forward, so the wait ends once 750 ms
        /// pass with no further change.
        /// </summary>
        void _Settings_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // A non-null delegate means a wait is already running, so this change only refreshes
            // the timestamp and starts no second wait.
            if (_SettingsChanged_DelayedEventHandler != null)
            {
                //
                // Advance the last change time to now (UTC)
                //
                lock (_SettingsChanged_LastChangeLock)
                {
                    _SettingsChanged_LastChangeTime = DateTime.UtcNow;
                }
            }
            else
            {
                //
                // Create a new delayed event handler to wait for changes made quickly
                // to the settings.
                //
                _SettingsChanged_DelayedEventHandler = new ThreadStart(() =>
                {
                    // The loop polls every 100 ms. For example, with changes at 0 ms and 500 ms,
                    // it exits at the first check 750 ms or more after 500 ms, which is 1300 ms.
                    TimeSpan timeSinceLastChange = TimeSpan.Zero;
                    do
                    {
                        //
                        // Sleep a tenth of a second, then see if it's been more than three-quarters of a second since the last change
                        //
                        System.Threading.Thread.Sleep(100);
                        DateTime lastChangeTime;
                        lock (_SettingsChanged_LastChangeLock)
                        {
                            lastChangeTime = _SettingsChanged_LastChangeTime;
                        }
                        timeSinceLastChange = DateTime.UtcNow.Subtract(lastChangeTime);
                    } while (timeSinceLastChange.TotalMilliseconds < 750);

                    return;
                });

                // Runs on a thread-pool thread when the wait ends. EndInvoke must be called on the
                // same delegate instance that BeginInvoke used, so the field is read before it is
                // cleared below.
                AsyncCallback callback = new AsyncCallback((IAsyncResult ar) =>
                {
                    _SettingsChanged_DelayedEventHandler.EndInvoke(ar);

                    // The plugin may have been disposed during the wait, so the check is repeated
                    // here and again inside the posted callback.
                    if (IsDisposing || IsDisposed)
                        return;

                    // Posting marshals the work onto the UI thread through the captured UIContext.
                    // The posted callback currently only checks disposal and does nothing else.
                    UIContext.Post(new SendOrPostCallback((object state) =>
                    {
                        if (IsDisposing || IsDisposed)
                            return;//Don't bother
                    }), null);

                    // The timestamp is reset before the delegate is cleared so that the next
                    // change starts from a clean state. Clearing the delegate lets the next
                    // PropertyChanged create a fresh wait.
                    _SettingsChanged_LastChangeTime = default(DateTime);
                    _SettingsChanged_DelayedEventHandler = null;//Allow a new instance of this delegate to be generated

                    return;
                });

                // The timestamp must be set before BeginInvoke. Otherwise the first poll could see
                // default(DateTime) and end the wait at once.
                _SettingsChanged_LastChangeTime = DateTime.UtcNow;
                // Delegate BeginInvoke runs the wait on a thread-pool thread, so the UI thread is
                // not blocked by the Sleep calls.
                _SettingsChanged_DelayedEventHandler.BeginInvoke(callback, null);
            }
        }
        #endregion Settings Event Handlers

        #region Public Events
        /// <summary>
        /// Occurs when an analysis details report is requested.
        /// </summary>
        public event AnalysisDetailsReportRequestedEventHandler AnalysisDetailsReportRequested;

        private void OnAnalysisDetailsReportRequested(object sender, AnalysisDetailsReportRequestedEventArgs e)
        {
            AnalysisDetailsReportRequestedEventHandler handler = AnalysisDetailsReportRequested;
            if (handler != null)
                handler(sender, e);
        }
        #endregion Public Events

        #region Public Methods

        /// <summary>
        /// Initializes the settings.
        /// </summary>
        protected override void InitializeSettings()
        {
            //
            // Deserialize the plugin-specific data
            //
            object settings = PluginSettingsBase.LoadFromFile(Name);
            // A null result is treated as no saved settings, and defaults are used instead.
            if (settings == null)
            {
                Trace.WriteLine("Initializing settings to their default state.", typeof(CoreMenusPluginSettings).Name);
                //
                // Create default settings
                //
                _Settings = new CoreMenusPluginSettings();
            }
            else
            {
                Trace.WriteLine("Initializing settings to their saved state.", typeof(CoreMenusPluginSettings).Name);
                // The cast fails with InvalidCastException if the file holds a different settings
                // type.
                _Settings = (CoreMenusPluginSettings)settings;
            }

            //
            // Hook up the settings changed property
            //
            _Settings.PropertyChanged += new PropertyChangedEventHandler(_Settings_PropertyChanged);

            _Settings.Initialize(this, ImplementsPlugin());
        }

        /// <summary>
        /// Closes the plugin.
        /// </summary>
        public override void Close()
        {
        }

        /// <summary>
        /// Closes all contracts.
        /// </summary>
        /// <param name="e"></param>
        public override void CloseAllContracts(CancelEventArgs e)
        {
        }

        public override void CloseContract(Contract contract, CancelEventArgs e)
        {
        }

        public override void CloseContract(int contractID, CancelEventArgs e)
        {
        }

        /// <summary>
        /// Generates a collection of one or more items that are a representative of the content and/or functionality of this plugin. 
        /// </summary>
        /// <returns>A list of common tasks that can be executed for the plugin</returns>
        protected override Dictionary<CommonTaskType, List<CommonTask>> GenerateCommonTasks()
        {
            // Each task list is stored under its CommonTaskType key. Assigning through the indexer
            // replaces any list already stored under the same key instead of throwing.
            var ret = new Dictionary<CommonTaskType, List<CommonTask>>();

            var codesList = new List<CommonTask>();
            codesList.Add(new CommonTask("Pay Item Code List", MenuTaskPayItemCodeList_Click, "Show the Pay Item Code List", Resources.payitemcodes));
            codesList.Add(new CommonTask("Average Unit Price Item List", MenuTaskAUPItemList_Click, "Show the Pay Item Code List--only include items with an Average Unit Price", Resources.AUP));
            codesList.Add(new CommonTask("User Defined Pay Item Codes", MenuTaskUserItemList_Click, "Add/Edit user-defined pay item codes", Resources.UserCodes));
            ret[CommonTaskType.PayItems] = codesList;
            //
            // Create one or more lists of file locations. File location lists are displayed in 
            // the tasks bar of the parent ZENMEDOR form to provide the user with a location in the 
            // file system that contains the file or files related to the plugin. Often these 
            // are locations where the plugin will store & retrieve files automatically.
            //
            var files = new List<CommonTask>();
            files.Add(new CommonTask("Resource Library", MenuTaskResourceLibrary_Click, "Show the Resource Library", Resources.resource_library));
            files.Add(new CommonTask("Backup ZENMEDOR Database", MenuTaskBackupDatabase_Click, "Backup the ZENMEDOR Database", Resources.database_save));
            ret[CommonTaskType.Tools] = files;

            return ret;
        }
        /// <summary>
        /// Generates a list of menus that this plugin will expose to the user. The Name, Message and Visible
        /// properties are ignored in this context.
        /// </summary>
        /// <returns>A list of one or more menus that are provided by this plugin to the core menu parent</returns>
        protected override Dictionary<MenuType, List<ToolStripItem>> GenerateMenus()
        {
            // All items go into the single Tools menu list, in display order. The separators split
            // it into account, pay item, vendor, resource library and backup groups.
            var ret = new Dictionary<MenuType, List<ToolStripItem>>();

            List<ToolStripItem> toolMenus = new List<ToolStripItem>();
            ClonableToolStripMenuItem changePassword = new ClonableToolStripMenuItem("&Change My Password...", Resources.textfield_key, MenuTaskChangePassword_Click);
            ClonableToolStripMenuItem addEditUsers = new ClonableToolStripMenuItem("Add/&Edit ZENMEDOR Users...", Resources.user_edit, MenuTaskAddEditUsers_Click);
            // The Enabled state is read from the current user's IsPowerUser once, when the menus
            // are generated. It does not update if the user changes later.
            addEditUsers.Enabled = this.ZENMEDOROverseer.UserInfo.IsPowerUser;
            // Only a signed-in user has a row whose password can change (an unsaved one would be stored without a name).
            changePassword.Enabled = this.ZENMEDOROverseer.UserInfo.ID != -1;
            toolMenus.Add(changePassword);
            toolMenus.Add(addEditUsers);
            toolMenus.Add(new ToolStripSeparator());

            ClonableToolStripMenuItem payItemListMenu = new ClonableToolStripMenuItem("&Pay Item Code List...", Resources.payitemcodes, MenuTaskPayItemCodeList_Click);
            ClonableToolStripMenuItem aupItemListMenu = new ClonableToolStripMenuItem("&Average Unit Price Item List...", Resources.AUP, MenuTaskAUPItemList_Click);
            ClonableToolStripMenuItem userItemListMenu = new ClonableToolStripMenuItem("&User Defined Pay Item Codes...", Resources.UserCodes, MenuTaskUserItemList_Click);
            ClonableToolStripMenuItem suppDescription = new ClonableToolStripMenuItem("&Supplemental Description Cleanup...", Resources.Wizard, MenuTaskSuppDescCleanup_Click);
            // The sub-items are passed in the order they appear in the submenu, with the
            // separators placed between them.
            ClonableToolStripMenuItem payItemcommands = new ClonableToolStripMenuItem("Pay Items", Resources.payitemcodes, payItemListMenu, aupItemListMenu, new ToolStripSeparator(), userItemListMenu, new ToolStripSeparator(), suppDescription);
            toolMenus.Add(payItemcommands);
            toolMenus.Add(new ToolStripSeparator());

            ClonableToolStripMenuItem vendorListMenu = new ClonableToolStripMenuItem("&Vendor List...", Resources.vendor, MenuTaskVendorList_Click);
            toolMenus.Add(vendorListMenu);
            toolMenus.Add(new ToolStripSeparator());
            //
            // Create one or more lists of utility sub-menus. Utility tasks are generally invoked
            // under the parent menu 'Tools' only when a user needs do something manually.
            //
            var resourceLibrary = new ClonableToolStripMenuItem("&Resource Library...", Resources.resource_library, MenuTaskResourceLibrary_Click);
            toolMenus.Add(resourceLibrary);
            var resourceupdate = new ClonableToolStripMenuItem("Update Resource Library data...", Resources.download, MenuTaskResourceLibraryUpdate_Click);
            toolMenus.Add(resourceupdate);
            toolMenus.Add(new ToolStripSeparator());
            ClonableToolStripMenuItem backupDatabaseMenu = new ClonableToolStripMenuItem("&Backup ZENMEDOR Database...", Resources.database_save, MenuTaskBackupDatabase_Click);
            // This menu item is enabled only for power users. The task-bar backup shortcut created
            // in GenerateCommonTasks has no such check.
            backupDatabaseMenu.Enabled = this.ZENMEDOROverseer.UserInfo.IsPowerUser;
            toolMenus.Add(backupDatabaseMenu);

            ret[MenuType.Tools] = toolMenus;

            List<ToolStripItem> bidUtilityMenus = new List<ToolStripItem>();
            ClonableToolStripMenuItem bidLetMenu = new ClonableToolStripMenuItem("&Bid Letting...", null, MenuTaskBidLet_Click);
            bidUtilityMenus.Add(bidLetMenu);
            ret[MenuType.BidUtility] = bidUtilityMenus;

            return ret;
        }

        /// <summary>
        /// Generates a collection of one or more the plugins implemented interfaces.
        /// </summary>
        /// <returns>Interfaces the plugin provides.</returns>
        public override PluginType ImplementsPlugin()
        {
            return PluginType.None;
        }

        /// <summary>
        /// Gets whether the plugin is open.
        /// </summary>
        /// <returns>True if the plugin is open</returns>
        public override bool IsPluginOpen()
        {
            return false;
        }

        /// <summary>
        /// Displays the open plugin and brings it to the front.
        /// </summary>
        public void Show()
        {
            Show(null);
        }

        /// <summary>
        /// Displays the open plugin and brings it to the front varying the content of the plugin depending on the focused contract.
        /// </summary>
        /// <param name="contract">A ZENMEDOR Contract</param>
        public override void Show(Contract contract)
        {
        }

        #endregion Public Methods
        #region Destructors

        /// <summary>
        /// Disposes the object.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // A second Dispose call returns before taking the lock.
                if (Equals(IsDisposed, true))
                    return;

                // This creates the lock object only if none exists yet, so concurrent callers end
                // up sharing one lock instance.
                Interlocked.CompareExchange(ref _DisposeLock, new object(), null);//If null then set equal to a new object, comparand, or nothing.
                lock (_DisposeLock)
                {
                    // The flag is set before OnDisposing so that a pending debounce callback sees
                    // IsDisposing and skips its work.
                    IsDisposing = true;
                    OnDisposing();

                    if (_Settings != null)
                    {
                        try
                        {
                            // The handler is removed so the settings object no longer holds a
                            // reference to this plugin. Any exception is only traced, so disposal
                            // still reaches base.Dispose.
                            _Settings.PropertyChanged -= _Settings_PropertyChanged;
                        }
                        catch (Exception ex) { Trace.WriteLine("Swallowed exception (" + ex.GetType().Name + ") unhooking settings event handler: " + ex.ToString(), typeof(CoreMenusPlugin).Name); }//Don't let an exception in here cause an exception
                    }
                    _Settings = null;
                }
            } //End if(disposing)

            base.Dispose(disposing);
        }
        #endregion Destructors
    } //End class CoreMenusPlugin
    #endregion CoreMenusPlugin

    #region CoreMenusPluginSettings
    /// <summary>
    /// Contains settings associated with the plugin
    /// </summary>
    [Serializable()]
    public class CoreMenusPluginSettings : PluginSettingsBase
    {

    }
    #endregion CoreMenusPluginSettings
}
