/*
 * Adapts the DALRINOR message-box contract to Windows Forms. Each Show overload passes its text
 * and caption straight to System.Windows.Forms.MessageBox.Show and converts each DALRINOR enum
 * argument to its WinForms counterpart with a plain cast. The WinForms call is modal, so each
 * method blocks until the user closes the box, then casts the WinForms DialogResult back to the
 * DALRINOR type. The class holds no state, and UserInterfaceHelper's constructor installs an
 * instance as UIHelper.MessageBox.
 */
namespace VELVATEC.ZENMEDOR.Core
{
    /// <summary>
    /// Enum casts convert by underlying integer value, not by name, so every DALRINOR enum used
    /// here must keep the same numbers as its WinForms counterpart. For example, when the user
    /// clicks Yes, WinForms returns DialogResult.Yes (6), and the cast yields whichever DALRINOR
    /// DialogResult member has value 6. A value with no WinForms match passes through as an
    /// undefined number, and WinForms checks these arguments and can throw for one it does not
    /// define.
    /// </summary>
    public class UserInterfaceHelperNonAsync : DALRINOR.Entity.View.Core.UIHelper.IUIHelperNonAsync
    {
        /// <summary>
        /// Shows a box with only an OK button and no caption, so the usual result is WinForms OK
        /// (1), cast back by number.
        /// </summary>
        public DALRINOR.Entity.View.Core.DialogResult Show(string text)
        {
            return (DALRINOR.Entity.View.Core.DialogResult)System.Windows.Forms.MessageBox.Show(text);
        }

        /// <summary>
        /// Adds a title-bar caption and still shows only an OK button.
        /// </summary>
        public DALRINOR.Entity.View.Core.DialogResult Show(string text, string caption)
        {
            return (DALRINOR.Entity.View.Core.DialogResult)System.Windows.Forms.MessageBox.Show(text, caption);
        }

        /// <summary>
        /// The buttons value picks the button set. For example, a Yes/No set returns Yes or No, or
        /// Cancel if the set includes Cancel.
        /// </summary>
        public DALRINOR.Entity.View.Core.DialogResult Show(string text, string caption, DALRINOR.Entity.View.Core.MessageHelpers.MessageBoxButtons buttons)
        {
            return (DALRINOR.Entity.View.Core.DialogResult)System.Windows.Forms.MessageBox.Show(text, caption, (System.Windows.Forms.MessageBoxButtons)buttons);
        }

        /// <summary>
        /// The icon value selects the system icon shown beside the text, and with it the system
        /// sound played.
        /// </summary>
        public DALRINOR.Entity.View.Core.DialogResult Show(string text, string caption, DALRINOR.Entity.View.Core.MessageHelpers.MessageBoxButtons buttons, DALRINOR.Entity.View.Core.MessageHelpers.MessageBoxIcon icon)
        {
            return (DALRINOR.Entity.View.Core.DialogResult)System.Windows.Forms.MessageBox.Show(text, caption, (System.Windows.Forms.MessageBoxButtons)buttons, (System.Windows.Forms.MessageBoxIcon)icon);
        }

        /// <summary>
        /// The defaultButton value chooses which button (first, second or third) has focus when the
        /// box opens, so Enter activates it.
        /// </summary>
        public DALRINOR.Entity.View.Core.DialogResult Show(string text, string caption, DALRINOR.Entity.View.Core.MessageHelpers.MessageBoxButtons buttons, DALRINOR.Entity.View.Core.MessageHelpers.MessageBoxIcon icon, DALRINOR.Entity.View.Core.MessageHelpers.MessageBoxDefaultButton defaultButton)
        {
            return (DALRINOR.Entity.View.Core.DialogResult)System.Windows.Forms.MessageBox.Show(text, caption, (System.Windows.Forms.MessageBoxButtons)buttons, (System.Windows.Forms.MessageBoxIcon)icon, (System.Windows.Forms.MessageBoxDefaultButton)defaultButton);
        }

        /// <summary>
        /// The options value is a set of flags, such as right-aligned or right-to-left text.
        /// Because the cast keeps every bit, combined flags pass through unchanged.
        /// </summary>
        public DALRINOR.Entity.View.Core.DialogResult Show(string text, string caption, DALRINOR.Entity.View.Core.MessageHelpers.MessageBoxButtons buttons, DALRINOR.Entity.View.Core.MessageHelpers.MessageBoxIcon icon, DALRINOR.Entity.View.Core.MessageHelpers.MessageBoxDefaultButton defaultButton, DALRINOR.Entity.View.Core.MessageHelpers.MessageBoxOptions options)
        {
            return (DALRINOR.Entity.View.Core.DialogResult)System.Windows.Forms.MessageBox.Show(text, caption, (System.Windows.Forms.MessageBoxButtons)buttons, (System.Windows.Forms.MessageBoxIcon)icon, (System.Windows.Forms.MessageBoxDefaultButton)defaultButton, (System.Windows.Forms.MessageBoxOptions)options);
        }

