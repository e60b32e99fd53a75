using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Windows.Forms;
using System.Reflection;
using System.ComponentModel;
using System.Threading;

using Microsoft.SqlServer.MessageBox;

using DALRINOR.ExceptionHandling.WinForms;
using DALRINOR.WinForms.Controls;
using DALRINOR.Common.DB.PCL;
using DALRINOR.Common.WinForms;

using DALRINOR.Entity.Storage.TSQL;

using DALRINOR.Common;
using DALRINOR.Common.PCL;
using DALRINOR.Common.Extensions;
using DALRINOR.Common.PCL.Security;

using VELVATEC.ZENMEDOR.Core;

using VELVATEC.Common.DB;

namespace VELVATEC.ZENMEDOR
{
    /// <summary>
    /// Process-wide state for the host and its add-ins. Each lazy getter builds its value on first
    /// read without locking, and keeps it until its Disposed handler clears it.
    /// </summary>
    internal static class Utils
    {
        #region Private Locals

        private static ZENMEDOROverseer _ZENMEDOROverseer;

        private static CommandLineArguments _CommandLineArguments;

        private static SqlDBConnectionInfo _MasterConnectionInfo;

        private static ZENMEDORUserInfo _MasterZENMEDORUserInfo;

        private static string _TechSupportInfo = string.Empty;

        private static PluginManager _PluginsManager;

        private static Version _ReleaseVersion;

        private static string _ReleaseVersionString = string.Empty;

        private static bool? _IgnoreVersionDifferences = null;

        #endregion

        #region Internal Properties

        internal static CommandLineArguments CommandLineArgs { get { return _CommandLineArguments; } }

        internal static SqlDBConnectionInfo ConnectionInfo
        {
            get
            {
                if (_MasterConnectionInfo == null)
                {
                    // Decryption uses the stored ZENMEDORUser. Its result is checked together with the
                    // raw settings below, so a password that does not decrypt counts the same as
                    // no password.
                    string decryptedPassword = Security.ReversableDecrypt(Properties.Settings.Default.ZENMEDORUser, Properties.Settings.Default.ZENMEDORUserPassword);

                    // if we have not stored anything...or it can not be decrypted, then point to a default
                    if (string.IsNullOrEmpty(Properties.Settings.Default.ZENMEDORUser) ||
                         string.IsNullOrEmpty(Properties.Settings.Default.ZENMEDORUserPassword) ||
                        string.IsNullOrEmpty(decryptedPassword))
                    {
                        // Fallback when there is no usable user or password: only the server and
                        // database from settings are passed.
                        _MasterConnectionInfo = new SqlDBConnectionInfo(Properties.Settings.Default.ZENMEDORServer, Properties.Settings.Default.ZENMEDORDatabase);
                    }
                    else
                    {
                        _MasterConnectionInfo = new SqlDBConnectionInfo(Properties.Settings.Default.ZENMEDORServer, Properties.Settings.Default.ZENMEDORDatabase,
                            Properties.Settings.Default.ZENMEDORUser, decryptedPassword);
                    }

                    // Only the instance built here is hooked, so later edits to it are written
                    // back into settings.
                    _MasterConnectionInfo.PropertyChanged += _MasterConnectionInfo_PropertyChanged;
                }

                return _MasterConnectionInfo;
            }
        }

        internal static ZENMEDOROverseer ZENMEDOROverseer { get { return _ZENMEDOROverseer; } }

        internal static PluginManager Plugins
        {
            get
            {
                if (_PluginsManager == null)
                {
                    _PluginsManager = new PluginManager();
                    // The Disposed handler clears the field, so the next read of Plugins builds a
                    // new manager.
                    _PluginsManager.Disposed += _PluginsManager_Disposed;
                }

                return _PluginsManager;
            }
        }

        internal static Version ReleaseVersion
        {
            get
            {
                if (_ReleaseVersion == null)
                {
                    // This throws if the entry assembly lacks the attribute. Nothing is cached on
                    // failure, so every read throws again.
                    ApplicationReleaseVersionAttribute releaseAttribute = Assembly.GetEntryAssembly().GetAttribute<ApplicationReleaseVersionAttribute>();

                    if (releaseAttribute == null)
                    {
                        throw new ZENMEDORException("No ReleaseVersionAttribute found!?");
                    }

                    _ReleaseVersion = releaseAttribute.Version;
                }

                return _ReleaseVersion;
            }
        }

