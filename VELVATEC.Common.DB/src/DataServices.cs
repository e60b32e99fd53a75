/*
 * Defines two event-argument types and a modal dialog for pruning recent-server and
 * recent-database lists. NoValidDatabasesEventArgs builds connection info from a server name and
 * optional credentials, and carries a Handled flag that a subscriber sets. RecentServerDBListForm
 * edits a copy of the caller's table in a grid with a Keep checkbox. Its static entry points
 * return that copy on OK, or null on Cancel. RequestDefaultPasswordsEventArgs pairs connection
 * info with an empty list for subscribers to fill with candidate passwords.
 */
using DALRINOR.Entity.Storage.TSQL;
using System;
using System.Data;
using System.Windows.Forms;

namespace VELVATEC.Common.DB
{

    public class NoValidDatabasesEventArgs : EventArgs
    {
        SqlServerConnectionInfo _ServerConnectionInfo;

        bool _Handled;

        public NoValidDatabasesEventArgs(string server)
            : this(server, string.Empty, string.Empty)
        { }

        public NoValidDatabasesEventArgs(string server, string username, string password)
        {
            // Credentials are used only when both are non-empty; ("srv", "user", "") falls back to
            // server-only info.
            if (string.IsNullOrEmpty(username) || string.IsNullOrEmpty(password))
            {
                _ServerConnectionInfo = new SqlServerConnectionInfo(server);
            }
            else
            {
                _ServerConnectionInfo = new SqlServerConnectionInfo(server, username, password);
            }

            // Starts false, so only a subscriber that sets Handled marks the event as dealt with.
            _Handled = false;

            return;
        }

        /// <summary>
        /// Gets or sets whether or not the event has been handled.
        /// </summary>
        public bool Handled
        {
            [System.Diagnostics.DebuggerStepThrough]
            get { return _Handled; }
            [System.Diagnostics.DebuggerStepThrough]
            set { _Handled = value; }
        }

        public SqlServerConnectionInfo ServerConnectionInfo
        {
            [System.Diagnostics.DebuggerStepThrough]
            get { return _ServerConnectionInfo; }
        }

    }

    public class RecentServerDBListForm : DALRINOR.Common.WinForms.DALRINORBaseForm
    {
        private enum FormMode { Server, Database }

        FormMode _Mode;

        DataTable _Table;

        /// <summary>
        /// Shows the dialog modally in database mode. Cancel, Escape or closing the window yields
        /// Cancel and returns null. Otherwise it returns the edited copy, where rows stay even when
        /// unchecked, so the caller acts on Keep.
        /// </summary>
        public static DataTable EditDatabasesList(DataTable table, Form hostingForm)
        {
            using (RecentServerDBListForm form = new RecentServerDBListForm(table, FormMode.Database))
            {
                if (form.ShowDialog(hostingForm) == DialogResult.Cancel)
                { return null; }
                else
                { return form._Table; }
            }
        }

        /// <summary>
        /// Same flow as EditDatabasesList, but in server mode, which hides the Database column.
        /// </summary>
        public static DataTable EditServersList(DataTable table, Form hostingForm)
        {
            using (RecentServerDBListForm form = new RecentServerDBListForm(table, FormMode.Server))
            {
                if (form.ShowDialog(hostingForm) == DialogResult.Cancel)
                { return null; }
                else
                { return form._Table; }
            }
        }

        #region Windows Form Designer generated code

        private RecentServerDBListForm(DataTable table, FormMode mode)
        {
            InitializeComponent();

            // Without this, every other column of the bound table would also appear beside the
            // three designer columns, which bind by DataPropertyName.
            _Grid.AutoGenerateColumns = false;

            // The grid edits a copy, so Cancel leaves the caller's table untouched. Clone copies
            // only the schema. Every column is copied per row.
            _Table = table.Clone();
            foreach (DataRow row in table.Rows)
            {
                DataRow newRow = _Table.NewRow();
                // Copying ItemArray moves values only, so the caller's rows are never bound to the
                // grid.
                newRow.ItemArray = row.ItemArray;

                _Table.Rows.Add(newRow);
            }

            _Grid.DataSource = _Table;

            _Mode = mode;

            // The mode sets the title and label, and hides the grid column not relevant to that
            // list.
            if (_Mode == FormMode.Server)
            {
                this.Text = "Recent Servers List";
                _Label.Text = "Uncheck server(s) to remove from recent servers list:";
                _Grid.Columns["Database"].Visible = false;
            }
            else if (_Mode == FormMode.Database)
            {
                this.Text = "Recent Databases List";
                _Label.Text = "Uncheck database(s) to remove from recent databases list:";
                _Grid.Columns["Server"].Visible = false;
            }
        }

