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
        DisplayName,
        // The names the grid and the entity parts use for the same dependencies.
        VisualVisibleDependency = IsVisible,
        Visible = IsVisible,
        VisualEnabledDependency = IsEnabled,
        Editable = IsEnabled,
        VisualFontColorDependency = TextColor,
        VisualBackgroundColorDependency = BackColor,
        DefaultExpandedDependency = IsExpanded,
        // The dependant property's default value follows the named property.
        DefaultValueDependency = DisplayName + 1
    }
}
