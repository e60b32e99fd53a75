namespace DALRINOR.Entity.View.Core.MessageHelpers
{
    /// <summary>
    /// The buttons of a message box shown through UIHelper.MessageBox, with the Windows Forms numbers.
    /// </summary>
    public enum MessageBoxButtons
    {
        OK = 0,
        YesNo = 4
    }
}
