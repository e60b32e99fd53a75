/*
 * Pairs a user ID box with a masked password box and reports changes in two ways: a named event
 * (UsernameChanged or PasswordChanged) and PropertyChanged with the property name. Text the user
 * types is reported when a box raises Validated, that is after focus leaves it. Assignments
 * through Username or Password report at once, and only when the text differs.
 */
using System;
using System.ComponentModel;
using DALRINOR.Common.PCL;
using System.Security;
using System.Diagnostics;

namespace DALRINOR.WinForms.Controls
{
    public partial class CredentialsControl : System.Windows.Forms.UserControl, INotifyPropertyChanged
    {
        public const string CATEGORY = "Credentials Control";




        //////////////////////////////////////////////////////////////////////
        #region Events...

        #region :: Password Changed
        [Category(CredentialsControl.CATEGORY)]
        public event EventHandler PasswordChanged;
        /// <summary>
        /// Called both from the password box's Validated handler and from the Password setter. The
        /// named event fires before PropertyChanged.
        /// </summary>
        void OnPasswordChanged()
        {
            this.OnEventHandlerEvent(PasswordChanged);
            this.OnPropertyChanged("Password");
        }
        #endregion :: Password Changed


        #region :: Username Changed
        [Category(CredentialsControl.CATEGORY)]
        public event EventHandler UsernameChanged;
        void OnUsernameChanged()
        {
            this.OnEventHandlerEvent(UsernameChanged);
            this.OnPropertyChanged("Username");
        }
        #endregion :: Username Changed


        /// <summary>
        /// Calls each subscriber of the given delegate in turn, with this control as sender. A null
        /// delegate means there are no subscribers, so it returns at once.
        /// </summary>
        void OnEventHandlerEvent(EventHandler handlers)
        {
            if (handlers == null)
            {
                return;
            }

            foreach(EventHandler handler in handlers.GetInvocationList())
            {
                handler(this, EventArgs.Empty);
            }
        }

        #endregion Events...
        //////////////////////////////////////////////////////////////////////




        //////////////////////////////////////////////////////////////////////
        #region Constructor...
        public CredentialsControl()
        {
            InitializeComponent();

            // Validated fires each time focus leaves a box after validation, so these handlers
            // report even when the text did not change.
            _UserIDTextBox.Validated +=
                delegate(object sender, EventArgs e)
                    {
                        this.OnUsernameChanged();
                    };

            _PasswordTextBox.Validated +=
                delegate(object sender, EventArgs e)
                    {
                        this.OnPasswordChanged();
                    };
        }
        #endregion Constructor...
        //////////////////////////////////////////////////////////////////////



        [Category("Appearance"), Description("The password")]
        [DefaultValue("")]
        public string Password
        {
            [DebuggerStepThrough]
            get { return _PasswordTextBox.Text; }
            [DebuggerStepThrough]
            set
            {
                // Comparing with the box's current text avoids raising events when the same
                // password is assigned again.
                if (_PasswordTextBox.Text != value)
                {
                    _PasswordTextBox.Text = value;
                    this.OnPasswordChanged();
                }
            }
        }

        /// <summary>
        /// The Password TextBox
        /// </summary>
        [Category("Design"), Description("The Password TextBox control")]
        public System.Windows.Forms.TextBox PasswordTextBox
        {
            [DebuggerStepThrough]
            get { return _PasswordTextBox; }
        }

        [Category("Appearance"), Description("The username")]
        [DefaultValue("")]
        public string Username
        {
            [DebuggerStepThrough]
            get { return _UserIDTextBox.Text; }
            [DebuggerStepThrough]
            set
            {
                // Same guard as Password: only a different value updates the box and raises
                // events.
                if (_UserIDTextBox.Text != value)
                {
                    _UserIDTextBox.Text = value;
                    this.OnUsernameChanged();
                }
            }
        }

        /// <summary>
        /// The Username TextBox
        /// </summary>
        [Category("Design"), Description("The Username TextBox control")]
        public System.Windows.Forms.TextBox UsernameTextBox
        {
            [DebuggerStepThrough]
            get { return _UserIDTextBox; }
        }

        protected override void OnFontChanged(EventArgs e)
        {
            base.OnFontChanged(e);
            // Hands this control and its new font to Utilities.SetFontForAllControls after the
            // base handler has run.
            Utilities.SetFontForAllControls(this, Font);
        }

        public void SetFocusToPassword()
        {
            // Moves input focus to the password box. The bool that Focus returns is ignored here.
            _PasswordTextBox.Focus();
        }

        /// <summary>
        /// NonSerialized on the event's backing field keeps subscribers out of any serialization of
        /// this control.
        /// </summary>
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged(string propertyName)
        {
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

    }
}
