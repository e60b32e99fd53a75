/*
 * Creates or edits one user record and its per-module permissions. The constructor keeps the
 * original login, names and power-user flag. Form_Shown binds the text boxes and check box to that
 * record and fills the grid. Grid edits, the three menu items and checking Power User write
 * permission values into the record by plugin type, and HushHelper blocks those handlers while
 * controls are set from code. Save validates, saves, then sets DialogResult by whether anything
 * differs from the snapshot.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using C1.Win.C1SuperTooltip;
using DALRINOR.Common.PCL;
using DALRINOR.Common.Utils;
using VisualHint.SmartPropertyGrid;
using DALRINOR.SmartPropertyGrid;
using DALRINOR.Common.PCL.Security;
using DALRINOR.Common.Extensions.PCL;

namespace VELVATEC.ZENMEDOR.Core
{
  public partial class UserAddEditForm : ZENMEDORBaseForm
  {
    /// <summary>
    /// True when the record passed in has ID -1; this selects the initial password and the
    /// always-OK result.
    /// </summary>
    private bool _AddingNewUser;
    private bool _OriginalIsPowerUser;
    private string _OriginalUserName;
    private string _OriginalFirstName;
    private string _OriginalLastName;
    /// <summary>
    /// Baseline permissions, created and filled only by PopulatePermissionsGrid. Its keys are the
    /// modules shown in the grid, so the menu and power-user handlers rely on Form_Shown having
    /// filled the grid first.
    /// </summary>
    private Dictionary<PluginType, PluginPermissions> _OriginalUserPerms;

    private ZENMEDORUserInfo _UserInfo;

    public UserAddEditForm(ZENMEDORUserInfo userInfo)
    {
      InitializeComponent();

      _PermsGrid.SetStyle(SmartPropertyGridExtensions.DALRINORPropertyGridStyle.EditableWithoutComments);

      _UserInfo = userInfo;
      _OriginalUserName = _UserInfo.UserName;
      _OriginalIsPowerUser = _UserInfo.IsPowerUser;
      _OriginalFirstName = _UserInfo.FirstName;
      _OriginalLastName = _UserInfo.LastName;

      _AddingNewUser = (_UserInfo.ID == -1);
    }

    private void Form_Shown(object sender, EventArgs e)
    {
      try
      {
        if (_UserInfo.ID == -1)  // Add New User
        {
          Icon = Properties.Resources.user_add_icon;
          Text = "Add ZENMEDOR User";
        }
        else // Edit exiting User 
        {
          Icon = Properties.Resources.user_edit_icon;
          Text = "Edit ZENMEDOR User";
        }

        _LoginIDTextBox.DataBindings.Add("Text", _UserInfo, "UserName", false, DataSourceUpdateMode.OnPropertyChanged);
        _FirstNameTextBox.DataBindings.Add("Text", _UserInfo, "FirstName", false, DataSourceUpdateMode.OnPropertyChanged);
        _LastNameTextBox.DataBindings.Add("Text", _UserInfo, "LastName", false, DataSourceUpdateMode.OnPropertyChanged);
        // Hushed so that CheckedChanged, raised when the binding pushes a checked value, does not
        // reset every module to ReadWrite.
        using (new HushHelper(_PowerUserCheckBox))
        {
          _PowerUserCheckBox.DataBindings.Add("Checked", _UserInfo, "isPowerUser", false, DataSourceUpdateMode.OnPropertyChanged);
        }

        PopulatePermissionsGrid();
      }
      catch(Exception ex)
      {
        // After any load error, every input and Save are disabled, leaving Cancel as the only way
        // out.
        CommonUtils.DisplayException(ex, this);
        _LoginIDTextBox.Enabled = false;
        _FirstNameTextBox.Enabled = false;
        _LastNameTextBox.Enabled = false;
        _PowerUserCheckBox.Enabled = false;
        _PermsGrid.Enabled = false;
        _SaveButton.Enabled = false;
      }
    }

    /// <summary>
    /// Changes only modules listed in the baseline, then rebuilds the grid so it shows the new
    /// values; the read-only and read/write handlers below work the same way.
    /// </summary>
    private void _MenuNoAccess_Click(object sender, EventArgs e)
    {
      try
      {
        // Set all subsets to NoAccess
        foreach (var key in _OriginalUserPerms.Keys)
          _UserInfo[key] = PluginPermissions.None;
        PopulatePermissionsGrid();
      }
      catch(Exception ex)
      {
        CommonUtils.DisplayException(ex, this);
      }
    }

    private void _MenuReadOnly_Click(object sender, EventArgs e)
    {
      try
      {
        // Set all subsets to Read
        foreach (var key in _OriginalUserPerms.Keys)
          _UserInfo[key] = PluginPermissions.Read;
        PopulatePermissionsGrid();
      }
      catch (Exception ex)
      {
        CommonUtils.DisplayException(ex, this);
      }
    }

    private void _MenuReadWrite_Click(object sender, EventArgs e)
    {
      try
      {
        // Set all subsets to ReadWrite
        foreach (var key in _OriginalUserPerms.Keys)
          _UserInfo[key] = PluginPermissions.ReadWrite;
        PopulatePermissionsGrid();
      }
      catch (Exception ex)
      {
        CommonUtils.DisplayException(ex, this);
      }
    }

    private void _PermsGrid_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      try
      {
        // Skips events raised while PopulatePermissionsGrid rebuilds the grid.
        if (HushHelper.IsKeyHushed(_PermsGrid))
          return;

        // Grid labels are the enum descriptions, so each label is mapped back to its plugin type;
        // a label with no matching description is ignored.
        var permEnum = e.PropertyEnum.Property.Name.GetEnumValueFromDescription<PluginType>();
        if (!permEnum.HasValue)
          return;

        _UserInfo[permEnum.Value] = (PluginPermissions) e.PropertyEnum.Property.Value.GetValue();
      }
      catch(Exception ex)
      {
        CommonUtils.DisplayException(ex, this);
      }
    }

    private void _PowerUserCheckBox_CheckedChanged(object sender, EventArgs e)
    {
      if (HushHelper.IsKeyHushed(_PowerUserCheckBox))
        return;

      // Unchecking leaves permissions as they are; only checking grants ReadWrite to every listed
      // module.
      if (!_PowerUserCheckBox.Checked)
        return;

      try
      {
        // Set all subsets to ReadWrite if PowerUser
        foreach (var key in _OriginalUserPerms.Keys)
          _UserInfo[key] = PluginPermissions.ReadWrite;
        PopulatePermissionsGrid();
      }
      catch (Exception ex)
      {
        CommonUtils.DisplayException(ex, this);
      }
    }

    private void _SaveButton_Click(object sender, EventArgs e)
    {
      try
      {
        // Trim removes leading as well as trailing whitespace, so a login made only of spaces
        // becomes empty and is rejected below.
        _UserInfo.UserName = _UserInfo.UserName.Trim();  // trim trailing spaces

        if (_UserInfo.UserName.IsNullOrEmpty())
        {
          MessageBox.Show(this, "Login ID is required", "Save ZENMEDOR User", MessageBoxButtons.OK, MessageBoxIcon.Error);
          _LoginIDTextBox.Focus();
          return;
        }

        // The comparison ignores case, so changing only the letter case of the login skips the
        // duplicate check.
        if (!_OriginalUserName.EqualsIgnoreCase(_UserInfo.UserName)) // Only do test below if LoginID changed
        {
          if (ZENMEDORUserInfo.Exists(_UserInfo.UserName, _UserInfo.ID, false, CoreDBUtils.DBConnectionProvider))
          {
            MessageBox.Show(this, "A user with this Login ID already exists.", "Save ZENMEDOR User", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            return;
          }
        }

        // The hash is built with the login ID as both arguments, which matches the password
        // reported in SaveUser.
        if (_AddingNewUser)
          _UserInfo.Password = Security.CreateHashString(_UserInfo.UserName, _UserInfo.UserName);

        SaveUser();
      }
      catch(Exception ex)
      {
        CommonUtils.DisplayException(ex, this);
      }
    }

    private void PopulatePermissionsGrid()
    {
      using (new HushHelper(_PermsGrid))
      {
        _PermsGrid.Clear();

        PropertyEnumerator newCat = _PermsGrid.AppendRootCategory(0, "Module Permissions");

        var plugins = _UserInfo.PluginPermissionsList;

        // Created once and only added to, so values from the first fill survive later rebuilds
        // after bulk changes and remain SaveUser's baseline.
        if (_OriginalUserPerms == null)
          _OriginalUserPerms = new Dictionary<PluginType, PluginPermissions>();

        // Unspecified and None never get a grid row or a baseline entry.
        var providerPluginTypes = new List<PluginType> { PluginType.Unspecified, PluginType.None };

        foreach (KeyValuePair<PluginType, PluginPermissions> keyValuePair in plugins)
        {
          var pluginKey = keyValuePair.Key;
          if (providerPluginTypes.Contains(pluginKey)) // skip over the 'pseudo' enums (Unspecified, None)
            continue;

          var pluginDesc = pluginKey.GetEnumDescription();

          // The label is the description that _PermsGrid_PropertyChanged maps back to the enum.
          _PermsGrid.AppendManagedProperty(newCat, 2, pluginDesc, typeof(PluginPermissions), _UserInfo[pluginKey], String.Empty);

          if (!_OriginalUserPerms.ContainsKey(pluginKey))
            _OriginalUserPerms.Add(pluginKey, _UserInfo[pluginKey]);
        }
        
        _PermsGrid.AdjustLabelColumn();
      }
    }

    private void SaveUser()
    {
      bool needToUpdateUserPerms = false;
      _UserInfo.Save();

      // Names and login are compared ignoring case, so changing only "smith" to "Smith" counts as
      // no change. For existing users with no field change, each baseline module is then compared;
      // for example, one module going from Read to ReadWrite sets the flag.
      if (!_OriginalFirstName.EqualsIgnoreCase(_UserInfo.FirstName) || !_OriginalLastName.EqualsIgnoreCase(_UserInfo.LastName)
          || !_OriginalUserName.EqualsIgnoreCase(_UserInfo.UserName) || _OriginalIsPowerUser != _UserInfo.IsPowerUser)
        needToUpdateUserPerms = true;
      else if (!_AddingNewUser)
      { // Determine differences in Perms
        foreach (var key in _OriginalUserPerms.Keys)
        {
          if (_OriginalUserPerms[key] != _UserInfo[key])
          {
            needToUpdateUserPerms = true;
            break;
          }
        }
      }

      // New users always return OK. An edit returns Cancel when nothing differed, although Save
      // has run either way.
      if (_AddingNewUser)
      {
        // Format item {0} is used twice, so the login ID is shown as both the user and the
        // password.
        MessageBox.Show(this, String.Format("User: {0} was added with Password: {0}.", _UserInfo.UserName), "Add New ZENMEDOR User", MessageBoxButtons.OK,
          MessageBoxIcon.Information);
        DialogResult = DialogResult.OK;
      }
      else
        DialogResult = (needToUpdateUserPerms) ? DialogResult.OK : DialogResult.Cancel;

      Close();
    }
  }
}
