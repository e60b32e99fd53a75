namespace C1.Document.Export {
    using System;
    using System.IO;
    using System.Diagnostics;
    using System.ComponentModel;
    using System.Collections.Generic;
    using C1.Zip;

    /// <summary>
    /// The base class for export filters.
    /// </summary>
    public abstract class ExportFilter : IDisposable {
        #region ** fields
        private OutputRange _range = OutputRange.All;
        private DocumentInfo _documentInfo;
        private bool _preview;
        private bool _showOptions;
        private bool _useZipForMultipleFiles;
        private int? _maxPageNumber;
        protected bool m_MultiFile;
        private string _fileName;
        private C1ZipFile _zipFile;
        private Stream _stream;
        private Stream _mainFileStream;
        private C1DocumentSource _controller;
        private C1Document _document;
        private IList<C1Page> _pages;
        private List<string> _outputFiles = new List<string>();
        private C1PageSettings _pageSettings;
        #endregion

        #region ** ctor
        /// <summary>
        /// Initializes a new instance of the <see cref="ExportFilter"/> class.
        /// </summary>
        protected ExportFilter() {
        }
        /// <summary>
        /// Destructor
        /// </summary>
        ~ExportFilter() {
            // When called from the finalizer, disposing is false, so overrides must touch no
            // managed objects on that path.
            Dispose(false);
        }
        #endregion

        /// <summary>
        /// Exports the <see cref="C1Document"/> to the file, stream or other destination as specified by other properties.
        /// </summary>
        /// <param name="context">The export process context.</param>
        protected abstract void InternalExport(IExecutionContext context);

        /// <summary>
        /// Gets a value indicating whether this file export format is always paginated.
        /// </summary>
        /// <remarks>
        /// Paginated format has a fixed page size and does not re-flow content when page size changes.
        /// Typical examples of paginated format are Adobe PDF, XPS, PDF image.
        /// Some formats with optional pagination may return false, for example HTML.
        /// </remarks>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public abstract bool IsPaginated();

        /// <summary>
        /// Fills the options form from the DocumentInfo, Range, Preview and other
        /// properties of this filter.
        /// </summary>
        /// <param name="f">The <see cref="IExportOptionsFormBase"/> to fill.</param>
        protected virtual void CopyPropertiesToOptionsForm(IExportOptionsFormBase f) {
            f.MaxPageNumber = MaxPageNumber;
            // Preview is offered only when it can actually be shown. This is never the case
            // without a file name.
            f.Preview = _preview && CanShowPreview;
            if (_range != null) {
                f.Range = _range;
            }
            if (_documentInfo != null) {
                // The form receives a clone, so edits made in the dialog do not reach this filter
                // unless the dialog is accepted.
                f.DocumentInfo = _documentInfo.Clone();
            }
        }

        /// <summary>
        /// Fills the DocumentInfo, Range, Preview and other
        /// properties of this filter from the options form.
        /// </summary>
        /// <param name="f">The <see cref="IExportOptionsFormBase"/> from which to fill.</param>
        protected virtual void CopyPropertiesFromOptionsForm(IExportOptionsFormBase f) {
            _preview = f.Preview;
            if (f.DocumentInfo != null) {
                if (_documentInfo != null) {
                    // AssignFrom updates the existing instance, so anyone holding a reference to
                    // DocumentInfo sees the accepted values.
                    _documentInfo.AssignFrom(f.DocumentInfo);
                } else {
                    _documentInfo = f.DocumentInfo.Clone();
                }
            }
            // A null range from the form is ignored. The Range setter also rejects null, so _range
            // stays non-null through the public API.
            if (f.Range != null) {
                _range = f.Range;
            }
        }

        // called when the document source changes
        internal virtual void OnDocumentSourceChanged() { }

        #region ** PreviewManager
        private static Dictionary<string, bool> _canShowPreviewMap = new Dictionary<string, bool>();

        /// <summary>
        /// Opens the first output file for preview.
        /// </summary>
        internal void OpenFirstOutputFile() {
            if (OutputFiles.Count > 0) {
                OpenFileInShell(OutputFiles[0]);
            }
        }

        /// <summary>
        /// Gets a value indicating whether this export filter may export into temporary file and show
        /// the result as preview.
        /// </summary>
        public bool CanShowPreview {
            get {
                string fileName = _fileName;
                if (string.IsNullOrEmpty(fileName)) return false;
                // The cache is static and keyed by the provider's default extension, so the first
                // answer for an extension applies to every filter instance and every later file
                // name with that extension. An exception from CanPreviewFile is cached as false
                // instead of being rethrown. An empty file name returns false before the cache is
                // read or filled.
                if (_canShowPreviewMap.ContainsKey(this.ExportProvider.DefaultExtension) == false) {
                    try {
                        bool result = CanPreviewFile(fileName);
                        _canShowPreviewMap.Add(this.ExportProvider.DefaultExtension, result);
                        return result;
                    } catch {
                        _canShowPreviewMap.Add(this.ExportProvider.DefaultExtension, false);
                        return false;
                    }
                } else {
                    return _canShowPreviewMap[this.ExportProvider.DefaultExtension];
                }
            }
        }

        /// <summary>
        /// By default, a preview is assumed to be possible for any file name.
        /// </summary>
        internal virtual bool CanPreviewFile(string fileName) { return true; }
        internal virtual void OpenFileInShell(string fileName) {
            var psi = new ProcessStartInfo();
            psi.FileName = fileName;
            psi.UseShellExecute = true;
            // UseShellExecute opens the file with the application associated with its extension
            // rather than running it as a program.
            Process.Start(psi);
        }
        #endregion

        /// <summary>
        /// Gets main stream.
        /// </summary>
        /// <returns>The <see cref="Stream"/> if set, otherwise a new file stream for <see cref="FileName"/>.</returns>
        protected Stream GetMainStream() {
            // A caller-supplied Stream takes precedence and is returned as is. It is not added to
            // OutputFiles and is not disposed by this class.
            if (Stream != null) {
                return Stream;
            }
            // The main file is added to OutputFiles, so OpenFirstOutputFile previews it.
            // FileShare.Read lets other readers open the file while it is being written.
            _mainFileStream = new FileStream(_fileName, FileMode.Create, FileAccess.ReadWrite, FileShare.Read);
            OutputFiles.Add(_fileName);
            return _mainFileStream;
        }

        /// <summary>
        /// Gets stream for file. Could be the stream, part of the zip file, or a file if UseZipForMultipleFiles is False.
        /// </summary>
        /// <param name="fileName">Name of the file to output.</param>
        /// <returns>Stream that could be written to.</returns>
        protected Stream GetStream(string fileName) {
            // With no file name, all outputs go into a zip archive. With UseZipForMultipleFiles
            // set, every name passed here becomes an entry in one shared archive.
            if (UseZipForMultipleFiles || string.IsNullOrEmpty(_fileName)) {
                // The archive is created on the first call only, over Stream if it is set and
                // otherwise over a new file at FileName. Later calls add entries to that same
                // archive.
                if (_zipFile == null) {
                    if (_stream != null) {
                        _zipFile = new C1ZipFile(_stream, true);
                    } else {
                        OutputFiles.Add(_fileName);
                        _mainFileStream = new FileStream(_fileName, FileMode.Create, FileAccess.Write, FileShare.Read);
                        _zipFile = new C1ZipFile(_mainFileStream, true);
                    }
                }
                return _zipFile.Entries.OpenWriter(fileName, true);
            } else {
                string newFileName;
                if (string.IsNullOrEmpty(_fileName)) {
                    newFileName = fileName;
                } else if (Path.IsPathRooted(fileName)) {
                    newFileName = fileName;
                } else if (String.Compare(Path.GetFileName(_fileName), fileName, true) == 0) {
                    newFileName = _fileName;
                } else {
                    // A relative name is prefixed with the main file's base name and placed in its
                    // folder. For example, FileName "C:\out\report.html" with "img1.png" gives
                    // "C:\out\report_img1.png".
                    newFileName = Path.Combine(Path.GetDirectoryName(_fileName), string.Format("{0}_{1}", Path.GetFileNameWithoutExtension(_fileName), fileName));
                }
                OutputFiles.Add(newFileName);
                // This stream is not tracked by the filter, so CloseOutputStreams never closes it
                // and the caller must dispose it.
                return new FileStream(newFileName, FileMode.Create, FileAccess.Write, FileShare.Read);
            }
        }
        /// <summary>
        /// The archive is closed before the file stream beneath it is disposed, so the archive can
        /// finish writing into that stream first.
        /// </summary>
        internal void CloseOutputStreams() {
            if (_zipFile != null) {
                _zipFile.Close();
                _zipFile = null;
            }
            if (_mainFileStream != null) {
                _mainFileStream.Dispose();
                _mainFileStream = null;
            }
        }

        #region ** internal by assemblies
        /// <summary>
        /// Exports the <see cref="C1Document"/> to the file, stream or other destination as specified by other properties.
        /// </summary>
        /// <param name="context">The export process context.</param>
        /// <remarks>Either <see cref="P:ExportFilter.DocumentSource"/> or <see cref="P:ExportFilter.Document"/> must be set.</remarks>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void Export(IExecutionContext context) {
            // The finally block closes the archive and main file even when InternalExport throws.
            // Files already created stay listed in OutputFiles.
            try {
                InternalExport(context);
            } finally {
                CloseOutputStreams();
            }
        }

        /// <summary>
        /// Gets or sets the maximum number of pages to export.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public int? MaxPageNumber {
            get { return _maxPageNumber; }
            set { _maxPageNumber = value; }
        }

        /// <summary>
        /// Gets or sets a <see cref="C1Document"/> to export. Only used if the <see cref="DocumentSource"/> wasn't set.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public C1Document Document {
            get { return _document; }
            set { _document = value; }
        }

        /// <summary>
        /// Gets or sets the subset of pages to export.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public IList<C1Page> Pages {
            get { return _pages; }
            set { _pages = value; }
        }
        #endregion

        #region ** internal, by friend assemblies
        /// <summary>
        /// Gets or sets a <see cref="C1DocumentSource"/> that manages a <see cref="C1Document"/> to export.
        /// If this property is set, it takes precedence over explicit setting of <see cref="Document"/>
        /// and <see cref="Pages"/> properties.
        /// </summary>
        protected internal C1DocumentSource DocumentSource {
            get { return _controller; }
            set {
                // Assigning the same source again does not raise OnDocumentSourceChanged.
                if (_controller == value) return;
                _controller = value;
                OnDocumentSourceChanged();
            }
        }
        #endregion

        #region ** public

        /// <summary>
        /// When overridden in derived class, determines whether the specified RangeType is supported by the given export filter.
        /// </summary>
        /// <param name="rangeType">Type of the range.</param>
        /// <returns><b>true</b> if the specified Range Type is supported by the EXPORT filter.</returns>
        public virtual bool CanExportRange(OutputRangeType rangeType)
        {
            // The base class accepts only the whole document. Derived filters override this to
            // allow other range types.
            return rangeType == OutputRangeType.All;
        }

        /// <summary>
        /// Releases all the resources used by the <see cref="ExportFilter"/>.
        /// </summary>
        public void Dispose() {
            Dispose(true);
            // After an explicit Dispose, the finalizer is suppressed, so cleanup does not run a
            // second time.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Releases the unmanaged resources used by the <see cref="ExportFilter"/> and optionally releases the managed resources. 
        /// </summary>
        /// <param name="disposing">true <b>Dispose</b> method called explicitly, otherwise it's called from destructor.</param>
        protected virtual void Dispose(bool disposing) {
        }

        /// <summary>
        /// Shows the options dialog.
        /// </summary>
        /// <returns>True if dialog accepted and False otherwise.</returns>
        public virtual bool ShowOptionsDialog() {
            // When the provider cannot show options, this returns false without a dialog, the same
            // result as a cancelled dialog.
            if (ExportProvider.CanShowOptions == false) return false;

            // No default form type is passed here, so OptionsFormClass must be set.
            // Activator.CreateInstance throws ArgumentNullException for a null type.
            using (IExportOptionsFormBase form = CreateForm(this, ExportProvider.OptionsFormClass, null)) {
                CopyPropertiesToOptionsForm(form);
                form.Init();
                if (form.ShowOptionsForm()) {
                    CopyPropertiesFromOptionsForm(form);
                    return true;
                } else {
                    return false;
                }
            }
        }
        #endregion

        #region ** public properties
        /// <summary>
        /// Gets an <see cref="ExportProvider"/> that this export filter class is associated with.
        /// </summary>
        public abstract ExportProvider ExportProvider { get; }

        /// <summary>
        /// Gets or sets a value indicating whether to preview output at the end of export.
        /// </summary>
        public bool Preview { get { return _preview; } set { _preview = value; } }
        /// <summary>
        /// Gets or sets a value indicating whether export must show options dialog if possible.
        /// </summary>
        public bool ShowOptions { get { return _showOptions; } set { _showOptions = value; } }
        /// <summary>
        /// Gets or sets the <see cref="C1PageSettings" />.
        /// </summary>
        public C1PageSettings PageSettings { get { return _pageSettings; } set { _pageSettings = value; } }
        /// <summary>
        /// Gets or sets the name of the file to be output. 
        /// Have to be set.
        /// </summary>
        public string FileName { get { return _fileName; } set { _fileName = value; } }
        /// <summary>
        /// Gets or sets the stream to output into. Have precedence over file name.
        /// </summary>
        public Stream Stream { get { return _stream; } set { _stream = value; } }
        /// <summary>
        /// Gets a value indicating whether this export produces other files besides the main one.
        /// </summary>
        public bool MultiFile { get { return m_MultiFile; } }
        /// <summary>
        /// Gets or sets a value indicating whether to combine multiple output files into one zip file. 
        /// </summary>
        public bool UseZipForMultipleFiles { get { return _useZipForMultipleFiles; } set { _useZipForMultipleFiles = value; } }
        /// <summary>
        /// Gets a <see cref="List&lt;string&gt;"/> of files that output was written to.
        /// </summary>
        public List<string> OutputFiles { get { return _outputFiles; } }

        /// <summary>
        /// Gets or sets a value indicating pages to export.
        /// </summary>
        public OutputRange Range {
            get { return this._range; }
            set {
                if (value == null) {
                    throw new ArgumentException();
                }

                this._range = value;
            }
        }

        /// <summary>
        /// Gets or sets DocumentInfo.
        /// </summary>
        public DocumentInfo DocumentInfo { get { return _documentInfo; } set { _documentInfo = value; } }
        #endregion

        #region ** static CreateForm
        /// <summary>
        /// Creates options form for given exporter.
        /// </summary>
        /// <param name="exporter">The exporter.</param>
        /// <param name="customType">Custom type of the form.</param>
        /// <param name="defaultType">Type of the default form.</param>
        /// <returns>The created options form.</returns>
        public static IExportOptionsFormBase CreateForm(ExportFilter exporter, Type customType, Type defaultType) {
            // The "as" cast yields null for a type that does not implement IExportOptionsFormBase,
            // which leads to the ArgumentException below.
            IExportOptionsFormBase result = Activator.CreateInstance(customType != null ? customType : defaultType) as IExportOptionsFormBase;
            if (result == null) {
                throw new ArgumentException(string.Format("The {0} type doesn't implement the IExportOptionsFormBase interface.", customType));
            } else {
                // Exporter is assigned before OnExporterAssigned runs, so the form can read the
                // exporter in that callback.
                result.Exporter = exporter;
                result.OnExporterAssigned();
                return result;
            }
        }
        #endregion
    }
}
