namespace DALRINOR.Entity.Core
{
    /// <summary>
    /// The type of entity dependency for this propert
    /// </summary>
    public enum PropertyDependency
    {
        /// <summary>
        /// Determines whether the property should be shown.
        /// </summary>
        IsVisible = 0,
        /// <summary>
        /// Determines whether the property should be editable or read-only.
        /// </summary>
        IsEnabled = 1,
        /// <summary>
        /// Determines the text color of the property   
        /// </summary>
        TextColor = 2,
        /// <summary>
        /// Determines the back color of the property
        /// </summary>
        BackColor = 3,
        /// <summary>
        /// Determines whether the group of properties should be shown or not.
        /// </summary>
        IsExpanded = 4,
        /// <summary>
        /// Determines the display name of the property
        /// </summary>
        DisplayName = 5
    }
}
