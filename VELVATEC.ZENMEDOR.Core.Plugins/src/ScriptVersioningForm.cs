using System;
using System.Data;
using System.Data.Common;
using System.Threading;
using System.Linq;
using System.Collections.Generic;
using System.Windows.Forms;

using DALRINOR.Common.Utils;
using DALRINOR.Common.WinForms;
using DALRINOR.Common.DB.PCL;
using DALRINOR.Entity.Storage.TSQL;
using DALRINOR.WinForms.Controls;

using DBIncludes = VELVATEC.Common.DB;

namespace VELVATEC.ZENMEDOR.Core.Plugins
{
    public class ScriptVersioningForm : ZENMEDORBaseForm
    {
        #region Fields

        private static Version _ReleaseVersion;
        private List<Script> _Scripts;
        private DBIncludes.ScriptEngine<Script> _ScriptEngine;

        private System.ComponentModel.IContainer components;
        private TableLayoutPanel _TableLayoutPanel;
        private Label _VersionLabel;
        private TextBox _VersionTextBox;
        private DataGridView _Grid;
        private Button _ApplyButton;
        private DataGridViewTextBoxColumn _colName;
        private DataGridViewTextBoxColumn _colPath;

        #endregion Fields

        #region Constructors

        public ScriptVersioningForm()
        {
            InitializeComponent();

            Utilities.SetDataGridViewDefaults(_Grid);
            _Grid.AutoGenerateColumns = false;

            // Loading waits for Shown, so the progress dialog has a visible owner window.
            Shown += Form_Shown;
        }

        #endregion Constructors

        #region Event Handlers

        private void Form_Shown(object sender, EventArgs e)
        {
            try
            {
                _VersionTextBox.Text = CoreUtils.ReleaseVersion.ToString();
                // The table is created here and filled by the worker delegate. It is bound to the
                // grid only after the runner dialog closes.
                var table = new DataTable();
                table.Columns.Add("Name", typeof(string));
                table.Columns.Add("RelativePath", typeof(string));
                using (LongProcessRunnerForm frm = new LongProcessRunnerForm(new ThreadStart(delegate
                {
                    DBVersionInfo versInfo = DBVersionInfo.Load(CoreDBUtils.ZENMEDOROverseer.DBConnectionProvider as SqlDBConnectionInfo, CoreUtils.ReleaseVersion);
                    // The scripts folder is three levels above the application base directory. For
                    // example, a base of C:\App\bin\Debug\ resolves to C:\.
                    var parentScriptsDir = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"..\..\..\");
                    _ScriptEngine = new DBIncludes.ScriptEngine<Script>(versInfo, (IDBConnectionProvider)(CoreDBUtils.ZENMEDOROverseer.DBConnectionProvider as SqlDBConnectionInfo), parentScriptsDir, SynchronizationContext.Current, true);
                    _Scripts = _ScriptEngine.Scripts.Where(s => s.DBVersion == new Version("0.0.0.0")).ToList();
                    foreach (var script in _Scripts)
                    {
                        // Scripts under Utilities are hidden, and the prefix test ignores case.
                        // The two checks below lowercase the path first, so "Proc\Bin\Debug\a.sql"
                        // is also skipped.
                        if (script.RelativePath.RelativePath.StartsWith("Utilities", true, System.Globalization.CultureInfo.CurrentCulture))
                            continue;

                        if (script.RelativePath.RelativePath.ToLower().Contains(@"bin\debug"))
                            continue;

                        if (script.RelativePath.RelativePath.ToLower().Contains(@"bin\release"))
                            continue;

                        DataRow row = table.NewRow();
                        row["Name"] = script.Name;
                        row["RelativePath"] = script.RelativePath.RelativePath;
                        table.Rows.Add(row);
                    }
                }), "Loading Scripts..."))
                {
                    Cursor = Cursors.WaitCursor;
                    // ShowDialog blocks until the loader delegate returns, so the table is
                    // complete before it is bound to the grid.
                    frm.ShowDialog(this);
                    _Grid.DataSource = table;
                    Cursor = Cursors.Default;
                }
            }
            catch (Exception ex)
            {
                CommonUtils.DisplayException(ex, this);
            }
        }

