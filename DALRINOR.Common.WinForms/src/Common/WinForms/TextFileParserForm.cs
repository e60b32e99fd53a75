/*
 * Shows a modal dialog that previews a comma- or tab-delimited text file and lets the user map its
 * columns onto a caller-supplied list of expected columns, then hands back the parsed DataTable.
 * The static ParseTextFile overloads check their arguments, build the form and show it modally.
 * Form_Load fills the format list and binds the mapping grid, and Form_Shown starts the first
 * parse. ParseDataFile reads the file on a background delegate into _ParsedDataTable, then rebinds
 * the preview on the UI thread and runs an optional callback. HushHelper scopes keyed on the
 * format combo stop programmatic changes from triggering extra reparses. Import validates the
 * preview, reparses with a different row limit, validates again, and only then closes with OK.
 */
using C1.Win.C1FlexGrid;
#region Using Directives

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;
using System.Threading;
using System.Data;

using DALRINOR.Common.Extensions;
using DALRINOR.Common.Extensions.PCL;
using DALRINOR.Common.PCL;
using VELVATEC.Common.Forms;

#endregion Using Directives

namespace DALRINOR.Common.WinForms
{
    public class TextFileParserForm : DALRINORBaseForm
    {
        #region Data Members

        /// <summary>
        /// Result of the latest parse. It is cleared to null when a parse starts or fails, is
        /// filled by the background delegate, and is read by the validators and by ParseTextFile
        /// once the dialog returns OK.
        /// </summary>
        private DataTable _ParsedDataTable;
        /// <summary>
        /// Full path of the file being parsed; its extension picks the default format in Form_Load
        /// and it is shown in the status bar.
        /// </summary>
        private string _DataFile;
        /// <summary>
        /// The caller's own list, bound to the mapping grid; mapping choices are written straight
        /// into its items' TextFileColumnIndex, so the caller's objects carry the final mapping.
        /// </summary>
        private BindingList<TextFileParserColumnMapping> _MappingList;
        private bool _IsBizzy;
        /// <summary>
        /// Data source of the grid's combo column. Index 0 is a blank placeholder that
        /// UpdateMappingComboSource never removes, and the remaining entries are one per parsed
        /// file column, each holding that column's name and ordinal.
        /// </summary>
        private List<TextFileParserColumnMapping> _MappingComboSource;

        /// <summary>
        /// Row limit handed to the parser. It is 15 for the preview, matching the "1st 15 rows"
        /// label, is set to 0 for the import pass, and goes back to 15 if that pass fails
        /// validation.
        /// </summary>
        private int _MaxRowsToParse = 15;

        /// <summary>
        /// These display strings are the combo items, are compared in ParseDataFile to choose the
        /// delimiter, and are saved as the delimiter in a mapping file.
        /// </summary>
        private const string COMMA_SEPARATED = "Comma separated";
        private const string TAB_SEPARATED = "Tab separated";

        private const char TAB = '\t';
        private const char COMMA = ',';

        private System.ComponentModel.IContainer components;
        private TableLayoutPanel _TableLayoutPanel;
        private Label _LabelDataPreview;
        private Label _LabelFileFormat;
        private Label _LabelColumnMapping;
        private DataGridView _PreviewGrid;
        private CheckBox _FirstRowHeaderCheckBox;
        private Panel _DividerPanel;
        private ComboBox _FileFormatComboBox;
        private DataGridView _ColumnMappingGrid;
        private ToolTip _ToolTip;
        private Panel panel1;
        private StatusStrip _StatusStrip;
        private ToolStripStatusLabel _StatusLabel;
        private TableLayoutPanel _TableLayoutPanelButtons;
        private Button _CancelButton;
        private Button _ImportButton;
        private ToolStrip _ToolStrip;
        private ToolStripButton _LoadMappingButton;
        private ToolStripButton _SaveMappingButton;
        private Label _LabelRequired;
        private DataGridViewTextBoxColumn dataGridViewTextBoxColumn1;
        private DataGridViewTextBoxColumn dataGridViewTextBoxColumn2;
        private DataGridViewTextBoxColumn ExpectedColumn;
        private DataGridViewComboBoxColumn TextFileColumn;

        #endregion Data Members

        #region Constructors

        #region TextFileParserForm(string dataFile, BindingList<TextFileParserColumnMapping> mappingList, string formCaption)

        /// <summary>
        /// Private, so instances are created only through the static ParseTextFile overloads, which
        /// have already checked the file and mapping list.
        /// </summary>
        private TextFileParserForm(string dataFile, BindingList<TextFileParserColumnMapping> mappingList, string formCaption)
        {
            InitializeComponent();

            _DataFile = dataFile;
            _MappingList = mappingList;

            // A null or empty caption keeps the designer caption, which is what the overloads
            // without a caption rely on.
            if (!string.IsNullOrEmpty(formCaption))
            {
                Text = formCaption;
            }

            // Without this, binding the mapping list would add a grid column for every public
            // property instead of using only the two designer columns.
            _ColumnMappingGrid.AutoGenerateColumns = false;

            _MappingComboSource = new List<TextFileParserColumnMapping>();
            // The blank entry is the "no column" choice shown at the top of every combo; it is
            // added once here and survives every later rebuild of the list.
            _MappingComboSource.Add(new TextFileParserColumnMapping(" "));

            // Column 1 is the TextFileColumn combo, bound to TextFileColumnIndex. It displays a
            // file column's name but stores that column's ordinal, so picking a column with
            // ordinal 2 sets the mapping's index to 2.
            var targetColumnComboBoxCell = _ColumnMappingGrid.Columns[1] as DataGridViewComboBoxColumn;
            targetColumnComboBoxCell.DisplayMember = "ColumnName";
            targetColumnComboBoxCell.ValueMember = "TextFileColumnIndex";
            targetColumnComboBoxCell.DataSource = _MappingComboSource;
        }

        #endregion TextFileParserForm(string dataFile, BindingList<TextFileParserColumnMapping> mappingList, string formCaption)

        #endregion Constructors

        #region Methods

        #region _ColumnMappingGrid_DataError(object sender, DataGridViewDataErrorEventArgs e)

