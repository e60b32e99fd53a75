using System;
using System.Data;
using System.IO;
using System.Text;
using System.Windows.Forms;

using DALRINOR.Common.PCL;
using DALRINOR.Common.Utils;
using DALRINOR.Common.Extensions.PCL;
using DALRINOR.WinForms.Controls;

namespace VELVATEC.ZENMEDOR.Core
{
  public partial class ExportToTextForm : ZENMEDORBaseForm
  {
    #region Static Helper Methods

    /// <summary>
    /// Shows the export dialog modally over the hosting window and disposes it on close. The
    /// default file name gets ".csv" or ".txt" appended in the save dialog, so it should be passed
    /// without an extension.
    /// </summary>
    public static void Export(DataTable data, IWin32Window hostingWindow, string defaultFileName)
    {
      using (ExportToTextForm exportToTextForm = new ExportToTextForm(data, defaultFileName))
      {
        exportToTextForm.ShowDialog(hostingWindow);
      }
    }

    /// <summary>
    /// Without a default name the save dialog proposes a bare ".csv" or ".txt".
    /// </summary>
    public static void Export(DataTable data, IWin32Window hostingWindow)
    {
      Export(data, hostingWindow, String.Empty);
    }

    #endregion // Static Helper Methods

    //===================================================================

    #region Private Serve Data Members

    /// <summary>
    /// The <see cref="DataTable"/> of data to export to the 
    /// Text / CSV File formats.
    /// </summary>
    private DataTable _Data;

    /// <summary>
    /// The default file name of the file we'll export the data to.
    /// </summary>
    private string _DefaultFileName;

    #endregion // Private Serve Data Members

    //===================================================================

    #region Construction and Destruction

    /// <summary>
    /// Initializes a new instance of the <see cref="ExportToTextForm"/> class.
    /// </summary>
    /// <param name="data">The data, in a <see cref="DataTable"/>, to export.</param>
    /// <param name="defaultFileName">The default file name of the file to export to.</param>
    private ExportToTextForm(DataTable data, string defaultFileName)
    {
      // Checked before InitializeComponent, so a null table fails before any controls are built.
      if (data == null)
        throw new ArgumentNullException("data", "Parameter 'data' can not be null.");

      InitializeComponent();

      _Data = data;
      _DefaultFileName = defaultFileName;

      // Set some useful defaults on the grid
      Utilities.SetDataGridViewDefaults(_ItemsGrid);

      // Bind our Settings to this form
      CoreUtils.Settings.ExportToTextFormSettings.LastFormState.BindTo(this);
    }

    #endregion // Construction and Destruction

    //===================================================================

    #region Event Handlers

    /// <summary>
    /// Handles the ItemCheck event of the fieldsCheckedListBox control.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">The <see cref="System.Windows.Forms.ItemCheckEventArgs"/> instance containing the event data.</param>
    private void _FieldsCheckedListBox_ItemCheck(object sender, ItemCheckEventArgs e)
    {
      // LoadFieldsList adds every column checked while hushed; without this guard each add would
      // touch grid columns by index while they may still be getting bound.
      if (HushHelper.IsKeyHushed(_FieldsCheckedListBox))
        return;

      try
      {
        // Hide/show the column.
        _ItemsGrid.Columns[e.Index].Visible = (e.NewValue == CheckState.Checked);
      }
      catch (Exception ex)
      {
        ex.DisplayException(this);
      }
    }

    /// <summary>
    /// Handles the Load event of the Form control.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
    private void Form_Load(object sender, EventArgs e)
    {
      try
      {
        // Load saved form state.
        CoreUtils.Settings.ExportToTextFormSettings.LastFormState.Apply(null);

        // The order of these items matters: index 0 is comma and index 1 is tab, and the save code
        // tests SelectedIndex against 1.
        _DelimiterComboBox.Items.Add("Comma-Delimited");
        _DelimiterComboBox.Items.Add("Tab-Delimited");
        // The default is set before the binding below, so a saved DelimiterIndex replaces it as
        // soon as the binding is made.
        _DelimiterComboBox.SelectedIndex = 0;

        // Bind our controls to the settings we want to save.
        _DelimiterComboBox.DataBindings.Add("SelectedIndex", 
          CoreUtils.Settings.ExportToTextFormSettings, "DelimiterIndex", false,
          DataSourceUpdateMode.OnPropertyChanged);
        _IncludeHeadersCheckBox.DataBindings.Add("Checked", CoreUtils.Settings.ExportToTextFormSettings,
          "IncludeColumnHeader", false, DataSourceUpdateMode.OnPropertyChanged);
      }
      catch( Exception ex )
      {
        ex.DisplayException(this);
        // If loading or binding failed, all input is disabled so no export can run with a
        // half-set-up form.
        _DelimiterComboBox.Enabled = false;
        _FieldsCheckedListBox.Enabled = false;
        _IncludeHeadersCheckBox.Enabled = false;
        _SaveButton.Enabled = false;
      }
    }

