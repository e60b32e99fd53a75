/*
 * Marks a property with the table and schema of a foreign lookup; the constructor takes the table
 * first, then the schema.
 */
using System;

namespace DALRINOR.Common.DB.PCL.Beta
{
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class ForeignLookupAttribute : Attribute
    {
        public string Schema { get; }

        public string Table { get; }

        public ForeignLookupAttribute(string tableName, string schema)
        {
            Table = tableName;

            Schema = schema;
        }
    }
}
