using System;
using System.Threading;
using System.Windows.Forms;
using DALRINOR.Common.Extensions;

namespace DALRINOR.Common.WinForms
{
    /// <summary>
    /// This class is used to let the user know that some extensive work is currently being done and that the program is not hung up.
    /// Within a using block, this class displays a status window with 2 progress bars.
    /// See ProgressHelperForm for the UI.
    /// </summary>
    /// <remarks>
    /// If ProgressHelper is nested within another ProgressHelper, any settings changes in the nested ProgressHelper affect all
    /// levels until the inner ProgressHelper is disposed.
    /// </remarks>
    public sealed class ProgressHelper : IDisposable, DALRINOR.Common.PCL.Gui.IProgressHelper
    {
        /// <summary>
        /// Setting PercentComplete to this, hides the relavent ProgressBar.
        /// </summary>
        /// <remarks>
        /// Both Main and Sub Progress Bar HIDE themselves when PercentComplete is setto NO_PROGRESS
        /// </remarks>
        public static readonly int NO_PROGRESS = -1;

        /// <summary>
        /// Counts live instances. The constructor increments it and Dispose decrements it, whether
        /// the instance is nested or not.
        /// </summary>
        private static int _NestLevel;

        /// <summary>
        /// One form is shared by every instance. The first, outermost instance creates it, and only
        /// that instance's Dispose closes it and sets it back to null.
        /// </summary>
        private static ProgressHelperForm _ProgressHelperForm;

        /// <summary>
        /// Must be captured before the form is created below. True means an outer instance owns the
        /// form, so this one only changes captions.
        /// </summary>
        private bool _IsNested;
        /// <summary>
        /// Same value as NO_PROGRESS, which the form treats as "no top given".
        /// </summary>
        private const int UNSPECIFIED_TOP = -1;
        [NonSerialized]
        private bool _Disposed;
        [NonSerialized]
        private bool _IsDisposing;
        [NonSerialized]
        private object _DisposeLock;
        [NonSerialized]
        private bool _OnDisposingRaised;

        #region public properties

        public static string CurrentMainStatus
        {
            get
            {
                string statusText = string.Empty;
                if (_ProgressHelperForm != null)
                {
                    statusText = _ProgressHelperForm.MainStatus;
                }
                return statusText;
            }
        }

        public static string CurrentSubStatus
        {
            get
            {
                string statusText = string.Empty;
                if (_ProgressHelperForm != null)
                {
                    statusText = _ProgressHelperForm.SubStatus;
                }
                return statusText;
            }
        }

        /// <summary>
        /// Is there a ProgressHelper defined with CURRENT SCOPE?
        /// </summary>
        /// <remarks>
        /// ProgressHelper.IsProgressHelperDefined is True only while within a using ProgressHelper block
        /// </remarks>
        public static bool IsProgressHelperDefined
        {
            [System.Diagnostics.DebuggerStepThrough]
            get
            {
                return _ProgressHelperForm != null;
            }
        }

        #endregion

        #region ctor

        /// <summary>
        /// With no form open this passes an empty caption, which the form skips. When nested, it
        /// keeps the current caption.
        /// </summary>
        public ProgressHelper() : this(CurrentMainStatus)
        {
        }

        public ProgressHelper(string statusLabel) : this(statusLabel, UNSPECIFIED_TOP)
        {
        }

        public ProgressHelper(string statusLabel, int top) : this(statusLabel, top, null)
        {
        }

        public ProgressHelper(string statusLabel, Form ownerForm) : this(statusLabel, UNSPECIFIED_TOP, ownerForm)
        {
        }

        public ProgressHelper(string statusLabel, int top, Form ownerForm)
        {
            _IsNested = (_ProgressHelperForm != null);
            _NestLevel++;
            #region Initialize the top variable
            if ((ownerForm == null) && (top == UNSPECIFIED_TOP))
            {
                // Half the maximized height, e.g. a height of 1040 gives a top of 520.
                top = SystemInformation.PrimaryMonitorMaximizedWindowSize.Height / 2;
            }
            else if ((ownerForm != null) && (top == UNSPECIFIED_TOP))
            {
                // A third of the way down the owner, e.g. owner Top 100 and Height 600 give 300.
                // An owner shorter than 3 pixels gives no offset, so the code falls back to half
                // the screen.
                top = (ownerForm.Height / 3);
                top = top + ownerForm.Top;
                if (top <= ownerForm.Top)
                {
                    top = SystemInformation.PrimaryMonitorMaximizedWindowSize.Height / 2;
                }
            }
            #endregion

            //We only need one of these per program, so if it already exists, we just reset the messages.
            if (_ProgressHelperForm == null)
            {
                // Only the first instance reaches this, so a nested instance's top and ownerForm
                // have no effect.
                _ProgressHelperForm = new ProgressHelperForm(statusLabel, top);
                #region Position Stuff
                if (ownerForm != null)
                {
                    // An owned form stays above its owner, so TopMost is dropped to avoid covering
                    // other applications.
                    ownerForm.AddOwnedForm(_ProgressHelperForm);
                    _ProgressHelperForm.TopMost = false;
                    if (top == UNSPECIFIED_TOP)
                    {
                        _ProgressHelperForm.StartPosition = FormStartPosition.CenterParent;
                    }
                    else
                    {
                        _ProgressHelperForm.StartPosition = FormStartPosition.Manual;
                    }
                }
                #endregion

                // Show is not modal, so the constructor returns and the caller's work runs while
                // the form is open. Refresh paints the form at once, since that work may keep the
                // message loop from running.
                _ProgressHelperForm.Show();
                if (ownerForm != null)
                {
                    // Done after Show so it overrides the start position, e.g. owner Left 100,
                    // Width 800 and form Width 644 give Left 178.
                    _ProgressHelperForm.Left = ownerForm.Left + ((ownerForm.Width - _ProgressHelperForm.Width) / 2);
                }
                _ProgressHelperForm.Refresh();
            }
            else
            {
                // Keeps the current bar value and replaces only the caption.
                SetMainStatus(statusLabel);
            }
        }
        #endregion

