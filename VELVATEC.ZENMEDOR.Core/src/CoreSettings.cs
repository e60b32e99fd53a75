using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using DALRINOR.Common.PCL;
using DALRINOR.DockPanelSuite;
using VELVATEC.ZENMEDOR.Core.BidLetting;

namespace VELVATEC.ZENMEDOR.Core
{
    /// <summary>
    /// The core's user settings: window states and the last choices of its forms. Load reads them
    /// from the user's local application data folder; Dispose writes them back.
    /// </summary>
    [Serializable]
    public class CoreSettings : IDisposable
    {
        private const string FILE_NAME = "CoreSettings.bin";

        [NonSerialized]
        private bool _Disposed;

        public CoreSettings()
        {
            BidLettingDockParentFormSettings = new BidLettingDockParentFormSettings();
            ExportToTextFormSettings = new ExportToTextFormSettings();
            ContractSummaryFormState = new FormState();
            ZENMEDORUserPasswords = new List<string>();
        }

        public BidLettingDockParentFormSettings BidLettingDockParentFormSettings { get; set; }

        public ExportToTextFormSettings ExportToTextFormSettings { get; set; }

        public FormState ContractSummaryFormState { get; set; }

        public string LastBulkImportPath { get; set; }

        public string ProjectEngineer { get; set; }

        /// <summary>
        /// Encrypted passwords of the program's SQL login that worked before.
        /// </summary>
        public List<string> ZENMEDORUserPasswords { get; set; }

        private static string FilePath
        {
            get { return Path.Combine(CoreUtils.LocalAppDataPath, FILE_NAME); }
        }

        /// <summary>
        /// The saved settings, or new ones when none are saved (or they cannot be read).
        /// </summary>
        public static CoreSettings Load()
        {
            CoreSettings settings = null;
            try
            {
                settings = PortableUtils.LoadSavedSettings(FilePath) as CoreSettings;
            }
            catch (Exception ex)
            {
                Trace.WriteLine("Swallowed exception (" + ex.GetType().Name + ") loading CoreSettings: " + ex.ToString(), typeof(CoreSettings).Name);
            }
            return settings ?? new CoreSettings();
        }

        public void Save()
        {
            PortableUtils.SaveSettingsToFile(this, FilePath);
        }

        /// <summary>
        /// Saves the settings; later calls do nothing.
        /// </summary>
        public void Dispose()
        {
            if (_Disposed)
                return;
            _Disposed = true;
            Save();
        }
    }

    /// <summary>
    /// The bid letting window's last filter, year and month, and its window state.
    /// </summary>
    [Serializable]
    public class BidLettingDockParentFormSettings
    {
        private FormState _LastFormState;

        public List<FilterCriteria> CriteriaList { get; set; }

        public string Month { get; set; }

        public string Year { get; set; }

        public FormState LastFormState
        {
            get
            {
                if (_LastFormState == null) _LastFormState = new FormState();
                return _LastFormState;
            }
            set { _LastFormState = value; }
        }
    }

    /// <summary>
    /// The export-to-text window's delimiter, header choice, folder and window state.
    /// </summary>
    [Serializable]
    public class ExportToTextFormSettings : INotifyPropertyChanged
    {
        private int _DelimiterIndex;
        private bool _IncludeColumnHeader = true;
        private string _LastExportPath;
        private FormState _LastFormState;

        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        public int DelimiterIndex
        {
            get { return _DelimiterIndex; }
            set { if (_DelimiterIndex != value) { _DelimiterIndex = value; OnPropertyChanged("DelimiterIndex"); } }
        }

        public bool IncludeColumnHeader
        {
            get { return _IncludeColumnHeader; }
            set { if (_IncludeColumnHeader != value) { _IncludeColumnHeader = value; OnPropertyChanged("IncludeColumnHeader"); } }
        }

        public string LastExportPath
        {
            get { return _LastExportPath; }
            set { if (_LastExportPath != value) { _LastExportPath = value; OnPropertyChanged("LastExportPath"); } }
        }

        public FormState LastFormState
        {
            get
            {
                if (_LastFormState == null) _LastFormState = new FormState();
                return _LastFormState;
            }
            set { _LastFormState = value; }
        }

        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
