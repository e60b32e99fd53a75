/*
 * Lets a user pick a SQL Server, sign in with admin credentials, choose a database, view per-index
 * fragmentation and statistics dates in a grid, and then update statistics or rebuild and
 * reorganize indexes for each user table. Connecting and loading the grid run as delegate
 * BeginInvoke calls on pool threads. The two maintenance jobs run on BackgroundWorkers that share
 * one progress handler and one completion handler. Every change to which controls are enabled goes
 * through UIManagerShowView. The isConnected flag decides whether a Server press connects or
 * disconnects, and whether the grid reloads after a job.
 */
using DALRINOR.Common.DB.PCL;
using DALRINOR.Common.Extensions;
using DALRINOR.Common.PCL;
using DALRINOR.Common.Utils;
using DALRINOR.Common.WinForms;
using DALRINOR.Entity.Storage.TSQL;
using DALRINOR.WinForms.Controls;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.SqlClient;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using VELVATEC.Common.DB.Properties;
using static DALRINOR.Common.DB.PCL.DALUtils;
using static DALRINOR.Common.Extensions.PCL.StringExtensions;

namespace VELVATEC.Common.DB
{
   public partial class DatabaseDiagnosticsForm : DALRINORBaseForm
   {
      #region Members

      /// <summary>
      /// Sentinel entry kept last in the server list. Choosing or typing it opens the server
      /// browser instead of connecting, and GetRecentServersList strips any stored copy of it.
      /// </summary>
      public static readonly string BROWSE_FOR_SERVERS = "<Browse for more...>";

      /// <summary>
      /// States handed to UIManagerShowView, each mapping to a fixed set of enabled, disabled and
      /// visible controls.
      /// </summary>
      private enum UIViews
      {
         DISCONNECTED,
         CONNECTED,
         DISCONNECTING,
         CONNECTING,
         UPDATING_STATS,
         REBUILDING_INDICES
      };

      /// <summary>
      /// Drives the toggle on the Server button and the Enter key: true means the next press only
      /// switches the UI to DISCONNECTED, false means it calls ConnectToServer. It is set true only
      /// after the database list binds, and cleared on connection, query or job errors.
      /// </summary>
      private bool isConnected = false;

      /// <summary>
      /// Replaced with a new SqlDBConnectionInfo on each connect attempt, then filled with the
      /// server and copied admin credentials, and given its Database when one is chosen. The grid
      /// queries and maintenance commands run against it.
      /// </summary>
      private SqlServerConnectionInfo _ConnectionInfo;
      /// <summary>
      /// Bound to the server combo box, so inserts appear at once. Index 0 holds the -Server-
      /// placeholder, new servers are inserted at index 1, and the browse entry is appended at the
      /// end.
      /// </summary>
      private BindingList<string> _RecentServersList;
      private string _CurrentServerName = null;
      private const int _RowHeaderWidth = 65;
      /// <summary>
      /// Created once in the constructor. The buttons that start the workers are disabled during a
      /// run, which keeps RunWorkerAsync from being called on a busy worker.
      /// </summary>
      private BackgroundWorker _updateStatisticsBW;
      private BackgroundWorker _rebuildIndexesBW;
      /// <summary>
      /// Column positions in the grid bound from SQL_GET_DATA: position 3 is Average Fragment
      /// Percent and position 5 is Page Count, both read by CellPainting. Reordering that query's
      /// SELECT list moves these positions.
      /// </summary>
      private const int NAME_INDEX = 0, SCHEMA_INDEX = 1, PCT_FRAG_INDEX = 3, NUM_PAGES_INDEX = 5;
      private const string SERVER_WAIT_MSG = "Connecting to the Server...";
      private const string SERVER_MENU_OPTION = "-Server-";
      private string SQL_UPDATE = @"UPDATE STATISTICS [{0}].[{1}] WITH FULLSCAN";
      private string SQL_REBUILD = @"ALTER INDEX ALL ON [{0}].[{1}] REBUILD";
      /// <summary>
      /// Returns one row per index per object in the current database (DB_ID()), joined to
      /// sys.objects for the name and STATS_DATE, ordered most fragmented first. This result feeds
      /// the grid.
      /// </summary>
      private const string SQL_GET_DATA = "WITH cte ([object_id],index_id,avg_fragmentation_in_percent,fragment_count,page_count,avg_fragment_size_in_pages) " +
                                          "AS ( SELECT object_id, index_id, avg_fragmentation_in_percent, fragment_count,page_count,avg_fragment_size_in_pages " +
                                          "FROM sys.dm_db_index_physical_stats(DB_ID(),DEFAULT,DEFAULT,DEFAULT,DEFAULT) ) " +
                                          "SELECT cte.index_id AS 'Index ID', " +
                                          "cte.object_id AS 'Object ID', " +
                                          "sys.objects.name AS 'Object Name', " +
                                          "cte.avg_fragmentation_in_percent AS 'Average Fragment Percent' " +
                                          ",cte.fragment_count AS 'Fragment Count',page_count AS 'Page Count', " +
                                          "cte.avg_fragment_size_in_pages AS 'Average Fragment Size', " +
                                          "STATS_DATE(sys.objects.object_id, cte.index_id) AS 'Statistics Last Updated On' " +
                                          "FROM sys.objects " +
                                          "INNER JOIN cte ON sys.objects.object_id = cte.object_id " +
                                          "ORDER BY cte.avg_fragmentation_in_percent DESC ";

