using System;
using System.Diagnostics;
using System.Windows.Forms;
using WeifenLuo.WinFormsUI.Docking;

namespace VELVATEC.ZENMEDOR
{
    /// <summary>
    /// The debug console (Settings / Debug / View Console): shows every Trace line written while it is open.
    /// A TraceListener added to Trace.Listeners on creation writes into the text box; disposing the window removes it.
    /// </summary>
    internal class TraceForm : DockContent
    {
        #region Private Locals

        private TextBox _TraceTextBox;
        private TextBoxTraceListener _TraceListener;

        #endregion

        public TraceForm()
        {
            this.InitializeComponent();
            this._TraceListener = new TextBoxTraceListener(this._TraceTextBox);
            // Trace.Listeners is process-wide, so the listener stays registered, holding the text
            // box, until this window is disposed.
            Trace.Listeners.Add(this._TraceListener);
        }

        private void InitializeComponent()
        {
            this._TraceTextBox = new TextBox();
            this.SuspendLayout();
            // 
            // _TraceTextBox
            // 
            this._TraceTextBox.Dock = DockStyle.Fill;
            this._TraceTextBox.Multiline = true;
            this._TraceTextBox.ReadOnly = true;
            this._TraceTextBox.ScrollBars = ScrollBars.Both;
            this._TraceTextBox.WordWrap = false;
            this._TraceTextBox.Font = new System.Drawing.Font("Courier New", 8.25F);
            this._TraceTextBox.Name = "_TraceTextBox";
            // 
            // TraceForm
            // 
            this.ClientSize = new System.Drawing.Size(600, 250);
            this.Controls.Add(this._TraceTextBox);
            this.DockAreas = DockAreas.Float | DockAreas.DockBottom | DockAreas.DockTop | DockAreas.DockLeft | DockAreas.DockRight | DockAreas.Document;
            this.ShowHint = DockState.DockBottom;
            this.Icon = Properties.Resources.bug_icon;
            this.Name = "TraceForm";
            this.Text = "Console";
            this.ResumeLayout(false);
        }

        internal string TraceText { get { return this._TraceTextBox.Text; } }

        protected override void Dispose(bool disposing)
        {
            if (disposing && this._TraceListener != null)
            {
                // It is removed before being disposed, so no Trace write reaches a disposed
                // listener.
                Trace.Listeners.Remove(this._TraceListener);
                this._TraceListener.Dispose();
                this._TraceListener = null;
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Appends what Trace writes to a text box, on the text box's own thread.
        /// </summary>
        private sealed class TextBoxTraceListener : TraceListener
        {
            private readonly TextBox _TextBox;

            internal TextBoxTraceListener(TextBox textBox)
            {
                this._TextBox = textBox;
            }

            public override void Write(string message)
            {
                if (this._TextBox.IsDisposed) { return; }
                // The box is checked again here because it may be disposed between posting and
                // running.
                MethodInvoker append = () => { if (!this._TextBox.IsDisposed) { this._TextBox.AppendText(message); } };
                // Before the handle exists InvokeRequired is false, so the text is appended
                // directly.
                if (this._TextBox.IsHandleCreated && this._TextBox.InvokeRequired)
                {
                    // BeginInvoke does not block the writing thread while it waits for the UI
                    // thread.
                    this._TextBox.BeginInvoke(append);
                }
                else
                {
                    append();
                }
            }

            public override void WriteLine(string message)
            {
                // A line written at 12:04:05.123 reads "12:04:05.123 message". Write without Line
                // gets no time.
                this.Write(DateTime.Now.ToString("HH:mm:ss.fff") + " " + message + Environment.NewLine);
            }
        }
    }
}
