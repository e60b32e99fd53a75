using DALRINOR.Common.Utils;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DALRINOR.Common.WinForms;
using DALRINOR.WinForms.Controls;
using C1.Win.C1FlexGrid;
using VELVATEC.ZENMEDOR.Core;
using VELVATEC.ZENMEDOR.Core.Reports;

namespace VELVATEC.ZENMEDOR.LocalJobManager
{
    /// <summary>
    /// ZENMEDOR plugin to handle Job Manager functionality
    /// </summary>
    public class JobManagerPlugin : PluginBase
    {
        #region Member Variables
        private List<JobManagerDockParentForm> _JobManagerForms = new List<JobManagerDockParentForm>();
        private JobManagerSettings _Settings;
        #endregion

        #region Overrides
        /// <summary>
        /// Called by ZENMEDOROverseer to check if this plugin's form is visible and requires focus
        /// </summary>
        /// <returns>True if any JobManagerDockParentForms are currently open, otherwise false</returns>
        public override bool IsPluginOpen()
        {
            // The plugin counts as open while at least one job window is listed.
            return (_JobManagerForms.Count > 0);
        }
        /// <summary>
        /// Called by ZENMEDOROverseer to retrieve the name of this plugin
        /// </summary>
        public override string Name { get { return "Job Manager Plugin"; } }
        /// <summary>
        /// Called by ZENMEDOROverseer to retrieve this plugin's settings
        /// </summary>
        public override IPluginSettings Settings { get { return _Settings; } }
        /// <summary>
        /// Adds common task buttons to the taskpad panel and returns them
        /// </summary>
        /// <returns>List of CommonTasks to be added the the taskpad panel</returns>
        protected override Dictionary<CommonTaskType, List<CommonTask>> GenerateCommonTasks()
        {
            Dictionary<CommonTaskType, List<CommonTask>> tasks = new Dictionary<CommonTaskType, List<CommonTask>>();

            // taskpad menu
            List<CommonTask> commonTasks = new List<CommonTask>();
            // The taskpad offers only new and open. The other actions are in the File menu.
            commonTasks.Add(new CommonTask("New Local Job", this.MenuTaskNewLocalJob_Click, "Add a New Local Job", Properties.Resources.book_add));
            commonTasks.Add(new CommonTask("Open Local Job", this.MenuTaskOpenLocalJob_Click, "Open an existing Local Job", Properties.Resources.book_edit));
            tasks.Add(CommonTaskType.JobManager, commonTasks);

            return tasks;
        }

