namespace DALRINOR.Entity.Storage
{
    /// <summary>
    /// This is a key field to identify the function an argument's value is used for within a View
    /// </summary>
    public enum DBViewArgument
    {
        /// <summary>
        /// Marks an argument that selects the latest entry.
        /// </summary>
        MostRecent,
        LeastRecent,
        OrderBy
    }
}
