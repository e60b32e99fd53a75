/*
 * Shows and edits one Estimate of a Project in a dockable panel: a combo box lists the project's
 * Estimates, and the selected one is data-bound field by field to text boxes and a check box. A
 * selection change runs LoadEstimateCombo or the combo handler, then UpdateSelectedEstimate, which
 * rebinds through LoadEstimateInfo, raises CurrentEstimateChanged and sets control states in
 * ToggleControlsEnabled. ToggleControlsEnabled combines the form's own read-only flag with the
 * estimate's read-only check for the current user. Two buttons either add a new Estimate,
 * optionally copied from the current one, or convert a "2003" spec-year Estimate into a new one
 * with 2012 codes. Before converting, the host is asked through SaveRequested to save pending
 * changes. The combo is first filled when the form is shown, and again whenever CurrentProject is
 * set to a different project.
 */
using C1.Win.C1Command;
using C1.Win.C1SuperTooltip;
using DALRINOR.Common.Extensions.PCL;
using DALRINOR.Common.PCL;
using DALRINOR.Common.Utils;
using DALRINOR.WinForms.Controls;
using System;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using WeifenLuo.WinFormsUI.Docking;

namespace VELVATEC.ZENMEDOR.Core
{
    /// <summary>
    /// Form for getting Estimate information.
    /// </summary>
    public class EstimateInformationForm : VELVATEC.ZENMEDOR.Core.ZENMEDORBaseDockableForm
    {
        #region Field(s)

        /// <summary>The Current Project</summary>
        private Project _CurrentProject;

        /// <summary>The Current Estimate</summary>
        private Estimate _CurrentEstimate;

        /// <summary>Whether the Project Engineer has changed or not.</summary>
        private bool _ProjectEngineerChanged;

        /// <summary>The ID of the initial Estimate to select. If this is 0 then select the default Estimate.</summary>
        private Int32 _InitialEstimateID;

        /// <summary>Whether it is read only or not.</summary>
        private Boolean _ReadOnly;

        #endregion

        #region Event(s)

        /// <summary>Current Estimate Changed Delegate.</summary>
        public delegate void CurrentEstimateChangedDelegate(Estimate Estimate);

        /// <summary>Fires when the Current Estimate changes.</summary>
        public event CurrentEstimateChangedDelegate CurrentEstimateChanged;

        #endregion

        #region Event trigger(s)

        /// <summary>
        /// Copies the delegate to a local so that a handler unsubscribing between the null check
        /// and the call cannot cause a null invocation. The argument may be null when no Estimate
        /// is selected.
        /// </summary>
        private void OnCurrentEstimateChanged()
        {
            var handler = CurrentEstimateChanged;
            if (handler != null)
                handler(_CurrentEstimate);
        }

        /// <summary>Fires when a Save is requested.</summary>
        public event CancelEventHandler SaveRequested;

        /// <summary>
        /// Handlers set e.Cancel to stop the caller. The spec-year conversion aborts when Cancel
        /// comes back true.
        /// </summary>
        private void OnSaveRequested(System.ComponentModel.CancelEventArgs e)
        {
            var handler = SaveRequested;
            if (handler != null)
                handler(this, e);
        }

        #endregion

        #region Propert(ies)

        /// <summary>The Current Project</summary>
        public Project CurrentProject
        {
            [DebuggerStepThrough]
            get { return _CurrentProject; }
            set
            {
                // Assigning the project that is already current does nothing, so the combo is not
                // rebuilt and the selection is kept.
                if (_CurrentProject != value)
                {
                    _CurrentProject = value;
                    // The reload still uses _InitialEstimateID from construction. If the new
                    // project has no Estimate with that ID, the selection falls back to that
                    // project's DefaultEstimate.
                    LoadEstimateCombo();
                }
            }
        }

        #endregion

        #region Constructor(s)

        /// <summary>
        /// Constructs a new instance of the <see cref="EstimateInformationForm"/> class.
        /// </summary>
        /// <param name="currentProject">The Current Project.</param>
        public EstimateInformationForm(Project currentProject)
            : this(currentProject, (currentProject != null) ? currentProject.DefaultEstimate.ID : 0, true)
        {

        }

        /// <summary>
        /// Constructs a new instance of the <see cref="EstimateInformationForm"/> class.
        /// </summary>
        /// <param name="currentProject">The Current Project.</param>
        /// <param name="initialEstimateID">The ID of the Estimate to display initially.</param>
        public EstimateInformationForm(Project currentProject, Int32 initialEstimateID)
            : this(currentProject, initialEstimateID, false)
        {

        }