      /// <summary>
      /// Lists user tables (type 'U') with their schema. The statistics job reads the table name
      /// from column 0 and the schema from column 1 by position.
      /// </summary>
      private const string SQL_GET_IDS = "SELECT  sys.objects.name, " +
                                         "sys.schemas.name AS schema_name " +
                                         "FROM    sys.objects INNER JOIN sys.schemas " +
                                         "ON sys.objects.schema_id = sys.schemas.schema_id " +
                                         "WHERE sys.objects.type = 'U'";

      /// <summary>
      /// A row turns red in CellPainting only when its page count is at least NUM_PAGES_THRESHOLD,
      /// so small indexes stay uncoloured however fragmented they are.
      /// </summary>
      private const int FRAG_THRESHOLD = 0, NUM_PAGES_THRESHOLD = 1000;
      /// <summary>
      /// Shared zero-length parameter list for queries that take no parameters.
      /// </summary>
      private static readonly object[] EMPTY_OBJECT_ARRAY = new object[0];
      #endregion

      #region Constructor

      /// <summary>
      /// connectionInfo is only a starting value; ConnectToServer replaces it with a fresh object
      /// built for the chosen server.
      /// </summary>
      public DatabaseDiagnosticsForm( SqlServerConnectionInfo connectionInfo )
      {
         try
         {
            InitializeComponent();

            // Set up the data grid right off...
            _DiagnosticsDataGridView.SetDataGridViewDefaults();

            _ConnectionInfo = connectionInfo;
            // Both workers use the same completion and progress handlers and differ only in
            // DoWork. WorkerReportsProgress must stay true, or ReportProgress throws.
            _updateStatisticsBW = new BackgroundWorker();
            _updateStatisticsBW.RunWorkerCompleted += new RunWorkerCompletedEventHandler( BW_RunWorkerCompleted );
            _updateStatisticsBW.ProgressChanged += new ProgressChangedEventHandler( BW_ProgressChanged );
            _updateStatisticsBW.DoWork += new DoWorkEventHandler( _updateStatisticsBW_DoWork );
            _updateStatisticsBW.WorkerReportsProgress = true;
            _updateStatisticsBW.WorkerSupportsCancellation = true;


            _rebuildIndexesBW = new BackgroundWorker();
            _rebuildIndexesBW.RunWorkerCompleted += new RunWorkerCompletedEventHandler( BW_RunWorkerCompleted );
            _rebuildIndexesBW.ProgressChanged += new ProgressChangedEventHandler( BW_ProgressChanged );
            _rebuildIndexesBW.DoWork += new DoWorkEventHandler( _rebuildIndexesBW_DoWork );
            _rebuildIndexesBW.WorkerReportsProgress = true;
            _rebuildIndexesBW.WorkerSupportsCancellation = true;

            // Builds the list as placeholder, recent servers, then browse entry. For servers A and
            // B this gives -Server-, A, B, <Browse for more...>.
            _RecentServersList = new BindingList<string>( GetRecentServersList() );
            _RecentServersList.Insert( 0, SERVER_MENU_OPTION );
            _RecentServersList.Add( BROWSE_FOR_SERVERS );

            _DiagnosticsDataGridView.ClipboardCopyMode = DataGridViewClipboardCopyMode.EnableWithAutoHeaderText;

            using ( new HushHelper( _ServerComboBox ) )
            {
               _ServerComboBox.DataSource = _RecentServersList;
            }

            if ( !_CurrentServerName.IsNullOrEmpty() )
            {
               if ( !_CurrentServerName.Equals( SERVER_MENU_OPTION ) )
               {
                  _ServerComboBox.Text = _CurrentServerName;
               }
            }
         }
         catch ( Exception ex )
         {
            // Any setup failure is shown, and the form falls back to the disconnected layout,
            // which also selects the placeholder at index 0.
            ex.DisplayException( this );
            isConnected = false;
            UIManagerShowView( UIViews.DISCONNECTED );
         }
      }
      #endregion

