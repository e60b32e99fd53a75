 /*
  * Hands a pending custom field definition change to its handlers: the columns to add, the columns
  * to remove, the database transaction the change runs in, and the helper to work with.
  */
 using System;
using System.Collections.Generic;
using System.Data.Common;

namespace DALRINOR.Common.DB.PCL.CustomFields
{
	public class CustomFieldsDefinitionChangingEventArgs : EventArgs
	{
		public CustomFieldsDefinitionChangingEventArgs(IEnumerable<ICustomColumn> newColumns, IEnumerable<ICustomColumn> removedColumns, DbTransaction dbTransaction, ICustomFieldHelper customFieldHelper)
		{
			// Each argument is stored as given, with no null checks.
			NewColumns = newColumns;
			RemovedColumns = removedColumns;
			DBTransaction = dbTransaction;
			CustomFieldHelper = customFieldHelper;
		}

		public IEnumerable<ICustomColumn> NewColumns { get; }

		public IEnumerable<ICustomColumn> RemovedColumns { get; }

		public DbTransaction DBTransaction { get; }

		public ICustomFieldHelper CustomFieldHelper { get; }
	}
}