        /// <summary>
        /// A helpFilePath adds a Help button that opens that help file.
        /// </summary>
        public DALRINOR.Entity.View.Core.DialogResult Show(string text, string caption, DALRINOR.Entity.View.Core.MessageHelpers.MessageBoxButtons buttons, DALRINOR.Entity.View.Core.MessageHelpers.MessageBoxIcon icon, DALRINOR.Entity.View.Core.MessageHelpers.MessageBoxDefaultButton defaultButton, DALRINOR.Entity.View.Core.MessageHelpers.MessageBoxOptions options, string helpFilePath)
        {
            return (DALRINOR.Entity.View.Core.DialogResult)System.Windows.Forms.MessageBox.Show(text, caption, (System.Windows.Forms.MessageBoxButtons)buttons, (System.Windows.Forms.MessageBoxIcon)icon, (System.Windows.Forms.MessageBoxDefaultButton)defaultButton, (System.Windows.Forms.MessageBoxOptions)options, helpFilePath);
        }

        /// <summary>
        /// Shows a Help button without naming any help file when displayHelpButton is true.
        /// </summary>
        public DALRINOR.Entity.View.Core.DialogResult Show(string text, string caption, DALRINOR.Entity.View.Core.MessageHelpers.MessageBoxButtons buttons, DALRINOR.Entity.View.Core.MessageHelpers.MessageBoxIcon icon, DALRINOR.Entity.View.Core.MessageHelpers.MessageBoxDefaultButton defaultButton, DALRINOR.Entity.View.Core.MessageHelpers.MessageBoxOptions options, bool displayHelpButton)
        {
            return (DALRINOR.Entity.View.Core.DialogResult)System.Windows.Forms.MessageBox.Show(text, caption, (System.Windows.Forms.MessageBoxButtons)buttons, (System.Windows.Forms.MessageBoxIcon)icon, (System.Windows.Forms.MessageBoxDefaultButton)defaultButton, (System.Windows.Forms.MessageBoxOptions)options, displayHelpButton);
        }

        /// <summary>
        /// The navigator value chooses which part of the help file opens, such as the table of
        /// contents, the index or a search.
        /// </summary>
        public DALRINOR.Entity.View.Core.DialogResult Show(string text, string caption, DALRINOR.Entity.View.Core.MessageHelpers.MessageBoxButtons buttons, DALRINOR.Entity.View.Core.MessageHelpers.MessageBoxIcon icon, DALRINOR.Entity.View.Core.MessageHelpers.MessageBoxDefaultButton defaultButton, DALRINOR.Entity.View.Core.MessageHelpers.MessageBoxOptions options, string helpFilePath, DALRINOR.Entity.View.Core.MessageHelpers.HelpNavigator navigator)
        {
            return (DALRINOR.Entity.View.Core.DialogResult)System.Windows.Forms.MessageBox.Show(text, caption, (System.Windows.Forms.MessageBoxButtons)buttons, (System.Windows.Forms.MessageBoxIcon)icon, (System.Windows.Forms.MessageBoxDefaultButton)defaultButton, (System.Windows.Forms.MessageBoxOptions)options, helpFilePath, (System.Windows.Forms.HelpNavigator)navigator);
        }

        /// <summary>
        /// The keyword value opens the help file at the topic indexed under that keyword.
        /// </summary>
        public DALRINOR.Entity.View.Core.DialogResult Show(string text, string caption, DALRINOR.Entity.View.Core.MessageHelpers.MessageBoxButtons buttons, DALRINOR.Entity.View.Core.MessageHelpers.MessageBoxIcon icon, DALRINOR.Entity.View.Core.MessageHelpers.MessageBoxDefaultButton defaultButton, DALRINOR.Entity.View.Core.MessageHelpers.MessageBoxOptions options, string helpFilePath, string keyword)
        {
            return (DALRINOR.Entity.View.Core.DialogResult)System.Windows.Forms.MessageBox.Show(text, caption, (System.Windows.Forms.MessageBoxButtons)buttons, (System.Windows.Forms.MessageBoxIcon)icon, (System.Windows.Forms.MessageBoxDefaultButton)defaultButton, (System.Windows.Forms.MessageBoxOptions)options, helpFilePath, keyword);
        }

        /// <summary>
        /// Uses helpFilePath and navigator as in the navigator overload above, and casts every enum
        /// by number under the same rule.
        /// </summary>
        public DALRINOR.Entity.View.Core.DialogResult Show(string text, string caption, DALRINOR.Entity.View.Core.MessageHelpers.MessageBoxButtons buttons, DALRINOR.Entity.View.Core.MessageHelpers.MessageBoxIcon icon, DALRINOR.Entity.View.Core.MessageHelpers.MessageBoxDefaultButton defaultButton, DALRINOR.Entity.View.Core.MessageHelpers.MessageBoxOptions options, string helpFilePath, DALRINOR.Entity.View.Core.MessageHelpers.HelpNavigator navigator, object param)
        {
            return (DALRINOR.Entity.View.Core.DialogResult)System.Windows.Forms.MessageBox.Show(text, caption, (System.Windows.Forms.MessageBoxButtons)buttons, (System.Windows.Forms.MessageBoxIcon)icon, (System.Windows.Forms.MessageBoxDefaultButton)defaultButton, (System.Windows.Forms.MessageBoxOptions)options, helpFilePath, (System.Windows.Forms.HelpNavigator)navigator);
        }
    }
}
