/*
 * Adds reordering to a serializable binding list: items can be moved by index or by item, either
 * on any IList through static helpers or on the list itself. The item overloads first resolve and
 * validate the item's position with MoveItemErrorCheck, then hand over to the index overload,
 * which removes the item and reinserts it. On the instance, change notifications are switched off
 * during that removal and insertion, and one ItemMoved notification is raised in their place.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;

namespace DALRINOR.Common.PCL.BindingLists
{
    /// <summary>
	/// SerializableBindingList with the ability to modify theorders of its items
    /// </summary>
    [Serializable]
    public class MovableBindingList<T> : SerializableBindingList<T>, IMovableList<T>
    {
        public static void Move(IList<T> list, T item, int index)
        {
            int fromIndex = MovableBindingList<T>.MoveItemErrorCheck(list, item, index);
            Move(list, fromIndex, index);
        }

        public static void Move(IList<T> list, int fromIndex, int toIndex)
        {
            if (list == null)
            {
                throw new ArgumentNullException("list", "Parameter 'list' can not be null.");
            }

            if (fromIndex == toIndex)
            {
                return;
            }

            // Both indexes are checked against the count before removal, so toIndex is the item's
            // position in the final list. Moving from 0 to 2 in [A,B,C,D] removes A to get
            // [B,C,D], then inserts it at 2, giving [B,C,A,D].
            if ((fromIndex < 0) || (fromIndex > (list.Count - 1)))
            {
                throw new IndexOutOfRangeException("fromIndex (" + fromIndex.ToString() + ") is invalid (Count=" + list.Count.ToString() + ")");
            }

            if ((toIndex < 0) || (toIndex > (list.Count - 1)))
            {
                throw new IndexOutOfRangeException("toIndex (" + toIndex.ToString() + ") is invalid (Count=" + list.Count.ToString() + ")");
            }

            T item = list[fromIndex];
            list.RemoveAt(fromIndex);
            list.Insert(toIndex, item);
        }

        public static int MoveItemErrorCheck(IList<T> list, T item, int index)
        {
            if (list == null)
            {
                throw new ArgumentNullException("list", "Parameter 'list' can not be null.");
            }

            // IndexOf finds items by equality, so when the list holds duplicates the first equal
            // item is the one moved.
            int fromIndex = list.IndexOf(item);
            if (fromIndex == -1)
            {
                throw new ArgumentException("Specified item (" + item.ToString() + ") not found in collection.");
            }

            if ((index < 0) || (index > (list.Count - 1)))
            {
                throw new IndexOutOfRangeException("index (" + index.ToString() + ") is invalid (Count=" + list.Count.ToString() + ")");
            }

            return fromIndex;
        }

        public MovableBindingList()
            : base()
        {
        }

        public MovableBindingList(IList<T> list)
            : base(list)
        {
        }

        /// <summary>
        /// ToList builds a new list from the sequence before it reaches the base, so later changes
        /// to the source sequence are not seen by this list.
        /// </summary>
        public MovableBindingList(IEnumerable<T> list)
            : base(list.ToList())
        {
        }

        #region IMovableList<T> Members

        public void Move(T item, int index)
        {
            int fromIndex = MovableBindingList<T>.MoveItemErrorCheck(this, item, index);
            Move(fromIndex, index);
        }

        public virtual void Move(int fromIndex, int toIndex)
        {
            // The previous setting is restored in finally, so a move that throws does not leave
            // notifications switched off.
            bool oldRaiseListChangedEvents = RaiseListChangedEvents;

            try
            {
                RaiseListChangedEvents = false;
                // Call the static list move.
                Move(this, fromIndex, toIndex);
                // With RemoveAt and Insert silenced, listeners get this single ItemMoved
                // notification, carrying the new index and then the old one, instead of a deletion
                // followed by an addition.
                OnListChanged(new ListChangedEventArgs(ListChangedType.ItemMoved, toIndex, fromIndex));
            }
            finally
            {
                RaiseListChangedEvents = oldRaiseListChangedEvents;
            }
        }

        #endregion
    }
}
