/*
 * Shows a read-only, single-row-select grid of a DataTable with configurable OK and Cancel buttons
 * and a clear button hidden by default, all driven by one DataTableFormArguments object kept for
 * the form's lifetime. The constructor validates and applies the arguments. Load lets an optional
 * callback configure the grid, then binds the table if the callback bound nothing. Each button
 * sets the form's DialogResult from its own button, runs the matching optional handler, then
 * closes.
 */
using System;
using DALRINOR.Common.Extensions.PCL;
using DALRINOR.Common.PCL;
using DALRINOR.WinForms.Controls;

namespace DALRINOR.Common.WinForms
{
    public partial class DataTableForm : DALRINORBaseForm
    {
        /// <summary>
        ///     Prevent empty constructor use...
        /// </summary>
        private DataTableForm()
        {
            InitializeComponent();
        }

        /// <exception cref="ArgumentNullException"></exception>
        /// <exception cref="ArgumentException"></exception>
        public DataTableForm(DataTableFormArguments args) : this()
        {
            if (args == null)
            {
                throw new ArgumentNullException(nameof(args), "Parameter 'args' can not be null.");
            }

            // The window control box counts as a way out, so a form showing only it is accepted;
            // the clear button does not count.
            if (!args.ShowCancelButton && !args.ShowFormControlButton && !args.ShowOKButton)
            {
                throw new ArgumentException("At least one of the buttons must be shown.");
            }

            // Checked here even though a grid callback may bind its own source at load.
            if (args.DataTable == null)
            {
                throw new ArgumentException("DataTable must be specified.");
            }

            _Arguments = args;

            Text = _Arguments.FormCaption;

            _PromptLabel.Text = _Arguments.Message;
            // A message made only of whitespace hides the prompt.
            _PromptLabel.Visible = !_PromptLabel.Text.Trim().IsNullOrEmpty();

            _OKButton.Text = _Arguments.OKButtonText;
            _OKButton.Image = _Arguments.OKButtonImage;
            _OKButton.DialogResult = _Arguments.OKButtonDialogResult;
            _OKButton.Visible = _Arguments.ShowOKButton;

            _CancelButton.Text = _Arguments.CancelButtonText;
            _CancelButton.Image = _Arguments.CancelButtonImage;
            _CancelButton.DialogResult = _Arguments.CancelButtonDialogResult;
            _CancelButton.Visible = _Arguments.ShowCancelButton;

            _ClearLoginButton.Visible = _Arguments.ShowClearLoginButton;
            _ClearLoginButton.DialogResult = _Arguments.ClearLoginButtonDialogResult;

            // Hiding the control box also removes the title-bar close button.
            ControlBox = _Arguments.ShowFormControlButton;
        }

        public DataTableFormArguments Arguments => _Arguments;

    private void _CancelButton_Click(object sender, EventArgs e)
    {
        try
        {
            DialogResult = _CancelButton.DialogResult;
            // The handler runs with the form's result already chosen. If it throws, Close is
            // skipped and the error is shown through PortableUtils.DisplayException with this
            // form.
            _Arguments.CancelButtonClickEventHandler?.Invoke(sender, e);
            Close();
        }
        catch (Exception ex)
        {
            PortableUtils.DisplayException(ex, this);
        }
    }

    private void DataTableForm_Load(object sender, EventArgs e)
    {
        try
        {
            Utilities.ScaleFormControlImages(this);
            // The callback gets this form and the grid. If it leaves DataSource null, the argument
            // table is bound; otherwise the source it set stays.
            if (_Arguments.GridInitializationDelegate != null)
            {
                var args = new DataTableFormInitializeEventArgs(this, _Grid);
                _Arguments.GridInitializationDelegate?.Invoke(args);
            }

            if (_Grid.DataSource == null)
            {
                _Grid.DataSource = _Arguments.DataTable;
            }
        }
        catch (Exception ex)
        {
            PortableUtils.DisplayException(ex, this);
        }
    }

    private void _OKButton_Click(object sender, EventArgs e)
    {
        try
        {
            DialogResult = _OKButton.DialogResult;
            _Arguments.OKButtonClickEventHandler?.Invoke(sender, e);
            Close();
        }
        catch (Exception ex)
        {
            PortableUtils.DisplayException(ex, this);
        }
    }

    private void _ClearLoginButton_Click(object sender, EventArgs e)
    {
        try
        {
            DialogResult = _ClearLoginButton.DialogResult;
            _Arguments.ClearLoginButtonClickEventHandler?.Invoke(sender, e);
            Close();
        }
        catch (Exception ex)
        {
            PortableUtils.DisplayException(ex, this);
        }
    }
}
}
