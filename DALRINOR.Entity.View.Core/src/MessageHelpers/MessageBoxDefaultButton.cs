namespace DALRINOR.Entity.View.Core.MessageHelpers
{
    /// <summary>
    /// Which button of a message box shown through UIHelper.MessageBox has the focus; no caller
    /// names a value yet.
    /// </summary>
    public enum MessageBoxDefaultButton
    {
    }
}
