using System;
using System.Linq;
using System.Collections.Generic;

namespace DALRINOR.Common.PCL
{
    /// <summary>
    /// Tracks the most recent list of items of type T.
    /// </summary>
    /// <typeparam name="T">The type to track.</typeparam>
    public class MostRecentList<T> : IEnumerable<T>
    {
        /// <summary>
        /// Maximum recents to track.
        /// </summary>
        /// <value>The length of the max.</value>
        public int MaxLength { get; }
        /// <summary>
        /// The tracked items, most recent first.
        /// </summary>
        /// <value>The tracked items.</value>
        private List<T> List { get; } = new List<T>();

        /// <summary>
        /// Initializes a new instance of the <see cref="T:DALRINOR.Common.PCL.MostRecentList`1"/> class.
        /// </summary>
        /// <param name="maxLength">Max length.</param>
        public MostRecentList(int maxLength = 5)
        {
            MaxLength = maxLength;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="T:DALRINOR.Common.PCL.MostRecentList`1"/> class.
        /// </summary>
        /// <param name="items">Items.</param>
        /// <param name="maxLength">Max length.</param>
        public MostRecentList(IEnumerable<T> items, int maxLength = 5)
        {
            MaxLength = maxLength;
            // Items passed in are taken as given, most recent first; they are neither trimmed to
            // MaxLength nor checked for duplicates.
            List = items.ToList();
        }

        /// <summary>
        /// Adds the recent.
        /// </summary>
        /// <param name="mostRecentItem">Most recent item.</param>
        public void AddRecent(T mostRecentItem)
        {
            // An item already present is moved to the front rather than added again, so the list
            // never holds duplicates and its length does not change.
            if (List.Contains(mostRecentItem))
            {
                List.Remove(mostRecentItem);
                List.Insert(0, mostRecentItem);
            }
            else
            {
                List.Insert(0, mostRecentItem);

                // Only a new item can grow the list, so at most one trailing entry has to be
                // dropped to stay within MaxLength.
                if (List.Count > MaxLength)
                {
                    // Remove deletes the first equal item; since duplicates are never added here,
                    // this is the oldest entry at the end.
                    List.Remove(List.Last());
                }
            }
        }

        /// <summary>
        /// Removes the recent.
        /// </summary>
        /// <param name="item">Item.</param>
        public void RemoveRecent(T item)
        {
            if (List.Contains(item))
            {
                List.Remove(item);
            }
        }

        /// <summary>
        /// Returns the item in the MostRecentList as List&lt;item>
        /// </summary>
        /// <returns>The list.</returns>
        public List<T> ToList()
        {
            // Returns a copy, so callers can change the result without touching the tracked order.
            return new List<T>(List);
        }

        /// <summary>
        /// Gets the enumerator.
        /// </summary>
        /// <returns>The enumerator.</returns>
        public IEnumerator<T> GetEnumerator()
        {
            return List.GetEnumerator();
        }

        /// <summary>
        /// Gets the enumerator.
        /// </summary>
        /// <returns>The enumerator.</returns>
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
