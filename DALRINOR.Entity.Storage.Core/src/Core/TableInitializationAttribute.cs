using System;

namespace DALRINOR.Entity.Storage.Core
{
    /// <summary>
    /// Used to control certain Schema "Setting." Use this if you need to control how and what
    /// is initialized in the database.
    /// </summary>
    public sealed class TableInitializationAttribute : Attribute
    {
        /// <summary>
        /// Do not worry about making any schema changes. This means no columns added or removed etc.
        /// Use the auto generated values that are pulled from the Metadata.
        /// </summary>
        public bool SkipSchemaChanges { get; set; }

        /// <summary>
        /// Indicates that the table should not be initialized for DML.
        /// You would use this for something such as an entiry SQLView (ReadDataOnly and SkipSchemaChanges).
        /// </summary>
        public bool ReadDataOnly { get; set; }

        /// <summary>
        /// Empty by default. A value here is meant as select filter text for the table.
        /// </summary>
        public string SelectWhereClause { get; set; } = "";
    }
}
