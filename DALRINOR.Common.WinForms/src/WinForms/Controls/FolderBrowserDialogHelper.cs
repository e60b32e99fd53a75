using System;
using System.Windows.Forms;
using SpecialFolder = System.Environment.SpecialFolder;
using Microsoft.WindowsAPICodePack.Dialogs;
using Microsoft.WindowsAPICodePack.Shell;
using DALRINOR.Common.Extensions.PCL;

namespace DALRINOR.WinForms.Controls
{
    public static class FolderBrowserDialogHelper
    {
        private static bool _RunningVistaOrNewer;

        public static bool RunningVistaOrNewer
        {
            get { return _RunningVistaOrNewer; }
        }

        static FolderBrowserDialogHelper()
        {
            // Major version 6 and above covers Vista and every later Windows. Evaluated once per
            // process by the static constructor.
            _RunningVistaOrNewer = Environment.OSVersion.Version.Major >= 6;
        }

        public static DialogResult ShowDialog(
            IWin32Window owner, 
            string description, 
            SpecialFolder rootFolder, 
            bool showNewFolderButton, 
            ref string selectedFolder)
        {
            return ShowDialog(owner, description, rootFolder, showNewFolderButton, false, ref selectedFolder);
        }

        private static DialogResult ShowDialog(
            IWin32Window owner, 
            string description, 
            SpecialFolder rootFolder, 
            bool showNewFolderButton, 
            bool forceXPDialog,
            ref string selectedFolder)
        {
            // No recursion loop occurs here: this branch runs only when RunningVistaOrNewer is
            // true, and ShowDialogVistaPlus calls back with forceXPDialog set only when it is
            // false.
            if (!forceXPDialog && FolderBrowserDialogHelper.RunningVistaOrNewer)
            {
                return FolderBrowserDialogHelper.ShowDialogVistaPlus(owner, description, ref selectedFolder);
            }
            DialogResult result = DialogResult.Cancel;
            using (FolderBrowserDialog f = new FolderBrowserDialog())//no vista supported old-school dialog
            {
                // An empty description leaves the dialog's own default text in place.
                if (!string.IsNullOrEmpty(description))
                {
                    f.Description = description;
                }
                f.RootFolder = rootFolder;
                f.ShowNewFolderButton = showNewFolderButton;
                f.SelectedPath = selectedFolder;
                result = f.ShowDialog(owner);
                // selectedFolder is written only on a non-cancel result, so on Cancel the caller's
                // value is left as it was.
                if (result != DialogResult.Cancel)
                {
                    selectedFolder = f.SelectedPath;
                }
            }
            return result;
        }

        public static DialogResult ShowDialog(IWin32Window owner, ref string selectedFolder)
        {
            return ShowDialog(owner, string.Empty, SpecialFolder.Desktop, false, ref selectedFolder);
        }

        public static DialogResult ShowDialog(IWin32Window owner, string description, ref string selectedFolder)
        {
            return ShowDialog(owner, description, SpecialFolder.Desktop, false, ref selectedFolder);
        }

        public static DialogResult ShowDialog(
            IWin32Window owner, 
            string description, 
            bool showNewFolderButton, 
            ref string selectedFolder)
        {
            return ShowDialog(owner, description, SpecialFolder.Desktop, showNewFolderButton, ref selectedFolder);
        }

        public static DialogResult ShowDialog(
            IWin32Window owner, 
            string description, 
            SpecialFolder rootFolder, 
            ref string selectedFolder)
        {
            return ShowDialog(owner, description, rootFolder, false, ref selectedFolder);
        }

        /// <summary>
        /// Displays the folder-browser-dialog using the newer (Vista and 'up') 'CommonOpenFileDialog' dialog.
        /// </summary>
        /// <remarks>If the machine running this code is pre-Vista (the new dialog will not work), 
        /// then it falls back to the old folder-browser-dialog</remarks>
        public static DialogResult ShowDialogVistaPlus(IWin32Window owner, string title, ref string selectedFolder)
        {
            // Forcing the classic dialog here means RunningVistaOrNewer is not checked again, so
            // control cannot bounce back into this method.
            if (!FolderBrowserDialogHelper.RunningVistaOrNewer)
            {
                return ShowDialog(owner, title, SpecialFolder.Desktop, true, true, ref selectedFolder);
            }

            DialogResult result = DialogResult.Cancel;
            using (CommonOpenFileDialog folderBrowser = new CommonOpenFileDialog())
            {
                if (!string.IsNullOrEmpty(title))
                {
                    folderBrowser.Title = title;
                }
                folderBrowser.IsFolderPicker = true;
                folderBrowser.AllowNonFileSystemItems = false;
                // The incoming selectedFolder is only the starting location. It is replaced only
                // after a folder is confirmed below.
                folderBrowser.InitialDirectory = selectedFolder;
                CommonFileDialogResult dialogResult = Microsoft.WindowsAPICodePack.Dialogs.CommonFileDialogResult.Cancel;
                //when sent an owner pass the handle, since .Netfx 3.5 sp1 (old-school) folder-browse-dialog does not support an
                //... owner, and will throw an exception ("Error while displaying the specified folder browser dialog") if you
                //... attempt to pass an owner.  
                if (owner == null)
                {
                    dialogResult = folderBrowser.ShowDialog();
                }
                else
                {
                    dialogResult = folderBrowser.ShowDialog(owner.Handle);
                }

                // This cast maps by numeric value, so it depends on CommonFileDialogResult and
                // DialogResult sharing the numbers for OK and Cancel.
                result = (DialogResult)dialogResult;
                if (result != DialogResult.Cancel)
                {
                    //get shell object that we selected: determine if it's directory or item
                    try
                    {
                        //determine if the selected object is a directory or item on a file-system
                        ShellContainer folder = folderBrowser.FileAsShellObject as ShellContainer;
                        // A selection that is not a shell container is reported as Cancel, and
                        // selectedFolder keeps its incoming value.
                        if (folder == null)
                        {
                            /*it's not a directory - e.g.: it is a file, or a network-connection, etc.*/
                            return DialogResult.Cancel;
                        }
                        else
                        {
                            /*it is a directory on the file-system: return the path*/
                            selectedFolder = folder.ParsingName;
                        }
                    }
                    //if the selected object can't be determined to be a folder for whatever reason, return 'cancelled'
                    catch (Exception exi)
                    {
                        // The failure is only traced. The caller sees Cancel and cannot tell it
                        // apart from the user cancelling.
                        System.Diagnostics.Trace.WriteLine("Swallowed exception (" + exi.GetType().Name
                            + ") Trying to get the selected object from the folder browse dialog: "
                            + exi.ToHumanReadableString(), typeof(FolderBrowserDialogHelper).Name);
                        return DialogResult.Cancel;
                    }


                }
            }
            return result;
        }

        public static DialogResult ShowDialogVistaPlus(IWin32Window owner, ref string selectedFolder)
        {
            return ShowDialogVistaPlus(owner, string.Empty, ref selectedFolder);
        }
    }
}
