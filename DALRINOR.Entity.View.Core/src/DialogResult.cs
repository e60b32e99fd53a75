namespace DALRINOR.Entity.View.Core
{
    /// <summary>
    /// The answer a dialog shown through UIHelper gives. OK, Cancel and Yes carry the Windows Forms
    /// numbers, so a Windows Forms result casts straight across; Apply has none there and takes the
    /// next free number.
    /// </summary>
    public enum DialogResult
    {
        OK = 1,
        Cancel = 2,
        Yes = 6,
        Apply = 8
    }
}
