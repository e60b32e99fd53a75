namespace DALRINOR.Entity.Storage
{
    /// <summary>
    /// Tells a search front end how a criteria value should be presented to the user.
    /// </summary>
    public enum EntityCriteriaDisplayType
    {
        /// <summary>
        /// Signals that the value should be displayed as a range (e.g. a Date).
        /// </summary>
        Range,
    
        /// <summary>
        /// Signals that the value should be displayed as a single value.
        /// </summary>
        Value,
    
        /// <summary>
        /// Signals that the value should be displayed as a SearchField.
        /// </summary>
        SearchField,
    }
}