        /// <summary>
        /// Both public overloads end here. The one-argument overload builds a read-only view that
        /// starts at the project's default Estimate, or at ID 0 with no project. The two-argument
        /// overload builds an editable view that starts at the given ID. The project field is set
        /// directly rather than through the property, so nothing loads until the Shown event.
        /// </summary>
        private EstimateInformationForm(Project currentProject, Int32 initialEstimateID, Boolean readOnly)
        {
            InitializeComponent();
            _CurrentProject = currentProject;
            _InitialEstimateID = initialEstimateID;
            _ReadOnly = readOnly;
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// Handles the Click event of the AddEstimateButton control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void _AddEstimateButton_Click(object sender, EventArgs e)
        {
            try
            {
                // just in case...
                if (_CurrentProject.IsReadOnly(CoreDBUtils.ZENMEDOROverseer.UserInfo.ID))
                    return;

                // Yes bases the new Estimate on the current one, No passes a null base, and Cancel
                // leaves without changes.
                DialogResult alternativeResult = MessageBox.Show(this, "Do you want the new Estimate to have the same Categories and Items as the current Estimate?", "Add New Estimate", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);
                if (alternativeResult == System.Windows.Forms.DialogResult.Cancel)
                    return;

                bool useCurrent = (alternativeResult == DialogResult.Yes);

                Estimate baseEstimate = null;
                if (useCurrent)
                    baseEstimate = _CurrentEstimate;

                // The last combo entry is then selected, which fires the SelectedIndexChanged
                // handler and rebinds the form to whatever Estimate is now last in the list.
                _CurrentProject.AddNewEstimate(baseEstimate);
                _CurrentEstimateComboBox.SelectedIndex = _CurrentEstimateComboBox.Items.Count - 1;
                // Focus moves to the description so the new Estimate can be named straight away.
                _DescriptionTextBox.Focus();
            }
            catch (Exception ex)
            {
                // Errors are shown to the user instead of escaping the click handler.
                DALRINOR.Common.Utils.CommonUtils.DisplayException(ex, this);
            }
        }

        /// <summary>
        /// Handles the Click event of the ChangeSpecYearButton control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void _ChangeSpecYearButton_Click(object sender, EventArgs e)
        {
            try
            {
                // Nothing happens without a selected Estimate, or when the project is read-only
                // for the current user.
                if (_CurrentEstimate == null || _CurrentProject.IsReadOnly(CoreDBUtils.ZENMEDOROverseer.UserInfo.ID))
                    return;

                // Only an Estimate whose SpecYear is exactly "2003" can be converted. The same
                // test decides whether the button is enabled.
                if (_CurrentEstimate.SpecYear != "2003")
                    return;

                if (MessageBox.Show(this, "This will create a new Estimate containing all the items that can be transferred to 2012 codes.", "Create New Estimate w/2012 Codes", MessageBoxButtons.OKCancel, MessageBoxIcon.Question) == System.Windows.Forms.DialogResult.Cancel)
                    return;

                // With unsaved data, the user must confirm and then the host must save through
                // SaveRequested; a cancel at either step aborts. With no subscriber, Cancel stays
                // false and the conversion goes ahead.
                if (_CurrentProject.DataChanged)
                {
                    if (MessageBox.Show(this, "You must save your changes before you can continue.", "Save Changes", MessageBoxButtons.OKCancel, MessageBoxIcon.Question) == System.Windows.Forms.DialogResult.Cancel)
                        return;

                    System.ComponentModel.CancelEventArgs args = new CancelEventArgs();
                    OnSaveRequested(args);

                    if (args.Cancel)
                        return;
                }

                // The returned table lists the items that could not be moved to 2012 codes. The
                // using block disposes it once it has been reported.
                using (DataTable untransferredItemsTable = _CurrentProject.ConvertEstimateTo2012(_CurrentEstimate))
                {
                    if (untransferredItemsTable != null && untransferredItemsTable.Rows.Count > 0)
                    {
                        // For example, a table with 3 rows produces "There are 3 items that could
                        // not be transferred..." and then offers a text-file export. A null or
                        // empty table skips this step.
                        MessageBox.Show(this, string.Format("There are {0} items that could not be transferred to 2012 codes. You can save these items to a text file.", untransferredItemsTable.Rows.Count), "Untransferred Items", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                        ExportToTextForm.Export(untransferredItemsTable, this);
                    }
                }

                // As in the add handler, the last combo entry is selected so the form switches to
                // the Estimate now at the end of the list.
                _CurrentEstimateComboBox.SelectedIndex = _CurrentEstimateComboBox.Items.Count - 1;
                _DescriptionTextBox.Focus();
            }
            catch (Exception ex)
            {
                DALRINOR.Common.Utils.CommonUtils.DisplayException(ex, this);
            }
        }

        /// <summary>
        /// Handles the SelectedIndexChanged event of the CurrentEstimateComboBox control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void _CurrentEstimateComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                // LoadEstimateCombo wraps its rebuild in a HushHelper for this combo, so
                // intermediate selections during a reload are ignored here. LoadEstimateCombo then
                // calls UpdateSelectedEstimate itself, once.
                if (HushHelper.IsKeyHushed(_CurrentEstimateComboBox)) return;

                var newEstimate = _CurrentEstimateComboBox.SelectedValue as Estimate;
                // Reselecting the Estimate already shown does nothing.
                if (_CurrentEstimate == newEstimate) return;

                // Controls are locked while the form rebinds. The finally block below unlocks them
                // even after the early returns above.
                ToggleControlsEnabled(false);
                UpdateSelectedEstimate(newEstimate);
            }
            catch (Exception ex)
            {
                DALRINOR.Common.Utils.CommonUtils.DisplayException(ex, this);
            }
            finally
            {
                // With enabled true, only the read-only rules decide what stays locked.
                ToggleControlsEnabled(true);
            }
        }