      #region Events

      /// <summary>
      /// Same toggle as Enter in the server box. Disconnecting only resets the UI and the flag.
      /// Connecting starts ConnectToServer, which returns before the connection is made.
      /// </summary>
      private void _Server_ButtonClick( object sender, EventArgs e )
      {
         if ( isConnected )
         {
            isConnected = false;
            UIManagerShowView( UIViews.DISCONNECTED );
         }
         else
         {
            try
            {
               ConnectToServer();
            }
            catch ( Exception ex )
            {
               CommonUtils.DisplayException( ex, this );
               isConnected = false;
               UIManagerShowView( UIViews.DISCONNECTED );
            }
         }
      }

      /// <summary>
      /// Reacts only to Enter ('\r'); other keys go through to normal combo box editing, so a typed
      /// server name connects on Enter.
      /// </summary>
      private void _ServerComboBox_KeyPress( object sender, KeyPressEventArgs e )
      {
         if ( e.KeyChar == '\r' )
         {
            if ( isConnected )
            {
               isConnected = false;
               UIManagerShowView( UIViews.DISCONNECTED );
            }
            else
            {
               try
               {
                  ConnectToServer();
               }
               catch ( Exception ex )
               {
                  CommonUtils.DisplayException( ex, this );
                  UIManagerShowView( UIViews.DISCONNECTED );
               }
            }
         }
      }

      /// <summary>
      /// Fires when the database list is bound or changed, and ignores a null selection such as the
      /// one left after DataSource is cleared. A chosen database is stored on _ConnectionInfo and
      /// the grid reloads in the background. The view stays CONNECTING until UpdateDataView's
      /// callback switches it.
      /// </summary>
      private void _DatabaseComboBox_SelectedIndexChanged( object sender, EventArgs e )
      {
         string selectedItem = String.Empty;

         try
         {
            if ( this._DatabaseComboBox.SelectedItem != null )
            {
               UIManagerShowView( UIViews.CONNECTING );

               selectedItem = this._DatabaseComboBox.SelectedItem.ToString();

               _ConnectionInfo.Database = selectedItem;

               UpdateDataView();

            }
         }
         catch ( Exception ex )
         {
            ex.DisplayException( this );
            isConnected = false;
            UIManagerShowView( UIViews.DISCONNECTED );
         }

      }

      /// <summary>
      /// This job reports progress up to 999 on the 0 to 1000 bar, and the grid reloads in
      /// BW_RunWorkerCompleted.
      /// </summary>
      private void _UpdateStatsButton_Click( object sender, EventArgs e )
      {
         UIManagerShowView( UIViews.UPDATING_STATS );
         _updateStatisticsBW.RunWorkerAsync(); // No Wait
      }

