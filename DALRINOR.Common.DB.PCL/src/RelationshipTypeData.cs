using System.Collections.Generic;

namespace DALRINOR.Common.DB.PCL
{
    /// <summary>
    /// Every member starts at its default: flags false, references null and Queries with all
    /// strings null. Nothing keeps HasJunctionTable and JunctionTable in step, so callers set both.
    /// </summary>
    public abstract class RelationshipTypeData
    {
        /// <summary>
        /// Protected so only derived types can be created.
        /// </summary>
        protected RelationshipTypeData()
        { }

        public IEntityDBInitializer ForeignInitializer { get; set; }

        public RelationshipQueries Queries { get; set; }
        /// <summary>
        /// This is true if the relationship requires a column in the host db table.  That column will be a foreign key.
        /// </summary>
        public bool HasForeignColumnsInHostTable { get; set; }

        /// <summary>
        /// This is true if the the relationship requires a column in the foreign table.  That colume will be a foriegn key.
        /// </summary>
        public bool HasHostColumnsInForeignTable { get; set; }

        /// <summary>
        /// All columns that are part of the relationship.  In OneToOneRelationshipData the first column is the foreign key in the host table and the second column in the primary key of the foreign table
        /// </summary>
        public IEnumerable<ColumnAttribute> RelationshipColumns { get; set; }
        /// <summary>
        /// True if a table is used to store the relationship.
        /// </summary>
        public bool HasJunctionTable { get; set; }
        /// <summary>
        /// An object containing the necessary information about a junction table (a table used to store (a) relationship(s).
        /// </summary>
        public JunctionTableDefinition JunctionTable { get; set; }
    }
}
