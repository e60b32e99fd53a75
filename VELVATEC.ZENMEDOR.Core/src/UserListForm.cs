/*
 * Shows the user list in a grid and lets the user add, edit, delete, reset passwords and search.
 * LoadUsers fetches the table through a modal progress dialog, wraps it in a DataView and binds
 * that view to the grid. The search handler filters the grid by setting the view's RowFilter. Add
 * and Edit open UserAddEditForm, then reload the list and reselect the row by ID. Delete and Reset
 * Password read the selected row's DataRowView directly. LoadUsers runs when the form is first
 * shown and again after each change.
 */
using System;
using System.Data;
using System.Windows.Forms;

using DALRINOR.WinForms.Controls;
using DALRINOR.Common.WinForms;
using DALRINOR.Common.PCL;
using DALRINOR.Common.Utils;
using DALRINOR.Common.Extensions.PCL;

namespace VELVATEC.ZENMEDOR.Core
{
    public partial class UserListForm : ZENMEDORBaseForm
    {
        /// <summary>
        /// Replaced on every successful LoadUsers and null before the first one; the search handler
        /// filters rows by changing its RowFilter.
        /// </summary>
        private DataView _UsersDataView;
        
        /// <summary>
        /// Constructor.
        /// </summary>
        public UserListForm()
        {
            InitializeComponent();

            // Only the designer columns, matched by DataPropertyName, are shown; without this,
            // every column of the loaded table, including Password, would be added to the grid.
            _UsersGrid.AutoGenerateColumns = false;

            Utilities.SetDataGridViewDefaults(_UsersGrid);
        }

        #region Event Handlers
        private void Form_Shown(object sender, EventArgs e)
        {
            try {
                // LoadUsers shows its progress dialog owned by this form, so the load starts only
                // once the form is on screen.
                LoadUsers();
            } catch (Exception exc) {
                exc.DisplayException(this);
            }
        }
        
        private void _AddButton_Click(object sender, EventArgs e)
        {
            try {
                // The new object goes to the dialog, and its ID is read afterwards to find the
                // added row in the reloaded grid.
                ZENMEDORUserInfo zenmedorUserInfo = new ZENMEDORUserInfo();
                using (UserAddEditForm uaef = new UserAddEditForm(zenmedorUserInfo)) {
                    if (uaef.ShowDialog(this) != DialogResult.OK) {
                        return;
                    }
                }
                LoadUsers();
                // FindRowIndex returns -1 when no row matches, which leaves the selection where
                // the reload put it.
                int rowIndex = _UsersGrid.FindRowIndex(_colID.Index, zenmedorUserInfo.ID.ToString());
                if (rowIndex > -1) {
                    // Cells[1] is the login name cell, because cell 0 holds the hidden ID column
                    // and a hidden cell cannot become current.
                    _UsersGrid.CurrentCell = _UsersGrid.Rows[rowIndex].Cells[1];
                    _UsersGrid.FirstDisplayedScrollingRowIndex = rowIndex;
                }
            } catch (Exception exc) {
                exc.DisplayException(this);
            }
        }