      /// <summary>
      /// The label starts empty and the worker fills it with each table name; the completion
      /// handler hides it and restores the cursor.
      /// </summary>
      private void _RebuildIndiciesButton_Click( object sender, EventArgs e )
      {
         Cursor = Cursors.WaitCursor;
         _ProgressLabel.Text = string.Empty; 
         _ProgressLabel.Visible = true;
         UIManagerShowView( UIViews.REBUILDING_INDICES );
         _rebuildIndexesBW.RunWorkerAsync(); // No Wait
      }

      /// <summary>
      /// Runs as a background task and rebuild all the index for this database
      /// that have a fragmentation > 10
      /// </summary>
      /// <param name="sender"></param>
      /// <param name="e"></param>
      private void _rebuildIndexesBW_DoWork( object sender, DoWorkEventArgs e )
      {
         try
         {
            // This local query is used here instead of the grid query field. It returns one row
            // per table with the table's highest fragmentation over non-heap indexes (index_id >
            // 0), keeping only tables above 10 percent.
            string SQL_GET_DATA = @"WITH cte ([object_id],index_id,avg_fragmentation_in_percent,fragment_count,page_count,avg_fragment_size_in_pages) 
                                                AS 
                                                ( 
                                                    SELECT object_id, index_id, avg_fragmentation_in_percent, fragment_count,page_count,avg_fragment_size_in_pages 
                                                    FROM sys.dm_db_index_physical_stats(DB_ID(),DEFAULT,DEFAULT,DEFAULT,DEFAULT) 
                                                )  
                                                SELECT sys.objects.name AS 'Name', sys.schemas.name AS 'schema_name',
                                                Max(avg_fragmentation_in_percent) AS avg_fragmentation_in_percent
                                                FROM sys.objects 
                                                INNER JOIN cte ON sys.objects.object_id = cte.object_id 
                                                INNER JOIN sys.schemas ON sys.objects.Schema_id=sys.schemas.schema_ID
                                                WHERE index_id>0 AND avg_fragmentation_in_percent>10
                                                GROUP BY sys.objects.name, sys.schemas.name
                                                ORDER BY avg_fragmentation_in_percent DESC ";

            // The table is disposed when the loop ends, and its rows are read only on this worker
            // thread.
            using ( DataTable tablesToRebuild = Inline.GetDataTable(
               _ConnectionInfo, SQL_GET_DATA, EMPTY_OBJECT_ARRAY ) )
            {
               // Reorganize the indexes of tables fragmented up to 30%, rebuild those above 30%
               int nCurrentRow = 0;
               // With no qualifying tables the loop never runs, so the division below never sees
               // zero rows.
               int nRows = tablesToRebuild.Rows.Count;

               foreach ( DataRow r in tablesToRebuild.Rows )
               {
                  nCurrentRow++;

                  // Reports progress before working on each table: with 4 tables the values are
                  // 25, 50, 75 and 100.
                  _rebuildIndexesBW.ReportProgress( nCurrentRow * 100 / nRows );

                  string tableName = r[ "name" ].ToString();

                  // Blocks until the label shows the table name, so the label matches the table
                  // being processed.
                  this.DoOnUIThread( () =>
                  {
                     _ProgressLabel.Text = tableName;
                  }, runSynchronously: true );

                  try
                  {
                     decimal pctFrag = new decimal();

                     // A value that does not parse leaves pctFrag at 0, which takes the REORGANIZE
                     // branch.
                     decimal.TryParse( r[ "avg_fragmentation_in_percent" ].ToString(), out pctFrag );

                     string command;

                     // Above 30 percent the indexes are rebuilt with fill factor 80; from 10 to 30
                     // percent they are reorganized. For example, 45.2 rebuilds and 12.5
                     // reorganizes.
                     if ( pctFrag > 30 )
                     {
                        // Doubling ']' escapes it inside the bracket-quoted schema and table
                        // names, so a name such as a]b becomes [a]]b].
                        command = string.Format( @"ALTER INDEX ALL ON [{0}].[{1}] REBUILD WITH (FILLFACTOR = 80)",
                                    r[ "schema_name" ].ToString().Replace( "]", "]]" ),
                                    tableName.Replace( "]", "]]" ) );
                     }
                     else
                     {
                        command = string.Format( @"ALTER INDEX ALL ON [{0}].[{1}] REORGANIZE",
                                    r[ "schema_name" ].ToString().Replace( "]", "]]" ),
                                    tableName.Replace( "]", "]]" ) );
                     }

                     // The commandTimeout of 300 is passed to Inline.ExecuteNonQuery, and the
                     // returned row count is not used.
                     int effectedRows = Inline.ExecuteNonQuery( _ConnectionInfo, command, commandTimeout: 300, parameters: EMPTY_OBJECT_ARRAY );
                  }
                  catch ( SqlException ex )
                  {
                     // A SQL error on one table is traced and the loop moves on to the next table.
                     // Other exception types escape to the outer catch and end the job.
                     Trace.WriteLine( "Swallowed exception (" + ex.GetType().Name + ") Rebuilding index for " + r[ "name" ].ToString() + ": " + ex.ToString(), typeof( DatabaseDiagnosticsForm ).Name );
                  }

               }
            }
         }
         catch ( Exception ex )
         {
            // This runs on the worker thread, so UI work is marshalled back. The worker waits
            // until the error dialog is closed and the disconnected view is shown, so completion
            // sees isConnected false.
            this.DoOnUIThread( () =>
            {
               ex.DisplayException( this );
               isConnected = false;
               _rebuildIndexesBW.CancelAsync();
               UIManagerShowView( UIViews.DISCONNECTED );
               Cursor = Cursors.Default;
               _ProgressLabel.Visible = false;
            }, runSynchronously: true );
         }
      }

