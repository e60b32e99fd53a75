using System;
using System.Diagnostics;
using System.Windows.Forms;
using DALRINOR.Common.Extensions.PCL;
using DALRINOR.Common.PCL;
using DALRINOR.Common.Utils;
using DALRINOR.Common.WinForms;
using DALRINOR.SmartPropertyGrid;
using VisualHint.SmartPropertyGrid;

namespace VELVATEC.ZENMEDOR.Core.Reports
{
    /// <summary>
    /// Report Form
    /// </summary>
    public partial class ReportForm : ZENMEDORBaseForm
    {
        // Private Class Variable(s)
        private ReportEngine _ReportEngine;

        
        /// <summary>
        /// Report Form Ctor
        /// </summary>
        /// <param name="reportEngine">ReportEngine object responsible for hosting, driving, etc. this form.</param>
        public ReportForm(ReportEngine reportEngine) {
            InitializeComponent();

            // Setup property grid look
            _OptionsGrid.SetStyle(SmartPropertyGridExtensions.DALRINORPropertyGridStyle.EditableWithComments);

            // Both constructors depend on this field being set before anything reads it. The
            // second constructor writes through it immediately.
            _ReportEngine = reportEngine;

            // Adjust for display size..
            Int32 displayHeight = Screen.GetWorkingArea(this).Height;

            // Adjust
            if (this.Height > displayHeight) {
                // For example, a working area 800 pixels high gives a form height of 760.
                this.Height = Convert.ToInt32(displayHeight*.95);
            }
        }


        /// <summary>
        /// Report Form Ctor
        /// </summary>
        /// <param name="reportEngine">ReportEngine object responsible for hosting, driving, etc. this form.</param>
        /// <param name="contract">Contract to report on - this form will disable loading the contract as long as one is provided</param>
        /// <param name="projectID">Project that has the Estimate we'll be reporting on</param>
        /// <param name="estimateID">Estimate within the specified Project to report on</param>
        public ReportForm(ReportEngine reportEngine, Contract contract, int projectID, int estimateID) : this(reportEngine) {
            // This runs after this(reportEngine) has assigned _ReportEngine. Form_Load reads these
            // values and loads the contract under a hush so they are not overwritten.
            _ReportEngine.Contract = contract;
            _ReportEngine.ProjectID = projectID;
            _ReportEngine.EstimateID = estimateID;
        }



        /// <summary>
        /// Selection of an Estimate from the combo!
        /// </summary>
        private void _EstimateComboBox_SelectedIndexChanged(object sender, EventArgs e) {
            // If the key is hushed, that means we're in the middle of a programmatic assignment of SelectedIndex and as a result
            // we should return and ignore this event; otherwise the associated code could fail because we are trying to get 
            // and use the SelectedItem as "type" based on sender
            if (HushHelper.IsKeyHushed(_ContractTextBox))
                return;

            // The ID is reset first, so a null or non-Estimate selection leaves 0, which means no
            // estimate.
            _ReportEngine.EstimateID = 0;
            var item = _EstimateComboBox.SelectedItem as Estimate;
            if (item != null)
                _ReportEngine.EstimateID = item.ID;
        }


        /// <summary>
        /// Load Event
        /// </summary>
        private void Form_Load(object sender, EventArgs e) {
            try {
                // The title, the report list and whether project or estimate are required all come
                // from the engine, so one form serves different report sets.
                Text = _ReportEngine.ReportFormTitle;

                // Bind available reports..
                _ReportListBox.DisplayMember = "Name";
                // Binding the DataSource can raise SelectedIndexChanged, which fills the
                // description and options grid for the first report.
                _ReportListBox.DataSource = _ReportEngine.ReportInfoList;

                // Adjust UI
                _LabelProject.Visible = _ReportEngine.RequiresEstimate;
                _LabelEstimate.Visible = _ReportEngine.RequiresEstimate;
                _ProjectComboBox.Visible = _ReportEngine.RequiresEstimate;
                _EstimateComboBox.Visible = _ReportEngine.RequiresEstimate;

                // Disable controls until contract is selected..
                _OptionsGrid.Enabled = false;
                // The list and grid stay disabled until LoadContract enables them.
                _ReportListBox.Enabled = false;

                // If a contract was passed in, load it..
                if (_ReportEngine.Contract != null) {
                    // EVENT HANDLER HUSH..
                    using (new HushHelper(_ContractTextBox)) {
                        // Load
                        LoadContract();
                    }
                    // Disable
                    _LoadContractButton.Enabled = false;
                }
            } catch (Exception ex) {
                // When loading fails, all the main actions are disabled so the user cannot report
                // on a half-loaded form.
                CommonUtils.DisplayException(ex, this);
                // Adjust
                _PreviewButton.Enabled = false;
                _LoadContractButton.Enabled = false;
                _ReportListBox.Enabled = false;
                _OptionsGrid.Enabled = false;
            }
        }


