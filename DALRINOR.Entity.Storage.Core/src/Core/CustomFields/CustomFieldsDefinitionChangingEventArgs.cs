/*
 * Event data that bundles the custom columns being added and removed with a database transaction
 * and a custom-field helper, so that a handler can do its own database work on that same
 * transaction. All four values are fixed when the object is built.
 */
using System.Collections.Generic;
using System.Data.Common;

namespace DALRINOR.Entity.Storage.Core.CustomFields
{
	public class CustomFieldsDefinitionChangingEventArgs : System.EventArgs
	{
		public IEnumerable<ICustomColumn> NewColumns { get; }
		public IEnumerable<ICustomColumn> RemovedColumns { get; }
		/// <summary>
		/// The database transaction.
		/// </summary>
		public DbTransaction DBTransaction { get; }
		public ICustomFieldHelper CustomFieldHelper { get; }

		public CustomFieldsDefinitionChangingEventArgs(IEnumerable<ICustomColumn> newColumns,
			IEnumerable<ICustomColumn> removedColumns, DbTransaction dbTransaction, ICustomFieldHelper customFieldHelper)
		{
			NewColumns = newColumns;
			RemovedColumns = removedColumns;
			this.DBTransaction = dbTransaction;
			this.CustomFieldHelper = customFieldHelper;
		}
	}
}
