/*
 * Declares the FormOpened handler delegate, which receives the raising plugin first. It also
 * declares an interface that exposes a DockPanel Suite DockState and a change event.
 */
using System.Windows.Forms;
using WeifenLuo.WinFormsUI.Docking;

namespace VELVATEC.ZENMEDOR.Core
{
    public delegate void PluginFormOpenedEventHandler(IMERLPlugin pluginManager, PluginFormOpenedEventArgs e);

    public interface IPluginDockStateChanged
    {
        PluginType Plugin { get; }
        DockState DockState { get; }

        event System.EventHandler DockStateChanged; 
    }
}
