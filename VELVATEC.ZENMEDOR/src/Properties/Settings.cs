namespace VELVATEC.ZENMEDOR.Properties
{
    /// <summary>
    /// The program's user settings (Utils and MainForm read and write them; MainForm saves them on close).
    /// The database defaults point at this machine; a start script or the user changes them per install.
    /// </summary>
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase
    {
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));

        public static Settings Default
        {
            get { return defaultInstance; }
        }

        /// <summary>
        /// Mono's settings provider writes a setting that was not changed in this session as an empty value;
        /// setting each one to its own value first keeps its value (or default) in the saved file.
        /// </summary>
        public override void Save()
        {
            foreach (global::System.Configuration.SettingsProperty property in this.Properties)
            {
                this[property.Name] = this[property.Name];
            }
            base.Save();
        }

        #region Database / User

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("127.0.0.1")]
        public string ZENMEDORServer
        {
            get { return ((string)(this["ZENMEDORServer"])); }
            set { this["ZENMEDORServer"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("ZENMEDOR")]
        public string ZENMEDORDatabase
        {
            get { return ((string)(this["ZENMEDORDatabase"])); }
            set { this["ZENMEDORDatabase"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string ZENMEDORUser
        {
            get { return ((string)(this["ZENMEDORUser"])); }
            set { this["ZENMEDORUser"] = value; }
        }

        /// <summary>
        /// Encrypted with Security.ReversableEncrypt(ZENMEDORUser, password).
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.ComponentModel.Browsable(false)]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string ZENMEDORUserPassword
        {
            get { return ((string)(this["ZENMEDORUserPassword"])); }
            set { this["ZENMEDORUserPassword"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string UserName
        {
            get { return ((string)(this["UserName"])); }
            set { this["UserName"] = value; }
        }

        /// <summary>
        /// Encrypted with Security.ReversableEncrypt(UserName, password).
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.ComponentModel.Browsable(false)]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string UserPassword
        {
            get { return ((string)(this["UserPassword"])); }
            set { this["UserPassword"] = value; }
        }

        #endregion Database / User

        #region Docking / Main Form

        [global::System.Configuration.UserScopedSettingAttribute()]

        [global::System.ComponentModel.Browsable(false)]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string DockPanelStateXML
        {
            get { return ((string)(this["DockPanelStateXML"])); }
            set { this["DockPanelStateXML"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Light")]
        public global::DALRINOR.DockPanelSuite.DockTheme DockPanelTheme
        {
            get { return ((global::DALRINOR.DockPanelSuite.DockTheme)(this["DockPanelTheme"])); }
            set { this["DockPanelTheme"] = value; }
        }

        /// <summary>
        /// Null until first saved (MainForm's constructor then makes one).
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.ComponentModel.Browsable(false)]
        public global::VELVATEC.ZENMEDOR.Core.PluginDocumentStates PluginDocumentStates
        {
            get { return ((global::VELVATEC.ZENMEDOR.Core.PluginDocumentStates)(this["PluginDocumentStates"])); }
            set { this["PluginDocumentStates"] = value; }
        }

        /// <summary>
        /// Null until first saved (MainForm_Load then maximizes the window and makes one).
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.ComponentModel.Browsable(false)]
        public global::DALRINOR.DockPanelSuite.FormState MainFormState
        {
            get { return ((global::DALRINOR.DockPanelSuite.FormState)(this["MainFormState"])); }
            set { this["MainFormState"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]

        [global::System.ComponentModel.Browsable(false)]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool SeenPluginDockingNag
        {
            get { return ((bool)(this["SeenPluginDockingNag"])); }
            set { this["SeenPluginDockingNag"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool PromptToExitZENMEDOR
        {
            get { return ((bool)(this["PromptToExitZENMEDOR"])); }
            set { this["PromptToExitZENMEDOR"] = value; }
        }

        #endregion Docking / Main Form

        #region Cloud / Updates

        /// <summary>
        /// Blob storage for cloud keys and backups; the default is the local storage emulator (Azurite).
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("UseDevelopmentStorage=true")]
        public string AzureConnectionString
        {
            get { return ((string)(this["AzureConnectionString"])); }
            set { this["AzureConnectionString"] = value; }
        }

        /// <summary>
        /// Blob storage the program updates and lookup data updates come from.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("UseDevelopmentStorage=true")]
        public string UpdatesConnString
        {
            get { return ((string)(this["UpdatesConnString"])); }
            set { this["UpdatesConnString"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("updates")]
        public string UpdatesContainer
        {
            get { return ((string)(this["UpdatesContainer"])); }
            set { this["UpdatesContainer"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("lookups")]
        public string LookupsContainer
        {
            get { return ((string)(this["LookupsContainer"])); }
            set { this["LookupsContainer"] = value; }
        }

        /// <summary>
        /// The tab-delimited index of lookup data updates in LookupsContainer.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("LookupUpdates.txt")]
        public string LookupUpdatesFile
        {
            get { return ((string)(this["LookupUpdatesFile"])); }
            set { this["LookupUpdatesFile"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool ShowNeverBackedUpReminder
        {
            get { return ((bool)(this["ShowNeverBackedUpReminder"])); }
            set { this["ShowNeverBackedUpReminder"] = value; }
        }

        /// <summary>
        /// Days after the last online backup before the status bar reminds; 0 turns the reminder off.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("7")]
        public int OnlineBackupReminderDays
        {
            get { return ((int)(this["OnlineBackupReminderDays"])); }
            set { this["OnlineBackupReminderDays"] = value; }
        }

        #endregion Cloud / Updates
    }
}
