/*
 * Shows a dialog where the user ticks which regions to include, editing the caller's DataTable in
 * place through a bound grid. The constructor keeps the table, Form_Load binds it to the grid, and
 * the two context-menu items set the "Include" column on every row. Apply closes with an OK result
 * only when at least one row is ticked. Cancel closes through the form's CancelButton.
 */
namespace VELVATEC.ZENMEDOR.Core
{
    using DALRINOR.Common.Utils;
    using DALRINOR.WinForms.Controls;
    using System;
    using System.ComponentModel;
    using System.Data;
    using System.Drawing;
    using System.Linq;
    using System.Windows.Forms;

    public class AUPHistoryRegionFilterForm : ZENMEDORBaseForm
    {
        /// <summary>
        /// Must have a boolean "Include" column and a "Region" column, because the two grid columns
        /// bind to those names.
        /// </summary>
        private DataTable _RegionsTable;
        private IContainer components;
        private TableLayoutPanel _TableLayoutPanel;
        private DataGridView _RegionsGrid;
        private Panel _DividerPanel;
        private Button _ApplyButton;
        private Button _CancelButton;
        private ContextMenuStrip _MenuStrip;
        private ToolStripMenuItem _SelectAllMenuItem;
        private ToolStripMenuItem _SelectNoneMenuItem;
        private DataGridViewCheckBoxColumn _colInclude;
        private DataGridViewTextBoxColumn _colRegion;

        public AUPHistoryRegionFilterForm(DataTable regionsTable)
        {
            this.InitializeComponent();

            // With auto-generation off, only the two designer columns show, even if the table has
            // more columns.
            _RegionsGrid.AutoGenerateColumns = false;
            Utilities.SetDataGridViewDefaults(_RegionsGrid);

            _RegionsTable = regionsTable;
        }

        private void Form_Load(object sender, EventArgs e)
        {
            _RegionsGrid.DataSource = _RegionsTable;
        }

        private void _ApplyButton_Click(object sender, EventArgs e)
        {
            try
            {
                // Casting to bool throws if an Include value is DBNull, and the catch then shows
                // the error instead of closing. For example, three rows all unticked give a count
                // of 0, so the message appears and the dialog stays open.
                if (_RegionsTable.AsEnumerable().Where(row => (bool)row["Include"]).ToList().Count == 0)
                {
                    MessageBox.Show(this, "You must have at least one region selected.", "Filter Regions", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }

                this.DialogResult = DialogResult.OK;
                this.Close();
            }
            catch (Exception ex)
            {
                CommonUtils.DisplayException(ex, this);
            }
        }

        private void _SelectAllMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                // Writes go to the table, so the bound checkboxes update without touching the grid
                // directly.
                foreach (DataRow row in _RegionsTable.Rows)
                {
                    row["Include"] = true;
                }
            }
            catch (Exception ex)
            {
                CommonUtils.DisplayException(ex, this);
            }
        }