        internal static string ReleaseVersionString
        {
            get
            {
                if (string.IsNullOrEmpty(_ReleaseVersionString))
                {
                    ApplicationReleaseVersionAttribute releaseAttribute = Assembly.GetEntryAssembly().GetAttribute<ApplicationReleaseVersionAttribute>();

                    if (releaseAttribute == null)
                    {
                        throw new ZENMEDORException("No ReleaseVersionAttribute found!?");
                    }

                    // Three fields when Revision is above zero, otherwise two; an undefined
                    // Revision is -1 and also gives two. The attribute's own ToString decides how
                    // those fields are rendered.
                    int fields = (releaseAttribute.Version.Revision > 0 ? 3 : 2);
                    _ReleaseVersionString = releaseAttribute.ToString(fields);
                }

                return _ReleaseVersionString;
            }
        }

        internal static string TechSupportInfo
        {
            get
            {
                // The cache is keyed on an empty string. If the attribute supplies an empty value,
                // the attribute is read again on every access.
                if (string.IsNullOrEmpty(_TechSupportInfo))
                {
                    Assembly assembly = Assembly.GetEntryAssembly();
                    AssemblyTechSupportAttribute[] attributes = (AssemblyTechSupportAttribute[])assembly.GetCustomAttributes(typeof(AssemblyTechSupportAttribute), false);

                    if (attributes == null || attributes.Length == 0)
                    {
                        System.Diagnostics.Trace.WriteLine("No AssemblyTechSupportAttribute has been specified for " + assembly.FullName, typeof(Utils).Name);
                        _TechSupportInfo = "[Unknown]";
                    }
                    else
                    {
                        // Only the first attribute is used when several are present.
                        _TechSupportInfo = attributes[0].TechnicalSupportInfo;
                    }
                }

                return _TechSupportInfo;
            }
        }

        internal static ZENMEDORUserInfo UserInfo
        {
            get
            {
                if (_MasterZENMEDORUserInfo == null)
                {
                    // The user name is restored from settings; the password starts out unset
                    // on this object until the user is signed in below.
                    _MasterZENMEDORUserInfo = new ZENMEDORUserInfo();

                    _MasterZENMEDORUserInfo.UserName = Properties.Settings.Default.UserName;

                    // Sign in: the saved password (what the user's row keeps, encrypted with the user
                    // name) must match the row. No row, or another password, keeps the unsaved user.
                    try
                    {
                        string savedPassword = Security.ReversableDecrypt(Properties.Settings.Default.UserName, Properties.Settings.Default.UserPassword);
                        DataRow row = DALUtils.Inline.GetDataRow(ConnectionInfo, "SELECT ID, Password, isPowerUser, FirstName, LastName FROM dbo.UserInfo WHERE UserName=@UserName",
                            "@UserName", Properties.Settings.Default.UserName);
                        if (row != null && savedPassword == row["Password"].ToString())
                        {
                            _MasterZENMEDORUserInfo = new ZENMEDORUserInfo(Convert.ToInt32(row["ID"]), Properties.Settings.Default.UserName, savedPassword,
                                Convert.ToBoolean(row["isPowerUser"]), row["FirstName"] as string, row["LastName"] as string);
                        }
                    }
                    catch (Exception ex)
                    {
                        System.Diagnostics.Trace.WriteLine("Swallowed exception (" + ex.GetType().Name + ") Signing in " + Properties.Settings.Default.UserName + ": " + ex.ToString(), typeof(Utils).Name);
                    }

                    _MasterZENMEDORUserInfo.PropertyChanged += _MasterZENMEDORUserInfo_PropertyChanged;
                }

                return _MasterZENMEDORUserInfo;
            }
        }

        #endregion

        #region Non Public Methods

        /// <summary>
        /// Runs on every property change, whatever property changed. Each value is compared before
        /// assignment, so unchanged settings are not rewritten. Nothing here calls Save, so changes
        /// stay in memory until saved elsewhere.
        /// </summary>
        private static void _MasterConnectionInfo_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // persist any changes...
            if (Properties.Settings.Default.ZENMEDORServer != _MasterConnectionInfo.Server)
            {
                Properties.Settings.Default.ZENMEDORServer = _MasterConnectionInfo.Server;
            }

            if (Properties.Settings.Default.ZENMEDORDatabase != _MasterConnectionInfo.Database)
            {
                Properties.Settings.Default.ZENMEDORDatabase = _MasterConnectionInfo.Database;
            }

            if (Properties.Settings.Default.ZENMEDORUser != _MasterConnectionInfo.Username)
            {
                Properties.Settings.Default.ZENMEDORUser = _MasterConnectionInfo.Username;
            }

            // This is encrypted with the stored ZENMEDORUser, the same value the decrypt in
            // ConnectionInfo uses. The two must stay paired, or the stored password will not
            // decrypt. The connection's own user name is written back just above.
            string encryptedPassword = Security.ReversableEncrypt(Properties.Settings.Default.ZENMEDORUser, _MasterConnectionInfo.Password);

            if (Properties.Settings.Default.ZENMEDORUserPassword != encryptedPassword)
            {
                Properties.Settings.Default.ZENMEDORUserPassword = encryptedPassword;
            }
        }