        /// <summary>
        /// Form Shown Event
        /// </summary>
        private void Form_Shown(object sender, EventArgs e) {
            try {
                // If we are not prepopulated with a contract, flash a tool tip..
                if (_ReportEngine.Contract == null) {
                    // The balloon tooltip shows for 2000 ms, which is 2 seconds.
                    _C1SuperTooltip.Show("You must select a Contract to report on.", _LoadContractButton, 2000);
                }
            } catch (Exception ex) {
                Trace.WriteLine(string.Format(@"Swallowed exception ({0}) Showing tooltip on form_shown: {1}", ex.GetType().Name, ex.ToHumanReadableString()),
                    typeof(ReportForm).Name);
            }
        }


        /// <summary>
        /// Clicked the Load Contract Button
        /// </summary>
        private void _LoadContractButton_Click(object sender, EventArgs e) {
            try {
                // Select Contract - if we didn't select one..bail...
                if (!_ReportEngine.SelectContract(this)) return;
                // Load it..
                LoadContract();
            } catch (Exception ex) {
                CommonUtils.DisplayException(ex, this);
            }
        }


        /// <summary>
        /// Hyper Link Property Clicked Event...
        /// </summary>
        private void _OptionsGrid_HyperLinkPropertyClicked(object sender, VisualHint.SmartPropertyGrid.PropertyHyperLinkClickedEventArgs e) {
            try {
                // Respond to clicking on a lookup property
                _ReportEngine.PropertyGrid_HyperLinkPropertyClicked(_OptionsGrid, e.PropertyEnum.Property.Tag.ToSafeString());
            } catch (Exception ex) {
                CommonUtils.DisplayException(ex, this);
            }
        }


        /// <summary>
        /// Adjust the comments for the selected property
        /// </summary>
        private void _OptionsGrid_PropertySelected(object sender, PropertySelectedEventArgs e) {
            // Adjust for comments..
            _OptionsGrid.AdjustComments(adjust: true);
        }


