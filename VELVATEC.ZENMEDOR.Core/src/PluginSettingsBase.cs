using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using DALRINOR.Common.PCL;
using DALRINOR.DockPanelSuite;

namespace VELVATEC.ZENMEDOR.Core
{
    /// <summary>
    /// The base of a plugin's settings: its window state and most recently used contracts, saved
    /// (binary) to a file named after the plugin in the user's local application data folder.
    /// </summary>
    [Serializable]
    public abstract class PluginSettingsBase : IPluginSettings
    {
        /// <summary>
        /// At most this many contracts are kept in the most recently used list.
        /// </summary>
        public const int MAX_MRU_COUNT = 6;

        private bool _FormStateReset;
        private FormState _PluginFormState;
        private PluginType _PluginType = PluginType.Unspecified;
        private List<MRU> _MostRecentContracts = new List<MRU>();

        [NonSerialized]
        private IMERLPlugin _PluginManager;

        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        [field: NonSerialized]
        public event EventHandler MostRecentContractsChanged;

        /// <summary>
        /// Set when the user resets the plugin's window layout; the next window opened docks as a
        /// document and clears it.
        /// </summary>
        public bool FormStateReset
        {
            get { return _FormStateReset; }
            set { if (_FormStateReset != value) { _FormStateReset = value; OnPropertyChanged("FormStateReset"); } }
        }

        public FormState PluginFormState
        {
            get
            {
                if (_PluginFormState == null)
                    _PluginFormState = new FormState();
                return _PluginFormState;
            }
        }

        public PluginType PluginType
        {
            get { return _PluginType; }
        }

        public IMERLPlugin PluginManager
        {
            get { return _PluginManager; }
        }

        /// <summary>
        /// The most recently used contracts, newest first.
        /// </summary>
        public List<MRU> MostRecentContracts
        {
            get { return _MostRecentContracts; }
        }

        public void AddMRU(MRU mru)
        {
            _MostRecentContracts.Remove(mru);
            _MostRecentContracts.Insert(0, mru);
            while (_MostRecentContracts.Count > MAX_MRU_COUNT)
                _MostRecentContracts.RemoveAt(_MostRecentContracts.Count - 1);
            OnMostRecentContractsChanged();
        }

        public void RemoveMRU(MRU mru)
        {
            if (_MostRecentContracts.Remove(mru))
                OnMostRecentContractsChanged();
        }

        public void Initialize(IMERLPlugin pluginManager, PluginType pluginType)
        {
            _PluginManager = pluginManager;
            _PluginType = pluginType;
        }

        /// <summary>
        /// Saves the settings under the plugin's name.
        /// </summary>
        public void Save()
        {
            if (_PluginManager == null)
                throw new CoreException("Plugin settings must be initialized before they are saved.");
            PortableUtils.SaveSettingsToFile(this, GetFilePath(_PluginManager.Name));
        }

        /// <summary>
        /// The settings saved for the named plugin, or null when none are (or they can not be read).
        /// </summary>
        public static object LoadFromFile(string pluginName)
        {
            try
            {
                return PortableUtils.LoadSavedSettings(GetFilePath(pluginName));
            }
            catch (Exception ex)
            {
                Trace.WriteLine("Swallowed exception (" + ex.GetType().Name + ") loading settings of " + pluginName + ": " + ex.ToString(), typeof(PluginSettingsBase).Name);
                return null;
            }
        }

        private static string GetFilePath(string pluginName)
        {
            return Path.Combine(CoreUtils.LocalAppDataPath, PortableUtils.RemoveInvalidFilePathCharacters(pluginName) + ".settings");
        }

        protected virtual void OnMostRecentContractsChanged()
        {
            if (MostRecentContractsChanged != null) MostRecentContractsChanged(this, EventArgs.Empty);
            OnPropertyChanged("MostRecentContracts");
        }

        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
