/*
 * Event data carrying the custom columns of an updated definition; NewColumns stays settable after
 * construction.
 */
using System;
using System.Collections.Generic;

namespace DALRINOR.Entity.Storage.Core.CustomFields
{
	public class CustomFieldsDefinitionChangedEventArgs : EventArgs
	{
		public CustomFieldsDefinitionChangedEventArgs(IEnumerable<ICustomColumn> newCols)
		{
			NewColumns = newCols;
		}

		public IEnumerable<ICustomColumn> NewColumns { get; set; }
	}
}
