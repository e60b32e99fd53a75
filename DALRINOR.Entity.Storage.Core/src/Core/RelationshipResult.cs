namespace DALRINOR.Entity.Storage.Core
{
    /// <summary>
    /// Assumes ForeignAttribute is set, of course.
    /// </summary>
    [System.Obsolete("This result is implied and unnecesary to be maintained.")]
    public enum RelationshipResult
    {
        /// <summary>
        /// Represents use of 'Collection Relationship and JunctionTable ForeignAttribute properties.
        /// </summary>
        JunctionTable,
        /// <summary>
        /// Represents use of only AdditionalColumnName ForeignAttribute properties. This should be defined on a propert of type collection (e.g. 1 to many).
        /// </summary>
        AdditionalColumn,
        AdditionalColumnReverse,
        /// <summary>
        /// Undefined is the last member, so the default of zero is JunctionTable and not Undefined.
        /// </summary>
        Undefined,
    }
}
