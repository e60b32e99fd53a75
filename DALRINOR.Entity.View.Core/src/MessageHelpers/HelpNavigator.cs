namespace DALRINOR.Entity.View.Core.MessageHelpers
{
    /// <summary>
    /// Which part of the help file a message box's Help button opens; no caller names a value yet.
    /// </summary>
    public enum HelpNavigator
    {
    }
}
