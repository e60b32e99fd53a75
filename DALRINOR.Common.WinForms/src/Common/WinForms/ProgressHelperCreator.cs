using System.Windows.Forms;
using DALRINOR.Common.PCL.Gui;

namespace DALRINOR.Common.WinForms
{
    /// <summary>
    /// Gives the portable DALRINOR.Common.PCL.Gui.ProgressHelper (used by the data layer) its
    /// WinForms form: the program sets an instance as ProgressHelper.Creator at start-up.
    /// </summary>
    public class ProgressHelperCreator : IProgressHelperCreator
    {
        public IProgressHelper GetHelper(string status)
        {
            return new ProgressHelper(status);
        }

        public IProgressHelper GetHelper(string status, int top)
        {
            return new ProgressHelper(status, top);
        }

        public IProgressHelper GetHelper()
        {
            return new ProgressHelper();
        }

        /// <summary>
        /// With useCurrentForm the window is placed over the active form, as the form-owned
        /// ProgressHelper places it.
        /// </summary>
        public IProgressHelper GetHelper(string status, bool useCurrentForm)
        {
            return useCurrentForm ? new ProgressHelper(status, Form.ActiveForm) : new ProgressHelper(status);
        }
    }
}
