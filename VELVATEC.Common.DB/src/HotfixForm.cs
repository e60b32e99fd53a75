/*
 * Lets a user pick a SQL Server and database, then runs a chosen .sql hotfix script against it
 * inside one transaction, showing progress and raising SuccessfulHotfixApplied on success.
 * Connecting gets credentials on a background delegate through
 * SqlServerConnectionInfo.GetAdminCredentials and then fills the database list. Picking a database
 * writes its name into the shared _ConnectionInfo, which the apply step later reads to build its
 * connection string. Applying splits the script into batches at lines reading GO or --BATCH-- and
 * executes them in order on a worker thread, sending progress and results back with DoOnUIThread.
 * ToggleBusy and _IsBizzy lock the controls and block closing while either background job runs,
 * and ToggleControlsForConnection turns the database, file and apply controls on or off together
 * as the connection state changes.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using DALRINOR.Common.Extensions.PCL;
using DALRINOR.Common.Utils;
using DALRINOR.Entity.Storage.TSQL;
using DALRINOR.Common.DB.PCL;
using DALRINOR.WinForms.Controls;
using System.IO;
using System.Linq;
using System.ComponentModel;
using DALRINOR.Common.WinForms;
using DALRINOR.Common.Extensions;

namespace VELVATEC.Common.DB
{
  public class HotfixForm : DALRINORBaseForm
  {
    /// <summary>
    /// Connection target shared by every step. It is set from the constructor argument, replaced by
    /// a new instance on each connect attempt, and given its Database by the database combo. The
    /// apply step reads it for server, database and connection string. It stays null when no
    /// default was passed and no connect attempt has run.
    /// </summary>
    private SqlDBConnectionInfo _ConnectionInfo = null;
    /// <summary>
    /// Filter deciding which database names appear in the database list; it is passed to every
    /// ListDatabases call.
    /// </summary>
    private Predicate<string> _IsValidDB;
    /// <summary>
    /// True while a connect or apply job runs; set only inside ToggleBusy on the UI thread. It is
    /// checked to cancel closing, to ignore server combo selection changes and to skip the leave
    /// handling.
    /// </summary>
    private bool _IsBizzy = false;
    /// <summary>
    /// The server and database from the default connection info, used once in HotfixForm_Shown to
    /// preselect them.
    /// </summary>
    private string _CurrentServerName;
    private string _CurrentDatabaseName;
    /// <summary>
    /// Items bound to the server combo: a blank first entry, then the saved recent servers, then
    /// BROWSE_FOR_SERVERS last. It is created in HotfixForm_Shown, so it is null before the form is
    /// first shown.
    /// </summary>
    private BindingList<string> _RecentServersList;

    private System.ComponentModel.IContainer components = null;

    private TableLayoutPanel _RootTableLayoutPanel;
    private FileDirectoryChooser _FileChooser;
    private TableLayoutPanel tableLayoutPanel2;
    private DALRINOR.WinForms.Controls.ProgressSpinnerControl _ProgressSpinner;
    private Button _ApplyButton;
    private TableLayoutPanel _TableLayoutPanelConn;
    private Label _LabelServer;
    private Label _LabelDatabase;
    private ComboBox _DatabaseComboBox;
    private Button _ConnectButton;
    private ComboBox _ServerComboBox;
    private ContextMenuStrip _ServerMenuStrip;
    private ToolStripMenuItem _EditServerListMenuItem;
    private ProgressBar _ProgressBar;

    /// <summary>
    /// Sentinel item at the end of the server list. Selecting it opens the server browser instead
    /// of connecting, and it is filtered out whenever the list is loaded, edited or saved.
    /// </summary>
    public static readonly string BROWSE_FOR_SERVERS = "<Browse for more...>";

    /// <summary>
    /// Passed as the sender of SuccessfulHotfixApplied, boxed to object, carrying the script file
    /// name without its folder plus the database and server.
    /// </summary>
    public struct HotfixAppliedData
    {
      public string File;
      public string DB;
      public string Server;
      public HotfixAppliedData(string File, string DB, string Server)
      {
        this.File = File;
        this.DB = DB;
        this.Server = Server;
      }
    }

    /// <summary>
    /// Raised on the UI thread after a script commits; handlers must cast sender to
    /// HotfixAppliedData to read the details, because the event args are EventArgs.Empty.
    /// </summary>
    public event EventHandler SuccessfulHotfixApplied;
    /// <summary>
    /// Starts with no preselected server or database.
    /// </summary>
    public HotfixForm(Predicate<string> isValidDB)
      : this(null, isValidDB)
    {

    }

    /// <summary>
    /// A null defaultConnectionInfo leaves _ConnectionInfo null until a connect attempt. A null
    /// isValidDB is replaced by a filter that hides tempdb and master, compared ignoring case.
    /// </summary>
    public HotfixForm(SqlDBConnectionInfo defaultConnectionInfo, Predicate<string> isValidDB) 
    {
      InitializeComponent();
      if (defaultConnectionInfo != null)
      {
        _CurrentDatabaseName = defaultConnectionInfo.Database;
        _CurrentServerName = defaultConnectionInfo.Server;
        _ConnectionInfo = defaultConnectionInfo;
      }
      if (isValidDB == null)
      {
        _IsValidDB = (dbName) =>
        {
          return (!dbName.EqualsIgnoreCase("tempdb") && !dbName.EqualsIgnoreCase("master"));
        };
      }
      else
      {
        _IsValidDB = isValidDB;
      }
    }

    /// <summary>
    /// Copies the delegate to a local before the null check, so a handler unsubscribing in between
    /// can't cause a null call. It reads _FileChooser.Path, so it must run before the path is
    /// cleared, as the apply callback does.
    /// </summary>
    private void OnSuccessfulHotfixApplied()
    {
      EventHandler handlers = this.SuccessfulHotfixApplied;
      if(handlers != null)
      {
        handlers(new HotfixAppliedData(Path.GetFileName(_FileChooser.Path), _ConnectionInfo.Database, _ConnectionInfo.Server), EventArgs.Empty);
      }
    }

    /// <summary>
    /// Checks the input, asks for confirmation, then runs the script on a background delegate. The
    /// method returns right after BeginInvoke, and the completion callback reports the result and
    /// ends the busy state. It is also called directly from _FileChooser_PathChanged with a null
    /// sender.
    /// </summary>
    private void _ApplyButton_Click(object sender, EventArgs e)
    {
      try
      {
        // An empty path returns without any message.
        if(_FileChooser.Path.IsNullOrEmpty()) { return; }
        if (!_ConnectionInfo.IsValidState)
        {
          MessageBox.Show(this, "You must select a valid Server/Database.", "Invalid Connection Info.", MessageBoxButtons.OK, MessageBoxIcon.Error);
          return;
        }
        string hotfixFile = _FileChooser.Path;
        string msg = "Are you certain you want to apply '" + Path.GetFileName(hotfixFile) + "' to the [" + _ConnectionInfo.Database + "] database on [" + _ConnectionInfo.Server + "]?";
        DialogResult result = MessageBox.Show(this, msg, "Are You Sure?", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
        // Only a No answer aborts.
        if (result == DialogResult.No) { return; }

        // Set by the worker only after commit and read by the callback to decide whether to report
        // success; it stays false when an exception was caught.
        bool allgood = false;
        // Runs on a thread-pool thread through BeginInvoke. All batches share one connection and
        // one transaction, so a failure in any batch skips Commit, and disposing the uncommitted
        // transaction rolls back the earlier batches.
        MethodInvoker patchIt = () =>
        {
          try
          {
            
            using (SqlConnection conn = new SqlConnection(_ConnectionInfo.ADONETConnectionString))
            {
              conn.Open();
              using (var transaction = conn.BeginTransaction())
              {
                StringBuilder sb = new StringBuilder();
                // Starts at -1 so the first computed percentage, even 0, is pushed to the bar.
                int lastPct = -1;

                FileInfo fi = new FileInfo(hotfixFile);

                long bytesRead = 0;
                long fileSize = fi.Length;

                using (StreamReader sr = new StreamReader(hotfixFile))
                {
                  string line = "";
                  while ((line = sr.ReadLine()) != null)
                  {
                    // Progress is estimated from the characters read plus two per line for the
                    // line break, measured against the file's byte length. The result is clamped
                    // at 100 below in case the estimate goes over.
                    bytesRead += (line.Length + 2);
                    // A line that trims to GO or --BATCH--, in any case, ends the current batch,
                    // and the separator itself is never sent to the server. Consecutive separators
                    // skip execution because the buffer is empty.
                    if (line.Trim().EqualsIgnoreCase("--BATCH--") || line.Trim().EqualsIgnoreCase("GO"))
                    {
                      //Execute
                      if (sb.Length > 0)
                      {
                        int idx = 0;
                        // Starts the command asynchronously but polls every 100 ms while tracing a
                        // counter, so this worker thread still waits for each batch before reading
                        // on. Each command has a five-minute timeout.
                        var cmd = new SqlCommand(sb.ToString(), conn, transaction);
                        cmd.CommandTimeout = 5 * 60; //5 minutes
                        cmd.CommandType = CommandType.Text;
                        System.Diagnostics.Trace.WriteLine(cmd.CommandText, typeof(HotfixForm).Name);
                        var asyncRes = cmd.BeginExecuteNonQuery();
                        while (!asyncRes.IsCompleted)
                        {
                          System.Diagnostics.Trace.WriteLine(string.Format("Executing script: {0}", idx++), typeof(HotfixForm).Name);
                          System.Threading.Thread.Sleep(100);
                        }
                        // EndExecuteNonQuery returns the affected-row count and rethrows any
                        // server error, which ends the loop and jumps to the catch below.
                        System.Diagnostics.Trace.WriteLine(string.Format("Command complete. {0} rows affected.", cmd.EndExecuteNonQuery(asyncRes)), typeof(HotfixForm).Name);
                      }
                      // Cleared whether or not anything ran, so each batch starts empty.
                      sb.Clear();
                    }
                    else
                    {
                      // Blank and whitespace-only lines are dropped; other lines keep their
                      // original text and are added with a line break.
                      if (!line.Trim().IsNullOrEmpty())
                      {
                        sb.AppendLine(line);
                      }
                    }
                    // Example: 2,500 counted out of 10,000 gives pct 25. Multiplying before
                    // dividing keeps the whole-number percentage accurate.
                    int pct = (int)((bytesRead * 100) / fileSize);
                    if(pct > 100) { pct = 100; }
                    if (pct != lastPct)
                    {
                      // Sent to the UI thread only when the whole percentage changes; pct never
                      // decreases and is capped, so there are at most 101 updates for any file
                      // size.
                      this.DoOnUIThread(() =>
                                          {
                                            _ProgressBar.Value = pct;
                                          }, true);
                      lastPct = pct;
                    }
                  }
                }
                // Runs any text after the last separator, so a script needs no trailing GO.
                if (sb.Length > 0)
                {
                  int idx = 0;
                  var cmd = new SqlCommand(sb.ToString(), conn, transaction);
                  cmd.CommandTimeout = 5 * 60; //5 minutes
                  cmd.CommandType = CommandType.Text;
                  System.Diagnostics.Trace.WriteLine(cmd.CommandText, typeof(HotfixForm).Name);
                  var asyncRes = cmd.BeginExecuteNonQuery();
                  while (!asyncRes.IsCompleted)
                  {
                    System.Diagnostics.Trace.WriteLine(string.Format("Executing script: {0}", idx++), typeof(HotfixForm).Name);
                    System.Threading.Thread.Sleep(100);
                  }
                  System.Diagnostics.Trace.WriteLine(string.Format("Command complete. {0} rows affected.", cmd.EndExecuteNonQuery(asyncRes)), typeof(HotfixForm).Name);
                }
                // Reached only after every batch has succeeded.
                transaction.Commit();
              }
              conn.Close();
            }
            allgood = true;
          }
          catch (Exception ex)
          {
            // Failures are shown from the worker thread through DisplayException, and allgood
            // stays false.
            ex.DisplayException(this);
          }
        };
        // Runs on a thread-pool thread. EndInvoke finishes the delegate, then the UI thread shows
        // the success message, raises the event and clears the file path on success, and it always
        // ends the busy state.
        AsyncCallback ac = (ar) =>
                             {
                               patchIt.EndInvoke(ar);
                               this.DoOnUIThread(() =>
                                                   {

                                                     if (allgood)
                                                     {
                                                       MessageBox.Show(
                                                          this,
                                                          "Hotfix appears to have been applied successfully." + Environment.NewLine + "You may need to restart for changes to be applied.",
                                                          "Finished:",
                                                          MessageBoxButtons.OK,
                                                          MessageBoxIcon.Information);
                                                       OnSuccessfulHotfixApplied();
                                                       // Clearing the path fires PathChanged; with an empty
                                                       // path that handler does not start another apply.
                                                       _FileChooser.Path = string.Empty;
                                                     }
                                                     ToggleBusy(false);
                                                   });
                             };
        
        // The spinner text is set before ToggleBusy shows it; ToggleBusy(false) clears it.
        _ProgressSpinner.Text = "Applying hotfix...";
        ToggleBusy(true);
        patchIt.BeginInvoke(ac, null);
      }
      catch(Exception ex)
      {
        ex.DisplayException(this);
      }
    }
    
    private void _ConnectButton_Click(object sender, EventArgs e)
    {
      try
      {
        // A server name that is empty or only whitespace is rejected with a message, and focus
        // goes back to the combo.
        if (_ServerComboBox.Text.Trim() == string.Empty)
        {
          MessageBox.Show(this, "You must enter or select a server to connect to.", "Connect to Server", MessageBoxButtons.OK, MessageBoxIcon.Error);
          _ServerComboBox.Focus();
          return;
        }
        ConnectToServer();
      }
      catch (Exception ex)
      {
        ex.DisplayException(this);
      }
    }

    /// <summary>
    /// Stores the selected name into _ConnectionInfo.Database, or an empty string when nothing is
    /// selected. IsValidState and the apply step both read this value.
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
        ex.DisplayException(this);
      }
    }

    /// <summary>
    /// Shows the saved servers, without the blank entry and the browse sentinel, each with a Keep
    /// checkbox. Unchecked rows are removed from the bound list, and the remaining names are saved
    /// sorted only if at least one row was unchecked. Nothing happens if the list is empty or the
    /// editor returns null.
    /// </summary>
    private void _EditServerListMenuItem_Click(object sender, EventArgs e)
    {
      try
      {
        var tmp = _RecentServersList.Where((item) => !item.Trim().IsNullOrEmpty() && !item.EqualsIgnoreCase(BROWSE_FOR_SERVERS)).ToList();
        if (tmp.Count == 0) { return; }
        DataTable dt = new DataTable();
        dt.Columns.Add(new DataColumn("Server", typeof(string)));
        dt.Columns.Add(new DataColumn("Keep", typeof(bool)));
        foreach (string server in tmp)
        {
          DataRow dr = dt.NewRow();
          dr["Server"] = server;
          dr["Keep"] = true;
          dt.Rows.Add(dr);
        }
        var edited = RecentServerDBListForm.EditServersList(dt, this);
        if (edited == null) { return; }
        bool needToSave = false;
        foreach (DataRow dr in edited.Rows)
        {
          if ((bool)dr["Keep"] == false)
          {
            // Removing from the BindingList updates the server combo through its binding.
            _RecentServersList.Remove(dr["Server"].ToString());
            needToSave = true;
          }
        }
        if (needToSave == true)
        {
          var tmp2 = _RecentServersList.Where((item) => !item.Trim().IsNullOrEmpty() && !item.EqualsIgnoreCase(BROWSE_FOR_SERVERS)).ToList();
          tmp2.Sort();
          CommonDBUtils.SaveRecentServersSettings(tmp2);
        }

      }
      catch (Exception ex)
      {
        ex.DisplayException(this);
      }
    }

    /// <summary>
    /// A path that exists enables Apply and starts the apply flow at once, including its
    /// confirmation prompt, so choosing a file is enough to begin.
    /// </summary>
    private void _FileChooser_PathChanged(object sender, EventArgs e)
    {
      try
      {
        _ApplyButton.Enabled = !_FileChooser.Path.IsNullOrEmpty() && File.Exists(_FileChooser.Path);
        if(_ApplyButton.Enabled)
        {
          _ApplyButton_Click(null, EventArgs.Empty);
        }
      }
      catch (Exception ex)
      {
        ex.DisplayException(this);
      }
    }

    /// <summary>
    /// Cancels closing while a background job runs, so the window stays open until that job's
    /// callback clears the busy state.
    /// </summary>
    private void DatabaseDeleteForm_FormClosing(object sender, FormClosingEventArgs e)
    {
      try
      {
        if (_IsBizzy)
        {
          e.Cancel = true;
        }
      }
      catch (Exception ex)
      {
        ex.DisplayException(this);
      }
    }

    /// <summary>
    /// Centers on screen only when there is no parent control, then scales the control images.
    /// </summary>
    private void HotfixForm_Load(object sender, EventArgs e)
    {
      try
      {
        if (this.Parent == null)
        {
          CenterToScreen();
        }
        this.ScaleFormControlImages();
      }
      catch (Exception ex)
      {
        ex.DisplayException(this);
      }

    }

    /// <summary>
    /// Builds the server list on first show. When a default server was given, it either loads that
    /// server's databases directly and calls Browse (if a database was also given) or starts a
    /// normal connect. Inside the HushHelper scope, the selection-changed handler returns early, so
    /// binding and setting the text does not start a connect.
    /// </summary>
    private void HotfixForm_Shown(object sender, EventArgs e)
    {
      ToggleControlsForConnection(false);
      _RecentServersList = new BindingList<string>(GetRecentServersList());
      _RecentServersList.Insert(0, " ");
      _RecentServersList.Add(BROWSE_FOR_SERVERS);
      using (new DALRINOR.Common.PCL.HushHelper(_ServerComboBox))
      {
        _ServerComboBox.DataSource = _RecentServersList;
        _ServerComboBox.Text = _CurrentServerName;
      }

      if (!_CurrentServerName.IsNullOrEmpty())
      {
        if (!_CurrentDatabaseName.IsNullOrEmpty())
        {
          // Lists databases synchronously on the UI thread with the default connection info's own
          // credentials, bypassing the connect flow.
          BindingList<string> dbs = _ConnectionInfo.ListDatabases(_IsValidDB);

          _DatabaseComboBox.DataSource = dbs;
          _DatabaseComboBox.Enabled = true;
          _ConnectionInfo.Database = _CurrentDatabaseName;
          _DatabaseComboBox.Text = _CurrentDatabaseName;
          // If Browse leaves a path that exists, PathChanged starts the apply prompt.
          _FileChooser.Browse();
        }
        else
        {
          ConnectToServer();
        }
      }
      
    }

    /// <summary>
    /// Enter connects. Any other key turns off the connection-dependent controls when the combo
    /// text no longer matches the connected server; KeyDown fires before the key edits the text, so
    /// the comparison uses the earlier text.
    /// </summary>
    private void _ServerComboBox_KeyDown(object sender, KeyEventArgs e)
    {
      try
      {
        if (e.KeyCode == Keys.Return || e.KeyCode == Keys.Return)
        {
          ConnectToServer();
        }
        else
        {
          if (_ConnectionInfo == null || _ConnectionInfo.Server != _ServerComboBox.Text)
          {
            ToggleControlsForConnection(false);
          }
        }
      }
      catch (Exception ex)
      {
        ex.DisplayException(this);
      }
    }

    /// <summary>
    /// When focus leaves the combo with a server different from the connected one, this turns off
    /// the dependent controls and shows the Connect button. It is skipped during disposal or while
    /// a job runs.
    /// </summary>
    private void _ServerComboBox_Leave(object sender, EventArgs e)
    {
      if(this.Disposing || this.IsDisposed || _IsBizzy) { return; }
      if (_ConnectionInfo == null || _ConnectionInfo.Server != _ServerComboBox.Text)
      {
        ToggleControlsForConnection(false);
        _ConnectButton.Visible = true;
      }
    }

    /// <summary>
    /// Picking an item connects at once, unless the change came from a hushed update or a job is
    /// running.
    /// </summary>
    private void _ServerComboBox_SelectedIndexChanged(object sender, EventArgs e)
    {
      try
      {
        if (DALRINOR.Common.PCL.HushHelper.IsKeyHushed(_ServerComboBox)) { return; }
        if (_IsBizzy) { return; }
        ConnectToServer();
      }
      catch (Exception ex)
      {
        ex.DisplayException(this);
      }
    }


    /// <summary>
    /// Shows the server browser. On OK, the chosen server is inserted just after the blank first
    /// entry if it is not already listed. The combo text is then set, and stays blank on cancel,
    /// before ConnectToServer runs again; that call returns early for a blank name.
    /// </summary>
    private void BrowseForServers()
    {
      var server = " ";
      using (BrowseForServersForm browseForm = new BrowseForServersForm())
      {
        if (browseForm.ShowDialog(this) == DialogResult.OK)
        {
          server = browseForm.SelectedServer;
          if (!_RecentServersList.Contains(server))
          {
            _RecentServersList.Insert(1, server);
          }
        }
      }
      using (new DALRINOR.Common.PCL.HushHelper(_ServerComboBox))
      {
        _ServerComboBox.Text = server;
      }
      ConnectToServer();
    }

    /// <summary>
    /// Tests the typed server on a background delegate. GetAdminCredentials receives the UI
    /// SynchronizationContext captured here, and on success the credentials are copied into a new
    /// _ConnectionInfo. The callback then lists databases with those credentials, binds them and
    /// turns the controls back on; any failure ends with the dependent controls turned off.
    /// </summary>
    private void ConnectToServer()
    {
      var server = _ServerComboBox.Text.Trim();
      ToggleControlsForConnection(false);

      if (string.IsNullOrEmpty(server))
      {
        return;
      }
      // The sentinel comparison is exact, done after trimming.
      if (server == BROWSE_FOR_SERVERS)
      {
        BrowseForServers();
      }
      else
      {
        SynchronizationContext context = SynchronizationContext.Current;

        bool allGood = false;
        SqlServerConnectionInfo adminConn = null;
        MethodInvoker doIt = new MethodInvoker(() =>
                                                 {
                                                   try
                                                   {
                                                     // The instance is replaced before the credentials
                                                     // are known, so a failed attempt leaves one with no
                                                     // server set.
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
                                                     this.DoOnUIThread(() =>
                                                                         {
                                                                           ex.DisplayException(this);
                                                                         });
                                                   }
                                                 });
        AsyncCallback callBack = (ar) =>
                                   {
                                     try
                                     {
                                       doIt.EndInvoke(ar);
                                       this.DoOnUIThread(() =>
                                                           {
                                                             // Removes the previous server's databases before the
                                                             // new list arrives; the Connect button is hidden
                                                             // after any completed attempt.
                                                             _DatabaseComboBox.DataSource = null;
                                                             _ConnectButton.Visible = false;
                                                           }, true);
                                       // Database listing runs on the callback's thread-pool
                                       // thread; only the binding is sent back to the UI thread.
                                       if (allGood)
                                       {
                                         var databases = adminConn.ListDatabases(_IsValidDB);
                                         this.DoOnUIThread(() =>
                                                             {
                                                               _DatabaseComboBox.DataSource = databases;
                                                               ToggleBusy(false);
                                                               ToggleControlsForConnection(true);
                                                             });
                                       }
                                       else
                                       {
                                         this.DoOnUIThread(() =>
                                                             {
                                                               ToggleBusy(false);
                                                               ToggleControlsForConnection(false);
                                                             });
                                       }
                                     }
                                     catch (Exception ex)
                                     {
                                       ex.DisplayException(this);
                                       this.DoOnUIThread(() =>
                                                           {
                                                             ToggleBusy(false);
                                                             ToggleControlsForConnection(false);
                                                           });
                                     }
                                   };
        _ProgressSpinner.Text = "Testing Server Connection...";
        ToggleBusy(true);
        doIt.BeginInvoke(callBack, null);
      }
    }
    /// <summary>
    /// Drops blank entries and the browse sentinel from the saved list, so HotfixForm_Shown can add
    /// its own blank and sentinel entries exactly once.
    /// </summary>
    private List<string> GetRecentServersList()
    {
      var val = CommonDBUtils.GetRecentServersList();
      return val.Where((item) => !item.Trim().IsNullOrEmpty() && !item.EqualsIgnoreCase(BROWSE_FOR_SERVERS)).ToList();
    }

    /// <summary>
    /// Always runs its work on the UI thread, so worker callbacks can call it. Leaving the busy
    /// state turns on every listed control, including those ToggleControlsForConnection turns off,
    /// and resets the progress bar to 0.
    /// </summary>
    private void ToggleBusy(bool busy)
    {
      this.DoOnUIThread(() =>
                          {
                            _IsBizzy = busy;
                            _ServerComboBox.Enabled = !busy;
                            _ConnectButton.Enabled = !busy;
                            _DatabaseComboBox.Enabled = !busy;
                            _ApplyButton.Enabled = !busy;
                            _FileChooser.Enabled = !busy;
                            this.Cursor = (busy ? Cursors.WaitCursor : Cursors.Default);
                            _ProgressSpinner.Visible = busy;
                            _ProgressBar.Visible = busy;
                            _ProgressBar.Value = 0;
                            if (!busy)
                            {
                              _ProgressSpinner.Text = string.Empty;
                            }
                          });
    }

    /// <summary>
    /// Changes controls directly, so callers must be on the UI thread; it returns when the form is
    /// being disposed or already is.
    /// </summary>
    private void ToggleControlsForConnection(bool connected)
    {
      if (this.IsDisposed || this.Disposing) { return; }
      _DatabaseComboBox.Enabled = connected;
      _ApplyButton.Enabled = connected;
      _FileChooser.Enabled = connected;
    }

    /// <summary>
    /// Moves serverName to the front of the saved list: the others are sorted, any exact or
    /// case-insensitive match is removed, then serverName is inserted at index 0 and saved.
    /// Example: saved [B, a, C] with serverName "A" saves [A, B, C].
    /// </summary>
    private void UpdateRecentServersList(string serverName)
    {
      var servers = GetRecentServersList();
      var tmp = servers.Where((item) => !item.Trim().IsNullOrEmpty() && !item.EqualsIgnoreCase(BROWSE_FOR_SERVERS)).ToList();
      tmp.Sort();
      tmp.Remove(serverName);
      var foundServer = tmp.Where((s) => s.ToLower() == serverName.ToLower()).FirstOrDefault();
      if (!string.IsNullOrEmpty(foundServer))
      {
        tmp.Remove(foundServer);
      }
      tmp.Insert(0, serverName);
      CommonDBUtils.SaveRecentServersSettings(tmp);
    }

    /// <summary> 
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      // components is disposed only on the disposing path.
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    #region Windows Form Designer generated code

    /// <summary>
    /// Required method for Designer support - do not modify 
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      this._RootTableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
      this._TableLayoutPanelConn = new System.Windows.Forms.TableLayoutPanel();
      this._LabelServer = new System.Windows.Forms.Label();
      this._LabelDatabase = new System.Windows.Forms.Label();
      this._DatabaseComboBox = new System.Windows.Forms.ComboBox();
      this._ConnectButton = new System.Windows.Forms.Button();
      this._ServerComboBox = new System.Windows.Forms.ComboBox();
      this._ServerMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
      this._EditServerListMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
      this._ProgressSpinner = new DALRINOR.WinForms.Controls.ProgressSpinnerControl(this.components);
      this._ApplyButton = new System.Windows.Forms.Button();
      this._FileChooser = new DALRINOR.WinForms.Controls.FileDirectoryChooser();
      this._ProgressBar = new System.Windows.Forms.ProgressBar();
      this._RootTableLayoutPanel.SuspendLayout();
      this._TableLayoutPanelConn.SuspendLayout();
      this._ServerMenuStrip.SuspendLayout();
      this.tableLayoutPanel2.SuspendLayout();
      this.SuspendLayout();
      // 
      // _RootTableLayoutPanel
      // 
      this._RootTableLayoutPanel.AutoSize = true;
      this._RootTableLayoutPanel.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
      this._RootTableLayoutPanel.ColumnCount = 1;
      this._RootTableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
      this._RootTableLayoutPanel.Controls.Add(this._TableLayoutPanelConn, 0, 0);
      this._RootTableLayoutPanel.Controls.Add(this.tableLayoutPanel2, 0, 2);
      this._RootTableLayoutPanel.Controls.Add(this._FileChooser, 0, 1);
      this._RootTableLayoutPanel.Controls.Add(this._ProgressBar, 0, 3);
      this._RootTableLayoutPanel.Dock = System.Windows.Forms.DockStyle.Fill;
      this._RootTableLayoutPanel.Location = new System.Drawing.Point(0, 0);
      this._RootTableLayoutPanel.Name = "_RootTableLayoutPanel";
      this._RootTableLayoutPanel.RowCount = 4;
      this._RootTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
      this._RootTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
      this._RootTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
      this._RootTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
      this._RootTableLayoutPanel.Size = new System.Drawing.Size(633, 166);
      this._RootTableLayoutPanel.TabIndex = 0;
      // 
      // _TableLayoutPanelConn
      // 
      this._TableLayoutPanelConn.AutoSize = true;
      this._TableLayoutPanelConn.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
      this._TableLayoutPanelConn.ColumnCount = 3;
      this._TableLayoutPanelConn.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
      this._TableLayoutPanelConn.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
      this._TableLayoutPanelConn.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 33.33333F));
      this._TableLayoutPanelConn.Controls.Add(this._LabelServer, 0, 0);
      this._TableLayoutPanelConn.Controls.Add(this._LabelDatabase, 0, 1);
      this._TableLayoutPanelConn.Controls.Add(this._DatabaseComboBox, 0, 1);
      this._TableLayoutPanelConn.Controls.Add(this._ConnectButton, 2, 0);
      this._TableLayoutPanelConn.Controls.Add(this._ServerComboBox, 1, 0);
      this._TableLayoutPanelConn.Dock = System.Windows.Forms.DockStyle.Fill;
      this._TableLayoutPanelConn.Location = new System.Drawing.Point(3, 3);
      this._TableLayoutPanelConn.Name = "_TableLayoutPanelConn";
      this._TableLayoutPanelConn.RowCount = 2;
      this._TableLayoutPanelConn.RowStyles.Add(new System.Windows.Forms.RowStyle());
      this._TableLayoutPanelConn.RowStyles.Add(new System.Windows.Forms.RowStyle());
      this._TableLayoutPanelConn.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
      this._TableLayoutPanelConn.Size = new System.Drawing.Size(629, 56);
      this._TableLayoutPanelConn.TabIndex = 20;
      // 
      // _LabelServer
      // 
      this._LabelServer.Anchor = System.Windows.Forms.AnchorStyles.Right;
      this._LabelServer.AutoSize = true;
      this._LabelServer.Location = new System.Drawing.Point(227, 8);
      this._LabelServer.Name = "_LabelServer";
      this._LabelServer.Size = new System.Drawing.Size(41, 13);
      this._LabelServer.TabIndex = 21;
      this._LabelServer.Text = "Server:";
      // 
      // _LabelDatabase
      // 
      this._LabelDatabase.Anchor = System.Windows.Forms.AnchorStyles.Right;
      this._LabelDatabase.AutoSize = true;
      this._LabelDatabase.Location = new System.Drawing.Point(483, 36);
      this._LabelDatabase.Name = "_LabelDatabase";
      this._LabelDatabase.Size = new System.Drawing.Size(56, 13);
      this._LabelDatabase.TabIndex = 22;
      this._LabelDatabase.Text = "Database:";
      // 
      // _DatabaseComboBox
      // 
      this._DatabaseComboBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
      this._DatabaseComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this._DatabaseComboBox.FormattingEnabled = true;
      this._DatabaseComboBox.Location = new System.Drawing.Point(3, 32);
      this._DatabaseComboBox.Name = "_DatabaseComboBox";
      this._DatabaseComboBox.Size = new System.Drawing.Size(265, 21);
      this._DatabaseComboBox.TabIndex = 24;
      this._DatabaseComboBox.SelectedIndexChanged += new System.EventHandler(this._DatabaseComboBox_SelectedIndexChanged);
      // 
      // _ConnectButton
      // 
      this._ConnectButton.Anchor = System.Windows.Forms.AnchorStyles.Left;
      this._ConnectButton.AutoSize = true;
      this._ConnectButton.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
      this._ConnectButton.Location = new System.Drawing.Point(545, 3);
      this._ConnectButton.Name = "_ConnectButton";
      this._ConnectButton.Size = new System.Drawing.Size(57, 23);
      this._ConnectButton.TabIndex = 25;
      this._ConnectButton.Text = "Connect";
      this._ConnectButton.UseVisualStyleBackColor = true;
      this._ConnectButton.Visible = false;
      this._ConnectButton.Click += new System.EventHandler(this._ConnectButton_Click);
      // 
      // _ServerComboBox
      // 
      this._ServerComboBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
      this._ServerComboBox.ContextMenuStrip = this._ServerMenuStrip;
      this._ServerComboBox.FormattingEnabled = true;
      this._ServerComboBox.Location = new System.Drawing.Point(274, 4);
      this._ServerComboBox.Name = "_ServerComboBox";
      this._ServerComboBox.Size = new System.Drawing.Size(265, 21);
      this._ServerComboBox.TabIndex = 23;
      this._ServerComboBox.SelectedIndexChanged += new System.EventHandler(this._ServerComboBox_SelectedIndexChanged);
      this._ServerComboBox.KeyDown += new System.Windows.Forms.KeyEventHandler(this._ServerComboBox_KeyDown);
      this._ServerComboBox.Leave += new System.EventHandler(this._ServerComboBox_Leave);
      // 
      // _ServerMenuStrip
      // 
      this._ServerMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this._EditServerListMenuItem});
      this._ServerMenuStrip.Name = "_ServerMenuStrip";
      this._ServerMenuStrip.Size = new System.Drawing.Size(125, 26);
      // 
      // _EditServerListMenuItem
      // 
      this._EditServerListMenuItem.Name = "_EditServerListMenuItem";
      this._EditServerListMenuItem.Size = new System.Drawing.Size(124, 22);
      this._EditServerListMenuItem.Text = "Edit List...";
      this._EditServerListMenuItem.Click += new System.EventHandler(this._EditServerListMenuItem_Click);
      // 
      // tableLayoutPanel2
      // 
      this.tableLayoutPanel2.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
      this.tableLayoutPanel2.AutoSize = true;
      this.tableLayoutPanel2.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
      this.tableLayoutPanel2.ColumnCount = 2;
      this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
      this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
      this.tableLayoutPanel2.Controls.Add(this._ProgressSpinner, 0, 0);
      this.tableLayoutPanel2.Controls.Add(this._ApplyButton, 1, 0);
      this.tableLayoutPanel2.Location = new System.Drawing.Point(3, 103);
      this.tableLayoutPanel2.Name = "tableLayoutPanel2";
      this.tableLayoutPanel2.RowCount = 1;
      this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle());
      this.tableLayoutPanel2.Size = new System.Drawing.Size(629, 35);
      this.tableLayoutPanel2.TabIndex = 1;
      // 
      // _ProgressSpinner
      // 
      this._ProgressSpinner.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
      this._ProgressSpinner.AnimationSpeed = ((short)(25));
      this._ProgressSpinner.BackColor = System.Drawing.SystemColors.Control;
      this._ProgressSpinner.CirclesColor = System.Drawing.Color.FromArgb(((int)(((byte)(100)))), ((int)(((byte)(149)))), ((int)(((byte)(237)))));
      this._ProgressSpinner.Enabled = false;
      this._ProgressSpinner.Font = new System.Drawing.Font("Segoe UI", 10F);
      this._ProgressSpinner.IsTransperant = false;
      this._ProgressSpinner.Location = new System.Drawing.Point(3, 6);
      this._ProgressSpinner.Name = "_ProgressSpinner";
      this._ProgressSpinner.Size = new System.Drawing.Size(552, 23);
      this._ProgressSpinner.TabIndex = 19;
      this._ProgressSpinner.Text = "Loading...";
      this._ProgressSpinner.Visible = false;
      // 
      // _ApplyButton
      // 
      this._ApplyButton.Anchor = System.Windows.Forms.AnchorStyles.Right;
      this._ApplyButton.AutoSize = true;
      this._ApplyButton.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
      this._ApplyButton.Enabled = false;
      this._ApplyButton.Image = global::VELVATEC.Common.DB.Properties.Resources.database_lightning;
      this._ApplyButton.Location = new System.Drawing.Point(561, 3);
      this._ApplyButton.Name = "_ApplyButton";
      this._ApplyButton.Padding = new System.Windows.Forms.Padding(3);
      this._ApplyButton.Size = new System.Drawing.Size(65, 29);
      this._ApplyButton.TabIndex = 20;
      this._ApplyButton.Text = "Apply";
      this._ApplyButton.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
      this._ApplyButton.UseVisualStyleBackColor = true;
      this._ApplyButton.Click += new System.EventHandler(this._ApplyButton_Click);
      // 
      // _FileChooser
      // 
      this._FileChooser.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
      this._FileChooser.BrowseCaption = "Choose which SQL hotfix you\'ve been directed to apply:";
      this._FileChooser.BrowseFileFilter = "SQL Patch Files (*.sql)|*.sql";
      this._FileChooser.Enabled = false;
      this._FileChooser.Font = new System.Drawing.Font("Segoe UI", 10F);
      this._FileChooser.Label = "Hotfix File:";
      this._FileChooser.Location = new System.Drawing.Point(3, 65);
      this._FileChooser.MinimumSize = new System.Drawing.Size(128, 30);
      this._FileChooser.Name = "_FileChooser";
      this._FileChooser.Size = new System.Drawing.Size(629, 32);
      this._FileChooser.TabIndex = 1;
      this._FileChooser.PathChanged += new System.EventHandler(this._FileChooser_PathChanged);
      // 
      // _ProgressBar
      // 
      this._ProgressBar.Dock = System.Windows.Forms.DockStyle.Fill;
      this._ProgressBar.Location = new System.Drawing.Point(3, 144);
      this._ProgressBar.Name = "_ProgressBar";
      this._ProgressBar.Size = new System.Drawing.Size(629, 21);
      this._ProgressBar.TabIndex = 21;
      this._ProgressBar.Visible = false;
      // 
      // HotfixForm
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.AutoSize = true;
      this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
      this.ClientSize = new System.Drawing.Size(633, 166);
      this.Controls.Add(this._RootTableLayoutPanel);
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
      this.Icon = global::VELVATEC.Common.DB.Properties.Resources.database_lightning_icon;
      this.Name = "HotfixForm";
      this.Text = "Apply Database Hotfix:";
      this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.DatabaseDeleteForm_FormClosing);
      this.Load += new System.EventHandler(this.HotfixForm_Load);
      this.Shown += new System.EventHandler(this.HotfixForm_Shown);
      this._RootTableLayoutPanel.ResumeLayout(false);
      this._RootTableLayoutPanel.PerformLayout();
      this._TableLayoutPanelConn.ResumeLayout(false);
      this._TableLayoutPanelConn.PerformLayout();
      this._ServerMenuStrip.ResumeLayout(false);
      this.tableLayoutPanel2.ResumeLayout(false);
      this.tableLayoutPanel2.PerformLayout();
      this.ResumeLayout(false);
      this.PerformLayout();

    }

    #endregion
  }
}