        private void _SelectNoneMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                foreach (DataRow row in _RegionsTable.Rows)
                {
                    row["Include"] = false;
                }
            }
            catch (Exception ex)
            {
                CommonUtils.DisplayException(ex, this);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// The grid spans both layout columns in row 0, the divider is in row 1, and Apply and
        /// Cancel sit side by side in row 2.
        /// </summary>
        private void InitializeComponent()
        {
            components = new Container();
            _TableLayoutPanel = new TableLayoutPanel();
            _RegionsGrid = new DataGridView();
            _MenuStrip = new ContextMenuStrip(components);
            _SelectAllMenuItem = new ToolStripMenuItem();
            _SelectNoneMenuItem = new ToolStripMenuItem();
            _DividerPanel = new Panel();
            _ApplyButton = new Button();
            _CancelButton = new Button();
            _colInclude = new DataGridViewCheckBoxColumn();
            _colRegion = new DataGridViewTextBoxColumn();
            _TableLayoutPanel.SuspendLayout();
            ((ISupportInitialize)_RegionsGrid).BeginInit();
            _MenuStrip.SuspendLayout();
            SuspendLayout();

            _TableLayoutPanel.ColumnCount = 2;
            _TableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50f));
            _TableLayoutPanel.ColumnStyles.Add(new ColumnStyle());
            _TableLayoutPanel.Controls.Add(_RegionsGrid, 0, 0);
            _TableLayoutPanel.Controls.Add(_DividerPanel, 0, 1);
            _TableLayoutPanel.Controls.Add(_ApplyButton, 0, 2);
            _TableLayoutPanel.Controls.Add(_CancelButton, 1, 2);
            _TableLayoutPanel.Dock = DockStyle.Fill;
            _TableLayoutPanel.Location = new Point(0, 0);
            _TableLayoutPanel.Name = "_TableLayoutPanel";
            _TableLayoutPanel.RowCount = 3;
            _TableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Percent, 50f));
            _TableLayoutPanel.RowStyles.Add(new RowStyle());
            _TableLayoutPanel.RowStyles.Add(new RowStyle());
            _TableLayoutPanel.Size = new Size(284, 262);
            _TableLayoutPanel.TabIndex = 0;

            _RegionsGrid.AllowUserToAddRows = false;
            _RegionsGrid.AllowUserToDeleteRows = false;
            _RegionsGrid.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            _RegionsGrid.Columns.AddRange(new DataGridViewColumn[] { _colInclude, _colRegion });
            _TableLayoutPanel.SetColumnSpan(_RegionsGrid, 2);
            _RegionsGrid.ContextMenuStrip = _MenuStrip;
            _RegionsGrid.Dock = DockStyle.Fill;
            _RegionsGrid.EditMode = DataGridViewEditMode.EditOnKeystroke;
            _RegionsGrid.Location = new Point(3, 3);
            _RegionsGrid.Name = "_RegionsGrid";
            _RegionsGrid.RowHeadersVisible = false;
            _RegionsGrid.SelectionMode = DataGridViewSelectionMode.CellSelect;
            _RegionsGrid.Size = new Size(278, 217);
            _RegionsGrid.TabIndex = 0;

            _MenuStrip.Items.AddRange(new ToolStripItem[] { _SelectAllMenuItem, _SelectNoneMenuItem });
            _MenuStrip.Name = "_MenuStrip";
            _MenuStrip.Size = new Size(138, 48);

            _SelectAllMenuItem.Name = "_SelectAllMenuItem";
            _SelectAllMenuItem.Size = new Size(137, 22);
            _SelectAllMenuItem.Text = "Select All";
            _SelectAllMenuItem.Click += new EventHandler(_SelectAllMenuItem_Click);

            _SelectNoneMenuItem.Name = "_SelectNoneMenuItem";
            _SelectNoneMenuItem.Size = new Size(137, 22);
            _SelectNoneMenuItem.Text = "Select None";
            _SelectNoneMenuItem.Click += new EventHandler(_SelectNoneMenuItem_Click);

            _DividerPanel.Anchor = AnchorStyles.Left | AnchorStyles.Right;
            _DividerPanel.BorderStyle = BorderStyle.Fixed3D;
            _TableLayoutPanel.SetColumnSpan(_DividerPanel, 2);
            _DividerPanel.Location = new Point(3, 226);
            _DividerPanel.Name = "_DividerPanel";
            _DividerPanel.Size = new Size(278, 4);
            _DividerPanel.TabIndex = 1;

            _ApplyButton.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            _ApplyButton.AutoSize = true;
            _ApplyButton.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            _ApplyButton.Image = Properties.Resources.accept;
            _ApplyButton.Location = new Point(150, 236);
            _ApplyButton.Name = "_ApplyButton";
            _ApplyButton.Size = new Size(59, 23);
            _ApplyButton.TabIndex = 2;
            _ApplyButton.Text = "Apply";
            _ApplyButton.TextImageRelation = TextImageRelation.ImageBeforeText;
            _ApplyButton.UseVisualStyleBackColor = true;
            _ApplyButton.Click += new EventHandler(_ApplyButton_Click);

            _CancelButton.AutoSize = true;
            _CancelButton.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            _CancelButton.DialogResult = DialogResult.Cancel;
            _CancelButton.Image = Properties.Resources.cancel;
            _CancelButton.Location = new Point(215, 236);
            _CancelButton.Name = "_CancelButton";
            _CancelButton.Size = new Size(66, 23);
            _CancelButton.TabIndex = 3;
            _CancelButton.Text = "Cancel";
            _CancelButton.TextImageRelation = TextImageRelation.ImageBeforeText;
            _CancelButton.UseVisualStyleBackColor = true;

            _colInclude.DataPropertyName = "Include";
            _colInclude.HeaderText = "Include";
            _colInclude.Name = "Include";
            _colInclude.Resizable = DataGridViewTriState.True;
            _colInclude.SortMode = DataGridViewColumnSortMode.Automatic;
            _colInclude.Width = 67;

            _colRegion.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            _colRegion.DataPropertyName = "Region";
            _colRegion.HeaderText = "Region";
            _colRegion.Name = "Region";
            _colRegion.ReadOnly = true;

            AutoScaleDimensions = new SizeF(6f, 13f);
            AutoScaleMode = AutoScaleMode.Font;
            CancelButton = _CancelButton;
            ClientSize = new Size(284, 262);
            Controls.Add(_TableLayoutPanel);
            Font = new Font("Microsoft Sans Serif", 8.25f, FontStyle.Regular, GraphicsUnit.Point, 0);
            FormBorderStyle = FormBorderStyle.FixedToolWindow;
            Name = "AUPHistoryRegionFilterForm";
            StartPosition = FormStartPosition.CenterParent;
            Text = "Filter Regions";
            Load += new EventHandler(Form_Load);
            _TableLayoutPanel.ResumeLayout(false);
            _TableLayoutPanel.PerformLayout();
            ((ISupportInitialize)_RegionsGrid).EndInit();
            _MenuStrip.ResumeLayout(false);
            ResumeLayout(false);
        }
    }
}
