using System.Windows.Forms;

namespace DALRINOR.Common.WinForms
{
    /// <summary>
    /// The WinForms side of DALRINOR.Common.PCL.IPlatformUtils, with the one member its callers read
    /// (DALRINOR.Entity.View.WinForms's CALBase): the form a dialog opens over, the active one, as ProgressHelperCreator places its window.
    /// </summary>
    public static class PlatformUtils
    {
        public static Form CurrentForm => Form.ActiveForm;
    }
}
