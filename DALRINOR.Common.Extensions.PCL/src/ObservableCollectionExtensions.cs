/*
 * Adds the items to an ObservableCollection one at a time, in enumeration order, through its Add
 * method.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace DALRINOR.Common.Extensions.PCL
{
	public static class ObservableCollectionExtensions
	{
		public static void AddRange <T>(this ObservableCollection<T> coll, IEnumerable<T> items)
		{
			foreach(var item in items)
			{
				coll.Add(item);
			}
		}
	}
}
