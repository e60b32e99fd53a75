using System;
using System.Threading;
using System.Windows.Forms;
using DALRINOR.Common.Extensions;

namespace DALRINOR.Common.WinForms
{
    /// <summary>
    /// A LongProcessRunnerForm whose work reports as it goes: SetStatus starts a step in the step
    /// list, SetStatusComplete marks a step done, SetSubStatus names the item in hand and
    /// UpdateProgress moves the bar. Every member may be called from the worker thread.
    /// </summary>
    public class LongProcessStatusForm : LongProcessRunnerForm
    {
        private const string STEP_RUNNING = "...";
        private const string STEP_COMPLETE = "... Complete";

        private ListBox _StepsListBox;
        private Label _SubStatusLabel;

        /// <exception cref="ArgumentNullException">Thrown when work is null.</exception>
        public LongProcessStatusForm(ThreadStart work, string status)
            : base(work, status)
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Shows the step as the main caption and adds it to the step list as running.
        /// </summary>
        public void SetStatus(string status)
        {
            this.DoOnUIThread(() =>
            {
                _ProgressSpinnerControl.Text = status;
                _StepsListBox.Items.Add(status + STEP_RUNNING);
                _StepsListBox.TopIndex = _StepsListBox.Items.Count - 1;
            });
        }

        /// <summary>
        /// Marks the step complete in the step list; a step never started with SetStatus is added
        /// as complete.
        /// </summary>
        public void SetStatusComplete(string status)
        {
            this.DoOnUIThread(() =>
            {
                int index = _StepsListBox.Items.IndexOf(status + STEP_RUNNING);
                if (index >= 0)
                {
                    _StepsListBox.Items[index] = status + STEP_COMPLETE;
                }
                else
                {
                    _StepsListBox.Items.Add(status + STEP_COMPLETE);
                }
                _StepsListBox.TopIndex = _StepsListBox.Items.Count - 1;
            });
        }

        public void SetSubStatus(string subStatus)
        {
            this.DoOnUIThread(() =>
            {
                _SubStatusLabel.Text = subStatus;
            });
        }

        /// <summary>
        /// The first call turns the spinning bar into a percentage bar; values outside 0 to 100
        /// are clamped.
        /// </summary>
        public void UpdateProgress(int percent)
        {
            this.DoOnUIThread(() =>
            {
                _ProgressBar.Style = ProgressBarStyle.Continuous;
                _ProgressBar.Value = Math.Max(_ProgressBar.Minimum, Math.Min(_ProgressBar.Maximum, percent));
            });
        }

        private void InitializeComponent()
        {
            this._StepsListBox = new System.Windows.Forms.ListBox();
            this._SubStatusLabel = new System.Windows.Forms.Label();
            this._TableLayoutPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // _SubStatusLabel
            // 
            this._SubStatusLabel.AutoEllipsis = true;
            this._SubStatusLabel.Dock = System.Windows.Forms.DockStyle.Fill;
            this._SubStatusLabel.Name = "_SubStatusLabel";
            this._SubStatusLabel.TabIndex = 2;
            this._SubStatusLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // _StepsListBox
            // 
            this._StepsListBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this._StepsListBox.IntegralHeight = false;
            this._StepsListBox.Name = "_StepsListBox";
            this._StepsListBox.SelectionMode = System.Windows.Forms.SelectionMode.None;
            this._StepsListBox.TabIndex = 3;
            // 
            // _TableLayoutPanel
            // 
            this._TableLayoutPanel.RowCount = 4;
            this._TableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 24F));
            this._TableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this._TableLayoutPanel.Controls.Add(this._SubStatusLabel, 0, 2);
            this._TableLayoutPanel.Controls.Add(this._StepsListBox, 0, 3);
            // 
            // LongProcessStatusForm
            // 
            this.ClientSize = new System.Drawing.Size(420, 240);
            this.Name = "LongProcessStatusForm";
            this._TableLayoutPanel.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