        /// <summary>
        /// Create Menu items for MenuStrip and returns them
        /// </summary>
        /// <returns>List of menu items to be added to the menu panel of the respective MenuTypes</returns>
        protected override Dictionary<MenuType, List<ToolStripItem>> GenerateMenus()
        {
            Dictionary<MenuType, List<ToolStripItem>> menus = new Dictionary<MenuType, List<ToolStripItem>>();

            bool isPowerUser = ZENMEDOROverseer.UserInfo.IsPowerUser;

            // file menu
            List<ToolStripItem> menuTasks = new List<ToolStripItem>();
            ClonableToolStripMenuItem menuItem = null;

            // new local job
            menuItem = new ClonableToolStripMenuItem("&New Local Job...", Properties.Resources.book_add, MenuTaskNewLocalJob_Click);
            menuTasks.Add(menuItem);

            // open local job
            menuItem = new ClonableToolStripMenuItem("&Open Local Job...", Properties.Resources.folder_table, MenuTaskOpenLocalJob_Click);
            menuTasks.Add(menuItem);

            // delete local job
            menuItem = new ClonableToolStripMenuItem("&Delete Local Job...", Properties.Resources.Delete, MenuTaskDeleteLocalJob_Click);
            menuTasks.Add(menuItem);

            menuTasks.Add(new ToolStripSeparator());

            // check out local job
            menuItem = new ClonableToolStripMenuItem("Check Out Local Job...", Properties.Resources.checkOut, MenuTaskCheckOut_Click);
            menuTasks.Add(menuItem);

            // check in local job
            menuItem = new ClonableToolStripMenuItem("Check In Local Job...", Properties.Resources.checkIn, MenuTaskCheckIn_Click);
            menuTasks.Add(menuItem);

            // undo check out local job
            menuItem = new ClonableToolStripMenuItem("Undo Check Out...", Properties.Resources.undo, MenuTaskUndoCheckOut_Click);
            menuTasks.Add(menuItem);

            ToolStripSeparator sep = new ToolStripSeparator();
            // The admin separator and both admin items are built for every user but shown only to
            // power users.
            sep.Visible = isPowerUser;
            menuTasks.Add(sep);

            // admin check in local job
            menuItem = new ClonableToolStripMenuItem("Administrator Check In Local Job...", Properties.Resources.checkIn, MenuTaskCheckIn_Click);
            // Tag set to true marks the administrator variant. The shared click handlers read Tag
            // as a bool to choose admin mode.
            menuItem.Tag = true;
            menuItem.Visible = isPowerUser;
            menuTasks.Add(menuItem);

            // admin undo check out local job
            menuItem = new ClonableToolStripMenuItem("Administrator Undo Check Out...", Properties.Resources.undo, MenuTaskUndoCheckOut_Click);
            menuItem.Tag = true;
            menuItem.Visible = isPowerUser;
            menuTasks.Add(menuItem);

            // settings sub menu with reset dock settings
            ClonableToolStripMenuItem resetDockPanelSettingsMenuItem = new ClonableToolStripMenuItem("Reset Local Job Manager Dock Window Layout", Properties.Resources.arrow_refresh, _ResetDockPanelSettingsMenuItem_Click);
            // The reset item sits in this submenu. A ToolStripItem can have only one owner, so the
            // Settings menu gets a clone rather than the same item.
            ClonableToolStripMenuItem settingsMenuItem = new ClonableToolStripMenuItem("Settings", null, new ToolStripItem[] { resetDockPanelSettingsMenuItem });
            menuTasks.Add(new ToolStripSeparator());
            menuTasks.Add(settingsMenuItem);

            // recent menu
            RecentMenuItems[0].Text = "Recent Local Jobs";
            RecentMenuItems[0].Image = Properties.Resources.text_list_bullets;
            // Refresh the recent items from settings before they are handed to the host menu.
            UpdateMRUMenu();

            menuTasks.Add(RecentMenuSeparator);
            menuTasks.Add(RecentMenuItems[0]);
            menuTasks.Add(RecentMenuItems[1]);
            menuTasks.Add(RecentMenuItems[2]);
            menuTasks.Add(RecentMenuItems[3]);
            menuTasks.Add(RecentMenuItems[4]);
            menuTasks.Add(RecentMenuItems[5]);
            menuTasks.Add(RecentMenuItems[6]);

            menus.Add(MenuType.JobManager, menuTasks);

            // reports menu
            List<ToolStripItem> menuReports = new List<ToolStripItem>();

            // job manager reports
            menuItem = new ClonableToolStripMenuItem("Local Job Reports...", Properties.Resources.printer, MenuTaskReports_Click);
            menuReports.Add(menuItem);

            menus.Add(MenuType.Reports, menuReports);

            // settings menu
            List<ToolStripItem> menuSettings = new List<ToolStripItem>();

            // reset dock settings
            menuSettings.Add(resetDockPanelSettingsMenuItem.Clone());

            menus.Add(MenuType.SettingsReset, menuSettings);

            return menus;
        }

        /// <summary>
        /// Returns the overall type of plugin
        /// </summary>
        /// <returns>Returns PluginType.JobManager</returns>
        public override PluginType ImplementsPlugin()
        {
            return PluginType.JobManager;
        }
        /// <summary>
        /// Initializes the plugin
        /// </summary>
        /// <param name="zenmedorOverseer">Reference to the ZENMEDOROverseer that this plugin is hosted in</param>
        public override void Initialize(ZENMEDOROverseer zenmedorOverseer)
        {
            base.Initialize(zenmedorOverseer);

            // This uses _Settings, so settings must already be assigned when this runs, or the
            // engine receives null.
            this.ReportEngine = new JobManagerReportEngine(_Settings);
        }

