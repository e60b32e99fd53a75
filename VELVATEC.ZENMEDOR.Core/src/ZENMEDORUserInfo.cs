using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Reflection;
using DALRINOR.Common.DB.PCL;
using DALRINOR.Common.Extensions.PCL;
using DALRINOR.Common.PCL;
using DAL = DALRINOR.Common.DB.PCL.DALUtils;

namespace VELVATEC.ZENMEDOR.Core
{
    /// <summary>
    /// A user of the program (a row of dbo.UserInfo) with the permissions they have on each plugin
    /// type (rows of dbo.UserPluginPermissions). A new user has ID -1 until saved.
    /// </summary>
    public class ZENMEDORUserInfo : UserInfo, IUserInfo, INotifyPropertyChanged
    {
        private Dictionary<PluginType, PluginPermissions> _Permissions;

        public event PropertyChangedEventHandler PropertyChanged;

        public ZENMEDORUserInfo()
        {
            base.ID = -1;
            base.UserName = string.Empty;
            base.Password = string.Empty;
        }

        public ZENMEDORUserInfo(int id, string userName, string password, bool isPowerUser, string firstName, string lastName)
        {
            base.ID = id;
            base.UserName = userName;
            base.Password = password;
            IsPowerUser = isPowerUser;
            FirstName = firstName;
            LastName = lastName;
        }

        public new string UserName
        {
            get { return base.UserName; }
            set { if (base.UserName != value) { base.UserName = value; OnPropertyChanged("UserName"); } }
        }

        public new string Password
        {
            get { return base.Password; }
            set { if (base.Password != value) { base.Password = value; OnPropertyChanged("Password"); } }
        }

        public new int ID
        {
            get { return base.ID; }
            set { if (base.ID != value) { base.ID = value; OnPropertyChanged("ID"); } }
        }

        public bool IsPowerUser { get; set; }

        public string FirstName { get; set; }

        public string LastName { get; set; }

        /// <summary>
        /// The user's permission on a plugin type; a power user has read/write on all of them.
        /// </summary>
        public PluginPermissions this[PluginType pluginType]
        {
            get
            {
                PluginPermissions permissions;
                return Permissions.TryGetValue(pluginType, out permissions) ? permissions : PluginPermissions.None;
            }
            set { Permissions[pluginType] = value; }
        }

        /// <summary>
        /// Every plugin type with the user's permission on it.
        /// </summary>
        public IEnumerable<KeyValuePair<PluginType, PluginPermissions>> PluginPermissionsList
        {
            get { return Permissions.ToList(); }
        }

        private Dictionary<PluginType, PluginPermissions> Permissions
        {
            get
            {
                if (_Permissions == null)
                {
                    _Permissions = new Dictionary<PluginType, PluginPermissions>();
                    // Start from each type's default permission (read/write for a power user)...
                    foreach (PluginType pluginType in Enum.GetValues(typeof(PluginType)))
                    {
                        var attribute = typeof(PluginType).GetField(pluginType.ToString()).GetCustomAttribute<PluginDefaultPermissionsAttribute>();
                        _Permissions[pluginType] = IsPowerUser ? PluginPermissions.ReadWrite : (attribute != null ? attribute.Permissions : PluginPermissions.None);
                    }
                    // ...then apply what is stored for a saved user.
                    if (ID > 0 && !IsPowerUser)
                    {
                        using (var table = DAL.Inline.GetDataTable(CoreDBUtils.DBConnectionProvider,
                            "SELECT PluginType, Permissions FROM dbo.UserPluginPermissions WHERE UserID=@UserID", "@UserID", ID))
                        {
                            foreach (DataRow row in table.Rows)
                            {
                                _Permissions[(PluginType)Convert.ToInt32(row["PluginType"])] = (PluginPermissions)Convert.ToInt32(row["Permissions"]);
                            }
                        }
                    }
                }
                return _Permissions;
            }
        }

        /// <summary>
        /// False with a reason when the password is empty or equals the login name.
        /// </summary>
        public override bool ValidateNewCredential(string userName, string password, out string message)
        {
            message = string.Empty;
            if (password.IsNullOrEmpty())
            {
                message = "The password can not be blank.";
                return false;
            }
            if (password.EqualsIgnoreCase(userName))
            {
                message = "The password can not be the same as the Login ID.";
                return false;
            }
            return true;
        }

