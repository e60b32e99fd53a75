using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using DALRINOR.Common.Extensions.PCL;
using DALRINOR.Common.Utils;
using VELVATEC.ZENMEDOR.Core;
using WeifenLuo.WinFormsUI.Docking;

namespace VELVATEC.ZENMEDOR
{
    /// <summary>
    /// The task pad docked beside the plugins (Tools / Show Common Tasks Window; shown by default on a first start):
    /// the common tasks the loaded plugins offer (PluginManager.GenerateCommonTasks), one group per CommonTaskType,
    /// each task a link that runs the plugin's handler. MainForm restores it from a saved dock layout by its type name.
    /// </summary>
    internal class CommonTasksForm : DockContent
    {
        #region Private Locals

        private FlowLayoutPanel _TasksPanel;
        private ToolTip _ToolTip;

        #endregion

        public CommonTasksForm()
        {
            this.InitializeComponent();
        }

        private void InitializeComponent()
        {
            this._TasksPanel = new FlowLayoutPanel();
            this._ToolTip = new ToolTip();
            this.SuspendLayout();
            // 
            // _TasksPanel
            // 
            this._TasksPanel.Dock = DockStyle.Fill;
            this._TasksPanel.FlowDirection = FlowDirection.TopDown;
            this._TasksPanel.WrapContents = false;
            this._TasksPanel.AutoScroll = true;
            this._TasksPanel.BackColor = SystemColors.Window;
            this._TasksPanel.Padding = new Padding(6);
            this._TasksPanel.Name = "_TasksPanel";
            // 
            // CommonTasksForm
            // 
            this.ClientSize = new Size(220, 500);
            this.Controls.Add(this._TasksPanel);
            this.DockAreas = DockAreas.Float | DockAreas.DockLeft | DockAreas.DockRight;
            this.ShowHint = DockState.DockLeft;
            this.Icon = Properties.Resources.task_icon;
            this.Name = "CommonTasksForm";
            this.Text = "Common Tasks";
            this.Load += new EventHandler(this.CommonTasksForm_Load);
            this.ResumeLayout(false);
        }

        private void CommonTasksForm_Load(object sender, EventArgs e)
        {
            try
            {
                this.LoadTasks();
            }
            catch (Exception exc)
            {
                exc.DisplayException(this);
            }
        }

        /// <summary>
        /// The plugins' tasks, grouped by task type in the enum's order.
        /// </summary>
        private void LoadTasks()
        {
            // The SortedDictionary orders groups by the enum's values, whatever order the plugins
            // return them in.
            var tasksByType = new SortedDictionary<CommonTaskType, List<CommonTask>>(Utils.Plugins.GenerateCommonTasks());

            this._TasksPanel.SuspendLayout();
            this._TasksPanel.Controls.Clear();
            foreach (var pair in tasksByType)
            {
                var groupLabel = new Label() { Text = pair.Key.Description(typeof(CommonTaskType)), AutoSize = true, Font = new Font(this.Font, FontStyle.Bold), Margin = new Padding(0, 8, 0, 2) };
                this._TasksPanel.Controls.Add(groupLabel);
                foreach (CommonTask task in pair.Value)
                {
                    this._TasksPanel.Controls.Add(this.CreateTaskLink(task));
                }
            }
            // A single layout pass after all the labels and links are added.
            this._TasksPanel.ResumeLayout(true);
        }

        private Control CreateTaskLink(CommonTask task)
        {
            var link = new LinkLabel() { Text = task.Text, AutoSize = true, Margin = new Padding(12, 2, 0, 2) };
            // One ToolTip serves all the links; it is released in Dispose.
            this._ToolTip.SetToolTip(link, task.ToolTip);
            link.LinkClicked += (s, ea) =>
            {
                try
                {
                    // An error in a plugin's handler is shown here instead of leaving the click
                    // event.
                    task.Click(this, EventArgs.Empty);
                }
                catch (Exception exc)
                {
                    exc.DisplayException(this);
                }
            };
            return link;
        }

        protected override void Dispose(bool disposing)
        {
            // The ToolTip is not a child control, so the base Dispose does not release it. Nulling
            // it keeps a second Dispose from releasing it again.
            if (disposing && this._ToolTip != null)
            {
                this._ToolTip.Dispose();
                this._ToolTip = null;
            }
            base.Dispose(disposing);
        }
    }
}