        /// <summary>
        /// Handles the FormClosing event of the Form control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.Forms.FormClosingEventArgs"/> instance containing the event data.</param>
        private void Form_FormClosing(object sender, FormClosingEventArgs e)
        {
            try
            {
                // save Project Engineer to User Settings for next time (if they changed it)...
                if (CoreUtils.Settings != null && _ProjectEngineerChanged)
                {
                    // A blank or whitespace-only name is not stored, so the previously saved name
                    // is kept.
                    if (!_ProjectEngineerTextBox.Text.Trim().IsNullOrEmpty())
                        CoreUtils.Settings.ProjectEngineer = _ProjectEngineerTextBox.Text.Trim();
                }
            }
            catch (Exception ex)
            {
                // Failures are only traced, so saving the setting can never block the form from
                // closing.
                Trace.WriteLine("Swallowed exception (" + ex.GetType().Name + ") Saving settings: " + ex.ToString(), typeof(EstimateInformationForm).Name);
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
                // In read-only mode, the add, default and convert controls are hidden and the
                // selector is disabled before any data is loaded.
                _AddEstimateButton.Visible = !_ReadOnly;
                _CurrentEstimateComboBox.Enabled = !_ReadOnly;
                _DefaultCheckBox.Visible = !_ReadOnly;
                _ChangeSpecYearButton.Visible = !_ReadOnly;
                // The first load happens here rather than in the constructor.
                LoadEstimateCombo();

                // Re-runs the enable rules, which lock every editable control when _ReadOnly is
                // set.
                if (_ReadOnly)
                    UpdateReadOnlyStatus();
            }
            catch (Exception ex)
            {
                DALRINOR.Common.Utils.CommonUtils.DisplayException(ex, this);
            }
        }

        /// <summary>
        /// Handles the KeyPress event of the ProjectEngineerTextBox control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.Forms.KeyPressEventArgs"/> instance containing the event data.</param>
        private void _ProjectEngineerTextBox_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Only a key press marks the name as changed. Text filled in by code, such as the
            // default taken from settings in LoadEstimateInfo, does not set this flag.
            _ProjectEngineerChanged = true;
        }

        /// <summary>
        /// Handles the TextChanged event of the _SpecYearTextBox control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void _SpecYearTextBox_TextChanged(object sender, EventArgs e)
        {
            // this is here because when the selected estimate is null, throwing an exception when you modify too many items will catastrophically close down ZENMEDOR.
            try
            {
                // The bound SpecYear text changes whenever another Estimate is bound. This
                // recomputes the convert button state with the same rule ToggleControlsEnabled
                // uses.
                bool readOnly = false;
                if (_CurrentEstimate != null)
                    readOnly = _CurrentEstimate.IsReadOnly(CoreDBUtils.ZENMEDOROverseer.UserInfo.ID);

                // Enabled only for a selected, non-read-only Estimate whose SpecYear is "2003".
                _ChangeSpecYearButton.Enabled = !readOnly && _CurrentEstimate != null && _CurrentEstimate.SpecYear == "2003";
            }
            catch (Exception ex)
            {
                Trace.WriteLine("Swallowed exception (" + ex.GetType().Name + ") Changing ChangeSpecYearButton enabled state: " + ex.ToString(), typeof(EstimateInformationForm).Name);
            }
        }

        #endregion

        #region Method(s)

        private void LoadEstimateCombo()
        {
            try
            {
                // While the hush is active, selection changes caused by resetting the data source
                // are ignored by the SelectedIndexChanged handler.
                using (new HushHelper(_CurrentEstimateComboBox))
                {
                    // Clearing the old list first means that with no project the combo stays
                    // empty. The call after the block then passes null, which clears the bindings.
                    _CurrentEstimateComboBox.DataSource = null;

                    if (_CurrentProject != null)
                    {
                        // With DisplayMember set and no ValueMember, SelectedValue returns the
                        // Estimate object itself, which the casts in this class rely on.
                        _CurrentEstimateComboBox.DisplayMember = "DescriptionForCombo";
                        _CurrentEstimateComboBox.DataSource = _CurrentProject.Estimates;
                        // The lookup runs only for a positive ID. For example, ID 42 with no
                        // matching Estimate falls back to DefaultEstimate, and ID 0 selects
                        // DefaultEstimate directly.
                        if (_InitialEstimateID > 0)
                        {
                            var initialEstimate = _CurrentProject.EstimateByID(_InitialEstimateID);
                            if (initialEstimate == null)
                                initialEstimate = _CurrentProject.DefaultEstimate;
                            _CurrentEstimateComboBox.SelectedItem = initialEstimate;
                        }
                        else
                            _CurrentEstimateComboBox.SelectedItem = _CurrentProject.DefaultEstimate;
                    }
                }
                // This call runs outside the hush, so the form rebinds exactly once, to the final
                // selection.
                UpdateSelectedEstimate(_CurrentEstimateComboBox.SelectedValue as Estimate);
            }
            catch (Exception ex)
            {
                DALRINOR.Common.Utils.CommonUtils.DisplayException(ex, this);
            }
        }

