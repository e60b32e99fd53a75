/*
 * Modal dialog that sets a new password on a ZENMEDORUserInfo and can ask for the current one
 * first. ChangePassword builds the form, shows it, and reports whether the stored password value
 * changed. The OK handler trims the inputs and runs a fixed chain of checks. At the first failure
 * it warns and focuses a box; if all pass it stores the hashed new password and saves the user.
 * The caller's user object is changed in place.
 */
using System;
using System.Windows.Forms;

using DALRINOR.Common.Utils;
using DALRINOR.Common.PCL.Security;

namespace VELVATEC.ZENMEDOR.Core
{
    public partial class UserPasswordChangeForm : ZENMEDORBaseForm
    {
        /// <summary>
        /// User whose Password field, a hash from Security.CreateHashString over user name and
        /// password, is checked and replaced.
        /// </summary>
        private ZENMEDORUserInfo _userInfo;

        /// <summary>
        /// When false, the current-password box is hidden and both current-password checks in the
        /// OK handler are skipped.
        /// </summary>
        private bool _RequireCurrentPassword;

        public static bool ChangePassword(ZENMEDORUserInfo userInfo)
        {
            return ChangePassword(userInfo, false);
        }
        public static bool ChangePassword(ZENMEDORUserInfo userInfo, bool requireCurrentPassword)
        {
            if (userInfo == null)
            {
                throw new ArgumentNullException("userInfo");
            }
            // Captured before the dialog runs, since the form writes the new hash into this same
            // userInfo object.
            string currentPassword = userInfo.Password;
            UserPasswordChangeForm form = new UserPasswordChangeForm(userInfo, requireCurrentPassword);
            if (form.ShowDialog() == DialogResult.Cancel)
            {
                return false;
            }
            // Any result other than Cancel is judged by whether the stored value changed, compared
            // ignoring case.
            return !currentPassword.Equals(userInfo.Password, StringComparison.OrdinalIgnoreCase);
        }
        public UserPasswordChangeForm(ZENMEDORUserInfo userInfo, bool requireCurrentPassword) : this()
        {
            if (userInfo == null)
            {
                throw new ArgumentNullException("userInfo");
            }
            _userInfo = userInfo;
            if (!requireCurrentPassword)
            {
                _LabelCurrentPassword.Visible = false;
                _CurrentPasswordTextBox.Visible = false;
            }
            _RequireCurrentPassword = requireCurrentPassword;
        }
        public UserPasswordChangeForm(ZENMEDORUserInfo userInfo) : this(userInfo, false)
        {
        }
        private UserPasswordChangeForm()
        {
            InitializeComponent();

            Icon = Properties.Resources.user_edit_icon;
        }

        private void _CancelButton_Click(object sender, System.EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }
        private void _OKButton_Click(object sender, EventArgs e)
        {
            try
            {
                // All three inputs are trimmed, so surrounding spaces never reach the hash: "
                // secret " is stored as the hash of "secret".
                string currentPassword = _CurrentPasswordTextBox.Text.Trim();
                string password = _NewPasswordTextBox.Text.Trim();
                string passwordConfirm = _PasswordConfirmTextBox.Text.Trim();

                if (_RequireCurrentPassword && (currentPassword.Length == 0))
                {
                    MessageBox.Show(this, "Current Password is required.", "Change Password", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    _CurrentPasswordTextBox.Focus();

                    return;
                }
                if (password.Length == 0)
                {
                    MessageBox.Show(this, "New Password is required.", "Change Password", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    _NewPasswordTextBox.Focus();

                    return;
                }
                if (passwordConfirm.Length == 0)
                {
                    MessageBox.Show(this, "Password Confirm is required.", "Change Password", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    _PasswordConfirmTextBox.Focus();

                    return;
                }
                // The match ignores case, so "Secret1" and "secret1" pass, while the hash is then
                // built from the new-password box alone.
                if (!password.Equals(passwordConfirm, StringComparison.OrdinalIgnoreCase))
                {
                    MessageBox.Show(this, "Password and Password Confirm do not match.", "Change Password", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    _PasswordConfirmTextBox.Focus();

                    return;
                }
                // Hashing the new password the same way as the stored value catches reuse of the
                // current password without knowing its plain text.
                if (Security.CreateHashString(_userInfo.UserName, password).Equals(_userInfo.Password, StringComparison.OrdinalIgnoreCase))
                {
                    MessageBox.Show(this, "Password must be different from the current password.", "Change Password", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    _NewPasswordTextBox.Focus();

                    return;
                }
                if (password.Equals(_userInfo.UserName, StringComparison.OrdinalIgnoreCase))
                {
                    MessageBox.Show(this, "Password must be different from your User ID..", "Change Password", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    _NewPasswordTextBox.Focus();

                    return;
                }
                // Checked after the new-password rules, so a wrong current password is reported
                // only once the new one is otherwise acceptable.
                if (_RequireCurrentPassword && !Security.CreateHashString(_userInfo.UserName, currentPassword).Equals(_userInfo.Password, StringComparison.OrdinalIgnoreCase))
                {
                    MessageBox.Show(this, "Incorrect Current Password entered.", "Change Password", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    _CurrentPasswordTextBox.Focus();

                    return;
                }

                string errorMessage;
                // The final rule set comes from the user object, and its message is shown as
                // given.
                if (!_userInfo.ValidateNewCredential(_userInfo.UserName, password, out errorMessage))
                {
                    MessageBox.Show(this, errorMessage, "Change Password", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    _CurrentPasswordTextBox.Focus();

                    return;
                }

                // Controls are disabled while the hash is stored and saved. The finally block
                // re-enables them on every exit: early validation returns, a successful close, and
                // an exception.
                ToggleFormControls(false);

                _userInfo.Password = Security.CreateHashString(_userInfo.UserName, password);
                _userInfo.Save();

                DialogResult = DialogResult.OK;
                Close();
            }
            catch (Exception ex)
            {
                // A failure in hashing or Save is reported, and the dialog stays open with no
                // result set.
                CommonUtils.DisplayException(ex, this);
            }
            finally
            {
                ToggleFormControls(true);
            }
        }
        /// <summary>
        /// Shared Enter handler for all three password boxes; it selects the existing text so
        /// typing replaces it.
        /// </summary>
        private void _PasswordTextBoxes_Enter(object sender, EventArgs e)
        {
            TextBox textBox = sender as TextBox;
            if (textBox == null)
            {
                return;
            }
            textBox.SelectAll();
        }

        private void ToggleFormControls(bool enabled)
        {
            _CurrentPasswordTextBox.Enabled = enabled;
            _NewPasswordTextBox.Enabled = enabled;
            _PasswordConfirmTextBox.Enabled = enabled;

            _OKButton.Enabled = enabled;
            _CancelButton.Enabled = enabled;
        }
    }
}
