/*
 * A reusable WinForms control that shows a caption label, a read-only path box and a browse
 * button, and lets the user pick a path with an open-file, save-file or folder dialog. Clicking
 * the button, or calling Browse, runs one handler that chooses the dialog from BrowseType and
 * writes the accepted selection into Path. Each property setter compares the new value with the
 * current one and raises its matching change event only when the value differs. The constructor
 * derives a minimum size from the child controls after the designer code has built them, and font
 * changes are pushed down to every child.
 */
using System.Windows.Forms;
using System;
using System.Drawing;
using DALRINOR.Common.PCL;

namespace DALRINOR.WinForms.Controls
{
    /// <summary>
    /// Control for browsing for file/ directory paths.
    /// </summary>
    [System.ComponentModel.DefaultEvent("PathChanged")]
    public partial class FileDirectoryChooser : System.Windows.Forms.UserControl
    {
        /// <summary>
        /// These defaults seed the backing fields below and are repeated in the DefaultValue
        /// attributes, so the designer treats a matching value as the default; DEFAULTLABELVALUE
        /// also sets the label's initial text in InitializeComponent.
        /// </summary>
        private const BrowsingType DEFAULTBROWSINGTYPE = BrowsingType.File;
        private const DlgType DEFAULTDIALOGTYPE = DlgType.Vista;
        private const string DEFAULTLABELVALUE = "Label:";
        private const string DEFAULTFILEFILTER = "All Files (*.*)|*.*";
        private const string DEFAULTBROWSECAPTION = "Please make a selection:";
        private string _BrowseFileFilter = DEFAULTFILEFILTER;
        private BrowsingType _BrowseType = DEFAULTBROWSINGTYPE;
        private string _BrowseCaption = DEFAULTBROWSECAPTION;
        private DlgType _DialogType = DEFAULTDIALOGTYPE;

        /// <summary>
        /// Browsable(false) hides this and the other change events from the designer's event list,
        /// so only PathChanged is offered there, and it is also the DefaultEvent.
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public event EventHandler LabelChanged;

        [System.ComponentModel.Category("File Directory Chooser")]
        [System.ComponentModel.Description("Raised when Path changes.")]
        public event EventHandler PathChanged;

        [System.ComponentModel.Browsable(false)]
        public event EventHandler BrowseTypeChanged;

        [System.ComponentModel.Browsable(false)]
        public event EventHandler DialogTypeChanged;

        [System.ComponentModel.Browsable(false)]
        public event EventHandler BrowseFileFilterChanged;

        [System.ComponentModel.Browsable(false)]
        public event EventHandler BrowseCaptionChanged;