        /// <summary>
        /// Clicked the preview report button...
        /// </summary>
        private void _PreviewButton_Click(object sender, EventArgs e) {
            Boolean hasData;

            try {
                // If no report is selected, nothing happens apart from the finally block.
                var report = _ReportListBox.SelectedItem as ReportInfo;
                if (report == null) return;

                // If we have no contract...don't just go generate..lol
                if (_ReportEngine.Contract == null) {
                    MessageBox.Show(this, @"You must select a contract to report on.", @"Preview Report", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    // After the message the contract picker opens directly. The method still
                    // returns, so the user must click preview again once a contract is chosen.
                    _LoadContractButton_Click(null, EventArgs.Empty);
                    return;
                }

                string errorText;

                if (!_ReportEngine.RequiredReportOptionsSet(out errorText)) {
                    // The engine can report failure without giving a reason, so a generic message
                    // is used in that case.
                    if (errorText.IsNullOrEmpty())
                        errorText = @"One or more report options is missing.";

                    MessageBox.Show(this, errorText, @"Imcomplete Options", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }

                // Generate..
                hasData = false;
                // The lambda writes the captured local hasData. ShowDialog blocks until the runner
                // form closes, so hasData is only read after GenerateReportData has finished. If
                // it throws, hasData stays false.
                using (var frm = new LongProcessRunnerForm(() => { hasData = _ReportEngine.GenerateReportData(); }, "Generating report data...")) {
                    Cursor = Cursors.WaitCursor;
                    // The finally block re-enables these three controls on every exit path from
                    // the try, including the early returns above. Only the preview button, report
                    // list and options grid are toggled; the contract button and combos stay as
                    // they were.
                    ToggleControls(false);
                    frm.ShowDialog(this);
                    Cursor = Cursors.Default;
                }

                // Only show if we have data..
                if (hasData) {
                    // Preview..
                    using (var frm = new ReportEngineReportViewerForm(_ReportEngine)) {
                        frm.ShowDialog(this);
                    }
                } else {
                    MessageBox.Show(this, @"No data for the entered criteria found for this report.", @"Preview Report", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }

            } catch (Exception ex) {
                CommonUtils.DisplayException(ex, this);
            } finally {
                // Account for long runner form..
                ToggleControls(true);
            }
        }


        /// <summary>
        /// Clicked on a different Project in the combo...
        /// </summary>
        private void _ProjectComboBox_SelectedIndexChanged(object sender, EventArgs e) {
            // While the contract text box key is hushed, LoadContract is assigning DataSource and
            // SelectedItem itself. Returning here keeps the ProjectID and EstimateID passed to the
            // constructor from being reset to 0 before they are selected.
            if (HushHelper.IsKeyHushed(_ContractTextBox))
                return;

            // The ID is reset first, so a null or non-Project selection leaves 0, which means no
            // project.
            _ReportEngine.ProjectID = 0;
            var item = _ProjectComboBox.SelectedItem as Project;
            if (item != null)
                _ReportEngine.ProjectID = item.ID;

            // Reset selected estimate as well...
            _ReportEngine.EstimateID = 0;

            // Refresh Estimates...
            LoadEstimateList();
        }


        /// <summary>
        /// Report List SelectedIndexChanged event...
        /// </summary>
        private void _ReportListBox_SelectedIndexChanged(object sender, EventArgs e) {
            try {
                var info = _ReportListBox.SelectedItem as ReportInfo;
                if (info == null) return;

                // Adjust report description..
                _ReportTextBox.Text = info.Description;

                // Setup report options..
                SetupReportOptions(info);
            } catch (Exception ex) {
                CommonUtils.DisplayException(ex, this);
            }
        }


        /// <summary>
        /// Load the Contract data - called only when we have a qualified contract selected!
        /// </summary>
        private void LoadContract() {
            // This binds the projects first, because the estimate list is read from the selected
            // project.
            LoadProjectList();

            // Select Project..
            if (_ReportEngine.ProjectID > 0) 
                _ProjectComboBox.SelectedItem = _ReportEngine.Contract.ProjectByID(_ReportEngine.ProjectID);

            // LoadEstimateList selects the project's DefaultEstimate. The passed EstimateID then
            // overrides it below when both IDs are positive.
            LoadEstimateList();

            // Select Estimate
            if (_ReportEngine.ProjectID > 0 && _ReportEngine.EstimateID > 0)
                _EstimateComboBox.SelectedItem = _ReportEngine.Contract.ProjectByID(_ReportEngine.ProjectID).EstimateByID(_ReportEngine.EstimateID);

            // Enable controls..
            _OptionsGrid.Enabled = true;
            _ReportListBox.Enabled = true;
            _ProjectComboBox.Enabled = true;
            _EstimateComboBox.Enabled = true;
        }


        /// <summary>
        /// Estimate combo load...
        /// </summary>
        private void LoadEstimateList() {
            try {
                // Handle NREs..
                _EstimateComboBox.DataSource = null; 

                var project = _ProjectComboBox.SelectedItem as Project;
                if (project == null) return;

                // Bind UI
                _EstimateComboBox.DisplayMember = "DescriptionForCombo";
                _EstimateComboBox.DataSource = project.Estimates;

                // Default value..
                _EstimateComboBox.SelectedItem = project.DefaultEstimate;
            } catch (Exception ex) {
                CommonUtils.DisplayException(ex, this);
            }
        }


        /// <summary>
        /// Project combo load
        /// </summary>
        private void LoadProjectList() {
            // When Contract is null the combo is left empty and the contract text box keeps its
            // previous text.
            _ProjectComboBox.DataSource = null;

            if (_ReportEngine.Contract != null) {
                _ContractTextBox.Text = _ReportEngine.Contract.ContractNumber;
                _ProjectComboBox.DisplayMember = "ProjectNumber";
                _ProjectComboBox.DataSource = _ReportEngine.Contract.Projects;
            } 
        }


        /// <summary>
        /// Setup the Report options...
        /// </summary>
        /// <param name="info">selected report info object from the ListBox - we'll use this to determine the report ID for our switch...</param>
        private void SetupReportOptions(ReportInfo info) {
            try {
                // Clear...
                _OptionsGrid.Clear();

                // Setup based on report
                _ReportEngine.SetupReport(info.ID, _OptionsGrid);

                // Account for comments
                _OptionsGrid.AdjustLabelColumn();
            } catch (Exception ex) {
                CommonUtils.DisplayException(ex, this);
            }
        }


        /// <summary>
        /// Enables or disables the controls on the form which we need to until the user preview's the report.
        /// </summary>
        /// <param name="enabled">True to enable controls, False to disable them.</param>
        private void ToggleControls(Boolean enabled) {
            // This is called with false before the long-running generation and with true
            // afterwards in the finally block.
            _PreviewButton.Enabled = enabled;
            _ReportListBox.Enabled = enabled;
            _OptionsGrid.Enabled = enabled;
        }
    }


    #region -->Report Infomation Class ...REPORTINFO
    /// <summary>
    /// Report Information class..
    /// </summary>
    /// <remarks>We'll bind the combo to instances of this class..</remarks>
    public class ReportInfo : IEquatable<ReportInfo> {
        // Private Class Variable(s)
        private string _Description;
        private string _ID;
        private string _Name;



        // Publics
        /// <summary>
        /// Description
        /// </summary>
        public string Description { [DebuggerStepThrough] get { return _Description; } }

        /// <summary>
        /// ID
        /// </summary>
        public string ID { [DebuggerStepThrough] get { return _ID; } }

        /// <summary>
        /// Name
        /// </summary>
        public string Name { [DebuggerStepThrough] get { return _Name; } }



        /// <summary>
        /// Report Information Ctor
        /// </summary>
        /// <param name="id">Some Report ID...</param>
        /// <param name="name">Report friendly name...</param>
        /// <param name="description">Report description..</param>
        public ReportInfo(string id, string name, string description) {
            // Init
            _ID = id;
            _Name = name;
            _Description = description;
        }



        // Public Methods

        /// <summary>
        /// Equals
        /// </summary>
        /// <param name="obj">Other object</param>
        public override bool Equals(object obj) {
            // A null or a non-ReportInfo argument falls through to Equals(ReportInfo) as null,
            // which returns false.
            return Equals(obj as ReportInfo);
        }

        /// <summary>
        /// Equals
        /// </summary>
        /// <param name="other">Other ReportInfo object</param>
        public bool Equals(ReportInfo other) {
            // The exact runtime types must match, so a subclass instance never equals a base
            // instance even when the IDs match. IDs are compared with ordinal string equality.
            return ((object)other != null) && (GetType() == other.GetType()) && (ID == other.ID);
        }

        /// <summary>
        /// Equal (==) operator
        /// </summary>
        public static bool operator == (ReportInfo lhs, ReportInfo rhs) {
            // Casting to object avoids calling this operator recursively. Two nulls are equal, and
            // null never equals an instance.
            if ((object)lhs == null)
                return ((object)rhs == null);

            return lhs.Equals(rhs);
        }

        /// <summary>
        /// Not Equal (!=) operator
        /// </summary>
        public static bool operator != (ReportInfo lhs, ReportInfo rhs) {
            // This is defined through == so the two operators always agree.
            return !(lhs == rhs);
        }

        /// <summary>
        /// Get Hashcode
        /// </summary>
        public override int GetHashCode() {
            return (_ID == null) ? 0 : _ID.GetHashCode();
        }

        /// <summary>
        /// ToString
        /// </summary>
        public override string ToString() {
            // For example, ID "R1" and Name "Costs" give "R1: Costs". The list box shows Name
            // through DisplayMember instead.
            return string.Format("{0}: {1}", _ID, _Name);
        }
    } // end class:  reportInfo
    #endregion
}
