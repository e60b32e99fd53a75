/*
 * Shows a modal dialog for adding, editing, viewing or reviewing a job posting, which holds a
 * date, a field book number, notes and a grid of pay item quantities. The static entry points
 * build the form in one mode, show it modally and turn the dialog result into a return value.
 * Form_Load binds the header controls straight to the JobPosting that was passed in, so changes
 * reach that object as they are typed, before Save is pressed. Quantity edits in the grid are
 * parsed in CellValidated and written to both the grid's table row and the matching posting item.
 * Adding or removing items rebuilds the grid from the posting, and each change refreshes the
 * status label total.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DALRINOR.Common.PCL;
using DALRINOR.Common.Utils;
using DALRINOR.WinForms.Controls;
using VELVATEC.ZENMEDOR.Core;
using DALRINOR.Common.Extensions.PCL;

namespace VELVATEC.ZENMEDOR.LocalJobManager
{
    public class PostingEditForm : ZENMEDORBaseForm
    {
        #region --| Fields |---------------

        /// <summary>
        /// Supplies the estimates for the minimum date, the postings for the duplicate-date check
        /// in Save, and JobItems for new posting items.
        /// </summary>
        private Job _Job;
        /// <summary>
        /// The posting under edit. It is changed in place, so the caller's object holds any edits.
        /// </summary>
        private JobPosting _Posting;
        /// <summary>
        /// Set only by ViewPosting. Form_Load disables editing when it is true, and CellValidated
        /// then ignores edits.
        /// </summary>
        private bool _ReadOnly;
        private JobManagerSettings _Settings;
        /// <summary>
        /// Set by ReviewCloudPosting after construction but before ShowDialog, so Form_Load can
        /// read it and the constructor cannot.
        /// </summary>
        private bool _VerifyCloudPosting;

        #endregion

        #region --| Constructors |---------------

        /// <summary>
        /// Picks the window title from the mode and prepares the grid. Binding waits for Form_Load.
        /// </summary>
        private PostingEditForm( Job job, JobPosting posting, JobManagerSettings settings, bool readOnly )
        {
            InitializeComponent();
            if ( posting.ID == JobPosting.NEWPOSTINGID )
            {
                this.Text = "Add New Posting";
                // Pre-fill the posting date if possible.
                if ( job.EstimateList.Count > 0 )
                {
                    // Posting date must exceed last estimate date.
                    DateTime lastEstDate = job.EstimateList.First().DateTo.AddDays( 1 );
                    _PostingDTP.MinDate  = lastEstDate;
                    // The date picker rejects a Value below MinDate. The posting date is raised
                    // before Form_Load binds it, so 5 March becomes 11 March.
                    if ( posting.PostingDate <= lastEstDate )
                    {
                        posting.PostingDate = lastEstDate;
                    }
                }
            }
            else
            {
                if ( readOnly )
                {
                    this.Text = "View Posting [read-only]";
                }
                else
                {
                    this.Text = "Edit Posting";
                }
            }
            _Job      = job;
            _Posting  = posting;
            _ReadOnly = readOnly;

            _Settings = settings;

            _Grid.SetDoubleBuffered( true );
            // With generation off, only the designer columns appear, each bound to a table column
            // by DataPropertyName.
            _Grid.AutoGenerateColumns = false;
            _Grid.SetDataGridViewDefaults();


            // Ensure the form fits properly on screen.
            int workingAreaHeight = Screen.GetWorkingArea( this ).Height;
            // For example, a 900-pixel form on an 800-pixel working area shrinks to 760.
            if ( this.Height > workingAreaHeight )
            {
                this.Height = Convert.ToInt32( workingAreaHeight*.95 );
            }
        }

        /// <summary>
        /// Used by AddPosting and EditPosting, which are never read-only.
        /// </summary>
        private PostingEditForm( Job job, JobPosting posting, JobManagerSettings settings )
            : this( job, posting, settings, false )
        {
        }

        #endregion

        #region --| Event Handlers |---------------

        private void _AddButton_Click( object sender,
                                       EventArgs e )
        {
            try
            {
                this.AddItems();
            }
            catch ( Exception ex )
            {
                CommonUtils.DisplayException( ex, this );
            }
        }

        /// <summary>
        /// Returns when there is no current row or no items to remove.
        /// </summary>
        private void _DeleteButton_Click( object sender,
                                          EventArgs e )
        {
            try
            {
                if ( _Grid.CurrentRow == null || _Posting.Items.Count == 0 )
                {
                    return;
                }
                this.DeletePostingItem();
            }
            catch ( Exception ex )
            {
                CommonUtils.DisplayException( ex, this );
            }
        }

        private void Form_Load( object sender,
                                EventArgs e )
        {
            try
            {
                // OnPropertyChanged writes each change straight into _Posting, so Save only has to
                // close the dialog.
                _PostingDTP.DataBindings.Add( "Value",              _Posting,          "PostingDate",     false, DataSourceUpdateMode.OnPropertyChanged );
                _FBNoTextBox.DataBindings.Add( "Text",              _Posting,          "FieldBookNumber", false, DataSourceUpdateMode.OnPropertyChanged );

                _NotesTextBox.DataBindings.Add( "Text",             _Posting,          "Notes",           false, DataSourceUpdateMode.OnPropertyChanged );

                this.UpdateTotalLabel();

                // The grid shows a table built from the posting's items. CellValidated and
                // RefreshGridSource keep the table and the items in step.
                _Grid.DataSource = _Posting.ItemDataTable();

                if ( _ReadOnly )
                {
                    _PostingDTP.Enabled       = false;
                    _FBNoTextBox.ReadOnly     = true;

                    _NotesTextBox.ReadOnly    = true;
                    _colQty.ReadOnly          = true;
                    _AddButton.Enabled        = false;
                    _DeleteButton.Enabled     = false;
                    _SaveButton.Enabled       = false;
                }

                // Review mode locks every field but leaves Save on, so the posting can be accepted
                // as it is. Only in this mode is Delete Posting visible.
                if ( _VerifyCloudPosting )
                {
                    _PostingDTP.Enabled       = false;
                    _FBNoTextBox.ReadOnly     = true;

                    _NotesTextBox.ReadOnly    = true;
                    _colQty.ReadOnly          = true;
                    _AddButton.Enabled        = false;
                    _DeleteButton.Enabled     = false;
                    _SaveButton.Enabled       = true;
                }
                else
                {
                    _DeletePostingButton.Visible = false;
                }

                if ( _Posting.Items.Count > 0 )
                {
                    // Puts the cursor on the first quantity, the only editable column.
                    _Grid.CurrentCell = _Grid[ _colQty.Index, 0 ];
                }
            }
            catch ( Exception ex )
            {
                CommonUtils.DisplayException( ex, this );
                // When loading fails, the editing controls are disabled so a half-bound form
                // cannot be saved. Cancel still works.
                _AddButton.Enabled      = false;
                _DeleteButton.Enabled   = false;
                _FBNoTextBox.Enabled    = false;
                _Grid.Enabled           = false;
                _NotesTextBox.Enabled   = false;
                _SaveButton.Enabled     = false;
            }
        }

        /// <summary>
        /// Turns the typed quantity into a value, cuts it to three decimals, and updates the row
        /// total, the posting item and the status total.
        /// </summary>
        private void _Grid_CellValidated( object sender,
                                          DataGridViewCellEventArgs e )
        {
            // Skipped while the grid is hushed by RefreshGridSource, and in read-only and review
            // modes.
            if ( _Grid.IsKeyHushed() || _ReadOnly || _VerifyCloudPosting) return;

            if ( e.ColumnIndex != _colQty.Index )
            {
                return;
            }

            try
            {
                DataRowView row     = _Grid.Rows[ e.RowIndex ].DataBoundItem as DataRowView;
                // Mono's DataGridView raises CellValidated before it stores the edit in Value, so
                // the edited text is read.
                string      strQty  = _Grid[ "_colQty", e.RowIndex ].EditedFormattedValue.ToString();
                // Text that does not parse, such as a lone "-" that passed the key filter, throws
                // here and the catch reports it.
                decimal     qty     = decimal.Parse( strQty );
                //First find the decimal place
                int         index   = strQty.IndexOf( '.' );
                string      numStr  = string.Empty;
                // With no '.', numStr stays empty and the quantity is kept as typed.
                if ( index >= 0 )
                {
                    //Then retreive the number after then decimal place
                    numStr = strQty.Substring( index + 1 );
                }
                // If > 3 then we need to truncate the number.
                if ( numStr.Length > 3 )
                {
                    //Insert the truncated number
                    qty = decimal.Parse( strQty.Substring( 0, index + 1 ) + numStr.Substring( 0, 3 ) );
                    // The cut is a truncation, not a rounding: "12.34567" has index 2 and numStr
                    // "34567", giving 12.345.
                    row[ "Quantity" ] = qty;
                }
                // The total is price times quantity, so 2.500 × 12.345 = 30.8625, shown with the
                // C2 format.
                decimal p   = ( decimal )_Grid[ "_colPrice", e.RowIndex ].Value;
                decimal t   = p*qty;
                row[ "TotalPrice" ] = t;
                int            itemID = ( int )row[ "ItemID" ];

                // Finds the item by pay item ID. AddItems never adds an ID twice, so only one can
                // match. First throws if none does.
                JobPostingItem item   = _Posting.Items.Where( pi => pi.Item.ID == itemID ).First();
                item.Quantity = qty;

                this.UpdateTotalLabel();
            }
            catch ( Exception ex )
            {
                CommonUtils.DisplayException( ex, this );
            }
        }

        /// <summary>
        /// Blocks leaving a cell whose text is empty or only ".".
        /// </summary>
        private void _Grid_CellValidating( object sender,
                                           DataGridViewCellValidatingEventArgs e )
        {
            if ( _Grid.IsKeyHushed() )
            {
                return;
            }

            string value = e.FormattedValue.ToSafeString();
            if ( value.IsNullOrEmpty() || value == "." )
            {
                e.Cancel                        = true;
                // Cancelling keeps focus in the cell. Filling "0.000" lets the next try validate
                // as zero.
                _Grid.EditingControl.Text = "0.000";
            }
        }

        private void _Grid_DataError( object sender,
                                      DataGridViewDataErrorEventArgs e )
        {
            // Bad values are dropped without the grid's default error dialog.
            e.ThrowException = false;
        }

        /// <summary>
        /// The grid reuses its editing TextBox. Removing the handlers before adding them stops one
        /// keystroke from running a handler more than once.
        /// </summary>
        private void _Grid_EditingControlShowing( object sender,
                                                  DataGridViewEditingControlShowingEventArgs e )
        {
            TextBox tb = e.Control as TextBox;
            tb.KeyPress       -= this._GridEditorBox_KeyPress;
            tb.PreviewKeyDown -= this._GridEditorBox_PreviewKeyDown;
            tb.KeyPress       += this._GridEditorBox_KeyPress;
            tb.PreviewKeyDown += this._GridEditorBox_PreviewKeyDown;
        }

        private void _GridEditorBox_PreviewKeyDown( object sender,
                                                    PreviewKeyDownEventArgs e )
        {
            if ( e.KeyCode == Keys.Escape || e.KeyCode == Keys.Tab )
            {
                // Treats Escape and Tab as input keys, so they reach the KeyPress handler below.
                e.IsInputKey = true;
            }
        }

        private void _GridEditorBox_KeyPress( object sender,
                                              KeyPressEventArgs e )
        {
            // Tab moves to the next editable cell instead of leaving the grid.
            if ( e.KeyChar == '\t' )
            {
                _Grid.SelectNextEditableCell();
                e.Handled = true;
                return;
            }

            // Drops Escape (27) and any character other than backspace (8), digits, '.' and '-'.
            if ( e.KeyChar == 27 || ( ( e.KeyChar != 8 ) && !Char.IsDigit( e.KeyChar ) && ( e.KeyChar != '.' && ( e.KeyChar != '-' ) ) ) )
            {
                e.Handled = true;
                return;
            }

            // handle okay stuff
            TextBox tb = sender as TextBox;
            if ( tb == null )
            {
                return;
            }

            // When text is selected, the typed key replaces it, so the length limits below are not
            // applied.
            if ( tb.SelectionLength > 0 )
            {
                return;
            }

            string text = tb.Text;
            int    i   = text.IndexOf( '.' );

            // Limit the number of characters so it won't crash
            if ( Char.IsDigit( e.KeyChar ) )
            {
                // A digit is refused once the text holds 9 characters with a point or 6 without.
                // So "123456" takes no 7th digit, but it can take ".", and digits stop again at
                // "123456.12".
                if ( i > -1 )
                {
                    e.Handled = text.Length >= 9;
                }
                else
                {
                    e.Handled = text.Length >= 6;
                }
            }

            // don't allow multiple decimals
            if ( e.KeyChar == '.' && i > -1 )
            {
                e.Handled = true;
                return;
            }
        }

        /// <summary>
        /// Handles Tab while the grid itself, not its editor, has focus.
        /// </summary>
        private void _Grid_KeyDown( object sender,
                                    KeyEventArgs e )
        {
            if ( e.KeyCode == Keys.Tab )
            {
                _Grid.SelectNextEditableCell();
                e.Handled = true;
            }
        }

        private void _Grid_CellClick( object sender,
                                      DataGridViewCellEventArgs e )
        {
            // When a single read-only cell is clicked, the selection jumps to an editable one.
            if ( ( _Grid.SelectedCells.Count == 1 ) && ( _Grid.CurrentCell.ReadOnly == true ) )
            {
                _Grid.SelectNextEditableCell();
            }
        }

        private void _SaveButton_Click( object sender,
                                        EventArgs e )
        {
            try
            {
                if ( _VerifyCloudPosting )
                {
                    // In review mode the posting is accepted unchanged and no date check is made.
                    this.DialogResult = DialogResult.OK;
                    this.Close();
                    return;
                }

                // Another posting, one with a different ID, in the same project on the same
                // calendar date blocks the save. The dialog stays open with focus on the date.
                if ( _Job.PostingList.Any( jp => jp.ID != _Posting.ID && jp.PostingDate.Date == _Posting.PostingDate.Date && jp.ProjectID == _Posting.ProjectID ) )
                {
                    MessageBox.Show( this,
                                     "You cannot have 2 postings on the same date for a project.",
                                     "Duplicate Posting Date",
                                     MessageBoxButtons.OK,
                                     MessageBoxIcon.Error );
                    _PostingDTP.Focus();
                }
                else
                {
                    this.DialogResult = DialogResult.OK;
                    this.Close();
                }
            }
            catch ( Exception ex )
            {
                CommonUtils.DisplayException( ex, this );
            }
        }

        #endregion

        #region --| Methods |---------------

        /// <summary>
        /// Opens the pay item picker for this posting and brings the posting in line with the rows
        /// it returns. A null result means the picker changed nothing. For example, items 5 and 7
        /// with picks 7 and 9 give 7 a new quantity, remove 5 and add 9.
        /// </summary>
        private void AddItems()
        {
            DataRow[] selectedRows = PostingPayItemsListForm.AddPayItemQuantitiesToPosting( this._Settings,
                                                                                            this._Job,
                                                                                            this._Posting );
            if ( selectedRows == null )
            {
                return;
            }
            // Remove posted items that are no longer selected.
            List<JobPostingItem> removePosting = new List<JobPostingItem>();
            foreach ( JobPostingItem jpi in _Posting.Items )
            {
                DataRow row = selectedRows.Where( r => ( int )r[ "ID" ] == jpi.Item.ID ).FirstOrDefault();
                if ( row != null )
                {
                    jpi.Quantity = ( decimal )row[ "Qty" ];
                }
                else
                {
                    removePosting.Add( jpi );
                }
            }
            // Removals are collected first and applied after the loop, so Items is not changed
            // while it is being enumerated.
            foreach ( JobPostingItem jpi in removePosting )
            {
                _Posting.RemoveItem( jpi );
            }

            // Now get a list of new posting items to add
            List<JobPostingItem> addPosting = new List<JobPostingItem>();
            foreach ( DataRow row in selectedRows )
            {
                int itemID = ( int )row[ "ID" ];
                // If the item is already in the posting then no need to readd it.
                if ( _Posting.Items.Where( jpi => jpi.Item.ID == itemID ).FirstOrDefault() == null )
                {
                    // New items take their pay item from _Job.JobItems, keyed by the picked row's
                    // ID.
                    addPosting.Add( new JobPostingItem( _Job.JobItems[ itemID ], ( decimal )row[ "Qty" ] ) );
                }
            }
            foreach ( JobPostingItem jpi in addPosting )
            {
                _Posting.AddItem( jpi );
            }

            // Rebuilds the grid and total from the changed items.
            this.RefreshGridSource();
        }

        /// <summary>
        /// Asks for confirmation, then removes the current row's item by position.
        /// </summary>
        private void DeletePostingItem()
        {
            var row = _Grid.CurrentRow.DataBoundItem as DataRowView;
            if ( row == null )
            {
                return;
            }
            if ( MessageBox.Show( this,
                                  "Remove the selected item?" + Environment.NewLine + Environment.NewLine + "Pay Item Code: " + row[ "PayItemCode" ] + Environment.NewLine + "Description: " + row[ "PayItemDescription" ],
                                  "Delete Item",
                                  MessageBoxButtons.YesNo,
                                  MessageBoxIcon.Question ) == DialogResult.No )
            {
                return;
            }
            // The index colmumn is a 1-based index
            _Posting.RemoveItem( ( int )row[ "Index" ] - 1 );
            // The rebuild renumbers the Index column, so the next delete still maps each row to
            // the right position.
            this.RefreshGridSource();
        }

        /// <summary>
        /// Rebinds the grid to a fresh item table and puts the cursor back on the first quantity.
        /// Setting null first forces a full rebind.
        /// </summary>
        private void RefreshGridSource()
        {
            // While this helper is in scope, the handlers that test IsKeyHushed skip their work
            // during the rebind.
            using ( var hushHelper = new HushHelper( _Grid ) )
            {
                _Grid.DataSource = null;
                _Grid.DataSource = _Posting.ItemDataTable();
                if ( _Posting.Items.Count > 0 )
                {
                    _Grid.CurrentCell = _Grid[ _colQty.Index, 0 ];
                }
            }
            this.UpdateTotalLabel();
        }

        /// <summary>
        /// Shows the posting total in the current culture's currency format.
        /// </summary>
        private void UpdateTotalLabel()
        {
            // Skips the update once the form is being torn down, when the label may no longer be
            // usable.
            if ( this.IsDisposed || this.Disposing )
            {
                return;
            }
            _StatusLabel.Text = string.Format( "Posting Total: {0}", _Posting.Total.ToString( "c" ) );
        }

        #endregion

        private void _Grid_CellFormatting( object sender, DataGridViewCellFormattingEventArgs e )
        {
            // Runs for every formatted cell and refreshes the row's first-cell highlight.
            _Grid.Rows[ e.RowIndex ].UpdateFirstCellHighlight();
        }

        private void _DeletePostingButton_Click( object sender, EventArgs e )
        {
            try
            {
                // Abort tells the ReviewCloudPosting caller to delete the posting. The form itself
                // deletes nothing.
                this.DialogResult = DialogResult.Abort;
                this.Close();
            }
            catch ( Exception ex )
            {
                CommonUtils.DisplayException( ex );
            }
        }

        #region --| Public Methods |---------------

        /// <summary>
        /// Builds a new posting with ID 0, today's date and empty text, edits it, and returns it
        /// only if the dialog ends with OK. Otherwise it returns null. The constructor may move the
        /// date past the last estimate.
        /// </summary>
        public static JobPosting AddPosting( Job job, JobManagerSettings settings, int projectID )
        {
            JobPosting job_posting = new JobPosting( 0, projectID, DateTime.Now.Date, string.Empty, string.Empty );
            using ( PostingEditForm f = new PostingEditForm( job, job_posting, settings ) )
            {
                DialogResult result = f.ShowDialog();
                if ( result != DialogResult.OK )
                {
                    return null;
                }
            }
            return job_posting;
        }

        /// <summary>
        /// Returns the same posting object on OK, or null otherwise. Edits made before a cancel
        /// remain on the object.
        /// </summary>
        public static JobPosting EditPosting( Job job, JobPosting posting, JobManagerSettings settings )
        {
            using ( PostingEditForm f = new PostingEditForm( job, posting, settings ) )
            {
                return f.ShowDialog() == DialogResult.OK ? f._Posting : null;
            }
        }

        /// <summary>
        /// Returns OK from Save, Abort from Delete Posting, or Cancel from the Cancel button or
        /// from closing the window.
        /// </summary>
        public static DialogResult ReviewCloudPosting( Job job, JobPosting posting, JobManagerSettings settings )
        {
            DialogResult result ;

            using ( var f = new PostingEditForm( job, posting, settings, false ) )
            {
                f._VerifyCloudPosting = true;
                f.ShowDialog();
                result = f.DialogResult;
            }

            return result;
        }

        /// <summary>
        /// Shows the posting with every editor disabled. The result is ignored.
        /// </summary>
        public static void ViewPosting( Job job, JobPosting posting, JobManagerSettings settings )
        {
            using ( var f = new PostingEditForm( job, posting, settings, true ) )
            {
                f.ShowDialog();
            }
        }

        #endregion

        #region Dispose and Designer Related

        /// <summary>
        /// Owns the tooltip, so Dispose releases it.
        /// </summary>
        private IContainer components;
        private TableLayoutPanel _TableLayoutPanel;
        private Label _LabelPostingDate;
        private Label _LabelFBNo;
        private DateTimePicker _PostingDTP;
        private TextBox _FBNoTextBox;
        private Label _LabelNotes;
        private TextBox _NotesTextBox;
        private Button _AddButton;
        private Button _DeleteButton;
        private Panel _DividerPanel;
        private Button _SaveButton;
        private Button _CancelButton;
        private ToolTip _ToolTip;
        private Label _StatusLabel;
        private DataGridView _Grid;
        private TableLayoutPanel _TableLayoutPanelButtons;
        private FlowLayoutPanel flowLayoutPanel1;
        private Button _DeletePostingButton;
        private DataGridViewTextBoxColumn _colIndex;
        private DataGridViewTextBoxColumn _colPayItemCode;
        private DataGridViewTextBoxColumn _colDescription;
        private DataGridViewTextBoxColumn _colQty;
        private DataGridViewTextBoxColumn _colUnits;
        private DataGridViewTextBoxColumn _colPrice;
        private DataGridViewTextBoxColumn _colTotal;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing"> true if managed resources should be disposed; otherwise, false. </param>
        protected override void Dispose( bool disposing )
        {
            if ( disposing && this.components != null )
            {
                this.components.Dispose();
            }
            base.Dispose( disposing );
        }

        /// <summary>
        /// Lays out the controls, columns and event wiring. Only the Qty column is editable, and
        /// its N3 format matches the three-decimal truncation in CellValidated.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
            DataGridViewCellStyle indexCellStyle       = new DataGridViewCellStyle();
            DataGridViewCellStyle payItemCodeCellStyle = new DataGridViewCellStyle();
            DataGridViewCellStyle descriptionCellStyle = new DataGridViewCellStyle();
            DataGridViewCellStyle qtyCellStyle         = new DataGridViewCellStyle();
            DataGridViewCellStyle unitsCellStyle       = new DataGridViewCellStyle();
            DataGridViewCellStyle priceCellStyle       = new DataGridViewCellStyle();
            DataGridViewCellStyle totalCellStyle       = new DataGridViewCellStyle();
            this._TableLayoutPanel        = new TableLayoutPanel();
            this._LabelPostingDate        = new Label();
            this._LabelFBNo               = new Label();
            this._PostingDTP              = new DateTimePicker();
            this._FBNoTextBox             = new TextBox();
            this._LabelNotes              = new Label();
            this._NotesTextBox            = new TextBox();
            this._Grid                    = new DataGridView();
            this._DividerPanel            = new Panel();
            this._StatusLabel             = new Label();
            this._TableLayoutPanelButtons = new TableLayoutPanel();
            this._AddButton               = new Button();
            this._DeleteButton            = new Button();
            this.flowLayoutPanel1         = new FlowLayoutPanel();
            this._CancelButton            = new Button();
            this._DeletePostingButton     = new Button();
            this._SaveButton              = new Button();
            this._ToolTip                 = new ToolTip( this.components );
            this._colIndex                = new DataGridViewTextBoxColumn();
            this._colPayItemCode          = new DataGridViewTextBoxColumn();
            this._colDescription          = new DataGridViewTextBoxColumn();
            this._colQty                  = new DataGridViewTextBoxColumn();
            this._colUnits                = new DataGridViewTextBoxColumn();
            this._colPrice                = new DataGridViewTextBoxColumn();
            this._colTotal                = new DataGridViewTextBoxColumn();
            this._TableLayoutPanel.SuspendLayout();
            ( ( ISupportInitialize )this._Grid ).BeginInit();
            this._TableLayoutPanelButtons.SuspendLayout();
            this.flowLayoutPanel1.SuspendLayout();
            this.SuspendLayout();
            //
            // _TableLayoutPanel
            //
            this._TableLayoutPanel.ColumnCount = 4;
            this._TableLayoutPanel.ColumnStyles.Add( new ColumnStyle() );
            this._TableLayoutPanel.ColumnStyles.Add( new ColumnStyle( SizeType.Percent, 66.66666F ) );
            this._TableLayoutPanel.ColumnStyles.Add( new ColumnStyle() );
            this._TableLayoutPanel.ColumnStyles.Add( new ColumnStyle() );
            this._TableLayoutPanel.Controls.Add( this._LabelPostingDate, 0, 0 );
            this._TableLayoutPanel.Controls.Add( this._LabelFBNo, 1, 0 );
            this._TableLayoutPanel.Controls.Add( this._PostingDTP, 0, 1 );
            this._TableLayoutPanel.Controls.Add( this._FBNoTextBox, 1, 1 );
            this._TableLayoutPanel.Controls.Add( this._LabelNotes, 0, 2 );
            this._TableLayoutPanel.Controls.Add( this._NotesTextBox, 0, 3 );
            this._TableLayoutPanel.Controls.Add( this._Grid, 0, 6 );
            this._TableLayoutPanel.Controls.Add( this._DividerPanel, 0, 4 );
            this._TableLayoutPanel.Controls.Add( this._StatusLabel, 0, 7 );
            this._TableLayoutPanel.Controls.Add( this._TableLayoutPanelButtons, 0, 5 );
            this._TableLayoutPanel.Controls.Add( this.flowLayoutPanel1, 3, 7 );
            this._TableLayoutPanel.Dock     = DockStyle.Fill;
            this._TableLayoutPanel.Location = new Point( 0, 0 );
            this._TableLayoutPanel.Name     = "_TableLayoutPanel";
            this._TableLayoutPanel.RowCount = 8;
            this._TableLayoutPanel.RowStyles.Add( new RowStyle() );
            this._TableLayoutPanel.RowStyles.Add( new RowStyle() );
            this._TableLayoutPanel.RowStyles.Add( new RowStyle() );
            this._TableLayoutPanel.RowStyles.Add( new RowStyle( SizeType.Percent, 23.07692F ) );
            this._TableLayoutPanel.RowStyles.Add( new RowStyle() );
            this._TableLayoutPanel.RowStyles.Add( new RowStyle() );
            this._TableLayoutPanel.RowStyles.Add( new RowStyle( SizeType.Percent, 50F ) );
            this._TableLayoutPanel.RowStyles.Add( new RowStyle() );
            this._TableLayoutPanel.RowStyles.Add( new RowStyle( SizeType.Absolute, 20F ) );
            this._TableLayoutPanel.Size     = new Size( 660, 558 );
            this._TableLayoutPanel.TabIndex = 0;
            //
            // _LabelPostingDate
            //
            this._LabelPostingDate.AutoSize = true;
            this._LabelPostingDate.Location = new Point( 3, 0 );
            this._LabelPostingDate.Name     = "_LabelPostingDate";
            this._LabelPostingDate.Size     = new Size( 71, 13 );
            this._LabelPostingDate.TabIndex = 0;
            this._LabelPostingDate.Text     = "Posting Date:";
            //
            // _LabelFBNo
            //
            this._LabelFBNo.AutoSize = true;
            this._TableLayoutPanel.SetColumnSpan( this._LabelFBNo, 2 );
            this._LabelFBNo.Location = new Point( 95, 0 );
            this._LabelFBNo.Name     = "_LabelFBNo";
            this._LabelFBNo.Size     = new Size( 130, 13 );
            this._LabelFBNo.TabIndex = 1;
            this._LabelFBNo.Text     = "Field Book Number/Page:";
            //
            // _PostingDTP
            //
            this._PostingDTP.Format   = DateTimePickerFormat.Short;
            this._PostingDTP.Location = new Point( 3, 16 );
            this._PostingDTP.Name     = "_PostingDTP";
            this._PostingDTP.Size     = new Size( 86, 20 );
            this._PostingDTP.TabIndex = 2;
            //
            // _FBNoTextBox
            //
            this._FBNoTextBox.Anchor = AnchorStyles.Left | AnchorStyles.Right;
            this._TableLayoutPanel.SetColumnSpan( this._FBNoTextBox, 3 );
            this._FBNoTextBox.Location  = new Point( 95, 16 );
            this._FBNoTextBox.MaxLength = 50;
            this._FBNoTextBox.Name      = "_FBNoTextBox";
            this._FBNoTextBox.Size      = new Size( 562, 20 );
            this._FBNoTextBox.TabIndex  = 3;
            //
            // _LabelNotes
            //
            this._LabelNotes.AutoSize = true;
            this._LabelNotes.Location = new Point( 3, 39 );
            this._LabelNotes.Name     = "_LabelNotes";
            this._LabelNotes.Size     = new Size( 38, 13 );
            this._LabelNotes.TabIndex = 4;
            this._LabelNotes.Text     = "Notes:";
            //
            // _NotesTextBox
            //
            this._TableLayoutPanel.SetColumnSpan( this._NotesTextBox, 4 );
            this._NotesTextBox.Dock       = DockStyle.Fill;
            this._NotesTextBox.Location   = new Point( 3, 55 );
            this._NotesTextBox.MaxLength  = 0;
            this._NotesTextBox.Multiline  = true;
            this._NotesTextBox.Name       = "_NotesTextBox";
            this._NotesTextBox.ScrollBars = ScrollBars.Vertical;
            this._NotesTextBox.Size       = new Size( 654, 128 );
            this._NotesTextBox.TabIndex   = 5;
            //
            // _Grid
            //
            this._Grid.AllowUserToAddRows          = false;
            this._Grid.AllowUserToDeleteRows       = false;
            this._Grid.AllowUserToResizeRows       = false;
            this._Grid.AutoSizeColumnsMode         = DataGridViewAutoSizeColumnsMode.DisplayedCells;
            this._Grid.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this._Grid.Columns.AddRange( new DataGridViewColumn[]
                                         {
                                             this._colIndex,
                                             this._colPayItemCode,
                                             this._colDescription,
                                             this._colQty,
                                             this._colUnits,
                                             this._colPrice,
                                             this._colTotal
                                         } );
            this._TableLayoutPanel.SetColumnSpan( this._Grid, 4 );
            this._Grid.Dock              = DockStyle.Fill;
            this._Grid.Location          = new Point( 3, 236 );
            this._Grid.Name              = "_Grid";
            this._Grid.RowHeadersVisible = false;
            this._Grid.SelectionMode     = DataGridViewSelectionMode.CellSelect;
            this._Grid.Size              = new Size( 654, 286 );
            this._Grid.TabIndex          = 8;
            this._Grid.CellClick             += this._Grid_CellClick;
            this._Grid.CellFormatting        += this._Grid_CellFormatting;
            this._Grid.CellValidated         += this._Grid_CellValidated;
            this._Grid.CellValidating        += this._Grid_CellValidating;
            this._Grid.DataError             += this._Grid_DataError;
            this._Grid.EditingControlShowing += this._Grid_EditingControlShowing;
            this._Grid.KeyDown               += this._Grid_KeyDown;
            //
            // _DividerPanel
            //
            this._DividerPanel.Anchor      = AnchorStyles.Left | AnchorStyles.Right;
            this._DividerPanel.BorderStyle = BorderStyle.Fixed3D;
            this._TableLayoutPanel.SetColumnSpan( this._DividerPanel, 4 );
            this._DividerPanel.Location = new Point( 3, 189 );
            this._DividerPanel.Name     = "_DividerPanel";
            this._DividerPanel.Size     = new Size( 654, 4 );
            this._DividerPanel.TabIndex = 9;
            //
            // _StatusLabel
            //
            this._StatusLabel.Anchor   = AnchorStyles.Left;
            this._StatusLabel.AutoSize = true;
            this._TableLayoutPanel.SetColumnSpan( this._StatusLabel, 2 );
            this._StatusLabel.Location = new Point( 3, 535 );
            this._StatusLabel.Name     = "_StatusLabel";
            this._StatusLabel.Size     = new Size( 102, 13 );
            this._StatusLabel.TabIndex = 13;
            this._StatusLabel.Text     = "Posting Total: $0.00";
            //
            // _TableLayoutPanelButtons
            //
            this._TableLayoutPanelButtons.Anchor       = AnchorStyles.Left | AnchorStyles.Right;
            this._TableLayoutPanelButtons.AutoSize     = true;
            this._TableLayoutPanelButtons.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this._TableLayoutPanelButtons.ColumnCount  = 2;
            this._TableLayoutPanel.SetColumnSpan( this._TableLayoutPanelButtons, 4 );
            this._TableLayoutPanelButtons.ColumnStyles.Add( new ColumnStyle() );
            this._TableLayoutPanelButtons.ColumnStyles.Add( new ColumnStyle( SizeType.Percent, 50F ) );
            this._TableLayoutPanelButtons.Controls.Add( this._AddButton, 0, 0 );
            this._TableLayoutPanelButtons.Controls.Add( this._DeleteButton, 1, 0 );
            this._TableLayoutPanelButtons.Location = new Point( 3, 199 );
            this._TableLayoutPanelButtons.Name     = "_TableLayoutPanelButtons";
            this._TableLayoutPanelButtons.RowCount = 1;
            this._TableLayoutPanelButtons.RowStyles.Add( new RowStyle( SizeType.Percent, 50F ) );
            this._TableLayoutPanelButtons.Size     = new Size( 654, 31 );
            this._TableLayoutPanelButtons.TabIndex = 14;
            //
            // _AddButton
            //
            this._AddButton.AutoSize          = true;
            this._AddButton.AutoSizeMode      = AutoSizeMode.GrowAndShrink;
            this._AddButton.Image             = Properties.Resources.add;
            this._AddButton.Location          = new Point( 3, 3 );
            this._AddButton.Margin            = new Padding( 3, 3, 1, 3 );
            this._AddButton.Name              = "_AddButton";
            this._AddButton.Padding           = new Padding( 1 );
            this._AddButton.Size              = new Size( 88, 25 );
            this._AddButton.TabIndex          = 6;
            this._AddButton.Text              = "Add Item(s)";
            this._AddButton.TextImageRelation = TextImageRelation.ImageBeforeText;
            this._ToolTip.SetToolTip( this._AddButton, "Add one or more items to the Posting." );
            this._AddButton.UseVisualStyleBackColor = true;
            this._AddButton.Click += this._AddButton_Click;
            //
            // _DeleteButton
            //
            this._DeleteButton.AutoSize          = true;
            this._DeleteButton.AutoSizeMode      = AutoSizeMode.GrowAndShrink;
            this._DeleteButton.Image             = Properties.Resources.Delete;
            this._DeleteButton.Location          = new Point( 95, 3 );
            this._DeleteButton.Margin            = new Padding( 3, 3, 1, 3 );
            this._DeleteButton.Name              = "_DeleteButton";
            this._DeleteButton.Padding           = new Padding( 1 );
            this._DeleteButton.Size              = new Size( 120, 25 );
            this._DeleteButton.TabIndex          = 7;
            this._DeleteButton.Text              = "Remove Selected";
            this._DeleteButton.TextImageRelation = TextImageRelation.ImageBeforeText;
            this._ToolTip.SetToolTip( this._DeleteButton, "Remove the selected item from the posting." );
            this._DeleteButton.UseVisualStyleBackColor = true;
            this._DeleteButton.Click += this._DeleteButton_Click;
            //
            // flowLayoutPanel1
            //
            this.flowLayoutPanel1.Controls.Add( this._CancelButton );
            this.flowLayoutPanel1.Controls.Add( this._DeletePostingButton );
            this.flowLayoutPanel1.Controls.Add( this._SaveButton );
            this.flowLayoutPanel1.FlowDirection = FlowDirection.RightToLeft;
            this.flowLayoutPanel1.Location      = new Point( 391, 525 );
            this.flowLayoutPanel1.Margin        = new Padding( 0 );
            this.flowLayoutPanel1.Name          = "flowLayoutPanel1";
            this.flowLayoutPanel1.Size          = new Size( 269, 32 );
            this.flowLayoutPanel1.TabIndex      = 15;
            //
            // _CancelButton
            //
            this._CancelButton.Anchor                  = AnchorStyles.Right;
            this._CancelButton.AutoSize                = true;
            this._CancelButton.DialogResult            = DialogResult.Cancel;
            this._CancelButton.Image                   = Properties.Resources.cancel;
            this._CancelButton.Location                = new Point( 198, 3 );
            this._CancelButton.Name                    = "_CancelButton";
            this._CancelButton.Padding                 = new Padding( 1 );
            this._CancelButton.Size                    = new Size( 68, 25 );
            this._CancelButton.TabIndex                = 12;
            this._CancelButton.Text                    = "Cancel";
            this._CancelButton.TextImageRelation       = TextImageRelation.ImageBeforeText;
            this._CancelButton.UseVisualStyleBackColor = true;
            //
            // _DeletePostingButton
            //
            this._DeletePostingButton.AutoSize                = true;
            this._DeletePostingButton.Image                   = Properties.Resources.Delete;
            this._DeletePostingButton.Location                = new Point( 75, 3 );
            this._DeletePostingButton.Name                    = "_DeletePostingButton";
            this._DeletePostingButton.Size                    = new Size( 117, 25 );
            this._DeletePostingButton.TabIndex                = 13;
            this._DeletePostingButton.Text                    = "Delete Posting";
            this._DeletePostingButton.TextImageRelation       = TextImageRelation.ImageBeforeText;
            this._DeletePostingButton.UseVisualStyleBackColor = true;
            this._DeletePostingButton.Click += this._DeletePostingButton_Click;
            //
            // _SaveButton
            //
            this._SaveButton.Anchor                  = AnchorStyles.Left;
            this._SaveButton.AutoSize                = true;
            this._SaveButton.Image                   = Properties.Resources.accept;
            this._SaveButton.Location                = new Point( 9, 3 );
            this._SaveButton.Name                    = "_SaveButton";
            this._SaveButton.Padding                 = new Padding( 1 );
            this._SaveButton.Size                    = new Size( 60, 25 );
            this._SaveButton.TabIndex                = 11;
            this._SaveButton.Text                    = "Save";
            this._SaveButton.TextImageRelation       = TextImageRelation.ImageBeforeText;
            this._SaveButton.UseVisualStyleBackColor = true;
            this._SaveButton.Click += this._SaveButton_Click;
            //
            // _colIndex
            //
            this._colIndex.DataPropertyName = "Index";
            indexCellStyle.Alignment        = DataGridViewContentAlignment.MiddleRight;
            indexCellStyle.BackColor        = SystemColors.InactiveCaption;
            indexCellStyle.ForeColor        = SystemColors.InactiveCaptionText;
            this._colIndex.DefaultCellStyle = indexCellStyle;
            this._colIndex.HeaderText       = "";
            this._colIndex.Name             = "_colIndex";
            this._colIndex.ReadOnly         = true;
            this._colIndex.Width            = 19;
            //
            // _colPayItemCode
            //
            this._colPayItemCode.DataPropertyName = "PayItemCode";
            payItemCodeCellStyle.BackColor        = SystemColors.InactiveCaption;
            payItemCodeCellStyle.ForeColor        = SystemColors.InactiveCaptionText;
            this._colPayItemCode.DefaultCellStyle = payItemCodeCellStyle;
            this._colPayItemCode.HeaderText       = "Pay Item";
            this._colPayItemCode.Name             = "_colPayItemCode";
            this._colPayItemCode.ReadOnly         = true;
            this._colPayItemCode.Width            = 73;
            //
            // _colDescription
            //
            this._colDescription.AutoSizeMode     = DataGridViewAutoSizeColumnMode.Fill;
            this._colDescription.DataPropertyName = "PayItemDescription";
            descriptionCellStyle.BackColor        = SystemColors.InactiveCaption;
            descriptionCellStyle.ForeColor        = SystemColors.InactiveCaptionText;
            this._colDescription.DefaultCellStyle = descriptionCellStyle;
            this._colDescription.HeaderText       = "Description";
            this._colDescription.Name             = "_colDescription";
            this._colDescription.ReadOnly         = true;
            //
            // _colQty
            //
            this._colQty.DataPropertyName = "Quantity";
            qtyCellStyle.Alignment        = DataGridViewContentAlignment.MiddleRight;
            qtyCellStyle.Format           = "N3";
            qtyCellStyle.NullValue        = null;
            this._colQty.DefaultCellStyle = qtyCellStyle;
            this._colQty.HeaderText       = "Qty";
            this._colQty.Name             = "_colQty";
            this._colQty.Width            = 48;
            //
            // _colUnits
            //
            this._colUnits.DataPropertyName = "PayItemUnits";
            unitsCellStyle.BackColor        = SystemColors.InactiveCaption;
            unitsCellStyle.ForeColor        = SystemColors.InactiveCaptionText;
            this._colUnits.DefaultCellStyle = unitsCellStyle;
            this._colUnits.HeaderText       = "Units";
            this._colUnits.Name             = "_colUnits";
            this._colUnits.ReadOnly         = true;
            this._colUnits.Width            = 56;
            //
            // _colPrice
            //
            this._colPrice.DataPropertyName = "Price";
            priceCellStyle.Alignment        = DataGridViewContentAlignment.MiddleRight;
            priceCellStyle.BackColor        = SystemColors.InactiveCaption;
            priceCellStyle.ForeColor        = SystemColors.InactiveCaptionText;
            priceCellStyle.Format           = "C3";
            this._colPrice.DefaultCellStyle = priceCellStyle;
            this._colPrice.HeaderText       = "Price";
            this._colPrice.Name             = "_colPrice";
            this._colPrice.ReadOnly         = true;
            this._colPrice.Width            = 56;
            //
            // _colTotal
            //
            this._colTotal.DataPropertyName = "TotalPrice";
            totalCellStyle.Alignment        = DataGridViewContentAlignment.MiddleRight;
            totalCellStyle.BackColor        = SystemColors.InactiveCaption;
            totalCellStyle.ForeColor        = SystemColors.InactiveCaptionText;
            totalCellStyle.Format           = "C2";
            totalCellStyle.NullValue        = null;
            this._colTotal.DefaultCellStyle = totalCellStyle;
            this._colTotal.HeaderText       = "Total";
            this._colTotal.Name             = "_colTotal";
            this._colTotal.ReadOnly         = true;
            this._colTotal.Width            = 56;
            //
            // PostingEditForm
            //
            this.AutoScaleDimensions = new SizeF( 6F, 13F );
            this.AutoScaleMode       = AutoScaleMode.Font;
            this.CancelButton        = this._CancelButton;
            this.ClientSize          = new Size( 660, 558 );
            this.Controls.Add( this._TableLayoutPanel );
            this.Font          = new Font( "Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ( byte )0 );
            this.Icon          = Properties.Resources.book_edit_icon;
            this.MinimizeBox   = false;
            this.Name          = "PostingEditForm";
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text          = "Add/Edit Posting";
            this.Load += this.Form_Load;
            this._TableLayoutPanel.ResumeLayout( false );
            this._TableLayoutPanel.PerformLayout();
            ( ( ISupportInitialize )this._Grid ).EndInit();
            this._TableLayoutPanelButtons.ResumeLayout( false );
            this._TableLayoutPanelButtons.PerformLayout();
            this.flowLayoutPanel1.ResumeLayout( false );
            this.flowLayoutPanel1.PerformLayout();
            this.ResumeLayout( false );
        }

        #endregion
    }
}
