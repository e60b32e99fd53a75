using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using DALRINOR.WinForms.Controls;
using VELVATEC.ZENMEDOR.Core.Reports;
using WeifenLuo.WinFormsUI.Docking;

namespace VELVATEC.ZENMEDOR.Core
{
    /// <summary>
    /// The base of the program's plugins: keeps the overseer, the current contract and the
    /// report engine, hands the plugin's windows to the main window (FormOpened), builds the most
    /// recently used contract menu items from the plugin's settings, and the dispose pattern.
    /// </summary>
    public abstract class PluginBase : Component, IMERLPlugin
    {
        /// <summary>
        /// The menu's most recently used items: a heading, then one item per contract.
        /// </summary>
        protected const int MRU_MENU_COUNT = PluginSettingsBase.MAX_MRU_COUNT + 1;

        protected object _DisposeLock;

        private ToolStripSeparator _RecentMenuSeparator;
        private ClonableToolStripMenuItem[] _RecentMenuItems;

        public event MainFormRestartRequestedEventHandler MainFormRestartRequested;

        public event PluginFormOpenedEventHandler FormOpened;

        public event PropertyChangedEventHandler PropertyChanged;

        public event EventHandler Disposing;

        #region Abstract members

        public abstract string Name { get; }

        public abstract IPluginSettings Settings { get; }

        public abstract void CloseAllContracts(CancelEventArgs e);

        public abstract void CloseContract(Contract contract, CancelEventArgs e);

        public abstract void CloseContract(int contractID, CancelEventArgs e);

        public abstract PluginType ImplementsPlugin();

        public abstract bool IsPluginOpen();

        protected abstract Dictionary<CommonTaskType, List<CommonTask>> GenerateCommonTasks();

        protected abstract Dictionary<MenuType, List<ToolStripItem>> GenerateMenus();

        /// <summary>
        /// Loads (or creates) the plugin's settings; Initialize calls it.
        /// </summary>
        protected abstract void InitializeSettings();

        #endregion

        #region Properties

        public ZENMEDOROverseer ZENMEDOROverseer { get; private set; }

        public SynchronizationContext UIContext { get; private set; }

        public Contract CurrentContract { get; protected set; }

        /// <summary>
        /// The engine the plugin's report windows run on.
        /// </summary>
        public ReportEngine ReportEngine { get; protected set; }

        public bool IsDisposed { get; protected set; }

        public bool IsDisposing { get; protected set; }

        /// <summary>
        /// The separator above the most recently used contract items.
        /// </summary>
        protected ToolStripSeparator RecentMenuSeparator
        {
            get
            {
                if (_RecentMenuSeparator == null)
                    _RecentMenuSeparator = new ToolStripSeparator { Visible = false };
                return _RecentMenuSeparator;
            }
        }

        /// <summary>
        /// The most recently used menu items: [0] is the heading (its text and image set by the
        /// plugin), [1..] one contract each with its MRU as Tag (a click runs MenuTaskMRU_Click);
        /// unused items, and the heading of an empty list, are hidden.
        /// </summary>
        protected ClonableToolStripMenuItem[] RecentMenuItems
        {
            get
            {
                if (_RecentMenuItems == null)
                {
                    _RecentMenuItems = new ClonableToolStripMenuItem[MRU_MENU_COUNT];
                    for (int i = 0; i < MRU_MENU_COUNT; i++)
                    {
                        _RecentMenuItems[i] = new ClonableToolStripMenuItem(string.Empty, null, (s, e) => MenuTaskMRU_Click(s, e)) { Visible = false };
                    }
                }
                return _RecentMenuItems;
            }
        }

        #endregion

        #region Public methods

        public virtual void Initialize(ZENMEDOROverseer zenmedorOverseer)
        {
            ZENMEDOROverseer = zenmedorOverseer;
            UIContext = zenmedorOverseer.UIContext ?? SynchronizationContext.Current;
            InitializeSettings();
        }

        public virtual void Close()
        {
        }

        /// <summary>
        /// Makes contract the current one; subclasses then show their window for it.
        /// </summary>
        public virtual void Show(Contract contract)
        {
            CurrentContract = contract;
        }

        Dictionary<CommonTaskType, List<CommonTask>> IMERLPlugin.GenerateCommonTasks()
        {
            return GenerateCommonTasks();
        }

        Dictionary<MenuType, List<ToolStripItem>> IMERLPlugin.GenerateMenus()
        {
            return GenerateMenus();
        }

        #endregion

        #region Protected methods

        /// <summary>
        /// Hands a window of the plugin to the main window: a DockContent docks in its dock panel.
        /// </summary>
        protected void ShowForm(Form form)
        {
            OnFormOpened(new PluginFormOpenedEventArgs(form, form is DockContent));
        }

        /// <summary>
        /// Fills the most recently used items from the settings' list (newest first).
        /// </summary>
        protected void UpdateMRUMenu()
        {
            var settings = Settings as PluginSettingsBase;
            var mrus = settings == null ? new List<MRU>() : settings.MostRecentContracts.ToList();
            for (int i = 1; i < RecentMenuItems.Length; i++)
            {
                var item = RecentMenuItems[i];
                if (i - 1 < mrus.Count)
                {
                    item.Text = string.Format("&{0} {1}", i, mrus[i - 1]);
                    item.Tag = mrus[i - 1];
                    item.Visible = true;
                }
                else
                {
                    item.Tag = null;
                    item.Visible = false;
                }
            }
            RecentMenuItems[0].Enabled = false;
            RecentMenuItems[0].Visible = mrus.Count > 0;
            RecentMenuSeparator.Visible = mrus.Count > 0;
        }

        /// <summary>
        /// Opens a contract of the most recently used list.
        /// </summary>
        protected virtual void OpenRecentContract(string contractNumber)
        {
        }

        /// <summary>
        /// A most recently used item was clicked: opens its contract.
        /// </summary>
        protected virtual void MenuTaskMRU_Click(object sender, EventArgs e)
        {
            var mru = (sender as ToolStripItem)?.Tag as MRU;
            if (mru != null)
                OpenRecentContract(mru.ContractNumber);
        }

        protected virtual void OnFormOpened(PluginFormOpenedEventArgs e)
        {
            if (FormOpened != null) FormOpened(this, e);
        }

        /// <summary>
        /// Asks the main window to restart (fully, or only its plugins).
        /// </summary>
        protected virtual void OnMainFormRestartRequested(bool requiresFullRestart)
        {
            if (MainFormRestartRequested != null) MainFormRestartRequested(requiresFullRestart);
        }

        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        protected virtual void OnDisposing()
        {
            if (Disposing != null) Disposing(this, EventArgs.Empty);
        }

        /// <summary>
        /// Marks the plugin disposed (PluginManager saves its settings before).
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && !IsDisposed)
            {
                IsDisposing = true;
                IsDisposed = true;
                IsDisposing = false;
            }
            base.Dispose(disposing);
        }

        #endregion
    }
}
