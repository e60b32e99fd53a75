/*
 * Carries every setting DataTableForm reads in its constructor and at load. The defaults give an
 * OK/Cancel dialog with the control box shown and the clear button hidden.
 */
using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using DALRINOR.WinForms.Controls.Properties;

namespace DALRINOR.Common.WinForms
{
    public class DataTableFormArguments
    {
        /// <summary>
        /// DataTable stays null here and must be set before the form is built, because
        /// DataTableForm's constructor rejects a null table.
        /// </summary>
        public DataTableFormArguments()
        {
            ShowFormControlButton = true;
            ShowCancelButton = true;
            ShowClearLoginButton = false;
            ShowOKButton = true;
            OKButtonText = "OK";
            CancelButtonText = "Cancel";
            OKButtonImage = Resources.accept;
            CancelButtonImage = Resources.cancel;
            OKButtonDialogResult = DialogResult.OK;
            CancelButtonDialogResult = DialogResult.Cancel;
            // Ignore is the result the clear button reports, so callers can tell it apart from OK
            // and Cancel.
            ClearLoginButtonDialogResult = DialogResult.Ignore;
            OKButtonClickEventHandler = null;
            CancelButtonClickEventHandler = null;
            FormCaption = "Data Table Form";
            Message = string.Empty;
            GridInitializationDelegate = null;
            DataTable = null;
        }
        public bool ShowFormControlButton { get; set; }
        public bool ShowCancelButton { get; set; }
        public bool ShowClearLoginButton { get; set; }
        public bool ShowOKButton { get; set; }
        public string OKButtonText { get; set; }
        public string CancelButtonText { get; set; }
        public Image OKButtonImage { get; set; }
        public Image CancelButtonImage { get; set; }
        public DialogResult OKButtonDialogResult { get; set; }
        public DialogResult CancelButtonDialogResult { get; set; }
        public DialogResult ClearLoginButtonDialogResult { get; set; }
        /// <summary>
        /// Click handlers are optional. Each runs after the form's DialogResult is set and before
        /// the form closes.
        /// </summary>
        public EventHandler OKButtonClickEventHandler { get; set; }
        public EventHandler CancelButtonClickEventHandler { get; set; }
        public EventHandler ClearLoginButtonClickEventHandler { get; set; }
        public string FormCaption { get; set; }
        public string Message { get; set; }
        /// <summary>
        /// Called at load with the form and its grid. Binding a source there means DataTable is not
        /// bound.
        /// </summary>
        public DataTableFormInitializeEventHandler GridInitializationDelegate { get; set; }
        public DataTable DataTable { get; set; }

    }
}
