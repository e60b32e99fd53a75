namespace VELVATEC.ZENMEDOR.Core
{
    /// <summary>
    /// Implements the blocking message-box interface by forwarding every overload to the Windows
    /// Forms MessageBox. Each call returns only after the user closes the dialog.
    /// </summary>
    public class UserInterfaceHelperNonAsync : DALRINOR.Entity.View.Core.UIHelper.IUIHelperNonAsync
    {
        public DALRINOR.Entity.View.Core.DialogResult Show(string text)
        {
            // No owner window is passed, so the dialog is not tied to any open form.
            return System.Windows.Forms.MessageBox.Show(text);
        }

        public DALRINOR.Entity.View.Core.DialogResult Show(string text, string caption)
        {
            return System.Windows.Forms.MessageBox.Show(text, caption);
        }

        public DALRINOR.Entity.View.Core.DialogResult Show(string text, string caption, DALRINOR.Entity.View.Core.MessageHelpers.MessageBoxButtons buttons)
        {
            return System.Windows.Forms.MessageBox.Show(text, caption, buttons);
        }

        public DALRINOR.Entity.View.Core.DialogResult Show(string text, string caption, DALRINOR.Entity.View.Core.MessageHelpers.MessageBoxButtons buttons, DALRINOR.Entity.View.Core.MessageHelpers.MessageBoxIcon icon)
        {
            return System.Windows.Forms.MessageBox.Show(text, caption, buttons, icon);
        }

        public DALRINOR.Entity.View.Core.DialogResult Show(string text, string caption, DALRINOR.Entity.View.Core.MessageHelpers.MessageBoxButtons buttons, DALRINOR.Entity.View.Core.MessageHelpers.MessageBoxIcon icon, DALRINOR.Entity.View.Core.MessageHelpers.MessageBoxDefaultButton defaultButton)
        {
            return System.Windows.Forms.MessageBox.Show(text, caption, buttons, icon, defaultButton);
        }

        public DALRINOR.Entity.View.Core.DialogResult Show(string text, string caption, DALRINOR.Entity.View.Core.MessageHelpers.MessageBoxButtons buttons, DALRINOR.Entity.View.Core.MessageHelpers.MessageBoxIcon icon, DALRINOR.Entity.View.Core.MessageHelpers.MessageBoxDefaultButton defaultButton, DALRINOR.Entity.View.Core.MessageHelpers.MessageBoxOptions options)
        {
            return System.Windows.Forms.MessageBox.Show(text, caption, buttons, icon, defaultButton, options);
        }

        /// <summary>
        /// When the user presses Help or F1, helpFilePath names the help file to open.
        /// </summary>
        public DALRINOR.Entity.View.Core.DialogResult Show(string text, string caption, DALRINOR.Entity.View.Core.MessageHelpers.MessageBoxButtons buttons, DALRINOR.Entity.View.Core.MessageHelpers.MessageBoxIcon icon, DALRINOR.Entity.View.Core.MessageHelpers.MessageBoxDefaultButton defaultButton, DALRINOR.Entity.View.Core.MessageHelpers.MessageBoxOptions options, string helpFilePath)
        {
            return System.Windows.Forms.MessageBox.Show(text, caption, buttons, icon, defaultButton, options, helpFilePath);
        }

        /// <summary>
        /// When displayHelpButton is true, a Help button is added to the dialog.
        /// </summary>
        public DALRINOR.Entity.View.Core.DialogResult Show(string text, string caption, DALRINOR.Entity.View.Core.MessageHelpers.MessageBoxButtons buttons, DALRINOR.Entity.View.Core.MessageHelpers.MessageBoxIcon icon, DALRINOR.Entity.View.Core.MessageHelpers.MessageBoxDefaultButton defaultButton, DALRINOR.Entity.View.Core.MessageHelpers.MessageBoxOptions options, bool displayHelpButton)
        {
            return System.Windows.Forms.MessageBox.Show(text, caption, buttons, icon, defaultButton, options, displayHelpButton);
        }

        /// <summary>
        /// The navigator chooses which part of helpFilePath is shown, such as the index or the
        /// table of contents.
        /// </summary>
        public DALRINOR.Entity.View.Core.DialogResult Show(string text, string caption, DALRINOR.Entity.View.Core.MessageHelpers.MessageBoxButtons buttons, DALRINOR.Entity.View.Core.MessageHelpers.MessageBoxIcon icon, DALRINOR.Entity.View.Core.MessageHelpers.MessageBoxDefaultButton defaultButton, DALRINOR.Entity.View.Core.MessageHelpers.MessageBoxOptions options, string helpFilePath, DALRINOR.Entity.View.Core.MessageHelpers.HelpNavigator navigator)
        {
            return System.Windows.Forms.MessageBox.Show(text, caption, buttons, icon, defaultButton, options, helpFilePath, navigator);
        }

        /// <summary>
        /// The keyword picks the topic in helpFilePath that opens when help is requested.
        /// </summary>
        public DALRINOR.Entity.View.Core.DialogResult Show(string text, string caption, DALRINOR.Entity.View.Core.MessageHelpers.MessageBoxButtons buttons, DALRINOR.Entity.View.Core.MessageHelpers.MessageBoxIcon icon, DALRINOR.Entity.View.Core.MessageHelpers.MessageBoxDefaultButton defaultButton, DALRINOR.Entity.View.Core.MessageHelpers.MessageBoxOptions options, string helpFilePath, string keyword)
        {
            return System.Windows.Forms.MessageBox.Show(text, caption, buttons, icon, defaultButton, options, helpFilePath, keyword);
        }

        public DALRINOR.Entity.View.Core.DialogResult Show(string text, string caption, DALRINOR.Entity.View.Core.MessageHelpers.MessageBoxButtons buttons, DALRINOR.Entity.View.Core.MessageHelpers.MessageBoxIcon icon, DALRINOR.Entity.View.Core.MessageHelpers.MessageBoxDefaultButton defaultButton, DALRINOR.Entity.View.Core.MessageHelpers.MessageBoxOptions options, string helpFilePath, DALRINOR.Entity.View.Core.MessageHelpers.HelpNavigator navigator, object param)
        {
            return System.Windows.Forms.MessageBox.Show(text, caption, buttons, icon, defaultButton, options, helpFilePath, navigator);
        }
    }
}