        /// <summary>
        /// Creates an instance of the settings class
        /// </summary>
        /// <remarks>
        /// Calls PluginSettings.LoadFromFile to initialize settings to their last known state, otherwise settings are initialized to their defaults
        /// </remarks>
        protected override void InitializeSettings()
        {
            // Initialize settings to defaults
            object loadValue = PluginSettingsBase.LoadFromFile(this.Name);
            // A null result means nothing was loaded, so defaults are used.
            if (loadValue == null)
            {
                Trace.WriteLine("Initializing settings to their default state.", typeof(JobManagerPlugin).Name);
                _Settings = new JobManagerSettings();
            }
            else // Initialize settings to their last saved state
            {
                Trace.WriteLine("Initializing settings to their saved state.", typeof(JobManagerPlugin).Name);
                // The cast throws if the loaded object is not a JobManagerSettings.
                _Settings = (JobManagerSettings)loadValue;
            }

            // Both new and loaded settings are initialized with this plugin before use.
            _Settings.Initialize(this, PluginType.JobManager);

            // Dispose detaches this handler.
            _Settings.MostRecentContractsChanged += new System.EventHandler(_Settings_MostRecentContractsChanged);
        }
        /// <summary>
        /// Checks whether a job with the given ID is already open
        /// </summary>
        /// <param name="contractID">ID of the contract to check</param>
        /// <returns>True if a JobManagerDockParentForm is open for the contract, otherwise false</returns>
        private bool IsContractOpen(int contractID)
        {
            // Zero is treated as "no contract", so it never matches an open form.
            if (contractID == 0)
                return false;

            // Any open form whose CurrentContract has this ID counts, however many there are.
            return _JobManagerForms.Count(f => f.CurrentContract.ID == contractID) > 0;
        }
        /// <summary>
        /// Opens the most recently requested Job
        /// </summary>
        /// <param name="contractNumber">The contract number of the job to load</param>
        protected override void OpenRecentContract(string contractNumber)
        {
            Contract contract = Contract.LoadFromContractNumber(contractNumber);
            // A contract number that no longer resolves to a job is treated as a stale recent
            // entry.
            if (contract == null || contract.Job == null)
            {
                MessageBox.Show(ZENMEDOROverseer.HostingWindow, "Job with Contract Number: " + contractNumber + " not found.", "Recent Item Not Found", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                // Drop the stale entry so it stops appearing in the recent menu. FirstOrDefault
                // yields null when it has already gone.
                MRU mru = _Settings.MostRecentContracts.Where(m => m.ContractNumber == contractNumber).FirstOrDefault();
                if (mru != null)
                    _Settings.RemoveMRU(mru);

                return;
            }

            if (IsContractOpen(contract.ID))
            {
                MessageBox.Show(ZENMEDOROverseer.HostingWindow, "The selected Job is already open.", "Open Job", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                return;
            }

            // The job is recorded as recent only after its form has been shown.
            Show(contract);
            _Settings.AddMRU(new MRU(contract.ContractNumber, contract.Location));
        }
        /// <summary>
        /// Called to open a Local Job using this plugin
        /// </summary>
        /// <param name="contract">The contract of the job to be opened</param>
        public override void Show(Contract contract)
        {
            base.Show(contract);
            // Each job gets its own form. Its report requests are routed back to this plugin,
            // which owns the report engine.
            JobManagerDockParentForm jobManagerDockParentForm = new JobManagerDockParentForm(_Settings, contract);
            jobManagerDockParentForm.ReportFormRequested += new ReportFormRequestedEventHandler(JobManagerDockParentForm_ReportFormRequested);
            jobManagerDockParentForm.PayEstimateReportRequested += new PayEstimateReportRequestedEventHandler(JobManagerDockParentForm_PayEstimateReportRequested);
            jobManagerDockParentForm.DailyPostingReportRequested += new DailyPostingReportRequestedEventHandler(JobManagerDockParentForm_DailyPostingReportRequested);
            jobManagerDockParentForm.ContractModReportRequested += new ContractModReportRequestedEventHandler(JobManagerDockParentForm_ContractModReportRequested);
            jobManagerDockParentForm.ItemSummaryReportRequested += new ItemSummaryReportRequestedEventHandler(JobManagerDockParentForm_ItemSummaryReportRequested);
            jobManagerDockParentForm.ItemPostingDetailsReportRequested += new ItemPostingDetailsReportRequestedEventHandler(form_ItemPostingDetailsReportRequested);
            // This handler removes the form from _JobManagerForms and detaches the handlers
            // attached here.
            jobManagerDockParentForm.FormClosed += new FormClosedEventHandler(JobManagerDockParentForm_FormClosed);
            // The form is added to the list before it is shown, so IsPluginOpen and IsContractOpen
            // already count it.
            _JobManagerForms.Add(jobManagerDockParentForm);
            Trace.WriteLine("JobManagerDockParentForm loaded", typeof(JobManagerPlugin).Name);
            base.ShowForm(jobManagerDockParentForm);
        }

        #endregion Overrides

        #region Menu Task Event Handlers
        /// <summary>
        /// Called by ZENMEDORMainForms when MenuTask.JobManagerNewLocalJob is clicked
        /// </summary>
        private void MenuTaskNewLocalJob_Click(object sender, EventArgs e)
        {
            try
            {
                Contract newContract = NewLocalJobForm.CreateNewLocalJob(_Settings.ContractListFormSettings);
                if (newContract == null)
                    return;

                this.Show(newContract);
                _Settings.AddMRU(new MRU(newContract.ContractNumber, newContract.Location));
            }
            catch (Exception exc)
            {
                CommonUtils.DisplayException(exc, this.ZENMEDOROverseer.HostingWindow);
            }
        }
        /// <summary>
        /// Called by ZENMEDORMainForms when MenuTask.JobManagerOpenLocalJob is clicked
        /// </summary>
        private void MenuTaskOpenLocalJob_Click(object sender, EventArgs e)
        {
            try
            {
                int jobid = OpenJobForm.SelectJob(_Settings.ContractListFormSettings);
                // Zero means the dialog was dismissed without a selection.
                if (jobid == 0)
                    return;

                // The duplicate check runs before Contract.Load, so an already open job is not
                // loaded again.
                if (IsContractOpen(jobid))
                {
                    MessageBox.Show(ZENMEDOROverseer.HostingWindow, "The selected Job is already open.", "Open Job", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    return;
                }

                Contract contract = Contract.Load(jobid);
                // A null contract ends the action quietly with no message.
                if (contract == null)
                    return;

                this.Show(contract);
                _Settings.AddMRU(new MRU(contract.ContractNumber, contract.Location));
            }
            catch (Exception exc)
            {
                CommonUtils.DisplayException(exc, this.ZENMEDOROverseer.HostingWindow);
            }
        }
        /// <summary>
        /// Called by ZENMEDORMainForms when MenuTask.JobManagerDeleteLocalJob is clicked
        /// </summary>
        private void MenuTaskDeleteLocalJob_Click(object sender, EventArgs e)
        {
            try
            {
                using (var frm = new DeleteJobForm(_Settings.ContractListFormSettings))
                    frm.ShowDialog(this.ZENMEDOROverseer.HostingWindow);
            }
            catch (Exception exc)
            {
                CommonUtils.DisplayException(exc, this.ZENMEDOROverseer.HostingWindow);
            }
        }
        /// <summary>
        /// Called by ZENMEDORMainForms when MenuTask.CheckOut is clicked
        /// </summary>
        private void MenuTaskCheckOut_Click(object sender, EventArgs e)
        {
            try
            {
                int selectedJobID = CheckOutJobForm.SelectJobForCheckout(_Settings.ContractListFormSettings);
                // Zero means no job was selected.
                if (selectedJobID == 0)
                    return;

                // This is reset in finally on every exit path, including the early returns below.
                Cursor.Current = Cursors.WaitCursor;

                Contract contract = null;
                // check out the job
                contract = Contract.CheckOutContract(selectedJobID, this.ZENMEDOROverseer.UserInfo.ID);

                if (contract == null)
                    return;

                // check to see if the checked out job is already open
                if (IsContractOpen(contract.ID))
                {
                    // CloseContract sets Cancel to true when an open window for this contract
                    // refused to close.
                    CancelEventArgs e2 = new CancelEventArgs();
                    CloseContract(contract, e2);

                    if (e2.Cancel) // cancelled, don't show the new checked out contract
                        return;
                }

                this.Show(contract);
                _Settings.AddMRU(new MRU(contract.ContractNumber, contract.Location));
            }
            catch (Exception exc)
            {
                // The cursor is reset here as well as in finally, so the error dialog does not
                // appear under a wait cursor.
                Cursor.Current = Cursors.Default;
                CommonUtils.DisplayException(exc, this.ZENMEDOROverseer.HostingWindow);
            }
            finally
            {
                Cursor.Current = Cursors.Default;
            }
        }
        /// <summary>
        /// Called by ZENMEDORMainForms when MenuTask.CheckIn is clicked
        /// </summary>
        private void MenuTaskCheckIn_Click(object sender, EventArgs e)
        {
            try
            {
                bool adminMode = false;

                ClonableToolStripMenuItem menuSender = sender as ClonableToolStripMenuItem;
                // A missing Tag means the normal check-in. A Tag that is not a bool would throw on
                // the cast and be reported by the catch.
                if (menuSender != null && menuSender.Tag != null)
                    adminMode = (bool)menuSender.Tag;

                if (adminMode)
                    CheckInJobForm.ShowAdmin(_Settings.ContractListFormSettings);
                else
                    CheckInJobForm.Show(_Settings.ContractListFormSettings);
            }
            catch (Exception ex)
            {
                CommonUtils.DisplayException(ex, this.ZENMEDOROverseer.HostingWindow);
            }
        }
        /// <summary>
        /// Called by ZENMEDORMainForms when MenuTask.UndoCheckOut is clicked
        /// </summary>
        private void MenuTaskUndoCheckOut_Click(object sender, EventArgs e)
        {
            try
            {
                bool adminMode = false;

                ClonableToolStripMenuItem menuSender = sender as ClonableToolStripMenuItem;
                // The same Tag rule as check-in applies: null means normal mode and true means
                // administrator mode.
                if (menuSender != null && menuSender.Tag != null)
                    adminMode = (bool)menuSender.Tag;

                if (adminMode)
                    UndoCheckOutJobForm.ShowAdmin(_Settings.ContractListFormSettings);
                else
                    UndoCheckOutJobForm.Show(_Settings.ContractListFormSettings);
            }
            catch (Exception ex)
            {
                CommonUtils.DisplayException(ex, this.ZENMEDOROverseer.HostingWindow);
            }
        }
        /// <summary>
        /// Called by ZENMEDORMainForms when any of the most recently used jobs are clicked
        /// </summary>
        protected override void MenuTaskMRU_Click(object sender, EventArgs e)
        {
            try
            {
                ClonableToolStripMenuItem menuSender = sender as ClonableToolStripMenuItem;
                if (menuSender == null)
                    return;

                // Only items whose Tag holds an MRU open a job. Other senders are ignored.
                MRU contract = menuSender.Tag as MRU;
                if (contract == null)
                    return;

                OpenRecentContract(contract.ContractNumber);
            }
            catch (Exception exc)
            {
                CommonUtils.DisplayException(exc, this.ZENMEDOROverseer.HostingWindow);
            }
        }
        /// <summary>
        /// Called to view the selected job's reports
        /// </summary>
        private void MenuTaskReports_Click(object sender, EventArgs e)
        {
            try
            {
                using (ReportForm reportForm = new ReportForm(this.ReportEngine))
                    reportForm.ShowDialog(this.ZENMEDOROverseer.HostingWindow);
            }
            catch (Exception ex)
            {
                CommonUtils.DisplayException(ex, this.ZENMEDOROverseer.HostingWindow);
            }
        }
        #endregion

        #region UI Event Handlers
        /// <summary>
        /// Called when a JobManagerDockParentForm has been closed
        /// </summary>
        private void JobManagerDockParentForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            JobManagerDockParentForm form = sender as JobManagerDockParentForm;
            if (form != null)
            {
                // Detach the handlers that Show attached, then drop the form from the list that
                // IsPluginOpen and IsContractOpen read.
                form.ReportFormRequested -= new ReportFormRequestedEventHandler(JobManagerDockParentForm_ReportFormRequested);
                form.DailyPostingReportRequested -= new DailyPostingReportRequestedEventHandler(JobManagerDockParentForm_DailyPostingReportRequested);
                form.PayEstimateReportRequested -= new PayEstimateReportRequestedEventHandler(JobManagerDockParentForm_PayEstimateReportRequested);
                form.ContractModReportRequested -= new ContractModReportRequestedEventHandler(JobManagerDockParentForm_ContractModReportRequested);
                form.FormClosed -= new FormClosedEventHandler(JobManagerDockParentForm_FormClosed);
                _JobManagerForms.Remove(form);
                form = null;
            }
        }
        /// <summary>
        /// Called when a child form of JobManagerDockParentForm has requested the launch of the report form
        /// </summary>
        private void JobManagerDockParentForm_ReportFormRequested(Contract contract)
        {
            // The zeros are passed as they stand to the contract-specific report form.
            using (var reportForm = new ReportForm(this.ReportEngine, contract, 0, 0))
            {
                reportForm.ShowDialog(this.ZENMEDOROverseer.HostingWindow);
            }
        }
        /// <summary>
        /// Called when the item summary report is requested from one of the job manager dock parent forms
        /// </summary>
        void JobManagerDockParentForm_ItemSummaryReportRequested(Contract contract, JobManagerReportEngine.ItemSummaryFilterOption filterOption, int projectID)
        {
            // populate report data on a worker thread so the UI doesn't lock up while calculating the summary
            bool hasData = false;
            // The delegate assigns hasData, which is read only after ShowDialog returns.
            using (LongProcessRunnerForm lpForm = new LongProcessRunnerForm(delegate()
            {
                // populate and generate the report
                hasData = ((JobManagerReportEngine)this.ReportEngine).GenerateItemSummaryReportData(contract, filterOption, projectID);
            }, "Generating report data..."))
            {
                // set long-running mode
                this.ZENMEDOROverseer.HostingWindow.Cursor = Cursors.WaitCursor;
                // This blocks until the dialog closes, so the cursor is restored only afterwards.
                lpForm.ShowDialog(this.ZENMEDOROverseer.HostingWindow);
                this.ZENMEDOROverseer.HostingWindow.Cursor = Cursors.Default;
            }

            // show the report
            if (hasData)
            {
                using (var previewForm = new ReportEngineReportViewerForm(this.ReportEngine))
                    previewForm.ShowDialog(this.ZENMEDOROverseer.HostingWindow);
            }
            else
            {
                MessageBox.Show(this.ZENMEDOROverseer.HostingWindow, "No data for the entered criteria found for this report.", "Preview Report", MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
        }
        /// <summary>
        /// Called when the item posting details report is requested from one of the job manager dock parent forms
        /// </summary>
        void form_ItemPostingDetailsReportRequested(Contract contract, DataTable headerTable, DataTable detailsTable)
        {
            using (LongProcessRunnerForm form = new LongProcessRunnerForm(delegate()
            {
                // populate report data
                ((JobManagerReportEngine)this.ReportEngine).PopulateItemPostingDetailsReportData(contract, headerTable, detailsTable);
            }, "Generating report data..."))
            {
                // long-running
                this.ZENMEDOROverseer.HostingWindow.Cursor = Cursors.WaitCursor;
                form.ShowDialog(this.ZENMEDOROverseer.HostingWindow);
                this.ZENMEDOROverseer.HostingWindow.Cursor = Cursors.Default;
            }

            // This viewer is opened without a data check, unlike the other reports.
            using (ReportEngineReportViewerForm form = new ReportEngineReportViewerForm(this.ReportEngine))
                form.ShowDialog(this.ZENMEDOROverseer.HostingWindow);
        }
        /// <summary>
        /// Called when the daily posting report has been requested from one of the job manager dock parent forms
        /// </summary>
        void JobManagerDockParentForm_DailyPostingReportRequested(Contract contract, int postingID)
        {
            // populate report data on a worker thread so the UI doesn't lock up while calculating the summary
            bool hasData = false;
            using (LongProcessRunnerForm lpForm = new LongProcessRunnerForm(delegate()
            {
                // populate and generate the report
                hasData = ((JobManagerReportEngine)this.ReportEngine).GenerateDailyPostingReportData(contract, postingID);
            }, "Generating report data..."))
            {
                // set long-running mode
                this.ZENMEDOROverseer.HostingWindow.Cursor = Cursors.WaitCursor;
                lpForm.ShowDialog(this.ZENMEDOROverseer.HostingWindow);
                this.ZENMEDOROverseer.HostingWindow.Cursor = Cursors.Default;
            }

            // show the report
            if (hasData)
            {
                using (var previewForm = new ReportEngineReportViewerForm(this.ReportEngine))
                    previewForm.ShowDialog(this.ZENMEDOROverseer.HostingWindow);
            }
            else
            {
                MessageBox.Show(this.ZENMEDOROverseer.HostingWindow, "No data for the entered criteria found for this report.", "Preview Report", MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
        }
        /// <summary>
        /// Called when the pay estimate report has been requested from one of the job manager dock parent forms
        /// </summary>
        void JobManagerDockParentForm_PayEstimateReportRequested(Contract contract, int estimateID)
        {
            // populate report data on a worker thread so the UI doesn't lock up while calculating the summary
            bool hasData = false;
            using (LongProcessRunnerForm lpForm = new LongProcessRunnerForm(delegate()
            {
                // populate and generate the report
                hasData = ((JobManagerReportEngine)this.ReportEngine).GeneratePayEstimateReportData(contract, estimateID);
            }, "Generating report data..."))
            {
                // set long-running mode
                this.ZENMEDOROverseer.HostingWindow.Cursor = Cursors.WaitCursor;
                lpForm.ShowDialog(this.ZENMEDOROverseer.HostingWindow);
                this.ZENMEDOROverseer.HostingWindow.Cursor = Cursors.Default;
            }

            // show the report
            if (hasData)
            {
                using (var previewForm = new ReportEngineReportViewerForm(this.ReportEngine))
                    previewForm.ShowDialog(this.ZENMEDOROverseer.HostingWindow);
            }
            else
            {
                MessageBox.Show(this.ZENMEDOROverseer.HostingWindow, "No data for the entered criteria found for this report.", "Preview Report", MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
        }
        /// <summary>
        /// Called when the contract modification report has been requested from one of the job manager dock parent forms
        /// </summary>
        void JobManagerDockParentForm_ContractModReportRequested(Contract contract, int contModID)
        {
            // populate report data on a worker thread so the UI doesn't lock up while calculating the summary
            bool hasData = false;
            using (LongProcessRunnerForm lpForm = new LongProcessRunnerForm(delegate()
            {
                // populate and generate the report
                hasData = ((JobManagerReportEngine)this.ReportEngine).GenerateContractModReportData(contract, contModID);
            }, "Generating report data..."))
            {
                // set long-running mode
                this.ZENMEDOROverseer.HostingWindow.Cursor = Cursors.WaitCursor;
                lpForm.ShowDialog(this.ZENMEDOROverseer.HostingWindow);
                this.ZENMEDOROverseer.HostingWindow.Cursor = Cursors.Default;
            }

            // show the report
            if (hasData)
            {
                using (var previewForm = new ReportEngineReportViewerForm(this.ReportEngine))
                    previewForm.ShowDialog(this.ZENMEDOROverseer.HostingWindow);
            }
            else
            {
                MessageBox.Show(this.ZENMEDOROverseer.HostingWindow, "No data for the entered criteria found for this report.", "Preview Report", MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
        }
        /// <summary>
        /// Called by the reset dock layout menu item when clicked to reset the dock panel's settings
        /// </summary>
        private void _ResetDockPanelSettingsMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                // A reset is refused while any job window is open, so only windows opened later
                // read the cleared layout.
                if (_JobManagerForms != null && _JobManagerForms.Count > 0)
                {
                    MessageBox.Show("Unable to reset the layout while a Local Job window is currently open.", "Unable to Reset", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    return;
                }

                // Only an explicit No aborts. Closing the box any other way counts as Yes.
                if (MessageBox.Show(ZENMEDOROverseer.HostingWindow, "Reset Local Job Manager Dock Window Layout?", "Reset Layout?", MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation) == DialogResult.No)
                    return;

                // This is the same object as _Settings, reached through the Settings property.
                JobManagerSettings _settings = (JobManagerSettings)this.Settings;
                // The empty layout together with FormStateReset is what later
                // JobManagerDockParentForm instances see.
                _settings.JobManagerDockParentDockPanelStateXML = string.Empty;
                _settings.FormStateReset = true;
            }
            catch (Exception ex)
            {
                CommonUtils.DisplayException(ex, ZENMEDOROverseer.HostingWindow);
            }
        }
        #endregion

        #region Settings Event Handlers
        /// <summary>
        /// Called by _Settings.MostRecentContractsChanged to update the recent jobs menu items
        /// </summary>
        private void _Settings_MostRecentContractsChanged(object sender, EventArgs e)
        {
            try
            {
                // UpdateMRUMenu runs inside a settings event, so failures are only traced here and
                // never propagate back to whatever raised the change.
                UpdateMRUMenu();
            }
            catch (Exception ex)
            {
                Trace.WriteLine("Swallowed exception (" + ex.GetType().Name + ") Handling Settings.MostRecentContractsChanged event: " + ex.ToString(), typeof(JobManagerPlugin).Name);
            }
        }
        #endregion

        #region IDisposable Methods
        public override void Close()
        {
            // close them in reverse order since the collection is getting modified as each child form is closed
            for (int i = _JobManagerForms.Count - 1; i > -1; i--)
                _JobManagerForms[i].Close();
        }
        /// <summary>
        /// Called when Job Manager forms have been requested to be closed by the user
        /// </summary>
        /// <param name="e"></param>
        public override void CloseAllContracts(CancelEventArgs e)
        {
            // use ToList to make a copy of the forms collection, since the source forms collection will be modified when the form has actually closed
            foreach (Contract c in _JobManagerForms.Select(f => f.CurrentContract).ToList())
            {
                // The first cancelled close stops the loop. Forms closed before it stay closed,
                // and the caller sees e.Cancel set to true.
                this.CloseContract(c, e);

                if (e.Cancel)
                    return;
            }
        }
        /// <summary>
        /// Called to close the contract
        /// </summary>
        /// <param name="contract">The contract to close</param>
        /// <param name="e">The cancel event that will be set to true, if the close needs to be cancelled by the underlying form</param>
        public override void CloseContract(Contract contract, CancelEventArgs e)
        {
            CloseContract(contract.ID, e);
        }
        /// <summary>
        /// Called to close the contract
        /// </summary>
        /// <param name="contractID">ID of the contract to close</param>
        /// <param name="e">The cancel event that will be set to true, if the close needs to be cancelled by the underlying form</param>
        public override void CloseContract(int contractID, CancelEventArgs e)
        {
            // Iterate over a copy, because the list is changed both here and by
            // JobManagerDockParentForm_FormClosed as each form closes. List.Remove returns false
            // without throwing when the form has already been taken out, so removing it twice is
            // harmless.
            foreach (var pef in _JobManagerForms.Where(pef => { return pef.CurrentContract.ID == contractID; }).ToList())
            {
                // Mono ignores Close on a window that a modal dialog (Check In, Delete...) has disabled.
                pef.Enabled = true;
                pef.Close();

                // form is open still...prompt was cancelled, so return
                if (!pef.IsDisposed)
                {
                    e.Cancel = true;
                    return;
                }

                // form got closed, remove it from the list
                _JobManagerForms.Remove(pef);
            }
        }
        /// <summary>
        /// Releases the unmanaged resources used by the Plugin and optionally releases the managed resources.
        /// </summary>
        /// <param name="disposing">True to release both managed and unmanaged resources; false to release only unmanaged resources.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // if already disposed, return
                if (IsDisposed == true)
                    return;

                // Thread-safe swap of the lock object (if it is null, swap in a new lock object, if it isn't null, do nothing)
                System.Threading.Interlocked.CompareExchange(ref _DisposeLock, new object(), null);
                lock (_DisposeLock)
                {
                    // Mark disposing before any teardown so OnDisposing and later checks see it.
                    IsDisposing = true;

                    OnDisposing();

                    // Unhook MostRecentContract event
                    if (_Settings != null)
                    {
                        try
                        {
                            _Settings.MostRecentContractsChanged -= new System.EventHandler(_Settings_MostRecentContractsChanged);
                        }
                        catch (Exception ex)
                        {
                            Trace.WriteLine("Swallowed exception (" + ex.GetType().Name + ") unhooking settings MostRecentContractsChanged event handler: " + ex.ToString(), typeof(JobManagerPlugin).Name);
                        }
                    }

                    // Settings are dropped only after the handler has been detached above.
                    _Settings = null;
                }
            }

            // The base class is disposed on every call, including when disposing is false.
            base.Dispose(disposing);
        }
        #endregion
    }
}
