using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Serialization;

namespace DALRINOR.DockPanelSuite
{
    /// <summary>
    /// The saved placement of a form (its normal bounds and window state), kept in the user's
    /// settings. BindTo follows a form: once the form has been shown, every move, resize or
    /// maximize is recorded and PropertyChanged is raised, so the owner can save it. Apply puts
    /// the saved placement back on a form, typically in its Load handler; a state that was never
    /// recorded leaves the form as it is, and bounds that lie on no screen keep only their size.
    /// Serializable both ways settings are stored (binary and XML); the bound form is not saved.
    /// </summary>
    [Serializable]
    public class FormState : INotifyPropertyChanged, IDisposable
    {
        private Point _Location;
        private Size _Size;
        private FormWindowState _WindowState = FormWindowState.Normal;

        [NonSerialized]
        private Form _Form;
        [NonSerialized]
        private bool _Recording;

        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        public FormState()
        {
        }

        /// <summary>
        /// Takes the form's present placement and follows the form from now on.
        /// </summary>
        public FormState(Form form)
            : this()
        {
            if (form == null)
            {
                throw new ArgumentNullException(nameof(form));
            }
            Record(form);
            BindTo(form);
            // A form already on screen is followed at once; otherwise from its Shown event.
            _Recording = form.Visible;
        }

        #region Saved values

        /// <summary>
        /// Top-left corner of the form's normal (not maximized) bounds.
        /// </summary>
        public Point Location
        {
            get { return _Location; }
            set { SetField(ref _Location, value, nameof(Location)); }
        }

        /// <summary>
        /// Size of the form's normal (not maximized) bounds; empty until a placement is recorded.
        /// </summary>
        public Size Size
        {
            get { return _Size; }
            set { SetField(ref _Size, value, nameof(Size)); }
        }

        public FormWindowState WindowState
        {
            get { return _WindowState; }
            set { SetField(ref _WindowState, value, nameof(WindowState)); }
        }

        /// <summary>
        /// True once a placement has been recorded.
        /// </summary>
        [XmlIgnore]
        public bool HasState
        {
            get { return !_Size.IsEmpty; }
        }

        #endregion

        /// <summary>
        /// Follows form from now on (and stops following any form bound before). Recording starts
        /// when the form is shown, so the moves a form makes while it loads do not overwrite the
        /// saved placement before Apply reads it.
        /// </summary>
        public void BindTo(Form form)
        {
            if (form == null)
            {
                throw new ArgumentNullException(nameof(form));
            }
            Unbind();
            _Form = form;
            _Recording = false;
            _Form.Shown += Form_Shown;
            _Form.LocationChanged += Form_PlacementChanged;
            _Form.SizeChanged += Form_PlacementChanged;
            _Form.FormClosing += Form_FormClosing;
            _Form.Disposed += Form_Disposed;
        }

        /// <summary>
        /// Puts the saved placement on the bound form.
        /// </summary>
        public void Apply()
        {
            Apply(null);
        }

        /// <summary>
        /// Puts the saved placement on form, or on the bound form when form is null. Nothing
        /// happens when no placement was recorded yet or there is no form.
        /// </summary>
        public void Apply(Form form)
        {
            form = form ?? _Form;
            if (form == null || !HasState)
            {
                return;
            }

            bool recording = _Recording;
            _Recording = false;
            try
            {
                Rectangle bounds = new Rectangle(_Location, _Size);
                form.StartPosition = FormStartPosition.Manual;
                if (Screen.AllScreens.Any(screen => screen.WorkingArea.IntersectsWith(bounds)))
                {
                    form.WindowState = FormWindowState.Normal;
                    form.Bounds = bounds;
                }
                else
                {
                    form.Size = _Size;
                }
                // A form closed while minimized comes back in its normal state.
                form.WindowState = _WindowState == FormWindowState.Minimized ? FormWindowState.Normal : _WindowState;
            }
            finally
            {
                _Recording = recording;
            }
        }

        private void Record(Form form)
        {
            if (form.WindowState == FormWindowState.Minimized)
            {
                return;
            }
            Rectangle bounds = form.WindowState == FormWindowState.Normal ? form.Bounds : form.RestoreBounds;
            if (bounds.Size.IsEmpty)
            {
                return;
            }
            Location = bounds.Location;
            Size = bounds.Size;
            WindowState = form.WindowState;
        }

        private void Form_Shown(object sender, EventArgs e)
        {
            // A form disposed by an earlier Shown handler is unbound already: nothing to follow.
            if (_Form == null)
            {
                return;
            }
            _Recording = true;
            Record(_Form);
        }

        private void Form_PlacementChanged(object sender, EventArgs e)
        {
            if (_Recording)
            {
                Record(_Form);
            }
        }

        private void Form_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (_Recording)
            {
                Record(_Form);
            }
            _Recording = false;
        }

        private void Form_Disposed(object sender, EventArgs e)
        {
            Unbind();
        }

        private void Unbind()
        {
            if (_Form != null)
            {
                _Form.Shown -= Form_Shown;
                _Form.LocationChanged -= Form_PlacementChanged;
                _Form.SizeChanged -= Form_PlacementChanged;
                _Form.FormClosing -= Form_FormClosing;
                _Form.Disposed -= Form_Disposed;
                _Form = null;
            }
            _Recording = false;
        }

        private void SetField<T>(ref T field, T value, string propertyName)
        {
            if (!Equals(field, value))
            {
                field = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Stops following the bound form; the saved values stay.
        /// </summary>
        public void Dispose()
        {
            Unbind();
        }
    }
}
