using System;
using System.Windows.Forms;

namespace VELVATEC.ZENMEDOR.Core
{
    /// <summary>
    /// A plugin opened a window for the main window to show: docked in its dock panel when
    /// IsDockable (the window is then a DockContent), else as an owned window.
    /// </summary>
    public class PluginFormOpenedEventArgs : EventArgs
    {
        public PluginFormOpenedEventArgs(Form pluginForm, bool isDockable)
        {
            this.pluginForm = pluginForm;
            IsDockable = isDockable;
        }

        public Form pluginForm { get; private set; }

        public bool IsDockable { get; private set; }
    }
}
