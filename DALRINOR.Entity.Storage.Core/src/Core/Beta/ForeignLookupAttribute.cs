/*
 * Defines an attribute that is allowed only on properties. Its constructor stores a table name and
 * a schema, which it exposes as the read-only Table and Schema properties.
 */
using System;

namespace DALRINOR.Entity.Storage.Core.Beta
{
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class ForeignLookupAttribute : Attribute
    {
        public string Table { get; }
        public string Schema { get; }

        public ForeignLookupAttribute(string tableName, string schema)
        {
            Table = tableName;
            Schema = schema;
        }
    }
}