        private void _OKButton_Click(object sender, EventArgs e)
        {
            // OK is what makes the static editors return the table; Close ends ShowDialog.
            DialogResult = DialogResult.OK;
            Close();
        }

        System.Windows.Forms.TableLayoutPanel _TableLayoutPanel;
        System.Windows.Forms.Label _Label;
        System.Windows.Forms.DataGridView _Grid;
        System.Windows.Forms.Button _CancelButton;
        System.Windows.Forms.Button _OKButton;
        private System.ComponentModel.IContainer components = null;


        #endregion

        private System.Windows.Forms.DataGridViewCheckBoxColumn Keep;
        private System.Windows.Forms.DataGridViewTextBoxColumn Server;
        private System.Windows.Forms.DataGridViewTextBoxColumn Database;

        private void RecentServerDBListForm_Load(object sender, EventArgs e)
        {
            DALRINOR.WinForms.Controls.Utilities.ScaleFormControlImages(this);
        }

        /// <summary>
        /// Releases designer components before the base form's disposal.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The layout has three rows: label, a grid filling spare height, and buttons. Cancel is
        /// the form's CancelButton with a Cancel result, and OK is AcceptButton, so Enter runs
        /// _OKButton_Click.
        /// </summary>
        private void InitializeComponent()
        {
            _TableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            _Label = new System.Windows.Forms.Label();
            _Grid = new System.Windows.Forms.DataGridView();
            Keep = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            Server = new System.Windows.Forms.DataGridViewTextBoxColumn();
            Database = new System.Windows.Forms.DataGridViewTextBoxColumn();
            _CancelButton = new System.Windows.Forms.Button();
            _OKButton = new System.Windows.Forms.Button();
            _TableLayoutPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(_Grid)).BeginInit();
            SuspendLayout();
            // 
            // _TableLayoutPanel
            // 
            _TableLayoutPanel.ColumnCount = 2;
            _TableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            _TableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            _TableLayoutPanel.Controls.Add(_Label, 0, 0);
            _TableLayoutPanel.Controls.Add(_Grid, 0, 1);
            _TableLayoutPanel.Controls.Add(_CancelButton, 1, 2);
            _TableLayoutPanel.Controls.Add(_OKButton, 0, 2);
            _TableLayoutPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            _TableLayoutPanel.Location = new System.Drawing.Point(0, 0);
            _TableLayoutPanel.Margin = new System.Windows.Forms.Padding(4);
            _TableLayoutPanel.Name = "_TableLayoutPanel";
            _TableLayoutPanel.RowCount = 3;
            _TableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            _TableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
            _TableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            _TableLayoutPanel.Size = new System.Drawing.Size(331, 343);
            _TableLayoutPanel.TabIndex = 0;
            // 
            // _Label
            // 
            _Label.AutoSize = true;
            _TableLayoutPanel.SetColumnSpan(_Label, 2);
            _Label.Location = new System.Drawing.Point(4, 0);
            _Label.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            _Label.Name = "_Label";
            _Label.Padding = new System.Windows.Forms.Padding(4, 4, 4, 0);
            _Label.Size = new System.Drawing.Size(263, 17);
            _Label.TabIndex = 0;
            _Label.Text = "Uncheck server(s) to remove from recent servers list:";
            // 
            // _Grid
            // 
            _Grid.AllowUserToAddRows = false;
            _Grid.AllowUserToDeleteRows = false;
            _Grid.AutoSizeRowsMode = System.Windows.Forms.DataGridViewAutoSizeRowsMode.AllCells;
            _Grid.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            _Grid.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] { Keep, Server, Database });
            _TableLayoutPanel.SetColumnSpan(_Grid, 2);
            _Grid.Dock = System.Windows.Forms.DockStyle.Fill;
            _Grid.Location = new System.Drawing.Point(4, 21);
            _Grid.Margin = new System.Windows.Forms.Padding(4);
            _Grid.Name = "_Grid";
            _Grid.RowHeadersVisible = false;
            _Grid.RowHeadersWidth = 102;
            _Grid.Size = new System.Drawing.Size(323, 279);
            _Grid.TabIndex = 1;
            // 
            // Keep
            // 
            Keep.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.ColumnHeader;
            Keep.DataPropertyName = "Keep";
            Keep.HeaderText = "Keep";
            Keep.MinimumWidth = 12;
            Keep.Name = "Keep";
            Keep.Width = 38;
            // 
            // Server
            // 
            Server.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            Server.DataPropertyName = "Server";
            Server.HeaderText = "Server";
            Server.MinimumWidth = 12;
            Server.Name = "Server";
            Server.ReadOnly = true;
            // 
            // Database
            // 
            Database.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            Database.DataPropertyName = "Database";
            Database.HeaderText = "Database";
            Database.MinimumWidth = 12;
            Database.Name = "Database";
            Database.ReadOnly = true;
            // 
            // _CancelButton
            // 
            _CancelButton.Anchor = System.Windows.Forms.AnchorStyles.Right;
            _CancelButton.AutoSize = true;
            _CancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            _CancelButton.Image = Properties.Resources.cancel;
            _CancelButton.Location = new System.Drawing.Point(250, 308);
            _CancelButton.Margin = new System.Windows.Forms.Padding(4);
            _CancelButton.Name = "_CancelButton";
            _CancelButton.Padding = new System.Windows.Forms.Padding(1);
            _CancelButton.Size = new System.Drawing.Size(77, 31);
            _CancelButton.TabIndex = 2;
            _CancelButton.Text = "&Cancel";
            _CancelButton.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            _CancelButton.UseVisualStyleBackColor = true;
            // 
            // _OKButton
            // 
            _OKButton.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            _OKButton.AutoSize = true;
            _OKButton.Image = Properties.Resources.accept;
            _OKButton.Location = new System.Drawing.Point(186, 308);
            _OKButton.Margin = new System.Windows.Forms.Padding(4);
            _OKButton.Name = "_OKButton";
            _OKButton.Padding = new System.Windows.Forms.Padding(1);
            _OKButton.Size = new System.Drawing.Size(56, 31);
            _OKButton.TabIndex = 3;
            _OKButton.Text = "OK";
            _OKButton.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            _OKButton.UseVisualStyleBackColor = true;
            _OKButton.Click += _OKButton_Click;
            // 
            // RecentServerDBListForm
            // 
            AcceptButton = _OKButton;
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            CancelButton = _CancelButton;
            ClientSize = new System.Drawing.Size(331, 343);
            Controls.Add(_TableLayoutPanel);
            FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            Icon = Properties.Resources.server_link_icon;
            Margin = new System.Windows.Forms.Padding(4);
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "RecentServerDBListForm";
            StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            Text = "Recent Servers List";
            Load += RecentServerDBListForm_Load;
            _TableLayoutPanel.ResumeLayout(false);
            _TableLayoutPanel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(_Grid)).EndInit();
            ResumeLayout(false);

        }



    }

    public class RequestDefaultPasswordsEventArgs : EventArgs
    {
        /// <summary>
        /// Readonly keeps the same list instance for every subscriber to add to.
        /// </summary>
        readonly System.Collections.Generic.List<string> _Passwords;
        SqlDBConnectionInfo _ConnectionInfo;

        public RequestDefaultPasswordsEventArgs(SqlDBConnectionInfo connectionInfo)
        {
            _ConnectionInfo = connectionInfo;
            _Passwords = new System.Collections.Generic.List<string>();

            return;
        }

        public SqlDBConnectionInfo ConnectionInfo
        {
            [System.Diagnostics.DebuggerStepThrough]
            get { return _ConnectionInfo; }
        }

        public System.Collections.Generic.List<string> Passwords
        {
            [System.Diagnostics.DebuggerStepThrough]
            get { return _Passwords; }
        }

    }

}
