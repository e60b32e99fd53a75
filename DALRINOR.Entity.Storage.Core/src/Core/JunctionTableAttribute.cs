/*
 * Attribute that describes a junction table by its host and foreign column names, with an optional
 * table and schema name or an append name.
 */
using System;

namespace DALRINOR.Entity.Storage.Core
{
    public sealed class JunctionTableAttribute : Attribute
    {
        /// <summary>
        /// AppendName, TableName and SchemaName start as empty strings, so a constructor that does
        /// not set them leaves them empty, not null.
        /// </summary>
        public string AppendName { get; } = "";
        public string PrimaryColumn { get; }
        public string ForeignColumn { get; }
        public string TableName { get; } = "";
        public string SchemaName { get; } = "";

        /// <summary>
        /// The host column is stored as PrimaryColumn.
        /// </summary>
        public JunctionTableAttribute(string hostColumn, string foreignColumn)
        {
            this.PrimaryColumn = hostColumn;
            this.ForeignColumn = foreignColumn;
        }

        public JunctionTableAttribute(string hostColumn, string foreignColumn, string tableName, string schemaName)
        {
            this.PrimaryColumn = hostColumn;
            this.ForeignColumn = foreignColumn;
            this.TableName = tableName;
            this.SchemaName = schemaName;
        }

        public JunctionTableAttribute(string hostColumn, string foreignColumn, string appendName)
        {
            this.PrimaryColumn = hostColumn;
            this.AppendName = appendName;
            this.ForeignColumn = foreignColumn;
        }
    }
}
