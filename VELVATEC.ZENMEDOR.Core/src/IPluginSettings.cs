/*
 * Describes per-plugin settings that notify when properties change. Initialize takes the owning
 * IMERLPlugin and its PluginType, and FormStateReset is the only writable property.
 */
using System.ComponentModel;
using DALRINOR.DockPanelSuite;
using VELVATEC.Common;

namespace VELVATEC.ZENMEDOR.Core
{
    public interface IPluginSettings : INotifyPropertyChanged
    {
        bool FormStateReset { get; set; }
        FormState PluginFormState { get; }
        PluginType PluginType { get; }
        IMERLPlugin PluginManager { get; }

        void Save();
        void Initialize(IMERLPlugin pluginManager, PluginType pluginType);
    }
}
