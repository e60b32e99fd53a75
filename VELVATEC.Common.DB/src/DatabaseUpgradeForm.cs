/*
 * A dialog that connects to a SQL server, lists its databases through a name filter, and raises
 * the chosen database's compatibility level to the server's. Choosing or typing a server calls
 * ConnectToServer, which looks up admin credentials on a background thread. Its callback fills the
 * database list on the UI thread. Picking a database writes the name into _ConnectionInfo, which
 * the upgrade button then passes to SMO.UpgradeDBCompatibility, also off the UI thread. ToggleBusy
 * sets _IsBizzy, which blocks closing and stops server selection changes from reconnecting while
 * either job runs.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

using DALRINOR.Common.Extensions;
using DALRINOR.Common.Extensions.PCL;
using DALRINOR.Common.Utils;
using DALRINOR.Common.WinForms;
using DALRINOR.Entity.Storage.TSQL;
using DALRINOR.Common.DB.PCL;
using DALRINOR.WinForms.Controls;

namespace VELVATEC.Common.DB {
	public class DatabaseUpgradeForm : DALRINORBaseForm {
		//===== Constructors
		public DatabaseUpgradeForm()
			: this(null, null) { }
		public DatabaseUpgradeForm(Predicate<string> isValidDB)
			: this(null, isValidDB) { }
		public DatabaseUpgradeForm(SqlDBConnectionInfo connectionInfo)
			: this(connectionInfo, null) { }

		public DatabaseUpgradeForm(SqlDBConnectionInfo defaultConnectionInfo, Predicate<string> isValidDB) {
			InitializeComponent();

			// Only the server name is kept; it is put into the server box in the Shown handler,
			// and credentials are fetched later by ConnectToServer.
			if (defaultConnectionInfo != null) {
				_CurrentServerName = defaultConnectionInfo.Server;
			}

			// With no caller filter, every database except tempdb and master, compared ignoring
			// case, is listed.
			if (isValidDB == null) {
				_IsValidDB = delegate(string dbName) {
					return !dbName.EqualsIgnoreCase("tempdb") && !dbName.EqualsIgnoreCase("master");
				};
			}
			else _IsValidDB = isValidDB;
		}
		//===== Fields
		public static readonly string BROWSE_FOR_SERVERS = "<Browse for more...>";

		//===== Locals
		private SqlDBConnectionInfo _ConnectionInfo;
		private Predicate<string> _IsValidDB;
		/// <summary>
		/// True from ToggleBusy(true) until the background job's UI-thread completion calls
		/// ToggleBusy(false).
		/// </summary>
		private bool _IsBizzy = false;
		private string _CurrentServerName;
		/// <summary>
		/// Bound to the server box: a blank entry at index 0, then recent servers, then
		/// BROWSE_FOR_SERVERS last; browsed servers are inserted at index 1.
		/// </summary>
		private BindingList<String> _RecentServersList;
		private IContainer components = null;

		//===== Controls
		private TableLayoutPanel _TableLayoutPanel;
		private Panel _DividerPanel;
		private Button _UpgradeDatabaseButton;
		private ProgressSpinnerControl _ProgressSpinner;
		private Label _LabelServer;
		private Label _LabelDatabase;
		private ComboBox _DatabaseComboBox;
		private Button _ConnectButton;
		private ComboBox _ServerComboBox;

		//===== EventHandlers
		private void _ConnectButton_Click(object sender, EventArgs e) {
			try {
				if (_ServerComboBox.Text.Trim() == string.Empty) {
					MessageBox.Show(this, "You must enter or select a server to connect to.",
							"Connect to Server", MessageBoxButtons.OK, MessageBoxIcon.Hand);
					_ServerComboBox.Focus();
					return;
				}

				ConnectToServer();
			}
			catch (Exception ex) {
				CommonUtils.DisplayException(ex, this);
			}
		}

		private void _DatabaseComboBox_SelectedIndexChanged(object sender, EventArgs e) {
			try {
				string dbName = string.Empty;
				if (this._DatabaseComboBox.SelectedItem != null) {
					dbName = this._DatabaseComboBox.SelectedItem.ToString();
				}
				// Clearing the list before a reconnect leaves SelectedItem null, so an empty name
				// is stored rather than the previous database.
				_ConnectionInfo.Database = dbName;
			}
			catch (Exception ex) {
				CommonUtils.DisplayException(ex, this);
			}
		}

		private void DatabaseDeleteForm_FormClosing(object sender, FormClosingEventArgs e) {
			try {
				// Closing is refused while a connect or upgrade runs, because its callback still
				// updates this form's controls.
				if (_IsBizzy) {
					e.Cancel = true;
				}
			}
			catch (Exception ex) {
				CommonUtils.DisplayException(ex, this);
			}
		}
		private void DatabaseDeleteForm_Load(object sender, EventArgs e) {
			try {
				if (Parent == null) CenterToScreen();
				Utilities.ScaleFormControlImages(this);
			}
			catch (Exception ex) {
				CommonUtils.DisplayException(ex, this);
			}
		}
		private void DatabaseDeleteForm_Shown(object sender, EventArgs e) {
			// The database box and upgrade button stay disabled until a connection succeeds.
			ToggleControlsForConnection(false);
			_RecentServersList = new BindingList<string>(GetRecentServersList());
			_RecentServersList.Insert(0, " ");
			_RecentServersList.Add(BROWSE_FOR_SERVERS);
			// Inside this scope IsKeyHushed is true, so the selection change raised by binding
			// does not start a connection.
			using (new DALRINOR.Common.PCL.HushHelper(_ServerComboBox)) {
				_ServerComboBox.DataSource = _RecentServersList;
			}
			if (!_CurrentServerName.IsNullOrEmpty()) {
				_ServerComboBox.Text = _CurrentServerName;
			}
		}

		private void _ServerComboBox_KeyDown(object sender, KeyEventArgs e) {
			try {
				if (e.KeyCode == Keys.Return || e.KeyCode == Keys.Return) {
					ConnectToServer();
				}
				else {
					// Any other key that leaves the text different from the connected server
					// disables the database controls until a reconnect.
					if (_ConnectionInfo == null || _ConnectionInfo.Server != _ServerComboBox.Text) {
						ToggleControlsForConnection(false);
					}
				}
			}
			catch (Exception ex) {
				CommonUtils.DisplayException(ex, this);
			}
		}
		private void _ServerComboBox_Leave(object sender, EventArgs e) {
			if (Disposing || IsDisposed || _IsBizzy) { }
			else if (_ConnectionInfo == null || _ConnectionInfo.Server != _ServerComboBox.Text) {
				ToggleControlsForConnection(false);
				// Shows Connect so a typed server name can be connected without pressing Return.
				_ConnectButton.Visible = true;
			}
		}
		private void _ServerComboBox_SelectedIndexChanged(object sender, EventArgs e) {
			try {
				if (DALRINOR.Common.PCL.HushHelper.IsKeyHushed(_ServerComboBox) || _IsBizzy) return;
				ConnectToServer();
			}
			catch (Exception ex) {
				CommonUtils.DisplayException(ex, this);
			}
		}
		private void _UpgradeDatabaseButton_Click(object sender, EventArgs e) {
			if (!_ConnectionInfo.IsValidState) {
				MessageBox.Show(this, "You must select a valid Server/Database.", "Invalid Connection Info.", MessageBoxButtons.OK, MessageBoxIcon.Hand);
				return;
			}

			string msg = string.Format("Upgrade database: {0} on server: {1}?{2}{2}This will bump the compatibility level for the database to that of the server.", _ConnectionInfo.Database, _ConnectionInfo.Server, Environment.NewLine);
			DialogResult result = MessageBox.Show(this, msg, "Upgrade Database",
					 MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2);
			if (result == DialogResult.No) return;

			bool upgraded = false;
			try {
				// Runs on a thread-pool thread through BeginInvoke; exceptions are shown here, so
				// upgraded stays false after a failure.
				System.Windows.Forms.MethodInvoker dropIt = delegate {
					try {
						upgraded = SMO.UpgradeDBCompatibility(_ConnectionInfo);
					}
					catch (Exception ex) {
						CommonUtils.DisplayException(ex, this);
					}
				};
				AsyncCallback whenDone = delegate(IAsyncResult ar) {
					dropIt.EndInvoke(ar);
					this.DoOnUIThread(
						delegate() {
							if (upgraded) MessageBox.Show(this, "Database: " + _ConnectionInfo.Database + " successfully upgraded.", "Database Upgraded", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
							else {
								// A failed upgrade reports SMO.LastException when it is set,
								// otherwise a generic warning.
								if (SMO.LastException != null) CommonUtils.DisplayException(SMO.LastException, this);
								else MessageBox.Show(this, "Unable to upgrade database [" + _ConnectionInfo.Database + "].", "Cannot Upgrade Database", MessageBoxButtons.OK, MessageBoxIcon.Warning);
							}
							// Re-enables the controls only after the result has been shown.
							ToggleBusy(false);
						}, false
						);
				};

				// The text is set before ToggleBusy makes the spinner visible.
				_ProgressSpinner.Text = "Upgrading database...";
				ToggleBusy(true);
				dropIt.BeginInvoke(whenDone, null);
			}
			catch (Exception ex) {
				CommonUtils.DisplayException(ex, this);
			}
		}
		//===== Functions
		private void BrowseForServers() {
			// Starts as the blank entry, so a cancelled browse sets the text to " ", which
			// ConnectToServer trims to empty and returns after disabling the database controls.
			string selectedServer = " ";
			using (BrowseForServersForm form = new BrowseForServersForm()) {
				if (form.ShowDialog(this) == DialogResult.OK) {
					selectedServer = form.SelectedServer;
					if (!_RecentServersList.Contains(selectedServer)) {
						// Index 1 keeps the new server after the blank entry; Contains compares
						// case-sensitively.
						_RecentServersList.Insert(1, selectedServer);
					}
				}
			}

			// Hushed so the text change does not trigger a connect; ConnectToServer is then called
			// exactly once below.
			using (new DALRINOR.Common.PCL.HushHelper(_ServerComboBox)) {
				_ServerComboBox.Text = selectedServer;
			}
			ConnectToServer();
		}

		private void ConnectToServer() {
			string server = _ServerComboBox.Text.Trim();
			// The controls are disabled before any early return, so a blank entry or a browse
			// leaves no stale database selection active.
			ToggleControlsForConnection(false);
			if (string.IsNullOrEmpty(server)) return;

			if (server == BROWSE_FOR_SERVERS) {
				BrowseForServers();
				return;
			}

			// Captured on the UI thread, because the background delegate cannot read the UI
			// context itself.
			System.Threading.SynchronizationContext context = System.Threading.SynchronizationContext.Current;
			bool allGood = false;
			SqlServerConnectionInfo adminConn = null;
			MethodInvoker doIt = delegate() {
				try {
					// A fresh object each attempt, so after a failed lookup it holds no server or
					// credentials from an earlier connection.
					_ConnectionInfo = new SqlDBConnectionInfo();

					adminConn = SqlServerConnectionInfo.GetAdminCredentials(server, context, true);
					if (adminConn != null) {
						_ConnectionInfo.Server = server;
						_ConnectionInfo.CopyCredentials(adminConn);
					}
					else {
						allGood = false;
						return;
					}
					allGood = true;
				}
				catch (Exception ex) {
					CommonUtils.DisplayException(ex, this);
				}
			};

			AsyncCallback callback = delegate(IAsyncResult ar) {
				try {
					// The callback runs on a background thread; only control updates are
					// marshalled, and ListDatabases below also runs off the UI thread.
					doIt.EndInvoke(ar);
					this.DoOnUIThread(delegate {
						// The old list is cleared first, so a failed connect leaves no databases
						// from the previous server.
						_DatabaseComboBox.DataSource = null;
						_ConnectButton.Visible = false;
					}, true);

					if (allGood) {
						// Only names that pass _IsValidDB are returned.
						var databases = adminConn.ListDatabases(_IsValidDB);
						this.DoOnUIThread(delegate {
							_DatabaseComboBox.DataSource = databases;
							ToggleBusy(false);
							ToggleControlsForConnection(true);
						}, false);
					}
					else {
						this.DoOnUIThread(delegate {
							ToggleBusy(false);
							ToggleControlsForConnection(false);
						}, false);
					}
				}
				catch (Exception ex) {
					CommonUtils.DisplayException(ex, this);
					// Any failure still clears the busy state; otherwise the form would stay
					// locked and refuse to close.
					this.DoOnUIThread(delegate {
						ToggleBusy(false);
						ToggleControlsForConnection(false);
					}, false);
				}
			};

			_ProgressSpinner.Text = "Testing Server Connection...";
			ToggleBusy(true);
			doIt.BeginInvoke(callback, null);
		}

		private List<String> GetRecentServersList() {
			List<string> serversList = CommonDBUtils.GetRecentServersList();
			// Blank entries and the browse entry are dropped because the Shown handler adds its
			// own.
			return serversList.Where(item => !item.Trim().IsNullOrEmpty() && !item.EqualsIgnoreCase(BROWSE_FOR_SERVERS)).ToList();
		}

		private void ToggleBusy(bool busy) {
			// Marshalled to the UI thread so that background callbacks can call it.
			this.DoOnUIThread(delegate {
				_IsBizzy = busy;
				_ServerComboBox.Enabled = !busy;
				_ConnectButton.Enabled = !busy;
				_DatabaseComboBox.Enabled = !busy;
				_UpgradeDatabaseButton.Enabled = !busy;
				Cursor = busy ? Cursors.WaitCursor : Cursors.Default;
				_ProgressSpinner.Visible = busy;
				// The spinner text is cleared, so each job sets its own text before showing the
				// spinner.
				if (!busy) _ProgressSpinner.Text = string.Empty;
			}, false);
		}

		private void ToggleControlsForConnection(bool connected) {
			// Can run from Leave or a late callback while the form is being torn down.
			if (IsDisposed || Disposing) return;
			_DatabaseComboBox.Enabled = connected;
			_UpgradeDatabaseButton.Enabled = connected;
		}
		private void UpdateRecentServersList(string serverName) {
			var serversList = GetRecentServersList();
			var _list = serversList.Where(item => !item.Trim().IsNullOrEmpty() && !item.EqualsIgnoreCase(BROWSE_FOR_SERVERS));
			serversList = _list.ToList();
			serversList.Sort();
			serversList.Remove(serverName);

			string toRemove = serversList.Where(s => s.ToLower() == serverName.ToLower()).FirstOrDefault();
			if (!toRemove.IsNullOrEmpty()) {
				serversList.Remove(toRemove);
			}
			serversList.Insert(0, serverName);
			CommonDBUtils.SaveRecentServersSettings(serversList);
		}

		protected override void Dispose(bool disposing) {
			if (disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Lays out a four-column, four-row grid. The Connect button starts hidden and the progress
		/// spinner starts invisible, and all event handlers are wired here.
		/// </summary>
		private void InitializeComponent() {
			this.components = new Container();
			this._TableLayoutPanel = new TableLayoutPanel();
			this._DatabaseComboBox = new ComboBox();
			this._LabelDatabase = new Label();
			this._ServerComboBox = new ComboBox();
			this._LabelServer = new Label();
			this._ProgressSpinner = new ProgressSpinnerControl(this.components);
			this._UpgradeDatabaseButton = new Button();
			this._ConnectButton = new Button();
			this._DividerPanel = new Panel();
			this._TableLayoutPanel.SuspendLayout();
			this.SuspendLayout();
			// 
			// _TableLayoutPanel
			// 
			this._TableLayoutPanel.AutoSize = true;
			this._TableLayoutPanel.AutoSizeMode = AutoSizeMode.GrowAndShrink;
			this._TableLayoutPanel.ColumnCount = 4;
			this._TableLayoutPanel.ColumnStyles.Add(new ColumnStyle());
			this._TableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 25F));
			this._TableLayoutPanel.ColumnStyles.Add(new ColumnStyle());
			this._TableLayoutPanel.ColumnStyles.Add(new ColumnStyle());
			this._TableLayoutPanel.Controls.Add(this._DatabaseComboBox, 1, 1);
			this._TableLayoutPanel.Controls.Add(this._LabelDatabase, 0, 1);
			this._TableLayoutPanel.Controls.Add(this._ServerComboBox, 1, 0);
			this._TableLayoutPanel.Controls.Add(this._LabelServer, 0, 0);
			this._TableLayoutPanel.Controls.Add(this._ProgressSpinner, 0, 3);
			this._TableLayoutPanel.Controls.Add(this._UpgradeDatabaseButton, 2, 3);
			this._TableLayoutPanel.Controls.Add(this._ConnectButton, 3, 0);
			this._TableLayoutPanel.Controls.Add(this._DividerPanel, 0, 2);
			this._TableLayoutPanel.Dock = DockStyle.Fill;
			this._TableLayoutPanel.Location = new Point(0, 0);
			this._TableLayoutPanel.Name = "_TableLayoutPanel";
			this._TableLayoutPanel.RowCount = 4;
			this._TableLayoutPanel.RowStyles.Add(new RowStyle());
			this._TableLayoutPanel.RowStyles.Add(new RowStyle());
			this._TableLayoutPanel.RowStyles.Add(new RowStyle());
			this._TableLayoutPanel.RowStyles.Add(new RowStyle());
			this._TableLayoutPanel.Size = new Size(443, 334);
			this._TableLayoutPanel.TabIndex = 0;
			// 
			// _DatabaseComboBox
			// 
			this._DatabaseComboBox.Anchor = AnchorStyles.Left | AnchorStyles.Right;
			this._TableLayoutPanel.SetColumnSpan(this._DatabaseComboBox, 2);
			this._DatabaseComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
			this._DatabaseComboBox.FormattingEnabled = true;
			this._DatabaseComboBox.Location = new Point(65, 32);
			this._DatabaseComboBox.Name = "_DatabaseComboBox";
			this._DatabaseComboBox.Size = new Size(312, 21);
			this._DatabaseComboBox.TabIndex = 4;
			this._DatabaseComboBox.SelectedIndexChanged += new EventHandler(this._DatabaseComboBox_SelectedIndexChanged);
			// 
			// _LabelDatabase
			// 
			this._LabelDatabase.Anchor = AnchorStyles.Right;
			this._LabelDatabase.AutoSize = true;
			this._LabelDatabase.Location = new Point(3, 36);
			this._LabelDatabase.Name = "_LabelDatabase";
			this._LabelDatabase.Size = new Size(56, 13);
			this._LabelDatabase.TabIndex = 3;
			this._LabelDatabase.Text = "Database:";
			// 
			// _ServerComboBox
			// 
			this._ServerComboBox.Anchor = AnchorStyles.Left | AnchorStyles.Right;
			this._TableLayoutPanel.SetColumnSpan(this._ServerComboBox, 2);
			this._ServerComboBox.FormattingEnabled = true;
			this._ServerComboBox.Location = new Point(65, 4);
			this._ServerComboBox.Name = "_ServerComboBox";
			this._ServerComboBox.Size = new Size(312, 21);
			this._ServerComboBox.TabIndex = 1;
			this._ServerComboBox.SelectedIndexChanged += new EventHandler(this._ServerComboBox_SelectedIndexChanged);
			this._ServerComboBox.KeyDown += new KeyEventHandler(this._ServerComboBox_KeyDown);
			this._ServerComboBox.Leave += new EventHandler(this._ServerComboBox_Leave);
			// 
			// _LabelServer
			// 
			this._LabelServer.Anchor = AnchorStyles.Right;
			this._LabelServer.AutoSize = true;
			this._LabelServer.Location = new Point(18, 8);
			this._LabelServer.Name = "_LabelServer";
			this._LabelServer.Size = new Size(41, 13);
			this._LabelServer.TabIndex = 0;
			this._LabelServer.Text = "Server:";
			// 
			// _ProgressSpinner
			// 
			this._ProgressSpinner.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			this._ProgressSpinner.AnimationSpeed = 25;
			this._ProgressSpinner.BackColor = SystemColors.Control;
			this._ProgressSpinner.CirclesColor = Color.FromArgb(100, 149, 237);
			this._TableLayoutPanel.SetColumnSpan(this._ProgressSpinner, 2);
			this._ProgressSpinner.Enabled = false;
			this._ProgressSpinner.Font = new Font("Segoe UI", 10F);
			this._ProgressSpinner.IsTransperant = false;
			this._ProgressSpinner.Location = new Point(3, 308);
			this._ProgressSpinner.Name = "_ProgressSpinner";
			this._ProgressSpinner.Size = new Size(302, 23);
			this._ProgressSpinner.TabIndex = 18;
			this._ProgressSpinner.Text = "Loading...";
			this._ProgressSpinner.Visible = false;
			// 
			// _UpgradeDatabaseButton
			// 
			this._UpgradeDatabaseButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this._UpgradeDatabaseButton.AutoSize = true;
			this._UpgradeDatabaseButton.AutoSizeMode = AutoSizeMode.GrowAndShrink;
			this._TableLayoutPanel.SetColumnSpan(this._UpgradeDatabaseButton, 2);
			this._UpgradeDatabaseButton.Image = Properties.Resources.database_lightning;
			this._UpgradeDatabaseButton.Location = new Point(311, 302);
			this._UpgradeDatabaseButton.Name = "_UpgradeDatabaseButton";
			this._UpgradeDatabaseButton.Padding = new Padding(3);
			this._UpgradeDatabaseButton.Size = new Size(129, 29);
			this._UpgradeDatabaseButton.TabIndex = 17;
			this._UpgradeDatabaseButton.Text = "Upgrade Database";
			this._UpgradeDatabaseButton.TextImageRelation = TextImageRelation.ImageBeforeText;
			this._UpgradeDatabaseButton.UseVisualStyleBackColor = true;
			this._UpgradeDatabaseButton.Click += new EventHandler(this._UpgradeDatabaseButton_Click);
			// 
			// _ConnectButton
			// 
			this._ConnectButton.Anchor = AnchorStyles.Left;
			this._ConnectButton.AutoSize = true;
			this._ConnectButton.AutoSizeMode = AutoSizeMode.GrowAndShrink;
			this._ConnectButton.Location = new Point(383, 3);
			this._ConnectButton.Name = "_ConnectButton";
			this._ConnectButton.Size = new Size(57, 23);
			this._ConnectButton.TabIndex = 2;
			this._ConnectButton.Text = "Connect";
			this._ConnectButton.UseVisualStyleBackColor = true;
			this._ConnectButton.Visible = false;
			this._ConnectButton.Click += new EventHandler(this._ConnectButton_Click);
			// 
			// _DividerPanel
			// 
			this._DividerPanel.Anchor = AnchorStyles.Left | AnchorStyles.Right;
			this._DividerPanel.BorderStyle = BorderStyle.Fixed3D;
			this._TableLayoutPanel.SetColumnSpan(this._DividerPanel, 4);
			this._DividerPanel.Location = new Point(3, 59);
			this._DividerPanel.Name = "_DividerPanel";
			this._DividerPanel.Size = new Size(437, 4);
			this._DividerPanel.TabIndex = 16;
			// 
			// DatabaseUpgradeForm
			// 
			this.AutoScaleDimensions = new SizeF(6F, 13F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.AutoSize = true;
			this.AutoSizeMode = AutoSizeMode.GrowAndShrink;
			this.ClientSize = new Size(443, 334);
			this.Controls.Add(this._TableLayoutPanel);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.Icon = Properties.Resources.database_lightning_icon;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "DatabaseUpgradeForm";
			this.StartPosition = FormStartPosition.CenterParent;
			this.Text = "Upgrade DB to Server Version";
			this.FormClosing += new FormClosingEventHandler(this.DatabaseDeleteForm_FormClosing);
			this.Load += new EventHandler(this.DatabaseDeleteForm_Load);
			this.Shown += new EventHandler(this.DatabaseDeleteForm_Shown);
			this._TableLayoutPanel.ResumeLayout(false);
			this._TableLayoutPanel.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
