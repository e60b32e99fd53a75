/*
 * Wraps a list of T in a binding list that bound controls can sort by any browsable property of T,
 * reorder item by item, and query for column descriptors. Sorting runs through ApplySortCore,
 * which every public Sort overload calls with a stored or newly looked-up descriptor and
 * direction, then raises one Reset so bound views reload. The browsable property collection is
 * cached in _PublicProperties, shared by name lookup and GetItemProperties, and rebuilt whenever
 * SortColumns changes. SortableMovableBindingList adds its own index checks and moves through the
 * Items collection.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows.Forms;
using System.ComponentModel;

using DALRINOR.Common.PCL.BindingLists;
using DALRINOR.Common.Extensions.PCL;

// Sources:
// http://www.codeproject.com/cs/library/sortable_bindinglist.asp
// http://support.microsoft.com/default.aspx?scid=kb;en-us;327302

namespace DALRINOR.Common.WinForms.BindingLists
{
	[Serializable]
	public class SortableBindingList<T> : SerializableBindingList<T>, IMovableList<T>, ITypedList
	{
		private bool _IsSorted;
		private ListSortDirection _SortDirection;

		/// <summary>
		/// When true, the cached column descriptors are put in alphabetical order by property name,
		/// which changes the column order grids build from GetItemProperties.
		/// </summary>
		private bool _SortColumns = true;

		/// <summary>
		/// Neither field is serialized, so both are null after deserialization: _PublicProperties
		/// is rebuilt on first lookup, while _SortProperty stays null until a named Sort call sets
		/// it.
		/// </summary>
		[NonSerialized]
		private PropertyDescriptorCollection _PublicProperties;
		[NonSerialized]
		private PropertyDescriptor _SortProperty;


		public SortableBindingList()
		{
			CommonCtorInitialize();
		}

		public SortableBindingList(IList<T> items)
			: base(items)
		{
			CommonCtorInitialize();
		}

		/// <summary>
		/// The sequence is copied into a new List&lt;T&gt; first; a null sequence makes ToList
		/// throw ArgumentNullException.
		/// </summary>
		public SortableBindingList(IEnumerable<T> items)
			: base(items.ToList())
		{
			CommonCtorInitialize();
		}

		private void CommonCtorInitialize()
		{
			// Always set this to true for SortableBindingList<T>
			_SortColumns = true;
			_PublicProperties = GetPublicBrowsableProperties();
		}

		protected override bool IsSortedCore
		{
			[System.Diagnostics.DebuggerStepThrough]
			get { return _IsSorted; }
		}

		protected override PropertyDescriptor SortPropertyCore
		{
			get { return _SortProperty; }
		}

		protected override ListSortDirection SortDirectionCore
		{
			get { return _SortDirection; }
		}



		public bool SortColumns
		{
			get { return _SortColumns; }
			set
			{
				if (value != _SortColumns)
				{
					// if we're changing settings, re-sort
					_SortColumns = value;
					_PublicProperties = GetPublicBrowsableProperties();
					// PropertyDescriptorChanged with index -1 tells bound controls the column set
					// changed, so a grid can rebuild its columns in the new order.
					OnListChanged(new ListChangedEventArgs(ListChangedType.PropertyDescriptorChanged, -1));
				}
			}
		}

		protected override bool SupportsSortingCore
		{
			[System.Diagnostics.DebuggerStepThrough]
			get { return true; }
		}

		protected override void ApplySortCore(PropertyDescriptor property, ListSortDirection direction)
		{
			// Sorting needs List<T>.Sort; if Items is another IList<T>, or property is null, the
			// descriptor and direction are still stored but IsSortedCore stays false and no event
			// is raised.
			var items = Items as List<T>;
			this._IsSorted = false;
			this._SortProperty = property;
			this._SortDirection = direction;
			if (items != null && property != null)
			{
				var comparer = new PropertyComparer<T>(property, direction);
				items.Sort(comparer);
				this._IsSorted = true;
				// Reset rather than per-item events, since any position may have changed.
				OnListChanged(new ListChangedEventArgs(ListChangedType.Reset, -1));
			}
		}

		private PropertyDescriptor FindPropertyDescriptor(string property)
		{
			// We'll use TypeDescriptor over reflection to account for string's custom property accessors
			PropertyDescriptor pd = null;
			if (_PublicProperties == null)
				_PublicProperties = GetPublicBrowsableProperties();
			if (_PublicProperties != null)
			{
				// The lookup ignores case. A name that matches no property yields null, and
				// then no sort is applied.
				pd = _PublicProperties.Find(property, true);
			}
			return pd;
		}

		private PropertyDescriptorCollection GetPublicBrowsableProperties()
		{
			PropertyDescriptorCollection propCollection = TypeDescriptor.GetProperties(typeof(T), new[] { new BrowsableAttribute(true) });
			if (_SortColumns)
			{
				// Sort() with no arguments orders descriptors by Name, so Age, Id, Name rather
				// than declaration order.
				propCollection = propCollection.Sort();
			}
			return propCollection;
		}

		protected override void RemoveSortCore()
		{
			// Only the flag is cleared; items keep their sorted order and no change event is
			// raised.
			this._IsSorted = false;
		}

		public void Sort()
		{
			// Re-applies the last property and direction, for example after items were added or
			// edited; with no stored property nothing is sorted.
			ApplySortCore(_SortProperty, _SortDirection);
		}

		public void Sort(string property)
		{
			// MUST find descriptor, cannot access array directly: access to modified closure issue for reflection get calls
			this._SortProperty = FindPropertyDescriptor(property);
			// Keeps the current direction, which is Ascending until one is set.
			ApplySortCore(_SortProperty, _SortDirection);
		}

		public void Sort(string property, ListSortDirection direction)
		{
			// MUST find descriptor, cannot access array directly: access to modified closure issue for reflection get calls
			this._SortProperty = FindPropertyDescriptor(property);
			this._SortDirection = direction;
			ApplySortCore(_SortProperty, _SortDirection);
		}

		#region ITypedList Members
		[DebuggerStepThrough]
		public PropertyDescriptorCollection GetItemProperties(PropertyDescriptor[] listAccessors)
		{
			PropertyDescriptorCollection properties = null;
			if (listAccessors == null)
			{
				if (_PublicProperties == null)
					_PublicProperties = GetPublicBrowsableProperties();
				properties = _PublicProperties;
			}
			else
			{
				// For a nested list the properties come from the type of the first accessor's
				// property rather than from T.
				properties = ListBindingHelper.GetListItemProperties(listAccessors[0].PropertyType);
			}
			return properties;
		}

		[DebuggerStepThrough]
		public string GetListName(PropertyDescriptor[] listAccessors)
		{
			return typeof(T).Name;
		}
		#endregion

		#region IMovableList<T> Members

		public void Move(int fromIndex, int toIndex)
		{
			// Restored in finally so an exception from the move cannot leave change events
			// switched off.
			bool origListChangedState = this.RaiseListChangedEvents;
			try
			{
				this.RaiseListChangedEvents = false;

				MovableBindingList<T>.Move(this, fromIndex, toIndex);

				// Reports the whole move as a single ItemMoved event, with toIndex as the new and
				// fromIndex as the old index.
				this.OnListChanged(new ListChangedEventArgs(
				  ListChangedType.ItemMoved,
				  toIndex, fromIndex));
			}
			finally
			{
				this.RaiseListChangedEvents = origListChangedState;
			} // end finally
		}

		public void Move(T item, int index)
		{
			// The check returns the item's current index, which becomes the source of the move.
			var currentIndex = MovableBindingList<T>.MoveItemErrorCheck(this, item, index);
			Move(currentIndex, index);
		}
		#endregion
	}

	public class SortableMovableBindingList<T> : SortableBindingList<T>
	{
		public SortableMovableBindingList() : base() { }

		public SortableMovableBindingList(IList<T> list) : base(list) { }

		public SortableMovableBindingList(IEnumerable<T> list) : base(list.ToList()) { }

		public void Move(T item, int index)
		{
			// IndexOf uses default equality, so with duplicates the first match is the one moved.
			int fromIndex = this.IndexOf(item);  // get the index of the item
			if (fromIndex == -1)
				throw new ArgumentException("Specified item (" + item.ToString() + ") not found in collection.");
			// check if index is valid
			if (index < 0 || index > this.Count - 1)
				throw new IndexOutOfRangeException("index (" + index + ") is invalid (Count=" + this.Count + ")");

			// With Count 5, indexes 0 to 4 pass; index 5 has already thrown before anything
			// changed.
			Move(fromIndex, index); // do the actual move
		}

		public virtual void Move(int fromIndex, int toIndex)
		{
			// Equal indexes return early, so a no-op move raises no ItemMoved event.
			if (fromIndex == toIndex)
				return;

			// error checking
			if (fromIndex < 0 || fromIndex > this.Count - 1)
				throw new IndexOutOfRangeException("fromIndex (" + fromIndex + ") is invalid (Count=" + this.Count + ")");
			if (toIndex < 0 || toIndex > this.Count - 1)
				throw new IndexOutOfRangeException("toIndex (" + toIndex + ") is invalid (Count=" + this.Count + ")");

			bool origListChangedState = this.RaiseListChangedEvents; // disable list changed events
			try
			{
				this.RaiseListChangedEvents = false;
				// call our extension method; easier to implement,
				// reduces redundant code
				this.Items.Move(fromIndex, toIndex);

				this.OnListChanged(new ListChangedEventArgs(
				  ListChangedType.ItemMoved,
				  toIndex, fromIndex));
			}
			finally
			{
				this.RaiseListChangedEvents = origListChangedState;
			} // end finally
		}
	}
    
}