        /// <summary>
        /// Handling DataError stops the grid from showing its own error dialog for a combo cell
        /// value it cannot display; the error is only written to trace output.
        /// </summary>
        private void _ColumnMappingGrid_DataError(object sender, DataGridViewDataErrorEventArgs e)
        {
            Trace.WriteLine("Swallowed exception (" + e.GetType().Name + ") Getting Data Error from Grid: " + e.ToString(), typeof(TextFileParserForm).Name);
        }

        #endregion _ColumnMappingGrid_DataError(object sender, DataGridViewDataErrorEventArgs e)

        #region _FileFormatComboBox_SelectedIndexChanged(object sender, EventArgs e)

        private void _FileFormatComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            // True inside a HushHelper scope, such as Form_Load or Load Mapping setting the format
            // in code; the caller then parses itself or lets Form_Shown do it.
            if (HushHelper.IsKeyHushed(_FileFormatComboBox))
            {
                return;
            }

            ParseDataFile();
        }

        #endregion _FileFormatComboBox_SelectedIndexChanged(object sender, EventArgs e)

        #region _FirstRowHeaderCheckBox_CheckedChanged(object sender, EventArgs e)

        private void _FirstRowHeaderCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            // The checkbox checks the combo's key, so a single hush scope covers both controls and
            // Load Mapping can set both with one reparse afterwards.
            if (HushHelper.IsKeyHushed(_FileFormatComboBox))
            {
                return;
            }

