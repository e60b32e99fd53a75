/*
 * A modal form that backs up one SQL Server database. Opening it fills the server list from saved
 * recent servers and tries to connect to the server and database given at construction. A server
 * choice starts a background connection that fills the database list, and a database choice starts
 * a background fetch of the backup name, description and default file path. A create request
 * rebuilds indexes and runs the backup on a worker thread while the progress bar tracks it. The
 * `_IsBizzy` flag, set through ToggleBusy, locks the inputs and blocks closing until each
 * background step has finished.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using System.Text.RegularExpressions;
using DALRINOR.Common.Extensions;
using DALRINOR.Common.Extensions.PCL;
using DALRINOR.Common.PCL;
using DALRINOR.Common.Utils;
using DALRINOR.Common.WinForms;
using DALRINOR.Entity.Storage.TSQL;
using DALRINOR.Common.DB.PCL;
using DALRINOR.WinForms.Controls;
using System.IO;
using System.ComponentModel;

namespace VELVATEC.Common.DB
{
    public partial class DatabaseBackupForm : DALRINORBaseForm
    {
        /// <summary>
        /// Sentinel entry at the end of the server list. Choosing it opens the server browser
        /// instead of connecting, and every recent-list filter drops it before saving.
        /// </summary>
        public static readonly string BROWSE_FOR_SERVERS = "<Browse for more...>";
        private const string BROWSE_FOR_DATABASES = "<Browse Server for DBs>";

        #region Private Fields
        /// <summary>
        /// Replaced with a fresh instance at the start of every connection attempt. Server and
        /// credentials are filled in on the worker thread, and Database is set from the database
        /// combo.
        /// </summary>
        private SqlDBConnectionInfo _ConnectionInfo;
        private IDBBackupRestorePlugin _DbBackupRestorePlugin;
        /// <summary>
        /// Bound to the server combo. Index 0 is always a blank entry and the last entry is
        /// BROWSE_FOR_SERVERS, so newly browsed servers go in at index 1.
        /// </summary>
        private BindingList<string> _RecentServersList;
        /// <summary>
        /// Set only by the constructor and used once in DBBackupForm_Shown to preselect the
        /// starting server and database.
        /// </summary>
        private string _CurrentDatabaseName;
        private string _CurrentServerName;
        /// <summary>
        /// True once the chosen file is known to exist, either from the folder dialog or from the
        /// device check in _CreateBackupButton_Click. It triggers the overwrite prompt.
        /// </summary>
        private bool _GonnaOverwriteBackup;
        private bool _CloseOnSuccessfulBackup;
        /// <summary>
        /// Set only through ToggleBusy. It cancels closing and makes the server combo handlers
        /// ignore events while background work runs.
        /// </summary>
        private bool _IsBizzy;
        /// <summary>
        /// Per-server last backup folder, keyed by server name. It is reloaded from settings by
        /// ServerBackupFolder, and the browse handler updates it after calling that method.
        /// </summary>
        private Dictionary<string, string> _LastBackupRestorePaths;
        #endregion Private Fields

        #region Constructors
        /// <summary>
        /// All shorter constructors chain to the three-argument one. A null connection means
        /// nothing is preselected, and a null plugin means the default plugin is used.
        /// </summary>
        public DatabaseBackupForm() : this(null, null) { }
        public DatabaseBackupForm(SqlDBConnectionInfo defaultConnection) : this(defaultConnection, null) { }
        public DatabaseBackupForm(IDBBackupRestorePlugin dbBackupRestorePlugin) : this(null, dbBackupRestorePlugin) { }
        public DatabaseBackupForm(SqlDBConnectionInfo defaultConnection, IDBBackupRestorePlugin dbBackupRestorePlugin) : this(defaultConnection, dbBackupRestorePlugin, false) { }

        /// <summary>
        /// InitializeComponent must run first, because the designer wires events and creates the
        /// controls the other members use.
        /// </summary>
        public DatabaseBackupForm(SqlDBConnectionInfo defaultConnection, IDBBackupRestorePlugin dbBackupRestorePlugin, bool closeOnSuccessfulBackup)
        {
            InitializeComponent();

            if (defaultConnection != null)
            {
                _CurrentDatabaseName = defaultConnection.Database;
                _CurrentServerName = defaultConnection.Server;
            }

            if (dbBackupRestorePlugin == null)
            {
                // default plugin
                _DbBackupRestorePlugin = new DBBackupRestorePlugin();
            }
            else
            {
                _DbBackupRestorePlugin = dbBackupRestorePlugin;
            }

            _CloseOnSuccessfulBackup = closeOnSuccessfulBackup;
        }
        #endregion Constructors

        #region Public Properties
        /// <summary>
        /// Returns null both before any connection and when the current connection is not in a
        /// valid state. Otherwise it returns the form's own `_ConnectionInfo` object.
        /// </summary>
        public SqlDBConnectionInfo SelectedConnectionInfo
        {
            get
            {
                if ((_ConnectionInfo != null) && !_ConnectionInfo.IsValidState)
                {
                    return null;
                }
                else
                    return _ConnectionInfo;
            }
        }
        #endregion Public Properties

        #region Control Events

        /// <summary>
        /// Opens the server-side folder/file picker, starting in the remembered folder with the
        /// plugin's default file name. If the chosen folder differs from the starting one, it is
        /// saved per server and pushed to the server's backup folder setting. The string comparison
        /// is case-sensitive, so `D:\Bak` versus `d:\bak` counts as a change.
        /// </summary>
        private void _BackupFileBrowseButton_Click(object sender, EventArgs e)
        {
            if (!_ConnectionInfo.IsValidState)
            {
                MessageBox.Show(this, @"You must select a valid server and database.", "Backup File",
                    MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            try
            {
                
                // Besides returning the folder, this call reloads `_LastBackupRestorePaths`, which
                // the code below reads and updates.
                string initialFolder = ServerBackupFolder(_ConnectionInfo);
                
                using (SqlServerFolderForm betterSaveForm = new SqlServerFolderForm(_ConnectionInfo, initialFolder, this.DefaultBackupFileName(_ConnectionInfo)))
                {
                    var result = betterSaveForm.ShowDialog(this);
                    if (result == DialogResult.Cancel)
                        return;

                    string selectedBackupFilename = betterSaveForm.BackupFilename;
                    string serverBackupFolder = Path.GetDirectoryName(selectedBackupFilename);
                    _BackupFileTextBox.Text = betterSaveForm.BackupFilename;
                    // Remembered so that _CreateBackupButton_Click can ask before overwriting
                    // without querying the server again.
                    _GonnaOverwriteBackup = betterSaveForm.BackupFileExists;

                    if (!serverBackupFolder.Equals(initialFolder))
                    {
                        if (_LastBackupRestorePaths.ContainsKey(_ConnectionInfo.Server))
                        {
                            _LastBackupRestorePaths[_ConnectionInfo.Server] = serverBackupFolder;
                        }
                        else
                        {
                            _LastBackupRestorePaths.Add(_ConnectionInfo.Server, serverBackupFolder);
                        }
                        CommonDBUtils.SaveLastBackupRestorePath(_LastBackupRestorePaths);
                        SMO.SetServerBackupFolder(_ConnectionInfo, serverBackupFolder);
                    }
                }
            }
            finally
            {
                Cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// Explicit connect, for when the server name was typed and focus left the combo;
        /// _ServerComboBox_Leave makes this button visible.
        /// </summary>
        private void _ConnectButton_Click(object sender, EventArgs e)
        {
            try
            {
                if (_ServerComboBox.Text.Trim() == string.Empty)
                {
                    MessageBox.Show(this, @"You must enter or select a server to connect to.", "Connect to Server",
                        MessageBoxButtons.OK, MessageBoxIcon.Error);

                    _ServerComboBox.Focus();
                    return;
                }
                ConnectToServer();
            }
            catch (Exception ex)
            {
                CommonUtils.DisplayException(ex, this);
            }
        }

        /// <summary>
        /// Checks run in order: a valid server/database, then a chosen file, then overwrite
        /// confirmation. With no file chosen, it opens the browser and returns, so the user has to
        /// click again.
        /// </summary>
        private void _CreateBackupButton_Click(object sender, EventArgs e)
        {
            if (!_ConnectionInfo.IsValidState)
            {
                MessageBox.Show(this, @"You must select a valid server and database.", "Can't Create Backup",
                    MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            if (string.IsNullOrEmpty(_BackupFileTextBox.Text))
            {
                MessageBox.Show(this, @"You must select a backup file.", "Can't Create Backup",
                    MessageBoxButtons.OK, MessageBoxIcon.Information);
                _BackupFileBrowseButton_Click(null, EventArgs.Empty);
                return;
            }

            if (!_GonnaOverwriteBackup)
            {
                // Only the file-name part is passed. For example, `D:\Bak\Sales.bak` is checked as
                // `Sales.bak`.
                _GonnaOverwriteBackup = SMO.BackupDeviceExists(_ConnectionInfo, Path.GetFileName(_BackupFileTextBox.Text));
            }

            if (_GonnaOverwriteBackup)
            {
                DialogResult result = MessageBox.Show(this, "Backup file exists. Overwrite?", "Overwrite Backup File",
                    MessageBoxButtons.OKCancel, MessageBoxIcon.Question);
                if (result == DialogResult.Cancel)
                {
                    return;
                }
            }

            CreateBackup();
        }

        /// <summary>
        /// Ignored while a HushHelper scope covers the combo, as it does when ConnectToServer
        /// rebinds it. A null selection sets Database to an empty string before UpdateDBInfo runs.
        /// </summary>
        private void _DatabaseComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (HushHelper.IsKeyHushed(_DatabaseComboBox))
                return;

            try
            {
                string selectedDatabase = string.Empty;
                if (_DatabaseComboBox.SelectedItem != null)
                {
                    selectedDatabase = _DatabaseComboBox.SelectedItem.ToString();
                }
                _ConnectionInfo.Database = selectedDatabase;

                UpdateDBInfo();
            }
            catch (Exception ex)
            {
                CommonUtils.DisplayException(ex, this);
            }
        }

        private void _EditServerListMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                // Create a view (which contains only non-empty items, and wraps the list of recent servers))
                List<string> filtered = _RecentServersList.Where(item => !item.Trim().IsNullOrEmpty() && !item.EqualsIgnoreCase(BROWSE_FOR_SERVERS)).ToList();
                // With no real servers to edit, the dialog is not shown at all.
                if (filtered.Count == 0)
                {
                    return;
                }

                // To avoid "dirty" changes to the list, keep a "dumbed down" table outside of the layer
                // The server list is a sort of tri-state data structure
                // 1. Stuff in the UI (un-persisted changes)
                // 2. Stuff in the global collection
                // 3. Stuff NOT in the global collection
                // Since removing is the only action at this point, make a transient local copy from #2 that we modify in #1, then reset/apply to #2 from it.
                DataTable editableServersList = new DataTable();
                editableServersList.Columns.Add(new DataColumn("Server", typeof(string)));
                editableServersList.Columns.Add(new DataColumn("Keep", typeof(bool)));
                foreach (string server in filtered)
                {
                    DataRow newRow = editableServersList.NewRow();
                    newRow["Server"] = server;
                    newRow["Keep"] = true;
                    editableServersList.Rows.Add(newRow);
                }

                DataTable result = RecentServerDBListForm.EditServersList(editableServersList, this);
                if (result == null)
                {
                    return;
                }

                // Unpersisted stuff
                bool dirtyList = false;
                // Rows left with Keep true are untouched. Each unchecked row is removed from the
                // bound list, which also removes it from the server combo.
                foreach (DataRow row in result.Rows)
                {
                    if (!(bool)row["Keep"])
                    {
                        _RecentServersList.Remove(row["Server"].ToString());
                        dirtyList = true;
                    }
                }
                if (dirtyList)
                {
                    // The view collection "_RecentServersList" is in sync with the in-memory collection GetRecentServersList.
                    // Make one more in-memory copy with only non-empty items
                    // Realistically, the filter would not terminate as empty or BROWSE_FOR_SERVERS, but this way is belt and suspenders
                    List<string> allServers = _RecentServersList.Where(item => !item.Trim().IsNullOrEmpty() && !item.EqualsIgnoreCase(BROWSE_FOR_SERVERS)).ToList();

                    // Persisted
                    allServers.Sort();
                    CommonDBUtils.SaveRecentServersSettings(allServers);
                }
            }
            catch (Exception ex)
            {
                CommonUtils.DisplayException(ex, this);
            }
        }

        /// <summary>
        /// Closing is refused while a connection, info load or backup is running, so the worker
        /// thread never updates a closed form.
        /// </summary>
        private void DatabaseBackupForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            try
            {
                if (_IsBizzy)
                    e.Cancel = true;

            }
            catch (Exception ex)
            {
                CommonUtils.DisplayException(ex, this);
            }
        }

        private void DatabaseBackupForm_Load(object sender, EventArgs e)
        {
            try
            {
                // A form with no parent control is centered on the screen.
                if (Parent == null)
                {
                    CenterToScreen();
                }
                Utilities.ScaleFormControlImages(this);
            }
            catch (Exception ex)
            {
                CommonUtils.DisplayException(ex, this);
            }
        }

        /// <summary>
        /// Controls start disabled, and the list gets its blank head and browse tail before
        /// binding. Binding and setting the text happen under a HushHelper scope, and
        /// SelectedIndexChanged checks that scope, so binding does not start a connection. The
        /// single explicit connect below also passes the preselected database. With no default
        /// connection, the combo shows the blank first entry, which trims to empty, so
        /// ConnectToServer returns with the controls disabled.
        /// </summary>
        private void DBBackupForm_Shown(object sender, EventArgs e)
        {
            ToggleControlsForConnection(false);

            _RecentServersList = new BindingList<string>(GetRecentServersList());
            _RecentServersList.Insert(0, " ");
            _RecentServersList.Add(BROWSE_FOR_SERVERS);

            using (new HushHelper(_ServerComboBox))
            {
                _ServerComboBox.DataSource = _RecentServersList;
                if (!_CurrentServerName.IsNullOrEmpty())
                {
                    _ServerComboBox.Text = _CurrentServerName;
                }
            }

            ConnectToServer(_CurrentDatabaseName);
        }

        private void _ServerComboBox_KeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                // Enter connects at once. Any other key disables the database inputs when the text
                // no longer matches the connected server.
                switch (e.KeyCode)
                {
                    case Keys.Return:
                        {
                            ConnectToServer();
                            break;
                        }

                    default:
                        {

                            // KeyDown runs before the key's character is applied, so this compares
                            // the text as it was before this keystroke.
                            if ((_ConnectionInfo == null) || (_ConnectionInfo.Server != _ServerComboBox.Text))
                            {
                                ToggleControlsForConnection(false);
                            }

                            break;
                        }
                }
            }
            catch (Exception ex)
            {
                CommonUtils.DisplayException(ex, this);
            }
        }

        /// <summary>
        /// Leaving the combo with unconfirmed text shows the Connect button instead of connecting.
        /// Nothing happens during disposal or while busy.
        /// </summary>
        private void _ServerComboBox_Leave(object sender, EventArgs e)
        {
            if ((base.Disposing || base.IsDisposed) || (_IsBizzy))
                return;

            if ((_ConnectionInfo == null) || (_ConnectionInfo.Server != _ServerComboBox.Text))
            {
                ToggleControlsForConnection(false);
                _ConnectButton.Visible = true;
            }
        }

        /// <summary>
        /// Picking a list item connects at once. Picking BROWSE_FOR_SERVERS reaches
        /// BrowseForServers through ConnectToServer.
        /// </summary>
        private void _ServerComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                if (HushHelper.IsKeyHushed(_ServerComboBox) || _IsBizzy)
                    return;

                ConnectToServer();
            }
            catch (Exception ex)
            {
                CommonUtils.DisplayException(ex, this);
            }
        }

        #endregion Control Events

        #region Private Methods
        /// <summary>
        /// Raised on the backup worker thread, so the bar is updated through the UI thread. The
        /// value must fall within the bar's Minimum..Maximum range, which is 0..100 unless changed.
        /// </summary>
        private void SMO_BackupProgressChanged(int percentComplete)
        {
            this.DoOnUIThread(delegate
            {
                _BackupProgressBar.Value = percentComplete;
                _BackupProgressBar.Refresh();
            }, false);
        }

        /// <summary>
        /// If the dialog is cancelled, the text becomes the blank entry, and ConnectToServer then
        /// returns early with the controls disabled. A newly found server goes in at index 1, just
        /// after the blank entry; `Contains` is a case-sensitive check.
        /// </summary>
        private void BrowseForServers()
        {
            string selectedServer = " ";
            using (BrowseForServersForm browseForSQLServersForm = new BrowseForServersForm())
            {
                if (browseForSQLServersForm.ShowDialog(this) == DialogResult.OK)
                {
                    selectedServer = browseForSQLServersForm.SelectedServer;
                    if (!_RecentServersList.Contains(selectedServer))
                    {
                        _RecentServersList.Insert(1, selectedServer);
                    }
                }
            }

            using (new HushHelper(_ServerComboBox))
            {
                _ServerComboBox.Text = selectedServer;
            }
            ConnectToServer();
        }

        private void ConnectToServer()
        {
            ConnectToServer(string.Empty);
        }

        /// <summary>
        /// Runs the credential lookup on a thread-pool thread through BeginInvoke. `callUI` runs on
        /// that worker after `doIt` ends, lists the databases there, and then binds and enables the
        /// controls on the UI thread. `allGood` and `adminConn` are captured locals that carry
        /// `doIt`'s outcome into `callUI`. An empty database name means no preselection.
        /// </summary>
        private void ConnectToServer(string defaultDBName)
        {
            string server = _ServerComboBox.Text.Trim();
            ToggleControlsForConnection(false);

            if (string.IsNullOrEmpty(server))
            {
                return;
            }

            if (server == BROWSE_FOR_SERVERS)
            {
                BrowseForServers();
                return;
            }

            // Captured here on the UI thread, because the worker thread has no context of its own;
            // it is passed to the credential lookup.
            var syncContext = SynchronizationContext.Current;
            bool allGood = false;
            SqlServerConnectionInfo adminConn = null;

            MethodInvoker doIt = delegate
            {
                try
                {
                    _ConnectionInfo = new SqlDBConnectionInfo();
                    adminConn = SqlServerConnectionInfo.GetAdminCredentials(server, syncContext, true);

                    if (adminConn != null)
                    {
                        _ConnectionInfo.Server = server;
                        _ConnectionInfo.CopyCredentials(adminConn);
                    }
                    else
                    {
                        // A null result, for example a cancelled credential prompt, leaves the
                        // server unset and reports failure to `callUI` without an error.
                        allGood = false;
                        return;
                    }
                    allGood = true;
                }
                catch (Exception ex)
                {
                    this.DoOnUIThread(delegate
                                     {
                                         CommonUtils.DisplayException(ex, this);
                                     }, false);
                }
            };

            AsyncCallback callUI = delegate(IAsyncResult ar)
            {
                try
                {
                    // Completes the asynchronous call. `doIt` catches its own exceptions, so
                    // failures there arrive as `allGood` being false rather than being rethrown
                    // here.
                    doIt.EndInvoke(ar);

                    this.DoOnUIThread(delegate
                    {
                        using (new HushHelper(_DatabaseComboBox))
                        {
                            _DatabaseComboBox.DataSource = null;
                        }

                        _ConnectButton.Visible = false;
                    }, true);

                    if (allGood)
                    {
                        // Runs on the worker thread. The plugin's IsValidDB filters which
                        // databases appear in the list.
                        BindingList<string> databases = adminConn.ListDatabases(_DbBackupRestorePlugin.IsValidDB);

                        this.DoOnUIThread(delegate
                        {
                            using (new HushHelper(_DatabaseComboBox))
                            {
                                _DatabaseComboBox.DataSource = databases;

                                if (!string.IsNullOrEmpty(defaultDBName))
                                {
                                    // FindStringExact returns -1 when the name is absent, which
                                    // leaves no database selected.
                                    _DatabaseComboBox.SelectedIndex = _DatabaseComboBox.FindStringExact(defaultDBName);
                                }
                            }

                            ToggleBusy(false);
                            ToggleControlsForConnection(true);

                            // Set after binding because the hushed rebinding skipped
                            // _DatabaseComboBox_SelectedIndexChanged, which normally sets Database
                            // and calls UpdateDBInfo.
                            _ConnectionInfo.Database = _DatabaseComboBox.SelectedItem.ToSafeString();
                            UpdateDBInfo();
                        }, true);
                    }
                    else
                    {
                        this.DoOnUIThread(delegate
                        {
                            ToggleBusy(false);
                            ToggleControlsForConnection(false);
                        }, true);
                    }
                }
                catch (Exception ex)
                {
                    this.DoOnUIThread(delegate
                    {
                        ToggleBusy(false);
                        ToggleControlsForConnection(false);
                        CommonUtils.DisplayException(ex, this);
                    }, true);
                }
            };

            _ProgressSpinner.Text = "Testing Server Connection...";
            ToggleBusy(true);
            doIt.BeginInvoke(callUI, null);
        }

        /// <summary>
        /// Runs the index rebuild and the backup on a worker thread, then restores the UI and, on
        /// success, moves the server to the head of the saved recent list. It either closes with OK
        /// or shows a message, depending on the constructor flag. Errors are shown from within
        /// `doIt`, so `success` stays false and the form remains open.
        /// </summary>
        private void CreateBackup()
        {
            var success = false;
            MethodInvoker doIt = delegate
            {
                this.DoOnUIThread(delegate
                {
                    _ProgressSpinner.Text = "Backing up database...";
                    _ProgressSpinner.Refresh();
                    _BackupProgressBar.Value = 0;
                    _BackupProgressBar.Visible = true;
                }, true);

                try
                {
                    // First, rebuild database indexes:
                    SqlDBConnectionInfo dbConnInfo = new SqlDBConnectionInfo(_ConnectionInfo, _ConnectionInfo.Database);
                    // A separate connection object bound to the selected database is used for the
                    // rebuild. The backup call that follows uses `_ConnectionInfo` itself.
                    CommonDBUtils.RebuildDatabaseIndexes(dbConnInfo, this);

                    // Now database backup:
                    SMO.BackupProgressChanged += new SMO.BackupProgress(SMO_BackupProgressChanged);
                    SMO.BackupDatabase(_ConnectionInfo, _ConnectionInfo.Database, _BackupFileTextBox.Text, _NameTextBox.Text, _DescriptionTextBox.Text);
                    // This removal runs only when the backup returned normally. The one in
                    // `callUI` covers the path where the backup threw, so the handler does not
                    // stay attached between backups.
                    SMO.BackupProgressChanged -= new SMO.BackupProgress(SMO_BackupProgressChanged);
                    success = true;
                }
                catch (Exception ex)
                {
                    this.DoOnUIThread(delegate
                    {
                        CommonUtils.DisplayException(ex, this);
                    }, false);
                }
            };

            AsyncCallback callUI = delegate(IAsyncResult ar)
            {
                SMO.BackupProgressChanged -= new SMO.BackupProgress(SMO_BackupProgressChanged);
                this.DoOnUIThread(delegate
                {
                    ToggleBusy(false);
                    _BackupProgressBar.Visible = false;
                    if (success)
                    {
                        UpdateRecentServersList(_ConnectionInfo.Server);
                        if (_CloseOnSuccessfulBackup)
                        {
                            this.DialogResult = DialogResult.OK;
                            Close();
                        }
                        else
                        {
                            MessageBox.Show(this, @"Backup successfully created.", "Create Backup",
                            MessageBoxButtons.OK, MessageBoxIcon.Information);
                        }
                    }
                }, true);
            };

            ToggleBusy(true);
            doIt.BeginInvoke(callUI, null);
        }

        /// <summary>
        /// Builds the suggested file name from the plugin's name. Runs of invalid file-name
        /// characters become `_`, and so do trailing dots together with any invalid characters
        /// before them. The extension is then replaced with `_&lt;server version&gt;.bak` when the
        /// version is known, and `_DEV.bak` is added in debug mode. For example, `Sales:Q1.bak`
        /// becomes `Sales_Q1.bak`, then `Sales_Q1_&lt;version&gt;.bak`. A result that trims to
        /// empty is returned with no suffix added.
        /// </summary>
        private string DefaultBackupFileName(SqlDBConnectionInfo connectionInfo)
        {
            // Strip invalid filename chars
            string defaultBakFilename = _DbBackupRestorePlugin.DefaultBackupFilename(connectionInfo);
            string invalidChars = Regex.Escape(new string(Path.GetInvalidFileNameChars()));
            string r = string.Format("([{0}]*\\.+$)|([{0}]+)", invalidChars);
            string stripped = Regex.Replace(defaultBakFilename, r, "_");
            if (!stripped.Trim().IsNullOrEmpty())
            {
                SqlServerVersion version = SMO.GetServerVersion(connectionInfo);
                if (version != SqlServerVersion.Unknown)
                {
                    stripped = Path.GetFileNameWithoutExtension(stripped) + "_" + version + ".bak";
                }

                if (false || DALRINOR.Common.Extensions.MiscExtensions.InDebugMode())
                {
                    stripped = Path.GetFileNameWithoutExtension(stripped) + "_DEV.bak";
                }
            }

            return stripped;
        }

        private List<string> GetRecentServersList()
        {
            List<string> recentServersList = CommonDBUtils.GetRecentServersList();
            return recentServersList.Where(item => !item.Trim().IsNullOrEmpty() && !item.EqualsIgnoreCase(BROWSE_FOR_SERVERS)).ToList();
        }

        /// <summary>
        /// Returns empty for a server with no name or with no saved entry. A saved entry whose
        /// folder is empty is filled from the server's own backup folder setting, and a failure
        /// there still yields empty.
        /// </summary>
        private string ServerBackupFolder(SqlDBConnectionInfo connectionInfo)
        {
            if (connectionInfo.Server.IsNullOrEmpty())
            {
                return string.Empty;
            }

            _LastBackupRestorePaths = CommonDBUtils.GetLastBackupRestorePath();
            string serverBackupFolder = string.Empty;
            if (_LastBackupRestorePaths.ContainsKey(connectionInfo.Server))
            {
                serverBackupFolder = _LastBackupRestorePaths[connectionInfo.Server];
                if (string.IsNullOrEmpty(serverBackupFolder))
                {
                    try
                    {
                        serverBackupFolder = SMO.GetServerBackupFolder(connectionInfo);
                    }
                    catch (Exception) { }
                }
            }
            return serverBackupFolder;
        }

        /// <summary>
        /// Always applied on the UI thread. It sets the flag read by FormClosing and the server
        /// combo handlers, locks every input, switches the cursor, and shows the spinner only while
        /// busy. The spinner text is cleared when idle, so callers set it just before going busy.
        /// </summary>
        private void ToggleBusy(bool busy)
        {
            this.DoOnUIThread(delegate
            {
                _IsBizzy = busy;
                _ServerComboBox.Enabled = (!busy);
                _ConnectButton.Enabled = (!busy);
                _DatabaseComboBox.Enabled = (!busy);
                _NameTextBox.Enabled = (!busy);
                _DescriptionTextBox.Enabled = (!busy);
                _BackupFileBrowseButton.Enabled = (!busy);
                _CreateBackupButton.Enabled = (!busy);

                Cursor = (busy) ? Cursors.WaitCursor : Cursors.Default;

                if (!busy)
                {
                    _ProgressSpinner.Text = string.Empty;
                }
                _ProgressSpinner.Visible = busy;
            }, true);
        }

        /// <summary>
        /// Leaves the server combo and Connect button alone so a new server can still be entered.
        /// Disconnecting clears name and description but keeps the backup file path.
        /// </summary>
        private void ToggleControlsForConnection(bool connected)
        {
            if (IsDisposed || Disposing )
                return;

            _DatabaseComboBox.Enabled = connected;
            _NameTextBox.Enabled = connected;
            if (!connected)
            {
                _NameTextBox.Text = string.Empty;
            }
            _DescriptionTextBox.Enabled = connected;
            if (!connected)
            {
                _DescriptionTextBox.Text = string.Empty;
            }
            _BackupFileBrowseButton.Enabled = connected;
            _CreateBackupButton.Enabled = connected;
        }

        /// <summary>
        /// With no valid connection it clears the name, description and file path and returns.
        /// Otherwise the plugin calls run on a worker thread, and `callUI` fills the fields on the
        /// UI thread and ends the busy state. If no folder is known for the server, the file path
        /// stays empty, so creating a backup first forces the user through the browser.
        /// </summary>
        private void UpdateDBInfo()
        {
            Trace.WriteLine("In UpdateDBInfo", typeof(DatabaseBackupForm).Name);

            if (!_ConnectionInfo.IsValidState)
            {
                _DescriptionTextBox.Text = _BackupFileTextBox.Text = _NameTextBox.Text = string.Empty;
                return;
            }

            string dbDescription = string.Empty;
            string backupName = string.Empty;
            // Set up for a Get call back
            MethodInvoker doIt = delegate
            {
                dbDescription = _DbBackupRestorePlugin.DatabaseDescription(_ConnectionInfo);
                backupName = _DbBackupRestorePlugin.BackupName(_ConnectionInfo);
            };

            // callback for description
            AsyncCallback callUI = delegate(IAsyncResult ar)
            {
                this.DoOnUIThread(delegate
                {
                    _DescriptionTextBox.Text = dbDescription;
                    string serverBackupFolder = ServerBackupFolder(_ConnectionInfo);
                    if (!string.IsNullOrEmpty(serverBackupFolder))
                    {
                        string backupFileName = this.DefaultBackupFileName(_ConnectionInfo);
                        _BackupFileTextBox.Text = Path.Combine(serverBackupFolder, backupFileName);
                        _NameTextBox.Text = backupName;
                    }
                    else
                    {
                        _BackupFileTextBox.Text = string.Empty;
                        _NameTextBox.Text = backupName;
                    }

                    ToggleBusy(false);
                }, true);
            };

            _ProgressSpinner.Text = "Loading Database Info...";
            ToggleBusy(true);
            doIt.BeginInvoke(callUI, null);
        }

        /// <summary>
        /// Reloads the saved list, drops the exact name plus at most one further entry differing
        /// only in case, puts the server first, and saves. For example, saved `[beta, Alpha]` with
        /// server `alpha` sorts to `[Alpha, beta]`, removes `Alpha` as a case-insensitive match,
        /// and saves `[alpha, beta]`.
        /// </summary>
        private void UpdateRecentServersList(string serverName)
        {
            List<string> recentServersList = GetRecentServersList();
            List<string> filtered = recentServersList.Where(item => !item.Trim().IsNullOrEmpty() && !item.EqualsIgnoreCase(BROWSE_FOR_SERVERS)).ToList();
            filtered.Sort();
            filtered.Remove(serverName);
            string okToRemove = filtered.Where(s => s.ToLower() == serverName.ToLower()).FirstOrDefault();
            if (!okToRemove.IsNullOrEmpty())
            {
                filtered.Remove(okToRemove);
            }
            filtered.Insert(0, serverName);

            CommonDBUtils.SaveRecentServersSettings(filtered);
        }
        #endregion Private Methods
    }
}
