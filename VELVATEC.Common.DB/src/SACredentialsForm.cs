/*
 * Shows a modal dialog that asks for a database username and password and returns them through ref
 * parameters. Three of the static GetCredentials overloads fill in defaults and call the fourth.
 * That one builds, shows and disposes the form on the thread behind the given
 * SynchronizationContext, using a synchronous Send, so the caller waits until the dialog closes.
 * Username and Password pass straight through to the embedded credentials control, and the info
 * text is word-wrapped to the form width when it is set. OK closes the dialog only when a password
 * has been entered; the extra button closes it with OK without that check.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DALRINOR.Common.Extensions.PCL;
using DALRINOR.Common.Utils;
using DALRINOR.Common.WinForms;

namespace VELVATEC.Common.DB
{
    /// <summary>
    /// Modal Winforms Dialog to collect DB credentials from the user.
    /// </summary>
    public partial class SACredentialsForm : DALRINORBaseForm
    {
        #region Public Methods

        /// <summary>
        /// Uses an empty prompt and keeps the extra password button hidden.
        /// </summary>
        public static bool GetCredentials(ref string username, ref string password, System.Threading.SynchronizationContext context)
        {
            return GetCredentials(ref username, ref password, context, String.Empty, false);
        }

        public static bool GetCredentials(ref string username, ref string password, System.Threading.SynchronizationContext context, bool tryVELVATECPasswords)
        {
            return GetCredentials(ref username, ref password, context, String.Empty, tryVELVATECPasswords);
        }

        public static bool GetCredentials(ref string username, ref string password, System.Threading.SynchronizationContext context, string prompt)
        {
            return GetCredentials(ref username, ref password, context, prompt, false);
        }

        /// <summary>
        /// On OK, returns true with the entered values; on Cancel, sets both ref values to empty
        /// and returns false. The incoming password is never shown, because the dialog always
        /// starts with an empty one. Any other result or failure is rethrown wrapped in "Failed
        /// Fetching Credentials".
        /// </summary>
        public static bool GetCredentials(ref string username, ref string password, System.Threading.SynchronizationContext context, string prompt, bool tryVELVATECPasswords)
        {
            SACredentialsForm form = null;
            try
            {
                Application.UseWaitCursor = false;
                DialogResult dr = DialogResult.Cancel;
                // An anonymous method cannot capture ref parameters, so the username is copied
                // into a local first.
                string usernameCopy = username;
                System.Threading.SendOrPostCallback _DialogThreadCallback = new System.Threading.SendOrPostCallback(
                    delegate(object state)
                    {
                        form = new SACredentialsForm(usernameCopy, string.Empty, prompt);
                        form.Owner = Form.ActiveForm;
                        form.TopMost = true;
                        form._TryVELVATECPasswordsButton.Visible = tryVELVATECPasswords;
                        dr = form.ShowDialog();
                    }
                );
                // Send runs the callback synchronously, so dr and form have been set by the time
                // it returns; dr keeps its Cancel default if the callback never runs.
                context.Send(_DialogThreadCallback, null);
                if (dr == DialogResult.Cancel)
                {
                    username = String.Empty;
                    password = String.Empty;
                    return false;
                }
                else if (dr == DialogResult.OK)
                {
                    // The form is still undisposed at this point, so its control values can be
                    // read before the finally block disposes it.
                    username = form.Username;
                    password = form.Password;
                    return true;
                }
                else
                {
                    // This exception is caught by the catch below and wrapped a second time.
                    throw new Exception("Unknown DialogResult was returned from CredentialsForm: '" + dr.ToString() + "'");
                }
            }
            catch (Exception exc)
            {
                throw new Exception("Failed Fetching Credentials", exc);
            }
            finally
            {
                // form is still null here if the failure happened before the form was constructed.
                if (form != null) form.Dispose();
                form = null;
            }
        }

        #endregion Public Methods

        #region Private Members

        private System.ComponentModel.IContainer components = null;

        #endregion Private Members

        #region Public Constructors

        public SACredentialsForm()
        {
            InitializeComponent();
        }

        public SACredentialsForm(string defaultUsername, string defaultPassword)
            : this(defaultUsername, defaultPassword, string.Empty)
        {
        }

        /// <summary>
        /// Runs after InitializeComponent through this(), so the label and credentials control
        /// already exist when they are assigned.
        /// </summary>
        public SACredentialsForm(string defaultUsername, string defaultPassword, string infoLabel)
            : this()
        {
            this.Username = defaultUsername;
            this.Password = defaultPassword;
            this.InfoLabel = infoLabel;
        }

        #endregion Public Constructors

        #region Public Properties

        public string InfoLabel
        {
            [DebuggerStepThrough]
            get { return _InfoLabel.Text; }
            [DebuggerStepThrough]
            set
            {
                // The text is wrapped only when it differs from the current text, and the stored
                // text keeps its inserted line breaks. The label is hidden whenever the result is
                // empty.
                if (_InfoLabel.Text != value)
                {
                    value = InsertLineBreaks(value);
                    _InfoLabel.Text = value;
                    _InfoLabel.Visible = !String.IsNullOrEmpty(_InfoLabel.Text);
                }
            }
        }

        /// <summary>
        /// Greedy word wrap that splits on spaces and drops empty runs, measured with the label's
        /// font against the client width minus 10. For example, with a 200 limit, a line measuring
        /// 150 and a next word measuring 60, 150 + 60 = 210 &gt; 200, so the line is closed and the
        /// word starts a new one. Input with no words returns an empty string.
        /// </summary>
        private string InsertLineBreaks(string value)
        {
            string returnValue = string.Empty;
            // Reading Handle creates the label's window handle if it does not exist yet, so text
            // can be measured even before the form is shown.
            using (Graphics g = Graphics.FromHwnd(this._InfoLabel.Handle))
            {
                string[] split = value.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                Font f = this._InfoLabel.Font;
                int width = this.ClientRectangle.Width - 10;
                string line = string.Empty;
                float lineWidth = 0;
                foreach (string s in split)
                {
                    // lineWidth is zero only before the first word, so that word is taken without
                    // a width check. After a line break the new line is measured at the end of the
                    // loop.
                    if (lineWidth == 0)
                    {
                        line = s;
                    }
                    else
                    {
                        SizeF w2 = g.MeasureString(s, this._InfoLabel.Font);
                        if (lineWidth + w2.Width > width)
                        {
                            if (String.IsNullOrEmpty(returnValue))
                            {
                                returnValue = line;
                            }
                            else
                            {
                                returnValue = returnValue + System.Environment.NewLine + line;
                            }
                            line = s;
                        }
                        else
                        {
                            line = line + " " + s;
                        }
                    }
                    // The whole line is measured again instead of adding up word widths, so the
                    // spaces between words are counted.
                    SizeF w3 = g.MeasureString(line, f);
                    lineWidth = w3.Width;
                }
                if (String.IsNullOrEmpty(returnValue))
                {
                    returnValue = line;
                }
                else
                {
                    returnValue = returnValue + System.Environment.NewLine + line;
                }
            }
            return returnValue;
        }

        public string Password
        {
            [DebuggerStepThrough]
            get { return _CredentialsControl.Password; }
            [DebuggerStepThrough]
            set { _CredentialsControl.Password = value; }
        }

        public string Username
        {
            [DebuggerStepThrough]
            get { return _CredentialsControl.Username; }
            [DebuggerStepThrough]
            set { _CredentialsControl.Username = value; }
        }

        #endregion Public Properties

        #region Protected Methods

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion Protected Methods

        #region Private Methods

        /// <summary>
        /// A blank password shows a warning and leaves the dialog open. Exceptions are shown to the
        /// user rather than passed on.
        /// </summary>
        private void _OKButton_Click(object sender, EventArgs e)
        {
            try
            {
                if (this.Password.IsNullOrEmpty())
                {
                    MessageBox.Show(this, "Password can not be blank.", "Invalid Password:", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
                else
                {
                    this.DialogResult = DialogResult.OK;
                    this.Close();
                }
            }
            catch (Exception ex)
            {
                CommonUtils.DisplayException(ex, this);
            }
        }

        /// <summary>
        /// Centers on the screen only when ParentForm is null, then scales the button images.
        /// </summary>
        private void SACredentialsForm_Load(object sender, EventArgs e)
        {
            if (this.ParentForm == null)
            {
                this.CenterToScreen();
            }
            DALRINOR.WinForms.Controls.Utilities.ScaleFormControlImages(this);
        }

        private void SACredentialsForm_Shown(object sender, EventArgs e)
        {
            // Focus goes to the password field, since the username usually arrives prefilled.
            this._CredentialsControl.SetFocusToPassword();
        }

        private void _TryVELVATECPasswordsButton_Click(object sender, EventArgs e)
        {
            // Closes with OK but skips the blank-password check, so GetCredentials returns
            // whatever the control holds, which may be an empty password.
            this.DialogResult = DialogResult.OK;

            this.Close();
        }

        #endregion Private Methods
    }
}
