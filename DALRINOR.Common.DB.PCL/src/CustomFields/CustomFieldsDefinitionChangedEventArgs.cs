/*
 * Carries the custom columns from a completed definition change; NewColumns stays settable, so a
 * handler may replace the collection.
 */
using System;
using System.Collections.Generic;

namespace DALRINOR.Common.DB.PCL.CustomFields
{
	public class CustomFieldsDefinitionChangedEventArgs : EventArgs
	{
		public CustomFieldsDefinitionChangedEventArgs( IEnumerable<ICustomColumn> newCols )
		{
			NewColumns = newCols;
		}

		public IEnumerable<ICustomColumn> NewColumns { get; set; }
	}
}