        private void LoadEstimateInfo()
        {
            try
            {
                // Old bindings are removed first, because WinForms rejects a second binding on the
                // same control property and the controls would otherwise still point at the
                // previous Estimate.
                _DescriptionTextBox.DataBindings.Clear();
                _ProjectEngineerTextBox.DataBindings.Clear();
                _CreatedTextBox.DataBindings.Clear();
                _LastEditedTextBox.DataBindings.Clear();
                _EstimateTotalTextBox.DataBindings.Clear();
                _DefaultCheckBox.DataBindings.Clear();
                _SpecYearTextBox.DataBindings.Clear();

                // With no Estimate, the bindings are gone and only the engineer box is blanked.
                // The other boxes keep whatever text they last showed.
                if (_CurrentEstimate == null)
                {
                    _ProjectEngineerTextBox.Text = string.Empty;
                    return;
                }

                // OnPropertyChanged writes each keystroke straight into the Estimate instead of
                // waiting for the control to lose focus.
                _DescriptionTextBox.DataBindings.Add("Text", _CurrentEstimate, "Description", false, DataSourceUpdateMode.OnPropertyChanged);
                _ProjectEngineerTextBox.DataBindings.Add("Text", _CurrentEstimate, "ProjectEngineer", false, DataSourceUpdateMode.OnPropertyChanged);
                // Formatting is turned on so the Format handler below turns the DateTime into
                // short text.
                var createdBinding = new Binding("Text", _CurrentEstimate, "DateCreated", true, DataSourceUpdateMode.OnPropertyChanged);
                var lastEditedBinding = new Binding("Text", _CurrentEstimate, "DateLastEdited", true, DataSourceUpdateMode.OnPropertyChanged);
                createdBinding.Format += dateTextBinding_Format;
                lastEditedBinding.Format += dateTextBinding_Format;
                _CreatedTextBox.DataBindings.Add(createdBinding);
                _LastEditedTextBox.DataBindings.Add(lastEditedBinding);
                var binding = new Binding("Text", _CurrentEstimate, "TotalPrice", true, DataSourceUpdateMode.OnPropertyChanged);
                // The value is shown with the current culture's currency format, so 1234.5 appears
                // as "$1,234.50" under en-US. Other desired types are left untouched.
                binding.Format += delegate(object sender, ConvertEventArgs e)
                {
                    if (e.DesiredType != typeof(string)) return;
                    e.Value = ((decimal)e.Value).ToString("c");
                };
                _EstimateTotalTextBox.DataBindings.Add(binding);
                _DefaultCheckBox.DataBindings.Add("Checked", _CurrentEstimate, "Default", false, DataSourceUpdateMode.OnPropertyChanged);
                // Binding SpecYear raises the text box's TextChanged event, which refreshes the
                // convert button state.
                _SpecYearTextBox.DataBindings.Add("Text", _CurrentEstimate, "SpecYear", false, DataSourceUpdateMode.OnPropertyChanged);

                // An empty engineer on an editable Estimate gets the saved name. Because the
                // binding pushes on property change, this also writes the name into the Estimate.
                if (_CurrentEstimate.ProjectEngineer.IsNullOrEmpty() && !_CurrentEstimate.IsReadOnly(CoreDBUtils.ZENMEDOROverseer.UserInfo.ID))
                    _ProjectEngineerTextBox.Text = CoreUtils.Settings.ProjectEngineer;
            }
            catch (Exception ex)
            {
                DALRINOR.Common.Utils.CommonUtils.DisplayException(ex, this);
            }
        }

        /// <summary>
        /// A null value is left as is. The "/" in the pattern is the culture's date separator, so
        /// the separator character can differ between cultures.
        /// </summary>
        private void dateTextBinding_Format(object sender, ConvertEventArgs e)
        {
            if (e.DesiredType != typeof(string) || e.Value == null) return;

            e.Value = ((DateTime)e.Value).ToString("MM/dd/yyyy");
        }

