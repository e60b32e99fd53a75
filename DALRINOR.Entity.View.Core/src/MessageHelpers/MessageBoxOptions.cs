namespace DALRINOR.Entity.View.Core.MessageHelpers
{
    /// <summary>
    /// Display options of a message box shown through UIHelper.MessageBox; no caller names a value
    /// yet.
    /// </summary>
    public enum MessageBoxOptions
    {
    }
}