        /// <summary>
        /// Trim is called on UserName, so it must not be null when this fires. While the name is
        /// blank or whitespace, neither the name nor the password is stored.
        /// </summary>
        private static void _MasterZENMEDORUserInfo_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            //Store user changes (not on blank)
            if (string.IsNullOrEmpty(_MasterZENMEDORUserInfo.UserName.Trim())
                == false)       //Allow to only be blank AFTER login.
            {
                if (Properties.Settings.Default.UserName != _MasterZENMEDORUserInfo.UserName)
                {
                    Properties.Settings.Default.UserName = _MasterZENMEDORUserInfo.UserName;
                }
            }

            //We MUST always encrypt AFTER login.
            if (string.IsNullOrEmpty(_MasterZENMEDORUserInfo.UserName.Trim())
                == false)       //Allow to only be blank AFTER login.
            {
                // The user name is part of the encryption input, so renaming the user changes the
                // stored ciphertext even when the password is the same.
                string encryptedPassword = Security.ReversableEncrypt(_MasterZENMEDORUserInfo.UserName, _MasterZENMEDORUserInfo.Password);

                if (Properties.Settings.Default.UserPassword != encryptedPassword)
                {
                    Properties.Settings.Default.UserPassword = encryptedPassword;
                }
            }
        }

        /// <summary>
        /// Disposing the overseer also disposes CoreUtils.Settings. A failure there is traced and
        /// swallowed so the unhook and reset below still run.
        /// </summary>
        private static void _ZENMEDOROverseer_Disposed(object sender, EventArgs e)
        {
            try
            {
                if (CoreUtils.Settings != null)
                {
                    CoreUtils.Settings.Dispose();
                }
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("Swallowed exception (" + ex.GetType().Name + ") Disposing of CoreUtils.Settings: " + ex.ToString(), typeof(Utils).Name);
            }

            // Clearing the field lets InitializeZENMEDOROverseer start fresh without touching a
            // disposed instance.
            _ZENMEDOROverseer.Disposed -= _ZENMEDOROverseer_Disposed;
            _ZENMEDOROverseer = null;
        }

        private static void _PluginsManager_Disposed(object sender, EventArgs e)
        {
            _PluginsManager.Disposed -= _PluginsManager_Disposed;
            _PluginsManager = null;
        }

        internal static bool IgnoreVersionDifferences(IWin32Window owner)
        {
            _IgnoreVersionDifferences = false;


            return _IgnoreVersionDifferences.Value;
        }

        /// <summary>
        /// Returns false after showing the error instead of throwing. A null array is reported
        /// through the same dialog.
        /// </summary>
        internal static bool InitializeCommandLineArgs(string[] args)
        {
            try
            {
                if (args == null)
                {
                    throw new ArgumentNullException("args", "Parameter 'args' can not be null.");
                }

                _CommandLineArguments = new CommandLineArguments(args);

                return true;
            }
            // Display any exception to the user...
            catch (Exception ex)
            {
                Utils.StaticDisplayException(ex);
            }

            return false;
        }

        /// <summary>
        /// An existing overseer is only detached here, not disposed. Building the new one reads
        /// ConnectionInfo and UserInfo, which creates the backing fields that
        /// InitializePluginManager checks.
        /// </summary>
        internal static void InitializeZENMEDOROverseer(SynchronizationContext uiContext)
        {
            if (_ZENMEDOROverseer != null)
            {
                _ZENMEDOROverseer.Disposed -= _ZENMEDOROverseer_Disposed;
                _ZENMEDOROverseer = null;
            }

            //////////////////////////////
            //Template Code....
            _ZENMEDOROverseer = new ZENMEDOROverseer(Utils.ConnectionInfo, Utils.UserInfo, uiContext);
            // Hooked before the settings load so that disposing this overseer later also disposes
            // those settings.
            _ZENMEDOROverseer.Disposed += _ZENMEDOROverseer_Disposed;

            CoreUtils.Settings = CoreSettings.Load();
            //This may need to be changed IF we start to have more than one master connection???
            CoreDBUtils.ZENMEDOROverseer = _ZENMEDOROverseer;
            //////////////////////////////
        }

        /// <summary>
        /// Must run after InitializeZENMEDOROverseer. The checks read the backing fields, not the
        /// properties, so a missing value raises an error here instead of being created on demand.
        /// </summary>
        internal static void InitializePluginManager(Form hostingForm)
        {
            //Error Checking...
            if (_MasterConnectionInfo == null)
            {
                throw new ZENMEDORException("Unable to initialize PluginManager : Master Connection Info is null!");
            }

            if (_MasterZENMEDORUserInfo == null)
            {
                throw new ZENMEDORException("Unable to initialize PluginManager : Master ZENMEDORUser Info is null!");
            }

            if (_ZENMEDOROverseer == null)
            {
                throw new ZENMEDORException("Unable to initialize PluginManager : Master ZENMEDOROverseer Info is null!");
            }

            //Initialize Plugins
            Plugins.InitializePlugins(_ZENMEDOROverseer);
        }

        /// <summary>
        /// Shows the local assembly versions in a grid the user can select from but not edit.
        /// </summary>
        internal static void ShowLocalVersionInfoDataTable(IWin32Window ownerForm)
        {
            // When we get the data table from the generator, there isn't much that we want
            // to do to it...or even add to it, so just bind it straight up...
            GridFormInitializeEventHandler gridInitHandler = (GridFormInitializeEventArgs args) =>
            {
                // The default is to let the user view the list without order and whatnot...
                if (args.GridDataBound == true)
                {
                    // However, we don't want the user to be modifying the information here...
                    args.Grid.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
                    // Setting Handled tells the form to skip its own grid setup. That only happens
                    // once data is bound; before that the form's defaults apply.
                    args.Grid.ReadOnly = true;

                    // Since we've done things ourselves, tell the form that everything has already been done...
                    args.Handled = true;
                }
            };

            string instConst = "If you need, you can select all the rows, and press CTRL+C to copy the information to your clipboard.";

            DataTable table = DBAppVersionOverseer.GetVersionInfoDataTable();

            SelectListForm.ShowEditableGrid(table, ownerForm, "Assembly Version Info", instConst, true, gridInitHandler);
        }

        /// <summary>
        /// The table is disposed when this method returns, right after ShowEditableGrid.
        /// </summary>
        internal static void ShowRequiredVersionInfoDataTable(IWin32Window ownerForm, SqlDBConnectionInfo connectionInfo)
        {
            using (DataTable table = new DataTable())
            {
                DBAppVersionOverseer.GetRequiredVersionInfoDataTable(connectionInfo, table);

                // When we get the data table from the generator, there isn't much that we want
                // to do to it...or even add to it, so just bind it straight up...
                GridFormInitializeEventHandler gridInitHandler = (GridFormInitializeEventArgs args) =>
                {
                    // The default is to let the user view the list without order and whatnot...
                    if (args.GridDataBound == true)
                    {
                        // However, we don't want the user to be modifying the information here...
                        args.Grid.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
                        args.Grid.ReadOnly = true;

                        // Since we've done things ourselves, tell the form that everything has already been done...
                        args.Handled = true;
                    }
                };

                string instConst = "If you need, you can select all the rows, and press CTRL+C to copy the information to your clipboard.";

                SelectListForm.ShowEditableGrid(table, ownerForm, "Expected Version Info", instConst, true, gridInitHandler);
            }
        }

        /// <summary>
        /// Shows the error without exiting the application.
        /// </summary>
        internal static void StaticDisplayException(Exception ex)
        {
            StaticDisplayException(ex, false);
        }

        internal static void StaticDisplayException(Exception ex, bool dieHard)
        {
            // Make sure that this method doesn't die...
            try
            {
                // Run through the exceptions and get a complete message for the trace...
                Exception runningEx = ex;
                // The trace gets a separator line, then each exception in the inner chain from
                // outermost to innermost.
                string traceMessage = "--------------------------------------------------";

                while (runningEx != null)
                {
                    traceMessage += string.Format("Exception Type: {0}{3}   Exception Text: {1}{3}   Stack: {2}{3}",
                        runningEx.GetType().Name, runningEx.Message, runningEx.StackTrace, Environment.NewLine);

                    runningEx = runningEx.InnerException;
                }

                System.Diagnostics.Trace.WriteLine(traceMessage, typeof(Utils).Name);

                // The dialog receives the outer exception object as-is, not the text built above.
                ExceptionMessageBox ExceptionBox = new ExceptionMessageBox(ex);

                //Try to get a form...
                Form formFound = null;

                MethodInvoker displayExceptioninvoker = delegate()
                {
                    ExceptionBox.Show(formFound);
                };

                if (formFound != null && formFound.InvokeRequired == true)
                {
                    formFound.Invoke(displayExceptioninvoker);
                }
                else
                {
                    displayExceptioninvoker();
                }

                // Exit runs only after the box is dismissed, since Show blocks until then.
                if (dieHard == true)
                {
                    Application.Exit();
                }
            }
            // If this method should die, give a swallowed warning, but don't throw up any crap. Move on VERY calmly...
            catch (Exception ex2)
            {
                // Last resort: both exceptions go into a plain message box, and nothing is
                // rethrown to the caller.
                MessageBox.Show("Oh man...we got an exception while trying to display a previous exception!" + "\n\n" + ex2.Message + "\nStack: " + ex2.StackTrace + "\n\n\n" + "Original Exception:" + "\n\n" + ex.Message + "\nStack: " + ex.StackTrace, "Can It Get Any Worse?", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        #endregion
    }
}
