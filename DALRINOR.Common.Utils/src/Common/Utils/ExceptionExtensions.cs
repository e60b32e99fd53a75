using System;
using System.Windows.Forms;

namespace DALRINOR.Common.Utils
{
    /// <summary>
    /// ex.DisplayException(form): shows the exception over the given form, as
    /// CommonUtils.DisplayException does.
    /// </summary>
    public static class ExceptionExtensions
    {
        public static void DisplayException(this Exception ex, Form hostingForm)
        {
            CommonUtils.DisplayException(ex, hostingForm);
        }
    }
}
