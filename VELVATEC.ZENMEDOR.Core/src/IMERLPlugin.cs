/*
 * Defines what a plugin must provide to the host. A plugin raises property-change notifications,
 * can be disposed, and reports its PluginType. It also returns common tasks keyed by
 * CommonTaskType and menu items keyed by MenuType, which the host can place. Initialize takes the
 * ZENMEDOROverseer, and the plugin exposes its current contract, settings and UI context.
 */
using System;
using System.Threading;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using VELVATEC.Common;

namespace VELVATEC.ZENMEDOR.Core
{
    public interface IMERLPlugin : INotifyPropertyChanged, IDisposable
    {
        event MainFormRestartRequestedEventHandler MainFormRestartRequested;
        event PluginFormOpenedEventHandler FormOpened;

        void Close();
        /// <summary>
        /// Each close call takes a CancelEventArgs, so the implementation can set Cancel to refuse
        /// the close.
        /// </summary>
        void CloseAllContracts(CancelEventArgs e);
        void CloseContract(Contract contract, CancelEventArgs e);
        /// <summary>
        /// This overload picks the contract by integer ID instead of by Contract object.
        /// </summary>
        void CloseContract(int contractID, CancelEventArgs e);
        Dictionary<CommonTaskType, List<CommonTask>> GenerateCommonTasks();
        Dictionary<MenuType, List<ToolStripItem>> GenerateMenus();
        PluginType ImplementsPlugin();
        void Initialize(ZENMEDOROverseer zenmedorOverseer);
        bool IsPluginOpen();
        void Show(Contract contract);
        Contract CurrentContract { get; }
        ZENMEDOROverseer ZENMEDOROverseer { get; }
        string Name { get; }
        IPluginSettings Settings { get; }
        /// <summary>
        /// A SynchronizationContext lets callers Post or Send work onto the plugin's UI thread.
        /// </summary>
        SynchronizationContext UIContext { get; }
    }
}
