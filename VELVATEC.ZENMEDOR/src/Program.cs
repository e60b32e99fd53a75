using System;
using System.Data;
using System.Windows.Forms;
using DALRINOR.Common.DB.PCL;
using DALRINOR.Entity.Storage.TSQL.ScriptEngine;
using DALRINOR.Common.WinForms;
using VELVATEC.Common.DB;

namespace VELVATEC.ZENMEDOR
{
    /// <summary>
    /// The program's start: the set-up Utils offers, in its order, then the main window
    /// (MainForm_Load sets up the plugin manager). A main window closed for a restart
    /// (theme change, docking reset, a plugin's request) starts the program anew.
    /// </summary>
    internal static class Program
    {
        [STAThread]
        private static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            // An exception on the UI thread is shown and the program goes on (with no handler, Mono's Application.Exit ends it).
            Application.ThreadException += (sender, e) => Utils.StaticDisplayException(e.Exception);
            // The parts without WinForms show exceptions and progress through the WinForms ones.
            DALRINOR.Common.Utils.CommonUtils.Initialize();
            DALRINOR.Common.PCL.Gui.ProgressHelper.Creator = new DALRINOR.Common.WinForms.ProgressHelperCreator();
            // ...and their dialogs, message boxes and credential prompts (the helper's constructor sets those two), and UI-thread calls.
            var uiHelper = new Core.UserInterfaceHelper();
            DALRINOR.Entity.View.Core.UIHelper.Helper = uiHelper;
            DALRINOR.Entity.Storage.UIDBHelper.Helper = uiHelper;
            DALRINOR.Entity.View.Core.CAL.Common = new ZENMEDORCAL();
            // The program's database is SQL Server.
            DALRINOR.Entity.Storage.TSQL.TsqlLanguageService.Install();

            if (!Utils.InitializeCommandLineArgs(args)) { return; }
            Utils.InitializeZENMEDOROverseer(new WindowsFormsSynchronizationContext());
            // Its script engine and database utilities work on the program's database.
            DbDAL.Common = new CommonDbDAL(Utils.ConnectionInfo);
            DbDAL.Db = new CommonDbUtilsDAL(Utils.ConnectionInfo);
            // The database records this session's assembly versions (making its version objects the first time); when they
            // are older than it expects, the start ends unless IgnoreVersionDifferences says to go on.
            try
            {
                DataTable mismatched;
                if (!DBAppVersionOverseer.IsAppUpToDate(Utils.ConnectionInfo, Utils.UserInfo, new VersionInfoProvider(), out mismatched) && !Utils.IgnoreVersionDifferences(null))
                {
                    SelectListForm.ShowEditableGrid(mismatched, null, "ZENMEDOR Is Out of Date", "These parts are older than the database expects:", false, null, true);
                    return;
                }
            }
            catch (Exception ex) { Utils.StaticDisplayException(ex); return; }

            MainForm mainForm;
            do
            {
                mainForm = new MainForm();
                Application.Run(mainForm);
            }
            while (mainForm.ReloadMe && !mainForm.FullRestart);

            // The plugins save their settings, then the overseer ends the user's session and saves the core settings.
            Utils.Plugins.Dispose();
            Utils.ZENMEDOROverseer.Dispose();
            // Kept for the next start also when the window did not save on closing (a docking reset clears the layout).
            Properties.Settings.Default.Save();
            if (mainForm.FullRestart) { Application.Restart(); }
        }
    }
}
