/*
 * DBSetCache stores the cached entities as untyped objects and raises Refreshed whenever they are
 * replaced or cleared. DBSetCache<T> fills the store from typed values and reads it back by
 * casting.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace DALRINOR.Entity.Storage.Core
{
	public class DBSetCache : IDBSetCache
	{
		public IEnumerable<object> ValueObjects { get; protected set; }

		public void Reset()
		{
			ValueObjects = null;
			OnRefreshed();
		}

		public event EventHandler Refreshed;

		protected virtual void OnRefreshed()
		{
			Refreshed?.Invoke(this, EventArgs.Empty);
		}
	}

	public class DBSetCache<T> : DBSetCache where T : IEntityModel
	{
		public void SetValues(IEnumerable<T> values)
		{
			// The values are copied into a new list, so later changes to the source sequence do
			// not reach the cache.
			var cachedValues = new List<object>();

			foreach (var value in values)
				cachedValues.Add(value);

			ValueObjects = cachedValues;

			OnRefreshed();
		}

		public IEnumerable<T> Values
		{
			get
			{
				// This getter is lazy. When the cache is not populated, ValueObjects is null and
				// enumeration throws, so check IsPopulated first.
				foreach (var vO in ValueObjects)
					yield return (T) vO;
			}
		}

		public bool IsPopulated => ValueObjects != null;
	}
}
