namespace DALRINOR.Common.PCL
{
    /// <summary>
    /// IsVisible is 0, so it is the value of an unset field.
    /// </summary>
    public enum PropertyDependency
    {
        IsVisible,
        IsEnabled,
        TextColor,
        BackColor,
        IsExpanded,
        DisplayName
    }
}
