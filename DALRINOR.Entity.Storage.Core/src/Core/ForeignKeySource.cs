/*
 * An immutable description of one foreign key: the referencing table and column name, and the
 * referenced table and column. ForeignKeyInitializer reads it to build the constraint scripts.
 */
namespace DALRINOR.Entity.Storage.Core
{
	public class ForeignKeySource
	{
		public TableAttribute ReferencingTable { get; }
		public string ColumnName { get; }
		public TableAttribute ReferencedTableTable { get; }
		public ColumnAttribute ReferencedColumn { get; }

		public ForeignKeySource(TableAttribute referencingTable, string colName,
			TableAttribute referencedTable, ColumnAttribute referencedColumn)
		{
			ReferencingTable = referencingTable;
			ColumnName = colName;
			ReferencedTableTable = referencedTable;
			ReferencedColumn = referencedColumn;
		}
	}
}