    /// <summary>
    /// Handles the Shown event of the Form control.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
    private void Form_Shown(object sender, EventArgs e)
    {
      try
      {
        System.Windows.Forms.Cursor.Current = Cursors.WaitCursor;
        // Binding happens in Shown, not Load, so the form paints first and the wait cursor covers
        // a slow bind of a large table.
        _ItemsGrid.DataSource = _Data;

        // Set up the checkbox list with all the grid fields
        LoadFieldsList();
      }
      catch (Exception ex)
      {
        ex.DisplayException(this);
      }
      finally
      {
        System.Windows.Forms.Cursor.Current = Cursors.Default;
      }
    }


    /// <summary>
    /// Handles the Click event of the Save button.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
    private void _SaveButton_Click(object sender, EventArgs e)
    {
      try
      {
        // We need to check at least one field!
        if (_FieldsCheckedListBox.CheckedItems.Count == 0)
        {
          // The message text speaks of the clipboard, but this handler writes a file.
          MessageBox.Show(this, "You must check at least one field to copy to the clipboard.",
            "Copy to Clipboard", MessageBoxButtons.OK, MessageBoxIcon.Hand);
          return;
        }

        StringBuilder sb = new StringBuilder();

        string delimiter = ",";
        // Any index other than 1 falls back to comma.
        if (_DelimiterComboBox.SelectedIndex == 1)
          delimiter = "\t";

        // Add column headers
        if (_IncludeHeadersCheckBox.Checked)
        {
          string headers = string.Empty;
          for (int i = 0; i < _FieldsCheckedListBox.CheckedItems.Count; i++)
          {
            if (!headers.IsNullOrEmpty())
              headers += delimiter;

            // Headers are the checked column names in list order, so the column order in the file
            // follows the table's column order.
            headers += _FieldsCheckedListBox.CheckedItems[i].ToString();
          }
          sb.AppendLine(headers);
        }

        // Add data.
        foreach (DataRow row in _Data.Rows)
        {
          string line = string.Empty;

          for (int i = 0; i < _FieldsCheckedListBox.CheckedItems.Count; i++)
          {
            if (i > 0)
              line += delimiter;
			  
            // Checked item text is used as the column name to look up, so list items must stay
            // exact DataColumn names.
            string nextField = row[_FieldsCheckedListBox.CheckedItems[i].ToString()].ToSafeString();

            // Delimiter is "," we need to fix the string for CSV format
            if (delimiter == ",")
              nextField = CoreUtils.FixStringForCSVExport(nextField);

            // Embedded line breaks become spaces so each row stays on one line. For example
            // "A\r\nB" becomes "A B". Only Environment.NewLine is replaced; a lone "\n" remains.
            line += nextField.Replace(Environment.NewLine, " ");
          }
          sb.AppendLine(line);
        }

        // Default file name may be passed in.
        string filePathToUse = _DefaultFileName;
        using (SaveFileDialog saveFileDialog = new SaveFileDialog())
        {
          saveFileDialog.Filter = "CSV File|*.csv";
          // The whole file is built in memory before the dialog opens, so cancelling throws that
          // work away.
          saveFileDialog.FileName = filePathToUse + ".csv";
          saveFileDialog.Title = "Save file to CSV File:";

          if (_DelimiterComboBox.SelectedIndex == 1)
          {
            saveFileDialog.Filter = "Text File|*.txt";
            saveFileDialog.FileName = filePathToUse + ".txt";
            saveFileDialog.Title = "Save file to Tab-Delimited Text File:";
          }
          saveFileDialog.InitialDirectory = CoreUtils.Settings.ExportToTextFormSettings.LastExportPath;

          DialogResult res = saveFileDialog.ShowDialog(this);
          if (res == DialogResult.Cancel)
            return; // Cancel export

          filePathToUse = saveFileDialog.FileName;
          // The folder is remembered only after a confirmed save path, so cancelling keeps the
          // previous folder.
          CoreUtils.Settings.ExportToTextFormSettings.LastExportPath = Path.GetDirectoryName(filePathToUse);
        }

        // This overwrites any existing file. WriteAllText uses UTF-8 without a BOM.
        File.WriteAllText(filePathToUse, sb.ToString());

        // Tell the user we're done
        MessageBox.Show(this, "Data exported to: " + Environment.NewLine + filePathToUse, 
          "Data Exported", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
        
      }
      catch (Exception ex)
      {
        ex.DisplayException(this);
      }
    }

    #endregion // Event Handlers

    //===================================================================


    #region Private Methods


    /// <summary>
    /// Loads the fields list.
    /// </summary>
    private void LoadFieldsList()
    {
      try
      {
        // Hushing suppresses the ItemCheck handler while items are added already checked.
        using (HushHelper hush = new HushHelper(_FieldsCheckedListBox))
        {
          foreach (DataColumn column in _Data.Columns)
          {
            _FieldsCheckedListBox.Items.Add(column.ColumnName, true);
          }
        }
      }
      catch (Exception ex)
      {
        ex.DisplayException(this);
      }
    }

    #endregion // Private Methods

  }
}