        private void _DeleteButton_Click(object sender, EventArgs e)
        {
            try {
                if (_UsersGrid.CurrentRow == null) {
                    return;
                }
                DataRowView drv = _UsersGrid.CurrentRow.DataBoundItem as DataRowView;
                if (drv == null) {
                    return;
                }
                // Builds the display name, e.g. login "jdoe" with first name "Jane" and last name
                // "Doe" gives "jdoe: Jane Doe", and with only the last name "Doe" gives "jdoe:
                // Doe".
                string userName = drv["UserName"].ToString();
                string firstName = drv["FirstName"].ToSafeString();
                string lastName = drv["LastName"].ToSafeString();
                if (!firstName.IsNullOrEmpty()) {
                    userName += ": " + firstName + " " + lastName;
                }
                else if (!lastName.IsNullOrEmpty()) {
                    userName += ": " + lastName;
                }

                // Button2 makes No the default, so pressing Enter does not delete.
                if (MessageBox.Show(this, "Delete User: " + userName + "?", "Delete User", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.No) {
                    return;
                }

                // A false result is reported as the user having contracts checked out; the list is
                // not reloaded in that case.
                if (ZENMEDORUserInfo.DeleteUser((int) drv["ID"]) == false) {
                    string s = "Unable to delete user [" + userName + "].\r\nUser has one or more contracts checked out.\r\n\r\nContracts checked out by [" + userName + "] will have to be Checked In via Project Estimator->Administrator Check-In menu before they can be deleted.";
                    MessageBox.Show(this, s, "Unable to delete user", MessageBoxButtons.OK, MessageBoxIcon.Stop);
                    return;
                }

                LoadUsers();
            } catch (Exception exc) {
                exc.DisplayException(this);
            }
        }
        
        private void _EditButton_Click(object sender, EventArgs e)
        {
            try {

                if (_UsersGrid.CurrentRow == null) {
                    return;
                }
                DataRowView drv = _UsersGrid.CurrentRow.DataBoundItem as DataRowView;
                if (drv == null) {
                    return;
                }
                // Rebuilds the user from the row's columns; a DBNull in ID or isPowerUser makes
                // the cast throw, and the catch below reports it.
                ZENMEDORUserInfo zenmedorUserInfo = new ZENMEDORUserInfo(
                     (int) drv["ID"],
                    drv["UserName"].ToSafeString(),
                    drv["Password"].ToSafeString(),
                    (bool) drv["isPowerUser"],
                    drv["FirstName"].ToSafeString(),
                    drv["LastName"].ToSafeString());

                using (UserAddEditForm uaef = new UserAddEditForm(zenmedorUserInfo)) {
                    if (uaef.ShowDialog(this) != DialogResult.OK) {
                        return;
                    }
                }
                LoadUsers();
                int rowIndex = _UsersGrid.FindRowIndex(_colID.Index, zenmedorUserInfo.ID.ToString());
                if (rowIndex > -1) {
                    _UsersGrid.CurrentCell = _UsersGrid.Rows[rowIndex].Cells[1];
                    _UsersGrid.FirstDisplayedScrollingRowIndex = rowIndex;
                }
                // The balloon tooltip appears next to the Edit button for 2000 ms.
                _toolTip.Show("User edit saved to the database.", _EditButton, 2000);
            } catch (Exception exc) {
                exc.DisplayException(this);
            }
        }

        private void _ResetPasswordButton_Click(object sender, EventArgs e)
        {
            try {
                if (_UsersGrid.CurrentRow == null) {
                    return;
                }
                DataRowView drv = _UsersGrid.CurrentRow.DataBoundItem as DataRowView;
                if (drv == null) {
                    return;
                }
                string userName = drv["UserName"].ToString();
                string firstName = drv["FirstName"].ToSafeString();
                string lastName = drv["LastName"].ToSafeString();
                if (!firstName.IsNullOrEmpty()) {
                    userName += ": " + firstName + " " + lastName;
                } else if (!lastName.IsNullOrEmpty()) {
                    userName += ": " + lastName;
                }

                // Unlike Delete, this prompt has no default button set, so Yes is the default.
                if (MessageBox.Show(this, string.Format("Reset Password for {0}?", userName), "Reset Password", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No) {
                    return;
                }

                ZENMEDORUserInfo zenmedorUserInfo = new ZENMEDORUserInfo(
                     (int) drv["ID"],
                    drv["UserName"].ToSafeString(),
                    drv["Password"].ToSafeString(),
                    (bool) drv["isPowerUser"],
                    drv["FirstName"].ToSafeString(),
                    drv["LastName"].ToSafeString());
                // The new password hash is made from the user name passed as both arguments, which
                // matches the message below saying that the password now equals the login name.
                zenmedorUserInfo.Password = DALRINOR.Common.PCL.Security.Security.CreateHashString(zenmedorUserInfo.UserName, zenmedorUserInfo.UserName);
                zenmedorUserInfo.Save();
                MessageBox.Show(this, string.Format("{0}'s password has been reset to '{0}'", zenmedorUserInfo.UserName), "Reset Password", MessageBoxButtons.OK, MessageBoxIcon.Information);
            } catch (Exception exc) {
                exc.DisplayException(this);
            }
        }

        /// <summary>
        /// Event generated when the Search textbox requests a search.
        /// </summary>
        private void _SearchTextBox_Search(object sender, EventArgs e)
        {
            try {
                // LoadUsers clears the search text inside a HushHelper scope on the grid, so this
                // search is skipped for that change.
                if (HushHelper.IsKeyHushed(_UsersGrid)) {
                    return;
                }
                string findString = _SearchTextBox.Text.Trim();
                if (findString.IsNullOrEmpty()) {
                    // Empty or all-space text removes the filter and shows every row.
                    _UsersDataView.RowFilter = string.Empty;
                }
                else {
                    // Doubles each single quote so the text stays inside the filter's string
                    // literal, e.g. O'Neil becomes O''Neil; the % wildcards then match the text
                    // anywhere in any of the three names.
                    findString = findString.Replace("'", "''");
                    _UsersDataView.RowFilter = string.Format("UserName LIKE '%{0}%' OR FirstName LIKE '%{0}%' or LastName LIKE '%{0}%'", findString);
                }
            } catch (Exception exc) {
                exc.DisplayException(this);
            }
        }
        #endregion

        private void LoadUsers()
        {
            // Set to true only inside the delegate, after ListUsers returns; if it throws, the
            // error is shown and the flag stays false.
            bool allGood = false;
            // Unbinds the grid while the view is being replaced.
            _UsersGrid.DataSource = null;
            using (LongProcessRunnerForm f = new LongProcessRunnerForm(delegate {
                try {
                    _UsersDataView = new DataView(ZENMEDORUserInfo.ListUsers());
                    allGood = true;
                } catch (Exception exc) {
                    exc.DisplayException(this);
                }
            }, "Loading users list...")) {
                this.Cursor = Cursors.WaitCursor;
                // The delegate runs while this modal dialog is shown, and the wait cursor is
                // restored once it closes.
                f.ShowDialog(this);
                this.Cursor = Cursors.Default;
            }
            using (new HushHelper(_UsersGrid))
            {
                _SearchTextBox.Text = string.Empty;
            }
            // On failure the grid stays unbound, and every control below is disabled, so the user
            // can only close the form.
            if (allGood) {
                _UsersGrid.DataSource = _UsersDataView;
            }
            _SearchTextBox.Enabled = allGood;
            _UsersGrid.Enabled = allGood;
            _AddButton.Enabled = allGood;
            _EditButton.Enabled = allGood;
            _ResetPasswordButton.Enabled = allGood;
            _DeleteButton.Enabled = allGood;
        }

    }
}
