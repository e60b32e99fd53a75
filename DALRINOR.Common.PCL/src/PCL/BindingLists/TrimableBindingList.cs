using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
namespace DALRINOR.Common.PCL.BindingLists
{
    /// <summary>
    /// A BindingList capped at MaxCapacity items. Each add beyond the cap drops the item at index
    /// 0, which is the oldest.
    /// </summary>
    [Serializable]
    [DebuggerDisplay("Count = {Count}")]
    public class TrimableBindingList<T> : BindingList<T>
    {
        #region Variables

        /// <summary>
        /// The default maximum capacity of a list.
        /// </summary>
        public const int DefaultMaxCapacity = 10;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="TrimableBindingList&lt;T&gt;"/> class that is empty and has 
        /// default initial capacity.
        /// </summary>
        /// <remarks>Default maxsize = <see cref="DefaultMaxCapacity"/></remarks>
        public TrimableBindingList()
            : this(DefaultMaxCapacity, new List<T>()) { }

        /// <summary>
        /// Initializes a new instance of the <see cref="TrimableBindingList&lt;T&gt;"/> class that contains
        /// elements copied from the specified collection and has sufficient capacity to accommodate 
        /// the number of elements copied.
        /// </summary>
        /// <param name="collection">The collection whose elements are copied to 
        /// the new list.</param>
        /// <remarks>
        /// Default maxsize = <see cref="DefaultMaxCapacity"/>.<br/>
        /// If the collection contains more elements than the max capactity allows, the max capacity
        /// will be propogated to <see cref="ICollection.Count"/>.
        /// </remarks>
        public TrimableBindingList(IEnumerable<T> collection)
            : this(DefaultMaxCapacity, new List<T>(collection)) { }

        /// <summary>
        /// Initializes a new instance of the <see cref="TrimableBindingList&lt;T&gt;"/> class that contains 
        /// elements copied from the specified list and has sufficient capacity to accommodate 
        /// the number of elements copied.
        /// </summary>
        /// <param name="collection">Collection of elements to initialize the list with.</param>
        /// <remarks>
        /// Default maxsize = <see cref="DefaultMaxCapacity"/>.<br/>
        /// If the collection contains more elements than the max capactity allows, the max capacity
        /// will be propogated to <see cref="ICollection.Count"/>.
        /// </remarks>
        public TrimableBindingList(IList<T> collection)
            : this(DefaultMaxCapacity, collection) { }

        /// <summary>
        /// Initializes a new instance of the <see cref="TrimableBindingList&lt;T&gt;"/> class that is empty and has
        /// the specified max capacity.
        /// </summary>
        /// <param name="maxCapacity">Max capacity of the list.</param>
        /// <exception cref="ArgumentOutOfRangeException">
        /// maxCapacity cannot be less than 0.
        /// </exception>
        public TrimableBindingList(int maxCapacity)
            : this(maxCapacity, new List<T>()) { }

        /// <summary>
        /// Initializes a new instance of the <see cref="TrimableBindingList&lt;T&gt;"/> class that contains 
        /// elements copied from the specified list and has sufficient capacity to accommodate 
        /// the number of elements copied.
        /// </summary>
        /// <param name="maxCapacity">Max capacity of the list.</param>
        /// <param name="collection">Collection of elements to initialize the list with.</param>
        /// <exception cref="ArgumentOutOfRangeException">
        /// maxCapacity cannot be less than 0.
        /// </exception>
        /// <remarks>
        /// If the collection contains more elements than the max capactity allows, the max capacity
        /// will be propogated to <see cref="ICollection.Count"/>.
        /// </remarks>
        public TrimableBindingList(int maxCapacity, IList<T> collection)
            : base(collection)
        {
            // Zero is accepted. With an empty start, every added item is then removed at once and
            // the list stays empty.
            if (maxCapacity < 0)
            {
                throw new ArgumentOutOfRangeException("maxCapacity", "Must be a non-negative number.");
            }

            _MaxSize = maxCapacity;

            // An oversized starting collection raises the cap instead of being trimmed. For
            // example, max 10 with 15 items gives MaxCapacity 15.
            if (collection != null && collection.Count > _MaxSize)
            {
                _MaxSize = collection.Count;
            }
        }

        #endregion

        #region Members

        #region Private Variables

        private int _MaxSize;

        private bool _HushYou;

        #endregion

        /// <summary>
        /// Gets the maximum capacity.
        /// </summary>
        public int MaxCapacity
        {
            // Set only in the constructor, and it can exceed the requested maxCapacity.
            get { return _MaxSize; }
        }

        /// <summary>
        /// Returns the list item at the end of the list. (Last item is <see cref="ICollection.Count"/> - 1)
        /// </summary>
        /// <returns>The item at the end of the list.</returns>
        /// <exception cref="InvalidOperationException">
        /// The list is empty.
        /// </exception>
        public T Peek()
        {
            if (Count <= 0)
            {
                throw new InvalidOperationException("The list is empty.");
            }

            // The newest item is at the end, because trimming takes items from the front.
            return this[Count - 1];
        }

        /// <summary>
        /// Returns and removes the list item at the end of the list. (Last item is <see cref="ICollection.Count"/> - 1)
        /// </summary>
        /// <returns>The item removed from the end of the list.</returns>
        /// <exception cref="InvalidOperationException">
        /// The list is empty.
        /// </exception>
        public T Pop()
        {
            if (Count <= 0)
            {
                throw new InvalidOperationException("The list is empty.");
            }

            T val = Items[Count - 1];

            // RemoveItem raises ItemDeleted as usual here, since _HushYou is false outside
            // trimming.
            RemoveItem(Count - 1);

            return val;
        }

        /// <summary>
        /// Adds an item to the list.
        /// </summary>
        /// <param name="item">The item to add to the list.</param>
        public void Push(T item)
        {
            // Goes through Add, so a push is trimmed like any other add.
            Add(item);
        }

        /// <summary>
        /// Raises the <see cref="ListChanged"/> event.
        /// </summary>
        /// <param name="e">The <see cref="ListChangedEventArgs"/> instance containing the event data.</param>
        protected override void OnListChanged(ListChangedEventArgs e)
        {
            // Set while trimming, so the ItemDeleted raised by RemoveAt(0) stops here and neither
            // recurses nor reaches subscribers.
            if (_HushYou)
            {
                return;
            }

            try
            {
                _HushYou = true;

                // Insert also raises ItemAdded, so inserting at any index still drops index 0.
                // Trimming only runs when notifications fire, so with RaiseListChangedEvents false
                // nothing is removed.
                if (e.ListChangedType == ListChangedType.ItemAdded && Count > _MaxSize)
                {
                    RemoveAt(0);
                    e = new ListChangedEventArgs(ListChangedType.Reset, -1);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                // Reset in finally so a failure in RemoveAt does not leave every later
                // notification muted.
                _HushYou = false;
            }

            // After a trim, subscribers see a Reset in place of the ItemAdded, so bound views refresh.
            base.OnListChanged(e);
        }

        #endregion
    }
}
