using System;
using System.Windows.Forms;
using DALRINOR.Common.Utils;

namespace VELVATEC.ZENMEDOR
{
    /// <summary>
    /// ex.DisplayException(form, dieHard): the overload MainForm calls beside DALRINOR.Common.Utils.ExceptionExtensions'
    /// (ex, form); shows the exception as CommonUtils.DisplayException does, and with dieHard ends the program after it.
    /// </summary>
    internal static class ExceptionExtensions
    {
        internal static void DisplayException(this Exception ex, Form hostingForm, bool dieHard)
        {
            CommonUtils.DisplayException(ex, hostingForm, dieHard);
        }
    }
}