      /// <summary>
      /// Runs UPDATE STATISTICS WITH FULLSCAN on each user table listed by SQL_GET_IDS, checking
      /// for cancellation before each table. An error ends the job after it is shown on the UI
      /// thread.
      /// </summary>
      private void _updateStatisticsBW_DoWork( object sender, DoWorkEventArgs e )
      {
         DataTable identifiers;

         // This local format string is the one used below; {0} is the schema and {1} the table.
         string SQL_UPDATE = @"UPDATE STATISTICS [{0}].[{1}] WITH FULLSCAN";

         string identifier = string.Empty;
         string userSchema = string.Empty;

         try
         {
            identifiers = Inline.GetDataTable( _ConnectionInfo, SQL_GET_IDS );

            for ( int i = 0; i < identifiers.Rows.Count; i++ )
            {
               // Cancellation is checked only between tables, so a running UPDATE STATISTICS
               // finishes first. e.Cancel then marks the result as cancelled for the completion
               // handler.
               if ( _updateStatisticsBW.CancellationPending )
               {
                  e.Cancel = true;
                  break;
               }
               else
               {
                  identifier = identifiers.Rows[ i ].ItemArray[ 0 ].ToString();
                  userSchema = identifiers.Rows[ i ].ItemArray[ 1 ].ToString();

                  // Names are escaped the same way as in the index job, by doubling any ']'.
                  DALUtils.ExecuteNonQuery( _ConnectionInfo, string.Format( SQL_UPDATE, userSchema.Replace( "]", "]]" ), identifier.Replace( "]", "]]" ) ), CommandType.Text );
                  // Progress is reported after each table as i / count * 1000. With 4 tables this
                  // gives 0, 250, 500 and 750, so the bar stays below its 1000 maximum until
                  // completion resets it.
                  _updateStatisticsBW.ReportProgress( (int) ( (double) i / identifiers.Rows.Count * 1000 ) );
               }
            }
         }
         catch ( Exception ex )
         {
            // Blocks until the error is shown and the view is disconnected, so isConnected is
            // false by the time the completion handler checks it.
            this.DoOnUIThread( () =>
            {
               ex.DisplayException( this );
               isConnected = false;
               UIManagerShowView( UIViews.DISCONNECTED );
            }, runSynchronously: true );
         }
      }

      /// <summary>
      /// Both workers share this handler, so the grid reloads after either statistics or index
      /// work. It still runs after an error or a cancel, but reloads only while still connected.
      /// </summary>
      private void BW_RunWorkerCompleted( object sender, RunWorkerCompletedEventArgs e )
      {
         if ( isConnected )
            UpdateDataView();
         // Resets the bar and cursor and hides the label, whichever worker finished.
         _DiagnosticsProgressBar.Value = 0;
         Cursor = Cursors.Default;
         _ProgressLabel.Visible = false;
      }