        private void _ApplyButton_Click(object sender, EventArgs e)
        {
            try
            {
                Version newVers;
                if (!Version.TryParse(_VersionTextBox.Text, out newVers))
                {
                    MessageBox.Show(this, "Version entered is invalid", "Invalid Version", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }
                // These filters must match the ones in Form_Shown, or the scripts stamped here
                // would differ from the rows the user saw.
                DBIncludes.ScriptEngine<Script>.SetScriptVersions(_Scripts.Where(s =>
                        !s.RelativePath.RelativePath.StartsWith("Utilities", true, System.Globalization.CultureInfo.CurrentCulture)
                        &&!s.RelativePath.RelativePath.ToLower().Contains(@"bin\debug")
                        &&!s.RelativePath.RelativePath.ToLower().Contains(@"bin\release")
                    ), newVers);
                // The form closes only after the versions are set. If an exception occurs, it is
                // shown and the form stays open.
                Close();
            }
            catch (Exception ex)
            {
                CommonUtils.DisplayException(ex, this);
            }
        }

        #endregion Event Handlers

        #region Windows Form Designer generated code

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            _TableLayoutPanel = new TableLayoutPanel();
            _VersionLabel = new Label();
            _VersionTextBox = new TextBox();
            _Grid = new DataGridView();
            _colName = new DataGridViewTextBoxColumn();
            _colPath = new DataGridViewTextBoxColumn();
            _ApplyButton = new Button();
            _TableLayoutPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)_Grid).BeginInit();
            SuspendLayout();
            //
            // _TableLayoutPanel
            //
            _TableLayoutPanel.ColumnCount = 2;
            _TableLayoutPanel.ColumnStyles.Add(new ColumnStyle());
            _TableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
            _TableLayoutPanel.Controls.Add(_VersionLabel, 0, 0);
            _TableLayoutPanel.Controls.Add(_VersionTextBox, 0, 1);
            _TableLayoutPanel.Controls.Add(_Grid, 0, 2);
            _TableLayoutPanel.Controls.Add(_ApplyButton, 1, 1);
            _TableLayoutPanel.Dock = DockStyle.Fill;
            _TableLayoutPanel.Location = new System.Drawing.Point(0, 0);
            _TableLayoutPanel.Name = "_TableLayoutPanel";
            _TableLayoutPanel.RowCount = 3;
            _TableLayoutPanel.RowStyles.Add(new RowStyle());
            _TableLayoutPanel.RowStyles.Add(new RowStyle());
            _TableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Percent, 33.33333F));
            _TableLayoutPanel.Size = new System.Drawing.Size(800, 450);
            _TableLayoutPanel.TabIndex = 0;
            //
            // _VersionLabel
            //
            _VersionLabel.AutoSize = true;
            _VersionLabel.Location = new System.Drawing.Point(3, 0);
            _VersionLabel.Name = "_VersionLabel";
            _VersionLabel.Size = new System.Drawing.Size(45, 13);
            _VersionLabel.TabIndex = 0;
            _VersionLabel.Text = "Version:";
            //
            // _VersionTextBox
            //
            _VersionTextBox.Location = new System.Drawing.Point(3, 16);
            _VersionTextBox.MaxLength = 13;
            _VersionTextBox.Name = "_VersionTextBox";
            _VersionTextBox.Size = new System.Drawing.Size(100, 20);
            _VersionTextBox.TabIndex = 1;
            //
            // _Grid
            //
            _Grid.AllowUserToAddRows = false;
            _Grid.AllowUserToDeleteRows = false;
            _Grid.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            _Grid.Columns.AddRange(new DataGridViewColumn[] { _colName, _colPath });
            _TableLayoutPanel.SetColumnSpan(_Grid, 2);
            _Grid.Dock = DockStyle.Fill;
            _Grid.Location = new System.Drawing.Point(3, 45);
            _Grid.Name = "_Grid";
            _Grid.ReadOnly = true;
            _Grid.RowHeadersVisible = false;
            _Grid.Size = new System.Drawing.Size(794, 402);
            _Grid.TabIndex = 2;
            //
            // _colName
            //
            _colName.DataPropertyName = "Name";
            _colName.HeaderText = "Name";
            _colName.Name = "_colName";
            _colName.ReadOnly = true;
            //
            // _colPath
            //
            _colPath.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            _colPath.DataPropertyName = "RelativePath";
            _colPath.HeaderText = "Path";
            _colPath.Name = "_colPath";
            _colPath.ReadOnly = true;
            //
            // _ApplyButton
            //
            _ApplyButton.AutoSize = true;
            _ApplyButton.Location = new System.Drawing.Point(109, 16);
            _ApplyButton.Name = "_ApplyButton";
            _ApplyButton.Size = new System.Drawing.Size(136, 23);
            _ApplyButton.TabIndex = 3;
            _ApplyButton.Text = "Apply ZENMEDOR Version Tag";
            _ApplyButton.UseVisualStyleBackColor = true;
            _ApplyButton.Click += new EventHandler(_ApplyButton_Click);
            //
            // ScriptVersioningForm
            //
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new System.Drawing.Size(800, 450);
            Controls.Add(_TableLayoutPanel);
            Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            MinimizeBox = false;
            Name = "ScriptVersioningForm";
            Text = "Script Versioning Form";
            _TableLayoutPanel.ResumeLayout(false);
            _TableLayoutPanel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)_Grid).EndInit();
            ResumeLayout(false);
        }

        #endregion Windows Form Designer generated code
    }
}