            ParseDataFile();
        }

        #endregion _FirstRowHeaderCheckBox_CheckedChanged(object sender, EventArgs e)

        #region Form_Load(object sender, EventArgs e)

        private void Form_Load(object sender, EventArgs e)
        {
            // Everything below runs hushed, so choosing the default format does not start a parse
            // before the form is visible.
            DALRINOR.WinForms.Controls.Utilities.ScaleFormControlImages(this);

            using (new HushHelper(_FileFormatComboBox))
            {
                _FileFormatComboBox.Items.Add(COMMA_SEPARATED);
                _FileFormatComboBox.Items.Add(TAB_SEPARATED);

                // A ".txt" extension selects tab separation and any other extension selects comma,
                // so "data.csv" previews as comma separated.
                if (Path.GetExtension(_DataFile).EqualsIgnoreCase(".txt"))
                {
                    _FileFormatComboBox.Text = TAB_SEPARATED;
                }
                else
                {
                    _FileFormatComboBox.Text = COMMA_SEPARATED;
                }

                _StatusLabel.Text = _DataFile;

                // Binding creates one grid row per mapping, in list order, which the loop below
                // relies on to find each row's mapping.
                _ColumnMappingGrid.DataSource = _MappingList;

                foreach (DataGridViewRow row in _ColumnMappingGrid.Rows)
                {
                    TextFileParserColumnMapping item = row.DataBoundItem as TextFileParserColumnMapping;
                    // Required mappings get a red, bold name, matching the "Red = required" label
                    // and the grid's tool tip.
                    if (item.Required)
                    {
                        row.Cells[0].Style.ForeColor = Color.Red;
                        row.Cells[0].Style.Font = new Font(_ColumnMappingGrid.Font, FontStyle.Bold);
                    }
                }

                // ParseTextFile rejects an empty mapping list, so row 0 exists; this cell is the
                // first row's file-column combo.
                _ColumnMappingGrid.CurrentCell = _ColumnMappingGrid[1, 0];
            }
        }

        #endregion Form_Load(object sender, EventArgs e)

        #region Form_Shown(object sender, EventArgs e)

        private void Form_Shown(object sender, EventArgs e)
        {
            // The first parse waits until the form is shown, so the disabled controls and wait
            // cursor are visible while the file is read.
            ParseDataFile();
        }

        #endregion Form_Shown(object sender, EventArgs e)

        #region _ImportButton_Click(object sender, EventArgs e)

        private void _ImportButton_Click(object sender, EventArgs e)
        {
            try
            {
                // The checks run against the rows already parsed for the preview. The two
                // structural checks come first because they do not depend on row values, and any
                // exception is shown while the dialog stays open.
                if (!ValidateImport_RequiredItems())
                {
                    return;
                }

                if (!ValidateImport_DuplicateMapping())
                {
                    return;
                }

                if (!ValidateImport_MappedItemTypes())
                {
                    return;
                }

                if (!ValidateImport_StringLength())
                {
                    return;
                }
            }
            catch (Exception ex)
            {
                ex.DisplayException(this);
                return;
            }

            // The import pass uses a row limit of 0 instead of the preview's 15.
            _MaxRowsToParse = 0;
            // A callback is passed so this parse keeps the user's mappings instead of resetting
            // them. The dialog is closed with OK only once the new table is bound and its values
            // pass validation, and ParseTextFile then returns that table.
            ParseDataFile(delegate
            {
                try
                {
                    // Required and duplicate checks depend only on the mappings, so only the value
                    // checks are repeated, now over the newly parsed rows.
                    if (!ValidateImport_MappedItemTypes() || !ValidateImport_StringLength())
                    {
                        // Restoring the preview limit means a later format or header change parses
                        // only the preview rows again.
                        _MaxRowsToParse = 15;
                        return;
                    }
                }
                catch (Exception ex)
                {
                    ex.DisplayException(this);
                    _MaxRowsToParse = 15;
                    return;
                }

                // ParseTextFile sees OK and reads _ParsedDataTable, which at this point holds the
                // rows just validated.
                DialogResult = DialogResult.OK;
                Close();
            });
        }

        #endregion _ImportButton_Click(object sender, EventArgs e)

        #region _LoadMappingButton_Click(object sender, EventArgs e)

        private void _LoadMappingButton_Click(object sender, EventArgs e)
        {
            TextFileParserConfiguration config;

            try
            {
                var filename = string.Empty;
                using (var openFileDialog = new OpenFileDialog())
                {
                    openFileDialog.Filter = "Parser Config File|*.tfp";
                    openFileDialog.Title = "Load Saved Configuration Info:";

                    if (openFileDialog.ShowDialog(this) == DialogResult.Cancel)
                    {
                        return;
                    }

                    filename = openFileDialog.FileName;
                }

                // A null result means the file could not be read as a configuration, and the
                // dialog stays unchanged.
                config = TextFileParserConfiguration.Load(filename);

                if (config == null)
                {
                    MessageBox.Show(this, "The file you selected does not seem to be a valid Configuration file.", "Load Configuration", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }

                // Both controls are set inside one hush scope, so neither change starts its own
                // parse; the explicit parse below runs once with both settings.
                using (new HushHelper(_FileFormatComboBox))
                {
                    // The saved delimiter is the display text written by the Save button, so
                    // setting Text selects the matching combo item.
                    _FileFormatComboBox.Text = config.ColumnDelimiter;
                    _FirstRowHeaderCheckBox.Checked = config.FirstRowContainsHeaders;
                }

                // Because a callback is passed, ParseDataFile skips the combo reset, so the
                // callback does it here against the new columns before applying the saved indices.
                ParseDataFile(delegate
                {
                    UpdateMappingComboSource();

                    // Apply the saved mappings to the current mapping list.
                    foreach (TextFileParserColumnMapping mapping in config.ColumnMapping)
                    {
                        // Saved mappings are matched to current ones by column name, ignoring
                        // case. A saved name with no match is skipped, and current mappings with
                        // no saved entry stay unmapped after the reset above.
                        var targetColumn = _MappingList.Where(m => m.ColumnName.EqualsIgnoreCase(mapping.ColumnName)).FirstOrDefault();
                        if (targetColumn != null)
                        {
                            targetColumn.TextFileColumnIndex = mapping.TextFileColumnIndex;
                        }
                    }

                    // The indices were assigned directly on the mapping objects, so the grid is
                    // redrawn to show them.
                    _ColumnMappingGrid.Refresh();
                });
            }
            catch (Exception ex)
            {
                ex.DisplayException(this);
            }
        }

        #endregion _LoadMappingButton_Click(object sender, EventArgs e)

        #region _SaveMappingButton_Click(object sender, EventArgs e)

        private void _SaveMappingButton_Click(object sender, EventArgs e)
        {
            try
            {
                var filename = string.Empty;
                using (var saveFileDialog = new SaveFileDialog())
                {
                    saveFileDialog.DefaultExt = "tfp";
                    saveFileDialog.Filter = "Parser Config File|*.tfp";
                    saveFileDialog.OverwritePrompt = true;
                    saveFileDialog.Title = "Save Configuration Info:";

                    if (saveFileDialog.ShowDialog(this) == DialogResult.Cancel)
                    {
                        return;
                    }

                    filename = saveFileDialog.FileName;
                }

                // The list copy holds the same mapping objects, so the saved file records the
                // indices chosen at this moment.
                TextFileParserConfiguration config = new TextFileParserConfiguration(_FileFormatComboBox.SelectedItem.ToString(), new List<TextFileParserColumnMapping>(_MappingList), _FirstRowHeaderCheckBox.Checked);
                config.Save(filename);

                MessageBox.Show(this, "Configuration info saved to: " + filename, "Save Configuration", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            catch (Exception ex)
            {
                ex.DisplayException(this);
            }
        }

        #endregion _SaveMappingButton_Click(object sender, EventArgs e)

        #region ParseDataFile()

        private void ParseDataFile()
        {
            // With no callback, the completed parse rebuilds the combo choices and clears every
            // mapping.
            ParseDataFile(null);
        }

        #endregion ParseDataFile()

        #region ParseDataFile(ThreadStart doWhenDone)

        private void ParseDataFile(ThreadStart doWhenDone)
        {
            char delimiter;
            // The delimiter is read on the UI thread before the work starts; any selection other
            // than the comma item gives tab.
            if (_FileFormatComboBox.SelectedItem.ToSafeString() == COMMA_SEPARATED)
            {
                delimiter = COMMA;
            }
            else
            {
                delimiter = TAB;
            }

            // This delegate runs on a thread-pool thread through BeginInvoke; the parser is
            // disposed as soon as the table is built.
            MethodInvoker loadFile = new MethodInvoker(delegate()
            {
                try
                {
                    using (TextFileParser textFileParser = new TextFileParser(_DataFile))
                    {
                        textFileParser.ColumnDelimiter = delimiter;
                        textFileParser.FirstRowHasHeader = _FirstRowHeaderCheckBox.Checked;
                        textFileParser.MaxRows = _MaxRowsToParse;
                        // A backslash is passed as the parser's escape character for delimiters
                        // and quotes inside values.
                        textFileParser.EscapeCharacter = '\\';
                        _ParsedDataTable = textFileParser.GetDataTable();
                    }
                }
                catch (Exception ex)
                {
                    this.DoOnUIThread(delegate
                    {
                        Cursor = Cursors.Default;
                        // A file locked by another program gets a plain warning instead of the
                        // exception dialog.
                        if (ex.Message.ToLower().Contains("being used by another process"))
                        {
                            MessageBox.Show(this, "The file appears to be open in another program. It must be closed before importing.", "Import Text File", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        }
                        else
                        {
                            ex.DisplayException(this);
                        }

                        // The table is reset to null so the completion callback closes the dialog
                        // instead of showing a preview.
                        _ParsedDataTable = null;
                    }, false);
                }
            });

            AsyncCallback fileLoaded = delegate(IAsyncResult ar)
            {
                try
                {
                    // EndInvoke completes the asynchronous call started by BeginInvoke below.
                    loadFile.EndInvoke(ar);

                    this.DoOnUIThread(delegate
                    {
                        // A null table means the read failed, and closing the modal form makes
                        // ShowDialog return Cancel, so ParseTextFile returns null.
                        if (_ParsedDataTable != null)
                        {
                            // Only parses without a callback reset the mappings; Import keeps the
                            // user's choices, and Load Mapping resets them itself.
                            if (doWhenDone == null)
                            {
                                UpdateMappingComboSource();
                            }

                            _PreviewGrid.DataSource = _ParsedDataTable;

                            ToggleControls(true);

                            // Posting the callback puts it after the work already in progress on
                            // the UI thread, so it runs once the preview is bound and the controls
                            // are enabled again.
                            SynchronizationContext.Current.Post(delegate
                            {
                                if (doWhenDone != null)
                                {
                                    doWhenDone();
                                }
                            }, null);
                        }
                        else
                        {
                            this.Close();
                        }
                    }, false);
                }
                catch (Exception ex)
                {
                    ex.DisplayException(this);
                    ToggleControls(true);
                }
            };

            // Controls are disabled and the old table is dropped before the work starts, so no
            // validator or button can act on a stale table.
            ToggleControls(false);

            _PreviewGrid.DataSource = null;
            _ParsedDataTable = null;

            loadFile.BeginInvoke(fileLoaded, null);
        }

        #endregion ParseDataFile(ThreadStart doWhenDone)

        #region ToggleControls(bool enabled)

        /// <summary>
        /// Disables every control while a parse runs, Cancel and Import included, so the dialog
        /// cannot be closed or imported mid-parse, and shows the wait cursor.
        /// </summary>
        private void ToggleControls(bool enabled)
        {
            this.DoOnUIThread(delegate
            {
                using (new HushHelper(_FileFormatComboBox))
                {
                    _IsBizzy = !enabled;
                    Cursor = enabled ? Cursors.Default : Cursors.WaitCursor;
                    _LoadMappingButton.Enabled = enabled;
                    _SaveMappingButton.Enabled = enabled;
                    _FileFormatComboBox.Enabled = enabled;
                    _FirstRowHeaderCheckBox.Enabled = enabled;
                    _ColumnMappingGrid.Enabled = enabled;
                    _PreviewGrid.Enabled = enabled;
                    _CancelButton.Enabled = enabled;
                    _ImportButton.Enabled = enabled;
                }
            }, false);
        }

        #endregion ToggleControls(bool enabled)

        #region UpdateMappingComboSource()

        /// <summary>
        /// This needs a non-null _ParsedDataTable; both callers run it only after a successful
        /// parse.
        /// </summary>
        private void UpdateMappingComboSource()
        {
            foreach (TextFileParserColumnMapping mapping in _MappingList)
            {
                // Every mapping is cleared first, because indices chosen for the previous column
                // layout may not fit the new one.
                mapping.TextFileColumnIndex = TextFileParserColumnMapping.NO_COLUMN_INDEX;
            }

            // Counting down to 1 removes everything except the blank entry at index 0.
            for (int i = _MappingComboSource.Count - 1; i > 0; i--)
            {
                _MappingComboSource.RemoveAt(i);
            }

            // For a file whose columns are Name and Amount, the list becomes the blank entry, then
            // Name with ordinal 0, then Amount with ordinal 1.
            foreach (DataColumn column in _ParsedDataTable.Columns)
            {
                _MappingComboSource.Add(new TextFileParserColumnMapping(column.ColumnName, column.Ordinal));
            }
        }

        #endregion UpdateMappingComboSource()

        #region ValidateImport_DuplicateMapping()

        private bool ValidateImport_DuplicateMapping()
        {
            // Mapped entries are grouped by file column, and every member of a group after its
            // first is reported. If A, B and C all use column 2, the message lists "B, C".
            var result = _MappingList.Where(m => m.TextFileColumnIndex >= 0).GroupBy(m => m.TextFileColumnIndex).SelectMany(m => m.Skip(1)).Select(m => m.ColumnName).ToArray();

            if (result.Length > 0)
            {
                MessageBox.Show(this, "The following column(s) have duplicated mapping:" + Environment.NewLine + string.Join(", ", result), "Import Text File", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }

            return true;
        }

        #endregion ValidateImport_DuplicateMapping()

        #region ValidateImport_MappedItemTypes()

        private bool ValidateImport_MappedItemTypes()
        {
            // For each row of data, check the types of the values to make sure it matches the type of
            // the mapped column.
            foreach (var mapping in _MappingList.Where(r => r.TextFileColumnIndex >= 0).ToList())
            {
                foreach (DataRow row in _ParsedDataTable.Rows)
                {
                    // The value is taken by column ordinal, and the check stops at the first value
                    // that fails, naming the expected column.
                    if (!mapping.IsExpectedType(row[mapping.TextFileColumnIndex]))
                    {
                        MessageBox.Show(this, string.Format("Column: {0} has one or more values of the wrong data type.", mapping.ColumnName), "Import Text File", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return false;
                    }
                }
            }

            return true;
        }

        #endregion ValidateImport_MappedItemTypes()

        #region ValidateImport_RequiredItems()

        private bool ValidateImport_RequiredItems()
        {
            // A mapping still at NO_COLUMN_INDEX after the user's choices is treated as unmapped.
            var result = _MappingList.Where(r => r.Required && r.TextFileColumnIndex == TextFileParserColumnMapping.NO_COLUMN_INDEX).ToList();

            if (result.Count > 0)
            {
                var columnsMissing = result.Select(r => r.ColumnName).ToArray();
                MessageBox.Show(this, "The following column(s) are required, but have not been mapped:" + Environment.NewLine + string.Join(", ", columnsMissing), "Import Text File", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }

            return true;
        }

        #endregion ValidateImport_RequiredItems()

        #region ValidateImport_StringLength()

        private bool ValidateImport_StringLength()
        {
            // Only string columns with a positive MaxStringLength are checked; a limit of 0 or
            // less means no limit is applied.
            foreach (var mapping in _MappingList.Where(m => m.TextFileColumnIndex > TextFileParserColumnMapping.NO_COLUMN_INDEX && m.ExpectedType == typeof(string) && m.MaxStringLength > 0).ToList())
            {
                foreach (DataRow row in _ParsedDataTable.Rows)
                {
                    if (!mapping.StringIsLessThanMaxLength(row[mapping.TextFileColumnIndex]))
                    {
                        MessageBox.Show(this, string.Format("Column: {0} has one or more values whose length is too long (max = {1}).", mapping.ColumnName, mapping.MaxStringLength), "Import Text File", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return false;
                    }
                }
            }

            return true;
        }

        #endregion ValidateImport_StringLength()

        #endregion Methods

        #region Static Methods

        // Exposed public methods.

        #region ParseTextFile(string dataFile, BindingList<TextFileParserColumnMapping> mappingList, IWin32Window ownerForm, string formCaption)

        /// <summary>
        /// Parses a comma separated values or Tab separated values text file (.CSV or .TXT).
        /// </summary>
        /// <param name="dataFile">
        /// The text file to parse the from ( must include the full path ). 
        /// </param>
        /// <param name="mappingList">
        /// Defines the possible columns that the data could be mapped to in the parsed table. Use Required: true to specify 
        /// whether the column is required in the import file. Use NumberStyles to dictate the NumberStyles to use when converting 
        /// a textual value to a decimal.
        /// </param>
        /// <param name="ownerForm">
        /// The owner form for the modal dialog.
        /// </param>
        /// <param name="formCaption">
        /// Sets the caption of the modal dialog.
        /// </param>
        /// <returns>
        /// Returns a DataTable provided that the import was successful.
        /// </returns>
        public static DataTable ParseTextFile(string dataFile, BindingList<TextFileParserColumnMapping> mappingList, IWin32Window ownerForm, string formCaption)
        {
            // Arguments are checked before any form is built; a file that exists but cannot be
            // opened is reported later, and the dialog then closes with a null result.
            if (string.IsNullOrEmpty(dataFile))
            {
                throw new ArgumentNullException("dataFile", "Parameter 'dataFile' cannot be empty.");
            }

            if (!File.Exists(dataFile))
            {
                throw new FileNotFoundException("dataFile not found.", dataFile);
            }

            if (mappingList == null)
            {
                throw new ArgumentNullException("mappingList", "Parameter 'mappingList' can not be null.");
            }

            if (mappingList.Count == 0)
            {
                throw new ArgumentException("'mappingList' must have at least 1 item.", "mappingList");
            }

            // The result stays null when the user cancels or when a failed parse closes the
            // dialog.
            DataTable result = null;

            using (TextFileParserForm form = new TextFileParserForm(dataFile, mappingList, formCaption))
            {
                if (form.ShowDialog(ownerForm) == DialogResult.OK)
                {
                    // The table is read before the using block disposes the form; disposing the
                    // form does not touch the table.
                    result = form._ParsedDataTable;
                }
            }

            return result;
        }

        #endregion ParseTextFile(string dataFile, BindingList<TextFileParserColumnMapping> mappingList, IWin32Window ownerForm, string formCaption)

        #region ParseTextFile(string dataFile, BindingList<TextFileParserColumnMapping> mappingList, IWin32Window ownerForm)

        /// <summary>
        /// Parses a comma separated values or Tab separated values text file (.CSV or .TXT).
        /// </summary>
        /// <param name="dataFile">
        /// The text file to parse the from ( must include the full path ). 
        /// </param>
        /// <param name="mappingList">
        /// Defines the possible columns that the data could be mapped to in the parsed table. Use Required: true to specify 
        /// whether the column is required in the import file. Use NumberStyles to dictate the NumberStyles to use when converting 
        /// a textual value to a decimal.
        /// </param>
        /// <param name="ownerForm">
        /// The owner form for the modal dialog.
        /// </param>
        /// <returns>
        /// Returns a DataTable provided that the import was successful.
        /// </returns>
        public static DataTable ParseTextFile(string dataFile, BindingList<TextFileParserColumnMapping> mappingList, IWin32Window ownerForm)
        {
            // An empty caption keeps the designer caption "Text File Parser".
            return ParseTextFile(dataFile, mappingList, ownerForm, string.Empty);
        }

        #endregion ParseTextFile(string dataFile, BindingList<TextFileParserColumnMapping> mappingList, IWin32Window ownerForm)

        #region ParseTextFile(string dataFile, BindingList<TextFileParserColumnMapping> mappingList, string formCaption)

        /// <summary>
        /// Parses a comma separated values or Tab separated values text file (.CSV or .TXT).
        /// </summary>
        /// <param name="dataFile">
        /// The text file to parse the from ( must include the full path ). 
        /// </param>
        /// <param name="mappingList">
        /// Defines the possible columns that the data could be mapped to in the parsed table. Use Required: true to specify 
        /// whether the column is required in the import file. Use NumberStyles to dictate the NumberStyles to use when converting 
        /// a textual value to a decimal.
        /// </param>
        /// <param name="formCaption">
        /// Sets the caption of the modal dialog.
        /// </param>
        /// <returns>
        /// Returns a DataTable provided that the import was successful.
        /// </returns>
        public static DataTable ParseTextFile(string dataFile, BindingList<TextFileParserColumnMapping> mappingList, string formCaption)
        {
            // A null owner is passed to ShowDialog.
            return ParseTextFile(dataFile, mappingList, null, formCaption);
        }

        #endregion ParseTextFile(string dataFile, BindingList<TextFileParserColumnMapping> mappingList, string formCaption)

        #region ParseTextFile(string dataFile, BindingList<TextFileParserColumnMapping> mappingList)

        /// <summary>
        /// Parses a comma separated values or Tab separated values text file (.CSV or .TXT).
        /// </summary>
        /// <param name="dataFile">
        /// The text file to parse the from ( must include the full path ). 
        /// </param>
        /// <param name="mappingList">
        /// Defines the possible columns that the data could be mapped to in the parsed table. Use Required: true to specify 
        /// whether the column is required in the import file. Use NumberStyles to dictate the NumberStyles to use when converting 
        /// a textual value to a decimal.
        /// </param>
        /// <returns>
        /// Returns a DataTable provided that the import was successful.
        /// </returns>
        public static DataTable ParseTextFile(string dataFile, BindingList<TextFileParserColumnMapping> mappingList)
        {
            // Uses both defaults, a null owner and the designer caption.
            return ParseTextFile(dataFile, mappingList, null, string.Empty);
        }

        #endregion ParseTextFile(string dataFile, BindingList<TextFileParserColumnMapping> mappingList)

        #endregion Static Methods

        #region Windows Form Stuff

        /// <summary>
        /// The components container holds the tool tip created in InitializeComponent.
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
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            DataGridViewCellStyle dataGridViewCellStyle1 = new DataGridViewCellStyle();
            DataGridViewCellStyle dataGridViewCellStyle2 = new DataGridViewCellStyle();
            DataGridViewCellStyle dataGridViewCellStyle3 = new DataGridViewCellStyle();
            this._TableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this.panel1 = new System.Windows.Forms.Panel();
            this._LabelDataPreview = new System.Windows.Forms.Label();
            this._LabelFileFormat = new System.Windows.Forms.Label();
            this._PreviewGrid = new System.Windows.Forms.DataGridView();
            this._DividerPanel = new System.Windows.Forms.Panel();
            this._FileFormatComboBox = new System.Windows.Forms.ComboBox();
            this._ColumnMappingGrid = new System.Windows.Forms.DataGridView();
            this.ExpectedColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.TextFileColumn = new System.Windows.Forms.DataGridViewComboBoxColumn();
            this._FirstRowHeaderCheckBox = new System.Windows.Forms.CheckBox();
            this._ToolStrip = new System.Windows.Forms.ToolStrip();
            this._LoadMappingButton = new System.Windows.Forms.ToolStripButton();
            this._SaveMappingButton = new System.Windows.Forms.ToolStripButton();
            this._LabelColumnMapping = new System.Windows.Forms.Label();
            this._StatusStrip = new System.Windows.Forms.StatusStrip();
            this._StatusLabel = new System.Windows.Forms.ToolStripStatusLabel();
            this._TableLayoutPanelButtons = new System.Windows.Forms.TableLayoutPanel();
            this._CancelButton = new System.Windows.Forms.Button();
            this._ImportButton = new System.Windows.Forms.Button();
            this._LabelRequired = new System.Windows.Forms.Label();
            this._ToolTip = new System.Windows.Forms.ToolTip(this.components);
            this.dataGridViewTextBoxColumn1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.dataGridViewTextBoxColumn2 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this._TableLayoutPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this._PreviewGrid)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this._ColumnMappingGrid)).BeginInit();
            this._ToolStrip.SuspendLayout();
            this._StatusStrip.SuspendLayout();
            this._TableLayoutPanelButtons.SuspendLayout();
            this.SuspendLayout();
            // 
            // _TableLayoutPanel
            // 
            this._TableLayoutPanel.ColumnCount = 3;
            this._TableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this._TableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 33.33333F));
            this._TableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 66.66666F));
            this._TableLayoutPanel.Controls.Add(this.panel1, 0, 1);
            this._TableLayoutPanel.Controls.Add(this._LabelDataPreview, 0, 7);
            this._TableLayoutPanel.Controls.Add(this._LabelFileFormat, 0, 2);
            this._TableLayoutPanel.Controls.Add(this._PreviewGrid, 0, 8);
            this._TableLayoutPanel.Controls.Add(this._DividerPanel, 0, 6);
            this._TableLayoutPanel.Controls.Add(this._FileFormatComboBox, 0, 3);
            this._TableLayoutPanel.Controls.Add(this._ColumnMappingGrid, 0, 5);
            this._TableLayoutPanel.Controls.Add(this._FirstRowHeaderCheckBox, 1, 3);
            this._TableLayoutPanel.Controls.Add(this._ToolStrip, 0, 0);
            this._TableLayoutPanel.Controls.Add(this._LabelColumnMapping, 0, 4);
            this._TableLayoutPanel.Controls.Add(this._StatusStrip, 0, 11);
            this._TableLayoutPanel.Controls.Add(this._TableLayoutPanelButtons, 0, 10);
            this._TableLayoutPanel.Controls.Add(this._LabelRequired, 1, 4);
            this._TableLayoutPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this._TableLayoutPanel.Location = new System.Drawing.Point(0, 0);
            this._TableLayoutPanel.Name = "_TableLayoutPanel";
            this._TableLayoutPanel.RowCount = 12;
            this._TableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this._TableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this._TableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this._TableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this._TableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this._TableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this._TableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this._TableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this._TableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this._TableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 31.37255F));
            this._TableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this._TableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this._TableLayoutPanel.Size = new System.Drawing.Size(959, 622);
            this._TableLayoutPanel.TabIndex = 0;
            // 
            // panel1
            // 
            this.panel1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.panel1.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this._TableLayoutPanel.SetColumnSpan(this.panel1, 3);
            this.panel1.Location = new System.Drawing.Point(3, 28);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(953, 4);
            this.panel1.TabIndex = 13;
            // 
            // _LabelDataPreview
            // 
            this._LabelDataPreview.AutoSize = true;
            this._TableLayoutPanel.SetColumnSpan(this._LabelDataPreview, 3);
            this._LabelDataPreview.Location = new System.Drawing.Point(3, 345);
            this._LabelDataPreview.Name = "_LabelDataPreview";
            this._LabelDataPreview.Size = new System.Drawing.Size(137, 13);
            this._LabelDataPreview.TabIndex = 3;
            this._LabelDataPreview.Text = "Data Preview (1st 15 rows):";
            // 
            // _LabelFileFormat
            // 
            this._LabelFileFormat.AutoSize = true;
            this._LabelFileFormat.Location = new System.Drawing.Point(3, 38);
            this._LabelFileFormat.Margin = new System.Windows.Forms.Padding(3, 3, 3, 0);
            this._LabelFileFormat.Name = "_LabelFileFormat";
            this._LabelFileFormat.Size = new System.Drawing.Size(61, 13);
            this._LabelFileFormat.TabIndex = 5;
            this._LabelFileFormat.Text = "File Format:";
            // 
            // _PreviewGrid
            // 
            this._PreviewGrid.AllowUserToAddRows = false;
            this._PreviewGrid.AllowUserToDeleteRows = false;
            this._PreviewGrid.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.AllCells;
            this._PreviewGrid.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this._TableLayoutPanel.SetColumnSpan(this._PreviewGrid, 3);
            this._PreviewGrid.Dock = System.Windows.Forms.DockStyle.Fill;
            this._PreviewGrid.EditMode = System.Windows.Forms.DataGridViewEditMode.EditProgrammatically;
            this._PreviewGrid.Location = new System.Drawing.Point(3, 361);
            this._PreviewGrid.MultiSelect = false;
            this._PreviewGrid.Name = "_PreviewGrid";
            this._PreviewGrid.ReadOnly = true;
            this._PreviewGrid.RowHeadersVisible = false;
            this._PreviewGrid.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this._PreviewGrid.Size = new System.Drawing.Size(953, 195);
            this._PreviewGrid.TabIndex = 8;
            // 
            // _DividerPanel
            // 
            this._DividerPanel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this._DividerPanel.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this._TableLayoutPanel.SetColumnSpan(this._DividerPanel, 3);
            this._DividerPanel.Location = new System.Drawing.Point(3, 338);
            this._DividerPanel.Name = "_DividerPanel";
            this._DividerPanel.Size = new System.Drawing.Size(953, 4);
            this._DividerPanel.TabIndex = 10;
            // 
            // _FileFormatComboBox
            // 
            this._FileFormatComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this._FileFormatComboBox.FormattingEnabled = true;
            this._FileFormatComboBox.Location = new System.Drawing.Point(3, 54);
            this._FileFormatComboBox.Name = "_FileFormatComboBox";
            this._FileFormatComboBox.Size = new System.Drawing.Size(197, 21);
            this._FileFormatComboBox.TabIndex = 11;
            this._FileFormatComboBox.SelectedIndexChanged += new System.EventHandler(this._FileFormatComboBox_SelectedIndexChanged);
            // 
            // _ColumnMappingGrid
            // 
            this._ColumnMappingGrid.AllowUserToAddRows = false;
            this._ColumnMappingGrid.AllowUserToDeleteRows = false;
            dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle1.BackColor = System.Drawing.SystemColors.Control;
            dataGridViewCellStyle1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle1.ForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle1.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle1.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle1.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
            this._ColumnMappingGrid.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle1;
            this._ColumnMappingGrid.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this._ColumnMappingGrid.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.ExpectedColumn,
            this.TextFileColumn});
            this._TableLayoutPanel.SetColumnSpan(this._ColumnMappingGrid, 3);
            this._ColumnMappingGrid.Location = new System.Drawing.Point(3, 97);
            this._ColumnMappingGrid.Name = "_ColumnMappingGrid";
            this._ColumnMappingGrid.RowHeadersVisible = false;
            this._TableLayoutPanel.SetRowSpan(this._ColumnMappingGrid, 2);
            this._ColumnMappingGrid.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.CellSelect;
            this._ColumnMappingGrid.Size = new System.Drawing.Size(321, 235);
            this._ColumnMappingGrid.TabIndex = 12;
            this._ToolTip.SetToolTip(this._ColumnMappingGrid, "Expected Column(s) in red are required.");
            this._ColumnMappingGrid.DataError += new System.Windows.Forms.DataGridViewDataErrorEventHandler(this._ColumnMappingGrid_DataError);
            // 
            // ExpectedColumn
            // 
            this.ExpectedColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
            this.ExpectedColumn.DataPropertyName = "ColumnName";
            dataGridViewCellStyle2.BackColor = System.Drawing.SystemColors.Control;
            dataGridViewCellStyle2.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
            this.ExpectedColumn.DefaultCellStyle = dataGridViewCellStyle2;
            this.ExpectedColumn.HeaderText = "Expected Column";
            this.ExpectedColumn.Name = "ExpectedColumn";
            this.ExpectedColumn.ReadOnly = true;
            this.ExpectedColumn.Width = 115;
            // 
            // TextFileColumn
            // 
            this.TextFileColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.TextFileColumn.DataPropertyName = "TextFileColumnIndex";
            this.TextFileColumn.DisplayStyle = System.Windows.Forms.DataGridViewComboBoxDisplayStyle.ComboBox;
            this.TextFileColumn.HeaderText = "Text File Column";
            this.TextFileColumn.Name = "TextFileColumn";
            this.TextFileColumn.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this.TextFileColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Automatic;
            // 
            // _FirstRowHeaderCheckBox
            // 
            this._FirstRowHeaderCheckBox.AutoSize = true;
            this._TableLayoutPanel.SetColumnSpan(this._FirstRowHeaderCheckBox, 2);
            this._FirstRowHeaderCheckBox.Location = new System.Drawing.Point(206, 54);
            this._FirstRowHeaderCheckBox.Name = "_FirstRowHeaderCheckBox";
            this._FirstRowHeaderCheckBox.Size = new System.Drawing.Size(144, 17);
            this._FirstRowHeaderCheckBox.TabIndex = 9;
            this._FirstRowHeaderCheckBox.Text = "First row contains header";
            this._FirstRowHeaderCheckBox.UseVisualStyleBackColor = true;
            this._FirstRowHeaderCheckBox.CheckedChanged += new System.EventHandler(this._FirstRowHeaderCheckBox_CheckedChanged);
            // 
            // _ToolStrip
            // 
            this._TableLayoutPanel.SetColumnSpan(this._ToolStrip, 3);
            this._ToolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this._LoadMappingButton,
            this._SaveMappingButton});
            this._ToolStrip.Location = new System.Drawing.Point(0, 0);
            this._ToolStrip.Name = "_ToolStrip";
            this._ToolStrip.Size = new System.Drawing.Size(959, 25);
            this._ToolStrip.TabIndex = 16;
            this._ToolStrip.Text = "toolStrip1";
            // 
            // _LoadMappingButton
            // 
            this._LoadMappingButton.Image = global::DALRINOR.WinForms.Controls.Properties.Resources.folder;
            this._LoadMappingButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this._LoadMappingButton.Name = "_LoadMappingButton";
            this._LoadMappingButton.Size = new System.Drawing.Size(104, 22);
            this._LoadMappingButton.Text = "Load Mapping";
            this._LoadMappingButton.Click += new System.EventHandler(this._LoadMappingButton_Click);
            // 
            // _SaveMappingButton
            // 
            this._SaveMappingButton.Image = global::DALRINOR.WinForms.Controls.Properties.Resources.table_save;
            this._SaveMappingButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this._SaveMappingButton.Name = "_SaveMappingButton";
            this._SaveMappingButton.Size = new System.Drawing.Size(102, 22);
            this._SaveMappingButton.Text = "Save Mapping";
            this._SaveMappingButton.Click += new System.EventHandler(this._SaveMappingButton_Click);
            // 
            // _LabelColumnMapping
            // 
            this._LabelColumnMapping.AutoSize = true;
            this._LabelColumnMapping.Location = new System.Drawing.Point(3, 81);
            this._LabelColumnMapping.Margin = new System.Windows.Forms.Padding(3, 3, 3, 0);
            this._LabelColumnMapping.Name = "_LabelColumnMapping";
            this._LabelColumnMapping.Size = new System.Drawing.Size(89, 13);
            this._LabelColumnMapping.TabIndex = 6;
            this._LabelColumnMapping.Text = "Column Mapping:";
            // 
            // _StatusStrip
            // 
            this._TableLayoutPanel.SetColumnSpan(this._StatusStrip, 3);
            this._StatusStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this._StatusLabel});
            this._StatusStrip.Location = new System.Drawing.Point(0, 600);
            this._StatusStrip.Name = "_StatusStrip";
            this._StatusStrip.Size = new System.Drawing.Size(959, 22);
            this._StatusStrip.TabIndex = 7;
            this._StatusStrip.Text = "statusStrip1";
            // 
            // _StatusLabel
            // 
            this._StatusLabel.Name = "_StatusLabel";
            this._StatusLabel.Size = new System.Drawing.Size(118, 17);
            this._StatusLabel.Text = "Filename goes here...";
            // 
            // _TableLayoutPanelButtons
            // 
            this._TableLayoutPanelButtons.AutoSize = true;
            this._TableLayoutPanelButtons.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this._TableLayoutPanelButtons.ColumnCount = 3;
            this._TableLayoutPanel.SetColumnSpan(this._TableLayoutPanelButtons, 3);
            this._TableLayoutPanelButtons.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this._TableLayoutPanelButtons.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this._TableLayoutPanelButtons.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this._TableLayoutPanelButtons.Controls.Add(this._CancelButton, 1, 0);
            this._TableLayoutPanelButtons.Controls.Add(this._ImportButton, 0, 0);
            this._TableLayoutPanelButtons.Dock = System.Windows.Forms.DockStyle.Fill;
            this._TableLayoutPanelButtons.Location = new System.Drawing.Point(3, 562);
            this._TableLayoutPanelButtons.Name = "_TableLayoutPanelButtons";
            this._TableLayoutPanelButtons.RowCount = 1;
            this._TableLayoutPanelButtons.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this._TableLayoutPanelButtons.Size = new System.Drawing.Size(953, 35);
            this._TableLayoutPanelButtons.TabIndex = 14;
            // 
            // _CancelButton
            // 
            this._CancelButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this._CancelButton.AutoSize = true;
            this._CancelButton.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this._CancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this._CancelButton.Image = global::DALRINOR.WinForms.Controls.Properties.Resources.cancel;
            this._CancelButton.Location = new System.Drawing.Point(878, 3);
            this._CancelButton.Name = "_CancelButton";
            this._CancelButton.Padding = new System.Windows.Forms.Padding(3);
            this._CancelButton.Size = new System.Drawing.Size(72, 29);
            this._CancelButton.TabIndex = 3;
            this._CancelButton.Text = "&Cancel";
            this._CancelButton.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this._CancelButton.UseVisualStyleBackColor = true;
            // 
            // _ImportButton
            // 
            this._ImportButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this._ImportButton.AutoSize = true;
            this._ImportButton.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this._ImportButton.Image = global::DALRINOR.WinForms.Controls.Properties.Resources.accept;
            this._ImportButton.Location = new System.Drawing.Point(804, 3);
            this._ImportButton.Name = "_ImportButton";
            this._ImportButton.Padding = new System.Windows.Forms.Padding(3);
            this._ImportButton.Size = new System.Drawing.Size(68, 29);
            this._ImportButton.TabIndex = 2;
            this._ImportButton.Text = "&Import";
            this._ImportButton.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this._ImportButton.UseVisualStyleBackColor = true;
            this._ImportButton.Click += new System.EventHandler(this._ImportButton_Click);
            // 
            // _LabelRequired
            // 
            this._LabelRequired.AutoSize = true;
            this._TableLayoutPanel.SetColumnSpan(this._LabelRequired, 2);
            this._LabelRequired.ForeColor = System.Drawing.Color.Red;
            this._LabelRequired.Location = new System.Drawing.Point(206, 78);
            this._LabelRequired.Name = "_LabelRequired";
            this._LabelRequired.Size = new System.Drawing.Size(77, 13);
            this._LabelRequired.TabIndex = 17;
            this._LabelRequired.Text = "Red = required";
            // 
            // dataGridViewTextBoxColumn1
            // 
            this.dataGridViewTextBoxColumn1.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
            this.dataGridViewTextBoxColumn1.DataPropertyName = "ColumnName";
            dataGridViewCellStyle3.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
            this.dataGridViewTextBoxColumn1.DefaultCellStyle = dataGridViewCellStyle3;
            this.dataGridViewTextBoxColumn1.HeaderText = "Expected Column";
            this.dataGridViewTextBoxColumn1.Name = "dataGridViewTextBoxColumn1";
            this.dataGridViewTextBoxColumn1.ReadOnly = true;
            // 
            // dataGridViewTextBoxColumn2
            // 
            this.dataGridViewTextBoxColumn2.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.dataGridViewTextBoxColumn2.HeaderText = "Text File Column";
            this.dataGridViewTextBoxColumn2.Name = "dataGridViewTextBoxColumn2";
            // 
            // TextFileParserForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(959, 622);
            this.Controls.Add(this._TableLayoutPanel);
            this.Icon = DALRINOR.WinForms.Controls.Properties.Resources.text_file_icon;
            this.MinimizeBox = false;
            this.Name = "TextFileParserForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Text File Parser";
            this.Load += new System.EventHandler(this.Form_Load);
            this.Shown += new System.EventHandler(this.Form_Shown);
            this._TableLayoutPanel.ResumeLayout(false);
            this._TableLayoutPanel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this._PreviewGrid)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this._ColumnMappingGrid)).EndInit();
            this._ToolStrip.ResumeLayout(false);
            this._ToolStrip.PerformLayout();
            this._StatusStrip.ResumeLayout(false);
            this._StatusStrip.PerformLayout();
            this._TableLayoutPanelButtons.ResumeLayout(false);
            this._TableLayoutPanelButtons.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion Windows Form Stuff
    }
}