      /// <summary>
      /// Raised on the UI thread for both workers, and the value must stay within the bar's 0 to
      /// 1000 range.
      /// </summary>
      private void BW_ProgressChanged( object sender, ProgressChangedEventArgs e )
      {
         _DiagnosticsProgressBar.Visible = true;
         _DiagnosticsProgressBar.Value = e.ProgressPercentage;
         _DiagnosticsProgressBar.Update();
      }

      /// <summary>
      /// Header cells (row index below zero) are skipped. A row is painted red when its
      /// fragmentation is above 0 and its page count is not under 1000. For example, 5.3 percent on
      /// 2400 pages turns red, while 80 percent on 200 pages does not.
      /// </summary>
      private void _DiagnosticsDataGridView_CellPainting( object sender, DataGridViewCellPaintingEventArgs e )
      {
         if ( e.RowIndex < 0 )
            return;

         if ( double.Parse( _DiagnosticsDataGridView.Rows[ e.RowIndex ].Cells[ PCT_FRAG_INDEX ].Value.ToString() ) > 0
           && !( int.Parse( _DiagnosticsDataGridView.Rows[ e.RowIndex ].Cells[ NUM_PAGES_INDEX ].Value.ToString() ) < NUM_PAGES_THRESHOLD ) )
            _DiagnosticsDataGridView.Rows[ e.RowIndex ].DefaultCellStyle.ForeColor = Color.Red;
      }

      /// <summary>
      /// Only the browse entry acts on selection; choosing a server name waits for the button or
      /// Enter. Selecting the browse entry reaches BrowseForServers through ConnectToServer, since
      /// the box text then equals that entry.
      /// </summary>
      private void _ServerComboBox_SelectedIndexChanged( object sender, EventArgs e )
      {
         if ( _ServerComboBox.SelectedItem.ToString().Equals( BROWSE_FOR_SERVERS ) )
         {
            ConnectToServer();
         }
      }

      private void Form_Load( object sender, EventArgs e )
      {
         this.ScaleFormControlImages();
      }
      #endregion
      #region Private Methods

      /// <summary>
      /// Drops blank entries and any case variant of the browse entry from the stored list, since
      /// the constructor appends its own browse entry.
      /// </summary>
      private List<string> GetRecentServersList()
      {
         List<string> servers = CommonDBUtils.GetRecentServersList();

         // Filter out any blank entries and the browse option...
         return servers.Where( item => !item.Trim().IsNullOrEmpty()
             && !item.EqualsIgnoreCase( BROWSE_FOR_SERVERS ) ).ToList();
      }

      /// <summary>
      /// Shows the server browser, and on OK adds a new choice at index 1 under the placeholder. On
      /// cancel, server stays a single space, which ConnectToServer trims to empty and ignores, so
      /// nothing connects.
      /// </summary>
      private void BrowseForServers()
      {
         string server = " ";

         using ( BrowseForServersForm form = new BrowseForServersForm() )
         {
            if ( form.ShowDialog( this ) == DialogResult.OK )
            {
               server = form.SelectedServer;

               if ( !this._RecentServersList.Contains( server ) )
               {
                  _RecentServersList.Insert( 1, server );
               }
            }
         }

         using ( new HushHelper( _ServerComboBox ) )
         {
            this._ServerComboBox.Text = server;
         }

         ConnectToServer();
      }

