// Stand-in for the Windows API Code Pack's CommonOpenFileDialog: a folder picker or file picker
// shown through the plain WinForms FolderBrowserDialog / OpenFileDialog.
using System;
using System.IO;
using System.Windows.Forms;
using Microsoft.WindowsAPICodePack.Shell;

namespace Microsoft.WindowsAPICodePack.Dialogs
{
    /// <summary>Numbered like DialogResult, so a cast between the two keeps OK and Cancel.</summary>
    public enum CommonFileDialogResult
    {
        None = 0,
        Ok = 1,
        Cancel = 2,
    }

    public class CommonOpenFileDialog : IDisposable
    {
        private string _FileName;

        public string Title { get; set; }

        public bool IsFolderPicker { get; set; }

        /// <summary>
        /// Ignored, so only file-system paths can be picked, unlike the Code Pack, which then also
        /// offers virtual shell items.
        /// </summary>
        public bool AllowNonFileSystemItems { get; set; }

        public string InitialDirectory { get; set; }

        /// <summary>The picked folder (a ShellContainer) or file (a ShellObject).</summary>
        public ShellObject FileAsShellObject
        {
            get
            {
                if (string.IsNullOrEmpty(_FileName))
                    throw new InvalidOperationException("No item has been picked.");
                return Directory.Exists(_FileName) ? new ShellContainer(_FileName) : new ShellObject(_FileName);
            }
        }

        public CommonFileDialogResult ShowDialog()
        {
            return Show(null);
        }

        public CommonFileDialogResult ShowDialog(IntPtr ownerWindowHandle)
        {
            return Show(ownerWindowHandle == IntPtr.Zero ? null : new OwnerWindow(ownerWindowHandle));
        }

        private CommonFileDialogResult Show(IWin32Window owner)
        {
            DialogResult result;
            if (IsFolderPicker)
            {
                // Title becomes the folder browser's description text, not the window title as in
                // the Code Pack's picker.
                using (var dialog = new FolderBrowserDialog { Description = Title ?? string.Empty, ShowNewFolderButton = true })
                {
                    if (!string.IsNullOrEmpty(InitialDirectory))
                        dialog.SelectedPath = InitialDirectory;
                    result = owner == null ? dialog.ShowDialog() : dialog.ShowDialog(owner);
                    if (result == DialogResult.OK)
                        _FileName = dialog.SelectedPath;
                }
            }
            else
            {
                using (var dialog = new OpenFileDialog { Title = Title ?? string.Empty, InitialDirectory = InitialDirectory ?? string.Empty })
                {
                    result = owner == null ? dialog.ShowDialog() : dialog.ShowDialog(owner);
                    if (result == DialogResult.OK)
                        _FileName = dialog.FileName;
                }
            }
            return result == DialogResult.OK ? CommonFileDialogResult.Ok : CommonFileDialogResult.Cancel;
        }

        public void Dispose()
        {
        }

        private class OwnerWindow : IWin32Window
        {
            public OwnerWindow(IntPtr handle)
            {
                Handle = handle;
            }

            public IntPtr Handle { get; }
        }
    }
}