        /// <summary>
        /// The event's delegate is passed in as a value, so the null check and the call see the
        /// same handler list; null means nobody subscribed and nothing is raised.
        /// </summary>
        protected virtual void OnRaiseEventHandlerEvent(EventHandler handlers)
        {
            if (handlers != null)
            {
                handlers(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Type of file-source (file or directory) browsing to use for file source.
        /// </summary>
        public enum BrowsingType
        {
            /// <summary>
            /// The click handler tests for each of these three values; any other value, such as an
            /// integer cast to the enum, ends in the exception branch.
            /// </summary>
            File = 0,
            SaveFile = 1,
            Folder = 2
        }

        public enum DlgType
        {
            /// <summary>
            /// Vista turns on AutoUpgradeEnabled for the file dialogs and XP turns it off; the
            /// folder branch does not read this setting.
            /// </summary>
            Vista = 0,
            XP = 1
        }
        public FileDirectoryChooser()
            : base()
        {
            // InitializeComponent must run first so that the label, text box and button exist with
            // their designer sizes before they are measured.
            InitializeComponent();

            //tallest of button, textbox, and label height
            int lblHeight = this.GetActualHeight(this._Label);
            int tbxHeight = this.GetActualHeight(this._TextBox);
            int btnHeight = this.GetActualHeight(this._BrowseButton);
            // With the designer sizes, a label of 13 plus margins 1+1 gives 15, a text box of 20
            // plus default margins 3+3 gives 26, and a button of 24 plus 3+3 gives 30, so the
            // minimum height is 30.
            int height = Math.Max(lblHeight, Math.Max(tbxHeight, btnHeight));
            //minimum width is 4x the width of the browse button
            int width = this.GetActualWidth(this._BrowseButton) * 4;
            // For width, the button's 26 plus margins 3+3 is 32, times 4 gives a minimum width of
            // 128.
            System.Drawing.Size size = new System.Drawing.Size(width, height);
            // MinimumSize keeps a layout from shrinking the control below one row that still has
            // room for the button beside a usable text box.
            this.MinimumSize = size;
        }
        private void _BrowseButton_Click(object sender, System.EventArgs e)
        {
            // Any exception from building or showing a dialog, or from the unknown-type branch, is
            // caught below and shown to the user, so it does not escape the click event.
            try
            {
                if (this._BrowseType == BrowsingType.File)
                {
                    //open file-dlg
                    System.Windows.Forms.OpenFileDialog dlg = new System.Windows.Forms.OpenFileDialog();
                    // The open dialog only accepts an existing file in an existing folder, and
                    // only one file.
                    dlg.CheckFileExists = true;
                    dlg.CheckPathExists = true;
                    dlg.Filter = this._BrowseFileFilter;
                    dlg.Multiselect = false;
                    dlg.Title = this.BrowseCaption;
                    dlg.AutoUpgradeEnabled = (this._DialogType == DlgType.Vista);
                    // Any result other than Cancel counts as acceptance; the Path setter then
                    // raises PathChanged only if the chosen name differs from the current text.
                    if (dlg.ShowDialog(this.FindForm()) != DialogResult.Cancel)
                    {
                        this.Path = dlg.FileName;
                    }
                }
                else if (this._BrowseType == BrowsingType.SaveFile)
                {
                    // The save dialog is pre-filled with just the file-name part of the current
                    // Path, e.g. "C:\data\out.txt" becomes "out.txt"; an empty Path leaves the
                    // name blank.
                    string path = string.Empty;
                    if (!string.IsNullOrEmpty(this.Path))
                    {
                        path = System.IO.Path.GetFileName(this.Path);
                    }
                    //save file-dlg
                    System.Windows.Forms.SaveFileDialog dlg = new System.Windows.Forms.SaveFileDialog();
                    dlg.Filter = this._BrowseFileFilter;
                    dlg.Title = this.BrowseCaption;
                    dlg.FileName = path;
                    dlg.AutoUpgradeEnabled = (this._DialogType == DlgType.Vista);
                    if (dlg.ShowDialog(this.FindForm()) != DialogResult.Cancel)
                    {
                        this.Path = dlg.FileName;
                    }
                }
                else if (this._BrowseType == BrowsingType.Folder)
                {
                    // The current Path is passed by ref as the starting folder, and the helper
                    // overwrites it with the chosen folder only when the user accepts; the helper
                    // picks the dialog style itself and shows a new-folder button.
                    string selectedFolder = this.Path;
                    //open folder-dlg
                    if (FolderBrowserDialogHelper.ShowDialog(this.FindForm(), this.BrowseCaption, true, ref selectedFolder) != DialogResult.Cancel)
                    {
                        this.Path = selectedFolder;
                    }
                }
                else
                {
                    // Thrown when BrowseType holds none of the three handled values; the catch
                    // below displays it.
                    throw new DALRINOR.Common.PCL.DALRINORCommonPortableException("Unknown browse-type encountered: '" + this._BrowseType.ToString() + "'");
                }
            }
            catch (Exception ex)
            {
                // The error is shown against the parent form rather than rethrown.
                ex.DisplayException(this.ParentForm);
            }
        }

        /// <summary>
        /// Gets/ Sets the text displayed in the open-file or browse-folder dialog.
        /// </summary>
        [System.ComponentModel.Category("File Directory Chooser")]
        [System.ComponentModel.Description("Gets/ Sets the text displayed in the open-file or browse-folder dialog.")]
        [System.ComponentModel.DefaultValue(DEFAULTBROWSECAPTION)]
        public string BrowseCaption
        {
            get { return this._BrowseCaption; }
            set
            {
                // Assigning the current value again is a no-op and raises no event; every property
                // setter in this control follows this pattern.
                if (this._BrowseCaption != value)
                {
                    this._BrowseCaption = value;
                    this.OnRaiseEventHandlerEvent(this.BrowseCaptionChanged);
                }
            }
        }

        /// <summary>
        /// Gets/ Sets the filter (ie: "All Files (*.*)|*.*|My Files (*.foo)|*.foo") to use when BrowseType is BrowsingType.File
        /// </summary>
        [System.ComponentModel.Category("File Directory Chooser")]
        [System.ComponentModel.Description("Gets/ Sets the filter (ie: \"All Files (*.*)|*.*|My Files (*.foo)|*.foo\") to use when BrowseType is BrowsingType.File")]
        [System.ComponentModel.DefaultValue(DEFAULTFILEFILTER)]
        public string BrowseFileFilter
        {
            get { return this._BrowseFileFilter; }
            set
            {
                if (this._BrowseFileFilter != value)
                {
                    this._BrowseFileFilter = value;
                    this.OnRaiseEventHandlerEvent(this.BrowseFileFilterChanged);
                }
            }
        }

        /// <summary>
        /// Gets / Sets the type of browsing that will happen when the user clicks the browse button (folder or file).
        /// </summary>
        [System.ComponentModel.Category("File Directory Chooser")]
        [System.ComponentModel.Description("Gets / Sets the type of browsing that will happen when the user clicks the browse button (folder or file).")]
        [System.ComponentModel.DefaultValue(DEFAULTBROWSINGTYPE)]
        public BrowsingType BrowseType
        {
            get { return this._BrowseType; }
            set
            {
                if (this._BrowseType != value)
                {
                    this._BrowseType = value;
                    this.OnRaiseEventHandlerEvent(this.BrowseTypeChanged);
                }
            }
        }

        /// <summary>
        /// Gets / Sets the type of dialog the user will see when the user clicks the browse button (Vista or XP). Ignored when BrowseType is Folder
        /// </summary>
        [System.ComponentModel.Category("File Directory Chooser")]
        [System.ComponentModel.Description("Gets / Sets the type of dialog the user will see when the user clicks the browse button (Vista or XP). Ignored when BrowseType is Folder")]
        [System.ComponentModel.DefaultValue(DEFAULTDIALOGTYPE)]
        public DlgType DialogType
        {
            get { return this._DialogType; }
            set
            {
                if (this._DialogType != value)
                {
                    this._DialogType = value;
                    this.OnRaiseEventHandlerEvent(this.DialogTypeChanged);
                }
            }
        }

        /// <summary>
        /// Gets / Sets the label text.
        /// </summary>
        [System.ComponentModel.Category("File Directory Chooser")]
        [System.ComponentModel.Description("Gets / Sets the label text.")]
        [System.ComponentModel.DefaultValue(DEFAULTLABELVALUE)]
        public string Label
        {
            // Label and Path keep no field of their own; they read and write the child controls'
            // Text directly, so the property and the visible text cannot drift apart.
            get { return this._Label.Text; }
            set
            {
                if (this._Label.Text != value)
                {
                    this._Label.Text = value;
                    this.OnRaiseEventHandlerEvent(this.LabelChanged);
                }
            }
        }

        /// <summary>
        /// Gets / Sets the textbox's path/folder text.
        /// </summary>
        [System.ComponentModel.Category("File Directory Chooser")]
        [System.ComponentModel.Description("Gets / Sets the textbox's path/folder text.")]
        [System.ComponentModel.DefaultValue("")]
        public string Path
        {
            get { return this._TextBox.Text; }
            set
            {
                // The text box is read-only, so Path changes only through this setter, and
                // PathChanged fires only from here.
                if (this._TextBox.Text != value)
                {
                    this._TextBox.Text = value;
                    this.OnRaiseEventHandlerEvent(this.PathChanged);
                }
            }
        }

        public void Browse()
        {
            // Runs the same click handler with a null sender, so code can open the chosen dialog
            // without a click, with the same error display.
            this._BrowseButton_Click(null, EventArgs.Empty);
        }

        /// <summary>
        /// Margins are added so the measurement matches the space each child takes in the table
        /// layout cell.
        /// </summary>
        private int GetActualHeight(Control control)
        {
            return control.Height + control.Margin.Top + control.Margin.Bottom;
        }
        private int GetActualWidth(Control control)
        {
            return control.Width + control.Margin.Left + control.Margin.Right;
        }

        protected override void OnFontChanged(System.EventArgs e)
        {
            // The base call runs first so this.Font already holds the new font when it is copied
            // to all child controls.
            base.OnFontChanged(e);
            //biggest-problem was getting fonts to properly change.  seems the child-controls could not detect a controls 'Font'-parent's changes
            DALRINOR.WinForms.Controls.Utilities.SetFontForAllControls(this, this.Font);
        }
    }
}
