using System;
using System.Windows.Forms;
using DALRINOR.Common.DB.PCL;
using DALRINOR.Entity.Storage.TSQL.ScriptEngine;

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
            // The parts without WinForms show exceptions and progress through the WinForms ones.
            DALRINOR.Common.Utils.CommonUtils.Initialize();
            DALRINOR.Common.PCL.Gui.ProgressHelper.Creator = new DALRINOR.Common.WinForms.ProgressHelperCreator();
            // The program's database is SQL Server.
            DALRINOR.Entity.Storage.TSQL.TsqlLanguageService.Install();

            if (!Utils.InitializeCommandLineArgs(args)) { return; }
            Utils.InitializeZENMEDOROverseer(new WindowsFormsSynchronizationContext());
            // Its script engine and database utilities work on the program's database.
            DbDAL.Common = new CommonDbDAL(Utils.ConnectionInfo);
            DbDAL.Db = new CommonDbUtilsDAL(Utils.ConnectionInfo);

            MainForm mainForm;
            do
            {
                mainForm = new MainForm();
                Application.Run(mainForm);
            }
            while (mainForm.ReloadMe && !mainForm.FullRestart);

            // Kept for the next start also when the window did not save on closing (a docking reset clears the layout).
            Properties.Settings.Default.Save();
            if (mainForm.FullRestart) { Application.Restart(); }
        }
    }
}
