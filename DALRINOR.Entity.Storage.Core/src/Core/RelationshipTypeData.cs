/*
 * A settable description of a relationship. It holds the foreign initializer, the constraint
 * queries, which side holds the columns, and an optional junction table with its flag.
 */
using System.Collections.Generic;

namespace DALRINOR.Entity.Storage.Core
{
	public abstract class RelationshipTypeData
	{
		protected RelationshipTypeData()
		{
		}

		public IEntityDBInitializer ForeignInitializer { get; set; }
		public RelationshipQueries Queries { get; set; }
		public bool HasForeignColumnsInHostTable { get; set; }
		public bool HasHostColumnsInForeignTable { get; set; }
		public IEnumerable<ColumnAttribute> RelationshipColumns { get; set; }
		public bool HasJunctionTable { get; set; }
		public JunctionTableDefinition JunctionTable { get; set; }
	}
}