        /// <summary>
        /// Toggles the state of the controls enabled / disabled.
        /// </summary>
        /// <param name="enabled">
        /// 	<c>true</c> to enable the controls; <c>false</c> to disable the controls.
        /// </param>
        private void ToggleControlsEnabled(bool enabled)
        {
            // A read-only form keeps the selector disabled no matter what is requested.
            if (_ReadOnly) _CurrentEstimateComboBox.Enabled = false;
            else _CurrentEstimateComboBox.Enabled = enabled;
            // Controls are locked when either the Estimate is read-only for the current user or
            // the whole form is read-only.
            bool readOnly = false;
            if (_CurrentEstimate != null)
                readOnly = _CurrentEstimate.IsReadOnly(CoreDBUtils.ZENMEDOROverseer.UserInfo.ID);
            if (_ReadOnly) readOnly = true;
            // The cursor follows the requested state, not the read-only outcome, so the wait
            // cursor appears during switches even in read-only mode.
            Cursor = enabled ? Cursors.Default : Cursors.WaitCursor;

            if (readOnly) enabled = false;

            _AddEstimateButton.Enabled = enabled;
            _ChangeSpecYearButton.Enabled = enabled && _CurrentEstimate != null && _CurrentEstimate.SpecYear == "2003";
            // The check box is enabled only while unchecked, so an Estimate can be made the
            // default here but never un-made.
            _DefaultCheckBox.Enabled = enabled && !_DefaultCheckBox.Checked; // don't allow them to uncheck "Default" here.  that could have undesirable consequences...
            // Text boxes are made ReadOnly rather than disabled, so their text can still be
            // selected and copied.
            _DescriptionTextBox.ReadOnly = !enabled;
            _ProjectEngineerTextBox.ReadOnly = !enabled;

            // The designer gives this label a red color. A locked state switches it to the normal
            // text color.
            if (!enabled)
                _LabelProjectEngineer.ForeColor = System.Drawing.SystemColors.ControlText;
        }
        /// <summary>
        /// Public entry point that re-evaluates the control states. Passing true means only the
        /// read-only checks decide what is locked.
        /// </summary>
        public void UpdateReadOnlyStatus()
        {
            ToggleControlsEnabled(true);
        }

        /// <summary>
        /// Updates the selected Estimate.
        /// </summary>
        /// <param name="selectedEstimate">The selected Estimate.</param>
        private void UpdateSelectedEstimate(Estimate selectedEstimate)
        {
            // The order matters. The field is set first because LoadEstimateInfo and the event
            // read it. ToggleControlsEnabled runs last because it reads the Default check box
            // state that the new binding just set.
            _CurrentEstimate = selectedEstimate;
            LoadEstimateInfo();
            OnCurrentEstimateChanged();
            ToggleControlsEnabled(true);
        }

        #endregion

        #region Component Designer generated code

