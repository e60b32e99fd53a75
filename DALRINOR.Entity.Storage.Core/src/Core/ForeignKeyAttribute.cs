using System;

namespace DALRINOR.Entity.Storage.Core
{
    /// <summary>
    /// This is attribute will place a foreign key constraint on the column it is placed on. The value supplied should be
    /// the name of the primary key table and it's identifying column (usually the Schema).Table.Column. Example dbo.Users.UserID
    /// would be both the prop name and column name.
    /// </summary>
    public sealed class ForeignKeyAttribute : Attribute
    {
        /// <summary>
        /// Holds the given name as it stands. Nothing here checks that it exists.
        /// </summary>
        public string PropertyName { get; }

        public ForeignKeyAttribute(string propName)
        {
            PropertyName = propName;
        }
    }
}
