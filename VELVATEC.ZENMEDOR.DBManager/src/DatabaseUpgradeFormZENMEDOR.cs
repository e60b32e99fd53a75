/*
 * Lets the user pick a SQL Server, connect with admin credentials, choose one of its databases and
 * raise that database's compatibility level. The server combo is bound to a recent-servers list
 * loaded from a file, with a blank entry first and a browse entry last; choosing the browse entry
 * opens a server browser dialog and then connects. Connecting and upgrading each run as a delegate
 * started with BeginInvoke, and their callbacks return to the UI thread through DoOnUIThread.
 * ToggleBusy locks the inputs during that work, and _IsBizzy blocks closing. The connection info
 * built by ConnectToServer receives the selected database name and is read by the upgrade button.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using DALRINOR.Common.Extensions;
using DALRINOR.Common.Extensions.PCL;
using DALRINOR.Common.PCL;
using DALRINOR.Common.Utils;
using DALRINOR.Common.WinForms;
using DALRINOR.Entity.Storage.TSQL;
using DALRINOR.WinForms.Controls;
using VELVATEC.Common.DB;
using VELVATEC.ZENMEDOR.DBManager.Properties;

namespace VELVATEC.ZENMEDOR.DBManager
{
    public partial class DatabaseUpgradeForm : DALRINORBaseForm
    {
        #region Constants

        /// <summary>
        /// Entry placed at the end of the server list; when the server text equals it,
        /// ConnectToServer opens the browse dialog instead of connecting, and GetRecentServersList
        /// filters it out so it is never read back from disk as a server name.
        /// </summary>
        public static readonly string BROWSE_FOR_SERVERS = "<Browse for more...>";

        #endregion

        #region Private Properties

        private string RecentServersSettingsFile
        {
            get
            {
                // The recent-server file sits in the current user's local application data folder;
                // the path is recomputed on each access.
                return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                    "RecentServers.dat");
            }
        }

        #endregion

        #region Private Member Variables

        /// <summary>
        /// Null until the first connection attempt; the database selection and upgrade handlers
        /// read it, and the key and leave handlers compare its Server with the combo text to tell
        /// whether the shown server is still the connected one.
        /// </summary>
        private SqlDBConnectionInfo _ConnectionInfo = null;
        /// <summary>
        /// Filter handed to ListDatabases to decide which database names appear in the database
        /// combo.
        /// </summary>
        private Predicate<string> _IsValidDB = null;
        /// <summary>
        /// True while a background connect or upgrade runs; written only inside ToggleBusy on the
        /// UI thread, it cancels form closing and suppresses the server combo's leave and selection
        /// handlers.
        /// </summary>
        private bool _IsBizzy = false;
        /// <summary>
        /// Server from the default connection info, copied into the server combo text when the form
        /// is first shown.
        /// </summary>
        private string _CurrentServerName = null;
        /// <summary>
        /// Layout is a blank entry at index 0, the saved servers, then BROWSE_FOR_SERVERS last;
        /// BrowseForServers inserts new picks at index 1 so they sit just below the blank.
        /// </summary>
        private BindingList<string> _RecentServersList;

        #endregion

        #region Constructors
        /// <summary>
        /// Normal public constructor
        /// </summary>
        public DatabaseUpgradeForm() : this(null, null)
        {
        }

        /// <summary>
        /// Normal public constructor
        /// </summary>
        /// <param name="isValidDB"></param>
        public DatabaseUpgradeForm(Predicate<string> isValidDB) : this(null, isValidDB)
        {
        }

        /// <summary>
        /// Normal public constructor with a pre-built connection info object.
        /// </summary>
        /// <param name="connectionInfo"></param>
        public DatabaseUpgradeForm(SqlDBConnectionInfo connectionInfo) : this(connectionInfo, null)
        {
        }

        /// <summary>
        /// Normal public constructor with a pre-built connection info object.
        /// </summary>
        /// <param name="defaultConnectionInfo"></param>
        /// <param name="isValidDB"></param>
        public DatabaseUpgradeForm(SqlDBConnectionInfo defaultConnectionInfo, Predicate<string> isValidDB)
        {
            InitializeComponent();

            if (defaultConnectionInfo != null)
            {
                _CurrentServerName = defaultConnectionInfo.Server;
            }

            // With no predicate supplied, tempdb and master are hidden, compared ignoring case, so
            // "MASTER" is excluded as well.
            if (isValidDB == null)
            {
                _IsValidDB = (dbName) => !dbName.EqualsIgnoreCase("tempdb") && !dbName.EqualsIgnoreCase("master");
            }
            else
            {
                _IsValidDB = isValidDB;
            }
        }
        #endregion

        #region Private Methods

        private void BrowseForServers()
        {
            // Starts as a single space, matching the blank first entry, so a cancelled dialog
            // leaves the combo on the blank row; ConnectToServer then trims it to empty and
            // returns with the database controls disabled.
            string selectedServerName = " ";

            using (BrowseForServersForm dlg = new BrowseForServersForm())
            {
                if (dlg.ShowDialog(this) == DialogResult.OK)
                {
                    selectedServerName = dlg.SelectedServer;
                    // A name already in the list is not added a second time.
                    if (!_RecentServersList.Contains(selectedServerName))
                        _RecentServersList.Insert(1, selectedServerName);
                }
            }

            // The text change is hushed so _ServerComboBox_SelectedIndexChanged, which checks
            // IsKeyHushed, does not start its own connection; the explicit call below connects
            // once.
            using (new HushHelper(_ServerComboBox))
            {
                _ServerComboBox.Text = selectedServerName;
            }

            ConnectToServer();
        }


        private void ConnectToServer()
        {

            // Trimmed so the blank placeholder " " counts as empty.
            string server = _ServerComboBox.Text.Trim();
            // connections may be changing, so don't allow for select attempts.
            ToggleControlsForConnection(false);

            if (string.IsNullOrEmpty(server)) return;

            if (server == BROWSE_FOR_SERVERS)
            {
                BrowseForServers();
                return;
            }

            // Captured here on the UI thread, before the work moves to the background, and handed
            // to GetAdminCredentials.
            SynchronizationContext context = SynchronizationContext.Current;
            bool allGood = false;
            SqlServerConnectionInfo adminConn = null;
            // Replaces _ConnectionInfo before credentials are fetched, so a failed attempt leaves
            // an object with no server set. allGood becomes true only when credentials came back
            // and were copied; an exception is displayed and leaves it false.
            MethodInvoker doIt = new MethodInvoker(delegate()
            {
                try
                {
                    _ConnectionInfo = new SqlDBConnectionInfo();
                    adminConn = SqlServerConnectionInfo.GetAdminCredentials(server, context, true);
                    if (adminConn != null)
                    {
                        _ConnectionInfo.Server = server;
                        _ConnectionInfo.CopyCredentials(adminConn);
                    }
                    else
                    {
                        allGood = false;
                        return;
                    }

                    allGood = true;
                }
                catch (Exception ex)
                {
                    CommonUtils.DisplayException(ex, this);
                }
            });

            // Runs on a background thread once doIt ends: it clears the database list and hides
            // the Connect button, then on success lists databases through adminConn and binds
            // them; on failure or an exception the busy state is cleared and the database controls
            // stay disabled.
            AsyncCallback cb = new AsyncCallback(delegate(IAsyncResult ar)
            {
                try
                {
                    doIt.EndInvoke(ar);

                    this.DoOnUIThread((MethodInvoker)
                                      delegate
                                      {
                                          _DatabaseComboBox.DataSource = null;
                                          _ConnectButton.Visible = false;
                                      });

                    if (allGood)
                    {
                        // Queried on this background thread, outside the UI delegate, so listing
                        // databases does not hold up the UI.
                        BindingList<string> dbNames = adminConn.ListDatabases(_IsValidDB);

                        this.DoOnUIThread((MethodInvoker)
                                          delegate
                                          {
                                              _DatabaseComboBox.DataSource = dbNames;
                                              ToggleBusy(false);
                                              ToggleControlsForConnection(true);
                                          });
                    } else
                    {
                        this.DoOnUIThread((MethodInvoker)
                                delegate
                                {
                                    ToggleBusy(false);
                                    ToggleControlsForConnection(false);
                                });
                    }
                }
                catch (Exception ex)
                {
                    CommonUtils.DisplayException(ex, this);
                    this.DoOnUIThread((MethodInvoker)
                            delegate
                            {
                                ToggleBusy(false);
                                ToggleControlsForConnection(false);
                            });
                }
            });

            // Spinner text and busy state are set before BeginInvoke so the UI is locked before
            // the background work can finish and unlock it.
            _ProgressSpinner.Text = "Testing Server Connection...";
            ToggleBusy(true);
            doIt.BeginInvoke(cb, null);
        }

        /// <summary>
        /// A missing or empty settings load gives an empty list; a stored object that is not a
        /// List&lt;string&gt; makes the cast throw. Blank entries and the browse entry are dropped
        /// before returning.
        /// </summary>
        private List<string> GetRecentServersList()
        {
            object objectFromDisk = PortableUtils.LoadSavedSettings(RecentServersSettingsFile);
            List<string> list;
            if (objectFromDisk == null)
            {
                list = new List<string>();
            } else
            {
                list = (List<string>) objectFromDisk;
            }

            return list.Where(item => !item.Trim().IsNullOrEmpty() && !item.EqualsIgnoreCase(BROWSE_FOR_SERVERS)).ToList();
        }

        /// <summary>
        /// Marshals to the UI thread, so it can be called from either thread. ToggleBusy(true)
        /// disables all four inputs, sets the wait cursor and shows the spinner; ToggleBusy(false)
        /// re-enables them, so connection callbacks follow it with ToggleControlsForConnection to
        /// set the database controls by connection state.
        /// </summary>
        private void ToggleBusy(bool busy)
        {
            this.DoOnUIThread((MethodInvoker)
                              delegate
                              {
                                  _IsBizzy = busy;
                                  _ServerComboBox.Enabled = !busy;
                                  _ConnectButton.Enabled = !busy;
                                  _DatabaseComboBox.Enabled = !busy;
                                  _UpgradeDatabaseButton.Enabled = !busy;
                                  Cursor = (busy ? Cursors.WaitCursor : Cursors.Default);
                                  _ProgressSpinner.Visible = busy;
                                  if (!busy)
                                      _ProgressSpinner.Text = string.Empty;
                              });
        }

        /// <summary>
        /// Touches controls directly, so background callers wrap it in DoOnUIThread; it does
        /// nothing once the form is disposing or disposed.
        /// </summary>
        private void ToggleControlsForConnection(bool connected)
        {
            if (IsDisposed || Disposing) return;

            _DatabaseComboBox.Enabled = connected;
            _UpgradeDatabaseButton.Enabled = connected;
        }

        /// <summary>
        /// Moves serverName to the front of the saved list: the list is filtered, sorted, the exact
        /// name removed, then the first case-insensitive match removed, and the name inserted at
        /// index 0 before saving. Example: saved ["b","A"] with "a" sorts to ["A","b"], finds no
        /// exact "a", removes "A", and saves ["a","b"].
        /// </summary>
        private void UpdateRecentServersList(string serverName)
        {
            List<string> recentList = GetRecentServersList().Where(item => !item.Trim().IsNullOrEmpty() && !item.EqualsIgnoreCase(BROWSE_FOR_SERVERS)).ToList();

            recentList.Sort();
            recentList.Remove(serverName); // delete if it exists
            string deleteThis =
                recentList.Where(s => s.ToLower() == serverName.ToLower()).FirstOrDefault();
            if (!deleteThis.IsNullOrEmpty())
            {
                recentList.Remove(deleteThis);
            }
            recentList.Insert(0, serverName);

            PortableUtils.SaveSettingsToFile(recentList, RecentServersSettingsFile);

            
        }
        #endregion

        #region Event Handlers

        private void _ConnectButton_Click(object sender, EventArgs e)
        {
            try
            {
                // Whitespace-only text counts as empty and returns focus to the combo instead of
                // connecting.
                if (_ServerComboBox.Text.Trim() == string.Empty)
                {
                    MessageBox.Show(this, "You must enter or select a server to connect to.", "Connect to Server",
                                    MessageBoxButtons.OK, MessageBoxIcon.Error);
                    _ServerComboBox.Focus();
                    return;
                }

                ConnectToServer();
            } catch (Exception ex)
            {
                CommonUtils.DisplayException(ex, this);
            }
        }

        #region UI event Handlers

        /// <summary>
        /// With no selection the database name becomes an empty string; the upgrade button reads
        /// this name from the shared connection info.
        /// </summary>
        private void _DatabaseComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                string dbName = string.Empty;
                if (_DatabaseComboBox.SelectedItem != null)
                {
                    dbName = _DatabaseComboBox.SelectedItem.ToString();
                }
                _ConnectionInfo.Database = dbName;
            }
            catch (Exception ex)
            {
                CommonUtils.DisplayException(ex, this);
            }
        }

        /// <summary>
        /// Closing is cancelled during any busy period, connecting as well as upgrading.
        /// </summary>
        private void DatabaseDeleteForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            try
            {
                // we're in the middle of upgrading, let's not allow the form to close.
                if (_IsBizzy)
                {
                    e.Cancel = true;
                }
            }
            catch (Exception ex)
            {
                CommonUtils.DisplayException(ex, this);
            }
        }

        private void DatabaseDeleteForm_Load(object sender, EventArgs e)
        {
            try
            {
                // Centered on screen only when the form has no parent; otherwise the designer's
                // start position applies.
                if (Parent == null)
                {
                    CenterToScreen();
                }
            }
            catch (Exception ex)
            {
                CommonUtils.DisplayException(ex, this);
            }
        }

        private void DatabaseDeleteForm_Shown(object sender, EventArgs e)
        {
            ToggleControlsForConnection(false);

            // Built on first show rather than in the constructor; the binding is hushed so it does
            // not start a connection.
            _RecentServersList = new BindingList<string>(GetRecentServersList());
            _RecentServersList.Insert(0, " ");
            _RecentServersList.Add(BROWSE_FOR_SERVERS);
            using (new HushHelper(_ServerComboBox))
            {
                _ServerComboBox.DataSource = _RecentServersList;
            }

            // The default server is set outside the hush, so the selection handler is not
            // suppressed for this change.
            if (!_CurrentServerName.IsNullOrEmpty())
            {
                _ServerComboBox.Text = _CurrentServerName;
            }
        }

        private void _ServerComboBox_KeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                // Return connects at once; any other key disables the database controls while the
                // text differs from the connected server.
                if (e.KeyCode == Keys.Return || e.KeyCode == Keys.Return)
                {
                    // connect now, because we hit return
                    ConnectToServer();
                    return;
                }

                if (_ConnectionInfo == null || _ConnectionInfo.Server != _ServerComboBox.Text)
                {
                    ToggleControlsForConnection(false);
                }
            }
            catch (Exception ex)
            {
                CommonUtils.DisplayException(ex, this);
            }
        }

        /// <summary>
        /// Skipped while busy, so focus moving during a background operation does not disable
        /// controls or show the Connect button.
        /// </summary>
        private void _ServerComboBox_Leave(object sender, EventArgs e)
        {
            if (Disposing || IsDisposed || _IsBizzy) return;

            // When the typed server differs from the connected one, the Connect button appears;
            // the connect callback hides it again.
            if (_ConnectionInfo == null || _ConnectionInfo.Server != _ServerComboBox.Text)
            {
                ToggleControlsForConnection(false);
                _ConnectButton.Visible = true;
            }
        }

        private void _ServerComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                // Hushed changes and changes during a background operation are ignored, so binding
                // or programmatic selection does not start a second connection.
                if (HushHelper.IsKeyHushed(_ServerComboBox) || _IsBizzy) return;

                ConnectToServer();
            }
            catch (Exception ex)
            {
                CommonUtils.DisplayException(ex, this);
            }
        }

        private void _UpgradeDatabaseButton_Click(object sender, EventArgs e)
        {
            bool upgraded = false;
            // Validity is decided by the connection info itself; nothing is sent to the server
            // when it fails.
            if (!_ConnectionInfo.IsValidState)
            {
                MessageBox.Show(this, "You must select a valid Server/Database.", "Invalid Connection Info.",
                    MessageBoxButtons.OK, MessageBoxIcon.Hand);
                return;
            }

            // The repeated {2} puts a blank line between the question and the explanation.
            string message = string.Format("Upgrade database: {0} on server: {1}?{2}{2}This will bump the compatibility level for the database to that of the server.", _ConnectionInfo.Database, _ConnectionInfo.Server, Environment.NewLine);

            // Button2 makes No the default answer, so pressing Enter declines the upgrade.
            if (MessageBox.Show(this, message, "Upgrade Database",
                    MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.No)
            {
                return;
            }

            try
            {
                // Runs in the background; an exception is displayed there and leaves upgraded
                // false, so the failure message in the callback also appears.
                MethodInvoker dropIt = new MethodInvoker(delegate
                    {
                        try
                        {
                            upgraded = SMO.UpgradeDBCompatibility(_ConnectionInfo);
                        }
                        catch (Exception ex)
                        {
                            CommonUtils.DisplayException(ex, this);
                        }
                    });

                // Reports the result on the UI thread and clears the busy state; the database
                // controls are not reset, so the same database can be upgraded again.
                AsyncCallback cb = new AsyncCallback(delegate(IAsyncResult ar)
                {
                    dropIt.EndInvoke(ar);
                    this.DoOnUIThread((MethodInvoker)
                                      delegate
                                          {
                                              if (!upgraded)
                                              {
                                                  MessageBox.Show(this,
                                                                  string.Format("Unable to upgrade database [{0}].",
                                                                                _ConnectionInfo.Database),
                                                                  "Cannot Upgrade Database", MessageBoxButtons.OK,
                                                                  MessageBoxIcon.Exclamation);
                                              }
                                              else
                                              {
                                                  MessageBox.Show(this,
                                                                  string.Format("Database: {0} successfully upgraded.",
                                                                                _ConnectionInfo.Database),
                                                                  "Database Upgraded", MessageBoxButtons.OK,
                                                                  MessageBoxIcon.Information);
                                              }


                                              ToggleBusy(false);
                                          });
                });

                // Locks the UI before starting the background upgrade, the same order
                // ConnectToServer uses.
                _ProgressSpinner.Text = "Upgrading database...";
                ToggleBusy(true);
                dropIt.BeginInvoke(cb, null);
            }
            catch (Exception ex)
            {
                CommonUtils.DisplayException(ex, this);
            }
        }
        #endregion

        #endregion
    }
}