        /// <summary>
        /// Inserts (ID -1, which then takes the new ID) or updates the user and stores the
        /// permissions.
        /// </summary>
        public override void Save()
        {
            if (ID == -1)
            {
                ID = Convert.ToInt32(DAL.Inline.GetScalar(CoreDBUtils.DBConnectionProvider,
                    "INSERT INTO dbo.UserInfo (UserName, Password, isPowerUser, FirstName, LastName) VALUES (@UserName, @Password, @isPowerUser, @FirstName, @LastName);\r\n" +
                    "SELECT CAST(SCOPE_IDENTITY() AS int)",
                    "@UserName", UserName, "@Password", Password, "@isPowerUser", IsPowerUser, "@FirstName", FirstName ?? string.Empty, "@LastName", LastName ?? string.Empty));
            }
            else
            {
                DAL.Inline.ExecuteNonQuery(CoreDBUtils.DBConnectionProvider,
                    "UPDATE dbo.UserInfo SET UserName=@UserName, Password=@Password, isPowerUser=@isPowerUser, FirstName=@FirstName, LastName=@LastName WHERE ID=@ID",
                    "@UserName", UserName, "@Password", Password, "@isPowerUser", IsPowerUser, "@FirstName", FirstName ?? string.Empty, "@LastName", LastName ?? string.Empty, "@ID", ID);
            }

            if (_Permissions != null)
            {
                DAL.Inline.ExecuteNonQuery(CoreDBUtils.DBConnectionProvider, "DELETE FROM dbo.UserPluginPermissions WHERE UserID=@UserID", "@UserID", ID);
                foreach (var permission in _Permissions.Where(p => p.Key != PluginType.Unspecified && p.Key != PluginType.None))
                {
                    DAL.Inline.ExecuteNonQuery(CoreDBUtils.DBConnectionProvider,
                        "INSERT INTO dbo.UserPluginPermissions (UserID, PluginType, Permissions) VALUES (@UserID, @PluginType, @Permissions)",
                        "@UserID", ID, "@PluginType", (int)permission.Key, "@Permissions", (int)permission.Value);
                }
            }
        }

        /// <summary>
        /// True when another user (not excludeID) has this login name; includeDeleted is kept for
        /// the callers' form and has no rows to look at, users being deleted outright.
        /// </summary>
        public static bool Exists(string userName, int excludeID, bool includeDeleted, IDBConnectionProvider connectionProvider)
        {
            return Convert.ToInt32(DAL.Inline.GetScalar(connectionProvider,
                "SELECT COUNT(*) FROM dbo.UserInfo WHERE UserName=@UserName AND ID<>@ID", "@UserName", userName, "@ID", excludeID)) > 0;
        }

        /// <summary>
        /// Deletes the user; false (and nothing deleted) while they have contracts checked out.
        /// </summary>
        public static bool DeleteUser(int userID)
        {
            var checkedOut = Convert.ToInt32(DAL.Inline.GetScalar(CoreDBUtils.DBConnectionProvider,
                "SELECT COUNT(*) FROM dbo.Contract WHERE Server_CheckedOut=1 AND Server_User=@ID", "@ID", userID));
            if (checkedOut > 0)
                return false;
            DAL.Inline.ExecuteNonQuery(CoreDBUtils.DBConnectionProvider,
                "DELETE FROM dbo.UserPluginPermissions WHERE UserID=@ID;\r\nDELETE FROM dbo.UserInfo WHERE ID=@ID", "@ID", userID);
            return true;
        }

        /// <summary>
        /// All users: ID, UserName, Password, isPowerUser, FirstName, LastName, LastLogin.
        /// </summary>
        public static DataTable ListUsers()
        {
            return DAL.Inline.GetDataTable(CoreDBUtils.DBConnectionProvider,
                "SELECT ID, UserName, Password, isPowerUser, FirstName, LastName, LastLogin FROM dbo.UserInfo ORDER BY UserName");
        }

        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