        #region public methods
        /// <returns>An IAsyncResult for access to the original FinishedCallback</returns>
        public IAsyncResult DoWork(ThreadStart worker, AsyncCallback finishedCallback)
        {
            if (finishedCallback == null)
            {
                // EndInvoke completes the delegate call. An exception thrown by worker is rethrown
                // here, on the thread running the callback.
                finishedCallback = (ar) => worker.EndInvoke(ar);
            }
            return worker.BeginInvoke(finishedCallback, null);
        }

        /// <summary>
        /// These calls need the shared form, so they fail once the outermost instance is disposed.
        /// </summary>
        public void HideMainProgress()
        {
            _ProgressHelperForm.HideMainProgress();
        }

        public void Hide()
        {
            // Nothing in this class sets Visible back to true, so the form stays hidden until it
            // is closed.
            _ProgressHelperForm.DoOnUIThread(() =>
            {
                try
                {
                    _ProgressHelperForm.Visible = false;
                }
                catch (Exception)
                {
                    //Suppress this exception because if we are just trying to suppress the UI display, that means we are not caring about the UI right now.
                }
            }, false);
        }

        public void HideSubProgress()
        {
            _ProgressHelperForm.HideSubProgress();
        }

        public void SetMainStatus(string statusLabel)
        {
            _ProgressHelperForm.SetMainStatus(statusLabel);
        }

        public void SetMainStatus(int progressPercent)
        {
            _ProgressHelperForm.SetMainStatus(progressPercent);
        }

        public void SetMainStatus(string statusLabel, int progressPercent)
        {
            _ProgressHelperForm.SetMainStatus(statusLabel, progressPercent);
        }

        public void SetSubStatus(string statusLabel)
        {
            _ProgressHelperForm.SetSubStatus(statusLabel);
        }

        public void SetSubStatus(int progressPercent)
        {
            _ProgressHelperForm.SetSubStatus(progressPercent);
        }

        public void SetSubStatus(string statusLabel, int progressPercent)
        {
            _ProgressHelperForm.SetSubStatus(statusLabel, progressPercent);
        }
        #endregion

        #region IDisposable Members

        [field: NonSerialized]
        public event EventHandler Disposed;
        [field: NonSerialized]
        public event EventHandler Disposing;

        [System.ComponentModel.Browsable(false)]
        public bool IsDisposed
        {
            get
            {
                return this._Disposed;
            }
        }

        [System.ComponentModel.Browsable(false)]
        public bool IsDisposing
        {
            [System.Diagnostics.DebuggerStepThrough]
            get
            {
                return this._IsDisposing;
            }
            [System.Diagnostics.DebuggerStepThrough]
            private set
            {
                this._IsDisposing = value;
            }
        }

        /// <summary>
        /// This disposes ProgressHelper and closes any progress helper forms
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        [System.Diagnostics.DebuggerStepThrough]
        void IDisposable.Dispose()
        {
            this.Dispose();
        }

        private void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Repeated Dispose calls return here.
                if (Equals(this._Disposed, true))
                {
                    return;
                }
                // Installs the lock object only if none exists, so concurrent callers all lock the
                // same one.
                Interlocked.CompareExchange(ref this._DisposeLock, new object(), null);
                lock (this._DisposeLock)
                {
                    this._IsDisposing = true;

                    this.OnDisposing();

                    // Captions set by a nested instance stay on the form after that instance is
                    // disposed.
                    if (!this._IsNested)
                    {
                        // Close is not passed through DoOnUIThread, so the outermost instance must
                        // be disposed on the thread that created the form. Setting the field to
                        // null lets the next constructor build a new form.
                        _ProgressHelperForm.Close();
                        _ProgressHelperForm.Dispose();
                        _ProgressHelperForm = null;
                    }
                    _NestLevel--;

                    // Set before Disposed is raised so handlers see IsDisposed as true.
                    this._Disposed = true;
                    this._IsDisposing = false;

                    this.OnDisposed();
                }
            }
        }

        private void OnDisposed()
        {
            if (this.Disposed != null)
            {
                this.Disposed(this, EventArgs.Empty);
            }
        }

        private void OnDisposing()
        {
            if (this._OnDisposingRaised) //protects against duplicate events being raised.
            {
                return;
            }
            if (this.Disposing != null)
            {
                this.Disposing(this, EventArgs.Empty);
            }
            this._OnDisposingRaised = true;
        }
        #endregion
    }
}
