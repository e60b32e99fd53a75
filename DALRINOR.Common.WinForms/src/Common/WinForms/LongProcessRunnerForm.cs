using System;
using System.ComponentModel;
using System.Threading;
using System.Windows.Forms;
using DALRINOR.Common.Extensions;
using DALRINOR.WinForms.Controls;
using DALRINOR.WinForms.Controls.Properties;

namespace DALRINOR.Common.WinForms
{
    /// <summary>
    /// Modal dialog that runs a piece of work on a background thread while it shows a status
    /// caption and a spinning progress bar. The work starts when the dialog is shown, and the
    /// dialog closes itself when the work ends, so ShowDialog returns only after it has finished.
    /// An exception that escapes the work is displayed over this dialog and does not reach the
    /// caller; callers learn the outcome from their own state, set inside the work.
    /// </summary>
    public class LongProcessRunnerForm : DALRINORBaseForm
    {
        private readonly ThreadStart _Work;
        private Thread _WorkerThread;
        private bool _WorkDone;

        private IContainer components;
        protected TableLayoutPanel _TableLayoutPanel;
        protected GradientMagicPanel _GradientMagicPanel;
        protected ProgressSpinnerControl _ProgressSpinnerControl;
        protected ProgressBar _ProgressBar;

        #region ctor

        protected LongProcessRunnerForm()
            : base()
        {
            this.InitializeComponent();
        }

        /// <exception cref="ArgumentNullException">Thrown when work is null.</exception>
        public LongProcessRunnerForm(ThreadStart work, string status)
            : this()
        {
            if (work == null)
            {
                throw new ArgumentNullException(nameof(work));
            }
            _Work = work;
            // A null or empty caption leaves the spinner's default text in place.
            if (!String.IsNullOrEmpty(status))
            {
                _ProgressSpinnerControl.Text = status;
            }
        }

        #endregion

        /// <summary>
        /// True once the work has returned or thrown.
        /// </summary>
        public bool WorkDone
        {
            get { return _WorkDone; }
        }

        #region Events

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            _WorkerThread = new Thread(RunWork);
            _WorkerThread.IsBackground = true;
            _WorkerThread.Name = GetType().Name;
            _WorkerThread.Start();
        }

        /// <summary>
        /// The user cannot close the dialog while the work is still running.
        /// </summary>
        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            if (!_WorkDone && e.CloseReason == CloseReason.UserClosing)
            {
                e.Cancel = true;
            }
            base.OnFormClosing(e);
        }

        #endregion

        private void RunWork()
        {
            try
            {
                _Work();
            }
            catch (Exception ex)
            {
                // Shown synchronously so the dialog stays open behind the message.
                this.DoOnUIThread(() => Utils.CommonUtils.DisplayException(ex, this), true);
            }
            finally
            {
                _WorkDone = true;
                this.DoOnUIThread(() =>
                {
                    this.DialogResult = DialogResult.OK;
                    this.Close();
                });
            }
        }

        #region Designer-Generated Code

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this._TableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this._GradientMagicPanel = new GradientMagicPanel();
            this._ProgressSpinnerControl = new ProgressSpinnerControl(this.components);
            this._ProgressBar = new System.Windows.Forms.ProgressBar();
            this._TableLayoutPanel.SuspendLayout();
            this._GradientMagicPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // _TableLayoutPanel
            // 
            this._TableLayoutPanel.ColumnCount = 1;
            this._TableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this._TableLayoutPanel.Controls.Add(this._GradientMagicPanel, 0, 0);
            this._TableLayoutPanel.Controls.Add(this._ProgressBar, 0, 1);
            this._TableLayoutPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this._TableLayoutPanel.Location = new System.Drawing.Point(0, 0);
            this._TableLayoutPanel.Name = "_TableLayoutPanel";
            this._TableLayoutPanel.RowCount = 2;
            this._TableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 50F));
            this._TableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 29F));
            this._TableLayoutPanel.Size = new System.Drawing.Size(420, 82);
            this._TableLayoutPanel.TabIndex = 0;
            // 
            // _GradientMagicPanel
            // 
            this._GradientMagicPanel.BorderColor = System.Drawing.Color.DarkGray;
            this._GradientMagicPanel.Controls.Add(this._ProgressSpinnerControl);
            this._GradientMagicPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this._GradientMagicPanel.GradientEndColor = System.Drawing.Color.Silver;
            this._GradientMagicPanel.GradientStartColor = System.Drawing.Color.White;
            this._GradientMagicPanel.Name = "_GradientMagicPanel";
            this._GradientMagicPanel.TabIndex = 0;
            // 
            // _ProgressSpinnerControl
            // 
            this._ProgressSpinnerControl.BackColor = System.Drawing.Color.Transparent;
            this._ProgressSpinnerControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this._ProgressSpinnerControl.Name = "_ProgressSpinnerControl";
            this._ProgressSpinnerControl.TabIndex = 0;
            // 
            // _ProgressBar
            // 
            this._ProgressBar.Dock = System.Windows.Forms.DockStyle.Fill;
            this._ProgressBar.Name = "_ProgressBar";
            this._ProgressBar.Style = System.Windows.Forms.ProgressBarStyle.Marquee;
            this._ProgressBar.TabIndex = 1;
            // 
            // LongProcessRunnerForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(420, 82);
            this.ControlBox = false;
            this.Controls.Add(this._TableLayoutPanel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = Resources.timeline_marker_icon;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "LongProcessRunnerForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Please wait...";
            this.UseWaitCursor = true;
            this._TableLayoutPanel.ResumeLayout(false);
            this._GradientMagicPanel.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion
    }
}
