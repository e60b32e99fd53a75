namespace DALRINOR.Entity.View.Core.MessageHelpers
{
    /// <summary>
    /// The icon of a message box shown through UIHelper.MessageBox, with the Windows Forms numbers.
    /// </summary>
    public enum MessageBoxIcon
    {
        Warning = 48
    }
}