        /// <summary>
        /// Holds designer components such as the tooltip, and is disposed in Dispose.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.TableLayoutPanel _TableLayoutPanel;
        private System.Windows.Forms.Label _LabelCurrentEstimate;
        private System.Windows.Forms.Label _LabelDescription;
        private System.Windows.Forms.Label _LabelProjectEngineer;
        private System.Windows.Forms.Button _AddEstimateButton;
        private System.Windows.Forms.TextBox _DescriptionTextBox;
        private System.Windows.Forms.TextBox _ProjectEngineerTextBox;
        private System.Windows.Forms.Label _LabelCreated;
        private System.Windows.Forms.Label _LabelLastEdited;
        private System.Windows.Forms.TextBox _LastEditedTextBox;
        private System.Windows.Forms.Label _LabelEstimateTotal;
        private System.Windows.Forms.TextBox _EstimateTotalTextBox;
        private System.Windows.Forms.CheckBox _DefaultCheckBox;
        private System.Windows.Forms.Label _LabelSpecYear;
        private C1.Win.C1SuperTooltip.C1SuperTooltip C1SuperTooltip;
        private System.Windows.Forms.TextBox _CreatedTextBox;
        private System.Windows.Forms.TextBox _SpecYearTextBox;
        private System.Windows.Forms.Button _ChangeSpecYearButton;
        private System.Windows.Forms.ComboBox _CurrentEstimateComboBox;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // Disposes the designer container only on an explicit dispose, not during
            // finalization, then lets the base form release its own resources.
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EstimateInformationForm));
            this._TableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this._LabelProjectEngineer = new System.Windows.Forms.Label();
            this._ProjectEngineerTextBox = new System.Windows.Forms.TextBox();
            this._LabelCurrentEstimate = new System.Windows.Forms.Label();
            this._CurrentEstimateComboBox = new System.Windows.Forms.ComboBox();
            this._AddEstimateButton = new System.Windows.Forms.Button();
            this._LabelDescription = new System.Windows.Forms.Label();
            this._DescriptionTextBox = new System.Windows.Forms.TextBox();
            this._DefaultCheckBox = new System.Windows.Forms.CheckBox();
            this._LabelCreated = new System.Windows.Forms.Label();
            this._CreatedTextBox = new System.Windows.Forms.TextBox();
            this._LabelLastEdited = new System.Windows.Forms.Label();
            this._LastEditedTextBox = new System.Windows.Forms.TextBox();
            this._LabelEstimateTotal = new System.Windows.Forms.Label();
            this._EstimateTotalTextBox = new System.Windows.Forms.TextBox();
            this._ChangeSpecYearButton = new System.Windows.Forms.Button();
            this._LabelSpecYear = new System.Windows.Forms.Label();
            this._SpecYearTextBox = new System.Windows.Forms.TextBox();
            this.C1SuperTooltip = new C1.Win.C1SuperTooltip.C1SuperTooltip(this.components);
            this._TableLayoutPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // _TableLayoutPanel
            // 
            this._TableLayoutPanel.ColumnCount = 6;
            this._TableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this._TableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this._TableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this._TableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this._TableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this._TableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this._TableLayoutPanel.Controls.Add(this._LabelProjectEngineer, 0, 0);
            this._TableLayoutPanel.Controls.Add(this._ProjectEngineerTextBox, 0, 1);
            this._TableLayoutPanel.Controls.Add(this._LabelCurrentEstimate, 0, 2);
            this._TableLayoutPanel.Controls.Add(this._CurrentEstimateComboBox, 0, 3);
            this._TableLayoutPanel.Controls.Add(this._AddEstimateButton, 4, 3);
            this._TableLayoutPanel.Controls.Add(this._LabelDescription, 0, 4);
            this._TableLayoutPanel.Controls.Add(this._DescriptionTextBox, 0, 5);
            this._TableLayoutPanel.Controls.Add(this._DefaultCheckBox, 0, 6);
            this._TableLayoutPanel.Controls.Add(this._LabelCreated, 5, 0);
            this._TableLayoutPanel.Controls.Add(this._CreatedTextBox, 5, 1);
            this._TableLayoutPanel.Controls.Add(this._LabelLastEdited, 5, 2);
            this._TableLayoutPanel.Controls.Add(this._LastEditedTextBox, 5, 3);
            this._TableLayoutPanel.Controls.Add(this._LabelEstimateTotal, 5, 4);
            this._TableLayoutPanel.Controls.Add(this._EstimateTotalTextBox, 5, 5);
            this._TableLayoutPanel.Controls.Add(this._ChangeSpecYearButton, 4, 6);
            this._TableLayoutPanel.Controls.Add(this._LabelSpecYear, 2, 6);
            this._TableLayoutPanel.Controls.Add(this._SpecYearTextBox, 3, 6);
            this._TableLayoutPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this._TableLayoutPanel.Location = new System.Drawing.Point(0, 0);
            this._TableLayoutPanel.Name = "_TableLayoutPanel";
            this._TableLayoutPanel.RowCount = 8;
            this._TableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this._TableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this._TableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this._TableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this._TableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this._TableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this._TableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this._TableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 20F));
            this._TableLayoutPanel.Size = new System.Drawing.Size(704, 167);
            this._TableLayoutPanel.TabIndex = 0;
            // 
            // _LabelProjectEngineer
            // 
            this._LabelProjectEngineer.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this._LabelProjectEngineer.AutoSize = true;
            this._LabelProjectEngineer.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(192)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))));
            this._LabelProjectEngineer.Location = new System.Drawing.Point(3, 0);
            this._LabelProjectEngineer.Name = "_LabelProjectEngineer";
            this._LabelProjectEngineer.Size = new System.Drawing.Size(88, 13);
            this._LabelProjectEngineer.TabIndex = 0;
            this._LabelProjectEngineer.Text = "Project Engineer:";
            // 
            // _ProjectEngineerTextBox
            // 
            this._ProjectEngineerTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this._TableLayoutPanel.SetColumnSpan(this._ProjectEngineerTextBox, 4);
            this._ProjectEngineerTextBox.Location = new System.Drawing.Point(3, 16);
            this._ProjectEngineerTextBox.MaxLength = 100;
            this._ProjectEngineerTextBox.Name = "_ProjectEngineerTextBox";
            this._ProjectEngineerTextBox.Size = new System.Drawing.Size(515, 20);
            this._ProjectEngineerTextBox.TabIndex = 1;
            this._ProjectEngineerTextBox.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this._ProjectEngineerTextBox_KeyPress);
            // 
            // _LabelCurrentEstimate
            // 
            this._LabelCurrentEstimate.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this._LabelCurrentEstimate.AutoSize = true;
            this._LabelCurrentEstimate.Location = new System.Drawing.Point(3, 39);
            this._LabelCurrentEstimate.Name = "_LabelCurrentEstimate";
            this._LabelCurrentEstimate.Size = new System.Drawing.Size(87, 13);
            this._LabelCurrentEstimate.TabIndex = 2;
            this._LabelCurrentEstimate.Text = "Current Estimate:";
            // 
            // _CurrentEstimateComboBox
            // 
            this._CurrentEstimateComboBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this._TableLayoutPanel.SetColumnSpan(this._CurrentEstimateComboBox, 4);
            this._CurrentEstimateComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this._CurrentEstimateComboBox.FormattingEnabled = true;
            this._CurrentEstimateComboBox.Location = new System.Drawing.Point(3, 56);
            this._CurrentEstimateComboBox.Name = "_CurrentEstimateComboBox";
            this._CurrentEstimateComboBox.Size = new System.Drawing.Size(515, 21);
            this._CurrentEstimateComboBox.TabIndex = 3;
            this._CurrentEstimateComboBox.SelectedIndexChanged += new System.EventHandler(this._CurrentEstimateComboBox_SelectedIndexChanged);
            // 
            // _AddEstimateButton
            // 
            this._AddEstimateButton.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this._AddEstimateButton.AutoSize = true;
            this._AddEstimateButton.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this._AddEstimateButton.Image = global::VELVATEC.ZENMEDOR.Core.Properties.Resources.add;
            this._AddEstimateButton.Location = new System.Drawing.Point(524, 55);
            this._AddEstimateButton.Margin = new System.Windows.Forms.Padding(3, 3, 6, 3);
            this._AddEstimateButton.Name = "_AddEstimateButton";
            this._AddEstimateButton.Padding = new System.Windows.Forms.Padding(1);
            this._AddEstimateButton.Size = new System.Drawing.Size(24, 24);
            this._AddEstimateButton.TabIndex = 4;
            this.C1SuperTooltip.SetToolTip(this._AddEstimateButton, "Add a new Estimate");
            this._AddEstimateButton.UseVisualStyleBackColor = true;
            this._AddEstimateButton.Click += new System.EventHandler(this._AddEstimateButton_Click);
            // 
            // _LabelDescription
            // 
            this._LabelDescription.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this._LabelDescription.AutoSize = true;
            this._LabelDescription.Location = new System.Drawing.Point(3, 82);
            this._LabelDescription.Name = "_LabelDescription";
            this._LabelDescription.Size = new System.Drawing.Size(63, 13);
            this._LabelDescription.TabIndex = 5;
            this._LabelDescription.Text = "Description:";
            // 
            // _DescriptionTextBox
            // 
            this._DescriptionTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this._TableLayoutPanel.SetColumnSpan(this._DescriptionTextBox, 4);
            this._DescriptionTextBox.Location = new System.Drawing.Point(3, 98);
            this._DescriptionTextBox.MaxLength = 255;
            this._DescriptionTextBox.Name = "_DescriptionTextBox";
            this._DescriptionTextBox.Size = new System.Drawing.Size(515, 20);
            this._DescriptionTextBox.TabIndex = 6;
            // 
            // _DefaultCheckBox
            // 
            this._DefaultCheckBox.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this._DefaultCheckBox.AutoSize = true;
            this._TableLayoutPanel.SetColumnSpan(this._DefaultCheckBox, 2);
            this._DefaultCheckBox.Location = new System.Drawing.Point(3, 127);
            this._DefaultCheckBox.Name = "_DefaultCheckBox";
            this._DefaultCheckBox.Size = new System.Drawing.Size(205, 17);
            this._DefaultCheckBox.TabIndex = 7;
            this._DefaultCheckBox.Text = "Selected Alternative Estimate (default)";
            this._DefaultCheckBox.UseVisualStyleBackColor = true;
            // 
            // _LabelCreated
            // 
            this._LabelCreated.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this._LabelCreated.AutoSize = true;
            this._LabelCreated.Location = new System.Drawing.Point(557, 0);
            this._LabelCreated.Name = "_LabelCreated";
            this._LabelCreated.Size = new System.Drawing.Size(47, 13);
            this._LabelCreated.TabIndex = 11;
            this._LabelCreated.Text = "Created:";
            // 
            // _CreatedTextBox
            // 
            this._CreatedTextBox.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this._CreatedTextBox.BackColor = System.Drawing.SystemColors.Control;
            this._CreatedTextBox.Location = new System.Drawing.Point(557, 16);
            this._CreatedTextBox.Name = "_CreatedTextBox";
            this._CreatedTextBox.ReadOnly = true;
            this._CreatedTextBox.Size = new System.Drawing.Size(100, 20);
            this._CreatedTextBox.TabIndex = 12;
            // 
            // _LabelLastEdited
            // 
            this._LabelLastEdited.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this._LabelLastEdited.AutoSize = true;
            this._LabelLastEdited.Location = new System.Drawing.Point(557, 39);
            this._LabelLastEdited.Name = "_LabelLastEdited";
            this._LabelLastEdited.Size = new System.Drawing.Size(63, 13);
            this._LabelLastEdited.TabIndex = 13;
            this._LabelLastEdited.Text = "Last Edited:";
            // 
            // _LastEditedTextBox
            // 
            this._LastEditedTextBox.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this._LastEditedTextBox.BackColor = System.Drawing.SystemColors.Control;
            this._LastEditedTextBox.Location = new System.Drawing.Point(557, 57);
            this._LastEditedTextBox.Name = "_LastEditedTextBox";
            this._LastEditedTextBox.ReadOnly = true;
            this._LastEditedTextBox.Size = new System.Drawing.Size(100, 20);
            this._LastEditedTextBox.TabIndex = 14;
            // 
            // _LabelEstimateTotal
            // 
            this._LabelEstimateTotal.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this._LabelEstimateTotal.AutoSize = true;
            this._LabelEstimateTotal.Location = new System.Drawing.Point(557, 82);
            this._LabelEstimateTotal.Name = "_LabelEstimateTotal";
            this._LabelEstimateTotal.Size = new System.Drawing.Size(77, 13);
            this._LabelEstimateTotal.TabIndex = 15;
            this._LabelEstimateTotal.Text = "Estimate Total:";
            // 
            // _EstimateTotalTextBox
            // 
            this._EstimateTotalTextBox.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this._EstimateTotalTextBox.BackColor = System.Drawing.SystemColors.Control;
            this._EstimateTotalTextBox.Location = new System.Drawing.Point(557, 98);
            this._EstimateTotalTextBox.Name = "_EstimateTotalTextBox";
            this._EstimateTotalTextBox.ReadOnly = true;
            this._EstimateTotalTextBox.Size = new System.Drawing.Size(144, 20);
            this._EstimateTotalTextBox.TabIndex = 16;
            // 
            // _ChangeSpecYearButton
            // 
            this._ChangeSpecYearButton.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this._ChangeSpecYearButton.AutoSize = true;
            this._ChangeSpecYearButton.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this._ChangeSpecYearButton.Image = global::VELVATEC.ZENMEDOR.Core.Properties.Resources.arrow_refresh;
            this._ChangeSpecYearButton.Location = new System.Drawing.Point(524, 124);
            this._ChangeSpecYearButton.Name = "_ChangeSpecYearButton";
            this._ChangeSpecYearButton.Padding = new System.Windows.Forms.Padding(1);
            this._ChangeSpecYearButton.Size = new System.Drawing.Size(24, 24);
            this._ChangeSpecYearButton.TabIndex = 10;
            this.C1SuperTooltip.SetToolTip(this._ChangeSpecYearButton, resources.GetString("_ChangeSpecYearButton.ToolTip"));
            this._ChangeSpecYearButton.UseVisualStyleBackColor = true;
            this._ChangeSpecYearButton.Click += new System.EventHandler(this._ChangeSpecYearButton_Click);
            // 
            // _LabelSpecYear
            // 
            this._LabelSpecYear.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this._LabelSpecYear.AutoSize = true;
            this._LabelSpecYear.Location = new System.Drawing.Point(333, 129);
            this._LabelSpecYear.Name = "_LabelSpecYear";
            this._LabelSpecYear.Size = new System.Drawing.Size(60, 13);
            this._LabelSpecYear.TabIndex = 8;
            this._LabelSpecYear.Text = "Spec Year:";
            // 
            // _SpecYearTextBox
            // 
            this._SpecYearTextBox.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this._SpecYearTextBox.BackColor = System.Drawing.SystemColors.Control;
            this._SpecYearTextBox.Location = new System.Drawing.Point(399, 126);
            this._SpecYearTextBox.Name = "_SpecYearTextBox";
            this._SpecYearTextBox.ReadOnly = true;
            this._SpecYearTextBox.Size = new System.Drawing.Size(119, 20);
            this._SpecYearTextBox.TabIndex = 9;
            this._SpecYearTextBox.TextChanged += new System.EventHandler(this._SpecYearTextBox_TextChanged);
            // 
            // C1SuperTooltip
            // 
            this.C1SuperTooltip.Font = new System.Drawing.Font("Tahoma", 8F);
            this.C1SuperTooltip.RightToLeft = System.Windows.Forms.RightToLeft.Inherit;
            // 
            // EstimateInformationForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(704, 167);
            this.CloseButton = false;
            this.CloseButtonVisible = false;
            this.Controls.Add(this._TableLayoutPanel);
            this.DockAreas = WeifenLuo.WinFormsUI.Docking.DockAreas.Float | WeifenLuo.WinFormsUI.Docking.DockAreas.DockRight | WeifenLuo.WinFormsUI.Docking.DockAreas.DockTop | WeifenLuo.WinFormsUI.Docking.DockAreas.DockBottom | WeifenLuo.WinFormsUI.Docking.DockAreas.Document;
            this.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Icon = global::VELVATEC.ZENMEDOR.Core.Properties.Resources.information_icon;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "EstimateInformationForm";
            this.ShowHint = WeifenLuo.WinFormsUI.Docking.DockState.DockTop;
            this.Text = "Estimate Info";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.Form_FormClosing);
            this.Shown += new System.EventHandler(this.Form_Shown);
            this._TableLayoutPanel.ResumeLayout(false);
            this._TableLayoutPanel.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion
    }
}
