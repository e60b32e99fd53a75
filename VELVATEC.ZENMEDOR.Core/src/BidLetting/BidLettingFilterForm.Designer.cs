namespace VELVATEC.ZENMEDOR.Core.BidLetting
{
    partial class BidLettingFilterForm
    {
        /// Component Designer support

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.TableLayoutPanel _TableLayoutPanelMain;
        private System.Windows.Forms.TableLayoutPanel _TableLayoutPanelCriteria;
        private System.Windows.Forms.ToolStrip _ToolStrip;
        private System.Windows.Forms.ToolStripButton _OpenButton;
        private System.Windows.Forms.ToolStripButton _SaveButton;
        private System.Windows.Forms.ToolStripButton _DeleteButton;
        private System.Windows.Forms.ToolStripSeparator _ToolStripSeparator1;
        private System.Windows.Forms.ToolStripButton _ClearButton;
        private System.Windows.Forms.Label _LabelOperator;
        private System.Windows.Forms.Label _LabelValue;
        private System.Windows.Forms.DataGridView _FieldGrid;
        private System.Windows.Forms.ListBox _OperatorListBox;
        private System.Windows.Forms.TableLayoutPanel _TableLayoutPanelValues;
        private System.Windows.Forms.ComboBox _ValueComboBox;
        private System.Windows.Forms.TextBox _ValueTextBox;
        private System.Windows.Forms.ListBox _ValueListBox;
        private System.Windows.Forms.TableLayoutPanel _TableLayoutPanelButtons;
        private System.Windows.Forms.Button _AddCriteriaButton;
        private System.Windows.Forms.Label _LabelGroup;
        private System.Windows.Forms.NumericUpDown _GroupUpDown;
        private System.Windows.Forms.DataGridView _CriteriaGrid;
        private System.Windows.Forms.DataGridViewTextBoxColumn Field;
        private System.Windows.Forms.DataGridViewTextBoxColumn Operator;
        private System.Windows.Forms.DataGridViewTextBoxColumn Values;
        private System.Windows.Forms.TableLayoutPanel _TableLayoutPanelCriteriaDescription;
        private System.Windows.Forms.TabControl _TabControl;
        private System.Windows.Forms.TabPage _TabPageCriteria;
        private System.Windows.Forms.TextBox _CriteriaTextBox;
        private System.Windows.Forms.TabPage _TabPageSQL;
        private System.Windows.Forms.TextBox _SQLTextBox;
        private System.Windows.Forms.Label _SavedFilterLabel;
        private System.Windows.Forms.Label _ResultsLabel;
        private System.Windows.Forms.Panel _DividerPanel1;
        private System.Windows.Forms.ContextMenuStrip _CriteriaContextMenu;
        private System.Windows.Forms.ToolStripMenuItem _EditCriteriaMenuItem;
        private System.Windows.Forms.ToolStripMenuItem _DeleteCriteriaMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripMenuItem _ClearAllCriteriaMenuItem;
        private System.Windows.Forms.Panel _DividerPanel3;
        private System.Windows.Forms.Button _ViewContractsButton;
        private System.Windows.Forms.DataGridViewTextBoxColumn _ColField;

        /// Clean up any resources being used.
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Forms Designer generated code

        /// InitializeComponent
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            this._TableLayoutPanelMain = new System.Windows.Forms.TableLayoutPanel();
            this._DividerPanel3 = new System.Windows.Forms.Panel();
            this._TableLayoutPanelCriteria = new System.Windows.Forms.TableLayoutPanel();
            this._ToolStrip = new System.Windows.Forms.ToolStrip();
            this._OpenButton = new System.Windows.Forms.ToolStripButton();
            this._SaveButton = new System.Windows.Forms.ToolStripButton();
            this._DeleteButton = new System.Windows.Forms.ToolStripButton();
            this._ToolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this._ClearButton = new System.Windows.Forms.ToolStripButton();
            this._LabelOperator = new System.Windows.Forms.Label();
            this._LabelValue = new System.Windows.Forms.Label();
            this._FieldGrid = new System.Windows.Forms.DataGridView();
            this._ColField = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this._OperatorListBox = new System.Windows.Forms.ListBox();
            this._TableLayoutPanelValues = new System.Windows.Forms.TableLayoutPanel();
            this._ValueComboBox = new System.Windows.Forms.ComboBox();
            this._ValueTextBox = new System.Windows.Forms.TextBox();
            this._ValueListBox = new System.Windows.Forms.ListBox();
            this._TableLayoutPanelButtons = new System.Windows.Forms.TableLayoutPanel();
            this._AddCriteriaButton = new System.Windows.Forms.Button();
            this._LabelGroup = new System.Windows.Forms.Label();
            this._GroupUpDown = new System.Windows.Forms.NumericUpDown();
            this._CriteriaGrid = new System.Windows.Forms.DataGridView();
            this.Field = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Operator = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Values = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this._CriteriaContextMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
            this._EditCriteriaMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this._DeleteCriteriaMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this._ClearAllCriteriaMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this._TableLayoutPanelCriteriaDescription = new System.Windows.Forms.TableLayoutPanel();
            this._TabControl = new System.Windows.Forms.TabControl();
            this._TabPageCriteria = new System.Windows.Forms.TabPage();
            this._CriteriaTextBox = new System.Windows.Forms.TextBox();
            this._TabPageSQL = new System.Windows.Forms.TabPage();
            this._SQLTextBox = new System.Windows.Forms.TextBox();
            this._ResultsLabel = new System.Windows.Forms.Label();
            this._DividerPanel1 = new System.Windows.Forms.Panel();
            this._SavedFilterLabel = new System.Windows.Forms.Label();
            this._ViewContractsButton = new System.Windows.Forms.Button();
            this._TableLayoutPanelMain.SuspendLayout();
            this._TableLayoutPanelCriteria.SuspendLayout();
            this._ToolStrip.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this._FieldGrid)).BeginInit();
            this._TableLayoutPanelValues.SuspendLayout();
            this._TableLayoutPanelButtons.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this._GroupUpDown)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this._CriteriaGrid)).BeginInit();
            this._CriteriaContextMenu.SuspendLayout();
            this._TableLayoutPanelCriteriaDescription.SuspendLayout();
            this._TabControl.SuspendLayout();
            this._TabPageCriteria.SuspendLayout();
            this._TabPageSQL.SuspendLayout();
            this.SuspendLayout();
            //
            // _TableLayoutPanelMain
            //
            this._TableLayoutPanelMain.ColumnCount = 2;
            this._TableLayoutPanelMain.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 45.45454F));
            this._TableLayoutPanelMain.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 54.54546F));
            this._TableLayoutPanelMain.Controls.Add(this._DividerPanel3, 0, 5);
            this._TableLayoutPanelMain.Controls.Add(this._TableLayoutPanelCriteria, 0, 0);
            this._TableLayoutPanelMain.Controls.Add(this._CriteriaGrid, 0, 2);
            this._TableLayoutPanelMain.Controls.Add(this._TableLayoutPanelCriteriaDescription, 0, 3);
            this._TableLayoutPanelMain.Controls.Add(this._ResultsLabel, 0, 6);
            this._TableLayoutPanelMain.Controls.Add(this._DividerPanel1, 0, 1);
            this._TableLayoutPanelMain.Controls.Add(this._SavedFilterLabel, 1, 6);
            this._TableLayoutPanelMain.Controls.Add(this._ViewContractsButton, 1, 4);
            this._TableLayoutPanelMain.Dock = System.Windows.Forms.DockStyle.Fill;
            this._TableLayoutPanelMain.Location = new System.Drawing.Point(0, 0);
            this._TableLayoutPanelMain.Name = "_TableLayoutPanelMain";
            this._TableLayoutPanelMain.RowCount = 7;
            this._TableLayoutPanelMain.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 26.66667F));
            this._TableLayoutPanelMain.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this._TableLayoutPanelMain.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 23.33333F));
            this._TableLayoutPanelMain.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 16.66667F));
            this._TableLayoutPanelMain.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this._TableLayoutPanelMain.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this._TableLayoutPanelMain.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this._TableLayoutPanelMain.Size = new System.Drawing.Size(804, 758);
            this._TableLayoutPanelMain.TabIndex = 1;
            //
            // _DividerPanel3
            //
            this._DividerPanel3.Anchor = System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this._DividerPanel3.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this._TableLayoutPanelMain.SetColumnSpan(this._DividerPanel3, 2);
            this._DividerPanel3.Location = new System.Drawing.Point(3, 729);
            this._DividerPanel3.Name = "_DividerPanel3";
            this._DividerPanel3.Size = new System.Drawing.Size(798, 4);
            this._DividerPanel3.TabIndex = 9;
            //
            // _TableLayoutPanelCriteria
            //
            this._TableLayoutPanelCriteria.ColumnCount = 4;
            this._TableLayoutPanelMain.SetColumnSpan(this._TableLayoutPanelCriteria, 2);
            this._TableLayoutPanelCriteria.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this._TableLayoutPanelCriteria.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this._TableLayoutPanelCriteria.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 41.05839F));
            this._TableLayoutPanelCriteria.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this._TableLayoutPanelCriteria.Controls.Add(this._ToolStrip, 0, 0);
            this._TableLayoutPanelCriteria.Controls.Add(this._LabelOperator, 1, 1);
            this._TableLayoutPanelCriteria.Controls.Add(this._LabelValue, 2, 1);
            this._TableLayoutPanelCriteria.Controls.Add(this._FieldGrid, 0, 2);
            this._TableLayoutPanelCriteria.Controls.Add(this._OperatorListBox, 1, 2);
            this._TableLayoutPanelCriteria.Controls.Add(this._TableLayoutPanelValues, 2, 2);
            this._TableLayoutPanelCriteria.Controls.Add(this._TableLayoutPanelButtons, 3, 2);
            this._TableLayoutPanelCriteria.Dock = System.Windows.Forms.DockStyle.Fill;
            this._TableLayoutPanelCriteria.Location = new System.Drawing.Point(3, 3);
            this._TableLayoutPanelCriteria.Name = "_TableLayoutPanelCriteria";
            this._TableLayoutPanelCriteria.RowCount = 3;
            this._TableLayoutPanelCriteria.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this._TableLayoutPanelCriteria.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this._TableLayoutPanelCriteria.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this._TableLayoutPanelCriteria.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this._TableLayoutPanelCriteria.Size = new System.Drawing.Size(798, 268);
            this._TableLayoutPanelCriteria.TabIndex = 2;
            //
            // _ToolStrip
            //
            this._TableLayoutPanelCriteria.SetColumnSpan(this._ToolStrip, 4);
            this._ToolStrip.Dock = System.Windows.Forms.DockStyle.Left;
            this._ToolStrip.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this._ToolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this._OpenButton,
            this._SaveButton,
            this._DeleteButton,
            this._ToolStripSeparator1,
            this._ClearButton});
            this._ToolStrip.LayoutStyle = System.Windows.Forms.ToolStripLayoutStyle.HorizontalStackWithOverflow;
            this._ToolStrip.Location = new System.Drawing.Point(0, 0);
            this._ToolStrip.Name = "_ToolStrip";
            this._ToolStrip.Size = new System.Drawing.Size(230, 25);
            this._ToolStrip.TabIndex = 0;
            //
            // _OpenButton
            //
            this._OpenButton.Image = global::VELVATEC.ZENMEDOR.Core.Properties.Resources.openfolderHS;
            this._OpenButton.ImageAlign = System.Drawing.ContentAlignment.MiddleRight;
            this._OpenButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this._OpenButton.Name = "_OpenButton";
            this._OpenButton.Size = new System.Drawing.Size(56, 22);
            this._OpenButton.Text = "Open";
            this._OpenButton.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this._OpenButton.ToolTipText = "Open a saved filter";
            this._OpenButton.Click += new System.EventHandler(this._OpenButton_Click);
            //
            // _SaveButton
            //
            this._SaveButton.Image = global::VELVATEC.ZENMEDOR.Core.Properties.Resources.disk;
            this._SaveButton.ImageAlign = System.Drawing.ContentAlignment.MiddleRight;
            this._SaveButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this._SaveButton.Name = "_SaveButton";
            this._SaveButton.Size = new System.Drawing.Size(51, 22);
            this._SaveButton.Text = "Save";
            this._SaveButton.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this._SaveButton.ToolTipText = "Save the current critera as a filter";
            this._SaveButton.Click += new System.EventHandler(this._SaveButton_Click);
            //
            // _DeleteButton
            //
            this._DeleteButton.Image = global::VELVATEC.ZENMEDOR.Core.Properties.Resources.delete;
            this._DeleteButton.ImageAlign = System.Drawing.ContentAlignment.MiddleRight;
            this._DeleteButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this._DeleteButton.Name = "_DeleteButton";
            this._DeleteButton.Size = new System.Drawing.Size(60, 22);
            this._DeleteButton.Text = "Delete";
            this._DeleteButton.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this._DeleteButton.ToolTipText = "Delete a saved filter";
            this._DeleteButton.Click += new System.EventHandler(this._DeleteButton_Click);
            //
            // _ToolStripSeparator1
            //
            this._ToolStripSeparator1.Name = "_ToolStripSeparator1";
            this._ToolStripSeparator1.Size = new System.Drawing.Size(6, 25);
            //
            // _ClearButton
            //
            this._ClearButton.Image = global::VELVATEC.ZENMEDOR.Core.Properties.Resources.clear;
            this._ClearButton.ImageAlign = System.Drawing.ContentAlignment.MiddleRight;
            this._ClearButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this._ClearButton.Name = "_ClearButton";
            this._ClearButton.Size = new System.Drawing.Size(54, 22);
            this._ClearButton.Text = "Clear";
            this._ClearButton.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this._ClearButton.ToolTipText = "Clear all current filter criteria";
            this._ClearButton.Click += new System.EventHandler(this._ClearButton_Click);
            //
            // _LabelOperator
            //
            this._LabelOperator.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            this._LabelOperator.AutoSize = true;
            this._LabelOperator.Location = new System.Drawing.Point(337, 25);
            this._LabelOperator.Name = "_LabelOperator";
            this._LabelOperator.Size = new System.Drawing.Size(51, 13);
            this._LabelOperator.TabIndex = 1;
            this._LabelOperator.Text = "Operator:";
            //
            // _LabelValue
            //
            this._LabelValue.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            this._LabelValue.AutoSize = true;
            this._LabelValue.Location = new System.Drawing.Point(394, 25);
            this._LabelValue.Name = "_LabelValue";
            this._LabelValue.Size = new System.Drawing.Size(37, 13);
            this._LabelValue.TabIndex = 2;
            this._LabelValue.Text = "Value:";
            //
            // _FieldGrid
            //
            this._FieldGrid.AllowUserToAddRows = false;
            this._FieldGrid.AllowUserToDeleteRows = false;
            this._FieldGrid.AllowUserToResizeRows = false;
            this._FieldGrid.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.AllCells;
            this._FieldGrid.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this._FieldGrid.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this._ColField});
            this._FieldGrid.Dock = System.Windows.Forms.DockStyle.Fill;
            this._FieldGrid.GridColor = System.Drawing.SystemColors.ControlLight;
            this._FieldGrid.Location = new System.Drawing.Point(3, 41);
            this._FieldGrid.MultiSelect = false;
            this._FieldGrid.Name = "_FieldGrid";
            this._FieldGrid.ReadOnly = true;
            this._FieldGrid.RowHeadersVisible = false;
            this._FieldGrid.RowHeadersWidthSizeMode = System.Windows.Forms.DataGridViewRowHeadersWidthSizeMode.AutoSizeToFirstHeader;
            this._FieldGrid.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this._FieldGrid.Size = new System.Drawing.Size(328, 224);
            this._FieldGrid.TabIndex = 10;
            this._FieldGrid.SelectionChanged += new System.EventHandler(this._FieldGrid_SelectionChanged);
            //
            // _ColField
            //
            this._ColField.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this._ColField.DataPropertyName = "Description";
            this._ColField.HeaderText = "Filter Field";
            this._ColField.Name = "_ColField";
            this._ColField.ReadOnly = true;
            //
            // _OperatorListBox
            //
            this._OperatorListBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this._OperatorListBox.FormattingEnabled = true;
            this._OperatorListBox.Location = new System.Drawing.Point(337, 41);
            this._OperatorListBox.Name = "_OperatorListBox";
            this._OperatorListBox.Size = new System.Drawing.Size(51, 224);
            this._OperatorListBox.TabIndex = 4;
            //
            // _TableLayoutPanelValues
            //
            this._TableLayoutPanelValues.ColumnCount = 1;
            this._TableLayoutPanelValues.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this._TableLayoutPanelValues.Controls.Add(this._ValueComboBox, 0, 0);
            this._TableLayoutPanelValues.Controls.Add(this._ValueTextBox, 0, 1);
            this._TableLayoutPanelValues.Controls.Add(this._ValueListBox, 0, 2);
            this._TableLayoutPanelValues.Dock = System.Windows.Forms.DockStyle.Fill;
            this._TableLayoutPanelValues.Location = new System.Drawing.Point(391, 38);
            this._TableLayoutPanelValues.Margin = new System.Windows.Forms.Padding(0, 0, 3, 3);
            this._TableLayoutPanelValues.Name = "_TableLayoutPanelValues";
            this._TableLayoutPanelValues.RowCount = 3;
            this._TableLayoutPanelValues.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this._TableLayoutPanelValues.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this._TableLayoutPanelValues.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this._TableLayoutPanelValues.Size = new System.Drawing.Size(335, 227);
            this._TableLayoutPanelValues.TabIndex = 5;
            //
            // _ValueComboBox
            //
            this._ValueComboBox.Anchor = System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this._ValueComboBox.FormattingEnabled = true;
            this._ValueComboBox.Location = new System.Drawing.Point(3, 3);
            this._ValueComboBox.Name = "_ValueComboBox";
            this._ValueComboBox.Size = new System.Drawing.Size(329, 21);
            this._ValueComboBox.TabIndex = 1;
            //
            // _ValueTextBox
            //
            this._ValueTextBox.Anchor = System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this._ValueTextBox.Location = new System.Drawing.Point(3, 30);
            this._ValueTextBox.Name = "_ValueTextBox";
            this._ValueTextBox.Size = new System.Drawing.Size(329, 20);
            this._ValueTextBox.TabIndex = 2;
            this._ValueTextBox.KeyDown += new System.Windows.Forms.KeyEventHandler(this._ValueTextBox_KeyDown);
            //
            // _ValueListBox
            //
            this._ValueListBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this._ValueListBox.FormattingEnabled = true;
            this._ValueListBox.Location = new System.Drawing.Point(3, 56);
            this._ValueListBox.Name = "_ValueListBox";
            this._ValueListBox.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
            this._ValueListBox.Size = new System.Drawing.Size(329, 168);
            this._ValueListBox.TabIndex = 0;
            this._ValueListBox.DoubleClick += new System.EventHandler(this._AddCriteriaButton_Click);
            //
            // _TableLayoutPanelButtons
            //
            this._TableLayoutPanelButtons.ColumnCount = 1;
            this._TableLayoutPanelButtons.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this._TableLayoutPanelButtons.Controls.Add(this._AddCriteriaButton, 0, 0);
            this._TableLayoutPanelButtons.Controls.Add(this._LabelGroup, 0, 1);
            this._TableLayoutPanelButtons.Controls.Add(this._GroupUpDown, 0, 2);
            this._TableLayoutPanelButtons.Dock = System.Windows.Forms.DockStyle.Fill;
            this._TableLayoutPanelButtons.Location = new System.Drawing.Point(732, 38);
            this._TableLayoutPanelButtons.Margin = new System.Windows.Forms.Padding(3, 0, 3, 3);
            this._TableLayoutPanelButtons.Name = "_TableLayoutPanelButtons";
            this._TableLayoutPanelButtons.RowCount = 3;
            this._TableLayoutPanelButtons.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this._TableLayoutPanelButtons.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this._TableLayoutPanelButtons.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 33.33333F));
            this._TableLayoutPanelButtons.Size = new System.Drawing.Size(63, 227);
            this._TableLayoutPanelButtons.TabIndex = 6;
            //
            // _AddCriteriaButton
            //
            this._AddCriteriaButton.AutoSize = true;
            this._AddCriteriaButton.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this._AddCriteriaButton.Image = global::VELVATEC.ZENMEDOR.Core.Properties.Resources.add;
            this._AddCriteriaButton.Location = new System.Drawing.Point(3, 3);
            this._AddCriteriaButton.Name = "_AddCriteriaButton";
            this._AddCriteriaButton.Padding = new System.Windows.Forms.Padding(1);
            this._AddCriteriaButton.Size = new System.Drawing.Size(54, 25);
            this._AddCriteriaButton.TabIndex = 0;
            this._AddCriteriaButton.Text = "Add";
            this._AddCriteriaButton.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this._AddCriteriaButton.UseVisualStyleBackColor = true;
            this._AddCriteriaButton.Click += new System.EventHandler(this._AddCriteriaButton_Click);
            //
            // _LabelGroup
            //
            this._LabelGroup.AutoSize = true;
            this._LabelGroup.Location = new System.Drawing.Point(3, 31);
            this._LabelGroup.Name = "_LabelGroup";
            this._LabelGroup.Size = new System.Drawing.Size(39, 13);
            this._LabelGroup.TabIndex = 1;
            this._LabelGroup.Text = "Group:";
            this._LabelGroup.Visible = false;
            //
            // _GroupUpDown
            //
            this._GroupUpDown.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this._GroupUpDown.Location = new System.Drawing.Point(3, 47);
            this._GroupUpDown.Maximum = new decimal(new int[] {
            4,
            0,
            0,
            0});
            this._GroupUpDown.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this._GroupUpDown.Name = "_GroupUpDown";
            this._GroupUpDown.Size = new System.Drawing.Size(57, 20);
            this._GroupUpDown.TabIndex = 2;
            this._GroupUpDown.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this._GroupUpDown.Visible = false;
            //
            // _CriteriaGrid
            //
            this._CriteriaGrid.AllowUserToAddRows = false;
            this._CriteriaGrid.AllowUserToDeleteRows = false;
            this._CriteriaGrid.AllowUserToResizeRows = false;
            this._CriteriaGrid.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.DisplayedCells;
            this._CriteriaGrid.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this._CriteriaGrid.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.Field,
            this.Operator,
            this.Values});
            this._TableLayoutPanelMain.SetColumnSpan(this._CriteriaGrid, 2);
            this._CriteriaGrid.ContextMenuStrip = this._CriteriaContextMenu;
            this._CriteriaGrid.Dock = System.Windows.Forms.DockStyle.Fill;
            this._CriteriaGrid.EditMode = System.Windows.Forms.DataGridViewEditMode.EditProgrammatically;
            this._CriteriaGrid.Location = new System.Drawing.Point(3, 287);
            this._CriteriaGrid.Name = "_CriteriaGrid";
            this._CriteriaGrid.ReadOnly = true;
            this._CriteriaGrid.RowHeadersVisible = false;
            this._CriteriaGrid.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this._CriteriaGrid.Size = new System.Drawing.Size(798, 234);
            this._CriteriaGrid.TabIndex = 3;
            //
            // Field
            //
            this.Field.DataPropertyName = "FieldName";
            this.Field.HeaderText = "Field";
            this.Field.Name = "Field";
            this.Field.ReadOnly = true;
            this.Field.Width = 54;
            //
            // Operator
            //
            this.Operator.DataPropertyName = "Operator";
            dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
            this.Operator.DefaultCellStyle = dataGridViewCellStyle1;
            this.Operator.HeaderText = "Operator";
            this.Operator.Name = "Operator";
            this.Operator.ReadOnly = true;
            this.Operator.Width = 73;
            //
            // Values
            //
            this.Values.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.Values.DataPropertyName = "DisplayValuesAsString";
            this.Values.HeaderText = "Value(s)";
            this.Values.Name = "Values";
            this.Values.ReadOnly = true;
            //
            // _CriteriaContextMenu
            //
            this._CriteriaContextMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this._EditCriteriaMenuItem,
            this._DeleteCriteriaMenuItem,
            this.toolStripSeparator1,
            this._ClearAllCriteriaMenuItem});
            this._CriteriaContextMenu.Name = "_CriteriaContextMenu";
            this._CriteriaContextMenu.Size = new System.Drawing.Size(160, 76);
            //
            // _EditCriteriaMenuItem
            //
            this._EditCriteriaMenuItem.Image = global::VELVATEC.ZENMEDOR.Core.Properties.Resources.pencil;
            this._EditCriteriaMenuItem.Name = "_EditCriteriaMenuItem";
            this._EditCriteriaMenuItem.Size = new System.Drawing.Size(159, 22);
            this._EditCriteriaMenuItem.Text = "Edit Values";
            this._EditCriteriaMenuItem.Click += new System.EventHandler(this._EditCriteriaMenuItem_Click);
            //
            // _DeleteCriteriaMenuItem
            //
            this._DeleteCriteriaMenuItem.Image = global::VELVATEC.ZENMEDOR.Core.Properties.Resources.delete;
            this._DeleteCriteriaMenuItem.Name = "_DeleteCriteriaMenuItem";
            this._DeleteCriteriaMenuItem.Size = new System.Drawing.Size(159, 22);
            this._DeleteCriteriaMenuItem.Text = "Delete Criteria";
            this._DeleteCriteriaMenuItem.Click += new System.EventHandler(this._DeleteCriteriaMenuItem_Click);
            //
            // toolStripSeparator1
            //
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(156, 6);
            //
            // _ClearAllCriteriaMenuItem
            //
            this._ClearAllCriteriaMenuItem.Image = global::VELVATEC.ZENMEDOR.Core.Properties.Resources.clear;
            this._ClearAllCriteriaMenuItem.Name = "_ClearAllCriteriaMenuItem";
            this._ClearAllCriteriaMenuItem.Size = new System.Drawing.Size(159, 22);
            this._ClearAllCriteriaMenuItem.Text = "Clear All Criteria";
            this._ClearAllCriteriaMenuItem.Click += new System.EventHandler(this._ClearButton_Click);
            //
            // _TableLayoutPanelCriteriaDescription
            //
            this._TableLayoutPanelCriteriaDescription.BackColor = System.Drawing.SystemColors.ActiveCaption;
            this._TableLayoutPanelCriteriaDescription.ColumnCount = 1;
            this._TableLayoutPanelMain.SetColumnSpan(this._TableLayoutPanelCriteriaDescription, 2);
            this._TableLayoutPanelCriteriaDescription.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this._TableLayoutPanelCriteriaDescription.Controls.Add(this._TabControl, 0, 0);
            this._TableLayoutPanelCriteriaDescription.Dock = System.Windows.Forms.DockStyle.Fill;
            this._TableLayoutPanelCriteriaDescription.Location = new System.Drawing.Point(3, 527);
            this._TableLayoutPanelCriteriaDescription.Name = "_TableLayoutPanelCriteriaDescription";
            this._TableLayoutPanelCriteriaDescription.RowCount = 1;
            this._TableLayoutPanelCriteriaDescription.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this._TableLayoutPanelCriteriaDescription.Size = new System.Drawing.Size(798, 165);
            this._TableLayoutPanelCriteriaDescription.TabIndex = 4;
            //
            // _TabControl
            //
            this._TabControl.Controls.Add(this._TabPageCriteria);
            this._TabControl.Controls.Add(this._TabPageSQL);
            this._TabControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this._TabControl.Location = new System.Drawing.Point(3, 3);
            this._TabControl.Name = "_TabControl";
            this._TabControl.SelectedIndex = 0;
            this._TabControl.Size = new System.Drawing.Size(792, 159);
            this._TabControl.TabIndex = 1;
            //
            // _TabPageCriteria
            //
            this._TabPageCriteria.Controls.Add(this._CriteriaTextBox);
            this._TabPageCriteria.Location = new System.Drawing.Point(4, 22);
            this._TabPageCriteria.Name = "_TabPageCriteria";
            this._TabPageCriteria.Padding = new System.Windows.Forms.Padding(3);
            this._TabPageCriteria.Size = new System.Drawing.Size(784, 133);
            this._TabPageCriteria.TabIndex = 0;
            this._TabPageCriteria.Text = "Criteria";
            this._TabPageCriteria.UseVisualStyleBackColor = true;
            //
            // _CriteriaTextBox
            //
            this._CriteriaTextBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this._CriteriaTextBox.Location = new System.Drawing.Point(3, 3);
            this._CriteriaTextBox.Multiline = true;
            this._CriteriaTextBox.Name = "_CriteriaTextBox";
            this._CriteriaTextBox.ReadOnly = true;
            this._CriteriaTextBox.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this._CriteriaTextBox.Size = new System.Drawing.Size(778, 127);
            this._CriteriaTextBox.TabIndex = 2;
            //
            // _TabPageSQL
            //
            this._TabPageSQL.Controls.Add(this._SQLTextBox);
            this._TabPageSQL.Location = new System.Drawing.Point(4, 22);
            this._TabPageSQL.Name = "_TabPageSQL";
            this._TabPageSQL.Padding = new System.Windows.Forms.Padding(3);
            this._TabPageSQL.Size = new System.Drawing.Size(784, 133);
            this._TabPageSQL.TabIndex = 1;
            this._TabPageSQL.Text = "SQL";
            this._TabPageSQL.UseVisualStyleBackColor = true;
            //
            // _SQLTextBox
            //
            this._SQLTextBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this._SQLTextBox.Location = new System.Drawing.Point(3, 3);
            this._SQLTextBox.Multiline = true;
            this._SQLTextBox.Name = "_SQLTextBox";
            this._SQLTextBox.ReadOnly = true;
            this._SQLTextBox.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this._SQLTextBox.Size = new System.Drawing.Size(778, 127);
            this._SQLTextBox.TabIndex = 3;
            //
            // _ResultsLabel
            //
            this._ResultsLabel.AutoSize = true;
            this._ResultsLabel.Location = new System.Drawing.Point(3, 739);
            this._ResultsLabel.Margin = new System.Windows.Forms.Padding(3, 3, 3, 0);
            this._ResultsLabel.Name = "_ResultsLabel";
            this._ResultsLabel.Padding = new System.Windows.Forms.Padding(2);
            this._ResultsLabel.Size = new System.Drawing.Size(80, 17);
            this._ResultsLabel.TabIndex = 6;
            this._ResultsLabel.Text = "results go here";
            //
            // _DividerPanel1
            //
            this._DividerPanel1.Anchor = System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this._DividerPanel1.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this._TableLayoutPanelMain.SetColumnSpan(this._DividerPanel1, 2);
            this._DividerPanel1.Location = new System.Drawing.Point(3, 277);
            this._DividerPanel1.Name = "_DividerPanel1";
            this._DividerPanel1.Size = new System.Drawing.Size(798, 4);
            this._DividerPanel1.TabIndex = 7;
            //
            // _SavedFilterLabel
            //
            this._SavedFilterLabel.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            this._SavedFilterLabel.AutoSize = true;
            this._SavedFilterLabel.Location = new System.Drawing.Point(672, 739);
            this._SavedFilterLabel.Margin = new System.Windows.Forms.Padding(3, 3, 3, 0);
            this._SavedFilterLabel.Name = "_SavedFilterLabel";
            this._SavedFilterLabel.Padding = new System.Windows.Forms.Padding(2);
            this._SavedFilterLabel.Size = new System.Drawing.Size(129, 17);
            this._SavedFilterLabel.TabIndex = 5;
            this._SavedFilterLabel.Text = "Saved Filter: {filter name}";
            //
            // _ViewContractsButton
            //
            this._ViewContractsButton.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this._ViewContractsButton.AutoSize = true;
            this._ViewContractsButton.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this._ViewContractsButton.Image = global::VELVATEC.ZENMEDOR.Core.Properties.Resources.application_form_magnify;
            this._ViewContractsButton.Location = new System.Drawing.Point(658, 698);
            this._ViewContractsButton.Name = "_ViewContractsButton";
            this._ViewContractsButton.Padding = new System.Windows.Forms.Padding(1);
            this._ViewContractsButton.Size = new System.Drawing.Size(143, 25);
            this._ViewContractsButton.TabIndex = 10;
            this._ViewContractsButton.Text = "View Filtered Contracts";
            this._ViewContractsButton.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this._ViewContractsButton.UseVisualStyleBackColor = true;
            this._ViewContractsButton.Click += new System.EventHandler(this._ViewContractsButton_Click);
            //
            // BidLettingFilterForm
            //
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(804, 758);
            this.Controls.Add(this._TableLayoutPanelMain);
            this.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Icon = global::VELVATEC.ZENMEDOR.Core.Properties.Resources.filter_icon;
            this.MinimizeBox = false;
            this.Name = "BidLettingFilterForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Filter JALLETEC Bid Letting Data";
            this.Load += new System.EventHandler(this.Form_Load);
            this._TableLayoutPanelMain.ResumeLayout(false);
            this._TableLayoutPanelMain.PerformLayout();
            this._TableLayoutPanelCriteria.ResumeLayout(false);
            this._TableLayoutPanelCriteria.PerformLayout();
            this._ToolStrip.ResumeLayout(false);
            this._ToolStrip.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this._FieldGrid)).EndInit();
            this._TableLayoutPanelValues.ResumeLayout(false);
            this._TableLayoutPanelValues.PerformLayout();
            this._TableLayoutPanelButtons.ResumeLayout(false);
            this._TableLayoutPanelButtons.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this._GroupUpDown)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this._CriteriaGrid)).EndInit();
            this._CriteriaContextMenu.ResumeLayout(false);
            this._TableLayoutPanelCriteriaDescription.ResumeLayout(false);
            this._TabControl.ResumeLayout(false);
            this._TabPageCriteria.ResumeLayout(false);
            this._TabPageCriteria.PerformLayout();
            this._TabPageSQL.ResumeLayout(false);
            this._TabPageSQL.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion
    }
}
