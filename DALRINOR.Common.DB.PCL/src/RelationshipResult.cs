using System;
namespace DALRINOR.Common.DB.PCL
{
    /// <summary>
    /// Result of relationship processing
    /// </summary>
    [Obsolete("This result is implied and unnecesary to be maintained.")]
    public enum RelationshipResult
    {
        /// <summary>
        /// New junction table created
        /// </summary>
        JunctionTable,
        /// <summary>
        /// Host object stored foreign key
        /// </summary>
        AdditionalColumn,
        /// <summary>
        /// Additional column on the foreign type, but foreign key stored there
        /// </summary>
        AdditionalColumnReverse,
        /// <summary>
        /// Don't know, attribute was probably bogus
        /// </summary>
        Undefined
    }
}