      /// <summary>
      /// Ignores empty text and the placeholder, and hands the browse entry to BrowseForServers.
      /// Otherwise it shows CONNECTING and fetches admin credentials and the database list on pool
      /// threads. It returns at once; the outcome reaches the UI through DoOnUIThread in the
      /// callback.
      /// </summary>
      private void ConnectToServer()
      {
         SqlServerConnectionInfo adminConn = null;
         SynchronizationContext context;

         bool allGood = false;

         string server = this._ServerComboBox.Text.Trim();

         if ( server.IsNullOrEmpty() )
         {
            return;
         }

         if ( server.Equals( SERVER_MENU_OPTION ) )
         {
            return;
         }

         if ( server == BROWSE_FOR_SERVERS )
         {
            BrowseForServers();
         }
         else
         {
            UIManagerShowView( UIViews.CONNECTING );

            // Captured on the UI thread and passed to GetAdminCredentials, which runs off that
            // thread.
            context = SynchronizationContext.Current;

            MethodInvoker doIt = new MethodInvoker(
             () =>
             {
                try
                {
                   _ConnectionInfo = new SqlDBConnectionInfo();

                   // A null result leaves allGood false, so the callback ends in the disconnected
                   // view.
                   adminConn = SqlServerConnectionInfo.GetAdminCredentials( server, context, allowCreate: true );

                   if ( adminConn != null )
                   {
                      _ConnectionInfo.Server = server;
                      _ConnectionInfo.CopyCredentials( adminConn );
                   }
                   else
                   {
                      allGood = false;
                      return;
                   }
                   allGood = true;
                }
                catch ( Exception ex )
                {
                   // Errors here are shown without blocking. allGood stays false, so the callback
                   // still switches to the disconnected view.
                   this.DoOnUIThread( () =>
                   {
                      ex.DisplayException( this );
                   } );
                }
             } );

            // Runs on a pool thread after doIt finishes, and reads the allGood and adminConn
            // values that doIt wrote.
            AsyncCallback cb = ( ar ) =>
             {
                try
                {
                   // doIt catches its own exceptions, so the catch below handles failures raised
                   // from here on, such as from ListDatabases.
                   doIt.EndInvoke( ar );

                   // Clears the database list synchronously before it is refilled or the view is
                   // disconnected.
                   this.DoOnUIThread( () =>
                    {
                       _DatabaseComboBox.DataSource = null;
                    }, runSynchronously: true );

                   if ( allGood )
                   {
                      // The database list is fetched on this pool thread with the admin
                      // credentials, then bound on the UI thread.
                      var databases = adminConn.ListDatabases();

                      this.DoOnUIThread( () =>
                      {
                         // Binding can select the first database and raise SelectedIndexChanged,
                         // which then loads that database's grid.
                         _DatabaseComboBox.DataSource = databases;
                         isConnected = true;
                         UIManagerShowView( UIViews.CONNECTED );

                         // Puts the current server just below the placeholder if it is not already
                         // listed.
                         if ( !_RecentServersList.Contains( _ServerComboBox.Text ) )
                            _RecentServersList.Insert( 1, _ServerComboBox.Text );
                      } );
                   }
                   else
                   {
                      this.DoOnUIThread( () =>
                       {
                          isConnected = false;
                          UIManagerShowView( UIViews.DISCONNECTED );
                       } );
                   }
                }
                catch ( Exception ex )
                {
                   this.DoOnUIThread( () =>
                    {
                       ex.DisplayException( this );
                       isConnected = false;
                       UIManagerShowView( UIViews.DISCONNECTED );
                    } );
                }
             };

            doIt.BeginInvoke( cb, null );
         }
      }

      /// <summary>
      /// Loads SQL_GET_DATA for _ConnectionInfo on a pool thread and binds it synchronously on the
      /// UI thread. The callback then shows CONNECTED, or after a failure clears isConnected and
      /// shows DISCONNECTED.
      /// </summary>
      private void UpdateDataView()
      {
         DataTable table;

         // Written by the worker delegate and read in the callback, which runs only after the
         // delegate completes.
         bool allGood = true;

         MethodInvoker updateView = new MethodInvoker(
             () =>
             {
                try
                {
                   table = Inline.GetDataTable( _ConnectionInfo, SQL_GET_DATA );

                   this.DoOnUIThread( () =>
                    {
                       _DiagnosticsDataGridView.DataSource = table;
                    }, runSynchronously: true );
                }
                catch ( Exception ex )
                {
                   allGood = false;
                   this.DoOnUIThread( () =>
                    {
                       ex.DisplayException( this );
                    } );
                }
             } );

         AsyncCallback cb = ( ar ) =>
         {
            // updateView catches its own exceptions, so EndInvoke here only finishes the call.
            updateView.EndInvoke( ar );

            if ( allGood )
            {
               this.DoOnUIThread( () =>
               {
                  UIManagerShowView( UIViews.CONNECTED );
               } );
            }
            else
            {
               // This flag is written on the pool thread, before the UI switches.
               isConnected = false;
               this.DoOnUIThread( () =>
               {
                  UIManagerShowView( UIViews.DISCONNECTED );
               } );
            }
         };

         updateView.BeginInvoke( cb, null );
      }

