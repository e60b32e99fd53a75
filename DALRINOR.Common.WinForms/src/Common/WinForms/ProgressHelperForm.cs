/*
 * The window that ProgressHelper shows while long work runs: a borderless, top-most form with a
 * spinner carrying the main status text, a main progress bar, a sub-status label and a sub
 * progress bar. Each setter runs its change through DoOnUIThread and swallows any exception it
 * raises. Text-only setters keep the current bar value, and percent-only setters keep the current
 * text. Both forward to the matching (label, percent) overload, which is the only place the bars
 * and label change. Passing NO_PROGRESS hides a bar. Hiding the main bar also hides the sub bar
 * and its label.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using DALRINOR.Common.Extensions;
using DALRINOR.WinForms.Controls;
using DALRINOR.WinForms.Controls.Properties;

namespace DALRINOR.Common.WinForms
{
    /// <summary>
    /// Only instantiate me by using ProgressHelper
    /// </summary>
    internal class ProgressHelperForm : DALRINORBaseForm
    {
        /// <summary>
        /// Vertical position applied in the Load handler; when it is still NO_PROGRESS (-1), Load
        /// moves the form to desktop location (0, 0) instead.
        /// </summary>
        private int _DefaultTop = ProgressHelper.NO_PROGRESS;

        private IContainer components;
        private System.Windows.Forms.TableLayoutPanel _TableLayoutPanel;
        private GradientMagicPanel _GradientMagicPanel;
        private ProgressSpinnerControl _ProgressSpinnerControl;
        private ProgressBar _ProgressBar1;
        private ProgressBar _ProgressBar2;
        private Label _Progress2Label;

        #region ctor

        /// <summary>
        /// Builds the controls only; the public constructors chain here first so that the controls
        /// exist before any status is set.
        /// </summary>
        private ProgressHelperForm()
            : base()
        {
            this.InitializeComponent();
        }

        public ProgressHelperForm(string statusLabel)
            : this(statusLabel, ProgressHelper.NO_PROGRESS)
        {
        }

        /// <summary>
        /// An empty or null status leaves the designer placeholder text on the spinner, and
        /// MainStatus then returns that placeholder.
        /// </summary>
        public ProgressHelperForm(string statusLabel, int top)
            : this()
        {
            _ProgressSpinnerControl.Enabled = true;
            _DefaultTop = top;
            if (!String.IsNullOrEmpty(statusLabel))
            {
                this.SetMainStatus(statusLabel);
            }
        }

        #endregion

        /// <summary>
        /// The status label that describes the action represented by the main progress bar.
        /// </summary>
        internal string MainStatus
        {
            // Reads the spinner text as it stands, so it reflects the last SetMainStatus call that
            // has already run on the UI thread.
            get
            {
                return _ProgressSpinnerControl.Text;
            }
        }

        internal string SubStatus
        {
            get
            {
                return _Progress2Label.Text;
            }
        }

        #region Events

        /// <summary>
        /// Only Top is set from _DefaultTop; Left is positioned elsewhere, for example by
        /// ProgressHelper after Show when an owner form is given.
        /// </summary>
        private void ProgressHelperForm_Load(object sender, EventArgs e)
        {
            if (_DefaultTop != ProgressHelper.NO_PROGRESS)
            {
                this.Top = _DefaultTop;
            }
            else
            {
                this.SetDesktopLocation(0, 0);
            }

        }
        #endregion

        #region Internal Methods

        /// <summary>
        /// Hiding the main bar this way also hides the sub bar and the sub label (see the
        /// NO_PROGRESS branch below).
        /// </summary>
        public void HideMainProgress()
        {
            this.SetMainStatus(ProgressHelper.NO_PROGRESS);
        }

        public void HideSubProgress()
        {
            this.SetSubStatus(ProgressHelper.NO_PROGRESS);
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// This must be called by the secondary thread to update the main status and the progress bar's progress.
        /// </summary>
        public void SetMainStatus(string statusLabel)
        {
            // A hidden bar is forwarded as NO_PROGRESS, so changing only the text keeps a hidden
            // bar hidden; note that this path then also hides the sub bar and label.
            this.DoOnUIThread(() =>
            {
                try
                {
                    int percent = ProgressHelper.NO_PROGRESS;
                    if (_ProgressBar1.Visible)
                    {
                        percent = _ProgressBar1.Value;
                    }
                    SetMainStatus(statusLabel, percent);
                }
                catch (Exception)
                {
                    //Suppress this exception because if we are just trying to update the UI, that means we are not caring about the UI right now.
                }
            }, false);
        }

        /// <summary>
        /// This must be called by the secondary thread to update the main status and the progress bar's progress.
        /// </summary>
        public void SetMainStatus(int progressPercent)
        {
            // The current text is read on the calling thread before the update is queued.
            SetMainStatus(_ProgressSpinnerControl.Text, progressPercent);
        }

        /// <summary>
        /// This must be called by the secondary thread to update the main status and the progress bar's progress.
        /// </summary>
        public void SetMainStatus(string statusLabel, int progressPercent)
        {
            this.DoOnUIThread(() =>
            {
                try
                {
                    _ProgressSpinnerControl.Text = statusLabel;
                    // The main NO_PROGRESS case clears both bars and the sub label together.
                    if (progressPercent == ProgressHelper.NO_PROGRESS)
                    {
                        _ProgressBar1.Value = 0;
                        _ProgressBar1.Visible = false;
                        _ProgressBar2.Visible = false;
                        _Progress2Label.Visible = false;
                    }
                    else if ((progressPercent >= 0) && (progressPercent <= 100) && (progressPercent != _ProgressBar1.Value))
                    {
                        // The bar is set one past the target and then stepped back, for example 40
                        // becomes 41 and then 40. Maximum is 101, so 100 + 1 still fits. With
                        // visual styles a decrease is drawn at once while an increase animates.
                        // Values outside 0 to 100 (other than NO_PROGRESS), or equal to the
                        // current value, leave the bar untouched.
                        _ProgressBar1.Value = progressPercent + 1;
                        _ProgressBar1.Value = _ProgressBar1.Value - 1;
                        _ProgressBar1.Visible = true;
                    }
                    // Repaints right away so the change shows even while the UI thread is busy.
                    this.Refresh();
                }
                catch (Exception)
                {
                    //Suppress this exception because if we are just trying to update the UI, that means we are not caring about the UI right now.
                }
            }, false);
        }


        /// <summary>
        /// This must be called by the secondary thread to update the sub status and the sub progress bar's progress.
        /// </summary>
        public void SetSubStatus(string statusLabel)
        {
            this.DoOnUIThread(() =>
            {
                try
                {
                    int percent = ProgressHelper.NO_PROGRESS;
                    // Same rule as the main text-only setter: a hidden sub bar stays hidden.
                    if (_ProgressBar2.Visible)
                    {
                        percent = _ProgressBar2.Value;
                    }
                    SetSubStatus(statusLabel, percent);
                }
                catch (Exception)
                {
                    //Suppress this exception because if we are just trying to update the UI, that means we are not caring about the UI right now.
                }
            }, false);
        }

        /// <summary>
        /// This must be called by the secondary thread to update the sub status and the sub progress bar's progress.
        /// </summary>
        public void SetSubStatus(int progressPercent)
        {
            SetSubStatus(_Progress2Label.Text, progressPercent);
        }

        /// <summary>
        /// This must be called by the secondary thread to update the sub status and the sub progress bar's progress.
        /// </summary>
        public void SetSubStatus(string statusLabel, int progressPercent)
        {
            this.DoOnUIThread(() =>
            {
                try
                {
                    _Progress2Label.Text = statusLabel;
                    // Unlike the main bar, this hides only the sub bar and its label.
                    if (progressPercent == ProgressHelper.NO_PROGRESS)
                    {
                        _ProgressBar2.Value = 0;
                        _ProgressBar2.Visible = false;
                        _Progress2Label.Visible = false;
                    }
                    else
                    {
                        if ((progressPercent >= 0) && (progressPercent <= 100) && (progressPercent != _ProgressBar2.Value))
                        {
                            _ProgressBar2.Value = progressPercent + 1;
                            _ProgressBar2.Value = _ProgressBar2.Value - 1;
                        }
                        // Any value other than NO_PROGRESS shows the sub bar and label, even an
                        // out-of-range value that did not change the bar.
                        _ProgressBar2.Visible = true;
                        _Progress2Label.Visible = true;
                    }
                    this.Refresh();
                }
                catch (Exception)
                {
                    //Suppress this exception because if we are just trying to update the UI, that means we are not caring about the UI right now.
                }
            }, false);
        }

        #endregion

        #region Designer-Generated Code

        /// <summary>
        /// The components container holds the spinner, which is created with it in
        /// InitializeComponent, so disposing it releases the spinner too.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Rows are spinner panel (0), main bar (1), sub label (2) and sub bar (3). Both bars get
        /// Maximum 101 for the step-back update. The form is top-most, borderless and shows the
        /// wait cursor, and Load is wired to ProgressHelperForm_Load here.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this._TableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this._GradientMagicPanel = new GradientMagicPanel();
            this._ProgressSpinnerControl = new ProgressSpinnerControl(this.components);
            this._ProgressBar1 = new System.Windows.Forms.ProgressBar();
            this._ProgressBar2 = new System.Windows.Forms.ProgressBar();
            this._Progress2Label = new System.Windows.Forms.Label();
            this._TableLayoutPanel.SuspendLayout();
            this._GradientMagicPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // _TableLayoutPanel
            // 
            this._TableLayoutPanel.AutoSize = true;
            this._TableLayoutPanel.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this._TableLayoutPanel.ColumnCount = 1;
            this._TableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this._TableLayoutPanel.Controls.Add(this._GradientMagicPanel, 0, 0);
            this._TableLayoutPanel.Controls.Add(this._ProgressBar1, 0, 1);
            this._TableLayoutPanel.Controls.Add(this._ProgressBar2, 0, 3);
            this._TableLayoutPanel.Controls.Add(this._Progress2Label, 0, 2);
            this._TableLayoutPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this._TableLayoutPanel.Location = new System.Drawing.Point(0, 0);
            this._TableLayoutPanel.Name = "_TableLayoutPanel";
            this._TableLayoutPanel.RowCount = 4;
            this._TableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this._TableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this._TableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this._TableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this._TableLayoutPanel.Size = new System.Drawing.Size(638, 357);
            this._TableLayoutPanel.TabIndex = 0;
            this._TableLayoutPanel.UseWaitCursor = true;
            // 
            // _GradientMagicPanel
            // 
            this._GradientMagicPanel.BorderColor = System.Drawing.Color.DarkGray;
            this._GradientMagicPanel.Controls.Add(this._ProgressSpinnerControl);
            this._GradientMagicPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this._GradientMagicPanel.GradientEndColor = System.Drawing.Color.Silver;
            this._GradientMagicPanel.GradientStartColor = System.Drawing.Color.White;
            this._GradientMagicPanel.Image = null;
            this._GradientMagicPanel.ImageLocation = new System.Drawing.Point(4, 4);
            this._GradientMagicPanel.Location = new System.Drawing.Point(3, 3);
            this._GradientMagicPanel.Name = "_GradientMagicPanel";
            this._GradientMagicPanel.Size = new System.Drawing.Size(632, 44);
            this._GradientMagicPanel.TabIndex = 0;
            this._GradientMagicPanel.UseWaitCursor = true;
            // 
            // _ProgressSpinnerControl
            // 
            this._ProgressSpinnerControl.AnimationSpeed = 25;
            this._ProgressSpinnerControl.BackColor = System.Drawing.Color.Transparent;
            this._ProgressSpinnerControl.CirclesColor = System.Drawing.Color.FromArgb(((int)(((byte)(100)))), ((int)(((byte)(149)))), ((int)(((byte)(237)))));
            this._ProgressSpinnerControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this._ProgressSpinnerControl.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._ProgressSpinnerControl.Location = new System.Drawing.Point(0, 0);
            this._ProgressSpinnerControl.Name = "_ProgressSpinnerControl";
            this._ProgressSpinnerControl.Size = new System.Drawing.Size(627, 39);
            this._ProgressSpinnerControl.TabIndex = 0;
            this._ProgressSpinnerControl.Text = "progressSpinnerControl1";
            this._ProgressSpinnerControl.UseWaitCursor = true;
            // 
            // _ProgressBar1
            // 
            this._ProgressBar1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this._ProgressBar1.Location = new System.Drawing.Point(3, 53);
            this._ProgressBar1.Maximum = 101;
            this._ProgressBar1.Name = "_ProgressBar1";
            this._ProgressBar1.Size = new System.Drawing.Size(632, 23);
            this._ProgressBar1.TabIndex = 1;
            this._ProgressBar1.UseWaitCursor = true;
            // 
            // _ProgressBar2
            // 
            this._ProgressBar2.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this._ProgressBar2.Location = new System.Drawing.Point(3, 218);
            this._ProgressBar2.Maximum = 101;
            this._ProgressBar2.Name = "_ProgressBar2";
            this._ProgressBar2.Size = new System.Drawing.Size(632, 23);
            this._ProgressBar2.TabIndex = 2;
            this._ProgressBar2.UseWaitCursor = true;
            // 
            // _Progress2Label
            // 
            this._Progress2Label.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this._Progress2Label.AutoSize = true;
            this._Progress2Label.Location = new System.Drawing.Point(3, 89);
            this._Progress2Label.Margin = new System.Windows.Forms.Padding(3, 10, 3, 0);
            this._Progress2Label.Name = "_Progress2Label";
            this._Progress2Label.Size = new System.Drawing.Size(632, 13);
            this._Progress2Label.TabIndex = 3;
            this._Progress2Label.Text = "_Progress2Label";
            this._Progress2Label.UseWaitCursor = true;
            // 
            // ProgressHelperForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = true;
            this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.ClientSize = new System.Drawing.Size(638, 357);
            this.ControlBox = false;
            this.Controls.Add(this._TableLayoutPanel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Icon = Resources.timeline_marker_icon;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ProgressHelperForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.TopMost = true;
            this.UseWaitCursor = true;
            this.Load += new System.EventHandler(this.ProgressHelperForm_Load);
            this._TableLayoutPanel.ResumeLayout(false);
            this._TableLayoutPanel.PerformLayout();
            this._GradientMagicPanel.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion

    }
}