      /// <summary>
      /// The single place that decides which controls are enabled for a state. CONNECTED and
      /// DISCONNECTED also swap the Server button image between cancel and accept, showing which
      /// way the next press goes.
      /// </summary>
      private void UIManagerShowView( UIViews view )
      {
         switch ( view )
         {
            case UIViews.CONNECTED:
               _ServerButton.Enabled = true;
               _ServerComboBox.Enabled = false;
               _DatabaseComboBox.Enabled = true;
               _ServerButton.Image = Resources.cancel;
               _RebuildIndiciesButton.Enabled = true;
               _DiagnosticsDataGridView.Enabled = true;
               _UpdateStatsButton.Enabled = true;
               _DiagnosticsProgressBar.Visible = false;
               break;
            case UIViews.DISCONNECTED:
               // Selecting the placeholder raises the server box's SelectedIndexChanged, which
               // does nothing because the placeholder is not the browse entry.
               _ServerComboBox.SelectedIndex = 0; // "-Server-"
               _ServerButton.Enabled = true;
               _ServerButton.Image = Resources.accept;
               _ServerComboBox.Enabled = true;
               _DatabaseComboBox.Enabled = false;
               // Clearing the data sources empties both lists, and the database box handler
               // ignores the null selection this leaves.
               _DatabaseComboBox.DataSource = null;
               _DiagnosticsDataGridView.DataSource = null;
               _RebuildIndiciesButton.Enabled = false;
               _DiagnosticsDataGridView.Enabled = false;
               _UpdateStatsButton.Enabled = false;
               _DiagnosticsProgressBar.Visible = false;
               break;
            case UIViews.CONNECTING:
               _ServerButton.Enabled = false;
               _ServerComboBox.Enabled = false;
               _DatabaseComboBox.Enabled = false;
               _RebuildIndiciesButton.Enabled = false;
               _DiagnosticsDataGridView.Enabled = false;
               _UpdateStatsButton.Enabled = false;
               _DiagnosticsProgressBar.Visible = false;
               break;
            case UIViews.DISCONNECTING:
               _ServerButton.Enabled = false;
               _ServerComboBox.Enabled = false;
               _DatabaseComboBox.Enabled = false;
               _DatabaseComboBox.DataSource = null;
               _DiagnosticsDataGridView.DataSource = null;
               _RebuildIndiciesButton.Enabled = false;
               _DiagnosticsDataGridView.Enabled = false;
               _UpdateStatsButton.Enabled = false;
               _DiagnosticsProgressBar.Visible = false;
               break;
            // Both job states lock every control and show the progress bar; they differ only in
            // which job is running.
            case UIViews.UPDATING_STATS:
               _ServerButton.Enabled = false;
               _ServerComboBox.Enabled = false;
               _DatabaseComboBox.Enabled = false;
               _RebuildIndiciesButton.Enabled = false;
               _DiagnosticsDataGridView.Enabled = false;
               _UpdateStatsButton.Enabled = false;
               this._DiagnosticsProgressBar.Visible = true;
               _DiagnosticsProgressBar.Width = 570;
               break;
            case UIViews.REBUILDING_INDICES:
               _ServerButton.Enabled = false;
               _ServerComboBox.Enabled = false;
               _DatabaseComboBox.Enabled = false;
               _RebuildIndiciesButton.Enabled = false;
               _DiagnosticsDataGridView.Enabled = false;
               _UpdateStatsButton.Enabled = false;
               this._DiagnosticsProgressBar.Visible = true;
               _DiagnosticsProgressBar.Width = 570;
               break;
         }
      }
      #endregion
   }
}
